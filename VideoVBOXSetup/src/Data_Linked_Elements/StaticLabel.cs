using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// A line of fixed text in a chosen font, size and colour; the element is sized to its text.
    /// The text is drawn on the adorner layer by DynamicControlAdorner, through the render
    /// override the label subscribes (ValueText replaces it with its own), and into the element
    /// itself while the scene is busy so that it is part of a saved rendering. It is also the base
    /// of ValueText and holds the display formats ValueText uses.
    /// </summary>
    public class StaticLabel : DataLinkedElement
    {
        /// <summary>
        /// The text shown.
        /// </summary>
        protected string displayString;

        /// <summary>
        /// The font size.
        /// </summary>
        protected double sizeOfFont = 24;

        /// <summary>
        /// Whether the text is italic.
        /// </summary>
        protected bool isItalic;

        /// <summary>
        /// The adorner the text is drawn on while the label is on a scene.
        /// </summary>
        protected DynamicControlAdorner dynamicAdorner;

        /// <summary>
        /// The format of a GPS date.
        /// </summary>
        protected GPSDateFormats gpsDateFormat;

        private FontFamily font = new FontFamily("Arial");
        private Color colour = Colors.White;
        private bool isBold;
        private LatLongFormats latLongFormat;
        private TimeFormats timeFormat;
        private GPSTimeFormats gpsTimeFormat;
        private PerformanceTestDisplaySources performanceTestDisplaySource;
        private UIElement propertiesControl;
        private AdornerLayer adornerLayer;

        /// <summary>
        /// Initializes a new label at the top-left corner of its parent.
        /// </summary>
        public StaticLabel(bool autoSelectItem, bool makeEditable)
            : base(autoSelectItem, makeEditable)
        {
            InitialiseStaticLabel();
        }

        /// <summary>
        /// Initializes a new label at the given location.
        /// </summary>
        public StaticLabel(bool autoSelectItem, bool makeEditable, Point location)
            : base(autoSelectItem, makeEditable, location)
        {
            InitialiseStaticLabel();
        }

        /// <summary>
        /// Occurs when the label is selected or deselected, with its properties panel.
        /// </summary>
        public virtual event EventHandler<DLESelectedEventArgs> DLESelectionChange;

        /// <summary>
        /// Gets or sets the text shown.
        /// </summary>
        public string DisplayString
        {
            get { return displayString; }
            set
            {
                if (displayString != value)
                {
                    displayString = value;
                    OnNotify("DisplayString");
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Gets or sets the font.
        /// </summary>
        public FontFamily Font
        {
            get { return font; }
            set
            {
                font = value;
                OnNotify("Font");
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Gets or sets the font size.
        /// </summary>
        public double SizeOfFont
        {
            get { return sizeOfFont; }
            set
            {
                if (sizeOfFont != value)
                {
                    sizeOfFont = value;
                    OnNotify("SizeOfFont");
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Gets or sets the text colour.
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
        /// Gets or sets whether the text is bold.
        /// </summary>
        public bool IsBold
        {
            get { return isBold; }
            set
            {
                if (isBold != value)
                {
                    isBold = value;
                    OnNotify("IsBold");
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the text is italic.
        /// </summary>
        public bool IsItalic
        {
            get { return isItalic; }
            set
            {
                if (isItalic != value)
                {
                    isItalic = value;
                    OnNotify("IsItalic");
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Gets or sets the format of a latitude or longitude.
        /// </summary>
        public LatLongFormats LatLongFormat
        {
            get { return latLongFormat; }
            set
            {
                if (latLongFormat != value)
                {
                    latLongFormat = value;
                    OnNotify("LatLongFormat");
                }
            }
        }

        /// <summary>
        /// Gets or sets the format of a time.
        /// </summary>
        public TimeFormats TimeFormat
        {
            get { return timeFormat; }
            set
            {
                if (timeFormat != value)
                {
                    timeFormat = value;
                    OnNotify("TimeFormat");
                }
            }
        }

        /// <summary>
        /// Gets or sets the format of a GPS time.
        /// </summary>
        public GPSTimeFormats GPSTimeFormat
        {
            get { return gpsTimeFormat; }
            set
            {
                if (gpsTimeFormat != value)
                {
                    gpsTimeFormat = value;
                    OnNotify("GPSTimeFormat");
                }
            }
        }

        /// <summary>
        /// Gets or sets the format of a GPS date.
        /// </summary>
        public GPSDateFormats GPSDateFormat
        {
            get { return gpsDateFormat; }
            set
            {
                if (gpsDateFormat != value)
                {
                    gpsDateFormat = value;
                    OnNotify("GPSDateFormat");
                }
            }
        }

        /// <summary>
        /// Gets or sets which result of a performance test is shown.
        /// </summary>
        public PerformanceTestDisplaySources PerformanceTestDisplaySource
        {
            get { return performanceTestDisplaySource; }
            set
            {
                if (performanceTestDisplaySource != value)
                {
                    performanceTestDisplaySource = value;
                    OnNotify("PerformanceTestDisplaySource");
                }
            }
        }

        /// <summary>
        /// Gets or sets the handler that draws the label on its adorner.
        /// </summary>
        internal EventHandler<RenderOverrideEventArgs> RenderOverride { get; set; }

        /// <summary>
        /// Returns a copy of the label, not selected and not on any scene.
        /// </summary>
        public override object Clone()
        {
            StaticLabel clone = new StaticLabel(false, false);
            Clone(clone);
            return clone;
        }

        /// <summary>
        /// Copies the shared element state and the text settings into another label.
        /// </summary>
        public void Clone(StaticLabel target)
        {
            base.Clone(target);
            target.DisplayString = DisplayString;
            target.Font = Font;
            target.SizeOfFont = SizeOfFont;
            target.Colour = Colour;
            target.IsBold = IsBold;
            target.IsItalic = IsItalic;
            target.LatLongFormat = LatLongFormat;
            target.TimeFormat = TimeFormat;
            target.GPSTimeFormat = GPSTimeFormat;
            target.GPSDateFormat = GPSDateFormat;
            target.PerformanceTestDisplaySource = PerformanceTestDisplaySource;
            target.Properties.IsModified = Properties.IsModified;
        }

        /// <summary>
        /// Selects the label and shows its properties panel: the text and a font picker.
        /// </summary>
        public override void SelectItem()
        {
            SelectItem(true);
            if (IsSelected)
            {
                TextBox text = new TextBox();
                Binding textBinding = new Binding("DisplayString");
                textBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                textBinding.NotifyOnSourceUpdated = true;
                text.SetBinding(TextBox.TextProperty, textBinding);
                Binding.AddSourceUpdatedHandler(text, delegate { Properties.IsModified = true; });

                FontPicker fontPicker = new FontPicker();
                Binding colourBinding = new Binding("Colour");
                colourBinding.Mode = BindingMode.TwoWay;
                fontPicker.SetBinding(FontPicker.ColourProperty, colourBinding);
                fontPicker.MonospaceVisible = Visibility.Collapsed;

                StackPanel panel = new StackPanel();
                panel.Children.Add(text);
                panel.Children.Add(fontPicker);
                panel.DataContext = this;
                Grid.SetRow(panel, 2);
                propertiesControl = panel;
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.selected));
                }
            }
        }

        /// <summary>
        /// Deselects the label and removes its properties panel.
        /// </summary>
        public override void DeSelectItem(bool DeSelectThis)
        {
            base.DeSelectItem(DeSelectThis);
            if (DeSelectThis && !IsSelected && propertiesControl != null)
            {
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.deselected));
                }
                propertiesControl = null;
            }
        }

        /// <summary>
        /// Redraws the adorner; while the scene is busy (being saved) the text is drawn into the
        /// element itself.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (dynamicAdorner != null)
            {
                dynamicAdorner.InvalidateVisual();
            }
            if (((SceneProperties)Application.Current.Resources["currentSceneProperties"]).SceneBusy)
            {
                DrawLabel(drawingContext);
            }
        }

        private void InitialiseStaticLabel()
        {
            displayString = (string)Application.Current.Resources["StaticLabel"];
            DynamicControlAdorner.OnRenderOverrideSubscribe(this, RenderLabel);
            Loaded += StaticLabel_Loaded;
            Unloaded += StaticLabel_Unloaded;
            IsVisibleChanged += delegate
            {
                if (dynamicAdorner != null)
                {
                    dynamicAdorner.InvalidateVisual();
                }
            };
            Properties.IsModified = false;
        }

        private void StaticLabel_Loaded(object sender, RoutedEventArgs e)
        {
            adornerLayer = AdornerLayer.GetAdornerLayer(this);
            if (dynamicAdorner == null && adornerLayer != null)
            {
                dynamicAdorner = new DynamicControlAdorner(this);
                adornerLayer.Add(dynamicAdorner);
            }
        }

        private void StaticLabel_Unloaded(object sender, RoutedEventArgs e)
        {
            if (dynamicAdorner != null)
            {
                adornerLayer.Remove(dynamicAdorner);
                dynamicAdorner = null;
            }
        }

        private void RenderLabel(object sender, RenderOverrideEventArgs e)
        {
            DrawLabel(e.dc);
        }

        /// <summary>
        /// Sizes the label to its text and draws the text at its top-left corner.
        /// </summary>
        private void DrawLabel(DrawingContext drawingContext)
        {
            if (!string.IsNullOrEmpty(displayString) && sizeOfFont > 0)
            {
                FormattedText text = new FormattedText(displayString, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                    new Typeface(Font, IsItalic ? FontStyles.Italic : FontStyles.Normal, IsBold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal),
                    sizeOfFont, new SolidColorBrush(Colour));
                Width = Math.Ceiling(text.WidthIncludingTrailingWhitespace);
                Height = Math.Ceiling(text.Height);
                drawingContext.DrawText(text, new Point(0, 0));
            }
        }
    }
}
