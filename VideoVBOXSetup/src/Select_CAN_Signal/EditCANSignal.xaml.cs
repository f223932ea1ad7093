/*
 * Provides a dialog that edits one CAN signal on its own copy and draws the signal's bits on a
 * 64-cell grid of eight bytes by eight bits. The constructor copies the caller's signal into
 * Signal and sets it as the DataContext. It also forwards changes of the signal's key properties
 * as CanApply, so anything bound to CanApply follows the edits. The start-bit and length text
 * boxes drive the rest: each edit or up/down click checks them against the chosen endian, trims
 * values that would run past the 64 bits, and repaints the grid. Apply, Cancel or a double-click
 * set DialogResult, and Signal then holds the edited copy.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;
using System.Threading;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using Melmevo.DataTypes.CAN;

namespace VideoVBOXSetup.Select_CAN_Signal
{
    /// <summary>
    /// Interaction logic for EditCANSignal.xaml
    /// </summary>
    public partial class EditCANSignal : System.Windows.Window, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Raises StartBitText only when the value actually changes, and it can be set only from
        /// inside this class.
        /// </summary>
        public byte StartBitText
        {
            get { return startBitText; }
            private set
            {
                if (startBitText != value)
                {
                    startBitText = value;
                    OnNotify("StartBitText");
                }
            }
        }
        /// <summary>
        /// Gates CanApply, the double-click accept and the window width chosen in
        /// AdvancedOptions_SizeChanged; a notification is raised only on a real change.
        /// </summary>
        public bool CanEdit
        {
            get { return canEdit; }
            set
            {
                if (canEdit != value)
                {
                    canEdit = value;
                    OnNotify("CanEdit");
                }
            }
        }

        /// <summary>
        /// True for a signal with no name, identifier 0 and length 0, which is the empty state that
        /// CanApply accepts alongside a valid signal.
        /// </summary>
        public bool SignalIsClear()
        {
            return string.IsNullOrEmpty(signal.Name)
                    && signal.Identifier == 0
                    && signal.Length == 0;
        }

        /// <summary>
        /// Computed on every read, so it has no backing field; the constructor's PropertyChanged
        /// handler raises it. For example, an editable half-filled invalid signal gives false,
        /// while an editable signal with empty name, identifier 0 and length 0 gives true.
        /// </summary>
        public bool CanApply
        {
            get
            {
                return canEdit && (signal.IsValid || SignalIsClear());
            }
        }

        /// <summary>
        /// The separate newFullCAN that values are copied into and that the window binds to.
        /// </summary>
        public newFullCAN Signal
        {
            get { return signal; }
            private set
            {
                signal = value;
            }
        }

        #endregion

        #region Variables

        private bool canEdit = true;
        /// <summary>
        /// Records which of the 64 cells are highlighted, with the index equal to the bit number;
        /// resetBitGrid and updateBitGrid keep it in step with the rectangle fills.
        /// </summary>
        private bool[] theBits = new bool[64];
        private byte startBitText;
        /// <summary>
        /// Backing field for Signal; Initialize also writes it.
        /// </summary>
        private newFullCAN signal;

        #endregion

        #region Constructors

        public EditCANSignal(newFullCAN editSignal, bool canEdit)
        {
            //Initialise local signal
            Signal = new newFullCAN();

            // CanEdit is set before the window is built, so bindings see the right value from the
            // start.
            this.CanEdit = canEdit;
            editSignal.Clone((FullCAN)Signal); //Copies only FullCAN object values (not logging related fields)
            Signal.LogRawCan = editSignal.LogRawCan; //Copies logging related fields

            this.InitializeComponent();

            // Must come after InitializeComponent, because updateBitGrid reads the StartBit and
            // Length boxes and fills the bit rectangles. It also runs before DataContext is set,
            // so if those boxes do not yet hold numbers the grid is drawn empty.
            Initialize(Signal);

            this.DataContext = Signal;

            Signal.PropertyChanged += delegate(object s, PropertyChangedEventArgs e)
            {
                // Only these four property names refresh CanApply; any other change to the signal
                // leaves it as it was.
                if ((string.Equals(e.PropertyName, "Name")) ||
                    (string.Equals(e.PropertyName, "Identifier")) ||
                    (string.Equals(e.PropertyName, "Length")) ||
                    (string.Equals(e.PropertyName, "LogRawCan")))
                {
                    OnNotify("CanApply");
                }
            };
        }

        #endregion


        #region InitialiseFunctions

        /// <summary>
        /// Called when the Window is loaded. Checks the appearance of the data types combo box
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="e">unused</param>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            /*
             * Below method gets the right position of data type combo box.
             * It cannot be done in XAML as any string could be localised.
             * Essentially need to set the margin in pixels to enough that it does not overlap string.
             * So we use toCalculateWidth, of same font style as data type label, and add the margin.
             */
            FormattedText toCalculateWidth = new FormattedText(DataTypeLabel.Text,
                                                                Thread.CurrentThread.CurrentUICulture,
                                                                FlowDirection.LeftToRight,
                                                                new Typeface(DataTypeLabel.FontFamily, 
                                                                                DataTypeLabel.FontStyle,
                                                                                DataTypeLabel.FontWeight,
                                                                                FontStretches.Normal),
                                                                DataTypeLabel.FontSize,
                                                                new SolidColorBrush(Colors.Black));

            // The left margin is the label's left margin plus the measured text width plus the
            // label's right margin; for example, 10 + 85 + 5 puts the combo box 100 pixels in. The
            // top, right and bottom margins are kept.
            DataTypeComboBox.Margin = new Thickness(DataTypeLabel.Margin.Left + toCalculateWidth.Width + DataTypeLabel.Margin.Right,
                                                    DataTypeComboBox.Margin.Top,
                                                    DataTypeComboBox.Margin.Right,
                                                    DataTypeComboBox.Margin.Bottom);

            //Get the application title 
            Title = (string)Application.Current.Resources["ApplicationTitle"];
        }

        /// <summary>
        /// Points the signal field at the given object and redraws the grid. The grid comes from
        /// the text boxes, not from the signal's own fields, and DataContext is not changed here.
        /// </summary>
        public void Initialize(newFullCAN signal)
        {
            this.signal = signal;
            updateBitGrid();

            return;
        }

        #endregion

        #region Bit Visual Representation

        /// <summary>
        /// Clears all 64 cells, both in theBits and by filling each rectangle white.
        /// </summary>
        private void resetBitGrid()
        {
            SolidColorBrush white = new SolidColorBrush(Colors.White);

            for (byte i = 0; i <= 63; ++i)
            {
                theBits[i] = false;
                Rectangle toEdit = getBitRectFromBit(i);
                toEdit.Fill = white;
            }

            white = null;
        }

        /// <summary>
        /// Reads the start bit and length from the text boxes, clears the grid, then highlights
        /// length cells walking on from the start bit. A parse failure in either box makes both
        /// values 0, so nothing is highlighted.
        /// </summary>
        private void updateBitGrid()
        {
            byte startbit, bitlength;

            try
            {
                startbit = byte.Parse(StartBit.EditTextBox.Text);
                bitlength = byte.Parse(Length.EditTextBox.Text);
            }
            catch (Exception)
            {
                bitlength = startbit = 0;
            }

            SolidColorBrush blue = new SolidColorBrush(Colors.SteelBlue);

            resetBitGrid();

            // Big endian walks straight up. Little endian, after the top bit of a byte (i % 8 ==
            // 7), drops 16 so that ++i lands on bit 0 of the byte below. Byte arithmetic wraps, so
            // 15 - 16 becomes 255 and ++i gives 0; start 12, length 6 therefore colours 12, 13,
            // 14, 15, then 0 and 1.
            for (byte i = startbit; bitlength > 0; ++i, --bitlength)
            {
                Rectangle toEdit = getBitRectFromBit(i);
                theBits[i] = true;
                toEdit.Fill = blue;

                if (signal.Endian == Endians.Little && (i % 8 == (8 - 1)))
                    i -= 16;
            }
            blue = null;
        }

        /// <summary>
        /// Maps a bit number to its named rectangle; any value above 63 gives null.
        /// </summary>
        private Rectangle getBitRectFromBit(byte bit)
        {
            Rectangle toReturn = null;

            switch (bit)
            {
                case 0: toReturn = bit0; break;
                case 1: toReturn = bit1; break;
                case 2: toReturn = bit2; break;
                case 3: toReturn = bit3; break;
                case 4: toReturn = bit4; break;
                case 5: toReturn = bit5; break;
                case 6: toReturn = bit6; break;
                case 7: toReturn = bit7; break;
                case 8: toReturn = bit8; break;
                case 9: toReturn = bit9; break;
                case 10: toReturn = bit10; break;
                case 11: toReturn = bit11; break;
                case 12: toReturn = bit12; break;
                case 13: toReturn = bit13; break;
                case 14: toReturn = bit14; break;
                case 15: toReturn = bit15; break;
                case 16: toReturn = bit16; break;
                case 17: toReturn = bit17; break;
                case 18: toReturn = bit18; break;
                case 19: toReturn = bit19; break;
                case 20: toReturn = bit20; break;
                case 21: toReturn = bit21; break;
                case 22: toReturn = bit22; break;
                case 23: toReturn = bit23; break;
                case 24: toReturn = bit24; break;
                case 25: toReturn = bit25; break;
                case 26: toReturn = bit26; break;
                case 27: toReturn = bit27; break;
                case 28: toReturn = bit28; break;
                case 29: toReturn = bit29; break;
                case 30: toReturn = bit30; break;
                case 31: toReturn = bit31; break;
                case 32: toReturn = bit32; break;
                case 33: toReturn = bit33; break;
                case 34: toReturn = bit34; break;
                case 35: toReturn = bit35; break;
                case 36: toReturn = bit36; break;
                case 37: toReturn = bit37; break;
                case 38: toReturn = bit38; break;
                case 39: toReturn = bit39; break;
                case 40: toReturn = bit40; break;
                case 41: toReturn = bit41; break;
                case 42: toReturn = bit42; break;
                case 43: toReturn = bit43; break;
                case 44: toReturn = bit44; break;
                case 45: toReturn = bit45; break;
                case 46: toReturn = bit46; break;
                case 47: toReturn = bit47; break;
                case 48: toReturn = bit48; break;
                case 49: toReturn = bit49; break;
                case 50: toReturn = bit50; break;
                case 51: toReturn = bit51; break;
                case 52: toReturn = bit52; break;
                case 53: toReturn = bit53; break;
                case 54: toReturn = bit54; break;
                case 55: toReturn = bit55; break;
                case 56: toReturn = bit56; break;
                case 57: toReturn = bit57; break;
                case 58: toReturn = bit58; break;
                case 59: toReturn = bit59; break;
                case 60: toReturn = bit60; break;
                case 61: toReturn = bit61; break;
                case 62: toReturn = bit62; break;
                case 63: toReturn = bit63; break;
            }

            return toReturn;
        }

        #endregion

        #region Input Validation

        /// <summary>
        /// Fits the start and length text to the 64 bits and rewrites any text box it changes. It
        /// returns false only when either text does not parse, with the start read as int and the
        /// length read as byte.
        /// </summary>
        private bool validateBitInfo()
        {
            bool isValid = true;

            try
            {
                int startbit = int.Parse(StartBit.EditTextBox.Text);
                byte bitlength = byte.Parse(Length.EditTextBox.Text);

                // A start above 63 is clamped to 63 and written back before the length is checked.
                if (startbit > 63)
                {
                    startbit = 63;
                    StartBit.EditTextBox.Text = "63";
                }

                if (signal.Endian == Endians.Big)
                {
                    // Big endian runs upward, so the signal may end at bit 63 at most; start 60,
                    // length 10 becomes length 4.
                    if ((startbit + bitlength) > 64)
                    {
                        bitlength = (byte)(64 - startbit);
                        Length.EditTextBox.Text = bitlength.ToString();
                    }
                }
                else
                {
                    //Length is a bit awkward
                    byte len = bitlength;
                    // Walks the same path as updateBitGrid: step up, and at each byte boundary
                    // drop 16. Once the position goes below 0, the remaining bits are cut off. For
                    // example, start 4, length 6 goes 5, 6, 7, then 8 becomes -8 with 3 bits still
                    // counted, so the length becomes 6 - 2 = 4 (bits 4 to 7).
                    for (; bitlength > 0; --bitlength)
                    {
                        ++startbit;
                        if ((startbit % 8) == 0)
                            startbit -= 16;
                        if (startbit < 0)
                        {
                            len = (byte)(len - (bitlength - 1));
                            Length.EditTextBox.Text = len.ToString();
                            break;
                        }

                    }
                }
            }
            catch
            {
                isValid = false;
            }


            return isValid;
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// A new endian changes the bit path, so the grid is cleared, the values are refitted and
        /// the grid is redrawn, even when validation fails.
        /// </summary>
        private void Endian_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            resetBitGrid();
            validateBitInfo();
            updateBitGrid();
        }

        private void StartBit_TextChanged(object sender, TextChangedEventArgs e)
        {
            // While the user types, the grid is redrawn only for text that parses; otherwise the
            // last drawing stays.
            if (validateBitInfo())
            {
                updateBitGrid();
            }
        }

        private void StartBit_LostFocus(object sender, RoutedEventArgs e)
        {
            // On leaving the start box, text that does not parse resets both start and length to 0
            // before the redraw.
            if (validateBitInfo() == false)
            {
                StartBit.EditTextBox.Text = "0";
                Length.EditTextBox.Text = "0";
            }
            updateBitGrid();
        }

        #endregion

        #region UpDown Buttons

        /// <summary>
        /// Clamps the start to 63 and trims the length so the signal fits inside 64 bits. For
        /// Little endian the start is first mirrored to the opposite byte, keeping the same bit
        /// within it. For example, start 12 (byte 1, bit 4) gives (51 / 8) * 16 - 56 + 12 = 52
        /// (byte 6, bit 4), so the length can be at most 12. Only the ref values change; no text
        /// box is written here.
        /// </summary>
        private void SetUpDownValues(ref byte bitlength, ref byte startbit)
        {
            if (startbit > 63)
                startbit = 63;

            switch (signal.Endian)
            {
                case Melmevo.DataTypes.CAN.Endians.Little:
                    int actualstart = (63 - startbit) / 8; //Gets the byte number
                    actualstart *= (8 * 2); //Multiply by number of bits in group of 16
                    actualstart -= 56; //Subtract the bits that don't match
                    actualstart += startbit; //Add to get new start bit number

                    if ((actualstart + bitlength) > 64)
                        bitlength = (byte)(64 - actualstart);
                    break;

                case Melmevo.DataTypes.CAN.Endians.Big:
                    if ((startbit + bitlength) > 64)
                        bitlength = (byte)(64 - startbit);
                    break;
            }
        }

        /// <summary>
        /// Raises the start bit by one when there is room, then writes only the start box; any
        /// length trimmed by SetUpDownValues is not written back here.
        /// </summary>
        private void startUP_Click(object sender, RoutedEventArgs e)
        {
            byte bitlength = byte.Parse(Length.EditTextBox.Text);
            
            byte startbit = byte.Parse(StartBit.EditTextBox.Text);
            byte enteredStartBit = startbit;

            if (signal.Endian == Melmevo.DataTypes.CAN.Endians.Little)
            {
                // Because this multiplies by 8, the result is just the bit within the byte: start
                // 12 gives 6 * 8 - 56 + 12 = 4. For Little endian the room check is therefore
                // start % 8 + length < 64.
                int actualstart = (63 - startbit) / 8; //Gets the byte number
                actualstart *= (8 * 1); //Multiply by number of bits in group of 8
                actualstart -= 56; //Subtract the bits that don't match
                actualstart += startbit; //Add to get new start bit number
                startbit = (byte)actualstart;
            }

            // For Big endian, start 60 with length 3 gives 63 < 64, so the start becomes 61.
            if ((startbit + bitlength) < 64)
            {
                enteredStartBit += 1;
                SetUpDownValues(ref bitlength, ref enteredStartBit);
                StartBit.EditTextBox.Text = enteredStartBit.ToString();
            }
            
        }

        /// <summary>
        /// Lowers the start bit by one when allowed and writes the start box; for Big endian any
        /// start above 0 allows the step.
        /// </summary>
        private void startDOWN_Click(object sender, RoutedEventArgs e)
        {
            byte bitlength = byte.Parse(Length.EditTextBox.Text);
            int startbit = byte.Parse(StartBit.EditTextBox.Text);
            byte enteredStartBit = (byte)startbit;

            bool isgood = false;

            if (signal.Endian == Melmevo.DataTypes.CAN.Endians.Little)
            {
                // For Little, the start minus one is walked up by the length, dropping 16 at each
                // byte boundary as the grid and validateBitInfo do. The step down is allowed only
                // if the result is zero or more. E.g. start 0, length 1 goes -1, 0, then -16, so
                // nothing changes.
                startbit -= 1;
                for (int i = bitlength; i > 0; --i)
                {
                    ++startbit;
                    if ((startbit % 8) == 0)
                        startbit -= 16;
                }
                //One last -1, if the value is not negative, then its ok
                if (startbit >= 0)
                    isgood = true;
            }
            else if (startbit > 0)
                isgood = true;


            if (isgood)
            {
                enteredStartBit -= 1;
                SetUpDownValues(ref bitlength, ref enteredStartBit);
                StartBit.EditTextBox.Text = enteredStartBit.ToString();
            }
        }

        /// <summary>
        /// Raises the length by one if the end of the signal is still below 64, with the Little
        /// endian start mirrored as in SetUpDownValues, then writes the length box. For example,
        /// Little endian start 12 mirrors to 52, and length 11 gives 63, so the length becomes 12.
        /// </summary>
        private void lengthUP_Click(object sender, RoutedEventArgs e)
        {
            byte bitlength = byte.Parse(Length.EditTextBox.Text);
            byte startbit = byte.Parse(StartBit.EditTextBox.Text);
            byte enteredStartBit = startbit;

            

            if (signal.Endian == Melmevo.DataTypes.CAN.Endians.Little)
            {
                int actualstart = ((63 - startbit) / 8) ; //Gets the byte number
                actualstart *= (16);
                actualstart -= 56; //Subtract the bits that don't match
                actualstart += startbit; //Add to get new start bit number
                startbit = (byte)actualstart;
            }

            if ((startbit + bitlength) < 64)
            {
                bitlength += 1;
                SetUpDownValues(ref bitlength, ref enteredStartBit);
                Length.EditTextBox.Text = bitlength.ToString();
            }
           
        }

        /// <summary>
        /// Lowers the length by one while it is above 0, passes it through SetUpDownValues and
        /// writes the length box.
        /// </summary>
        private void lengthDOWN_Click(object sender, RoutedEventArgs e)
        {
            byte bitlength = byte.Parse(Length.EditTextBox.Text);
            byte startbit = byte.Parse(StartBit.EditTextBox.Text);
            byte enteredStartBit = startbit;

            if (signal.Endian == Melmevo.DataTypes.CAN.Endians.Little)
            {
                int actualstart = ((63 - startbit) / 8); //Gets the byte number
                actualstart *= (16);
                actualstart -= 56; //Subtract the bits that don't match
                actualstart += startbit; //Add to get new start bit number
                startbit = (byte)actualstart;
            }

            if (bitlength > 0)
            {
                bitlength -= 1;
                SetUpDownValues(ref bitlength, ref enteredStartBit);
                Length.EditTextBox.Text = bitlength.ToString();
            }
        }

        private void DLCDOWN_Click(object sender, RoutedEventArgs e)
        {
            byte dlc;
            // Text that is not a byte number counts as 0, as it does for the bit grid.
            byte.TryParse(DLC.EditTextBox.Text, out dlc);
            // Stops at 0, so the DLC never goes below zero.
            if (dlc > 0)
            {
                dlc -= 1; //dlc is already the new dlc, don't need to do any arithmetic for a down
                DLC.EditTextBox.Text = dlc.ToString();
            }
        }

        /// <summary>
        /// Raises the DLC by one, to at most 8. Text that does not parse counts as 0, so the box
        /// then shows 1.
        /// </summary>
        private void DLCUP_Click(object sender, RoutedEventArgs e)
        {
            byte dlc;
            byte.TryParse(DLC.EditTextBox.Text, out dlc);
            if (dlc < 8)
            {
                dlc += 1; //Up the dlc
                DLC.EditTextBox.Text = dlc.ToString();
            }
        }

        #endregion

        #region userListener

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog
            // return true.
            this.DialogResult = true;
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            // Clears the working copy bound to the window, not the caller's signal object.
            Signal.Clear();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void AdvancedOptions_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reuses the size handler, which reads only sender, so the null event args are never
            // touched.
            AdvancedOptions_SizeChanged(sender, null);
        }

        /// <summary>
        /// Sets the height from the fixed parts (caption, two borders, the button stack and the
        /// signal list with their margins, and the expander margins). The expander's own height and
        /// padding are added only while it is visible.
        /// </summary>
        private void AdvancedOptions_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
            //Doing the below method of calculation prevents scroll bar in combo box
            //with big string lists
            this.Height = SystemParameters.CaptionHeight + 2 * SystemParameters.BorderWidth +
                                        ButtonStack.ActualHeight + ButtonStack.Margin.Top + ButtonStack.Margin.Bottom +
                                        dbcSignals.ActualHeight + dbcSignals.Margin.Top + dbcSignals.Margin.Bottom +
                                        ((Expander)sender).Margin.Top + ((Expander)sender).Margin.Bottom;
            //Add expander height if visible
            if(((Expander)sender).IsVisible)
                this.Height += ((Expander)sender).ActualHeight + ((Expander)sender).Padding.Top + ((Expander)sender).Padding.Bottom;
        

            // Uses the wide 720 layout when editing is off or the expander is open and visible,
            // and 400 otherwise.
            if (!CanEdit || (((Expander)sender).IsExpanded && ((Expander)sender).IsVisible))
            {
                this.Width = 720;
            }
            else
            {
                this.Width = 400;
            }
            
        }

        #endregion

        #region MouseUpDown

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click accepts the dialog, but only when editing is allowed.
            if ((e.ClickCount == 2) && canEdit)
            {
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// The clicked signal is the TextBlock's DataContext, which must be a newFullCAN or the
        /// cast throws; the working copy's LogRawCan keeps its value.
        /// </summary>
        private void canSignalSelected(object sender, MouseButtonEventArgs e)
        {
            //Copies only FullCAN object values (not logging related fields)
            ((newFullCAN)((TextBlock)sender).DataContext).Clone((FullCAN)Signal);
        }

        #endregion
        #region Property Changed Event Handlers

        /// <summary>
        /// Raised for StartBitText, CanEdit and CanApply; changes to the signal's own fields come
        /// from Signal's event, not this one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }

        #endregion

    }
}
