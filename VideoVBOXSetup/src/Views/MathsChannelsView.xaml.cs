using System.Windows;
using System.Windows.Controls;

namespace VideoVBOXSetup.Views
{
    /// <summary>
    /// The scene's maths channels: the list with each channel's name and description, a button to
    /// add one (MathsChannelsSettings.AddNewChannel) and per channel a button that edits its equation
    /// in MathsChannelSetup.
    /// </summary>
    public partial class MathsChannelsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MathsChannelsView"/> class.
        /// </summary>
        public MathsChannelsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens MathsChannelSetup on the channel of the row; the dialog changes the channel itself
        /// when the user accepts the result, and the list then shows the new equation (a
        /// MathsChannel raises no change notifications).
        /// </summary>
        private void EditChannel_Click(object sender, RoutedEventArgs e)
        {
            MathsChannelSetup mathsChannelSetup = new MathsChannelSetup((MathsChannel)((FrameworkElement)sender).DataContext);
            mathsChannelSetup.Owner = Window.GetWindow(this);
            if (mathsChannelSetup.ShowDialog() == true)
            {
                channelList.Items.Refresh();
            }
        }
    }
}
