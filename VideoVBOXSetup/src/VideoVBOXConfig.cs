/*
 * Holds configuration flags and raises PropertyChanged for them, holding notifications back while
 * IsConfiguring is true. OnNotify queues property names during configuring, and setting
 * IsConfiguring to false replays the queue in order, duplicates included, then empties it.
 * Handlers are attached once through the constructor.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Collections.Generic;

namespace VideoVBOXSetup
{
    public class VideoVBOXConfig : INotifyPropertyChanged
    {
        #region Fields
        private bool _isConfiguring;
        private bool _usinguIM;

        #endregion

        #region Properties

        public bool IsConfiguring
        {
            get
            {
                return _isConfiguring;
            }
            set
            {
                // Setting the flag raises no notification of its own. With IsConfiguring = true,
                // UsinguIM = true, UsinguIM = false, then IsConfiguring = false, "UsinguIM" is
                // raised twice when the flag is cleared.
                _isConfiguring = value;
                if (!_isConfiguring)
                {
                    // Send all notifications reguired.
                    foreach (var Notify in RequiredNotifications)
                    {
                        OnNotify(Notify);
                    }
                    RequiredNotifications.Clear();
                }
            }
        }

        public bool UsinguIM
        {
            get
            {
                return _usinguIM;
            }

            set
            {
                _usinguIM = value;
                // Raised on every set, even when the value is unchanged.
                OnNotify("UsinguIM");
            }
        }

        #endregion

        #region Private Variables
        List<string> RequiredNotifications = new List<string>();
        #endregion

        #region Constructor
        public VideoVBOXConfig(PropertyChangedEventHandler[] propertyChangedEventHandlers)
        {
            // A null array throws here; an empty one leaves no subscribers, so nothing is raised
            // or queued.
            foreach (PropertyChangedEventHandler handler in propertyChangedEventHandlers)
            {
                this.PropertyChanged += handler;
            }
        }
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnNotify(String PropertyName)
        {
            if (PropertyChanged != null)
            {
                // Names are queued only when someone is subscribed.
                if (!IsConfiguring)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
                }
                else
                {
                    RequiredNotifications.Add(PropertyName);
                }
            }
        }

        #endregion

        #region Private Delegates
        private delegate void CheckVCIModeValid();
        #endregion
    }
}
