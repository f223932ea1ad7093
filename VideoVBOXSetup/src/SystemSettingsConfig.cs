/*
 * Holds the selected time zone and a daylight-saving flag for it, with the system's list of time
 * zones to choose from. The time zone falls back to the local zone when unset. Setting it
 * recomputes the flag for the current moment and notifies both properties. Reset selects the local
 * zone again.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace VideoVBOXSetup
{
    class SystemSettingsConfig : INotifyPropertyChanged
    {
        #region Fields
        TimeZoneInfo timeZone;
        bool isDaylightSavingTime;
        #endregion

        #region Properties

        public ReadOnlyCollection<TimeZoneInfo> TimeZones
        {
            get
            {
                // Fetched from the system on every read rather than cached.
                return TimeZoneInfo.GetSystemTimeZones();
            }
        }

        public TimeZoneInfo TimeZone 
        {
            get
            {
                // Falls back to the local zone on first read or after null was assigned.
                return timeZone ?? (timeZone = TimeZoneInfo.Local);
            }
            set
            {
                // There is no equality check, so every assignment notifies. Because
                // IsDaylightSavingTime is set first, its notification comes before the "TimeZone"
                // one.
                timeZone = value;
                // Reads through the getter, so assigning null resolves to the local zone before
                // daylight saving is checked against the current time.
                IsDaylightSavingTime = TimeZone.IsDaylightSavingTime(DateTime.Now);
                OnNotify("TimeZone");
            }
        }

        public bool IsDaylightSavingTime
        {
            get
            {
                return isDaylightSavingTime;
            }
            set
            {
                isDaylightSavingTime = value;
                OnNotify("IsDaylightSavingTime");
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        #endregion

        internal void Reset()
        {
            TimeZone = TimeZoneInfo.Local;
            IsDaylightSavingTime = TimeZone.IsDaylightSavingTime(DateTime.Now);
        }
    }
}
