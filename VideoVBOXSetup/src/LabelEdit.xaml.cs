/*
 * A WPF user control that pairs label text with a text box named EditTextBox, filtering keystrokes
 * and keeping numeric input inside a range. EditTextBox_PreviewKeyDown blocks keys before they
 * reach the box, according to the AllowedCharacters mode. EditText_TextChanged then parses the new
 * text as decimal or hex and replaces out-of-range text with the bound. It raises EditTextChanged
 * and copies the text into EditText. The minimum is skipped while the box has keyboard focus, and
 * the lost-keyboard-focus handler raises TextChanged again so the minimum is applied on leaving.
 * Focus events are consumed and raised again as this control's own events.
 */
namespace VideoVBOXSetup
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.ComponentModel;
    using System.Threading;
    /// <summary>
    /// Interaction logic for LabelEdit.xaml
    /// </summary>
    public partial class LabelEdit : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// InitializeComponent creates the named EditTextBox that every handler below reads and
        /// writes, so no handler may run before it.
        /// </summary>
        public LabelEdit()
        {
            InitializeComponent();
        }
        private double labelMinWidth;

        /// <summary>
        /// Plain CLR property with no change notification. It picks both the key filter and the
        /// parse-and-clamp branch. Changing it does not re-check text already in the box.
        /// </summary>
        public CharactersAllowed AllowedCharacters
        {
            set
            {
                _charactersAllowed = value;
            }
            get
            {
                return _charactersAllowed;
            }
        }
        /// <summary>
        /// OnNotify runs only when the value is set through this setter. WPF bindings write the
        /// dependency property directly and bypass it.
        /// </summary>
        public string EditText
        {
            get
            {
                return (string)GetValue(EditTextProperty);
            }

            set
            {
                SetValue(EditTextProperty, value);
                OnNotify("EditText");
            }

        }
        /// <summary>
        /// Raises PropertyChanged only when the new width differs from the stored one.
        /// </summary>
        public double LabelMinWidth
        {
            get
            {
                return labelMinWidth;
            }
            set
            {
                if (labelMinWidth != value)
                {
                    labelMinWidth = value;
                    OnNotify("LabelMinWidth");
                }
            }
        }

        /// <summary>
        /// Like EditText, PropertyChanged fires only when the value is set through this CLR setter.
        /// </summary>
        public string LabelText
        {
            get
            {
                return (string)GetValue(LabelTextProperty);
            }

            set
            {
                SetValue(LabelTextProperty, value);
                OnNotify("LabelText");
            }

        }
        CharactersAllowed _charactersAllowed = CharactersAllowed.RealNumber;
        /// <summary>
        /// Runs after each change to the box's text, including the nested changes caused by its own
        /// clamping and the synthetic event raised on losing keyboard focus. Text that fails to
        /// parse, such as "" or "-", is left as typed and still forwarded.
        /// </summary>
        private void EditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            e.Handled = true;
            string input = ((TextBox)e.OriginalSource).Text;
            switch (AllowedCharacters) // falls through intentionally
            {
                case CharactersAllowed.UnsignedInteger:
                case CharactersAllowed.SignedInteger:
                case CharactersAllowed.RealNumber:
                    // The three decimal modes all parse with Double.TryParse under the current
                    // culture. The integer modes rely on the key filter to keep out a decimal
                    // separator.
                    double inputValue = 0.0;
                    if (Double.TryParse(((TextBox)e.OriginalSource).Text, out inputValue) == true)
                    {
                        if (AllowedCharacters == CharactersAllowed.RealNumber)
                        {
                            // Writing Text raises TextChanged again at once, inside this call. The
                            // nested pass sees the bound as the text, so a clamp makes
                            // EditTextChanged fire twice. The minimum waits until the box loses
                            // keyboard focus, so a value can be typed digit by digit.
                            if (inputValue < MinimumValue && !EditTextBox.IsKeyboardFocused) ((TextBox)e.OriginalSource).Text = MinimumValue.ToString();
                            // The maximum applies at once, even while typing. With MaximumValue
                            // 100, typing 1, 0, 5 turns "105" into "100".
                            if (inputValue > MaximumValue) ((TextBox)e.OriginalSource).Text = MaximumValue.ToString();
                        }
                        else
                        {
                            // The integer modes write the bound with format "0", which drops
                            // decimals. A MaximumValue of 99.6 is written as "100".
                            if (inputValue < MinimumValue && !EditTextBox.IsKeyboardFocused) ((TextBox)e.OriginalSource).Text = MinimumValue.ToString("0");
                            if (inputValue > MaximumValue) ((TextBox)e.OriginalSource).Text = MaximumValue.ToString("0");
                        }
                    }
                    break;
                // Everything up to and including the first x or X is removed, so "0x1F" parses as
                // 1F = 31. The HexNumber parse of Int32 reads "FFFFFFFF" as -1.
                case CharactersAllowed.SignedIntegerHex:
                    int SignedIntegerInputValue = 0;
                    if (input != string.Empty)
                    {
                        int Index = input.ToUpper().IndexOf("X");
                        if (Index != -1)
                            input = input.Remove(0, Index + 1);
                        // Text that does not parse, such as too many digits, is left untouched,
                        // as in the decimal modes.
                        if (input != string.Empty && !System.Int32.TryParse(input, System.Globalization.NumberStyles.HexNumber, null, out SignedIntegerInputValue))
                            break;
                    }
                    // An empty box or a bare "0x" counts as 0. If MinimumValue is above 0, the
                    // text is replaced by the minimum once the box loses keyboard focus.
                    if (SignedIntegerInputValue < MinimumValue && !EditTextBox.IsKeyboardFocused)
                    {
                        ((TextBox)e.OriginalSource).Text = string.Format("0x{0}", ((int)MinimumValue).ToString("X2"));
                    }
                    // With MaximumValue 255, "0x1FF" (511) becomes "0xFF". X2 pads to at least two
                    // digits, so a maximum of 10 is written as "0x0A".
                    if (SignedIntegerInputValue > MaximumValue)
                    {
                        ((TextBox)e.OriginalSource).Text = string.Format("0x{0}", ((int)MaximumValue).ToString("X2"));
                    }
                    break;
                // Same stripping as the signed hex branch, but with a UInt32 parse, so all eight F
                // digits give 4294967295.
                case CharactersAllowed.UnsignedIntegerHex:
                    uint UnsignedIntegerInputValue = 0;
                    if (input != string.Empty)
                    {
                        int Index = input.ToUpper().IndexOf("X");
                        if (Index != -1)
                            input = input.Remove(0, Index + 1);
                        if (input != string.Empty && !System.UInt32.TryParse(input, System.Globalization.NumberStyles.HexNumber, null, out UnsignedIntegerInputValue))
                            break;
                    }
                    // The uint value is widened to double for the comparison with the bounds.
                    if (UnsignedIntegerInputValue < MinimumValue && !EditTextBox.IsKeyboardFocused)
                    {
                        ((TextBox)e.OriginalSource).Text = string.Format("0x{0}", ((uint)MinimumValue).ToString("X2"));
                    }
                    if (UnsignedIntegerInputValue > MaximumValue)
                    {
                        ((TextBox)e.OriginalSource).Text = string.Format("0x{0}", ((uint)MaximumValue).ToString("X2"));
                    }
                    break;
            }
            // Raised after any clamp, with the text box's event args and this control as sender. A
            // clamp therefore yields a nested call that also raises this event.
            if (EditTextChanged != null)
                EditTextChanged(this, e);
            // Runs last, so EditText holds the clamped text. It goes through the CLR setter, so
            // PropertyChanged fires as well.
            EditText = ((TextBox)e.OriginalSource).Text;
        }


        #region Max/Min and Other Values
        /// <summary>
        /// Double.MinValue means no minimum. EditTextBox_LostKeyboardFocus tests for exactly this
        /// value to decide whether to re-check the text.
        /// </summary>
        private double minimumValue = Double.MinValue;
        public double MinimumValue
        {
            set
            {
                if (minimumValue != value)
                {
                    minimumValue = value;
                    OnNotify("MinimumValue");
                }
            }
            get
            {
                return minimumValue;
            }
        }
        /// <summary>
        /// Double.MaxValue leaves the range open at the top, so the maximum checks never replace
        /// text unless a bound is set.
        /// </summary>
        private double maximumValue = Double.MaxValue;
        public double MaximumValue
        {
            set
            {
                if (maximumValue != value)
                {
                    maximumValue = value;
                    OnNotify("MaximumValue");
                }
            }
            get
            {
                return maximumValue;
            }
        }
        private int maxLength;
        public int MaxLength
        {
            set
            {
                if (maxLength != value)
                {
                    maxLength = value;
                    OnNotify("MaxLength");
                }
            }
            get
            {
                return maxLength;
            }
        }
        #endregion
        
        #region Events ahead of the textbox control
        /// <summary>
        /// These events give listeners the inner box's changes and focus loss with this control as
        /// sender, since the routed events are marked handled.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> EditTextChanged;

        public event EventHandler<RoutedEventArgs> EditTextLostFocus; 

        public event EventHandler<KeyboardFocusChangedEventArgs> EditTextLostKeyboardFocus; 
        #endregion

        // Using a DependencyProperty as the backing store for EditText.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty EditTextProperty =
            DependencyProperty.Register("EditText", typeof(string), typeof(LabelEdit));

        // Using a DependencyProperty as the backing store for LabelText.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register("LabelText", typeof(string), typeof(LabelEdit));

        /// <summary>
        /// Marking the event handled stops it bubbling to ancestor handlers. Listeners get
        /// EditTextLostFocus instead.
        /// </summary>
        private void EditTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            
            e.Handled = true;
            if (EditTextLostFocus != null)
                EditTextLostFocus(this, e);
        }

        private void EditTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Same as LostFocus: the event is consumed and raised again as
            // EditTextLostKeyboardFocus. When a minimum is set, the text is checked once more
            // first, now with the minimum, which is not applied while the box has keyboard focus.
            e.Handled = true;
            // The synthetic event reaches EditText_TextChanged with the box as OriginalSource, so
            // EditTextChanged also fires even when the text is unchanged.
            if (MinimumValue != Double.MinValue)
                EditTextBox.RaiseEvent(new TextChangedEventArgs(TextBox.TextChangedEvent, UndoAction.None));
            if (EditTextLostKeyboardFocus != null)
                EditTextLostKeyboardFocus(this, e);
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared by every property setter. It does nothing when there are no subscribers.
        /// </summary>
        private void OnNotify(string PropertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            
        }
        #endregion

        /// <summary>
        /// Outside the All mode this works as a whitelist: e.Handled starts true, and each later
        /// rule may set it back to false. Later assignments win, and the FileName branch overwrites
        /// them all.
        /// </summary>
        private void EditTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            bool Shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            if (AllowedCharacters != CharactersAllowed.All)
            {
                e.Handled = true;
                bool handled = false;
                // Back, Delete, Tab and Enter pass in every mode, so editing and leaving the box
                // keep working.
                if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Tab || e.Key == Key.Enter)
                    e.Handled = false;
                // Copy, cut and paste go through to the text box.
                if (Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.C || e.Key == Key.X || e.Key == Key.V))
                    e.Handled = false;
                // Home and End move the caret directly and leave the key handled, except in
                // FileName mode, where e.Handled is reset from handled.
                if (e.Key == Key.Home)
                    EditTextBox.SelectionStart = 0;
                if (e.Key == Key.End)
                    EditTextBox.SelectionStart = EditTextBox.Text.Length;
                // The local handled flag records only a caret move by Left or Right. FileName mode
                // reads it so an arrow moved here is not applied a second time. At either end of
                // the text the arrow passes through.
                if (e.Key == Key.Left && EditTextBox.SelectionStart > 0)
                {
                    EditTextBox.SelectionStart--;
                    handled = true;
                }
                if (e.Key == Key.Right && EditTextBox.SelectionStart < EditTextBox.Text.Length)
                {
                    EditTextBox.SelectionStart++;
                    handled = true;
                }
                // Digit keys pass only without Shift, which would type their symbols instead.
                if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 || e.Key >= Key.D0 && e.Key <= Key.D9 && !Shift)
                    e.Handled = false;
                // && binds tighter than ||, so Shift is required only with OemPlus. A sign is
                // accepted only at the start of the text, and only when no sign is there yet. The
                // hex modes take no sign, since their hex parse does not.
                if (e.Key == Key.OemMinus || e.Key == Key.OemPlus && Shift == true || e.Key == Key.Subtract || e.Key == Key.Add)
                {
                    if (AllowedCharacters != CharactersAllowed.UnsignedInteger && AllowedCharacters != CharactersAllowed.SignedIntegerHex && AllowedCharacters != CharactersAllowed.UnsignedIntegerHex)
                    {
                        if (EditTextBox.SelectionStart == 0 && EditTextBox.Text.IndexOf('-') == -1 && EditTextBox.Text.IndexOf('+') == -1)
                            e.Handled = false;
                    }
                }
                // FileName mode flips to a blacklist: every key except a caret-moving arrow
                // passes, then the listed keys and Shift with D2 or D8 are blocked. The repeated
                // Oem5 and Oem2 tests change nothing.
                if (AllowedCharacters == CharactersAllowed.FileName)
                {
                    e.Handled = handled;
                    if (e.Key == Key.Oem5
                        || e.Key == Key.Oem2
                        || e.Key == Key.Divide
                        || e.Key == Key.Multiply
                        || e.Key == Key.Oem2
                        || e.Key == Key.OemComma
                        || e.Key == Key.OemPeriod
                        || e.Key == Key.Oem5)
                    {
                        e.Handled = true;
                    }
                    else if (Shift && (e.Key == Key.D2 || e.Key == Key.D8))
                    {
                        e.Handled = true;
                    }
                }
                else
                {
                    // Hex letters are accepted only after the x. With "0x12", the x sits at index
                    // 1, so A to F need the caret at 2 or beyond. Without an x the index is -1, so
                    // letters pass anywhere.
                    if (AllowedCharacters == CharactersAllowed.SignedIntegerHex || AllowedCharacters == CharactersAllowed.UnsignedIntegerHex)
                    {
                        int CurrentIndexOfHex = 0;
                        CurrentIndexOfHex = EditTextBox.Text.IndexOf('x');
                        if (CurrentIndexOfHex == -1)
                            CurrentIndexOfHex = EditTextBox.Text.IndexOf('X');
                        if (e.Key >= Key.A && e.Key <= Key.F)
                            if (EditTextBox.SelectionStart > CurrentIndexOfHex)
                                e.Handled = false;
                        // An x is accepted only if none exists, at the start or right after a
                        // leading "0". With "0" and the caret at 1, X gives "0x".
                        if (e.Key == Key.X && CurrentIndexOfHex == -1)
                        {
                            if (EditTextBox.SelectionStart == 0 || (EditTextBox.SelectionStart == 1 && EditTextBox.Text.IndexOf('0') == 0))
                                e.Handled = false;
                        }
                    }
                    // Only the first character of the culture's decimal separator is checked.
                    // Under a culture whose separator is neither '.' nor ',', no separator key is
                    // accepted.
                    if ((System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0] == '.' && (e.Key == Key.Decimal || e.Key == Key.OemPeriod)) ||
                        (System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0] == ',' && e.Key == Key.OemComma))
                    {
                        // Only RealNumber takes a separator, and only one, matching what
                        // Double.TryParse accepts in the current culture.
                        if (AllowedCharacters == CharactersAllowed.RealNumber &&
                            EditTextBox.Text.IndexOf(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]) == -1)
                            e.Handled = false;
                    }
                }
            }
        }
    }

}
