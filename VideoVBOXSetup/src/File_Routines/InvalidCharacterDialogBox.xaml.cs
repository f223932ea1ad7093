using System.Windows;

namespace VideoVBOXSetup.File_Routines
{
    /// <summary>
    /// Tells the user why a name typed in CustomSaveDialog was refused: it holds a character that
    /// a file name cannot hold, or a character outside US-ASCII.
    /// </summary>
    public partial class InvalidCharacterDialogBox : Window
    {
        private bool containsExtendedCharacters;

        /// <summary>
        /// Shows the invalid-character rule until ContainsExtendedCharacters is set.
        /// </summary>
        public InvalidCharacterDialogBox()
        {
            InitializeComponent();
            ContainsExtendedCharacters = false;
        }

        /// <summary>
        /// True shows the rule against characters outside US-ASCII, false the rule against the
        /// characters \ / : * ? &lt; &gt; " |.
        /// </summary>
        public bool ContainsExtendedCharacters
        {
            get { return containsExtendedCharacters; }
            set
            {
                containsExtendedCharacters = value;
                Message.Text = (string)Application.Current.Resources[value ? "ExtendedCharactersInName" : "InvalidCharactersInName"];
            }
        }
    }
}
