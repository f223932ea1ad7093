using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Melmevo.Maths;
using VideoVBOXSetup.File_Routines;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Represents a 2D scatter plot of values taken from an input, linking the x and y
    /// axes to different or the same input sources.
    /// </summary>
    public class GPlot : DataLinkedElement
    {
        #region Private Data Members

        /// <summary>
        /// stores current horizontalFillDirection.
        /// </summary>
        private FillDirections horizontalFillDirection;
        /// <summary>
        /// stores current OldYSource.
        /// </summary>
        private object oldYSource;
        /// <summary>
        /// stores current Uri to toggle for positionIndicator Image.
        /// </summary>
        private Uri positionIndicator;
        /// <summary>
        /// stores current POsitionMarker.
        /// </summary>
        private NonMovableMarker positionMarker;
        /// <summary>
        /// stores Y source currently selected.
        /// </summary>
        private object selectedYSource;
        /// <summary>
        /// stores current X test value.
        /// </summary>
        private double xTestValue;
        /// <summary>
        /// stores y source.
        /// </summary>
        private ElementParameterTypes yElementParameterType;
        /// <summary>
        /// stores current Y test value.
        /// </summary>
        private double yTestValue;
        /// <summary>
        /// stores current verticalFillDirection.
        /// </summary>
        private FillDirections verticalFillDirection = FillDirections.BottomToTop;
        /// <summary>
        /// stores current xMaximum.
        /// </summary>
        private double xMaximum = 2;
        /// <summary>
        /// stores current xMinimum.
        /// </summary>
        private double xMinimum = -2;
        /// <summary>
        /// stores current Y SI Units.
        /// </summary>
        private SIUnitTypes yCurrentSIUnits = SIUnitTypes.NONE;
        /// <summary>
        /// stores current yMaximum.
        /// </summary>
        private double yMaximum = 2;
        /// <summary>
        /// stores current yMinimum.
        /// </summary>
        private double yMinimum = -2;

        #endregion

        #region Public Properties

        /// <summary>
        /// gets or Sets HorizontalFillDirection.
        /// </summary>
        /// <value>horizontalFillDirection.</value>
        public FillDirections HorizontalFillDirection
        {
            get
            {
                return horizontalFillDirection;
            }

            set
            {
                if (horizontalFillDirection != value)
                {
                    horizontalFillDirection = value;
                    OnNotify("HorizontalFillDirection");
                    DrawTestImage();
                }
            }
        }

        /// <summary>
        /// gets or Sets OldYSource.
        /// </summary>
        /// <value>oldYSource.</value>
        public object OldYSource
        {
            get
            {
                return oldYSource;
            }

            set
            {
                if (oldYSource != value)
                {
                    oldYSource = value;
                }
            }
        }

        /// <summary>
        /// gets or Sets PositionMarker.
        /// </summary>
        /// <value>positionMarker.</value>
        public NonMovableMarker PositionMarker
        {
            get
            {
                return positionMarker;
            }

            set
            {
                if (positionMarker != value)
                {
                    positionMarker = value;
                    OnNotify("PositionMarker");
                    DynamicElement = positionMarker;
                }
            }
        }

        /// <summary>
        /// Gets the sources of both axes.
        /// </summary>
        protected override object[] OwnSources
        {
            get { return new[] { SelectedSource, SelectedYSource }; }
        }

        /// <summary>
        /// gets or sets the SelectedYSource.
        /// </summary>
        /// <value>The SelectedYSource.</value>
        public object SelectedYSource
        {
            get
            {
                return selectedYSource;
            }

            set
            {
                if (selectedYSource != value)
                {
                    // The previous value is captured before the overwrite so the
                    // YElementSourceChanged event can report both the new and the replaced source.
                    oldYSource = selectedYSource;
                    selectedYSource = value;
                    MarkModuleChannelsInUse(oldYSource, value);
                    OnNotify("SelectedYSource");
                    // Unit types are resolved by comparing against localized resource strings, so
                    // a renamed or missing resource key silently falls through to NONE. The cast
                    // throws if a non-string source is assigned while the type is GPS or
                    // LapTiming.
                    if (YElementParameterType == ElementParameterTypes.GPS)
                    {
                        if ((string)SelectedYSource == (string)Application.Current.Resources["GPSParameters_Speed"] ||
                            (string)SelectedYSource == (string)Application.Current.Resources["GPSParameters_SmoothedSpeed"])
                        {
                            YCurrentSIUnits = SIUnitTypes.SPEED;
                        }
                        else if ((string)SelectedYSource == (string)Application.Current.Resources["GPSParameters_VerticalSpeed"])
                        {
                            // Vertical speed is grouped with speed so it shares the same unit
                            // conversion.
                            YCurrentSIUnits = SIUnitTypes.SPEED;
                        }
                        else if ((string)SelectedYSource == (string)Application.Current.Resources["GPSParameters_Height"] ||
                                (string)SelectedYSource == (string)Application.Current.Resources["GPSParameters_RadiusOfTurn"])
                        {
                            YCurrentSIUnits = SIUnitTypes.DISTANCE;
                        }
                        else if ((string)SelectedYSource == (string)Application.Current.Resources["GPSParameters_LatAcc"] ||
                                (string)SelectedYSource == (string)Application.Current.Resources["GPSParameters_LongAcc"])
                        {
                            YCurrentSIUnits = SIUnitTypes.ACCELERATION;
                        }
                        else
                        {
                            YCurrentSIUnits = SIUnitTypes.NONE;
                        }
                    }
                    else if (YElementParameterType == ElementParameterTypes.LapTiming)
                    {
                        if ((string)SelectedYSource == (string)Application.Current.Resources["LapTimingParamters_currentspeed"] ||
                            (string)SelectedYSource == (string)Application.Current.Resources["LapTimingParamters_lastsplit_avgspeed"] ||
                            (string)SelectedYSource == (string)Application.Current.Resources["LapTimingParamters_lastsplit_maxspeed"] ||
                            (string)SelectedYSource == (string)Application.Current.Resources["LapTimingParamters_lastsplit_minspeed"] ||
                            (string)SelectedYSource == (string)Application.Current.Resources["LapTimingParamters_lastsplit_speed"])
                        {
                            YCurrentSIUnits = SIUnitTypes.SPEED;
                        }
                        else
                        {
                            YCurrentSIUnits = SIUnitTypes.NONE;
                        }
                    }

                    //Invoke event to tell others that Source has changed.
                    if (YElementSourceChanged != null)
                    {
                        YElementSourceChanged(this, new ElementSourceArgs(SelectedYSource, OldYSource));
                    }
                }
            }
        }

        /// <summary>
        /// gets or Sets VerticalFillDirection.
        /// </summary>
        /// <value>verticalFillDirection.</value>
        public FillDirections VerticalFillDirection
        {
            get
            {
                return verticalFillDirection;
            }

            set
            {
                if (verticalFillDirection != value)
                {
                    verticalFillDirection = value;
                    OnNotify("VerticalFillDirection");
                    DrawTestImage();
                }
            }
        }

        /// <summary>
        /// gets or Sets XMaximum.
        /// </summary>
        /// <value>xMaximum.</value>
        public double XMaximum
        {
            get
            {
                return xMaximum;
            }

            set
            {
                if (xMaximum != value)
                {
                    xMaximum = value;
                    OnNotify("XMaximum");

                    // Clamping the test value keeps it within the slider range in the properties
                    // panel. The unrounded value is still clamped again in DrawTestImage.
                    if (XTestValue > value)
                    {
                        XTestValue = value;
                    }

                    DrawTestImage();
                }
            }
        }

        /// <summary>
        /// gets or Sets XMinimum.
        /// </summary>
        /// <value>xMinimum.</value>
        public double XMinimum
        {
            get
            {
                return xMinimum;
            }

            set
            {
                if (xMinimum != value)
                {
                    xMinimum = value;
                    OnNotify("XMinimum");

                    // Raising the minimum above the current test value drags the test value up
                    // with it; for example, a minimum of 0.5 turns a test value of -1 into 0.5.
                    if (XTestValue < value)
                    {
                        XTestValue = value;
                    }

                    DrawTestImage();
                }
            }
        }

        /// <summary>
        /// gets or Sets XTestValue.
        /// </summary>
        /// <value>xTestValue.</value>
        public double XTestValue
        {
            get
            {
                return xTestValue;
            }

            set
            {
                xTestValue = value;
                OnNotify("XTestValue");
                DrawTestImage();
            }
        }

        /// <summary>
        /// Gets and sets the current SI Units.
        /// </summary>
        /// <value>yCurrentSIUnits.</value>
        public SIUnitTypes YCurrentSIUnits
        {
            get
            {
                return yCurrentSIUnits;
            }

            private set
            {
                if (yCurrentSIUnits != value)
                {
                    yCurrentSIUnits = value;
                    OnNotify("YCurrentSIUnits");
                }
            }
        }

        /// <summary>
        /// gets or Sets the ParameterType of this element - GPS, LapTiming, etc.
        /// </summary>
        /// <value>yElementParameterType.</value>
        public ElementParameterTypes YElementParameterType
        {
            get
            {
                return yElementParameterType;
            }

            set
            {
                if (yElementParameterType != value)
                {
                    yElementParameterType = value;
                    // Clearing the Y source first makes the old selection invalid for the new
                    // parameter type. Through the SelectedYSource setter this also raises
                    // YElementSourceChanged with a null new source.
                    SelectedYSource = null;
                    OnNotify("YElementParameterType");

                    // GPS and LapTiming leave the units to be set when a source is chosen; every
                    // other type has no unit mapping, so it is reset to NONE here.
                    switch (value)
                    {
                        case ElementParameterTypes.GPS:
                        case ElementParameterTypes.LapTiming:

                            break;

                        default:
                            YCurrentSIUnits = SIUnitTypes.NONE;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// gets or Sets YMaximum.
        /// </summary>
        /// <value>yMaximum.</value>
        public double YMaximum
        {
            get
            {
                return yMaximum;
            }

            set
            {
                if (yMaximum != value)
                {
                    yMaximum = value;
                    OnNotify("YMaximum");

                    if (YTestValue > value)
                    {
                        YTestValue = value;
                    }

                    DrawTestImage();
                }
            }
        }

        /// <summary>
        /// gets or Sets YMinimum.
        /// </summary>
        /// <value>yMinimum.</value>
        public double YMinimum
        {
            get
            {
                return yMinimum;
            }

            set
            {
                if (yMinimum != value)
                {
                    yMinimum = value;
                    OnNotify("YMinimum");

                    if (YTestValue < value)
                    {
                        YTestValue = value;
                    }

                    DrawTestImage();
                }
            }
        }

        /// <summary>
        /// gets or Sets YTestValue.
        /// </summary>
        /// <value>yTestValue.</value>
        public double YTestValue
        {
            get
            {
                return yTestValue;
            }

            set
            {
                yTestValue = value;
                OnNotify("YTestValue");
                DrawTestImage();
            }
        }

        /// <summary>
        /// gets or Sets PositionIndicator.
        /// </summary>
        /// <value>positionIndicator.</value>
        public Uri PositionIndicator
        {
            get
            {
                return positionIndicator;
            }

            set
            {
                if (positionIndicator != value)
                {
                    positionIndicator = value;
                    OnNotify("PositionIndicator");

                    // An existing marker is only removed from the canvas; on the first assignment
                    // AddChildContent is called instead so the base content is in place before the
                    // marker is added.
                    if (PositionMarker != null)
                    {
                        myCanvas.Children.Remove(PositionMarker);
                    }
                    else
                    {
                        AddChildContent();
                    }

                    // Each new image creates a fresh marker at the origin in this element's group;
                    // the PositionMarker setter also makes it the DynamicElement. DrawTestImage
                    // then places it at the test values.
                    PositionMarker = new NonMovableMarker(new Point(0, 0), value, properties.GroupName, true, true);
                    myCanvas.Children.Add(positionMarker);
                    DrawTestImage();
                }
            }
        }

        /// <summary>
        /// Gets or sets the control used to edit the properties of this GPlot.
        /// </summary>
        /// <value>The properties control.</value>
        private GPlotProperties PropertiesControl { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when YElement Source has changed.
        /// </summary>
        public static event EventHandler<ElementSourceArgs> YElementSourceChanged;

        /// <summary>
        /// DataLinked Element Selection has changed
        /// </summary>
        public event EventHandler<DLESelectedEventArgs> DLESelectionChange;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the GPlot class.
        /// </summary>
        /// <param name="autoSelectItem">If set to <c>true</c>, a mouse up on the component selects it.</param>
        /// <param name="makeEditable">If set to <c>true</c>, the element is editable.</param>
        public GPlot(bool autoSelectItem, bool makeEditable) : base(autoSelectItem, makeEditable)
        {
            InitialiseGPlot();
        }

        /// <summary>
        /// Initializes a new instance of the GPlot class.
        /// </summary>
        /// <param name="autoSelectItem">If set to <c>true</c>, a mouse up on the component selects it.</param>
        /// <param name="makeEditable">If set to <c>true</c>, the element is editable.</param>
        /// <param name="location">The location to place this element in its parent container.</param>
        public GPlot(bool autoSelectItem, bool makeEditable, Point location) : base(autoSelectItem, makeEditable, location)
        {
            InitialiseGPlot();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clones this instance of GPlot.
        /// </summary>
        /// <returns>The cloned object.</returns>
        public override object Clone()
        {
            // The clone is created non-selectable and non-editable. The ranges are copied before
            // any test value, and the Y parameter type is copied before the Y source because
            // setting the type clears the source.
            GPlot returnElement = new GPlot(false, false);

            returnElement.XMinimum = XMinimum;
            returnElement.XMaximum = XMaximum;
            returnElement.YMinimum = YMinimum;
            returnElement.YMaximum = YMaximum;
            returnElement.YElementParameterType = YElementParameterType;
            returnElement.SelectedYSource = SelectedYSource;
            // Setting PositionIndicator builds a fresh marker, which is then replaced by a clone
            // of this element's marker when one exists.
            returnElement.PositionIndicator = PositionIndicator;
            returnElement.HorizontalFillDirection = HorizontalFillDirection;
            returnElement.VerticalFillDirection = VerticalFillDirection;
            if (positionMarker != null)
            {
                returnElement.PositionMarker = (NonMovableMarker)positionMarker.Clone();
            }

            // The base-class overload copies the shared element state into the clone.
            Clone(returnElement);
            return returnElement;
        }

        /// <summary>
        /// DeSelects the item.
        /// </summary>
        /// <param name="DeSelectThis">if set to <c>true</c>, de select this.</param>
        public override void DeSelectItem(bool DeSelectThis)
        {
            base.DeSelectItem(DeSelectThis);
            // The properties panel is discarded only when this item is really deselected, after
            // listeners have been given the old panel so they can remove it.
            if (DeSelectThis && IsSelected == false)
            {
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(PropertiesControl, SelectionType.deselected));
                }

                PropertiesControl = null;
            }
        }

        /// <summary>
        /// Selects the item.
        /// </summary>
        public override void SelectItem()
        {
            SelectItem(true);

            if (IsSelected == true)
            {
                // A new properties panel is created on each selection and handed to listeners
                // through DLESelectionChange.
                PropertiesControl = new GPlotProperties(this);

                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(PropertiesControl, SelectionType.selected));
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Renders the visual for a frameworkElement directly into the drawing context for a control
        /// that is being designed in the VideoVBOX Setup.
        /// This is called when created and when its size is modified.
        /// </summary>
        /// <param name="drawingContext">The context used to draw the visual within a control.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // The marker is repositioned on every render so it follows changes to Width and
            // Height.
            DrawTestImage();
        }

        /// <summary>
        /// Called when [render size changed].
        /// </summary>
        /// <param name="sizeInfo">The size info.</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            DrawTestImage();
        }

        /// <summary>
        /// Draws the test image.
        /// </summary>
        private void DrawTestImage()
        {
            if (positionMarker != null)
            {
                // The test values are clamped to their ranges so the marker never leaves the plot
                // area.
                double x = XTestValue;

                // Limit X Out-Of-Range values.
                if (x < XMinimum)
                {
                    x = XMinimum;
                }

                if (x > XMaximum)
                {
                    x = XMaximum;
                }

                double y = YTestValue;

                // Limit Y Out-Of-Range values.
                if (y < YMinimum)
                {
                    y = YMinimum;
                }

                if (y > YMaximum)
                {
                    y = YMaximum;
                }

                // FindExactValue maps a value from the range onto pixels. With the -2..2 defaults
                // and a Width of 200, x = 1 maps to 150.
                double newXMarkerPixelPosition = MathsFunctions.FindExactValue(XMinimum, XMaximum, x, 0, Width);
                double newYMarkerPixelPosition = MathsFunctions.FindExactValue(YMinimum, YMaximum, y, 0, Height);

                if (HorizontalFillDirection == FillDirections.LeftToRight)
                {
                    if (VerticalFillDirection == FillDirections.TopToBottom)
                    {
                        // The marker's centre sits on the point, so half its size is subtracted.
                        // ActualWidth is zero until the marker has been laid out.
                        SetLeft(positionMarker, newXMarkerPixelPosition - (positionMarker.ActualWidth / 2));
                        SetTop(positionMarker, newYMarkerPixelPosition - (positionMarker.ActualHeight / 2));
                    }
                    else
                    {
                        SetLeft(positionMarker, newXMarkerPixelPosition - (positionMarker.ActualWidth / 2));
                        // For bottom-to-top the pixel offset is measured up from the bottom edge.
                        // With Height 200 and y mapped to 150, the centre lands at 50 from the
                        // top.
                        SetTop(positionMarker, Height - (newYMarkerPixelPosition + (positionMarker.ActualHeight / 2)));
                    }
                }
                else
                {
                    if (VerticalFillDirection == FillDirections.TopToBottom)
                    {
                        // For right-to-left the horizontal offset is mirrored from the right edge.
                        SetLeft(positionMarker, Width - (newXMarkerPixelPosition + (positionMarker.ActualWidth / 2)));
                        SetTop(positionMarker, newYMarkerPixelPosition - (positionMarker.ActualHeight / 2));
                    }
                    else
                    {
                        SetLeft(positionMarker, Width - (newXMarkerPixelPosition + (positionMarker.ActualWidth / 2)));
                        SetTop(positionMarker, Height - (newYMarkerPixelPosition + (positionMarker.ActualHeight / 2)));
                    }
                }
            }
        }

        /// <summary>
        /// Resets the Element to it's Default State.
        /// </summary>
        private void InitialiseGPlot()
        {
            // The defaults plot lateral acceleration on X against longitudinal acceleration on Y,
            // both from GPS.
            ElementParameterType = ElementParameterTypes.GPS;
            SelectedSource = (string)Application.Current.Resources["GPSParameters_LatAcc"];
            YElementParameterType = ElementParameterTypes.GPS;
            SelectedYSource = (string)Application.Current.Resources["GPSParameters_LongAcc"];

            PositionIndicator = HelperFunctions.GetRedDotUri();
            AddChildContent();
            // Building the default state counts as a modification, so the flag is cleared to leave
            // a new element unmodified.
            Properties.IsModified = false;

            //Listen for the Group Name changing so the marker follows this item's group
            properties.PropertyChanged += (s, e) =>
            {
                //If the group name has changed
                if (string.Equals(e.PropertyName, "GroupName"))
                {
                    //Group the markers
                    if (positionMarker != null)
                    {
                        PositionMarker.Properties.GroupName = Properties.GroupName;
                    }
                }
            };
        }
        #endregion
    }
}
