/*
 * Defines a text element for the video design space that shows a zero-filled placeholder shaped
 * like the value its data source will produce, then sizes itself to that text and draws it one
 * character at a time. Changes to the parameter type, the source or the secondary display run
 * DisplayFormatOptions. That method chooses which format options are visible and reloads the
 * integer places, decimal places and sign for the source, then requests a redraw. Drawing runs
 * through GenerateDisplayString, which builds the placeholder, and DrawText, which measures it
 * with GetValueTextSize and places each glyph using widths from GetCharacterToDraw. The format
 * chosen for CAN-style sources is remembered per element and in static defaults that later
 * elements start from. Each element subscribes to the scene's CAN settings when it is initialised
 * and unsubscribes in ReleaseModuleChannels.
 */
#region Using Directives
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using Melmevo.DataTypes;
using Melmevo.Comms.LowLevel;
using Melmevo.Core;
using System.Threading;
using System.Globalization;
using System.Windows.Media.Animation;
#endregion

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// The three static CAN defaults below are shared by every instance in the process, while the
    /// remaining fields belong to one element. A new element copies the static values into its own
    /// can* fields during InitialiseValueText, so the two sets only meet at that moment and in the
    /// three format setters.
    /// </summary>
    public class ValueText : StaticLabel
    {
        /// <summary>
        /// Process-wide CAN format defaults. The DecimalPlaces, IntegerPlaces and IsAlwaysSigned
        /// setters overwrite them whenever the element's source is a newFullCAN or MIM01Channel.
        /// InitialiseValueText copies them into each new element, so a newly created element starts
        /// with the last CAN format set on any element.
        /// </summary>
        private static bool DefaultCANAlwaysSigned = true;
        private static uint DefaultCANDecimalPlaces = 5;
        /// <summary>
        /// With these defaults, a signed, zero-padded element gets the placeholder "+000.00000"
        /// from CreateStringToDisplay when the culture's decimal separator is a '.'.
        /// </summary>
        private static uint DefaultCANIntegerPlaces = 3;
        #region Private Member Variables

        /// <summary>
        /// Right by default. DrawText lays characters out from the right edge for Right and from
        /// the left edge for Left, and draws nothing for any other value.
        /// </summary>
        PadSides align = PadSides.Right;
        /// <summary>
        /// This element's own memory of its CAN-style format. DisplayFormatOptions copies these
        /// three values back into IsAlwaysSigned, IntegerPlaces and DecimalPlaces for the CAN,
        /// MIM01, Micro, maths channel, User and VBoxHDMathsChannel types, instead of loading fixed
        /// defaults. They are written only by the setters for newFullCAN or MIM01Channel sources,
        /// by InitialiseValueText and by Clone.
        /// </summary>
        bool canAlwaysSigned = true;
        uint canDecimalPlaces = 5;
        uint canIntegerPlaces = 3;
        /// <summary>
        /// Format used by CreateStringToDisplay for numeric placeholders: one integer place and two
        /// decimals give "0.00". DisplayFormatOptions overwrites both values for many types and
        /// sources, so they mostly hold per-source defaults until they are set again.
        /// </summary>
        uint decimalPlaces = 2;
        uint integerPlaces = 1;
        /// <summary>
        /// Starts false. When true, CreateStringToDisplay begins the placeholder with '+', and in
        /// monospaced mode that sign is measured with SignWidth rather than its own width.
        /// </summary>
        bool isAlwaysSigned;
        bool isFormatExpanded;
        /// <summary>
        /// True by default. GetValueTextSize then gives every digit and space the width of the
        /// widest digit, and both signs the width of the wider sign. The measured width therefore
        /// depends on how many characters there are, not on which digits they are.
        /// </summary>
        bool isMonospaced = true;
        bool isSecondaryDisplayExpanded;
        /// <summary>
        /// PadCharacters.Zero makes CreateStringToDisplay pad the integer places with '0'. Any
        /// other value pads with spaces placed at the front of the string.
        /// </summary>
        PadCharacters padCharacter;
        /// <summary>
        /// Created in SelectItem and handed out through DLESelectionChange. DeSelectItem hands the
        /// same instance out again with the deselected type and then drops it.
        /// </summary>
        ValueTextProperties propertiesControl;
        /// <summary>
        /// Replaced by a fresh SecondaryDisplayOptions in InitialiseValueText, and that object's
        /// PropertyChanged is also routed to ValueText_PropertyChanged.
        /// </summary>
        SecondaryDisplayOptions secondaryDisplay;
        /// <summary>
        /// Visibility flags for the format options. Those without an initializer start at
        /// Visibility.Visible, the enum's default value, until DisplayFormatOptions sets them. The
        /// GPS date and time, lat/long, secondary display and time flags start Collapsed.
        /// </summary>
        Visibility showDecimalPlaces;
        Visibility showDefaultFormat;
        Visibility showGPSDateFormat = Visibility.Collapsed;
        Visibility showGPSTimeFormat = Visibility.Collapsed;
        Visibility showIntegerPlaces;
        Visibility showFormatOptions;
        Visibility showLatLongFormat = Visibility.Collapsed;
        Visibility showPadCharacter;
        Visibility showSecondaryDisplay = Visibility.Collapsed;
        Visibility showSigned;
        Visibility showTimeFormat = Visibility.Collapsed;



        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for the class.
        /// </summary>
        /// <param name="autoSelectItem">If set to <c>true</c> the element will be selected when created.</param>
        /// <param name="makeEditable">If set to <c>true</c> the text can be edited in place.</param>
        public ValueText(bool autoSelectItem, bool makeEditable)
            : base(autoSelectItem, makeEditable)
        {
            InitialiseValueText();
        }

        /// <summary>
        /// Constructor for the class.
        /// </summary>
        /// <param name="autoSelectItem">If set to <c>true</c> the element will be selected when created.</param>
        /// <param name="makeEditable">If set to <c>true</c> the text can be edited in place.</param>
        /// <param name="location">The location.</param>
        public ValueText(bool autoSelectItem, bool makeEditable, Point location)
            : base(autoSelectItem, makeEditable, location)
        {
            InitialiseValueText();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the pad side alignment.
        /// </summary>
        /// <value>The alignment.</value>
        public PadSides Align
        {
            get
            {
                return align;
            }
            // Like every setter in this class, an equal value returns early, so reassigning the
            // current value raises no notification and forces no redraw.
            set
            {
                if (align != value)
                {
                    align = value;
                    OnNotify("Align");
                    // A redraw is needed because DrawText positions every character from the
                    // alignment.
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Gets or sets the decimal places.
        /// </summary>
        /// <value>The decimal places.</value>
        public uint DecimalPlaces
        {
            get
            {
                return decimalPlaces;
            }
            set
            {
                if (decimalPlaces != value)
                {
                    decimalPlaces = value;
                    // Only a newFullCAN or MIM01Channel source updates the CAN memory, both this
                    // element's own copy and the static default that later elements start from.
                    // Any other source changes only the visible format.
                    if ((selectedSource is newFullCAN) || (selectedSource is MIM01Channel))
                    {
                        DefaultCANDecimalPlaces = value;
                        canDecimalPlaces = value;
                    }
                    OnNotify("DecimalPlaces");
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance of a value text is always signed.
        /// </summary>
        /// <value><c>true</c> if this instance is always signed; otherwise, <c>false</c>.</value>
        public bool IsAlwaysSigned
        {
            get
            {
                return isAlwaysSigned;
            }
            set
            {
                if (isAlwaysSigned != value)
                {
                    isAlwaysSigned = value;
                    // Same CAN memory rule as DecimalPlaces: for newFullCAN or MIM01Channel
                    // sources the sign choice is also stored per element and as the process-wide
                    // default.
                    if ((selectedSource is newFullCAN) || (selectedSource is MIM01Channel))
                    {
                        DefaultCANAlwaysSigned = value;
                        canAlwaysSigned = value;
                    }
                    OnNotify("IsAlwaysSigned");
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the format section of the adorner should be expanded.
        /// </summary>
        /// <value><c>true</c> if this instance is format expanded; otherwise, <c>false</c>.</value>
        public bool IsFormatExpanded
        {
            get
            {
                return isFormatExpanded;
            }
            set
            {
                if (isFormatExpanded != value)
                {
                    isFormatExpanded = value;
                    // Only notifies. Expanding or collapsing the format section does not change
                    // the drawn text, so no redraw is requested.
                    OnNotify("IsFormatExpanded");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance of a value text is monospaced.
        /// </summary>
        /// <value><c>true</c> if this instance is monospaced; otherwise, <c>false</c>.</value>
        public bool IsMonospaced
        {
            get
            {
                return isMonospaced;
            }
            set
            {
                if (isMonospaced != value)
                {
                    isMonospaced = value;
                    OnNotify("IsMonospaced");
                    // A redraw is needed because monospacing changes the widths that
                    // GetValueTextSize and GetCharacterToDraw use.
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the secondary display section of the adorner should be expanded.
        /// </summary>
        /// <value><c>true</c> if this instance is secondary display expanded; otherwise, <c>false</c>.</value>
        public bool IsSecondaryDisplayExpanded
        {
            get
            {
                return isSecondaryDisplayExpanded;
            }
            set
            {
                if (isSecondaryDisplayExpanded != value)
                {
                    isSecondaryDisplayExpanded = value;
                    // Only notifies, as with IsFormatExpanded, because the expanded state does not
                    // affect what is drawn.
                    OnNotify("IsSecondaryDisplayExpanded");
                }
            }
        }

        /// <summary>
        /// Gets or sets the integer places.
        /// </summary>
        /// <value>The integer places.</value>
        public uint IntegerPlaces
        {
            get
            {
                return integerPlaces;
            }
            set
            {
                if (integerPlaces != value)
                {
                    // Values below 1 are stored as 1. CreateStringToDisplay writes a single
                    // integer '0' for one place, so the placeholder always keeps an integer digit.
                    if (value < 1)
                    {
                        value = 1;
                    }
                    integerPlaces = value;
                    // The clamped value is what reaches the CAN memory, so neither the element's
                    // copy nor the static default receives 0 through this setter.
                    if ((selectedSource is newFullCAN) || (selectedSource is MIM01Channel))
                    {
                        DefaultCANIntegerPlaces = value;
                        canIntegerPlaces = value;
                    }
                    OnNotify("IntegerPlaces");
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Gets or sets the pad character.
        /// </summary>
        /// <value>The pad character.</value>
        public PadCharacters PadCharacter
        {
            get
            {
                return padCharacter;
            }
            set
            {
                if (padCharacter != value)
                {
                    padCharacter = value;
                    OnNotify("PadCharacter");
                    // A redraw is needed because the pad character decides whether
                    // CreateStringToDisplay writes zeros or leading spaces.
                    InvalidateVisual();
                }
            }
        }
        /// <summary>
        /// Occurs when the Data Linked Element is selected or deselected.
        /// </summary>
        public override event EventHandler<DLESelectedEventArgs> DLESelectionChange;


        /// <summary>
        /// Gets or sets the secondary display.
        /// </summary>
        /// <value>The secondary display.</value>
        public SecondaryDisplayOptions SecondaryDisplay
        {
            get
            {
                return secondaryDisplay;
            }
            set
            {
                // Only the object reference is compared. Changes made inside the options object
                // instead reach ValueText_PropertyChanged through the PropertyChanged subscription
                // made in InitialiseValueText.
                if (secondaryDisplay != value)
                {
                    secondaryDisplay = value;
                    OnNotify("SecondaryDisplay");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visiblitity value of the Decimal Places format option.
        /// </summary>
        /// <value>The show decimal places.</value>
        public Visibility ShowDecimalPlaces
        {
            get
            {
                return showDecimalPlaces;
            }
            // The Show* setters are private, so only this class changes the visibility flags:
            // DisplayFormatOptions does so, and Clone does when writing them onto the new element.
            private set
            {
                if (showDecimalPlaces != value)
                {
                    showDecimalPlaces = value;
                    OnNotify("ShowDecimalPlaces");
                }
            }
        }
        /// <summary>
        /// Gets or sets the visiblitity value of the Default Format option.
        /// </summary>
        /// <value>The show default format.</value>
        public Visibility ShowDefaultFormat
        {
            get
            {
                return showDefaultFormat;
            }
            private set
            {
                if (showDefaultFormat != value)
                {
                    showDefaultFormat = value;
                    OnNotify("ShowDefaultFormat");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visiblitity value of the Format options.
        /// </summary>
        /// <value>The show format options.</value>
        public Visibility ShowFormatOptions
        {
            get
            {
                return showFormatOptions;
            }
            private set
            {
                if (showFormatOptions != value)
                {
                    showFormatOptions = value;
                    OnNotify("ShowFormatOptions");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visiblitity value of the  GPS Date Format option.
        /// </summary>
        /// <value>The show GPS date format.</value>
        public Visibility ShowGPSDateFormat
        {
            get
            {
                return showGPSDateFormat;
            }
            private set
            {
                if (showGPSDateFormat != value)
                {
                    showGPSDateFormat = value;
                    OnNotify("ShowGPSDateFormat");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visiblitity value of the  GPS Time Format option.
        /// </summary>
        /// <value>The show GPS time format.</value>
        public Visibility ShowGPSTimeFormat
        {
            get
            {
                return showGPSTimeFormat;
            }
            private set
            {
                if (showGPSTimeFormat != value)
                {
                    showGPSTimeFormat = value;
                    OnNotify("ShowGPSTimeFormat");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visiblitity value of the Integer Places format option.
        /// </summary>
        /// <value>The show integer places.</value>
        public Visibility ShowIntegerPlaces
        {
            get
            {
                return showIntegerPlaces;
            }
            private set
            {
                if (showIntegerPlaces != value)
                {
                    showIntegerPlaces = value;
                    OnNotify("ShowIntegerPlaces");
                }
            }
        }
        /// <summary>
        /// Gets or sets the visiblitity value of the  Latitude/Longitude Format option.
        /// </summary>
        /// <value>The show latitude longitude format.</value>
        public Visibility ShowLatLongFormat
        {
            get
            {
                return showLatLongFormat;
            }
            private set
            {
                if (showLatLongFormat != value)
                {
                    showLatLongFormat = value;
                    OnNotify("ShowLatLongFormat");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visiblitity value of the Pad Character format option.
        /// </summary>
        /// <value>The show pad character.</value>
        public Visibility ShowPadCharacter
        {
            get
            {
                return showPadCharacter;
            }
            private set
            {
                if (showPadCharacter != value)
                {
                    showPadCharacter = value;
                    OnNotify("ShowPadCharacter");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visiblitity value of the Secondary Display options.
        /// </summary>
        /// <value>The show secondary display.</value>
        public Visibility ShowSecondaryDisplay
        {
            get
            {
                return showSecondaryDisplay;
            }
            private set
            {
                if (showSecondaryDisplay != value)
                {
                    showSecondaryDisplay = value;
                    OnNotify("ShowSecondaryDisplay");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visiblitity value of the Signed format option.
        /// </summary>
        /// <value>The show signed.</value>
        public Visibility ShowSigned
        {
            get
            {
                return showSigned;
            }
            private set
            {
                if (showSigned != value)
                {
                    showSigned = value;
                    OnNotify("ShowSigned");
                }
            }
        }
        /// <summary>
        /// Gets or sets the visiblitity value of the Time Format option.
        /// </summary>
        /// <value>The show time format.</value>
        public Visibility ShowTimeFormat
        {
            get
            {
                return showTimeFormat;
            }
            private set
            {
                if (showTimeFormat != value)
                {
                    showTimeFormat = value;
                    OnNotify("ShowTimeFormat");
                }
            }
        }
        /// <summary>
        /// Gets or sets the current scene properties.
        /// </summary>
        /// <value>The current scene properties.</value>
        private SceneProperties CurrentSceneProperties { get; set; }

        /// <summary>
        /// Follows the scene's CAN settings until the element is deleted.
        /// </summary>
        private PropertyChangedEventHandler canSettingsChanged;
        #endregion

        #region Methods
        /// <summary>
        /// Returns a copy of the class. - interface implemented from ICloneable
        /// </summary>
        /// <returns>A copy of the value text</returns>
        public override object Clone()
        {
            // Both flags are false, so the copy is neither selected on creation nor editable in
            // place, whatever the state of the original. Its constructor still runs
            // InitialiseValueText, which gives it its own options object, render override and CAN
            // subscription.
            ValueText newDLE = new ValueText(false, false);
            //call the base class to copy the other properties
            Clone((StaticLabel)newDLE);

            //copy all our properties
          
            newDLE.IsAlwaysSigned = IsAlwaysSigned;
            // These go through the public setters, so each change notifies and requests a redraw
            // on the copy. If the copy's source is already a newFullCAN or MIM01Channel, they also
            // rewrite the static CAN defaults.
            newDLE.IsMonospaced = IsMonospaced;
            newDLE.DecimalPlaces = DecimalPlaces;
            newDLE.IntegerPlaces = IntegerPlaces;
            // The can* fields are assigned directly after the setters, so the copy ends with the
            // original's CAN memory whatever the setters stored along the way.
            newDLE.canDecimalPlaces = canDecimalPlaces;
            newDLE.canIntegerPlaces = canIntegerPlaces;
            newDLE.canAlwaysSigned = canAlwaysSigned;
            newDLE.PadCharacter = PadCharacter;
            newDLE.Align = Align;
            // The visibility flags are copied as they stand rather than recomputed, so the copy
            // shows the same option set the original showed at the moment of cloning.
            newDLE.ShowFormatOptions = ShowFormatOptions;
            newDLE.ShowDefaultFormat = ShowDefaultFormat;
            newDLE.ShowIntegerPlaces = ShowIntegerPlaces;
            newDLE.ShowSigned = ShowSigned;
            newDLE.ShowDecimalPlaces = ShowDecimalPlaces;
            newDLE.ShowPadCharacter = ShowPadCharacter;
            newDLE.ShowLatLongFormat = ShowLatLongFormat;
            newDLE.ShowTimeFormat = ShowTimeFormat;
            newDLE.ShowGPSDateFormat = ShowGPSDateFormat;
            newDLE.ShowGPSTimeFormat = this.ShowGPSTimeFormat;
            // The copy keeps the SecondaryDisplayOptions object created for it in
            // InitialiseValueText, and only its four members are copied. Later changes to one
            // element's secondary display therefore do not reach the other.
            newDLE.SecondaryDisplay.IsEnabled = this.SecondaryDisplay.IsEnabled;
            newDLE.SecondaryDisplay.DisplayTimeoutmS = this.SecondaryDisplay.DisplayTimeoutmS;
            newDLE.SecondaryDisplay.TriggerDisplay = this.SecondaryDisplay.TriggerDisplay;
            newDLE.SecondaryDisplay.TriggerEvent = this.SecondaryDisplay.TriggerEvent;
            newDLE.ShowSecondaryDisplay = ShowSecondaryDisplay;
            return newDLE;
        }

        /// <summary>
        /// Deselects the this item from the video design space.
        /// </summary>
        /// <param name="DeSelectThis">if set to <c>true</c> will deselect this item.</param>
        public override void DeSelectItem(bool DeSelectThis)//event handler which surfaces the events for the export of the UI properties
        {
            // The base call runs first, so IsSelected already reflects the new state when the
            // decision to notify is made.
            base.DeSelectItem(DeSelectThis);
            // Notifies only when asked to deselect and the element actually ended up unselected.
            // The panel is passed before it is cleared, so listeners receive the same panel that
            // SelectItem handed out.
            if (DeSelectThis && !(IsSelected))
            {
                // send message to change the UI control for properties, as we are no longer selected
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.deselected));
                }
                // Cleared even when no handler is attached. The next SelectItem builds a new
                // panel.
                propertiesControl = null;
            }
        }


        /// <summary>
        /// Called when the file export options change as we can expect the display string to change
        /// </summary>
        public void FileNameOptionsChanged()
        {
            // Only a redraw is needed, because the AviMux file name placeholder reads the scene's
            // log options each time GenerateDisplayString runs.
            InvalidateVisual();
        }

        /// <summary>
        /// Generates the display string.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        public void GenerateDisplayString(DrawingContext drawingContext)
        {
            // Builds the primary placeholder for the current type and source, then hands it to
            // DrawText. The text is zeros laid out in the shape of the value, so its measured size
            // becomes the element's size.
            StringBuilder TextToDisplay = new StringBuilder();
            // This local StringBuilder shadows the SecondaryDisplay property, which is why the
            // property is reached as this.SecondaryDisplay below. It stays empty except in the lap
            // timing branch.
            StringBuilder SecondaryDisplay = new StringBuilder();
            switch (ElementParameterType)
            {
                case ElementParameterTypes.GPS:
                    // Sources are matched by comparing SelectedSource, cast to string, with
                    // localized resource strings. The explicit cast throws if the source is not a
                    // string, and a null source matches none of the resources.
                    if (((string)this.SelectedSource) == (String)Application.Current.Resources["GPSParameters_Latitude"])
                    {
                        switch (LatLongFormat)
                        {
                            // The signed formats begin with '+' and use the culture's decimal
                            // separator. DEG, for example, gives "+0000.0000000°" when the
                            // separator is a '.'.
                            case LatLongFormats.DEG:
                                TextToDisplay.Append("+0000");
                                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "0000000°");
                                break;
                            case LatLongFormats.DEGMIN:
                                TextToDisplay.Append("+000°000");
                                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00000'");
                                break;
                            case LatLongFormats.DEGMINSEC:
                                TextToDisplay.Append("+000°00'000");
                                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "0000\"");
                                break;
                            case LatLongFormats.MIN:
                                TextToDisplay.Append("+00000");
                                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00000'");

                                break;
                            case LatLongFormats.MINSEC:
                                TextToDisplay.Append("+0000'000");
                                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "0000\"");
                                break;
                            // The hemisphere formats drop the sign and end with a space and the
                            // localized North text instead.
                            case LatLongFormats.DEGHEMI:
                                TextToDisplay.Append("0000");
                                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "0000000° ");
                                TextToDisplay.Append((String)Application.Current.Resources["North"]);
                                break;
                            case LatLongFormats.DEGMINHEMI:
                                TextToDisplay.Append("000°000");
                                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00000' ");
                                TextToDisplay.Append((String)Application.Current.Resources["North"]);
                                break;
                            case LatLongFormats.DEGMINSECHEMI:
                                TextToDisplay.Append("000°00'000");
                                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "0000\" ");
                                TextToDisplay.Append((String)Application.Current.Resources["North"]);
                                break;
                            case LatLongFormats.MINSECHEMI:
                                TextToDisplay.Append("0000'000");
                                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "0000\" ");
                                TextToDisplay.Append((String)Application.Current.Resources["North"]);
                                break;
                        }
                    }
                    else if (((string)this.SelectedSource) == (String)Application.Current.Resources["GPSParameters_Longitude"])
                    {
                        switch (LatLongFormat)
                        {
                            case LatLongFormats.DEG:
                                TextToDisplay.Append("+0000");
                                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "0000000°");
                                break;
                            case LatLongFormats.DEGMIN:
                                TextToDisplay.Append("+000°000");
                                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00000'");
                                break;
                            case LatLongFormats.DEGMINSEC:
                                TextToDisplay.Append("+000°00'000");
                                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "0000\"");
                                break;
                            case LatLongFormats.MIN:
                                TextToDisplay.Append("+00000");
                                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00000'");

                                break;
                            case LatLongFormats.MINSEC:
                                TextToDisplay.Append("+0000'000");
                                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "0000\"");
                                break;
                            case LatLongFormats.DEGHEMI:
                                TextToDisplay.Append("0000" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "0000000° " + (String)Application.Current.Resources["West"]);
                                break;
                            case LatLongFormats.DEGMINHEMI:
                                TextToDisplay.Append("000°000" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00000' " + (String)Application.Current.Resources["West"]);
                                break;
                            case LatLongFormats.DEGMINSECHEMI:
                                TextToDisplay.Append("000°00'000" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "0000\" " + (String)Application.Current.Resources["West"]);
                                break;
                            case LatLongFormats.MINSECHEMI:
                                TextToDisplay.Append("0000'000" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "0000\" " + (String)Application.Current.Resources["West"]);
                                break;
                        }
                    }
                    else if (((string)this.SelectedSource) == (String)Application.Current.Resources["GPSParameters_utcTime"] || 
                        ((string)this.SelectedSource) == (String)Application.Current.Resources["GPSParameters_ElapsedTime"] ||
                        ((string)this.SelectedSource) == (String)Application.Current.Resources["GPSParameters_StationaryTime"] ||
                        ((string)this.SelectedSource) == (String)Application.Current.Resources["GPSParameters_TotalElapsedTime"])
                    {
                        // For these GPS times, HOURMINSEC gives "00:00:00.00", MINSEC gives four
                        // minute digits as "0000:00.00", and SEC gives five second digits as
                        // "00000.00", each with the culture's separator.
                        switch (TimeFormat)
                        {
                            case TimeFormats.HOURMINSEC:
                                TextToDisplay.Append("00:00:00" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                                break;
                            case TimeFormats.MINSEC:
                                TextToDisplay.Append("0000:00" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                                break;
                            case TimeFormats.SEC:
                                TextToDisplay.Append("00000" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                                break;
                        }
                    }
                    else if (((string)selectedSource) == (String)Application.Current.Resources["GPSParameters_EngineTime"])
                    {
                        // Only the hhmmss format produces text. Any other GPSTimeFormat leaves the
                        // placeholder empty.
                        switch (GPSTimeFormat)
                        {
                            case GPSTimeFormats.hhmmss:
                                TextToDisplay.Append("00:00:00");
                                break;
                            default:
                                break;
                        }
                    }
                    else if (((string)selectedSource) == (String)Application.Current.Resources["GPSParameters_EngineDate"])
                    {
                        // The ddmmyyyy and mmddyyyy formats get a four-digit year; every other
                        // date format gets a two-digit year.
                        switch (gpsDateFormat)
                        {
                            case GPSDateFormats.ddmmyyyy:
                            case GPSDateFormats.mmddyyyy:
                                TextToDisplay.Append("00/00/0000");
                                break;
                            default:
                                TextToDisplay.Append("00/00/00");
                                break;
                        }
                    }
                    else
                    {
                        // Every other GPS source gets the numeric placeholder built from the
                        // integer places, decimal places, sign and pad settings.
                        TextToDisplay.Append(CreateStringToDisplay());
                    }
                    break;
                case ElementParameterTypes.LapTiming:
                    // Lap counters use the numeric placeholder. Every other lap timing source goes
                    // through GetLapTimingString, which returns an empty builder for sources it
                    // does not recognise.
                    if (((String)this.SelectedSource == (String)Application.Current.Resources["LapTimingParamters_currentlap"]) ||
                         ((String)this.SelectedSource == (String)Application.Current.Resources["LapTimingParamters_sessioncurrentlap"]) ||
                         ((String)this.SelectedSource == (String)Application.Current.Resources["LapTimingParamters_currentlapsprint"]) ||
                         ((String)this.SelectedSource == (String)Application.Current.Resources["LapTimingParamters_sessioncurrentlapsprint"]) ||
                         ((String)this.SelectedSource == (String)Application.Current.Resources["LapTimingParamters_completedlaps"]))
                    {
                        TextToDisplay.Append(CreateStringToDisplay());
                    }
                    else
                    {
                        // The builder is replaced rather than appended to, so TextToDisplay
                        // becomes the instance that GetLapTimingString returned.
                        TextToDisplay = GetLapTimingString((String)this.SelectedSource);
                    }
                    if (this.SecondaryDisplay.IsEnabled)
                    {
                        // The secondary line is built from the trigger display source using the
                        // same lap timing rules as the primary line.
                        SecondaryDisplay = GetLapTimingString(this.SecondaryDisplay.TriggerDisplay);
                    }
                    // The "0.00" fallback is used only when both lines are empty. If the secondary
                    // line has text, the primary line is left empty.
                    if (string.IsNullOrEmpty(TextToDisplay.ToString()))
                    {
                        if (!this.SecondaryDisplay.IsEnabled || string.IsNullOrEmpty(SecondaryDisplay.ToString()))
                        {
                            //On a preloaded not running VBox then the lap timing structure will be null, thus defaulting a placeholder so
                            //that there is something to see in VSA.
                            TextToDisplay.Append("0.00");
                        }
                    }
                    break;
                case ElementParameterTypes.PredictiveLapTiming:
                    if (((String)this.SelectedSource == (String)Application.Current.Resources["PredictiveLapTimingParameters_DeltaT"]))
                    {
                        TextToDisplay.Append(CreateStringToDisplay());
                    }
                    else
                    {
                        // Predictive lap times use "00:00.00" for MINSEC, which has two minute
                        // digits, unlike the four in the GPS and performance test placeholders.
                        switch (TimeFormat)
                        {
                            case TimeFormats.HOURMINSEC:
                                TextToDisplay.Append("00:00:00" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                                break;
                            case TimeFormats.MINSEC:
                                TextToDisplay.Append("00:00" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                                break;
                            case TimeFormats.SEC:
                                TextToDisplay.Append("00000" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                                break;
                        }
                    }
                    break;
                case ElementParameterTypes.AviMux:

                    // SyncTime uses the same three time shapes as predictive lap timing. Other
                    // AviMux sources, apart from the file name, use the numeric placeholder.
                    if ((String)this.SelectedSource == (String)Application.Current.Resources["AviMuxParameters_SyncTime"])
                    {
                        switch (TimeFormat)
                        {
                            case TimeFormats.HOURMINSEC:
                                TextToDisplay.Append("00:00:00" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                                break;
                            case TimeFormats.MINSEC:
                                TextToDisplay.Append("00:00" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                                break;
                            case TimeFormats.SEC:
                                TextToDisplay.Append("00000" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                                break;
                        }
                    }
                    else if ((String)this.SelectedSource == (String)Application.Current.Resources["AviMuxParameters_FileName"])
                    {
                        // The scene properties are read from the application resources each time
                        // this runs, which is why FileNameOptionsChanged only has to redraw.
                        SceneProperties p = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                        // An empty or null base name falls back to "VBOX".
                        TextToDisplay.Append(String.IsNullOrEmpty(p.LogOptions.BaseFileName) ? "VBOX" : p.LogOptions.BaseFileName);
                        if (p.LogOptions.UseTimeName)
                        {
                            //underscore after BaseFileName
                            TextToDisplay.Append("_");
                            // The stamp writes year, month, day, hour, minute and second from the
                            // local clock at fixed widths of 4, 2, 2, 2, 2 and 2. The name
                            // therefore always has 14 digits between two underscores, and its
                            // width does not vary from one draw to the next.
                            DateTime now = DateTime.Now;
                            TextToDisplay.Append(now.Year.ToString(@"0000"));
                            TextToDisplay.Append(now.Month.ToString(@"00"));
                            TextToDisplay.Append(now.Day.ToString(@"00"));
                            TextToDisplay.Append(now.Hour.ToString(@"00"));
                            TextToDisplay.Append(now.Minute.ToString(@"00"));
                            TextToDisplay.Append(now.Second.ToString(@"00"));
                            //underscore after date and time
                            TextToDisplay.Append(@"_.AVI");
                        }
                        else
                        {
                            // Without the time stamp a fixed counter is shown, so an empty base
                            // name gives "VBOX0001.AVI".
                            TextToDisplay.Append(@"0001.AVI");

                        }
                    }
                    else
                    {
                        TextToDisplay.Append(CreateStringToDisplay());
                    }

                    break;
                case ElementParameterTypes.CAN:
                   
                    // A newFullCAN source that logs raw CAN shows eight two-digit byte groups
                    // separated by single spaces, 23 characters in all. In that mode
                    // GetCharacterToDraw gives the hex letters the digit width.
                    if (selectedSource is newFullCAN nf && nf.LogRawCan)
                    {
                        TextToDisplay.Append(@"00 00 00 00 00 00 00 00"); //this will be the width of the 8 digits for each byte
                    }
                    else
                    {
                        TextToDisplay.Append(CreateStringToDisplay());
                    }
                    break;
                case ElementParameterTypes.DriftBox:
                case ElementParameterTypes.MIM01:
                case ElementParameterTypes.Micro:
                case ElementParameterTypes.MathsChannel:
                case ElementParameterTypes.SysInfo:
                case ElementParameterTypes.ZephyrBioHarness3:
                case ElementParameterTypes.User:
                case ElementParameterTypes.VBoxHDMathsChannel:

                    // These types have no special shapes and always use the numeric placeholder.
                    TextToDisplay.Append(CreateStringToDisplay());
                    break;
                case ElementParameterTypes.PerformanceTests:
                    // A null source falls back to the numeric placeholder.
                    if (SelectedSource != null)
                    {
                        // The pass/fail and best-time displays use time shapes, except SEC, which
                        // uses the numeric placeholder so the integer and decimal places apply.
                        // Any other TimeFormat leaves the text empty.
                        if (PerformanceTestDisplaySource == PerformanceTestDisplaySources.PASSORFAIL || PerformanceTestDisplaySource == PerformanceTestDisplaySources.BESTTIMETAKEN)
                        {
                            switch (TimeFormat)
                            {
                                case TimeFormats.HOURMINSEC:
                                    TextToDisplay.Append("00:00:00" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                                    break;
                                case TimeFormats.MINSEC:
                                    TextToDisplay.Append("0000:00" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                                    break;
                                case TimeFormats.SEC:
                                    TextToDisplay.Append(CreateStringToDisplay());
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        { 
                            TextToDisplay.Append(CreateStringToDisplay());
                        }
                    }
                    else
                    {
                        TextToDisplay.Append(CreateStringToDisplay());
                    }

                    break;
                // Any type not listed above leaves the text empty.
                default:
                    break;
            }
            // DisplayString is replaced on every generation, overwriting the resource text set in
            // InitialiseValueText.
            this.DisplayString = TextToDisplay.ToString();
            // Only lap timing passes a secondary line. GetValueTextSize then makes the element as
            // wide as the wider of the two strings.
            if (this.ElementParameterType == ElementParameterTypes.LapTiming)
            {
                DrawText(this.DisplayString, SecondaryDisplay.ToString(), drawingContext, IsMonospaced);
            }
            else
            {
                DrawText(this.DisplayString, String.Empty, drawingContext, IsMonospaced);
            }
        }

        /// <summary>
        /// Selects the parent's item the video design space and displays it's coloured border.
        /// </summary>
        public override void SelectItem()//event handler which surfaces the events for the export of the UI properties
        {
            // Passes true to the base selection. A new ValueTextProperties is built on every
            // successful selection rather than reused, and it is handed to listeners with the
            // selected type.
            base.SelectItem(true);
            if (IsSelected)
            {
                propertiesControl = new ValueTextProperties(this);
                // ask for the UI controls on the right of our application
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.selected));
                }
            }
        }

        /// <summary>
        /// Draws the text.
        /// </summary>
        /// <param name="TextToDisplay">The text to display.</param>
        /// <param name="SecondaryDisplay">The secondary display text, this will be empty if not in use.</param>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="isMonospaced">if set to <c>true</c> then draw with uniform character spacing.</param>

        protected void DrawText(String TextToDisplay, String SecondaryDisplay, DrawingContext drawingContext, Boolean isMonospaced)
        {
            // fs and fw mirror IsItalic and IsBold. They are passed by reference to
            // GetCharacterToDraw, which builds each glyph with them and does not change them.
            FontStyle fs = (IsItalic) ? FontStyles.Italic : FontStyles.Normal;
            FontWeight fw = (IsBold) ? FontWeights.Bold : FontWeights.Normal;
            // GetValueTextSize fills in the three widths. offset2 accumulates the running advance
            // that GetCharacterToDraw adds for each character.
            Double NumberWidth = 0;
            Double SignWidth = 0;
            Double SpaceWidth = 0;
            Double offset2 = 0;
            // A font size of zero or less skips measuring, resizing and drawing altogether.
            if (sizeOfFont > 0)
            {
                Size DrawSize = new Size();
                // Measures the text and any secondary line, and returns a FormattedText whose
                // height sets the element's height.
                FormattedText ft = GetValueTextSize(this, SizeOfFont, ref DrawSize, TextToDisplay, SecondaryDisplay, ref NumberWidth, ref SignWidth, ref SpaceWidth);
                Width = DrawSize.Width;
                Height = DrawSize.Height;

                // The stored size truncates the width to a whole number and adds one to the height
                // before truncating it, so 57.0 by 20.5 becomes 57 by 21.
                Properties.Size = new System.Windows.Size((int)Width, (int)(Height + 1));

                // With a null context only the size is updated and nothing is drawn.
                if (drawingContext != null)
                {
                    switch (Align)
                    {
                        case PadSides.Right:
                            // Right alignment walks the string from its end. After each call,
                            // offset2 holds the width of this character and every character to its
                            // right, so drawing at Width - offset2 makes the character end where
                            // the previous one began. For "12" with Width 31 and digits 15 wide,
                            // '2' is drawn at 16 and then '1' at 1.
                            for (int i = TextToDisplay.Length - 1; i >= 0; i--)
                            {
                                GetCharacterToDraw(TextToDisplay, isMonospaced, ref fs, ref fw, NumberWidth, SignWidth, SpaceWidth, ref offset2, ref ft, i);
                                // Spaces still advance the offset but draw nothing, so padding
                                // only reserves room.
                                if (TextToDisplay[i] != ' ')
                                {
                                    drawingContext.DrawText(ft, new Point(Width - offset2, 0));
                                }
                            }
                            break;
                        // Left alignment keeps the character's left edge in offset and its right
                        // edge in offset2. Each character is drawn at its left edge, and then
                        // offset moves on to the right edge.
                        case PadSides.Left:
                            Double offset = 0;
                            for (int i = 0; i < TextToDisplay.Length; i++)
                            {
                                GetCharacterToDraw(TextToDisplay, isMonospaced, ref fs, ref fw, NumberWidth, SignWidth, SpaceWidth, ref offset2, ref ft, i);
                                if (TextToDisplay[i] != ' ')
                                {
                                    drawingContext.DrawText(ft, new Point(offset, 0));
                                }
                                offset = offset2;
                            }
                            break;
                        default:
                            break;
                    }
                }

                // Writes the element's current left and top positions back unchanged through the
                // DataLinkedElement attached setters.
                DataLinkedElement.SetLeft(this, DataLinkedElement.GetLeft(this));
                DataLinkedElement.SetTop(this, DataLinkedElement.GetTop(this));
            }
        }

        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system. The rendering instructions for this element are not used directly when this method is invoked, and are instead preserved for later asynchronous use by layout and drawing.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // When an adorner exists, only its redraw is requested. Otherwise RenderText is
            // registered with DynamicControlAdorner as a render override, and that override runs
            // GenerateDisplayString.
            if (dynamicAdorner != null)
            {
                dynamicAdorner.InvalidateVisual();
            }
            else
            {
                //If the adorner is not visible, then use the override event handler to call when rendering the application mode.
                DynamicControlAdorner.OnRenderOverrideSubscribe(this, new EventHandler<RenderOverrideEventArgs>(RenderText));
            }
            // The element draws its own text in OnRender only while the scene's SceneBusy flag is
            // true.
            if (CurrentSceneProperties.SceneBusy)
            {
                GenerateDisplayString(drawingContext);
            }
        }

        /// <summary>
        /// Determines whether the text of the element fits within the video area.
        /// </summary>
        /// <param name="dle">The value text element.</param>
        /// <returns>
        /// 	<c>true</c> if the text fits; otherwise, <c>false</c>.
        /// </returns>
        internal static Boolean DoesTextFit(ValueText dle)
        {
            // Measures at the element's current font size.
            return DoesTextFit(dle, dle.SizeOfFont);
        }

        /// <summary>
        /// Checks whether the element, measured at the given font size, stays inside the video area
        /// less the element margin on the right and bottom. For example, X 600, width 100, video
        /// width 720 and margin 10 give 700 &lt;= 710, which fits horizontally.
        /// </summary>
        internal static Boolean DoesTextFit(ValueText dle, Double SizeOfFont)
        {
            Size DrawSize = new Size();
            Double NumberWidth = 0;
            Double SignWidth = 0;
            Double SpaceWidth = 0;
            // The secondary line is counted only for lap timing with the secondary display
            // enabled, matching what GenerateDisplayString draws.
            String SecondaryString = ((dle.ElementParameterType == ElementParameterTypes.LapTiming) && (dle.SecondaryDisplay.IsEnabled)) ? dle.GetLapTimingString(dle.SecondaryDisplay.TriggerDisplay).ToString() : String.Empty;
            // Measures the element's stored display string without regenerating it. The returned
            // FormattedText is not needed here; only the size is used.
            GetValueTextSize(dle, SizeOfFont, ref DrawSize, dle.displayString, SecondaryString, ref NumberWidth, ref SignWidth, ref SpaceWidth);
            Point CurrentLocation = dle.Properties.Location;
            if ((CurrentLocation.X + DrawSize.Width <= ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).Video.Width - dle.ElementMargin) &&
                (dle.Properties.Location.Y + DrawSize.Height <= ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).Video.Height - dle.ElementMargin))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the value text size based on the font size required.
        /// </summary>
        /// <param name="dle">The DLE.</param>
        /// <param name="SizeOfFont">The size of font.</param>
        /// <param name="s">The size returned in this Size structure.</param>
        /// <param name="TextToDisplay">The bulk text.</param>
        /// <param name="SecondaryDisplay">The secondary display text.</param>
        /// <param name="NumberWidth">Width of the number.</param>
        /// <param name="SignWidth">Width of the sign.</param>
        /// <param name="SpaceWidth">Width of the space.</param>
        /// <returns>FormattedText object</returns>
        internal static FormattedText GetValueTextSize(ValueText dle, Double SizeOfFont, ref Size s, String TextToDisplay, String SecondaryDisplay, ref Double NumberWidth, ref Double SignWidth, ref Double SpaceWidth)
        {
            // Measures the primary and secondary strings with the same width rules DrawText uses.
            // The per-character widths it settled on are returned through the ref arguments, so
            // drawing can reuse them.
            Double offset = 0;
            String measuredCharacters = "";
            FormattedText ft = null;
            FontStyle fs = (dle.IsItalic) ? FontStyles.Italic : FontStyles.Normal;
            FontWeight fw = (dle.IsBold) ? FontWeights.Bold : FontWeights.Normal;
            // SpaceWidth becomes the widest of the digits, and of A to F as well when the scene
            // logs raw CAN; digit widths of 9 to 11 give 11. The value only grows from what the
            // caller passed in, which is 0 for both callers.
            measuredCharacters = "0123456789";
            if (((SceneProperties)Application.Current.Resources["currentSceneProperties"]).IsLoggingRawCan)
            {
                measuredCharacters += "ABCDEF";
            }
            //GEt the max sizes for each character.
            foreach (Char c in measuredCharacters)
            {
                GetFormattedCharWidth(fs, fw, ref offset, ref ft, c, dle.Font, SizeOfFont, dle.Colour);
                if (offset > SpaceWidth)
                {
                    SpaceWidth = offset;
                }
            }

            // In monospaced mode every digit takes that maximum width, and both signs take the
            // wider of '+' and '-'. In proportional mode NumberWidth and SignWidth keep the
            // caller's values.
            if (dle.isMonospaced)
            {
                //set the size of each number and space to be the max derived above
                NumberWidth = SpaceWidth;
                measuredCharacters = @"+-";
                offset = 0;
                foreach (Char c in measuredCharacters)
                {
                    GetFormattedCharWidth(fs, fw, ref offset, ref ft, c, dle.Font, SizeOfFont, dle.Colour);
                    if (offset > SignWidth)
                    {
                        SignWidth = offset;
                    }
                }
            }
            //size the width of each character to determine the width of the bulk text box.

            double BulkTextWidth = 0;
            // Monospaced digits and spaces cost NumberWidth and signs cost SignWidth. In
            // proportional mode a space costs SpaceWidth and every other character costs its own
            // rounded-up width.
            foreach (Char c in TextToDisplay)
            {
                if (dle.isMonospaced)
                {
                    if (((c >= '0') && (c <= '9')) || (c == ' '))
                    {
                        BulkTextWidth += NumberWidth;
                        continue;
                    }
                }
                if (dle.isMonospaced)
                {
                    if ((c == '+') || (c == '-'))
                    {
                        BulkTextWidth += SignWidth;
                        continue;
                    }
                }
                if (c == ' ')
                {
                    BulkTextWidth += SpaceWidth;
                }
                else
                {
                    // offset and ft are overwritten by each measurement, so after the loops ft
                    // holds the last character measured.
                    GetFormattedCharWidth(fs, fw, ref offset, ref ft, c, dle.Font, SizeOfFont, dle.Colour);
                    BulkTextWidth += offset;
                }

            }

            //work out the maximum width allocation with the secondary display if there is one. The size required will ensure that the second line
            //will be central to the bulk text size.
            double SecondaryTextWidth = 0;
            // The secondary string is measured with the same rules, and the wider of the two lines
            // sets the element's width.
            foreach (Char c in SecondaryDisplay)
            {
                if (dle.isMonospaced)
                {
                    if (((c >= '0') && (c <= '9')) || (c == ' '))
                    {
                        SecondaryTextWidth += NumberWidth;
                        continue;
                    }
                }
                if (dle.isMonospaced)
                {
                    if ((c == '+') || (c == '-'))
                    {
                        SecondaryTextWidth += SignWidth;
                        continue;
                    }
                }
                if (c == ' ')
                {
                    SecondaryTextWidth += SpaceWidth;
                }
                else
                {
                    GetFormattedCharWidth(fs, fw, ref offset, ref ft, c, dle.Font, SizeOfFont, dle.Colour);
                    SecondaryTextWidth += offset;
                }
            }
            BulkTextWidth = BulkTextWidth > SecondaryTextWidth ? BulkTextWidth : SecondaryTextWidth;
            // One unit is added to the width. The height comes from the last FormattedText, which
            // is never null because the digit loop runs at least ten times, even when both strings
            // are empty.
            s.Width = BulkTextWidth + 1;
            s.Height = ft.Height;
            return ft;
        }

        /// <summary>
        /// Gets the size of a character based on the given font
        /// </summary>
        /// <param name="fs">The font style - this is always normal for our usage</param>
        /// <param name="fw">The font weight.</param>
        /// <param name="w">The required width.</param>
        /// <param name="ft">The used font family.</param>
        /// <param name="c">The character.</param>
        private static void GetFormattedCharWidth(FontStyle fs, FontWeight fw, ref Double w, ref FormattedText ft, Char c, FontFamily Font, double SizeOfFont, System.Windows.Media.Color Colour)
        {
            // Builds a one-character FormattedText using the UI culture, the given font, style,
            // weight and size, and a brush of the given colour.
            ft = new FormattedText(c.ToString(), Thread.CurrentThread.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(Font, fs, fw, FontStretches.Normal), SizeOfFont, new SolidColorBrush(Colour));
            //The text is floating point so add one to allow for the fact that we are casting as an int
            if ((ft.Width % 1) != 0)
            {
                // Fractional widths are rounded up, so 7.3 becomes 8 while 7.0 stays 7, and each
                // summed width is at least the measured one.
                w = (UInt32)ft.Width + 1;
            }
            else
            {
                w = (UInt32)ft.Width;
            }
        }

        /// <summary>
        /// Creates a string representation of the value text numbers, based upon the integer and decimal places.
        /// </summary>
        /// <returns>The text.</returns>
        private String CreateStringToDisplay()
        {
            // Builds the numeric placeholder: an optional '+', IntegerPlaces integer digits with
            // padding, then the culture's decimal separator and DecimalPlaces zeros.
            StringBuilder TextToDisplay = new StringBuilder();

            //generate the string according to the options set - first the sign if required
            if (IsAlwaysSigned)
            {
                TextToDisplay.Append('+');
            }
            //do we require more characters than zero
            if (IntegerPlaces > 1)
            {
                //we require a pad character - before to the left or after to the right
                if (PadCharacter == PadCharacters.Zero)
                {
                    // Zero padding appends IntegerPlaces - 1 zeros after any sign. A signed
                    // element with 3 integer places and 2 decimals gives "+000.00".
                    for (UInt32 i = IntegerPlaces; i > 1; i--)
                    {
                        TextToDisplay.Append('0');
                    }
                }
                else
                {
                    // Any other pad character inserts spaces at the start, ahead of any '+', so
                    // the same settings give "  +0.00". DrawText skips spaces, so they only
                    // reserve width.
                    for (UInt32 i = IntegerPlaces; i > 1; i--)
                    {
                        TextToDisplay.Insert(0, ' ');
                    }
                }
                // The last integer digit is always '0', whatever the padding.
                TextToDisplay.Append('0');
            }
            else
            {
                TextToDisplay.Append('0');
            }

            //now deal with the decimal places
            if (DecimalPlaces > 0)
            {
                // The separator comes from the current culture, so it is ',' in cultures that
                // write decimals with a comma.
                TextToDisplay.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                for (UInt32 i = DecimalPlaces; i > 0; i--)
                {
                    TextToDisplay.Append('0');
                }
            }
            return TextToDisplay.ToString();
        }

        /// <summary>
        /// Determines the visibility of format options depending on the parameter that has been selected
        /// </summary>
        private void DisplayFormatOptions()
        {
            // Chooses which format options are visible and loads defaults for the current type and
            // source. It runs at initialisation, when the scene's LogRawCan changes, and from
            // ValueText_PropertyChanged. The GPS time and date formats are hidden first so that
            // only the GPS engine branches can show them.
            ShowGPSTimeFormat = Visibility.Collapsed;
            ShowGPSDateFormat = Visibility.Collapsed;
            switch (ElementParameterType)
            {
                case ElementParameterTypes.SysInfo:
                    ShowTimeFormat = Visibility.Collapsed;
                    ShowSigned = Visibility.Collapsed;
                    ShowLatLongFormat = Visibility.Collapsed;
                    ShowSecondaryDisplay = Visibility.Collapsed;
                    ShowDefaultFormat = Visibility.Visible;
                    ShowIntegerPlaces = Visibility.Visible;
                    ShowDecimalPlaces = Visibility.Collapsed;
                    ShowPadCharacter = Visibility.Visible;
                    // Values are set through the public setters, so each change notifies and
                    // redraws, and any earlier setting of these properties is overwritten here.
                    IsAlwaysSigned = false;
                    DecimalPlaces = 0;
                    IntegerPlaces = 1;
                    // Free space percent needs 3 integer and 2 decimal places, enough for the
                    // widest value.
                    if ((string)selectedSource == (String)Application.Current.Resources["SysInfoParameters_FreeSpacePercent"])
                    {
                        ShowDecimalPlaces = Visibility.Visible;
                        IntegerPlaces = 3;
                        DecimalPlaces = 2;
                        //the string is 100.00%
                    }
                    else if ((string)selectedSource == (String)Application.Current.Resources["SysInfoParameters_FreeSpace"] || (string)selectedSource == (String)Application.Current.Resources["SysInfoParameters_Capacity"])
                    {
                        IntegerPlaces = 7;// (00 262.613.504kb); //this is the biggest integer portion of the string
                    }
                    else
                    {
                        // Any other SysInfo source hides the default format option and keeps one
                        // integer place with no decimals.
                        ShowDefaultFormat = Visibility.Collapsed;
                    }
                    break;
                case ElementParameterTypes.AviMux:
                    ShowFormatOptions = Visibility.Visible;

                    ShowIntegerPlaces = Visibility.Visible;
                    ShowPadCharacter = Visibility.Visible;

                    ShowDefaultFormat = Visibility.Visible;
                    ShowSecondaryDisplay = Visibility.Collapsed;
                    ShowLatLongFormat = Visibility.Collapsed;
                    ShowSigned = Visibility.Collapsed;
                    ShowDecimalPlaces = Visibility.Collapsed;
                    ShowTimeFormat = Visibility.Collapsed;
                    // Four integer places apply to every AviMux source. SyncTime then switches to
                    // a SEC time format and hides the numeric options.
                    IntegerPlaces = 4; //the biggest integer portion of the string
                    if ((string)selectedSource == (String)Application.Current.Resources["AviMuxParameters_SyncTime"])
                    {
                        ShowTimeFormat = Visibility.Visible;
                        TimeFormat = TimeFormats.SEC;
                        ShowIntegerPlaces = Visibility.Collapsed;
                        ShowPadCharacter = Visibility.Collapsed;
                        ShowDefaultFormat = Visibility.Collapsed;
                    }

                    break;

                case ElementParameterTypes.PerformanceTests:
                    ShowFormatOptions = Visibility.Visible;
                    ShowSecondaryDisplay = Visibility.Collapsed;
                    // TimeFormat is reset to SEC before the source is checked, so a source that is
                    // not a PerformanceTest still ends up with SEC.
                    TimeFormat = TimeFormats.SEC;
                    if (selectedSource is PerformanceTest)
                    {
                        // Pass/fail and best time use 2 integer and 5 decimal places, unsigned.
                        // With the SEC format set here, GenerateDisplayString builds "00.00000"
                        // from them when zero padding is selected.
                        if (PerformanceTestDisplaySource == PerformanceTestDisplaySources.PASSORFAIL || PerformanceTestDisplaySource == PerformanceTestDisplaySources.BESTTIMETAKEN)
                        {
                            ShowFormatOptions = Visibility.Visible;
                            ShowSecondaryDisplay = Visibility.Collapsed;
                            ShowDefaultFormat = Visibility.Visible;
                            
                            ShowLatLongFormat = Visibility.Collapsed;
                            ShowTimeFormat = Visibility.Collapsed;
                            ShowSigned = Visibility.Collapsed;

                            ShowIntegerPlaces = Visibility.Visible;
                            ShowDecimalPlaces = Visibility.Visible;
                            ShowPadCharacter = Visibility.Visible;
                            IsAlwaysSigned = false;
                            IntegerPlaces = 2; //100.00 this is the biggest integer place in the string
                            DecimalPlaces = 5;
                            TimeFormat = TimeFormats.SEC;
                        }
                        else
                        {
                            ShowDefaultFormat = Visibility.Visible;
                            ShowDecimalPlaces = Visibility.Visible;
                            ShowIntegerPlaces = Visibility.Visible;
                            ShowTimeFormat = Visibility.Collapsed;
                            IntegerPlaces = 3;
                            DecimalPlaces = 2; //999.99 this is the biggest integer place in the string
                            // The other display sources use 3 integer and 2 decimal places, and
                            // only PEAKG is signed.
                            if (PerformanceTestDisplaySource == PerformanceTestDisplaySources.PEAKG)
                            {
                                ShowSigned = Visibility.Visible;
                                IsAlwaysSigned = true;
                            }
                            else
                            {
                                ShowSigned = Visibility.Collapsed;
                                IsAlwaysSigned = false;
                            }
                        }
                    }
                    break;

                case ElementParameterTypes.GPS:
                    ShowFormatOptions = Visibility.Visible;
                    ShowSecondaryDisplay = Visibility.Collapsed;
                    // Latitude and longitude show only the lat/long format choice.
                    if (((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_Latitude"]) ||
                        ((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_Longitude"]))
                    {
                        ShowLatLongFormat = Visibility.Visible;
                        ShowDefaultFormat = Visibility.Collapsed;
                        ShowTimeFormat = Visibility.Collapsed;
                    }
                    else if (((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_utcTime"]) ||
                        ((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_ElapsedTime"]) ||
                        ((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_StationaryTime"]) ||
                        ((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_TotalElapsedTime"]))
                    {
                        ShowTimeFormat = Visibility.Visible;
                        ShowLatLongFormat = Visibility.Collapsed;
                        ShowDefaultFormat = Visibility.Collapsed;
                        // The GPS time sources are reset to HOURMINSEC whenever the options are
                        // re-evaluated.
                        TimeFormat = TimeFormats.HOURMINSEC;
                    }
                    else if (((string)selectedSource) == (String)Application.Current.Resources["GPSParameters_EngineTime"])
                    {
                        ShowGPSTimeFormat = Visibility.Visible;
                        ShowDefaultFormat = Visibility.Collapsed;
                        ShowLatLongFormat = Visibility.Collapsed;
                        ShowTimeFormat = Visibility.Collapsed;
                    }
                    else if (((string)selectedSource) == (String)Application.Current.Resources["GPSParameters_EngineDate"])
                    {
                        ShowGPSDateFormat = Visibility.Visible;
                        ShowDefaultFormat = Visibility.Collapsed;
                        ShowLatLongFormat = Visibility.Collapsed;
                        ShowTimeFormat = Visibility.Collapsed;
                    }
                    else
                    {
                        // The remaining GPS sources default to signed with 3 integer and 2 decimal
                        // places, and the checks below narrow this per source. Height and any
                        // unlisted source keep these defaults.
                        ShowDefaultFormat = Visibility.Visible;
                        ShowLatLongFormat = Visibility.Collapsed;
                        ShowTimeFormat = Visibility.Collapsed;
                        ShowSigned = Visibility.Visible;
                        ShowIntegerPlaces = Visibility.Visible;
                        ShowDecimalPlaces = Visibility.Visible;
                        ShowPadCharacter = Visibility.Visible;
                        IsAlwaysSigned = true;
                        IntegerPlaces = 3;
                        DecimalPlaces = 2; //as this needs more than looking at the format for strange values like  655360000000.35kmh

                        // Speeds, and distances in the next check, are made unsigned but keep 3.2
                        // places.
                        if (((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_Speed"]) ||
                        ((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_SmoothedSpeed"]))
                        {
                            ShowSigned = Visibility.Collapsed;
                            IsAlwaysSigned = false;
                        }
                        else if (((string)selectedSource == (String)Application.Current.Resources["GPSParameters_Distance"]) ||
                                (string)selectedSource == (String)Application.Current.Resources["GPSParameters_TotalDistance"])
                        {
                            ShowSigned = Visibility.Collapsed;
                            IsAlwaysSigned = false;
                        }
                        else if (((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_Satellites"]) ||
                            ((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_SolutionType"]) ||
                            ((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_DgpsStatus"]))
                        {
                            // Satellites, solution type and DGPS status are whole numbers, so they
                            // are unsigned with no decimals.
                            ShowSigned = Visibility.Collapsed;
                            IsAlwaysSigned = false;
                            ShowDecimalPlaces = Visibility.Collapsed;
                            DecimalPlaces = 0;
                        }
                        else if (((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_LatAcc"]) ||
                            ((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_LongAcc"]))
                        {
                            // Lateral and longitudinal acceleration keep the sign, with 1 integer
                            // and 3 decimal places, giving "+0.000".
                            IntegerPlaces = 1;
                            DecimalPlaces = 3;
                        }
                        else if (((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_VerticalSpeed"]))
                        {
                            // Vertical speed stays signed with 2 integer and 2 decimal places,
                            // giving "+00.00".
                            IntegerPlaces = 2;
                            DecimalPlaces = 2;
                        }
                        else if (((string)selectedSource == (String)Application.Current.Resources["GPSParameters_RadiusOfTurn"]))
                        {
                            ShowSigned = Visibility.Collapsed;
                            IsAlwaysSigned = false;
                        }
                        else if (((string)SelectedSource == (String)Application.Current.Resources["GPSParameters_Height"]))
                        {
                            // lets the user set a sign and int and decimal place
                        }

                    }
                    break;

                case ElementParameterTypes.DriftBox:
                    ShowFormatOptions = Visibility.Visible;
                    ShowSecondaryDisplay = Visibility.Collapsed;
                    ShowDefaultFormat = Visibility.Visible;
                    ShowLatLongFormat = Visibility.Collapsed;
                    ShowTimeFormat = Visibility.Collapsed;
                    ShowIntegerPlaces = Visibility.Visible;
                    ShowDecimalPlaces = Visibility.Visible;
                    ShowPadCharacter = Visibility.Visible;
                    IsAlwaysSigned = false;
                    // DriftBox defaults to unsigned 3.2. Score narrows to 2 integer places, and
                    // only Drift offers the signed option, although it still starts unsigned.
                    IntegerPlaces = 3;//999.99 is string format
                    DecimalPlaces = 2;
                    if ((string)SelectedSource == (String)Application.Current.Resources["DriftBoxParameters_Score"])
                    {
                        IntegerPlaces = 2;
                    }
                    if ((string)SelectedSource == (String)Application.Current.Resources["DriftBoxParameters_Drift"])
                    {
                        ShowSigned = Visibility.Visible;
                    }
                    else
                    {
                        ShowSigned = Visibility.Collapsed;
                    }
                    break;

                case ElementParameterTypes.CAN:
                case ElementParameterTypes.MIM01:
                case ElementParameterTypes.Micro:
                case ElementParameterTypes.MathsChannel:
                case ElementParameterTypes.User:
                case ElementParameterTypes.VBoxHDMathsChannel:

                    // Only a newFullCAN source with LogRawCan hides all format options, because
                    // GenerateDisplayString then uses the fixed raw byte placeholder.
                    newFullCAN f = SelectedSource as newFullCAN;
                    if (f != null && f.LogRawCan)
                    {
                        ShowFormatOptions = Visibility.Collapsed;
                        //we need the width of the box on the video to be four digits for each data byte, with a space between
                        //between then and either side 
                    }
                    else
                    {
                        ShowFormatOptions = Visibility.Visible;
                    }
                    ShowSecondaryDisplay = Visibility.Collapsed;
                    ShowDefaultFormat = Visibility.Visible;
                    ShowLatLongFormat = Visibility.Collapsed;
                    ShowTimeFormat = Visibility.Collapsed;
                    ShowSigned = Visibility.Visible;
                    ShowIntegerPlaces = Visibility.Visible;
                    ShowDecimalPlaces = Visibility.Visible;
                    ShowPadCharacter = Visibility.Visible;
                    // The whole group reloads the sign, integer places and decimal places from
                    // this element's CAN memory rather than from fixed defaults.
                    IsAlwaysSigned = canAlwaysSigned;
                    IntegerPlaces = canIntegerPlaces;
                    DecimalPlaces = canDecimalPlaces;
                    // The two gear ratio maths channels are whole numbers, so they are unsigned
                    // with no decimals.
                    if (this.ElementParameterType == ElementParameterTypes.VBoxHDMathsChannel)
                    {
                        if (((string)SelectedSource == (String)Application.Current.Resources["VBoxHDMathsChannelParameters_GearRatioKmh"]) ||
                            ((string)SelectedSource == (String)Application.Current.Resources["VBoxHDMathsChannelParameters_GearRatioMph"]))
                        {
                            ShowSigned = Visibility.Collapsed;
                            ShowDecimalPlaces = Visibility.Collapsed;
                            DecimalPlaces = 0;
                            IsAlwaysSigned = false;
                        }
                    }
                    break;

                case ElementParameterTypes.LapTiming:
                    // Lap timing starts with every format option hidden except the secondary
                    // display, then enables options per source.
                    ShowFormatOptions = Visibility.Visible;
                    ShowSecondaryDisplay = Visibility.Visible;
                    ShowLatLongFormat = Visibility.Collapsed;
                    ShowDefaultFormat = Visibility.Collapsed;
                    ShowSigned = Visibility.Collapsed;
                    ShowIntegerPlaces = Visibility.Collapsed;
                    ShowDecimalPlaces = Visibility.Collapsed;
                    ShowPadCharacter = Visibility.Collapsed;
                    ShowTimeFormat = Visibility.Collapsed;
                    // Time sources show the time format and are reset to MINSEC.
                    if (((string)SelectedSource == (String)Application.Current.Resources["LapTimingParamters_bestlaptime"]) ||
                        ((string)selectedSource == (String)Application.Current.Resources["LapTimingParamters_bestsessionlaptime"]) ||
                        ((string)SelectedSource == (String)Application.Current.Resources["LapTimingParamters_currentlaptime"]) ||
                        ((string)SelectedSource == (String)Application.Current.Resources["LapTimingParamters_currentsplit_bestsplittime"]) ||
                        ((string)SelectedSource == (String)Application.Current.Resources["LapTimingParamters_currentsplit_lastsplittime"]) ||
                        ((string)SelectedSource == (String)Application.Current.Resources["LapTimingParamters_currentsplittime"]) ||
                        ((string)SelectedSource == (String)Application.Current.Resources["LapTimingParamters_lastlaptime"]) ||
                        ((string)SelectedSource == (String)Application.Current.Resources["LapTimingParamters_lastsplit_bestsplittime"]) ||
                        ((string)SelectedSource == (String)Application.Current.Resources["LapTimingParamters_lastsplit_lastsplittime"]))
                    {
                        ShowFormatOptions = Visibility.Visible;
                        ShowTimeFormat = Visibility.Visible;
                        TimeFormat = TimeFormats.MINSEC; //Add this as the default
                    }

                    // Lap counters show integer places and padding with no decimals. Their integer
                    // places also set the zero count in GetLapTimingString.
                    if (((String)this.SelectedSource == (String)Application.Current.Resources["LapTimingParamters_currentlap"]) ||
                        ((String)this.SelectedSource == (String)Application.Current.Resources["LapTimingParamters_sessioncurrentlap"]) ||
                        ((String)this.SelectedSource == (String)Application.Current.Resources["LapTimingParamters_currentlapsprint"]) ||
                        ((String)this.SelectedSource == (String)Application.Current.Resources["LapTimingParamters_sessioncurrentlapsprint"]) ||
                        ((String)this.SelectedSource == (String)Application.Current.Resources["LapTimingParamters_completedlaps"]))
                    {
                        ShowFormatOptions = Visibility.Visible;
                        ShowIntegerPlaces = Visibility.Visible;
                        ShowDefaultFormat = Visibility.Visible;
                        ShowPadCharacter = Visibility.Visible;
                        IsAlwaysSigned = false;
                        DecimalPlaces = 0;
                    }
                   
                    // A time source on the enabled secondary line also shows the time format and
                    // resets it to MINSEC, because GetLapTimingString formats both lines with the
                    // one TimeFormat.
                    if (this.SecondaryDisplay.IsEnabled)
                    {
                        if (this.SecondaryDisplay.TriggerDisplay == (String)Application.Current.Resources["LapTimingParamters_bestlaptime"] ||
                            this.SecondaryDisplay.TriggerDisplay == (String)Application.Current.Resources["LapTimingParamters_bestsessionlaptime"] ||
                            this.SecondaryDisplay.TriggerDisplay == (String)Application.Current.Resources["LapTimingParamters_currentlaptime"] ||
                            this.SecondaryDisplay.TriggerDisplay == (String)Application.Current.Resources["LapTimingParamters_currentsplit_bestsplittime"] ||
                            this.SecondaryDisplay.TriggerDisplay == (String)Application.Current.Resources["LapTimingParamters_currentsplit_lastsplittime"] ||
                            this.SecondaryDisplay.TriggerDisplay == (String)Application.Current.Resources["LapTimingParamters_currentsplittime"] ||
                            this.SecondaryDisplay.TriggerDisplay == (String)Application.Current.Resources["LapTimingParamters_lastlaptime"] ||
                            this.SecondaryDisplay.TriggerDisplay == (String)Application.Current.Resources["LapTimingParamters_lastsplit_bestsplittime"] ||
                            this.SecondaryDisplay.TriggerDisplay == (String)Application.Current.Resources["LapTimingParamters_lastsplit_lastsplittime"])
                        {
                            ShowFormatOptions = Visibility.Visible;
                            ShowTimeFormat = Visibility.Visible;
                            TimeFormat = TimeFormats.MINSEC; //Add this as the default
                        }

                    }
                    break;

                // Predictive lap timing defaults to an HOURMINSEC time. DeltaT switches to a
                // signed number with 2 integer and 5 decimal places, giving "+00.00000" with zero
                // padding.
                case ElementParameterTypes.PredictiveLapTiming:
                    ShowFormatOptions = Visibility.Visible;
                    ShowSecondaryDisplay = Visibility.Visible;
                    ShowLatLongFormat = Visibility.Collapsed;
                    ShowDefaultFormat = Visibility.Collapsed;
                    ShowSigned = Visibility.Collapsed;
                    ShowIntegerPlaces = Visibility.Collapsed;
                    ShowDecimalPlaces = Visibility.Collapsed;
                    ShowPadCharacter = Visibility.Collapsed;
                    ShowTimeFormat = Visibility.Visible;
                    TimeFormat = TimeFormats.HOURMINSEC;

                    if (((string)SelectedSource == (String)Application.Current.Resources["PredictiveLapTimingParameters_DeltaT"]))
                    {

                        ShowTimeFormat = Visibility.Collapsed;
                        ShowDefaultFormat = Visibility.Visible;
                        ShowIntegerPlaces = Visibility.Visible;
                        ShowDecimalPlaces = Visibility.Visible;
                        ShowPadCharacter = Visibility.Visible;
                        IsAlwaysSigned = true;
                        ShowSigned = Visibility.Visible;
                        IsAlwaysSigned = true;
                        IntegerPlaces = 2; //This is the biggest integer string -40.02
                        DecimalPlaces = 5;
                        TimeFormat = TimeFormats.SEC;
                    }
                    break;

                // Zephyr channels start unsigned, with integer places and padding shown and
                // decimal places hidden.
                case ElementParameterTypes.ZephyrBioHarness3:
                    ShowFormatOptions = Visibility.Visible;
                    ShowSecondaryDisplay = Visibility.Collapsed;
                    ShowLatLongFormat = Visibility.Collapsed;
                    ShowDefaultFormat = Visibility.Visible;
                    ShowSigned = Visibility.Collapsed;
                    ShowIntegerPlaces = Visibility.Visible;
                    ShowDecimalPlaces = Visibility.Collapsed;
                    ShowPadCharacter = Visibility.Visible;
                    ShowTimeFormat = Visibility.Collapsed;
                    TimeFormat = TimeFormats.SEC;
                    IsAlwaysSigned = false;
                    // These channels show decimals and a sign. Any other Zephyr channel keeps the
                    // unsigned default set above, with no decimal places.
                    if (String.Equals((String)SelectedSource, (String)Application.Current.Resources["Zephyr3Parameters_EcgNoise"]) ||
                        String.Equals((String)SelectedSource, (String)Application.Current.Resources["Zephyr3Parameters_EcgAmplitude"]) ||
                        String.Equals((String)SelectedSource, (String)Application.Current.Resources["Zephyr3Parameters_EcgWaveform"]) ||
                        String.Equals((String)SelectedSource, (String)Application.Current.Resources["Zephyr3Parameters_Temperature"]) ||
                        String.Equals((String)SelectedSource, (String)Application.Current.Resources["Zephyr3Parameters_BatteryVoltage"]) ||
                        String.Equals((String)SelectedSource, (String)Application.Current.Resources["Zephyr3Parameters_DeviceTemperature"]) ||
                        String.Equals((String)SelectedSource, (String)Application.Current.Resources["Zephyr3Parameters_AccelerationX"]) ||
                        String.Equals((String)SelectedSource, (String)Application.Current.Resources["Zephyr3Parameters_AccelerationY"]) ||
                        String.Equals((String)SelectedSource, (String)Application.Current.Resources["Zephyr3Parameters_AccelerationZ"]) ||
                        String.Equals((String)SelectedSource, (String)Application.Current.Resources["Zephyr3Parameters_BreathingRate"]) ||
                        String.Equals((String)SelectedSource, (String)Application.Current.Resources["Zephyr3Parameters_AccelerationPeak"]))
                    {
                        // The listed channels keep whatever DecimalPlaces already holds, and the
                        // option is shown so it can be changed.
                        ShowDecimalPlaces = Visibility.Visible;
                        ShowSigned = Visibility.Visible;
                        IsAlwaysSigned = true;
                    }
                    else
                    {
                        DecimalPlaces = 0;
                    }

                    // Posture angle and signal strength are not in the list above, so they become
                    // signed whole numbers.
                    if (String.Equals((String)SelectedSource, (String)Application.Current.Resources["Zephyr3Parameters_PostureAngle"]) ||
                        String.Equals((String)SelectedSource, (String)Application.Current.Resources["Zephyr3Parameters_SignalStrength"]))
                    {
                        ShowSigned = Visibility.Visible;
                        IsAlwaysSigned = true;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Gets the character to draw to the display.
        /// </summary>
        /// <param name="TextToDisplay">The text to display.</param>
        /// <param name="isMonospaced">if set to <c>true</c> character spacing is set with uniform offsets.</param>
        /// <param name="fs">The font style.</param>
        /// <param name="fw">The font weight.</param>
        /// <param name="NumberWidth">Width of the number.</param>
        /// <param name="SignWidth">Width of the sign.</param>
        /// <param name="SpaceWidth">Width of the space.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="ft">The formatted text.</param>
        /// <param name="i">The character.</param>
        private void GetCharacterToDraw(String TextToDisplay, Boolean isMonospaced, ref FontStyle fs, ref FontWeight fw, Double NumberWidth,
            Double SignWidth, Double SpaceWidth, ref Double offset, ref FormattedText ft, Int32 i)
        {
            // Adds the advance of character i to offset and leaves that character's FormattedText
            // in ft for DrawText to draw. The width rules follow GetValueTextSize, with one
            // addition for raw CAN.
            Boolean isRawCan = false;  
            newFullCAN f = SelectedSource as newFullCAN;
            // Raw CAN is detected from this element's own source. In that mode the hex letters A
            // to F take the digit width even when the element is not monospaced.
            if (f != null && f.LogRawCan)
            {
                isRawCan = true;
            }

            // The FormattedText is rebuilt for every character, using the element's font, size and
            // colour.
            ft = new FormattedText(TextToDisplay[i].ToString(), Thread.CurrentThread.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(Font, fs, fw, FontStretches.Normal), SizeOfFont, new SolidColorBrush(Colour));
            //The text is floating point so add one to allow for the fact that we are casting as an int
            if (((isMonospaced) && (((TextToDisplay[i] >= '0') && (TextToDisplay[i] <= '9')) || (TextToDisplay[i] == ' '))) || ((isRawCan)&&(TextToDisplay[i] >= 'A') && (TextToDisplay[i] <= 'F')))
            {
                offset += NumberWidth;
            }
            else if ((isMonospaced) && ((TextToDisplay[i] == '+') || (TextToDisplay[i] == '-')))
            {
                offset += SignWidth;
            }
            else if (TextToDisplay[i] == ' ')
            {
                offset += SpaceWidth;
            }
            else if ((ft.Width % 1) != 0)
            {
                // Any other character advances by its own width rounded up, so 6.2 gives 7.
                offset += ((UInt32)ft.Width + 1);
            }
            else
                offset += (UInt32)ft.Width;
        }

        /// <summary>
        /// Gets the size of a character based on the current font
        /// </summary>
        /// <param name="fs">The font style - this is always normal for our usage</param>
        /// <param name="fw">The font weight.</param>
        /// <param name="w">The required width.</param>
        /// <param name="ft">The used font family.</param>
        /// <param name="c">The character.</param>
        private void GetFormattedCharWidth(FontStyle fs, FontWeight fw, ref double w, ref FormattedText ft, Char c)
        {
            // Same rounding as the static overload, but using this element's own font, size and
            // colour.
            ft = new FormattedText(c.ToString(), Thread.CurrentThread.CurrentUICulture, FlowDirection.LeftToRight, new Typeface(Font, fs, fw, FontStretches.Normal), SizeOfFont, new SolidColorBrush(Colour));
            //The text is floating point so add one to allow for the fact that we are casting as an int
            if ((ft.Width % 1) != 0)
            {
                w = (UInt32)ft.Width + 1;
            }
            else
                w = (UInt32)ft.Width;
        }

        /// <summary>
        /// Returns the lap timing placeholder for a source name and serves both the primary and
        /// secondary lines. An unrecognised source yields an empty builder.
        /// </summary>
        private StringBuilder GetLapTimingString(String Source)
        {
            StringBuilder builder = new StringBuilder();
            // The current split number is two digits.
            if (Source == (String)Application.Current.Resources["LapTimingParamters_currentsplit"])
            {
                builder.Append(@"00");
            }
            else if (Source == (String)Application.Current.Resources["LapTimingParamters_currentlap"] ||
                Source == (String)Application.Current.Resources["LapTimingParamters_sessioncurrentlap"] ||
                Source == (String)Application.Current.Resources["LapTimingParamters_currentlapsprint"] ||
                Source == (String)Application.Current.Resources["LapTimingParamters_sessioncurrentlapsprint"] ||
                Source == (String)Application.Current.Resources["LapTimingParamters_completedlaps"])
            {
                // Lap counters get IntegerPlaces zeros, so 3 gives "000".
                for (int i = 0; i < IntegerPlaces; i++)

                    builder.Append(@"0");
            }
            else if (Source == (String)Application.Current.Resources["LapTimingParamters_currentspeed"])
            {
                // Speeds are "000.00" with the culture's separator.
                builder.Append(@"000" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
            }
            else if (Source == (String)Application.Current.Resources["LapTimingParamters_bestlaptime"]
                || Source == (String)Application.Current.Resources["LapTimingParamters_bestsessionlaptime"]
                 || Source == (String)Application.Current.Resources["LapTimingParamters_currentlaptime"]
                || Source == (String)Application.Current.Resources["LapTimingParamters_lastlaptime"]
                || Source == (String)Application.Current.Resources["LapTimingParamters_currentsplittime"])
            {
                // Unlike GPS, MINSEC here has two minute digits: "00:00.00".
                switch (TimeFormat)
                {
                    case TimeFormats.HOURMINSEC:
                        builder.Append("00:00:00" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                        break;
                    case TimeFormats.MINSEC:
                        builder.Append("00:00" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                        break;
                    case TimeFormats.SEC:
                        builder.Append("00000" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                        break;
                }
            }
            else if (Source == (String)Application.Current.Resources["LapTimingParamters_currentsplit_bestsplittime"]
                || Source == (String)Application.Current.Resources["LapTimingParamters_currentsplit_lastsplittime"]
                || Source == (String)Application.Current.Resources["LapTimingParamters_lastsplit_bestsplittime"]
                || Source == (String)Application.Current.Resources["LapTimingParamters_lastsplit_lastsplittime"])
            {
                // Split times use the same three shapes as lap times.
                switch (TimeFormat)
                {
                    case TimeFormats.HOURMINSEC:
                        builder.Append("00:00:00" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                        break;
                    case TimeFormats.MINSEC:
                        builder.Append("00:00" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                        break;
                    case TimeFormats.SEC:
                        builder.Append("00000" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
                        break;
                }
            }
            else if (Source == (String)Application.Current.Resources["LapTimingParamters_lastsplit_avgspeed"]
                || Source == (String)Application.Current.Resources["LapTimingParamters_lastsplit_maxspeed"]
                || Source == (String)Application.Current.Resources["LapTimingParamters_lastsplit_minspeed"])
            {
                // The split speeds share the current speed's "000.00" shape.
                builder.Append(@"000" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "00");
            }
            return builder;
        }

        /// <summary>
        /// Initialises the internal component objects and local variable required for the class.
        /// </summary>
        private void InitialiseValueText()
        {
            // Shows the localized ValueText resource until the first GenerateDisplayString
            // replaces it.
            DisplayString = (String)Application.Current.Resources["ValueText"];
            // The element's own property changes go to ValueText_PropertyChanged, so type and
            // source changes re-evaluate the options.
            PropertyChanged += new PropertyChangedEventHandler(ValueText_PropertyChanged);
            // Starts from the static CAN defaults, that is, the last CAN format set on any
            // element.
            canDecimalPlaces = ValueText.DefaultCANDecimalPlaces;
            canIntegerPlaces = ValueText.DefaultCANIntegerPlaces;
            canAlwaysSigned = ValueText.DefaultCANAlwaysSigned;
            isItalic = false;

            // Must exist before DisplayFormatOptions runs, because its lap timing branch reads
            // SecondaryDisplay.IsEnabled, and before Clone copies its members.
            SecondaryDisplay = new SecondaryDisplayOptions();
            SecondaryDisplay.PropertyChanged += new PropertyChangedEventHandler(ValueText_PropertyChanged);
            Properties.IsModified = false;

            // Applies the defaults for whatever type and source the element has at this point.
            DisplayFormatOptions();

            // Kept for OnRender's SceneBusy check and for the CAN subscription below.
            CurrentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            // Toggling raw CAN logging changes both the options shown and the placeholder, so both
            // are refreshed. The handler holds a reference to this element until it is deleted.
            canSettingsChanged = (s, e) =>
            {
                // Any other CAN setting change is ignored.
                if (String.Equals("LogRawCan", e.PropertyName))
                {
                    DisplayFormatOptions();
                    InvalidateVisual();
                }

            };
            // Must be paired with the removal in ReleaseModuleChannels, which uses the same
            // delegate stored in canSettingsChanged; removing a newly created lambda would not
            // unsubscribe this one.
            CurrentSceneProperties.CAN.PropertyChanged += canSettingsChanged;
            // Registers RenderText so the element can be drawn through the adorner's render
            // override. OnRender registers it again whenever no adorner exists.
            DynamicControlAdorner.OnRenderOverrideSubscribe(this, new EventHandler<RenderOverrideEventArgs>(RenderText));
        }

        /// <summary>
        /// A deleted value text also stops following the scene's CAN settings.
        /// </summary>
        internal override void ReleaseModuleChannels()
        {
            base.ReleaseModuleChannels();
            // Removes the same delegate instance that InitialiseValueText added, after the base
            // release has run.
            CurrentSceneProperties.CAN.PropertyChanged -= canSettingsChanged;
        }

        /// <summary>
        /// Renders the text of the DLE given the override arguments
        /// </summary>
        /// <param name="sender">The originator of the event</param>
        /// <param name="e">Additional event arguments</param>
        private void RenderText(object sender, RenderOverrideEventArgs e)
        {
            // Passes the override's drawing context on, so the placeholder is generated and drawn
            // there.
            GenerateDisplayString(e.dc);
        }

        /// <summary>
        /// Called by the individual property changed events.
        /// If any of the properties relating the to types of variable, and variable types are changed so that the
        /// units and options differ then re-evaluate the formatting options and display the new string.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ValueText_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsEnabled and TriggerDisplay match members of SecondaryDisplayOptions, whose changes
            // also arrive at this handler. Enabling the secondary line or changing its source
            // alters the lap timing options.
            if ((e.PropertyName == "ElementParameterType") || (e.PropertyName == "SelectedSource") ||
                (e.PropertyName == "LatLongFormat") || (e.PropertyName == "TimeFormat") ||
                (e.PropertyName == "GPSTimeFormat") || (e.PropertyName == "GPSDateFormat") ||
                (e.PropertyName == "IsEnabled") || (e.PropertyName == "TriggerDisplay") ||
                (e.PropertyName == "PerformanceTestDisplaySource"))
            {
                //we just want to reset the formating if the parameter type has changed, or the selected source is changed
                if ((e.PropertyName != "LatLongFormat") && (e.PropertyName != "TimeFormat") &&
                    (e.PropertyName != "GPSTimeFormat") && (e.PropertyName != "GPSDateFormat"))
                {
                    // Format changes skip DisplayFormatOptions because it would reset them; a
                    // TimeFormat change on a lap time would otherwise go straight back to MINSEC.
                    DisplayFormatOptions();
                }
                // Every listed change redraws, because the placeholder depends on all of them.
                InvalidateVisual();
            }
        }



        #endregion Methods

    }
}
