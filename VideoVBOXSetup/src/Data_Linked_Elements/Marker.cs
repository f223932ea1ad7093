using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// An image that marks a position on its parent element (the position marker of a bar graph).
    /// The image is its background and sets its size. While its parent is selected the marker can
    /// be dragged within the parent.
    /// </summary>
    public class Marker : DataLinkedElement
    {
        private Point dragStart;

        /// <summary>
        /// Initializes a new marker showing the given image at the given location, in the given
        /// group (that of the element it marks).
        /// </summary>
        public Marker(Point location, Uri imageUri, object groupName, bool autoSelectItem, bool makeEditable)
            : base(location, imageUri, true, autoSelectItem, makeEditable)
        {
            Properties.GroupName = (string)groupName;
            Properties.IsModified = false;
        }

        /// <summary>
        /// Returns a copy of the marker, not selected and not on any element.
        /// </summary>
        public override object Clone()
        {
            Marker clone = new Marker(Properties.Location, Properties.BackgroundImageUri, Properties.GroupName, false, false);
            Clone(clone);
            return clone;
        }

        /// <summary>
        /// Starts a drag when the parent element is selected; otherwise the click goes on to the
        /// parent.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            DataLinkedElement parent = ParentElement;
            if (parent != null && parent.IsSelected)
            {
                dragStart = e.GetPosition(parent);
                CaptureMouse();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Drags the marker, keeping it inside its parent.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            DataLinkedElement parent = ParentElement;
            if (parent != null && IsMouseCaptured && e.LeftButton == MouseButtonState.Pressed)
            {
                Point position = e.GetPosition(parent);
                double left = Math.Round(Math.Max(0, Math.Min(Properties.Location.X + position.X - dragStart.X, parent.ActualWidth - ActualWidth)));
                double top = Math.Round(Math.Max(0, Math.Min(Properties.Location.Y + position.Y - dragStart.Y, parent.ActualHeight - ActualHeight)));
                dragStart += new Vector(left - Properties.Location.X, top - Properties.Location.Y);
                SetLeft(this, left);
                SetTop(this, top);
            }
        }
    }

    /// <summary>
    /// A marker placed by its parent (the position marker of a G-plot); it cannot be dragged, and
    /// clicks on it go to the parent.
    /// </summary>
    public class NonMovableMarker : Marker
    {
        /// <summary>
        /// Initializes a new marker showing the given image at the given location, in the given
        /// group.
        /// </summary>
        public NonMovableMarker(Point location, Uri imageUri, object groupName, bool autoSelectItem, bool makeEditable)
            : base(location, imageUri, groupName, autoSelectItem, makeEditable)
        {
        }

        /// <summary>
        /// Returns a copy of the marker, not selected and not on any element.
        /// </summary>
        public override object Clone()
        {
            NonMovableMarker clone = new NonMovableMarker(Properties.Location, Properties.BackgroundImageUri, Properties.GroupName, false, false);
            Clone(clone);
            return clone;
        }

        /// <summary>
        /// Leaves the click to the parent.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }
    }
}
