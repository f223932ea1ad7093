using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.IO;

namespace VideoVBOXSetup.File_Routines
{
    /// <summary>
    /// Interaction logic for CustomSaveDialog.xaml
    /// </summary>
    public partial class CustomSaveDialog : Window
    {
        /// <summary>
        /// Collapsed when the dialog is opened without a thumbnail list, which hides both the New
        /// Theme button and the thumbnail viewer.
        /// </summary>
        public Visibility ExtraItemsVisibility
        {
            get; private set;
        }
        /// <summary>
        /// standard constructor
        /// </summary>
        public CustomSaveDialog(ObservableCollection<Uri> list)
        {
            SceneProperties props = (SceneProperties)System.Windows.Application.Current.Resources["currentSceneProperties"];
            // Set before InitializeComponent. The property raises no change notification, so the
            // Visibility bindings on the button and list only ever see the value it holds when
            // they are first read.
            ExtraItemsVisibility = list == null ? Visibility.Collapsed : Visibility.Visible;
            this.InitializeComponent();
            ImageSource image = VideoVBOXSetup.Window1.SetIconImage();
            if (image != null)
            {
                this.Icon = image;
            }
            // With the button and thumbnail list collapsed, only the name row is left, so the
            // window shrinks to fit it.
            if (ExtraItemsVisibility == Visibility.Collapsed)
            {
                this.MinHeight = 125;
                this.Height = 125;
            }
            Scenes scenes = (Scenes)System.Windows.Application.Current.Resources["sceneThumbnailImages"];
            Elements elements = (Elements)System.Windows.Application.Current.Resources["elementThumbnailImages"];
            // With no list, or the element list, the name box starts empty. The scene list
            // pre-fills it with the current scene name. Any other list pre-fills it with the name
            // of the selected data-linked element, so that element must be set when the dialog
            // opens.
            if (list != null && list != elements.List)
            {
                if (list == null || list == scenes.List)
                {
                    newName.Text = props.SceneName;
                }
                else
                {
                    newName.Text = props.SelectedDataLinkedElement.Properties.Name;
                }
            }
            // Focus starts in the name box so the user can type straight away and press Enter to
            // save.
            newName.Focus();
            // A null list leaves the viewer empty, but it is collapsed in that case anyway.
            this.thumbNailViewer.ItemsSource = list;
        }

        private void CreateTheme_Click(object sender, RoutedEventArgs e)
        {
            // The theme dialog is modal and owned by this one. Its result is not read here.
            new CreateThemeDialog { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Event handler for the "Save" button - closes this dialog after saving.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // These are the characters Windows does not allow in file names.
            char[] invalidCharacters = new char[] { '\\', '/', ':', '*', '?', '<', '>', '\"', '|' };
            bool isNotUSASCII = false;
            // Any character above 127 marks the name as non-ASCII, and the loop stops at the first
            // one. For example, "Café" is rejected because 'é' is 233.
            foreach (char c in from c in newName.Text
                               where c > 127
                               select c)
            {
                isNotUSASCII = true;
                break;
            }
            // This query is deferred. It runs against the text at the moment Count() is called
            // below.
            var result = from char c in invalidCharacters
                         where newName.Text.IndexOf(c) != -1
                         select c;

            // An empty name passes both checks and closes the dialog with DialogResult true.
            if ((isNotUSASCII == false) && result.Count() == 0)
            {
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                // The dialog stays open with DialogResult unset, so the user can correct the name
                // and try again. ContainsExtendedCharacters tells the message box which rule
                // failed.
                new InvalidCharacterDialogBox() { ContainsExtendedCharacters = isNotUSASCII }.ShowDialog();
                return;
            }
        }

        private void thumbNailViewer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection also clears the name box.
            if (e.AddedItems.Count > 0)
            {
                FileInfo srcFile = null;
                // The list may hold either BitmapImage items or Uri items. The file path is taken
                // from whichever it is. Any other item type clears the name.
                if (e.AddedItems[0] is BitmapImage)
                {
                    BitmapImage pic = (BitmapImage)e.AddedItems[0];
                    srcFile = new FileInfo(pic.UriSource.LocalPath);
                }
                else if (e.AddedItems[0] is Uri)
                {
                    srcFile = new FileInfo(((Uri)e.AddedItems[0]).LocalPath);
                }
                if (srcFile == null)
                {
                    newName.Text = string.Empty;
                }
                else
                {
                    // The name box gets the thumbnail's file name with the suffix and everything
                    // after it cut off. For example, "RACE_THUMBNAIL.PNG" becomes "RACE". The
                    // match is case-sensitive on the upper-case suffix.
                    newName.Text = srcFile.Name.Remove(srcFile.Name.IndexOf("_THUMBNAIL.PNG"));
                }
            }
            else
            {
                newName.Text = string.Empty;
            }
        }

