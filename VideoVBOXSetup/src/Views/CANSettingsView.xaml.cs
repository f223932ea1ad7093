using System.Windows;
using System.Windows.Controls;

namespace VideoVBOXSetup.Views
{
    /// <summary>
    /// The scene's CAN settings: mode, baud rate, acknowledge, the CAN inputs with their load, save
    /// and clear commands, and the MIM and µIM channels. Bound to currentSceneProperties.CAN.
    /// </summary>
    public partial class CANSettingsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CANSettingsView"/> class.
        /// </summary>
        public CANSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raw logging changes whether an input is valid, so the save and clear flags and the
        /// signals offered for logging control are refreshed, as after editing an input.
        /// </summary>
        private void LogRawCan_Click(object sender, RoutedEventArgs e)
        {
            SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            currentSceneProperties.LogOptions.ForceAvailableCANUpdate();
            currentSceneProperties.CAN.UpdateSaveEnabled();
        }
    }
}
