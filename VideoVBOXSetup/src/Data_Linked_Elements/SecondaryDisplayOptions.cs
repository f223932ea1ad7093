/*
 * Holds the settings for a secondary display as a bindable object: whether it is enabled, which
 * lap timing event triggers it, the text it shows and how long it stays up in milliseconds. Each
 * setter stores the value and raises PropertyChanged through OnNotify only when the value actually
 * changes, so bound views refresh without redundant notifications. The constructor takes its
 * defaults partly from an application resource, so it needs Application.Current with that resource
 * loaded.
 */
using System.ComponentModel;
using System.Windows;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    public class SecondaryDisplayOptions : INotifyPropertyChanged
    {
        private bool isEnabled;
        private LapTimingTriggerEvents triggerEvent;
        private string triggerDisplay;
        private uint displayTimeoutmS;


        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    OnNotify("IsEnabled");
                }
            }
        }

        public LapTimingTriggerEvents TriggerEvent
        {
            get
            {
                return triggerEvent;
            }
            set
            {
                if (triggerEvent != value)
                {
                    triggerEvent = value;
                    OnNotify("TriggerEvent");
                }
            }
        }

        public string TriggerDisplay
        {
            get
            {
                return triggerDisplay;
            }
            set
            {
                if (triggerDisplay != value)
                {
                    triggerDisplay = value;
                    OnNotify("TriggerDisplay");
                }
            }
        }

        public uint DisplayTimeoutmS
        {
            get
            {
                return displayTimeoutmS;
            }
            set
            {
                if (displayTimeoutmS != value)
                {
                    displayTimeoutmS = value;
                    OnNotify("DisplayTimeoutmS");
                }
            }
        }

        public SecondaryDisplayOptions()
        {
            IsEnabled = false;
            // Reads the shared source list from application resources; TriggerDisplay defaults to
            // its first entry, while TriggerEvent is left at its enum's default value.
            LapTimingSourceStrings lapTimingSources = (LapTimingSourceStrings)(Application.Current.Resources["LapTimingSources"]);
            TriggerDisplay = lapTimingSources[0];
            // Default timeout of 3000 ms, which is three seconds.
            DisplayTimeoutmS = 3000;
        }

        #region Private handlers
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// PropertyName must match the property's name exactly, or bound controls will not update.
        /// </summary>
        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(PropertyName)); }
        }
        #endregion
    }
}
