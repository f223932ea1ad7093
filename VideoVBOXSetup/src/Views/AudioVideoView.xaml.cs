using System.Windows.Controls;

namespace VideoVBOXSetup.Views
{
    /// <summary>
    /// The scene's audio, video, camera, grid, time zone, smoothing, serial application and PLT over
    /// CAN settings, bound to currentSceneProperties.
    /// </summary>
    public partial class AudioVideoView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AudioVideoView"/> class.
        /// </summary>
        public AudioVideoView()
        {
            InitializeComponent();
        }
    }
}
