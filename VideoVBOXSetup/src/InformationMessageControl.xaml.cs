using System.Windows;
using System.Windows.Controls;

namespace VideoVBOXSetup
{
    /// <summary>
    /// The panel of the main window that shows the application's InformationMessage and passes
    /// the button pressed back to it.
    /// </summary>
    public partial class InformationMessageControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InformationMessageControl"/> class.
        /// </summary>
        public InformationMessageControl()
        {
            InitializeComponent();
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            ((InformationMessage)DataContext).Close(true);
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            ((InformationMessage)DataContext).Close(false);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ((InformationMessage)DataContext).Close(null);
        }
    }
}
