using System.Windows.Controls;

namespace VideoVBOXSetup.Views
{
    /// <summary>
    /// The scene's GPS settings: engine, DGPS mode, GLONASS, heading lock speed, the SX2 message
    /// rates and the heading to a reference point. Bound to currentSceneProperties.GPSSettings.
    /// </summary>
    public partial class GPSSettingsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GPSSettingsView"/> class.
        /// </summary>
        public GPSSettingsView()
        {
            InitializeComponent();
        }
    }
}
