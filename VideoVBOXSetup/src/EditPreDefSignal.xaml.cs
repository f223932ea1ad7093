namespace VideoVBOXSetup
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using Melmevo.Comms.LowLevel;

    public partial class EditPreDefSignal : Window, INotifyPropertyChanged
    {
        private MIM01Channel channel;
        private bool logEnabled;

        #region Public Properties

        /// <summary>
        /// Stored as passed to the constructor. Setting it raises no change notification.
        /// </summary>
        public bool LogEnabled
        {
            get { return this.logEnabled; }
            set 
            { 
                this.logEnabled = value;
            }
        }

        public MIM01Channel Channel
        {
            get { return channel; }
            private set { channel = value; }
        }
        #endregion
        
        /// <summary>
        /// Initializes a new instance of the EditPreDefSignal class.
        /// </summary>
        /// <param name="editChannel">The specified Channel.</param>
        /// <param name="LogEnabled">Set true if this is an appropriate setup for logging, false otherwise.</param>
        public EditPreDefSignal(MIM01Channel editChannel, bool LogEnabled)
        {
            this.LogEnabled = LogEnabled;
            Channel = new MIM01Channel();
            editChannel.Clone(Channel);
            InitializeComponent();
            // DataContext is set after InitializeComponent, so the bindings resolve against the
            // copy.
            this.DataContext = Channel;
        }
        
        /// <summary>
        /// Apply the changes made.
        /// </summary>
        /// <param name="sender">The object which called this function.</param>
        /// <param name="e">Event arguments.</param>
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window, and ShowDialog returns this value.
            this.DialogResult = true;
        }

        /// <summary>
        /// Cancel changes made.
        /// </summary>
        /// <param name="sender">The object which called this function.</param>
        /// <param name="e">Event arguments.</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #region PropertyChanged and Notifiers
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notify that this property has changed
        /// </summary>
        /// <param name="PropertyName">Name of the property</param>
        private void OnNotify(String PropertyName)
        {
            if (this.PropertyChanged != null)
            {
                //Notify the parent of the change
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
        #endregion

        private void root_Loaded(object sender, RoutedEventArgs e)
        {
            // The title comes from the application resources rather than from the XAML.
            Title = (string)Application.Current.Resources["ApplicationTitle"];
        }
    }
}
