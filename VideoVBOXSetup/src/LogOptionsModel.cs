/*
 * Holds the logging options of a setup as bindable properties, each setter raising PropertyChanged
 * to the handler given to the constructor, often along with the read-only visibility and enable
 * flags derived from it. AvailableCAN and IsNoVBOEnabled are read live from the application's
 * "currentSceneProperties" resource. For them to refresh, SetupOnPropertyChangedEvents has to be
 * called with the video and CAN settings whose changes should reach them. Reset restores the
 * defaults through the setters. AdvancedLogCommand pairs one signal with a list of events and is
 * the item type of Advanced.
 */
using System;
using System.Management;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Melmevo.Utilities.Video;
using Melmevo.Core;
using Melmevo.Comms.LowLevel;

namespace VideoVBOXSetup
{
    public class LogOptionsConfig : INotifyPropertyChanged
    {
        /// <summary>
        /// This is the lower bound for the RecMinSpeed setter's deferred check and the value Reset
        /// restores, and it equals recMinSpeed's starting value of 2.0.
        /// </summary>
        public readonly double RecMinSpeedDefault = 2;
        private logRate _logRate;
        private double recMinSpeed = 2.0;
        private double stopLogDelay = 3.0;
        private string baseFileName = "VBOX";
        /// <summary>
        /// A new config starts with one command rather than an empty list.
        /// </summary>
        private ObservableCollection<AdvancedLogCommand> advanced = new ObservableCollection<AdvancedLogCommand> { new AdvancedLogCommand() };

        public LogOptionsConfig(PropertyChangedEventHandler OnPropertyChanged)
        {
            // The owner's handler is subscribed before any property is set, so every later
            // notification reaches it.
            PropertyChanged += OnPropertyChanged;

            // Only these two modes are offered, and because the list is local and wrapped
            // read-only, nothing else can change it.
            List<DigitalIoMode> list = new List<DigitalIoMode>();
            list.Add(DigitalIoMode.LoggingControl);
            list.Add(DigitalIoMode.EventMarker);
            AvailableDigitalIoModes = new ReadOnlyCollection<DigitalIoMode>(list);
        }

        private void Video_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsNoVBOEnabled is derived from the scene's NoCameraNoVideo flag, so a change there
            // is re-raised under this class's property name.
            if (e.PropertyName == "NoCameraNoVideo")
            {
                OnNotify("IsNoVBOEnabled");
            }
        }

        /// <summary>
        /// These handlers are anonymous and are never removed. Calling this more than once adds
        /// them again, and each change is then raised once per call.
        /// </summary>
        public void SetupOnPropertyChangedEvents(VideoSettings video, CANSettings can)
        {
            video.PropertyChanged += Video_PropertyChanged;
            can.PropertyChanged += delegate(object s, PropertyChangedEventArgs e)
            {
                // Only these two CAN property names, plus any change to the Inputs collection
                // below, make bindings re-read AvailableCAN.
                if (e.PropertyName == "MicroInputsEnabled" || e.PropertyName == "MIM01Enabled")
                {
                    OnNotify("AvailableCAN");
                }
            };
            can.Inputs.CollectionChanged += delegate(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                OnNotify("AvailableCAN");
            };
        }

        /// <summary>
        /// Raises AvailableCAN with no source event, for changes the handlers wired above do not
        /// catch, such as an input's IsValid or a channel's Log flag.
        /// </summary>
        public void ForceAvailableCANUpdate()
        {
            OnNotify("AvailableCAN");
        }

        #region Log Settings
        public logRate LogRate
        {
            get { return _logRate; }
            set
            {
                if (value != _logRate)
                {
                    _logRate = value;
                    OnNotify("LogRate");
                }
            }
        }

        public ReadOnlyCollection<DigitalIoMode> AvailableDigitalIoModes
        {
            get;
            private set;
        }

        private DigitalIoMode digitalIoMode;
        public DigitalIoMode DigitalIoMode
        {
            get
            {
                return digitalIoMode;
            }
            set
            {
                // Unlike most setters here, this one raises DigitalIoMode even when the value is
                // unchanged.
                digitalIoMode = value;
                OnNotify("DigitalIoMode");
            }
        }

