/*
 * Shows a copy of a dragged Image in a small borderless window that follows the cursor, and closes
 * that window when asked. The caller keeps the window in one variable and passes it by ref to all
 * three methods. CreateDragDropWindow fills that variable, UpdateWindowLocation moves the window
 * while it is non-null, and DestroyDragDropWindow closes it and sets it back to null, so later
 * updates do nothing. dragData is a fixed pair of a Uri and a dragDataType.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;

namespace VideoVBOXSetup
{
    static class DragDropHelper
    {
        /// <summary>
        /// Overwrites the ref variable without looking at what it held, so a window made by an
        /// earlier call has to go through DestroyDragDropWindow first or it stays on screen.
        /// </summary>
        internal static void CreateDragDropWindow(ref Window dragdropWindow, Image dragElement)
        {
            dragdropWindow = new Window();
            dragdropWindow.WindowStyle = WindowStyle.None;
            dragdropWindow.AllowsTransparency = true;
            dragdropWindow.AllowDrop = false;
            dragdropWindow.Background = null;
            // The window ignores hit testing, so mouse input and hit tests reach whatever lies
            // under the dragged image.
            dragdropWindow.IsHitTestVisible = false;
            dragdropWindow.SizeToContent = SizeToContent.WidthAndHeight;
            dragdropWindow.Topmost = true;
            dragdropWindow.ShowInTaskbar = false;

            Rectangle r = new Rectangle();
            Border b = new Border();
            b.BorderBrush = new SolidColorBrush(Colors.Black);
            b.BorderThickness = new Thickness(2.0f);
            // ActualWidth and ActualHeight are zero until dragElement has been laid out, and the
            // copy would then show nothing.
            r.Width = dragElement.ActualWidth;
            r.Height = dragElement.ActualHeight;
            // A VisualBrush paints the element as it currently renders, so the copy follows any
            // change to the source image.
            r.Fill = new VisualBrush(dragElement);
            Grid g = new Grid();
            g.Children.Add(r);
            // The border is added after the rectangle in the same grid cell, so it is drawn over
            // the rectangle's edge.
            g.Children.Add(b);
            dragdropWindow.Content = g;
            dragdropWindow.Show();
        }

        internal static void UpdateWindowLocation(ref Window dragdropWindow)
        {
            if (dragdropWindow != null)
            {
                Win32.POINT p;
                // If the cursor position can't be read, the window stays where it is.
                if (!Win32.GetCursorPos(out p))
                {
                    return;
                }
                // The one-unit offset keeps the window beside the cursor rather than under it.
                // GetCursorPos gives screen pixels, so they are turned into the device-independent
                // units of Left and Top first.
                Point dip = PresentationSource.FromVisual(dragdropWindow).CompositionTarget.TransformFromDevice.Transform(new Point(p.X, p.Y));
                dragdropWindow.Left = dip.X + 1;
                dragdropWindow.Top = dip.Y + 1;
            }
        }

        internal static void DestroyDragDropWindow(ref Window dragdropWindow)
        {
            if (dragdropWindow != null)
            {
                dragdropWindow.Close();
                dragdropWindow = null;
            }
        }
    }

    /// <summary>
    /// Immutable: both fields are set only in the constructor.
    /// </summary>
    class dragData
    {
        public readonly Uri uri;
        public readonly dragDataType dataType;

        internal dragData(Uri uri, dragDataType dataType)
        {
            this.uri = uri;
            this.dataType = dataType;
        }
    }
}
