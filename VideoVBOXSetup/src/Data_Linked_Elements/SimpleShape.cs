/*
 * Draws one primitive in a single colour across the element's Width and Height: a diagonal line,
 * an ellipse, a rectangle or a half-ellipse. Each property setter raises a change notification and
 * calls InvalidateVisual, so OnRender redraws from the current fields. Selecting the shape builds
 * a SimpleShapeProperties panel bound to it and hands that panel out through DLESelectionChange.
 * Deselecting hands the same panel out again and then drops it. Each colour change also updates a
 * static default that the next new shape starts with.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;


namespace VideoVBOXSetup.Data_Linked_Elements
{
    public class SimpleShape : DataLinkedElement
    {

        /// <summary>
        /// Raised with SelectionType.selected and a fresh properties panel on selection, and with
        /// SelectionType.deselected and that same panel on deselection.
        /// </summary>
        public event EventHandler<DLESelectedEventArgs> DLESelectionChange;
        private SimpleShapeProperties propertiesControl;

        private Shapes shape;

        public double LineThickness
        {
            get { return lineThickness; }
            // There is no equality check, so every assignment notifies and redraws. A value below
            // 1 is first stored and notified as given. The queued check then assigns 1, which
            // re-enters this setter. Example: setting 0.5 leaves 0.5 readable until the dispatcher
            // runs the check, after which it reads 1.
            set
            {
                lineThickness = value;
                OnNotify("LineThickness");
                CheckValueRange method = () =>
                {
                    if (lineThickness < 1)
                    {
                        LineThickness = 1;
                    }
                };
                Dispatcher.CurrentDispatcher.BeginInvoke(method);
                InvalidateVisual();
            }
        }

        private double lineThickness = 5;

        private FillDirections lineDirection;
        public FillDirections LineDirection
        {
            get { return lineDirection; }
            set
            {
                lineDirection = value;
                OnNotify("LineDirection");
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Thickness only matters for the Line shape, because the other shapes use a fixed 1-unit
        /// outline. The Shape setter re-notifies this value.
        /// </summary>
        public Visibility LineThicknessVisibility
        {
            get
            {
                if (shape == Shapes.Line)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Shapes Shape
        {
            get { return shape; }
            set
            {
                // Only an actual change notifies, and RotationVisibility and
                // LineThicknessVisibility are refreshed with it because both derive from the
                // shape.
                if (shape != value)
                {
                    shape = value;
                    OnNotify("Shape");
                    OnNotify("RotationVisibility");
                    OnNotify("LineThicknessVisibility");
                    InvalidateVisual();
                }
            }
        }

        private RotationAngle angleOfRotation;
        public RotationAngle AngleOfRotation
        {
            get { return angleOfRotation; }
            set
            {
                angleOfRotation = value;
                OnNotify("AngleOfRotation");
                InvalidateVisual();
            }
        }

        public Visibility RotationVisibility
        {
            get
            {
                if (Shape == Shapes.SemiCircle)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        private Color colour;
        public Color Colour
        {
            get { return colour; }

            set
            {
                if (colour != value)
                {
                    colour = value;

                    //Used for default colour for next new simple shape
                    defaultColour = colour;

                    OnNotify("Colour");

                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Shared by every instance. Each real colour change on any shape overwrites it, and
        /// InitialiseSimpleShape copies it into each new shape, so new shapes take the most
        /// recently set colour. Starts as white.
        /// </summary>
        private static Color defaultColour = Colors.White;

        public SimpleShape(bool autoSelectItem, bool makeEditable)
            : base(autoSelectItem, makeEditable)
        {
            InitialiseSimpleShape();
        }

        public SimpleShape(bool autoSelectItem, bool makeEditable, Point location)
            : base(autoSelectItem, makeEditable, location)
        {
            InitialiseSimpleShape();
        }

        private void InitialiseSimpleShape()
        {
            //Remove test label
            container.Children.Clear();

            //Initialise all properties
            Colour = defaultColour;

            // Assigning the default colour above goes through the Colour setter. IsModified is
            // cleared afterwards so that a newly built shape does not start out marked as
            // modified.
            Properties.IsModified = false;

            //Initialisation can change properties soset this using method that just changes
            //property
            Properties.IsModified = false;
        }

        /// <summary>
        /// Each successful selection replaces propertiesControl with a new panel whose DataContext
        /// is this shape, so edits made in the panel reach these properties through bindings.
        /// </summary>
        public override void SelectItem()
        {
            SelectItem(true);

            //Notification is still queued so test its selected
            if (IsSelected)
            {
                //Create a new properties control
                propertiesControl = new SimpleShapeProperties(this);

                //Invoke an event, passing in the properties control so it can be added
                //to the Media Scene property tab
                if (DLESelectionChange != null)
                {
                    this.DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.selected));
                }
            }
        }

        public override void DeSelectItem(bool DeSelectThis)
        {
            base.DeSelectItem(DeSelectThis);

            //Notification is still queued so test its not selected
            if (DeSelectThis && !IsSelected)
            {
                if (DLESelectionChange != null)
                {
                    // Passes the same panel instance that was sent on selection, so the subscriber
                    // can remove exactly that one.
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.deselected));
                }

                // Cleared so that the next SelectItem builds a new panel instead of reusing this
                // one.
                propertiesControl = null;
            }
        }

        internal void Clone(SimpleShape clone)
        {
            base.Clone(clone);

            clone.Colour = colour;
            clone.LineThickness = lineThickness;
            clone.LineDirection = lineDirection;
            clone.Shape = shape;
            clone.AngleOfRotation = angleOfRotation;
        }

        public override object Clone()
        {
            SimpleShape clone = new SimpleShape(false, false);

            base.Clone(clone);

            // The new clone starts with the static default colour. Whether or not this line
            // changes it, the default ends up equal to this shape's colour.
            clone.Colour = colour;
            clone.LineThickness = lineThickness;
            clone.LineDirection = lineDirection;
            clone.Shape = shape;
            clone.AngleOfRotation = angleOfRotation;

            return clone;
        }

        /// <summary>
        /// Parameterless delegate type that gives the clamping lambda in LineThickness a concrete
        /// type that Dispatcher.BeginInvoke accepts.
        /// </summary>
        private delegate void CheckValueRange();

        /// <summary>
        /// Builds a closed half-ellipse that fills the shape's box using one clockwise arc. The
        /// radii are half the box along the flat side and the full box across it, and closing the
        /// figure adds the straight edge. Example for Width 100 and Height 50 at Zero: start at
        /// (0,50), arc to (100,50) with radii 50 and 50. The dome then reaches the top edge and the
        /// flat side lies along the bottom.
        /// </summary>
        public static PathGeometry GetPathGeometry(SimpleShape simpleShape)
        {
            PathGeometry pathGeometry = new PathGeometry();

            PathFigure pathFigure = new PathFigure();
            pathFigure.IsClosed = true;
            pathGeometry.Figures.Add(pathFigure);

            // A rotation value not listed below leaves the figure with no segment, so nothing
            // visible is filled.
            switch (simpleShape.angleOfRotation)
            {
                case RotationAngle.Zero:
                    pathFigure.StartPoint = new Point(0, simpleShape.Height);
                    pathFigure.Segments.Add(new ArcSegment(new Point(simpleShape.Width, simpleShape.Height), new Size(simpleShape.Width / 2, simpleShape.Height), 0, false, SweepDirection.Clockwise, true));
                    break;

                case RotationAngle.Ninety:
                    pathFigure.StartPoint = new Point(0, 0);
                    pathFigure.Segments.Add(new ArcSegment(new Point(0, simpleShape.Height), new Size(simpleShape.Width, simpleShape.Height / 2), 0, false, SweepDirection.Clockwise, true));
                    break;

                case RotationAngle.OneHundredAndEighty:
                    pathFigure.StartPoint = new Point(simpleShape.Width, 0);
                    pathFigure.Segments.Add(new ArcSegment(new Point(0, 0), new Size(simpleShape.Width / 2, simpleShape.Height), 0, false, SweepDirection.Clockwise, true));
                    break;

                case RotationAngle.TwoHundredAndSeventy:
                    pathFigure.StartPoint = new Point(simpleShape.Width, simpleShape.Height);
                    pathFigure.Segments.Add(new ArcSegment(new Point(simpleShape.Width, 0), new Size(simpleShape.Width, simpleShape.Height / 2), 0, false, SweepDirection.Clockwise, true));
                    break;
            }

            return pathGeometry;
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            SolidColorBrush solidColourBrush = new SolidColorBrush(Colour);

            switch (Shape)
            {
                case Shapes.Line:
                    // Endpoints are inset by half the pen width so the stroke, which is centred on
                    // the line, stays inside the box. Example: Width 100, Height 50 and thickness
                    // 5 give (2.5,2.5) to (97.5,47.5) here, and (97.5,2.5) to (2.5,47.5) for the
                    // other direction.
                    if (lineDirection == FillDirections.LeftToRight)
                    {
                        drawingContext.DrawLine(new Pen(solidColourBrush, lineThickness), new Point(0 + (lineThickness / 2), 0 + (lineThickness / 2)), new Point(Width - (lineThickness / 2), Height - (lineThickness / 2)));
                    }
                    else
                    {
                        drawingContext.DrawLine(new Pen(solidColourBrush, lineThickness), new Point(Width - (lineThickness / 2), 0 + (lineThickness / 2)), new Point(0 + (lineThickness / 2), Height - (lineThickness / 2)));
                    }
                    break;

                case Shapes.Ellipse:
                    drawingContext.DrawEllipse(solidColourBrush, new Pen(solidColourBrush, 1), new Point(Width / 2, Height / 2), Width / 2, Height / 2);
                    break;

                case Shapes.Rectangle:
                    drawingContext.DrawRectangle(solidColourBrush, new Pen(solidColourBrush, 1), new Rect(0, 0, Width, Height));
                    break;

                case Shapes.SemiCircle:
                    drawingContext.DrawGeometry(solidColourBrush, new Pen(solidColourBrush, 1), GetPathGeometry(this));
                    break;
            }

            solidColourBrush = null;
        }
    }
}