        private bool logRlSats = false;
        public bool LogRlSats
        {
            get
            {
                // The application's feature check runs on every read, so when RLSatellites is not
                // supported this reports false whatever was stored.
                if (!(App.Current as App).SupportedFunctions.Contains((int)SupportedFunctions.RLSatellites))
                {
                    return false;
                }

                return logRlSats;
            }
            set
            {
                // When RLSatellites is not supported the stored value is forced to false, so
                // setting true stores false, and the notification is raised in both cases.
                logRlSats = (App.Current as App).SupportedFunctions.Contains((int)SupportedFunctions.RLSatellites) ? value : false;
                OnNotify("LogRlSats");
            }
        }

        public System.Windows.Visibility LogRlSatsVisibility
        {
            get
            {
                // This uses the same feature check as LogRlSats, so the option is collapsed
                // exactly when its value is forced to false.
                if (!(App.Current as App).SupportedFunctions.Contains((int)SupportedFunctions.RLSatellites))
                {
                    return System.Windows.Visibility.Collapsed;
                }

                return System.Windows.Visibility.Visible;
            }
        }


        public System.Windows.Visibility LogModeOnlyWhenMovingVisibility
        {
            get { return Mode == LogModes.moving ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; ; }
        }


        public System.Windows.Visibility LogModeUserVisibility
        {
            get { return Mode == LogModes.user ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; ; }
        }

        LogModes mode;
        public LogModes Mode
        {
            get { return mode; }
            set
            {
                if (mode != value)
                {
                    mode = value;
                    OnNotify("Mode");
                    // Both visibility properties are computed from Mode, so they are raised with
                    // it.
                    OnNotify("LogModeOnlyWhenMovingVisibility");
                    OnNotify("LogModeUserVisibility");
                }
            }
        }

        PreferredDriveInformation preferredDrive;
        public PreferredDriveInformation PreferredDrive
        {
            get { return preferredDrive; }
            set
            {
                if (preferredDrive != value)
                {
                    preferredDrive = value;
                    OnNotify("PreferredDrive");
                }
            }
        }

