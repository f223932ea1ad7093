using System;
using System.Collections.Generic;
using System.ComponentModel;
using Melmevo.DataTypes;
using System.Windows;
using Melmevo.Maths;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Class to hold the settings of the camera's
    /// </summary>
    internal class CameraSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Variable to hold the camera mode setting
        /// </summary>
        private CameraModes _cameraMode;

        /// <summary>
        /// Variable to hold the dual camera 1 location setting
        /// </summary>
        private CameraLocations _camera1Location;

        /// <summary>
        /// Variable to hold the dual camera 2 location setting
        /// </summary>
        private CameraLocations _camera2Location = CameraLocations.TopRight;

        /// <summary>
        /// Four slots, each null until set through Group.
        /// </summary>
        private string[] _cameraGroup = new string[4];

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraSettings"/> class.
        /// </summary>
        /// <param name="OnPropertyChanged">Methods to call when the class detects a change</param>    
        public CameraSettings(PropertyChangedEventHandler OnPropertyChanged, VideoVBOXConfig UnitConfig)
        {
            // The handler is attached here, so the caller hears every change from construction on.
            // A null handler adds no listener.
            this.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// List of available camera mode settings
        /// </summary>
        public List<CameraModes> AvailableModes
        {
            get
            {
                // A new list is built on every read, so a caller changing it does not affect later
                // reads.
                return (new List<CameraModes>() { CameraModes.PiP, CameraModes.Dual, CameraModes.Quadrant, CameraModes.Floating });
            }
        }

        /// <summary>
        /// Gets or sets the camera mode setting
        /// </summary>
        public CameraModes Mode
        {
            get { return _cameraMode; }
            set 
            {
                if (_cameraMode != value)
                {
                    _cameraMode = value;
                    OnNotify("Mode");
                    // DualCameraSettingsVisibility is derived from Mode, so it must be raised too,
                    // or bound controls keep the old visibility.
                    OnNotify("DualCameraSettingsVisibility");
                }
            }
        }

        public Visibility DualCameraSettingsVisibility
        {
            get
            {
                // Collapsed rather than Hidden, so the dual-camera controls take no layout space
                // outside Dual mode.
                return Mode != CameraModes.Dual ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets or sets the dual camera 1 location setting
        /// </summary>
        public CameraLocations Camera1Location
        {
            get { return _camera1Location; }
            set 
            {
                if (_camera1Location != value)
                {
                    _camera1Location = value;
                    OnNotify("Camera1Location");
                    // Camera 2's choices exclude camera 1's location, so that list must be re-read
                    // whenever camera 1 moves.
                    OnNotify("Camera2AvailableLocations");
                }
            }
        }

        /// <summary>
        /// Gets or sets the dual camera 2 location setting
        /// </summary>
        public CameraLocations Camera2Location
        {
            get { return _camera2Location; }
            set 
            {
                if (_camera2Location != value)
                {
                    _camera2Location = value;
                    OnNotify("Camera2Location");
                    // Mirror of the Camera1Location setter, because camera 1's list excludes this
                    // location.
                    OnNotify("Camera1AvailableLocations");
                }
            }
        }

        public List<CameraLocations> Camera1AvailableLocations
        {
            get
            {
                List<CameraLocations> list = new List<CameraLocations>();

                // Yields the three locations not taken by camera 2, in declaration order. For
                // example, with camera 2 at BottomRight this gives TopRight, TopLeft, BottomLeft.
                foreach (CameraLocations location in (CameraLocations[])Enum.GetValues(typeof(CameraLocations)))
                {
                    if (location != Camera2Location)
                    {
                        list.Add(location);
                    }
                }

                return list;
            }
        }

        public List<CameraLocations> Camera2AvailableLocations
        {
            get
            {
                List<CameraLocations> list = new List<CameraLocations>();

                // Same rule for camera 2: every location except camera 1's.
                foreach (CameraLocations location in (CameraLocations[])Enum.GetValues(typeof(CameraLocations)))
                {
                    if (location != Camera1Location)
                    {
                        list.Add(location);
                    }
                }

                return list;
            }
        }

        public string[] Group
        {
            // Returns the live array, so edits through it change these settings directly. The
            // setter replaces the array without raising PropertyChanged.
            get { return _cameraGroup; }
            set { _cameraGroup = value; }
        }

        #region INotifyPropertyChanged
        /// <summary>
        /// Property changed event. Fires the OnPropertyChanged event with the appropriate PropertyName
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Calls all the methods of OnPropertyChanged
        /// </summary>
        /// <param name="PropertyName">The name of the property which any listeners are waiting for</param>
        private void OnNotify(string PropertyName)
        {
            // PropertyChanged is null when nobody has subscribed. Names passed in must match the
            // property names exactly, or bindings miss the update.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        #endregion
    }

    /// <summary>
    /// Class to hold the settings that will cause the motorsport unit to beep at a specific speed
    /// </summary>
    internal class BeepAtSpeedSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Variable to hold the beep at speed enable setting
        /// </summary>
        private Boolean _enable;

        /// <summary>
        /// Variable to hold the beep at speed speed units setting
        /// </summary>
        private Data_Linked_Elements.SpeedUnits _beepAtSpeedSpeedUnits;

        /// <summary>
        /// Variable to hold the beep at speed speed setting
        /// </summary>
        private double _beepAtSpeed;

        /// <summary>
        /// Variable to hold the beep at speed hysteresis setting
        /// </summary>
        private double _beepAtSpeedHysteresis;

        /// <summary>
        /// Variable to hold the beep at speed beep once setting
        /// </summary>
        private Boolean _beepOnce;

        /// <summary>
        /// Gets or sets the beep at speed enable setting
        /// </summary>
        public Boolean Enable
        {
            get { return _enable; }
            set 
            {
                // Each setter raises PropertyChanged only when the value actually changes, so
                // assigning the current value again raises nothing.
                if (_enable != value)
                {
                    _enable = value;                    
                    OnNotify("Enable");
                }
            }
        }

        /// <summary>
        /// Gets or sets the beep at speed speed units setting
        /// </summary>
        public Data_Linked_Elements.SpeedUnits SpeedUnits
        {
            get { return _beepAtSpeedSpeedUnits; }
            set 
            {
                if (_beepAtSpeedSpeedUnits != value)
                {
                    _beepAtSpeedSpeedUnits = value;
                    OnNotify("SpeedUnits");
                }
            }
        }

        /// <summary>
        /// Gets or sets the beep at speed speed setting
        /// </summary>
        public double Speed
        {
            get { return _beepAtSpeed; }
            set 
            {
                // Exact double comparison. NaN never equals itself, so assigning NaN raises the
                // event every time. No range is enforced on the speed.
                if (_beepAtSpeed != value)
                {
                    _beepAtSpeed = value;
                    OnNotify("Speed");
                }
            }
        }

        /// <summary>
        /// Gets or sets the beep at speed hysteresis setting
        /// </summary>
        public double Hysteresis
        {
            get { return _beepAtSpeedHysteresis; }
            set 
            {
                // Any double is accepted here, including zero or negative values.
                if (_beepAtSpeedHysteresis != value)
                {
                    _beepAtSpeedHysteresis = value;
                    OnNotify("Hysteresis");
                }
            }
        }

        /// <summary>
        /// Gets or sets the beep at speed beep once setting
        /// </summary>
        public Boolean BeepOnce
        {
            get { return _beepOnce;  }
            set 
            {
                if (_beepOnce != value)
                {
                    _beepOnce = value;
                    OnNotify("BeepOnce");
                }
            }
        }

        #region INotifyPropertyChanged
        /// <summary>
        /// Property changed event. Fires the OnPropertyChanged event with the appropriate PropertyName
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Calls all the methods of OnPropertyChanged
        /// </summary>
        /// <param name="PropertyName">The name of the property which any listeners are waiting for</param>
        private void OnNotify(string PropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        #endregion
    }
}
