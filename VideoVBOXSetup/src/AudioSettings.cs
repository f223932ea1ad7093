/*
 * Holds the audio options of a setup as bindable properties, raising PropertyChanged for each real
 * change so that a WPF view and the owner passed to the constructor stay in step. Choosing a new
 * automatic level control mode also resets the gain to zero dB and refreshes the gain control's
 * visibility, which depends on that mode.
 */
using System.Management;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using Melmevo.Utilities.Video;
using Melmevo.Core;

namespace VideoVBOXSetup
{
    public class AudioSettings : INotifyPropertyChanged
    {
        private audioChannels channels;
        private ALCSettings alcSetting;

        public audioChannels Channels
        {
            get { return channels; }
            set
            {
                if (channels != value)
                {
                    channels = value;
                    OnNotify("Channels");
                }
            }
        }

        public ALCSettings ALCSetting
        {
            get { return alcSetting; }
            set
            {
                if (alcSetting != value)
                {
                    alcSetting = value;
                    OnNotify("ALCSetting");
                    // ALCGainVisibility is computed from ALCSetting and has no setter, so it is
                    // raised here whenever the mode changes.
                    OnNotify("ALCGainVisibility");

                    // This runs after the notifications above, and the gain setter raises ALCGain
                    // only if the gain was not already ZerodB.
                    ALCGain = ALCGains.ZerodB;
                }
            }
        }

        private ALCGains alcGain = ALCGains.ZerodB;
        public ALCGains ALCGain
        {
            get { return alcGain; }
            set
            {
                if (alcGain != value)
                {
                    alcGain = value;
                    OnNotify("ALCGain");
                }
            }
        }

        public System.Windows.Visibility ALCGainVisibility
        {
            get 
            {
                // The gain control is visible only when ALC is Off, and any other mode collapses
                // it.
                return ALCSetting != ALCSettings.Off ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
        }

        public AudioSettings(PropertyChangedEventHandler OnPropertyChanged)
        {
            PropertyChanged += OnPropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
    }
}