        public bool IsNoVBOEnabled
        {
            get
            {
                // This is read from the scene resource on each get: it is enabled when the scene's
                // video NoCameraNoVideo is false and disabled when it is true.
                return ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).Video.NoCameraNoVideo ? false : true;
            }
        }

        public double RecMinSpeed
        {
            get { return recMinSpeed; }
            set
            {
                if (recMinSpeed != value)
                {
                    recMinSpeed = value;
                    OnNotify("RecMinSpeed");

                    // The floor is applied later on the dispatcher, not inline, so the setter
                    // first stores and announces the value as given. For example, setting 1.0
                    // shows 1.0, then the queued check sets 2, which announces again and queues
                    // one more check that passes. A value of 2 or more is left alone.
                    Dispatcher.CurrentDispatcher.BeginInvoke(new CheckValueRange(() =>
                    {
                        if (RecMinSpeed < RecMinSpeedDefault)
                        {
                            RecMinSpeed = RecMinSpeedDefault;
                        }
                    }));
                }
            }
        }

        public double StopLogDelay
        {
            get { return stopLogDelay; }
            set
            {
                if (stopLogDelay != value)
                {
                    stopLogDelay = value;
                    OnNotify("StopLogDelay");
                }
            }
        }

        public string BaseFileName
        {
            get { return baseFileName; }
            set
            {
                if (baseFileName != value)
                {
                    baseFileName = value;
                    OnNotify("BaseFileName");
                }
            }
        }

        private bool useTimeName = false;
        public bool UseTimeName
        {
            get { return useTimeName; }
            set
            {
                if (useTimeName != value)
                {
                    useTimeName = value;
                    OnNotify("UseTimeName");
                    // When time-based names are on, the barcode scanner option reports disabled
                    // through IsBarCodeScannerOptionEnabled.
                    OnNotify("IsBarCodeScannerOptionEnabled");
                }
            }
        }

        private bool isBarcodeScannerEnabled = false;
        public bool IsBarcodeScannerEnabled
        {
            get { return isBarcodeScannerEnabled; }
            set
            {
                isBarcodeScannerEnabled = value;
                // Both properties are raised on every set, even when the value is unchanged.
                OnNotify("IsBarcodeScannerEnabled");
                OnNotify("IsFileNameAndFileTimeEnabled");
            }
        }

        /// <summary>
        /// This flag and IsBarCodeScannerOptionEnabled each negate one setting, so the scanner
        /// disables the file-name and file-time options, and time-based names disable the scanner
        /// option.
        /// </summary>
        public bool IsFileNameAndFileTimeEnabled
        {
            get { return !isBarcodeScannerEnabled; }
        }

        public bool IsBarCodeScannerOptionEnabled
        {
            get { return !useTimeName; }
        }


        private bool noVBO = false;
        public bool NoVBO
        {
            get { return noVBO; }
            set
            {
                if (noVBO != value)
                {
                    noVBO = value;
                    OnNotify("NoVBO");
                }
            }
        }

        public ObservableCollection<AdvancedLogCommand> Advanced
        {
            get { return advanced; }
            set
            {
                if (advanced != value)
                {
                    advanced = value;
                    OnNotify("Advanced");
                }
            }
        }

        public ObservableCollection<object> AvailableCAN
        {
            get
            {
                // A new collection is built on every read, so items added to it never reach the
                // scene, and bindings see changes only when AvailableCAN is raised again.
                ObservableCollection<object> data = new ObservableCollection<object>();

                SceneProperties scene = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

                // The order is fixed: valid CAN inputs first, then logged MIM01 channels, then
                // logged micro-input channels. Each loop casts its elements, so an element of
                // another type throws.
                foreach (newFullCAN input in scene.CAN.Inputs)
                {
                    if (input.IsValid)
                    {
                        data.Add(input);
                    }
                }

                foreach (MIM01Channel input in scene.CAN.MIM01Inputs)
                {
                    if (input.Log)
                    {
                        data.Add(input);
                    }
                }

                foreach (MIM01Channel input in scene.CAN.MicroInputs)
                {
                    if (input.Log)
                    {
                        data.Add(input);
                    }
                }

                return data;
            }
        }

        private GeoFencingOptionsConfig geoFencing;
        public GeoFencingOptionsConfig GeoFencing
        {
            // The getter never returns null, because a missing or null value is replaced on read
            // by a new config, and that creation raises no notification.
            get { return geoFencing ?? (geoFencing = new GeoFencingOptionsConfig()); }
            set
            {
                if (geoFencing != value)
                {
                    geoFencing = value;
                    OnNotify("GeoFencing");
                }
            }
        }
        #endregion

        /// <summary>
        /// Restores the defaults through the setters, so bindings are told of each change.
        /// StopLogDelay, LogRlSats, PreferredDrive and Advanced keep their current values.
        /// </summary>
        internal void Reset()
        {
            LogRate = logRate.TenHz;
            Mode = LogModes.moving;
            RecMinSpeed = RecMinSpeedDefault;
            BaseFileName = "VBOX";
            NoVBO = false;
            UseTimeName = false;
            IsBarcodeScannerEnabled = false;
            // This goes through the getter, so it works even if GeoFencing was never read or was
            // set to null.
            GeoFencing.Reset();
            DigitalIoMode = DigitalIoMode.LoggingControl;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Names are passed as strings, so each one given here must match a public property name
        /// exactly for bindings to refresh.
        /// </summary>
        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        /// <summary>
        /// BeginInvoke takes a Delegate, so the lambda in RecMinSpeed needs this parameterless
        /// delegate type to convert to.
        /// </summary>
        delegate void CheckValueRange();
    }

    /// <summary>
    /// A new command starts with a single event whose condition is NONE and whose first action is
    /// STARTLOG.
    /// </summary>
    public class AdvancedLogCommand : INotifyPropertyChanged
    {
        private object signal;

        /// <summary>
        /// Typed as object, this can hold any item, such as the newFullCAN and MIM01Channel objects
        /// AvailableCAN returns, and a change is detected by reference comparison.
        /// </summary>
        public object Signal
        {
            get { return signal; }
            set
            {
                if (signal != value)
                {
                    signal = value;
                    OnNotify("Signal");
                }
            }
        }

        /// <summary>
        /// Replacing Events swaps the whole collection and raises Events, while adding or removing
        /// items inside it raises only the collection's own CollectionChanged.
        /// </summary>
        private ObservableCollection<AdvancedLogEvent> events = new ObservableCollection<AdvancedLogEvent>{ new AdvancedLogEvent(AdvancedLogConditions.NONE, AdvancedLogActions.STARTLOG, AdvancedLogActions.NONE, 0, 1) };

        public ObservableCollection<AdvancedLogEvent> Events
        {
            get { return events; }
            set
            {
                if (events != value)
                {
                    events = value;
                    OnNotify("Events");
                }
            }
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
