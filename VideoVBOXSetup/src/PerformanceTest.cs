using static Melmevo.Global.Constants;
using Melmevo.Maths;
using System;
using System.Windows.Input;
using System.ComponentModel;
using VideoVBOXSetup.Data_Linked_Elements;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Class for Performance Test properties
    /// </summary>
    [Serializable]
    public class PerformanceTest : INotifyPropertyChanged, ICloneable
    {
        #region Properties
        DistanceUnits _siDistanceUnits = DistanceUnits.metres;

        SpeedUnits _siSpeedUnits;
        /// <summary>
        /// Get/Set SI units of speed
        /// </summary>
        public SpeedUnits SISpeedUnits
        {
            get { return _siSpeedUnits; }
            set
            {
                if (_siSpeedUnits != value)
                {
                    _siSpeedUnits = value;
                    OnNotify("SISpeedUnits");
                }
            }
        }

        /// <summary>
        /// Get/Set SI units of distance
        /// </summary>
        public DistanceUnits SIDistanceUnits
        {
            get { return _siDistanceUnits; }
            set
            {
                if (_siDistanceUnits != value)
                {
                    _siDistanceUnits = value;
                    OnNotify("SIDistanceUnits");
                }
            }
        }

        double _startSpeedKmh;
        /// <summary>
        /// Get/Set Start Speed km/h
        /// </summary>
        public double StartSpeedKMH
        {
            get { return _startSpeedKmh; }
            set
            {
                if (_startSpeedKmh != value)
                {
                    _startSpeedKmh = value;
                    OnNotify("StartSpeedKMH");
                }
            }
        }

        double _endValue;
        /// <summary>
        /// Get/Set End of Test Value
        /// </summary>
        public double EndValue
        {
            get { return _endValue; }
            set
            {
                if (_endValue != value)
                {
                    _endValue = value;
                    OnNotify("EndValue");
                }
            }
        }

        PerformanceTestEndTypes _endType;
        /// <summary>
        /// Get/Set End Type
        /// </summary>
        public PerformanceTestEndTypes EndType
        {
            get { return _endType; }
            set
            {
                if (_endType != value)
                {
                    _endType = value;
                    OnNotify("EndType");
                    // Mid speed applies only to speed-ended tests, so leaving SPEED turns it off.
                    // That in turn sets MidSpeed to 0.
                    if (value != PerformanceTestEndTypes.SPEED)
                    {
                        UseMidSpeed = false;
                    }
                }
            }
        }

        bool _oneFootRollOut;
        /// <summary>
        /// Get/Set if one foot rollout is being used
        /// </summary>
        public bool OneFootRollOut
        {
            get { return _oneFootRollOut; }
            set
            {
                if (_oneFootRollOut != value)
                {
                    _oneFootRollOut = value;
                    OnNotify("OneFootRollOut");
                }
            }
        }

        string _description;
        /// <summary>
        /// Get/Set Description
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnNotify("Description");
                }
            }
        }

        bool _beepAtEndOfTest;
        /// <summary>
        /// Get/Set Beep at end of test
        /// </summary>
        public bool BeepAtEndOfTest
        {
            get { return _beepAtEndOfTest; }
            set
            {
                if (_beepAtEndOfTest != value)
                {
                    _beepAtEndOfTest = value;
                    OnNotify("BeepAtEndOfTest");
                }
            }
        }

        bool _useMidSpeed;
        /// <summary>
        /// Get/Set if mid speed is being used
        /// </summary>
        public bool UseMidSpeed
        {
            get { return _useMidSpeed; }
            set
            {
                if (_useMidSpeed != value)
                {
                    _useMidSpeed = value;
                    OnNotify("UseMidSpeed");
                    // Turning mid speed on sets start and end to 0, and turning it off sets
                    // MidSpeed to 0. Each of these raises its own notification and rebuilds
                    // Description.
                    if (value)
                    {
                        StartSpeedKMH = 0;
                        EndValue = 0;
                    }
                    else
                    {
                        MidSpeed = 0;
                    }
                }
            }
        }

        double _midSpeed;
        /// <summary>
        /// Get/Set Mid Speed
        /// </summary>
        public double MidSpeed
        {
            get { return _midSpeed; }
            set
            {
                if (_midSpeed != value)
                {
                    _midSpeed = value;
                    OnNotify("MidSpeed");
                }
            }
        }
        
        ICommand _testSetup;
        /// <summary>
        /// Get/Set Test Command
        /// </summary>
        public ICommand TestSetup
        {
            get
            {
                // Created on first read and reused afterwards.
                if (_testSetup == null)
                    _testSetup = new VideoVBOXSetup.Helpers.TestCommand(ExecuteTestSetup, CanExecuteTestSetup);
                return _testSetup;
            }
            set
            {
                _testSetup = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="speedUnit">Speed units to use</param>
        /// <param name="distanceUnit">Distance units to use</param>
        /// <param name="startSpeedKmh">Start speed in km/h</param>
        /// <param name="endOfTestValue">End value of test</param>
        /// <param name="testEndType">End type. Speed or Distance</param>
        /// <param name="useOneFootRollOut">Use one foor rollout</param>
        /// <param name="beepAtEndOfTest">Beep at end of test</param>
        /// <param name="useMidPointSpeed">Use mid-point speed</param>
        /// <param name="midPointSpeed">The value for the mid-point</param>
        public PerformanceTest(SpeedUnits speedUnit, DistanceUnits distanceUnit, double startSpeedKmh, double endOfTestValue, PerformanceTestEndTypes testEndType, bool useOneFootRollOut, bool beepAtEndOfTest, bool useMidPointSpeed, double midPointSpeed)
        {
            // Every assignment goes through the property setters, so notifications fire and
            // Description is built here rather than passed in. EndType and UseMidSpeed come before
            // the values their setters zero, and MidSpeed comes last, so that no later setter can
            // zero a value passed in.
            SISpeedUnits = speedUnit;
            SIDistanceUnits = distanceUnit;
            EndType = testEndType;
            UseMidSpeed = useMidPointSpeed;
            StartSpeedKMH = startSpeedKmh;
            EndValue = endOfTestValue;
            OneFootRollOut = useOneFootRollOut;
            BeepAtEndOfTest = beepAtEndOfTest;
            MidSpeed = midPointSpeed;
        }
        #endregion

        #region INotifyPropertyChanged Implementation
        /// <summary>
        /// Event called when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Any property change other than Description rebuilds Description from the current values.
        /// </summary>
        private void OnNotify(String PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
            // Skipping Description stops the Description assignment below from starting another
            // rebuild.
            if (PropertyName != "Description")
            {
                // The rollout text carries a leading space, or is empty without rollout.
                string rollOut = OneFootRollOut ? " " + (string)App.Current.Resources["1 ft rollout"] : string.Empty;
                double speedMultiplier = 1;
                switch (SISpeedUnits)
                {
                    case SpeedUnits.mph:
                        speedMultiplier = Velocity.KMHtoMPH();
                        break;
                    case SpeedUnits.knots:
                        speedMultiplier = Velocity.KMHtoKnots();
                        break;
                    case SpeedUnits.mps:
                        speedMultiplier = Velocity.KMHtoMetresPerSecond();
                        break;
                    case SpeedUnits.fps:
                        speedMultiplier = Velocity.KMHtoFeetPerSecond();
                        break;
                    default:
                        break;
                }
                string convertedSISpeedUnits = Enumeration.Localization.ResourceEnumConverter.ConvertToString(SISpeedUnits);
                double distanceMultiplier;
                string convertedSIDistanceUnits;
                // A speed-ended test labels its end value with the speed unit. Any other end type
                // uses the distance unit.
                if (EndType == PerformanceTestEndTypes.SPEED)
                {
                    distanceMultiplier = speedMultiplier;
                    convertedSIDistanceUnits = convertedSISpeedUnits;
                }
                else
                {
                    distanceMultiplier = 1;
                    switch (SIDistanceUnits)
                    {
                        case DistanceUnits.feet:
                            distanceMultiplier = Distance.MetresToFeet();
                            break;
                        case DistanceUnits.kilometres:
                            distanceMultiplier /= 1000;
                            break;
                        case DistanceUnits.miles:
                            distanceMultiplier /= 1609.344;
                            break;
                        case DistanceUnits.nauticalmiles:
                            distanceMultiplier /= 1853.24496;
                            break;
                        default:
                            break;
                    }
                    convertedSIDistanceUnits = Enumeration.Localization.ResourceEnumConverter.ConvertToString(SIDistanceUnits);
                }
                double convertedStartSpeedInKmh = StartSpeedKMH;
                double convertedEndOfTestValue = EndValue;
                string newDescription = string.Empty;
                if (UseMidSpeed)
                {
                    // When using mid-speed all values are shown in speed units.
                    newDescription = string.Format("{0} {1} - {2} {1} - {3} {1}", convertedStartSpeedInKmh.ToString("0.0"), convertedSISpeedUnits, MidSpeed.ToString("0.0"), convertedEndOfTestValue.ToString("0.0"));
                }
                else
                {

                    // Example: start 0, end 100, speed end type, with rollout gives "0.0 U - 100.0
                    // U  R". Here U is the localized speed unit name and R the rollout text, and
                    // values show one decimal.
                    newDescription = string.Format("{0} {1} - {2} {3} {4}", convertedStartSpeedInKmh.ToString("0.0"), convertedSISpeedUnits, convertedEndOfTestValue.ToString("0.0"), convertedSIDistanceUnits, rollOut);
                    // A standing start to exactly 660 or 1320 ft replaces the text with the
                    // localized eighth or quarter mile name, followed by the rollout text. Other
                    // distances in feet keep the generic text.
                    if (StartSpeedKMH == 0 && EndType == PerformanceTestEndTypes.DISTANCE && SIDistanceUnits == DistanceUnits.feet)
                    {
                        if (MathsFunctions.Compare(EndValue, 1320) == ValueIs.Equal || MathsFunctions.Compare(EndValue, 660) == ValueIs.Equal)
                        {
                            if (MathsFunctions.Compare(EndValue, 660) == ValueIs.Equal)
                            {
                                newDescription = (string)App.Current.Resources["1/8 mile"] + " ";
                            }
                            if (MathsFunctions.Compare(EndValue, 1320) == ValueIs.Equal)
                            {
                                newDescription = (string)App.Current.Resources["1/4 mile"] + " ";
                            }
                            newDescription += " " + rollOut;
                        }
                    }
                    else if (StartSpeedKMH == 0 && EndType == PerformanceTestEndTypes.SPEED && MathsFunctions.Compare(EndValue, double.MaxValue) == ValueIs.Equal)
                    {
                        // A standing start with EndValue double.MaxValue shows the VMax name and
                        // speed unit instead of the number. The rollout text is left out.
                        newDescription = (string)App.Current.Resources["VMax"] + " " + convertedSISpeedUnits;
                    }
                }
                // This raises a Description notification only when the text actually changed.
                Description = newDescription;
            }

        }
        #endregion

        #region ICommand Corresponding Methods
        /// <summary>
        /// Determine whether the test command can execute in its current state.
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool CanExecuteTestSetup(object param)
        {
            return true;
        }

        /// <summary>
        /// Executes the test command against the right target.
        /// </summary>
        /// <param name="param"></param>
        public void ExecuteTestSetup(object param)
        {
            // The dialog edits a copy, so cancelling leaves this test untouched. On OK the copy's
            // values are written back into this one.
            PerformanceTest currentTest = this.Clone() as PerformanceTest;
            EditPerformanceTest edit = new EditPerformanceTest(currentTest);
            if (edit.ShowDialog().Value)
            {
                // Clone(PerformanceTest) copies from the instance it is called on into the
                // argument, so here the edited copy writes into this test.
                currentTest.Clone(this);
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Clone this object and return as object
        /// </summary>
        /// <returns>Clone of this object</returns>
        public object Clone()
        {
            // Description is not passed because the constructor rebuilds it from the copied
            // values. PropertyChanged subscribers are not carried over.
            return new PerformanceTest(SISpeedUnits, SIDistanceUnits, StartSpeedKMH, EndValue, EndType, OneFootRollOut, BeepAtEndOfTest, UseMidSpeed, MidSpeed);
        }

        /// <summary>
        /// Clone this Performance Test
        /// </summary>
        /// <param name="test">The test to clone</param>
        public void Clone(PerformanceTest test)
        {
            // Each value goes through the target's setters, so the target's subscribers are
            // notified and its Description is rebuilt. As in the constructor, the values that
            // EndType and UseMidSpeed zero are copied after them.
            test.SISpeedUnits = SISpeedUnits;
            test.SIDistanceUnits = SIDistanceUnits;
            test.EndType = EndType;
            test.UseMidSpeed = UseMidSpeed;
            test.StartSpeedKMH = StartSpeedKMH;
            test.EndValue = EndValue;
            test.OneFootRollOut = OneFootRollOut;
            test.BeepAtEndOfTest = BeepAtEndOfTest;
            test.MidSpeed = MidSpeed;
        }
        #endregion
    }
}
