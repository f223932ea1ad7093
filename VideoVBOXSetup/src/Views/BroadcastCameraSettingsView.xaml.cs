using System.Windows.Controls;

namespace VideoVBOXSetup.Views
{
    /// <summary>
    /// The VBOX HD camera settings of the scene (currentSceneProperties.VBoxHD): camera type,
    /// position, exposure (<c>ExposureSlider</c>, which Window1 focuses), target luma, colour gain,
    /// data pedestal, black offset, rotation and the test mode and colour.
    /// </summary>
    public partial class BroadcastCameraSettingsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BroadcastCameraSettingsView"/> class.
        /// </summary>
        public BroadcastCameraSettingsView()
        {
            InitializeComponent();
        }
    }
}
