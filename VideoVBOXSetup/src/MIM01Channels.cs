using System.Collections.ObjectModel;
using System.ComponentModel;
using Melmevo.Comms.LowLevel;

namespace VideoVBOXSetup
{
    /// <summary>
    /// MIM01 Collection class
    /// </summary>
    public class MIM01Channels : ObservableCollection<MIM01Channel>, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a value indicating whether this instance is logging all channels.
        /// </summary>
        /// <value> <c>true</c> if this instance is logging all channels; otherwise, <c>false</c>. </value>
        internal bool LoggingAllChannels
        {
            get
            {
                // An empty collection reports true here, unlike CANSettings.MicroInputLogAll and
                // MIM01LogAll, which report false when empty.
                var allChannels = true;
                foreach (var channel in this)
                {
                    if (!channel.Log) 
                    {
                        allChannels = false;
                        break;
                    }
                }
                return allChannels;
            }
        }

        internal void ChannelPropertyChanged(object Sender, PropertyChangedEventArgs e)
        {

        }
    }
}
