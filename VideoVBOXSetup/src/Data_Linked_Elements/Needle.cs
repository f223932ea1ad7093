using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// The needle of a gauge: an image that turns about its RotationPoint. A test value turns it
    /// between MinimumAngle and MaximumAngle, going from the minimum clockwise to the maximum (so
    /// for an anticlockwise needle the value's maximum sits at MinimumAngle). While the gauge is
    /// selected the needle can be turned by dragging it, so that its angles can be set.
    /// </summary>
    public class Needle : DataLinkedElement
    {
        private const double RotateStep = 5;
        private readonly RotateTransform rotation = new RotateTransform();
        private Point rotationPoint;
        private double minimumAngle;
        private double maximumAngle = 360;
        private RotationDirections rotationDirection;
        private bool isRotating;
        private double dragStartAngle;
        private double dragStartRotation;

        /// <summary>
        /// Initializes a new needle showing the given image at the given location.
        /// </summary>
        /// <param name="location">Where the needle sits in the gauge.</param>
        /// <param name="imageUri">The needle image.</param>
        /// <param name="rotationPoint">The point of the image the needle turns about; null for its centre.</param>
        /// <param name="autoSelectItem">Select the needle once it is placed on the scene.</param>
        /// <param name="makeEditable">Make the needle react to the mouse straight away.</param>
        public Needle(Point location, Uri imageUri, Point? rotationPoint, bool autoSelectItem, bool makeEditable)
            : base(location, imageUri, true, autoSelectItem, makeEditable)
        {
            RenderTransform = rotation;
            RotationPoint = rotationPoint ?? new Point(Width / 2, Height / 2);
            Properties.IsModified = false;
        }

        /// <summary>
        /// Gets or sets the point of the image the needle turns about.
        /// </summary>
        public Point RotationPoint
        {
            get { return rotationPoint; }
            set
            {
                rotationPoint = value;
                rotation.CenterX = value.X;
                rotation.CenterY = value.Y;
                OnNotify("RotationPoint");
            }
        }

        /// <summary>
        /// Gets or sets the angle the needle is turned to, in degrees clockwise (0 to 360).
        /// </summary>
        public double RotationAngle
        {
            get { return rotation.Angle; }
            set
            {
                double angle = ((value % 360) + 360) % 360;
                if (rotation.Angle != angle)
                {
                    rotation.Angle = angle;
                    OnNotify("RotationAngle");
                }
            }
        }

        /// <summary>
        /// Gets or sets the angle at the start of the needle's sweep.
        /// </summary>
        public double MinimumAngle
        {
            get { return minimumAngle; }
            set
            {
                minimumAngle = value;
                OnNotify("MinimumAngle");
            }
        }

        /// <summary>
        /// Gets or sets the angle at the end of the needle's sweep.
        /// </summary>
        public double MaximumAngle
        {
            get { return maximumAngle; }
            set
            {
                maximumAngle = value;
                OnNotify("MaximumAngle");
            }
        }

        /// <summary>
        /// Gets or sets the direction the needle turns in as the value rises.
        /// </summary>
        public RotationDirections RotationDirection
        {
            get { return rotationDirection; }
            set
            {
                rotationDirection = value;
                OnNotify("RotationDirection");
            }
        }

        /// <summary>
        /// Gets or sets whether the needle is being turned by the mouse; setting it false ends the
        /// turn, or, when no turn is going on (the gauge's Rotate Needle), turns the needle a step
        /// in its RotationDirection.
        /// </summary>
        public bool IsRotating
        {
            get { return isRotating; }
            set
            {
                if (!value && !isRotating)
                {
                    RotationAngle += RotationDirection == RotationDirections.Clockwise ? RotateStep : -RotateStep;
                }
                isRotating = value;
                if (!value && IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                }
                OnNotify("IsRotating");
            }
        }

        /// <summary>
        /// Sets the sweep back to a full turn from 0.
        /// </summary>
        public void ResetMinimumAndMaximum()
        {
            MinimumAngle = 0;
            MaximumAngle = 360;
        }

        /// <summary>
        /// Turns the needle to where value lies between minimum and maximum on its sweep.
        /// </summary>
        public void SetTestValue(double minimum, double maximum, double value)
        {
            double sweep = MaximumAngle - MinimumAngle;
            if (sweep <= 0)
            {
                sweep += 360;
            }
            double fraction = maximum > minimum ? Math.Max(0, Math.Min(1, (value - minimum) / (maximum - minimum))) : 0;
            RotationAngle = RotationDirection == RotationDirections.Clockwise ? MinimumAngle + (fraction * sweep) : MaximumAngle - (fraction * sweep);
        }

        /// <summary>
        /// Returns a copy of the needle, not selected and not on any gauge.
        /// </summary>
        public override object Clone()
        {
            Needle clone = new Needle(Properties.Location, Properties.BackgroundImageUri, RotationPoint, false, false);
            clone.MinimumAngle = MinimumAngle;
            clone.MaximumAngle = MaximumAngle;
            clone.RotationDirection = RotationDirection;
            clone.RotationAngle = RotationAngle;
            Clone(clone);
            return clone;
        }

        /// <summary>
        /// Starts turning the needle when its gauge is selected; otherwise the click goes on to the
        /// gauge.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            DataLinkedElement gauge = ParentElement;
            if (gauge != null && gauge.IsSelected)
            {
                dragStartAngle = AngleTo(e.GetPosition(gauge));
                dragStartRotation = RotationAngle;
                IsRotating = true;
                CaptureMouse();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Turns the needle with the mouse.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            DataLinkedElement gauge = ParentElement;
            if (gauge != null && IsRotating && IsMouseCaptured)
            {
                RotationAngle = dragStartRotation + AngleTo(e.GetPosition(gauge)) - dragStartAngle;
            }
        }

        /// <summary>
        /// Ends a turn.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (IsRotating)
            {
                IsRotating = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns the direction, in degrees clockwise, from the rotation point to a point in the
        /// gauge.
        /// </summary>
        private double AngleTo(Point point)
        {
            Point centre = new Point(Properties.Location.X + RotationPoint.X, Properties.Location.Y + RotationPoint.Y);
            return Math.Atan2(point.Y - centre.Y, point.X - centre.X) * 180 / Math.PI;
        }
    }
}
