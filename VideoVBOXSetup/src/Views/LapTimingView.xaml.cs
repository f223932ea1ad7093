using System.Windows.Controls;

namespace VideoVBOXSetup.Views
{
    /// <summary>
    /// The scene's lap timing: the start/finish line and splits with their load, save and clear
    /// commands, gate width, minimum lap start speed, line counts and beep at speed.
    /// </summary>
    public partial class LapTimingView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LapTimingView"/> class.
        /// </summary>
        public LapTimingView()
        {
            InitializeComponent();
        }
    }
}
