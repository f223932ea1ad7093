/*
 * Holds one GPS message type with an update rate that bound controls can edit and be told about
 * through PropertyChanged. Setting the rate stores and announces it at once, then queues a check
 * on the current thread's dispatcher that pulls any rate above the maximum back down.
 */
using System.ComponentModel;
using System.Windows.Threading;

namespace VideoVBOXSetup.DataTypes
{
    /// <summary>
    /// Message Names for the GPS Messages
    /// </summary>
    internal enum GPSMessageNames
    {
        /// <summary>
        /// GPGST Message
        /// </summary>
        GPGST,
        /// <summary>
        /// GPGSA Message
        /// </summary>
        GPGSA,
        /// <summary>
        /// GPGSV Message
        /// </summary>
        GPGSV
    }

    internal class GPSMessage : INotifyPropertyChanged
    {
        private int _updateRate;
        public GPSMessageNames Name { get; private set; }

        private delegate void CheckValueOk();

        private readonly int GPSMessageMaximumUpdateRate = 20;
        public int UpdateRate
        {
            get
            {
                return _updateRate;
            }
            set
            {
                if (_updateRate != value)
                {
                    _updateRate = value;
                    OnNotify("UpdateRate");

                    // Runs after the setter returns, so 35 is shown briefly, then replaced by 20;
                    // the inner set re-enters this setter, notifies again and queues one more
                    // check, which finds 20 in range. There is no lower bound.
                    CheckValueOk check = delegate
                    {
                        if (UpdateRate > GPSMessageMaximumUpdateRate)
                        {
                            UpdateRate = GPSMessageMaximumUpdateRate;
                        }
                    };
                    Dispatcher.CurrentDispatcher.BeginInvoke(check);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }

        public GPSMessage(GPSMessageNames Name)
        {
            this.Name = Name;
            // The field already starts at 0, so this set changes nothing and queues no check.
            UpdateRate = 0;
        }
    }
}
