/*
 * Dialog that edits a PerformanceTest and maps it to and from a preset test type. Initialize makes
 * the test the DataContext and infers TestType from its start speed, end value, units and end
 * type, falling back to UserDefined. After the first render, changing the type combo box resets
 * the test's fields and writes the preset's values, while the two text handlers write typed
 * numbers straight into StartSpeedKMH and EndValue. OK sets DialogResult to true and Cancel closes
 * the window, which the caller reads from ShowDialog.
 */
using System;
using System.Windows;
using System.ComponentModel;
using Melmevo.Maths;
using VideoVBOXSetup.Data_Linked_Elements;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Interaction logic for EditPerformanceTest.xaml
    /// </summary>
    public partial class EditPerformanceTest  : Window, INotifyPropertyChanged
    {
        #region Properties
        PerformanceTest test;
        /// <summary>
        /// Get/Set Current Test
        /// </summary>
        public PerformanceTest Test
        {
            get { return test; }
            set
            {
                // PerformanceTest does not override equality, so this is a reference check:
                // assigning the same object again raises no notification.
                if (test != value)
                {
                    test = value;
                    OnNotify("Test");
                }
            }
        }

        bool advancedEditVisible;
        /// <summary>
        /// Get/Set advanced edit option
        /// </summary>
        public bool AdvancedEditVisible
        {
            get { return advancedEditVisible; }
            set
            {
                if (advancedEditVisible != value)
                {
                    advancedEditVisible = value;
                }
            }
        }

        /// <summary>
        /// Preset chosen for the test; Initialize infers it and the combo box handler reads it to
        /// rewrite the test.
        /// </summary>
        PerformanceTestTypes testType;
        /// <summary>
        /// Get/Set Test Type
        /// </summary>
        public PerformanceTestTypes TestType
        {
            get { return testType; }
            set
            {
                if (testType != value)
                {
                    testType = value;
                    OnNotify("TestType");
                }
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Basic Constructor
        /// </summary>
        public EditPerformanceTest()
        {
        }

        /// <summary>
        /// Constructor taking the test to edit
        /// </summary>
        /// <param name="test">Current Test</param>
        public EditPerformanceTest(PerformanceTest test)
        {
            // Initialize runs before InitializeComponent, so the DataContext and TestType already
            // hold the test's values when the window's XAML elements are created.
            Initialize(test);
            InitializeComponent();
        }

        /// <summary>
        /// Initialize Data
        /// </summary>
        /// <param name="test">Current Test</param>
        void Initialize(PerformanceTest test)
        {
            Test = test;
            // The test itself is the DataContext, so bindings in the window resolve against its
            // properties, while TestType belongs to the window.
            DataContext = Test;
            // UserDefined stays as the result when none of the checks below match, for example a 0
            // to 80 km/h speed test.
            TestType = PerformanceTestTypes.UserDefined;
            // The checks run in order and the first match returns. Speed presets need a speed end,
            // km/h and exact whole values. With OneFootRollOut set, the rollout variant of the same
            // preset is chosen.
            if (Test.StartSpeedKMH == 0 && Test.EndValue == 60 && Test.SISpeedUnits == SpeedUnits.kmh && Test.EndType == PerformanceTestEndTypes.SPEED)
            {
                TestType = Test.OneFootRollOut ? PerformanceTestTypes.ZeroToSixtyWithOneFootRollout : PerformanceTestTypes.ZeroToSixty;
                return;
            }
            if (Test.StartSpeedKMH == 0 && Test.EndValue == 100 && Test.SISpeedUnits == SpeedUnits.kmh && Test.EndType == PerformanceTestEndTypes.SPEED)
            {
                TestType = Test.OneFootRollOut ? PerformanceTestTypes.ZeroToOneHundredWithOneFootRollout : PerformanceTestTypes.ZeroToOneHundred;
                return;
            }
            if (Test.StartSpeedKMH == 0 && Test.EndValue == 200 && Test.SISpeedUnits == SpeedUnits.kmh && Test.EndType == PerformanceTestEndTypes.SPEED)
            {
                TestType = Test.OneFootRollOut ? PerformanceTestTypes.ZeroToTwoHundredWithOneFootRollout : PerformanceTestTypes.ZeroToTwoHundred;
                return;
            }
            if (Test.StartSpeedKMH == 0 && Test.EndValue == 300 && Test.SISpeedUnits == SpeedUnits.kmh && Test.EndType == PerformanceTestEndTypes.SPEED)
            {
                TestType = Test.OneFootRollOut ? PerformanceTestTypes.ZeroToThreeHundredWithOneFootRollout : PerformanceTestTypes.ZeroToThreeHundred;
                return;
            }
            // The braking presets ignore OneFootRollOut; a 60 to 0 km/h speed test maps to
            // SixtyToZero whether it is set or not.
            if (Test.StartSpeedKMH == 60 && Test.EndValue == 0 && Test.SISpeedUnits == SpeedUnits.kmh && Test.EndType == PerformanceTestEndTypes.SPEED)
            {
                TestType = PerformanceTestTypes.SixtyToZero;
                return;
            }
            if (Test.StartSpeedKMH == 100 && Test.EndValue == 0 && Test.SISpeedUnits == SpeedUnits.kmh && Test.EndType == PerformanceTestEndTypes.SPEED)
            {
                TestType = PerformanceTestTypes.OneHundredToZero;
                return;
            }
            // Distance presets compare through MathsFunctions.Compare and need a distance end and
            // feet. 660 ft is the eighth mile and 1320 ft the quarter mile.
            if (Test.StartSpeedKMH == 0 && MathsFunctions.Compare(Test.EndValue, 660) == ValueIs.Equal && Test.SIDistanceUnits == DistanceUnits.feet && Test.EndType == PerformanceTestEndTypes.DISTANCE)
            {
                TestType = Test.OneFootRollOut ? PerformanceTestTypes.OneEighthMileWithOneFootRollout : PerformanceTestTypes.OneEighthMile;
                return;
            }
            if (Test.StartSpeedKMH == 0 && MathsFunctions.Compare(Test.EndValue, 1320) == ValueIs.Equal && Test.SIDistanceUnits == DistanceUnits.feet && Test.EndType == PerformanceTestEndTypes.DISTANCE)
            {
                TestType = Test.OneFootRollOut ? PerformanceTestTypes.OneQuarterMileWithOneFootRollout : PerformanceTestTypes.OneQuarterMile;
                return;
            }
            // This check tests neither end type nor units, so any test starting at 0 with EndValue
            // equal to double.MaxValue is VMax; the distance presets above are tried first.
            if (Test.StartSpeedKMH == 0 && MathsFunctions.Compare(Test.EndValue, double.MaxValue) == ValueIs.Equal)
            {
                TestType = PerformanceTestTypes.VMax;
                return;
            }
        }
        #endregion

        #region INotifyPropertyChanged Implementation
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called when [notify].
        /// </summary>
        /// <param name="PropertyName">Name of the property.</param>
        private void OnNotify(string PropertyName)
        {
            // With no subscribers the notification is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
        #endregion

        #region Event Handlers
        private void LabelEdit_EditTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            double parsedValue;
            // TryParse uses the current culture; text that fails to parse leaves the previous
            // value, so typing "1", "12", "12a" leaves 12. The number is stored in StartSpeedKMH
            // as typed, with no unit conversion.
            if (double.TryParse(((LabelEdit)sender).EditTextBox.Text, out parsedValue))
            {
                Test.StartSpeedKMH = parsedValue;
            }
        }

        private void LabelEdit_EndEditTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            double parsedValue;
            // Same parsing as the start handler, writing EndValue; whether it is a speed or a
            // distance depends on EndType.
            if (double.TryParse(((LabelEdit)sender).EditTextBox.Text, out parsedValue))
            {
                Test.EndValue = parsedValue;
            }
        }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // In a window shown with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, so the edited
            // copy is not applied.
            this.Close();
        }

        private void TestTypeComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Every preset starts from the same base: start 0, speed end, km/h, metres and no
            // rollout. EndValue is not reset, so choosing UserDefined after OneQuarterMile keeps
            // 1320 but turns it into a km/h speed end.
            Test.StartSpeedKMH = 0;
            Test.EndType = PerformanceTestEndTypes.SPEED;
            Test.SISpeedUnits = SpeedUnits.kmh;
            Test.SIDistanceUnits = DistanceUnits.metres;
            test.OneFootRollOut = false;
            // The switch reads the TestType property, not the event arguments, so the result
            // depends on TestType already holding the new selection when this runs.
            switch (TestType)
            {
                // Distance presets use feet and mph; 660 and 1320 are the values Initialize
                // matches to recognise them again.
                case PerformanceTestTypes.OneEighthMile:
                    Test.EndValue = 660;
                    Test.EndType = PerformanceTestEndTypes.DISTANCE;
                    Test.SISpeedUnits = SpeedUnits.mph;
                    Test.SIDistanceUnits = DistanceUnits.feet;
                    break;
                case PerformanceTestTypes.OneEighthMileWithOneFootRollout:
                    Test.EndValue = 660;
                    Test.EndType = PerformanceTestEndTypes.DISTANCE;
                    Test.SISpeedUnits = SpeedUnits.mph;
                    Test.SIDistanceUnits = DistanceUnits.feet;
                    Test.OneFootRollOut = true;
                    break;
                // Braking presets set a start speed and a zero end, both in km/h from the base.
                case PerformanceTestTypes.OneHundredToZero:
                    Test.StartSpeedKMH = 100;
                    Test.EndValue = 0;
                    break;
                case PerformanceTestTypes.OneQuarterMile:
                    Test.EndValue = 1320;
                    Test.EndType = PerformanceTestEndTypes.DISTANCE;
                    Test.SISpeedUnits = SpeedUnits.mph;
                    Test.SIDistanceUnits = DistanceUnits.feet;
                    break;
                case PerformanceTestTypes.OneQuarterMileWithOneFootRollout:
                    Test.EndValue = 1320;
                    Test.EndType = PerformanceTestEndTypes.DISTANCE;
                    Test.SISpeedUnits = SpeedUnits.mph;
                    Test.SIDistanceUnits = DistanceUnits.feet;
                    Test.OneFootRollOut = true;
                    break;
                case PerformanceTestTypes.SixtyToZero:
                    Test.StartSpeedKMH = 60;
                    Test.EndValue = 0;
                    break;
                case PerformanceTestTypes.ZeroToOneHundred:
                    Test.EndValue = 100;
                    break;
                case PerformanceTestTypes.ZeroToOneHundredWithOneFootRollout:
                    Test.EndValue = 100;
                    Test.OneFootRollOut = true;
                    break;
                case PerformanceTestTypes.ZeroToSixty:
                    Test.EndValue = 60;
                    break;
                case PerformanceTestTypes.ZeroToSixtyWithOneFootRollout:
                    Test.EndValue = 60;
                    Test.OneFootRollOut = true;
                    break;
                case PerformanceTestTypes.ZeroToThreeHundred:
                    Test.EndValue = 300;
                    break;
                case PerformanceTestTypes.ZeroToThreeHundredWithOneFootRollout:
                    Test.EndValue = 300;
                    Test.OneFootRollOut = true;
                    break;
                case PerformanceTestTypes.ZeroToTwoHundred:
                    Test.EndValue = 200;
                    break;
                case PerformanceTestTypes.ZeroToTwoHundredWithOneFootRollout:
                    Test.EndValue = 200;
                    Test.OneFootRollOut = true;
                    break;
                case PerformanceTestTypes.VMax:
                    // double.MaxValue as the end value is what the VMax check in Initialize looks
                    // for; the end type stays speed from the base.
                    test.EndValue = double.MaxValue;
                    break;
                case PerformanceTestTypes.UserDefined:
                    break;
                // Reached only by an enum value with no case here; the message text comes from the
                // application resources.
                default:
                    ((InformationMessage)App.Current.Resources["InformationMessage"]).ShowInformationMessage((string)App.Current.Resources["Information"], "Unhandled test type");
                    break;
            }
        }

        private void root_ContentRendered(object sender, EventArgs e)
        {
            // Subscribing only after the first render keeps selection changes raised while the
            // window loads from running the reset through this subscription.
            TestTypeComboBox.SelectionChanged += TestTypeComboBox_SelectionChanged;
        }

        #endregion

    }
}