        private void newName_KeyUp(object sender, KeyEventArgs e)
        {
            // When Save is disabled, Enter does nothing, so the keyboard cannot bypass the button
            // state.
            if (!saveButton.IsEnabled)
                return;
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                // Save_Click uses neither argument, so a null sender and an empty RoutedEventArgs
                // are enough.
                Save_Click(null, new RoutedEventArgs());
            }
        }
    }

    #region Argument Classes
    /// <summary>
    /// An immutable snapshot of a value-text element's display settings. Every field is fixed when
    /// the object is constructed.
    /// </summary>
    public class ValueTextExtraData
    {
        /// <summary>
        /// the name of the element
        /// </summary>
        public readonly string Name;

        public readonly string Group;
        /// <summary>
        /// the source of the value e.g. GPS SPEED
        /// </summary>
        public readonly string source;

        /// <summary>
        /// The x and y offsets of the text to be displayed
        /// </summary>
        public readonly System.Windows.Point location;

        /// <summary>
        /// The background image on which to display the text
        /// </summary>
        public readonly Uri background;

        /// <summary>
        /// which font to display the text in
        /// </summary>
        public readonly System.Windows.Media.FontFamily fontfamily;

        /// <summary>
        /// The size of the font
        /// </summary>
        public readonly double fontsize;

        /// <summary>
        /// is the font bold
        /// </summary>
        public readonly bool isBold;

        /// <summary>
        /// is the font italic
        /// </summary>
        public readonly bool isItalic;

        /// <summary>
        /// is the font monospaced
        /// </summary>
        public readonly bool isMonoSpaced;

        /// <summary>
        /// The colour of the font
        /// </summary>
        public readonly System.Windows.Media.Color colour;

        /// <summary>
        /// Number of integer places to display
        /// </summary>
        public readonly uint integerPlaces;

        /// <summary>
        /// Number of Decimal places to display
        /// </summary>
        public readonly uint decimalPlaces;

        /// <summary>
        /// character to pad with (ignored if integerPlaces is 0)
        /// </summary>
        public readonly Data_Linked_Elements.PadCharacters padCharacter;

        /// <summary>
        /// which side should the text be displayed
        /// </summary>
        public readonly Data_Linked_Elements.PadSides align;

        /// <summary>
        /// should the sign be shown
        /// </summary>
        public readonly bool isSigned;

        /// <summary>
        /// How Lat and Longs should be displayed
        /// </summary>
        public readonly Data_Linked_Elements.LatLongFormats latLongFormat;

        /// <summary>
        /// How time should be displayed
        /// </summary>
        public readonly Data_Linked_Elements.TimeFormats timeFormat;

        /// <summary>
        /// How gps time should be displayed
        /// </summary>
        public readonly Data_Linked_Elements.GPSTimeFormats gpsTimeFormat;
        /// <summary>
        /// How gps date should be displayed
        /// </summary>
        public readonly Data_Linked_Elements.GPSDateFormats gpsDateFormat;
        /// <summary>
        /// How the speed should be displayed
        /// </summary>
        public readonly Data_Linked_Elements.SecondaryDisplayOptions secondaryDisplay;

        /// <summary>
        /// ValueTextClass Constructor
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="source"></param>
        /// <param name="location"></param>
        /// <param name="background"></param>
        /// <param name="fontfamily"></param>
        /// <param name="fontsize"></param>
        /// <param name="isBold"></param>
        /// <param name="isItalic"></param>
        /// <param name="isMonoSpaced"></param>
        /// <param name="colour"></param>
        /// <param name="integerPlaces"></param>
        /// <param name="decimalPlaces"></param>
        /// <param name="padCharacter"></param>
        /// <param name="align"></param>
        /// <param name="isSigned"></param>
        /// <param name="latLongFormat"></param>
        /// <param name="timeFormat"></param>
        /// <param name="gpsTimeFormat"></param>
        /// <param name="gpsDateFormat"></param>
        public ValueTextExtraData(string Name, string group, string source, System.Windows.Point location,
                                                System.Uri background, System.Windows.Media.FontFamily fontfamily, double fontsize
                                                , bool isBold, bool isItalic, bool isMonoSpaced, System.Windows.Media.Color colour, uint integerPlaces
                                                , uint decimalPlaces, Data_Linked_Elements.PadCharacters padCharacter
                                                , Data_Linked_Elements.PadSides align, bool isSigned
                                                , Data_Linked_Elements.LatLongFormats latLongFormat
                                                , Data_Linked_Elements.TimeFormats timeFormat
                                                , Data_Linked_Elements.GPSTimeFormats gpsTimeFormat
                                                , Data_Linked_Elements.GPSDateFormats gpsDateFormat
                                                , Data_Linked_Elements.SecondaryDisplayOptions secondaryDisplay)
        {
            this.Name = Name;
            this.Group = group;
            this.source = source;

            this.location = location;
            this.background = background;
            this.fontfamily = fontfamily;
            this.fontsize = fontsize;
            this.isBold = isBold;
            this.isItalic = isItalic;
            this.isMonoSpaced = isMonoSpaced;
            this.colour = colour;
            this.integerPlaces = integerPlaces;
            this.decimalPlaces = decimalPlaces;
            this.padCharacter = padCharacter;
            this.align = align;
            this.isSigned = isSigned;
            this.latLongFormat = latLongFormat;
            this.timeFormat = timeFormat;
            this.gpsTimeFormat = gpsTimeFormat;
            this.gpsDateFormat = gpsDateFormat;
            this.secondaryDisplay = secondaryDisplay;
        }
    }

    /// <summary>
    /// An immutable record of a single-bar graph. Only drawBar can change after construction.
    /// </summary>
    public class SingleBarGraphExtraData
    {
        /// <summary>
        /// Name of the element
        /// </summary>
        public readonly string Name;

        public readonly string group;

        /// <summary>
        /// Where should the text be displayed on the background image
        /// </summary>
        public readonly System.Windows.Point location;

        /// <summary>
        /// The input source for the scene element
        /// </summary>
        public readonly string source;

        /// <summary>
        /// The background image for the scene element
        /// </summary>
        public readonly Uri background;

        /// <summary>
        /// Contains all the parameters for the Single Bar
        /// </summary>
        public readonly SingleBarData bar;

        /// <summary>
        /// the maximum value of the bar in engineering units
        /// </summary>
        public readonly double maximum;

        /// <summary>
        /// the minimum value of the bar
        /// </summary>
        public readonly double minimum;

        /// <summary>
        /// The file for the position marker
        /// </summary>
        public readonly Uri positionMarker;

        /// <summary>
        /// The location of the position marker in the scene designer
        /// </summary>
        public readonly System.Windows.Point? positionMarkerLocation;

        public bool drawBar;
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="group"></param>
        /// <param name="location"></param>
        /// <param name="source"></param>
        /// <param name="background"></param>
        /// <param name="Bar"></param>
        /// <param name="minimum"></param>
        /// <param name="maximum"></param>
        /// <param name="positionMarker"></param>
        /// <param name="positionMarkerLocation"></param>
        /// <param name="drawBar"></param>
        public SingleBarGraphExtraData(string Name,  string group, System.Windows.Point location, string source, Uri background,
                                        SingleBarData Bar, double minimum, double maximum, Uri positionMarker,
                                        System.Windows.Point? positionMarkerLocation, bool drawBar)
        {
            this.Name = Name;
            this.group = group;
            this.location = location;
            this.source = source;
            this.background = background;
            this.maximum = maximum;
            this.minimum = minimum;
            this.positionMarker = positionMarker;
            this.positionMarkerLocation = positionMarkerLocation;
            this.drawBar = drawBar;
            // The bar is rebuilt as a new instance rather than shared with the caller, so Bar must
            // not be null.
            this.bar = new SingleBarData(new System.Windows.Size(Bar.size.Width, Bar.size.Height), new System.Windows.Point(Bar.location.X, Bar.location.Y),
                Bar.colour, Bar.background, Bar.fillDirection);
        }
    }

    public class StaticImageExtraData
    {
        public readonly string Name;
        public readonly string Group;
        /// <summary>
        /// Where should the text be displayed on the background image
        /// </summary>
        public readonly System.Windows.Point location;

        /// <summary>
        /// The background image 
        /// </summary>
        public readonly Uri background;

        public StaticImageExtraData(string Name, string group, System.Windows.Point location, Uri background)
        {
            this.Name = Name;
            this.Group = group;
            this.location = location;
            this.background = background;
        }
    }

    public class DoubleBarData
    {
        /// <summary>
        /// The background image for the graph
        /// </summary>
        public readonly Uri background;

        string source;
        /// <summary>
        /// the input source
        /// </summary>
        public string Source
        {
            get
            {
                return source;
            }
            internal set
            {
                source = value;
            }
        }

        /// <summary>
        /// the type name of this instance
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// the minimum value of this axis
        /// </summary>
        public readonly double minimum;

        /// <summary>
        /// the maximum value of this axis
        /// </summary>
        public readonly double maximum;

        /// <summary>
        /// The positive bar for this axis
        /// </summary>
        public readonly SingleBarData positiveBar;

        /// <summary>
        /// the negative bar for this axis
        /// </summary>
        public readonly SingleBarData negativeBar;

        public DoubleBarData(string Name, string source, Uri background, double minimum, double maximum,
                              SingleBarData positiveBar, SingleBarData negativeBar)
        {
            this.Name = Name;
            this.source = source;
            this.maximum = maximum;
            this.minimum = minimum;
            this.background = background;
            // Both bars are copied into new instances, so positiveBar and negativeBar must not be
            // null.
            this.positiveBar = new SingleBarData(positiveBar.size, positiveBar.location, positiveBar.colour, positiveBar.background, positiveBar.fillDirection);
            this.negativeBar = new SingleBarData(negativeBar.size, negativeBar.location, negativeBar.colour, negativeBar.background, negativeBar.fillDirection);
        }
    }

    public class SingleBarData
    {
        /// <summary>
        /// The width and height of the bar
        /// </summary>
        public readonly System.Windows.Size size;

        /// <summary>
        /// the position of this bar 
        /// </summary>
        public readonly System.Windows.Point location;

        /// <summary>
        /// the bar colour
        /// </summary>
        public readonly System.Windows.Media.Color colour;

        /// <summary>
        /// the background colour (transparent areas only)
        /// </summary>
        public readonly System.Windows.Media.Color background;

        /// <summary>
        /// the fill direction
        /// </summary>
        public readonly Data_Linked_Elements.FillDirections fillDirection;

        /// <summary>
        /// SingleBarData CLass constructor
        /// </summary>
        /// <param name="size"></param>
        /// <param name="location"></param>
        /// <param name="colour"></param>
        /// <param name="background"></param>
        /// <param name="fillDirection"></param>
        public SingleBarData(System.Windows.Size size, System.Windows.Point location, System.Windows.Media.Color colour,
            System.Windows.Media.Color background, Data_Linked_Elements.FillDirections fillDirection)
        {
            // Size and Point are value types, so these fields hold their own copies.
            this.size = new System.Windows.Size(size.Width, size.Height);
            this.location = new System.Windows.Point(location.X, location.Y);
            this.colour = colour;
            this.background = background;
            this.fillDirection = fillDirection;
        }
    }

    /// <summary>
    /// Holds a two-axis bar graph. The vertical and horizontal axes are each optional.
    /// </summary>
    public class DoubleBarGraphExtraData
    {
        public readonly string Name;

        public readonly string Group;

        public readonly System.Windows.Point location;

        public readonly string source;

        public readonly Uri background;
        public readonly DoubleBarData verticalBar;

        public readonly DoubleBarData horizontalBar;

        public readonly Data_Linked_Elements.FillDirections verticalFillDirection;

        public DoubleBarGraphExtraData(string Name, string  group, System.Windows.Point location,string source,Uri background,DoubleBarData verticalBar,
               DoubleBarData horizontalBar,
               Data_Linked_Elements.FillDirections verticalFillDirection)
        {
            this.Name = Name;
            this.Group = group;
            this.location = location;
            this.source = source;
            this.background = background;
            this.verticalFillDirection = verticalFillDirection;
            // A null bar leaves verticalBar null. When a bar is given, an empty source is replaced
            // by the longitudinal-acceleration channel. The replacement is also written back into
            // the caller's object through the internal setter.
            if (verticalBar != null)
            {
                if (verticalBar.Source == string.Empty)
                {
                    verticalBar.Source = "GPS LONGACC";
                }
                // The copy takes this element's Name and background rather than the values stored
                // in the given bar. Both of its single bars are rebuilt as new instances.
                this.verticalBar = new DoubleBarData(Name, verticalBar.Source, background, verticalBar.minimum, verticalBar.maximum,
                        new SingleBarData(new System.Windows.Size(verticalBar.positiveBar.size.Width, verticalBar.positiveBar.size.Height),
                            new System.Windows.Point(verticalBar.positiveBar.location.X, verticalBar.positiveBar.location.Y), verticalBar.positiveBar.colour,
                                verticalBar.positiveBar.background, verticalBar.positiveBar.fillDirection),
                        new SingleBarData(new System.Windows.Size(verticalBar.negativeBar.size.Width, verticalBar.negativeBar.size.Height),
                            new System.Windows.Point(verticalBar.negativeBar.location.X, verticalBar.negativeBar.location.Y), verticalBar.negativeBar.colour,
                                verticalBar.negativeBar.background, verticalBar.negativeBar.fillDirection));
            }
            // The same rule applies here: a null bar leaves horizontalBar null, and an empty
            // source defaults to the lateral-acceleration channel, which is also written back into
            // the argument.
            if (horizontalBar != null)
            {
                if (horizontalBar.Source == string.Empty)
                {
                    horizontalBar.Source = "GPS LATACC";
                }
                this.horizontalBar = new DoubleBarData(Name, horizontalBar.Source, background, horizontalBar.minimum, horizontalBar.maximum,
                        new SingleBarData(new System.Windows.Size(horizontalBar.positiveBar.size.Width, horizontalBar.positiveBar.size.Height),
                            new System.Windows.Point(horizontalBar.positiveBar.location.X, horizontalBar.positiveBar.location.Y), horizontalBar.positiveBar.colour,
                                horizontalBar.positiveBar.background, horizontalBar.positiveBar.fillDirection),
                        new SingleBarData(new System.Windows.Size(horizontalBar.negativeBar.size.Width, horizontalBar.negativeBar.size.Height),
                            new System.Windows.Point(horizontalBar.negativeBar.location.X, horizontalBar.negativeBar.location.Y), horizontalBar.negativeBar.colour,
                                horizontalBar.negativeBar.background, horizontalBar.negativeBar.fillDirection));
            }
        }
    }

    public class GaugeExtraData
    {
        /// <summary>
        /// the name of the element
        /// </summary>
        public readonly string Name;

        public readonly string Group;
        /// <summary>
        /// where in the scene should it be displayed
        /// </summary>
        public readonly System.Windows.Point location;

        /// <summary>
        /// the input source
        /// </summary>
        public readonly string source;

        /// <summary>
        /// the background image for the gauge
        /// </summary>
        public readonly Uri background;

        /// <summary>
        /// the minimum and maximum values of the gauge in engineering units
        /// </summary>
        public readonly System.Windows.Point range;

        /// <summary>
        /// the minimum and maximum value of the rotation
        /// </summary>
        public readonly System.Windows.Point? angle;

        /// <summary>
        /// which direction the gauge should rotate
        /// </summary>
        public readonly Data_Linked_Elements.RotationDirections rotationDirection;

        /// <summary>
        /// The rotation point
        /// </summary>
        public readonly System.Windows.Point? rotation;

        /// <summary>
        /// the Path for the rotating needle
        /// </summary>
        public readonly Uri needle;

        /// <summary>
        /// the rotation point of the needle
        /// </summary>
        public readonly System.Windows.Point? needleRotation;

        /// <summary>
        /// the number of rotations needed e.g. if range of gauge is -100..100 and the needle rotates a full 540 degrees, numberOfRotations = 3
        /// </summary>
        public readonly int numberOfRotations;

        /// <summary>
        /// This short form gives a gauge with no angle, rotation point or needle. It turns
        /// clockwise with one rotation.
        /// </summary>
        public GaugeExtraData(string Name, string group, System.Windows.Point location, string source, Uri background,
                            System.Windows.Point range)
            : this(Name, group, location, source, background, range, null, Data_Linked_Elements.RotationDirections.Clockwise, null, null, null, 1)
        {
        }

        public GaugeExtraData(string Name, string group, System.Windows.Point location, string source, Uri background,
                            System.Windows.Point range, System.Windows.Point? angle, Data_Linked_Elements.RotationDirections rotationDirection,
                            System.Windows.Point? rotation, Uri needle, System.Windows.Point? needleRotation, int numberOfRotations)
        {
            this.Name = Name;
            this.Group = group;
            this.location = location;
            this.source = source;
            this.background = background;
            this.range = new System.Windows.Point(range.X, range.Y);
            // A null angle leaves the field null. A non-null one is copied point by point. The
            // rotation and needle-rotation points below follow the same rule.
            if (angle != null)
            {
                this.angle = new System.Windows.Point?(new System.Windows.Point(angle.Value.X, angle.Value.Y));
            }
            this.rotationDirection = rotationDirection;
            if(rotation != null)
                this.rotation = new System.Windows.Point?(new System.Windows.Point(rotation.Value.X, rotation.Value.Y));
            this.needle = needle;
            if (needleRotation != null)
                this.needleRotation = new System.Windows.Point?(new System.Windows.Point(needleRotation.Value.X, needleRotation.Value.Y));
            this.numberOfRotations = numberOfRotations;
        }
    }

    /// <summary>
    /// Class that stores the data required to save a TrackMap in the scene designer
    /// </summary>
    public class TrackMapExtraData
    {
        /// <summary>
        /// name of the Element
        /// </summary>
        public readonly string Name;

        public readonly string Group;
        /// <summary>
        /// the on-screen position of the element in pixels
        /// </summary>
        public readonly System.Windows.Point location;

        /// <summary>
        /// the size, in pixels, of the element
        /// </summary>
        public readonly System.Windows.Size size;

        /// <summary>
        /// the selected input source
        /// </summary>
        public readonly string source;

        /// <summary>
        /// the colour to use for the position marker in the track map
        /// </summary>
        public readonly System.Windows.Media.Color colour;

        /// <summary>
        /// boolean to show if the outline of the track position marker will be seen (A ball or an arrow)
        /// </summary>
        public readonly bool outlineVisible;

        /// <summary>
        /// if the outline is to be drawn, then this is the colour to use
        /// </summary>
        public readonly System.Windows.Media.Color outlineColour;

        /// <summary>
        /// if the outline is to be drawn, this is the width, in pixels
        /// </summary>
        public readonly uint outlineWidth;

        /// <summary>
        /// boolean to tell the render process to load the background image with transparency
        /// </summary>
        public readonly bool transparent;

        /// <summary>
        /// if the data is a lap timer AND recording splits then draw them on the background image (if it is enabled)
        /// </summary>
        public readonly bool showsplits;

        /// <summary>
        /// size of the Track in metres
        /// </summary>
        public readonly System.Windows.Point trackSize;

        /// <summary>
        /// Array of points defining the position (in the track) in metres
        /// </summary>
        public readonly System.Windows.Point[] positionInMetres;

        /// <summary>
        /// the background image
        /// </summary>
        public readonly System.Uri background;

        /// <summary>
        /// the position marker image (if used)
        /// </summary>
        public readonly System.Uri positionImage;

        /// <summary>
        /// The basePoint of the track (zero, zero position)
        /// </summary>
        public readonly Data_Linked_Elements.basePoint basepoint;

        /// <summary>
        /// TrackMapExtraData class constructor
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="group"></param>
        /// <param name="background"></param>
        /// <param name="positionImage"></param>
        /// <param name="basepoint"></param>
        /// <param name="location"></param>
        /// <param name="size"></param>
        /// <param name="source"></param>
        /// <param name="colour"></param>
        /// <param name="outlineVisible"></param>
        /// <param name="outlineColour"></param>
        /// <param name="outlineWidth"></param>
        /// <param name="transparent"></param>
        /// <param name="showsplits"></param>
        /// <param name="trackSize"></param>
        /// <param name="positionInMetres"></param>
        public TrackMapExtraData(string Name, string group, System.Uri background, System.Uri positionImage, Data_Linked_Elements.basePoint basepoint,
                                System.Windows.Point location, System.Windows.Size size, string source,
                                System.Windows.Media.Color colour, bool outlineVisible, System.Windows.Media.Color outlineColour, uint outlineWidth,
                                bool transparent, bool showsplits, System.Windows.Point trackSize, System.Windows.Point[] positionInMetres)
        {
            this.Name = Name;
            this.Group = group;
            this.background = background;
            this.positionImage = positionImage;
            // We have to clone the basePoint
            this.basepoint = new Data_Linked_Elements.basePoint();
            this.basepoint.LatitudeY = basepoint.LatitudeY;
            this.basepoint.LongitudeX = basepoint.LongitudeX;
            this.basepoint.LongRatio = basepoint.LongRatio;

            // NOW clone the other arguments
            this.location = location;
            this.size = size;
            this.source = source;
            this.colour = colour;
            this.outlineVisible = outlineVisible;
            this.outlineColour = outlineColour;
            this.outlineWidth = outlineWidth;
            this.transparent = transparent;
            this.showsplits = showsplits;
            // trackSize holds the track's extent in metres, with X as the width and Y as the
            // height.
            this.trackSize = new System.Windows.Point(trackSize.X, trackSize.Y);
            // The points are copied into a new array, so later changes to the caller's array do
            // not reach this record. positionInMetres must not be null; an empty array gives an
            // empty copy.
            this.positionInMetres = new System.Windows.Point[positionInMetres.Length];
            positionInMetres.CopyTo(this.positionInMetres, 0);
        }

    }

    /// <summary>
    /// Carries a picture-in-picture placement as event data.
    /// </summary>
    public class PictureInPictureExtraData : System.EventArgs
    {
        /// <summary>
        /// the camera number (set when the scene is opened but not when it is rendered)
        /// </summary>
        public readonly uint cameraNumber;
        /// <summary>
        /// the on-screen position of the PiP
        /// </summary>
        public System.Windows.Point location;
        /// <summary>
        /// the size (in pixles) of the PiP
        /// </summary>
        public readonly System.Windows.Point size;
        public readonly bool FlipVertical;
        public readonly bool FlipHorizontal;
        public readonly System.Windows.Rect? rect;

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="location"></param>
        /// <param name="size"></param>
        /// <param name="flipHorizontal"></param>
        /// <param name="flipVertical"></param>
        /// <param name="rect"></param>
        public PictureInPictureExtraData(uint camera, System.Windows.Point location,
                                        System.Windows.Point size, bool flipHorizontal, bool flipVertical,
                                        System.Windows.Rect? rect)
        {
            cameraNumber = camera;
            // location is the only field here that is not readonly, so it can be moved after
            // construction. size is stored as a Point, with X as the width and Y as the height.
            this.location = new System.Windows.Point(location.X, location.Y);
            this.size = new System.Windows.Point(size.X, size.Y);
            // A null rect stays null. Otherwise it is rebuilt from its corner and size.
            if (rect != null)
                this.rect = new System.Windows.Rect(new System.Windows.Point(rect.Value.Left, rect.Value.Top),
                    new System.Windows.Size(rect.Value.Width, rect.Value.Height));
            FlipHorizontal = flipHorizontal;
            FlipVertical = flipVertical;
        }
    }
    #endregion

    /// <summary>
    /// Interaction logic for InputQueryDialog.xaml
    /// </summary>
    public partial class InputQueryDialog : Window
    {
        /// <summary>
        /// Standard Constructor
        /// </summary>
        public InputQueryDialog()
        {
            this.InitializeComponent();
            // Focus starts on Cancel, so pressing Enter or Space dismisses the query without
            // confirming it. Escape also cancels through IsCancel, which leaves DialogResult
            // false.
            cancelButton.Focus();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult makes ShowDialog return true. Close follows to end the modal
            // loop.
            this.DialogResult = true;
            this.Close();
        }
    }

    #region event arguments
    /// <summary>
    /// Ties a saved element to the export file name and time it was saved with.
    /// </summary>
    public class ElementSavedResults
    {
       public readonly Data_Linked_Elements.DataLinkedElement item;
       public readonly string exportFileName;
       public readonly long fileTime;

       public ElementSavedResults(Data_Linked_Elements.DataLinkedElement item, string exportFileName, long fileTime)
       {
           this.item = item;
           this.exportFileName = exportFileName;
           this.fileTime = fileTime;
       }
    }

    public class ElementSavedEventArgs : System.EventArgs
    {
        public readonly string exportFileName;
        public readonly long fileTime;

        public ElementSavedEventArgs(string exportFileName, long fileTime)
        {
            this.exportFileName = exportFileName;
            this.fileTime = fileTime;
        }
    }

    /// <summary>
    /// class to encompass the parameters needed to save a gauge to the video rendering format- it allows the options not to
    /// be saved with the gauge
    /// </summary>
    class SaveGaugeArguments
    {
        /// <summary>
        /// the gauge element to render
        /// </summary>
        internal readonly Data_Linked_Elements.DataLinkedElement item;

        /// <summary>
        /// the file name/path to use for the rendered output
        /// </summary>
        internal readonly FileInfo file;

        /// <summary>
        /// set to true if the needle is to be rotated (false means padding is used)
        /// </summary>
        internal readonly bool saveRotatedNeedle;

        /// <summary>
        /// should we produce a thumbnail version of the image to show in the lists
        /// </summary>
       internal readonly bool saveThumbNailImage;

        /// <summary>
       /// which list does the gauge belong to (conditions, elements, etc)
        /// </summary>
       internal readonly System.Collections.ObjectModel.ObservableCollection<System.Uri> List;

        /// <summary>
        /// optional- a descriptive name for the file- otherwise it saves the name of the element followed by ".PNG"
        /// </summary>
       internal readonly string exportfileName;

        internal readonly long fileTime;

        /// <summary>
        /// All arguments are stored as given, without copying.
        /// </summary>
        public SaveGaugeArguments(Data_Linked_Elements.DataLinkedElement item, FileInfo file, bool saveRotatedNeedle, bool saveThumbNailImage, 
                        System.Collections.ObjectModel.ObservableCollection<System.Uri> List, string exportfileName, long fileTime)
        {
            this.item = item;
            this.file = file;
            this.saveRotatedNeedle = saveRotatedNeedle;
            this.saveThumbNailImage = saveThumbNailImage;
            this.List = List;
            this.exportfileName = exportfileName;
            this.fileTime = fileTime;
        }
    }

    class RenderRotatedNeedleOnUIResults
    {
        /// <summary>
        /// the bitmap that displays the needle
        /// </summary>
        internal readonly System.Drawing.Bitmap bitmap;
        
        /// <summary>
        /// the rotation point used to calculate the rotation of the needle (which is the centre of the needle plus the rotation offset)
        /// </summary>
        internal readonly System.Windows.Point rotationPoint;

        internal RenderRotatedNeedleOnUIResults(System.Drawing.Bitmap bitmap, System.Windows.Point rotationPoint)
        {
            this.bitmap = bitmap;
            // The point is copied, and the bitmap is held by reference.
            this.rotationPoint = new System.Windows.Point(rotationPoint.X, rotationPoint.Y);
        }
    }

    /// <summary>
    /// class to encompass the parameters needed to save a needle to the video rendering format- it allows the options not tO
    /// be saved with the gauge
    /// </summary>
    class SaveNeedleArguments
    {
        /// <summary>
        ///  the needle to save
        /// </summary>
        internal readonly Data_Linked_Elements.Needle needle;

        /// <summary>
        /// the minimum angle the needle needs to be rotated (should be 0)
        /// </summary>
        internal readonly int minAngle;
        
        /// <summary>
        /// the maximum angle the needle needs to be rotated (should be the same as the maximum angle configured for use with the gauge)
        /// </summary>
        internal readonly int maxAngle;
        
        /// <summary>
        /// the file to save
        /// </summary>
        internal readonly FileInfo file;

        /// <summary>
        /// set to true if the needle is to be rotated (false means padding is used)
        /// </summary>
        internal readonly bool saveRotatedNeedle;

        /// <summary>
        /// should we also save a thumbnail image (for the UI)
        /// </summary>
        internal readonly bool saveThumbnailImage;

        /// <summary>
        /// The needle, the file and the angle limits are stored as given, without any range check.
        /// </summary>
        public SaveNeedleArguments(Data_Linked_Elements.Needle needle, FileInfo file, int minAngle, int maxAngle, 
                                    bool saveRotatedNeedle, bool saveThumbnailImage)
        {
            this.needle = needle;
            this.minAngle = minAngle;
            this.maxAngle = maxAngle;
            this.file = file;
            this.saveRotatedNeedle = saveRotatedNeedle;
            this.saveThumbnailImage = saveThumbnailImage;
        }
    }

    /// <summary>
    /// class to encompass the parameters needed to save a scene- it allows the options not
    /// to be saved with the scene
    /// </summary>
    class SaveSceneArguments
    {
        /// <summary>
        /// the scene to save
        /// </summary>
        internal readonly SceneDesigner scene;

        /// <summary>
        /// the root directory where the scene should be saved
        /// </summary>
        internal readonly string rootDir;

        /// <summary>
        /// the file name of the scene
        /// </summary>
        internal readonly string fileName;

        /// <summary>
        /// the slider that stores the rendering re-size parameter (for the thumbnail image)
        /// </summary>
        internal readonly System.Windows.Controls.Slider zoomSlider;

        /// <summary>
        /// should the thumbnail image be rendered
        /// </summary>
        internal readonly bool thumbnailImageRequired;

        /// <summary>
        /// the export file name for the scene
        /// </summary>
        internal readonly string exportFileName;
        /// <summary>
        /// This defaults to null when the caller does not pass a group.
        /// </summary>
        internal readonly string groupToSave;

        public SaveSceneArguments(SceneDesigner scene, string rootDir, string fileName, System.Windows.Controls.Slider zoomSlider, 
                                   bool thumbnailImageRequired, string exportFileName, string groupToSave = null)
        {
            this.scene = scene;
            this.rootDir = rootDir;
            this.fileName = fileName;
            this.zoomSlider = zoomSlider;
            this.thumbnailImageRequired = thumbnailImageRequired;
            this.exportFileName = exportFileName;
            this.groupToSave = groupToSave;
        }
       }
