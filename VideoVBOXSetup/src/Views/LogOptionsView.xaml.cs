using System.Windows;
using System.Windows.Controls;

namespace VideoVBOXSetup.Views
{
    /// <summary>
    /// The scene's log options: log rate and mode, files, the user-mode logging control by CAN
    /// signal (AdvancedLogCommand and its events) and the geofence regions. Bound to
    /// currentSceneProperties.LogOptions. Window1 joins <c>logRateComboBox.SelectionChanged</c> to
    /// its LogRate_Changed.
    /// </summary>
    public partial class LogOptionsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LogOptionsView"/> class.
        /// </summary>
        public LogOptionsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds a logging control signal with its first event.
        /// </summary>
        private void AddCommand_Click(object sender, RoutedEventArgs e)
        {
            ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).LogOptions.Advanced.Add(new AdvancedLogCommand());
        }

        /// <summary>
        /// Removes the logging control signal of the row.
        /// </summary>
        private void RemoveCommand_Click(object sender, RoutedEventArgs e)
        {
            ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).LogOptions.Advanced.Remove((AdvancedLogCommand)((FrameworkElement)sender).DataContext);
        }

        /// <summary>
        /// Adds an event, as a new signal's first one, to the signal of the row.
        /// </summary>
        private void AddEvent_Click(object sender, RoutedEventArgs e)
        {
            ((AdvancedLogCommand)((FrameworkElement)sender).DataContext).Events.Add(
                new AdvancedLogEvent(AdvancedLogConditions.NONE, AdvancedLogActions.STARTLOG, AdvancedLogActions.NONE, 0, 1));
        }

        /// <summary>
        /// Removes the event of the row from its signal.
        /// </summary>
        private void RemoveEvent_Click(object sender, RoutedEventArgs e)
        {
            AdvancedLogEvent logEvent = (AdvancedLogEvent)((FrameworkElement)sender).DataContext;
            foreach (AdvancedLogCommand command in ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).LogOptions.Advanced)
            {
                if (command.Events.Remove(logEvent))
                {
                    break;
                }
            }
        }
    }
}
