using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Melmevo.Comms.LowLevel;

namespace VideoVBOXSetup.Views
{
    /// <summary>
    /// The predefined channels of one input module (MIM or µIM): a log-all box, and per channel its
    /// log flag and an edit button. Its root element is named <c>main</c>; Window1 sets
    /// <see cref="CheckBoxIsChecked"/> through it when the module's log-all state changes.
    /// </summary>
    public partial class ModuleInputsView : UserControl
    {
        /// <summary>
        /// Identifies the <see cref="Header"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(ModuleInputsView));

        /// <summary>
        /// Identifies the <see cref="Channels"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChannelsProperty =
            DependencyProperty.Register("Channels", typeof(IEnumerable), typeof(ModuleInputsView));

        /// <summary>
        /// Identifies the <see cref="LogAllCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LogAllCommandProperty =
            DependencyProperty.Register("LogAllCommand", typeof(ICommand), typeof(ModuleInputsView));

        /// <summary>
        /// Identifies the <see cref="ChannelsEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChannelsEnabledProperty =
            DependencyProperty.Register("ChannelsEnabled", typeof(bool), typeof(ModuleInputsView), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="CheckBoxIsChecked"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckBoxIsCheckedProperty =
            DependencyProperty.Register("CheckBoxIsChecked", typeof(bool), typeof(ModuleInputsView));

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleInputsView"/> class.
        /// </summary>
        public ModuleInputsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the title shown over the module's channels.
        /// </summary>
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the module's channels (MIM01Channel items).
        /// </summary>
        public IEnumerable Channels
        {
            get { return (IEnumerable)GetValue(ChannelsProperty); }
            set { SetValue(ChannelsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command the log-all box runs, with the box's new state as its parameter.
        /// </summary>
        public ICommand LogAllCommand
        {
            get { return (ICommand)GetValue(LogAllCommandProperty); }
            set { SetValue(LogAllCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the module's channels can be used (false while the other module logs).
        /// </summary>
        public bool ChannelsEnabled
        {
            get { return (bool)GetValue(ChannelsEnabledProperty); }
            set { SetValue(ChannelsEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the log-all box is ticked.
        /// </summary>
        public bool CheckBoxIsChecked
        {
            get { return (bool)GetValue(CheckBoxIsCheckedProperty); }
            set { SetValue(CheckBoxIsCheckedProperty, value); }
        }

        /// <summary>
        /// Opens EditPreDefSignal on the channel of the row and copies the result back on Apply.
        /// </summary>
        private void EditChannel_Click(object sender, RoutedEventArgs e)
        {
            MIM01Channel channel = (MIM01Channel)((FrameworkElement)sender).DataContext;
            EditPreDefSignal editPreDefSignal = new EditPreDefSignal(channel, ChannelsEnabled);
            editPreDefSignal.Owner = Window.GetWindow(this);
            if (editPreDefSignal.ShowDialog() == true)
            {
                editPreDefSignal.Channel.Clone(channel);
            }
        }
    }
}
