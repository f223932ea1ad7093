namespace VideoVBOXSetup.AboutBox
{
    using System.Windows;
    using System.Windows.Media;
    using Melmevo.Comms.ModuleLowLevel;

    /// <summary>
    /// The About box: the program's name, version and company, and the unit's details when its port is open.
    /// </summary>
    public partial class About : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="About"/> class.
        /// </summary>
        /// <param name="port">The program's port to the unit.</param>
        /// <param name="uploadingDownloading">Whether files are being sent to or read from the unit; it is then not asked.</param>
        public About(COMPort port, bool uploadingDownloading)
        {
            InitializeComponent();
            ImageSource icon = Window1.SetIconImage();
            if (icon != null)
            {
                Icon = icon;
            }
            productText.Text = Melmevo.AssemblyInformation.AssemblyInformation.Product;
            versionText.Text = Melmevo.AssemblyInformation.AssemblyInformation.Version;
            companyText.Text = Melmevo.AssemblyInformation.AssemblyInformation.Company;

            // A port has a name once it has been opened; a unit that has gone since answers with a CommPortException.
            if (port.Settings.PortName != null && !uploadingDownloading)
            {
                try
                {
                    int sceneIndex = port.GetSceneIndex();
                    int numberOfScenes = port.GetNumberOfScenes();
                    numberOfScenesText.Text = numberOfScenes.ToString();
                    sceneShownText.Text = (sceneIndex >= 0 && sceneIndex < numberOfScenes) ? sceneIndex.ToString() + " - " + port.GetSceneName(sceneIndex) : string.Empty;
                    portText.Text = port.Settings.PortName;
                    unitDetails.Visibility = Visibility.Visible;
                }
                catch (Melmevo.Comms.LowLevel.CommPortException)
                {
                }
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
