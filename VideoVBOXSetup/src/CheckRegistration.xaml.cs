using System.Windows;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Tells the user that this copy is not registered. Nothing here registers it.
    /// </summary>
    public partial class CheckRegistration : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckRegistration"/> class.
        /// </summary>
        public CheckRegistration()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
