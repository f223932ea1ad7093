namespace VideoVBOXSetup
{
    using System.Windows;

    /// <summary>
    /// Says that the ports of the connected units could not be listed (HelperFunctions.SelectMelmevoCOMPort shows it
    /// when that fails).
    /// </summary>
    public partial class WmiErrorWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WmiErrorWindow"/> class.
        /// </summary>
        public WmiErrorWindow()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
