using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Shows one image or text out of a list, chosen by which range the value falls in: the first
    /// of Ranges whose Minimum to Maximum holds the test value, else the default range. Text
    /// ranges are drawn in the font of Text.
    /// </summary>
    public class DisplayRange : DataLinkedElement
    {
        private DisplayRangeProperties propertiesControl;
        private double testValue;

        /// <summary>
        /// Initializes a new display range at the top-left corner of its parent.
        /// </summary>
        public DisplayRange(bool autoSelectItem, bool makeEditable)
            : base(autoSelectItem, makeEditable)
        {
            InitialiseDisplayRange();
        }

        /// <summary>
        /// Initializes a new display range at the given location.
        /// </summary>
        public DisplayRange(bool autoSelectItem, bool makeEditable, Point location)
            : base(autoSelectItem, makeEditable, location)
        {
            InitialiseDisplayRange();
        }

        /// <summary>
        /// Occurs when the display range is selected or deselected, with its properties panel.
        /// </summary>
        public event EventHandler<DLESelectedEventArgs> DLESelectionChange;

        /// <summary>
        /// Gets the default range (one item), shown when no range holds the value.
        /// </summary>
        public ObservableCollection<DispRange> DefaultRange { get; private set; }

        /// <summary>
        /// Gets the ranges.
        /// </summary>
        public ObservableCollection<DispRange> Ranges { get; private set; }

        /// <summary>
        /// Gets the font, size, style and colour of the text ranges.
        /// </summary>
        public DisplayRangeText Text { get; private set; }

        /// <summary>
        /// Gets or sets the value that chooses the range shown; NaN shows the default range.
        /// </summary>
        public double TestValue
        {
            get { return testValue; }
            set
            {
                testValue = value;
                OnNotify("TestValue");
                ShowRange();
            }
        }

        /// <summary>
        /// Returns the largest font size, up to the current one, at which every text range fits in
        /// the element from its location.
        /// </summary>
        public static double MakeTextFit(DisplayRange displayRange)
        {
            double size = displayRange.Text.SizeOfFont;
            foreach (DispRange range in displayRange.DefaultRange.Concat(displayRange.Ranges))
            {
                if (range.DispRangeType == DispRangeTypes.Text && !string.IsNullOrEmpty(range.Text))
                {
                    FormattedText text = displayRange.Text.Format(range.Text);
                    double fit = Math.Min((displayRange.Properties.Size.Width - range.Location.X) / text.WidthIncludingTrailingWhitespace,
                                          (displayRange.Properties.Size.Height - range.Location.Y) / text.Height);
                    if (fit < 1)
                    {
                        size = Math.Min(size, Math.Max(1, Math.Floor(displayRange.Text.SizeOfFont * fit)));
                    }
                }
            }
            return size;
        }

        /// <summary>
        /// Hides the range shown, leaving only the background; it may be called from any thread.
        /// </summary>
        public void HideMyCanvas()
        {
            myCanvas.Dispatcher.Invoke(new Action(delegate { myCanvas.Visibility = Visibility.Hidden; }));
        }

        /// <summary>
        /// Shows the range again after HideMyCanvas; it may be called from any thread.
        /// </summary>
        public void ShowMyCanvas()
        {
            myCanvas.Dispatcher.Invoke(new Action(delegate { myCanvas.Visibility = Visibility.Visible; }));
        }

        /// <summary>
        /// Selects the display range and shows its properties panel.
        /// </summary>
        public override void SelectItem()
        {
            SelectItem(true);
            if (IsSelected)
            {
                propertiesControl = new DisplayRangeProperties(this);
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.selected));
                }
            }
        }

        /// <summary>
        /// Deselects the display range and removes its properties panel.
        /// </summary>
        public override void DeSelectItem(bool DeSelectThis)
        {
            base.DeSelectItem(DeSelectThis);
            if (DeSelectThis && !IsSelected)
            {
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.deselected));
                }
                propertiesControl = null;
            }
        }

        /// <summary>
        /// Returns a copy of the display range, with copies of its ranges and text settings, not
        /// selected and not on any scene.
        /// </summary>
        public override object Clone()
        {
            DisplayRange clone = new DisplayRange(false, false);
            clone.DefaultRange[0] = DefaultRange[0].Clone(clone);
            foreach (DispRange range in Ranges)
            {
                clone.Ranges.Add(range.Clone(clone));
            }
            clone.Text.Font = Text.Font;
            clone.Text.SizeOfFont = Text.SizeOfFont;
            clone.Text.IsBold = Text.IsBold;
            clone.Text.IsItalic = Text.IsItalic;
            clone.Text.Colour = Text.Colour;
            clone.TestValue = TestValue;
            Clone(clone);
            return clone;
        }

        /// <summary>
        /// Shows the range chosen by the test value.
        /// </summary>
        internal void ShowRange()
        {
            DispRange range = Ranges.FirstOrDefault(r => r.Minimum <= TestValue && TestValue <= r.Maximum) ?? DefaultRange[0];
            myCanvas.Children.Clear();
            FrameworkElement shown = null;
            if (range.DispRangeType == DispRangeTypes.Image && !string.IsNullOrEmpty(range.ImageUri))
            {
                Image image = new Image();
                image.Source = new BitmapImage(new Uri(range.ImageUri));
                image.Stretch = Stretch.Fill;
                image.Width = range.ItemSize.Width;
                image.Height = range.ItemSize.Height;
                shown = image;
            }
            else if (range.DispRangeType == DispRangeTypes.Text && !string.IsNullOrEmpty(range.Text))
            {
                TextBlock text = new TextBlock();
                text.Text = range.Text;
                text.FontFamily = Text.Font;
                text.FontSize = Text.SizeOfFont;
                text.FontWeight = Text.IsBold ? FontWeights.Bold : FontWeights.Normal;
                text.FontStyle = Text.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                text.Foreground = new SolidColorBrush(Text.Colour);
                shown = text;
            }
            if (shown != null)
            {
                Canvas.SetLeft(shown, range.Location.X);
                Canvas.SetTop(shown, range.Location.Y);
                myCanvas.Children.Add(shown);
            }
        }

        private void InitialiseDisplayRange()
        {
            Text = new DisplayRangeText();
            DefaultRange = new ObservableCollection<DispRange>();
            Ranges = new ObservableCollection<DispRange>();
            AddChildContent();

            // Any change to the ranges or the text settings redraws the range shown.
            PropertyChangedEventHandler redraw = delegate { ShowRange(); };
            NotifyCollectionChangedEventHandler watch = delegate(object sender, NotifyCollectionChangedEventArgs e)
            {
                if (e.NewItems != null)
                {
                    foreach (DispRange range in e.NewItems)
                    {
                        range.PropertyChanged += redraw;
                    }
                }
                Properties.IsModified = true;
                ShowRange();
            };
            DefaultRange.CollectionChanged += watch;
            Ranges.CollectionChanged += watch;
            Text.PropertyChanged += redraw;
            Text.PropertyChanged += delegate { Properties.IsModified = true; };
            DefaultRange.Add(new DispRange(this));
            TestValue = double.NaN;
            Properties.IsModified = false;
        }
    }

    /// <summary>
    /// One range of a display range: what it shows (an image or a text) and where, for values from
    /// Minimum to Maximum.
    /// </summary>
    public class DispRange : INotifyPropertyChanged
    {
        private DispRangeTypes dispRangeType;
        private string imageUri;
        private Size itemSize;
        private Point location;
        private double minimum;
        private double maximum;
        private string text = string.Empty;

        /// <summary>
        /// Initializes a new range; a range of a display range starts where its default range is.
        /// </summary>
        /// <param name="owner">The display range the range is for; null when it has none yet.</param>
        public DispRange(DisplayRange owner)
        {
            if (owner != null && owner.DefaultRange.Count > 0)
            {
                location = owner.DefaultRange[0].Location;
            }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets whether the range shows an image or a text.
        /// </summary>
        public DispRangeTypes DispRangeType
        {
            get { return dispRangeType; }
            set { dispRangeType = value; OnNotify("DispRangeType"); }
        }

        /// <summary>
        /// Gets or sets the image file shown.
        /// </summary>
        public string ImageUri
        {
            get { return imageUri; }
            set { imageUri = value; OnNotify("ImageUri"); }
        }

        /// <summary>
        /// Gets or sets the size of the image shown.
        /// </summary>
        public Size ItemSize
        {
            get { return itemSize; }
            set { itemSize = value; OnNotify("ItemSize"); }
        }

        /// <summary>
        /// Gets or sets where the image or text is shown in the element.
        /// </summary>
        public Point Location
        {
            get { return location; }
            set { location = value; OnNotify("Location"); }
        }

        /// <summary>
        /// Gets or sets the lowest value of the range.
        /// </summary>
        public double Minimum
        {
            get { return minimum; }
            set { minimum = value; OnNotify("Minimum"); }
        }

        /// <summary>
        /// Gets or sets the highest value of the range.
        /// </summary>
        public double Maximum
        {
            get { return maximum; }
            set { maximum = value; OnNotify("Maximum"); }
        }

        /// <summary>
        /// Gets or sets the text shown.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; OnNotify("Text"); }
        }

        /// <summary>
        /// Returns a copy of the range for another display range.
        /// </summary>
        internal DispRange Clone(DisplayRange owner)
        {
            DispRange clone = new DispRange(owner);
            clone.DispRangeType = DispRangeType;
            clone.ImageUri = ImageUri;
            clone.ItemSize = ItemSize;
            clone.Location = Location;
            clone.Minimum = Minimum;
            clone.Maximum = Maximum;
            clone.Text = Text;
            return clone;
        }

        private void OnNotify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// The font, size, style and colour the text ranges of a display range are drawn in.
    /// </summary>
    public class DisplayRangeText : INotifyPropertyChanged
    {
        private FontFamily font = new FontFamily("Arial");
        private double sizeOfFont = 24;
        private bool isBold;
        private bool isItalic;
        private Color colour = Colors.White;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the font.
        /// </summary>
        public FontFamily Font
        {
            get { return font; }
            set { font = value; OnNotify("Font"); }
        }

        /// <summary>
        /// Gets or sets the font size.
        /// </summary>
        public double SizeOfFont
        {
            get { return sizeOfFont; }
            set { sizeOfFont = value; OnNotify("SizeOfFont"); }
        }

        /// <summary>
        /// Gets or sets whether the text is bold.
        /// </summary>
        public bool IsBold
        {
            get { return isBold; }
            set { isBold = value; OnNotify("IsBold"); }
        }

        /// <summary>
        /// Gets or sets whether the text is italic.
        /// </summary>
        public bool IsItalic
        {
            get { return isItalic; }
            set { isItalic = value; OnNotify("IsItalic"); }
        }

        /// <summary>
        /// Gets or sets the text colour.
        /// </summary>
        public Color Colour
        {
            get { return colour; }
            set { colour = value; OnNotify("Colour"); }
        }

        /// <summary>
        /// Returns the given text laid out in these settings.
        /// </summary>
        internal FormattedText Format(string text)
        {
            return new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(Font, IsItalic ? FontStyles.Italic : FontStyles.Normal, IsBold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal),
                SizeOfFont, new SolidColorBrush(Colour));
        }

        private void OnNotify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
