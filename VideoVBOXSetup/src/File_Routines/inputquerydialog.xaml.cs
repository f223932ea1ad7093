using System;
using System.Windows;

namespace VideoVBOXSetup.File_Routines
{
    /// <summary>
    /// The number query of InputQueryDialog (its constructor and OK button are in
    /// customsavedialog.xaml.cs): a caller that sets labeledit.LabelText gets an edit box for a
    /// number, read back through Value or WholeValue; otherwise the dialog only shows its message.
    /// </summary>
    public partial class InputQueryDialog
    {
        /// <summary>
        /// The number typed, read with the current culture; 0 when the box holds no number.
        /// </summary>
        public double Value
        {
            get
            {
                double value;
                return double.TryParse(labeledit.EditText, out value) ? value : 0;
            }
        }

        /// <summary>
        /// The whole number typed, read with the current culture; -1 when the box holds no whole
        /// number.
        /// </summary>
        public int WholeValue
        {
            get
            {
                int value;
                return int.TryParse(labeledit.EditText, out value) ? value : -1;
            }
        }

        /// <summary>
        /// Shows the edit box only when it has a label, and then starts the typing there.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            if (string.IsNullOrEmpty(labeledit.LabelText))
            {
                labeledit.Visibility = Visibility.Collapsed;
            }
            else
            {
                labeledit.EditTextBox.Focus();
            }
        }
    }
}
