/*
 * Properties panel for a display-range element. It binds itself to the element, shrinks the text
 * font when the text stops fitting, lets the user add or delete ranges and pick an image for each
 * range, and loads a background sized to enclose every range. It also stops the transparency
 * checkbox from being cleared while the background image is smaller than the ranges need. Every
 * handler reads the element supplied by the constructor that takes an item.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using VideoVBOXSetup.File_Routines;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Class for the DisplayRange Properties control
    /// </summary>
    public partial class DisplayRangeProperties : UserControl
    {
        /// <summary>
        /// Assigned only by the constructor that takes an item. All the handlers read it.
        /// </summary>
        private DisplayRange DisplayRangeElement;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">Display range element</param>
        public DisplayRangeProperties(DisplayRange item)
        {
            InitializeComponent();
            DisplayRangeElement = item;
            // Any later change to the element's text re-runs the fit check in
            // Text_PropertyChanged.
            DisplayRangeElement.Text.PropertyChanged += Text_PropertyChanged;
            // Places this panel in row 2 of the parent Grid.
            Grid.SetRow(this,2);

            // XAML bindings resolve against the element itself.
            this.DataContext = DisplayRangeElement;
        }

        private delegate void ReduceFontSizeDelegate();
        private void Text_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Selection toggles are ignored, and every other text property change recomputes the
            // fitting size.
            if (e.PropertyName != "IsSelected")
            {
                double newFontSize = DisplayRange.MakeTextFit(DisplayRangeElement);
                // The font is only ever reduced. A fit size equal to or larger than the current
                // one leaves everything unchanged.
                if (newFontSize < DisplayRangeElement.Text.SizeOfFont)
                {
                    // Writes both the element's font size and the font selector's text box, so the
                    // two stay in step.
                    ReduceFontSizeDelegate ReduceFontSize = delegate
                    {
                        HelperFunctions.WaitForPriority();
                        DisplayRangeElement.Text.SizeOfFont = newFontSize;
                        FontSelector.SizeOfFont.Text = newFontSize.ToString();
                    };
                    // BeginInvoke queues the update on the selector's UI dispatcher and returns at
                    // once, so the change is applied after this handler finishes.
                    FontSelector.Dispatcher.BeginInvoke(ReduceFontSize);
                }
            }
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        public DisplayRangeProperties()
        {
            InitializeComponent();
        }

        private void myExpander_ButtonPressed(object sender, EventArgs e)
        {
            ElementFileRoutines fileRoutineObject = new ElementFileRoutines();

            // Builds the bounding extent as the largest right edge (X + Width) and bottom edge (Y
            // + Height) over the default range and all ranges. For example, a default range at
            // (10,5) sized 100x40 gives 110x45, and a range at (50,60) sized 80x30 raises this to
            // 130x90.
            Size maxSize = new Size(0, 0);

            if (DisplayRangeElement.DefaultRange[0].ItemSize.Width + DisplayRangeElement.DefaultRange[0].Location.X > maxSize.Width)
            {
                maxSize.Width = DisplayRangeElement.DefaultRange[0].ItemSize.Width + DisplayRangeElement.DefaultRange[0].Location.X;
            }

            if (DisplayRangeElement.DefaultRange[0].ItemSize.Height + DisplayRangeElement.DefaultRange[0].Location.Y > maxSize.Height)
            {
                maxSize.Height = DisplayRangeElement.DefaultRange[0].ItemSize.Height + DisplayRangeElement.DefaultRange[0].Location.Y;
            }

            foreach (DispRange rangeItem in DisplayRangeElement.Ranges)
            {
                if (rangeItem.ItemSize.Width + rangeItem.Location.X > maxSize.Width)
                {
                    maxSize.Width = rangeItem.ItemSize.Width + rangeItem.Location.X;
                }

                if (rangeItem.ItemSize.Height + rangeItem.Location.Y > maxSize.Height)
                {
                    maxSize.Height = rangeItem.ItemSize.Height + rangeItem.Location.Y;
                }
            }

            // Adds a 20-pixel margin before the size is handed to LoadBackgroundImage, so 130x90
            // becomes 150x110.
            maxSize.Width += 20;
            maxSize.Height += 20;

            fileRoutineObject.LoadBackgroundImage(DisplayRangeElement, maxSize);
        }

        private void AddRange_ButtonPressed(object sender, EventArgs e)
        {
            // The new range is created with this element as its owner and appears through the
            // bound collection.
            DisplayRangeElement.Ranges.Add(new DispRange(DisplayRangeElement));
        }

        private void LoadRangeImage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Uri imageUri;
            ElementFileRoutines fileRoutineObject = new ElementFileRoutines();
            // Passes the element size reduced by 20 in each direction, together with a fixed 20x20
            // size.
            imageUri = fileRoutineObject.LoadBackgroundImage(new Size(DisplayRangeElement.Properties.Size.Width - 20, DisplayRangeElement.Properties.Size.Height - 20),
                                                             DisplayRangeElement, new Size(20, 20));
            // When the returned URI is null, the range keeps its current image and size.
            if (imageUri != null)
            {
                ((DispRange)((Button)sender).DataContext).ImageUri = imageUri.OriginalString;
                // The image is loaded only to read its pixel dimensions, which become the range's
                // ItemSize.
                System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage(imageUri);
                ((DispRange)((Button)sender).DataContext).ItemSize = new Size(image.PixelWidth, image.PixelHeight);
                image = null;
            }
        }

        private void Delete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The range to remove is the DataContext of the button that raised the event.
            DisplayRangeElement.Ranges.Remove((DispRange)((Button)e.Source).DataContext);
        }

        /// <summary>
        /// PreviewMouseDown fires before the checkbox toggles, so setting Handled cancels the
        /// click. The check runs only while the element is transparent, which is when the click
        /// would clear it.
        /// </summary>
        private void CheckBox_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (DisplayRangeElement.Properties.IsTransparent)
            {
                Size maxSize = new Size(0, 0);

                if (DisplayRangeElement.DefaultRange[0].ItemSize.Width + DisplayRangeElement.DefaultRange[0].Location.X > maxSize.Width)
                {
                    maxSize.Width = DisplayRangeElement.DefaultRange[0].ItemSize.Width + DisplayRangeElement.DefaultRange[0].Location.X;
                    // Here the extent is reduced by 10 whenever the offset is at least 10. For
                    // example, X=30 with Width=100 gives 120, while X=5 gives 105 unchanged.
                    if (DisplayRangeElement.DefaultRange[0].Location.X >= 10)
                    {
                        maxSize.Width -= 10;
                    }
                }

                if (DisplayRangeElement.DefaultRange[0].ItemSize.Height + DisplayRangeElement.DefaultRange[0].Location.Y > maxSize.Height)
                {
                    maxSize.Height = DisplayRangeElement.DefaultRange[0].ItemSize.Height + DisplayRangeElement.DefaultRange[0].Location.Y;
                    if (DisplayRangeElement.DefaultRange[0].Location.Y >= 10)
                    {
                        maxSize.Height -= 10;
                    }
                }

                // Each range is compared by its unadjusted edge against the already reduced
                // maximum, and the 10 is subtracted only when that range raises the maximum.
                foreach (DispRange rangeItem in DisplayRangeElement.Ranges)
                {
                    if (rangeItem.ItemSize.Width + rangeItem.Location.X > maxSize.Width)
                    {
                        maxSize.Width = rangeItem.ItemSize.Width + rangeItem.Location.X;
                        if (rangeItem.Location.X >= 10)
                        {
                            maxSize.Width -= 10;
                        }
                    }

                    if (rangeItem.ItemSize.Height + rangeItem.Location.Y > maxSize.Height)
                    {
                        maxSize.Height = rangeItem.ItemSize.Height + rangeItem.Location.Y;
                        if (rangeItem.Location.Y >= 10)
                        {
                            maxSize.Height -= 10;
                        }
                    }
                }

                System.Windows.Media.Imaging.BitmapImage image;
                if (DisplayRangeElement.Properties.BackgroundImageUri != null)
                {
                    image = new System.Windows.Media.Imaging.BitmapImage(DisplayRangeElement.Properties.BackgroundImageUri);
                }
                else
                {
                    // Without a background image, the built-in resource image is measured instead.
                    image = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Data_Linked_Elements/Base/newElement.BMP"));
                }
                // The image must be at least the extent plus 20 in each direction. An extent of
                // 120x80 needs 140x100, and anything smaller shows the message and blocks the
                // toggle.
                if (image.PixelWidth < maxSize.Width + 20 || image.PixelHeight < maxSize.Height + 20)
                {
                    ((InformationMessage)System.Windows.Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)System.Windows.Application.Current.Resources["Information"],
                                                                                            (string)System.Windows.Application.Current.Resources["Unable to remove transparency, background image is too small"]);
                    e.Handled = true;
                }
                image = null;
            }
        }
    }
}
