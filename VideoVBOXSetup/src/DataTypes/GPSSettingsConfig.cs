/*
 * Holds the GPS settings edited in the setup screens and raises PropertyChanged for each change so
 * bound controls refresh. The engine type drives the rest: changing it forces the DGPS mode back
 * to None, re-announces the derived list of allowed DGPS modes and the message list visibility,
 * and zeroes every message rate when the engine becomes uBlox. Numeric settings with a valid range
 * are stored at once and clamped afterwards by a check queued on the dispatcher of the setting
 * thread. Reset puts most fields back to fixed values.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using VideoVBOXSetup.Helpers;

namespace VideoVBOXSetup.DataTypes
{
    internal class GPSSettingsConfig : INotifyPropertyChanged
    {
        private GPSEngineTypes _gpsEngine;
        private DGPSModes _dgpsMode;
        private bool isGpsOnly;
        private List<GPSMessage> _gpsMessages;
        /// <summary>
        /// Upper limit for HeadingLockMinimumSpeed; the lower limit is 0.
        /// </summary>
        private readonly double HeadingLockMinimumSpeedMaximum = 10;
        private double headingLockMinimumSpeed;
        private double referenceHeadingLatitudeMinutes;
        private double referenceHeadingLongitudeMinutes;
        private AngleUnits referenceHeadingUnits;
        private double referenceHeadingAltitudeMetres;
        private bool referenceHeadingEnabled;

        private delegate void CheckValueOk();

        /// <summary>
        /// Only subscribes the given handler; unlike the parameterless constructor it assigns no
        /// values, so every field keeps its type default until a setter or Reset runs.
        /// </summary>
        public GPSSettingsConfig(PropertyChangedEventHandler OnPropertyChanged)
        {
            this.PropertyChanged += OnPropertyChanged;
        }

        public GPSEngineTypes GPSEngine
        {
            get { return _gpsEngine; }
            set
            {
                if (_gpsEngine != value)
                {
                    _gpsEngine = value;
                    // Cleared before the notifications because the new engine may not offer the
                    // old mode; for any engine but SX2 the only mode left is None.
                    DGPSMode = DGPSModes.None;
                    OnNotify("GPSEngine");
                    // AvailableDGPSModes and GPSMessagesVisibility are computed from GPSEngine and
                    // have no setters, so their changes are announced here.
                    OnNotify("AvailableDGPSModes");
                    OnNotify("GPSMessagesVisibility");
                    if (value == GPSEngineTypes.uBlox)
                    {
                        // Reading GPSMessages creates the three default messages if the list is
                        // still null, so the loop has items to reset unless a caller assigned an
                        // empty list.
                        foreach (GPSMessage message in GPSMessages)
                        {
                            message.UpdateRate = 0;
                        }
                    }
                }
            }
        }
        public DGPSModes DGPSMode
        {
            get { return _dgpsMode; }
            set
            {
                if (_dgpsMode != value)
                {
                    _dgpsMode = value;
                    OnNotify("DGPSMode");
                }
            }
        }
        public bool IsGpsOnly
        {
            get { return isGpsOnly; }
            // Raises PropertyChanged on every set, even when the value is unchanged, as do the
            // units, altitude and enabled setters below.
            set
            {
                isGpsOnly = value;
                OnNotify("IsGpsOnly");
            }
        }
        public ObservableCollection<DGPSModes> AvailableDGPSModes
        {
            // Builds a new collection on every read, so bound lists get a fresh instance after
            // each GPSEngine notification: SX2 offers None, RTCM, RTK and SBAS, any other engine
            // only None.
            get
            {
                switch (GPSEngine)
                {
                    case GPSEngineTypes.SX2:
                        return new ObservableCollection<DGPSModes>
                        {
                            DGPSModes.None,
                            DGPSModes.RTCM,
                            DGPSModes.RTK,
                            DGPSModes.SBAS
                        };

                    default:
                        return new ObservableCollection<DGPSModes>
                        {
                            DGPSModes.None
                        };
                }
            }
        }
        public List<GPSMessage> GPSMessages
        {
            get
            {
                // Created lazily on first read with one message of each name, each at rate 0.
                if (_gpsMessages == null)
                {
                    _gpsMessages = new List<GPSMessage>
                    {
                        new GPSMessage(GPSMessageNames.GPGST),
                        new GPSMessage(GPSMessageNames.GPGSA),
                        new GPSMessage(GPSMessageNames.GPGSV)
                    };
                }
                return _gpsMessages;
            }
            set
            {
                // Replaces the list without resetting rates; a null value is rebuilt with the
                // defaults on the next read.
                _gpsMessages = value;
                OnNotify("GPSMessages");
            }
        }
        public Visibility GPSMessagesVisibility
        {
            get
            {
                // The message list is shown only for SX2 and collapsed, taking no layout space,
                // for every other engine.
                if (GPSEngine == GPSEngineTypes.SX2)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public GPSSettingsConfig()
        {
            // Assigning through the setters keeps the engine and DGPS rules in effect; a setter
            // whose field already holds the value does nothing.
            GPSEngine = GPSEngineTypes.uBlox;
            DGPSMode = DGPSModes.None;
            HeadingLockMinimumSpeed = 0;
        }
        public double HeadingLockMinimumSpeed
        {
            get { return headingLockMinimumSpeed; }
            set
            {
                if (headingLockMinimumSpeed != value)
                {
                    headingLockMinimumSpeed = value;
                    OnNotify("HeadingLockMinimumSpeed");

                    // Queued rather than run now, so the typed value is shown first and then
                    // replaced: 12 becomes 10 and -3 becomes 0. The inner set re-enters this
                    // setter and queues one more check, which finds the value in range.
                    CheckValueOk check = delegate
                    {
                        if (headingLockMinimumSpeed < 0)
                        {
                            HeadingLockMinimumSpeed = 0;
                        }
                        if (headingLockMinimumSpeed > HeadingLockMinimumSpeedMaximum)
                        {
                            HeadingLockMinimumSpeed = HeadingLockMinimumSpeedMaximum;
                        }
                    };
                    Dispatcher.CurrentDispatcher.BeginInvoke(check);
                }
            }
        }
        public double ReferenceHeadingLatitudeMinutes
        {
            get
            {
                return referenceHeadingLatitudeMinutes;
            }
            set
            {
                if (referenceHeadingLatitudeMinutes != value)
                {
                    referenceHeadingLatitudeMinutes = value;
                    OnNotify("ReferenceHeadingLatitudeMinutes");

                    // Clamps to the range -90 to 90 later on the dispatcher; for example 95 is
                    // stored and announced, then set to 90 with a second notification.
                    CheckValueOk check = delegate
                    {
                        if (referenceHeadingLatitudeMinutes < -90)
                        {
                            ReferenceHeadingLatitudeMinutes = -90;
                        }
                        if (referenceHeadingLatitudeMinutes > 90)
                        {
                            ReferenceHeadingLatitudeMinutes = 90;
                        }
                    };
                    Dispatcher.CurrentDispatcher.BeginInvoke(check);
                }
            }
        }
        public double ReferenceHeadingLongitudeMinutes
        {
            get
            {
                return referenceHeadingLongitudeMinutes;
            }
            set
            {
                if (referenceHeadingLongitudeMinutes != value)
                {
                    referenceHeadingLongitudeMinutes = value;
                    OnNotify("ReferenceHeadingLongitudeMinutes");

                    // Same deferred clamp as the latitude, with limits -180 to 180; 200 ends as
                    // 180.
                    CheckValueOk check = delegate
                    {
                        if (referenceHeadingLongitudeMinutes < -180)
                        {
                            ReferenceHeadingLongitudeMinutes = -180;
                        }
                        if (referenceHeadingLongitudeMinutes > 180)
                        {
                            ReferenceHeadingLongitudeMinutes = 180;
                        }
                    };
                    Dispatcher.CurrentDispatcher.BeginInvoke(check);
                }
            }
        }
        public AngleUnits ReferenceHeadingUnits
        {
            get
            {
                return referenceHeadingUnits;
            }
            set
            {
                referenceHeadingUnits = value;
                OnNotify("ReferenceHeadingUnits");
            }
        }
        public double ReferenceHeadingAltitudeMetres
        {
            get
            {
                return referenceHeadingAltitudeMetres;
            }
            set
            {
                referenceHeadingAltitudeMetres = value;
                OnNotify("ReferenceHeadingAltitudeMetres");
            }
        }
        public bool ReferenceHeadingEnabled
        {
            get
            {
                return referenceHeadingEnabled;
            }
            set
            {
                referenceHeadingEnabled = value;
                OnNotify("ReferenceHeadingEnabled");
            }
        }

        /// <summary>
        /// GPSEngine goes first since its setter already forces DGPSMode to None and, on a change
        /// to uBlox, zeroes the message rates; ReferenceHeadingUnits is left as it is.
        /// </summary>
        public void Reset()
        {
            GPSEngine = GPSEngineTypes.uBlox;
            DGPSMode = DGPSModes.None;
            IsGpsOnly = true;
            HeadingLockMinimumSpeed = 0;
            ReferenceHeadingLatitudeMinutes = 0;
            ReferenceHeadingLongitudeMinutes = 0;
            ReferenceHeadingAltitudeMetres = 0;
            ReferenceHeadingEnabled = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name; does nothing when no handler is attached.
        /// </summary>
        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