/// <summary>
/// class to encompass the version number of the scene.xml file, to help with the readability of the source code
/// </summary>
        public static class SceneVersion
    {
            /// <summary>
            /// These parts together form the version string written for the scene file. Changing
            /// any of them changes that string.
            /// </summary>
            public readonly static int major = 3;
            public readonly static int minor = 1;
            public readonly static int release = 1;
            public readonly static int build = 1;
            
            public static string ToString()
            {
                return string.Format("{0}.{1}.{2}.{3}", major, minor, release, build);
            }
        }

        /// <summary>
        /// class used to provide additional information when a scene is saved to disk- so that the
        /// rest of the application can verify the file name the scene was saved with and where
        /// </summary>
        public class SceneSavedEventArgs : System.EventArgs
        {
            /// <summary>
            /// the file name of the saved scene
            /// </summary>
            public readonly string exportFileName;

            /// <summary>
            /// the root directory of the saved scene
            /// </summary>
            public readonly string rootDir;
            
            /// <summary>
            /// Did this save a group only?
            /// </summary>
            public readonly bool IsGroup;

            /// <summary>
            /// class constructor
            /// </summary>
            /// <param name="exportFileName"></param>
            /// <param name="rootDir"></param>
            public SceneSavedEventArgs(string exportFileName, string rootDir, bool isGroup)
            {
                this.exportFileName = exportFileName;
                this.rootDir = rootDir;
                this.IsGroup = isGroup;
            }
        }
#endregion
}
