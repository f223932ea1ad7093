using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// A bar that fills in its FillDirection in proportion to a test value; the bar of a single bar
    /// graph and each half of a double bar. It has no background of its own. Changes of its source
    /// are also announced as "BarGraph.SelectedSource" and "BarGraph.ElementParameterType" so a
    /// DoubleBar can pass them on.
    /// </summary>
    public class BarGraph : DataLinkedElement
    {
        private readonly Orientation orientation;
        private Color colour = Colors.Orange;
        private FillDirections fillDirection;
        private bool isElementEnabled;
        private double fill = 1;

        /// <summary>
        /// Initializes a new bar, 80 pixels long and 20 wide, filling from left to right or from
        /// bottom to top.
        /// </summary>
        /// <param name="orientation">Whether the bar lies horizontally or stands vertically.</param>
        /// <param name="autoSelectItem">Select the bar once it is placed on the scene.</param>
        /// <param name="makeEditable">Make the bar react to the mouse straight away.</param>
        /// <param name="isElementEnabled">Whether the bar is shown.</param>
        public BarGraph(Orientation orientation, bool autoSelectItem, bool makeEditable, bool isElementEnabled)
            : base(autoSelectItem, makeEditable)
        {
            this.orientation = orientation;
            SetBackgroundImage(string.Empty);
            if (orientation == Orientation.Horizontal)
            {
                Width = 80;
                Height = 20;
                fillDirection = FillDirections.LeftToRight;
            }
            else
            {
                Width = 20;
                Height = 80;
                fillDirection = FillDirections.BottomToTop;
            }
            this.isElementEnabled = isElementEnabled;
            Visibility = isElementEnabled ? Visibility.Visible : Visibility.Hidden;
            PropertyChanged += BarGraph_PropertyChanged;
            Properties.IsModified = false;
        }

        /// <summary>
        /// Gets or sets the colour of the bar.
        /// </summary>
        public Color Colour
        {
            get { return colour; }
            set
            {
                if (colour != value)
                {
                    colour = value;
                    OnNotify("Colour");
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Gets or sets the direction the bar fills in.
        /// </summary>
        public FillDirections FillDirection
        {
            get { return fillDirection; }
            set
            {
                if (fillDirection != value)
                {
                    fillDirection = value;
                    OnNotify("FillDirection");
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the bar is in use; a bar not in use is hidden.
        /// </summary>
        public bool IsElementEnabled
        {
            get { return isElementEnabled; }
            set
            {
                if (isElementEnabled != value)
                {
                    isElementEnabled = value;
                    Visibility = value ? Visibility.Visible : Visibility.Hidden;
                    OnNotify("IsElementEnabled");
                }
            }
        }

        /// <summary>
        /// Moves a bar back inside its parent after the parent's background (and so its size) has
        /// changed: the bar keeps its place relative to the old size, limited to the new one.
        /// </summary>
        /// <param name="parent">The element the bar belongs to.</param>
        /// <param name="bar">The bar.</param>
        /// <param name="oldSize">The parent's size before the change.</param>
        /// <param name="oldLocation">The bar's location before the change.</param>
        public static void CheckBarPosition(object parent, BarGraph bar, Size oldSize, Point oldLocation)
        {
            Size newSize = ((DataLinkedElement)parent).Properties.Size;
            double left = oldSize.Width > 0 ? oldLocation.X * newSize.Width / oldSize.Width : oldLocation.X;
            double top = oldSize.Height > 0 ? oldLocation.Y * newSize.Height / oldSize.Height : oldLocation.Y;
            SetLeft(bar, (int)Math.Max(0, Math.Min(left, newSize.Width - bar.Width)));
            SetTop(bar, (int)Math.Max(0, Math.Min(top, newSize.Height - bar.Height)));
        }

        /// <summary>
        /// Fills the bar to where value lies between minimum and maximum (clamped to empty or
        /// full).
        /// </summary>
        public void SetTestValue(double minimum, double maximum, double value)
        {
            fill = maximum > minimum ? Math.Max(0, Math.Min(1, (value - minimum) / (maximum - minimum))) : 0;
            InvalidateVisual();
        }

        /// <summary>
        /// Returns a copy of the bar, not selected and not on any scene.
        /// </summary>
        public override object Clone()
        {
            BarGraph clone = new BarGraph(orientation, false, false, IsElementEnabled);
            clone.Colour = Colour;
            clone.FillDirection = FillDirection;
            clone.fill = fill;
            Clone(clone);
            return clone;
        }

        /// <summary>
        /// Draws the outline of the bar and its filled part.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Rect bar = new Rect(0, 0, ActualWidth, ActualHeight);
            Rect filled;
            switch (FillDirection)
            {
                case FillDirections.LeftToRight:
                    filled = new Rect(0, 0, bar.Width * fill, bar.Height);
                    break;
                case FillDirections.RightToLeft:
                    filled = new Rect(bar.Width * (1 - fill), 0, bar.Width * fill, bar.Height);
                    break;
                case FillDirections.TopToBottom:
                    filled = new Rect(0, 0, bar.Width, bar.Height * fill);
                    break;
                default:
                    filled = new Rect(0, bar.Height * (1 - fill), bar.Width, bar.Height * fill);
                    break;
            }
            drawingContext.DrawRectangle(new SolidColorBrush(Colour), null, filled);
            drawingContext.DrawRectangle(null, new Pen(new SolidColorBrush(Colour), 1), bar);
        }

        private void BarGraph_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedSource" || e.PropertyName == "ElementParameterType")
            {
                OnNotify("BarGraph." + e.PropertyName);
            }
        }
    }
}
