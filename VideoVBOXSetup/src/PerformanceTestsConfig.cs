/*
 * Holds the performance-test options: a reset delay, a flag to reset tests when a test ends, and
 * the list of tests. Each setter raises PropertyChanged only when the value actually changes, and
 * the handler given to the constructor receives those events. The tests collection is created on
 * first read, so readers never need to check it for null.
 */
using System.ComponentModel;
using Melmevo.Maths;
using System.Collections.ObjectModel;

namespace VideoVBOXSetup
{
    class PerformanceTestsConfig : INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Subscribing here means every later change is reported to the owner from the start,
        /// without a separate wiring step.
        /// </summary>
        public PerformanceTestsConfig(PropertyChangedEventHandler OnPropertyChanged)
        {
            PropertyChanged += OnPropertyChanged;
        }

        #endregion

        #region Fields

        private double _resetTestsDelay;
        private bool _resetTestsAtTestEnd;
        private ObservableCollection<PerformanceTest> _performanceTests;

        #endregion

        #region Properties

        public double ResetTestsDelay
        {
            get { return _resetTestsDelay; }
            set
            {
                if (_resetTestsDelay != value)
                {
                    _resetTestsDelay = value;
                    OnNotify("ResetTestsDelay");
                }
            }
        }

        public bool ResetTestsAtTestEnd
        {
            get { return _resetTestsAtTestEnd; }
            set
            {
                if (_resetTestsAtTestEnd != value)
                {
                    _resetTestsAtTestEnd = value;
                    OnNotify("ResetTestsAtTestEnd");
                }
            }
        }

        public ObservableCollection<PerformanceTest> Tests
        {
            // Lazy creation; reading Tests after assigning null creates a fresh empty collection.
            get { return _performanceTests ?? (_performanceTests = new ObservableCollection<PerformanceTest>()); }
            set
            {
                // Compares references, so assigning the same collection again raises no
                // notification even if its contents changed.
                if (_performanceTests != value)
                {
                    _performanceTests = value;
                    OnNotify("Tests");
                }
            }
        }

        #endregion

        #region Implement INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
    }
}
