using System.Windows;
using System.Windows.Controls;
using VideoVBOXSetup.Data_Linked_Elements;

namespace VideoVBOXSetup.Views
{
    /// <summary>
    /// The scene's performance tests: the list with each test's TestSetup command, adding and
    /// removing tests, and the reset of the tests at test end.
    /// </summary>
    public partial class PerformanceTestsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PerformanceTestsView"/> class.
        /// </summary>
        public PerformanceTestsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens EditPerformanceTest on a new 0-100 km/h test and adds it to the scene's tests when
        /// the user accepts it.
        /// </summary>
        private void AddTest_Click(object sender, RoutedEventArgs e)
        {
            PerformanceTest test = new PerformanceTest(SpeedUnits.kmh, DistanceUnits.metres, 0, 100, PerformanceTestEndTypes.SPEED, false, false, false, 0);
            EditPerformanceTest editPerformanceTest = new EditPerformanceTest(test);
            editPerformanceTest.Owner = Window.GetWindow(this);
            if (editPerformanceTest.ShowDialog() == true)
            {
                ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).PerformanceTests.Tests.Add(test);
            }
        }

        /// <summary>
        /// Removes the test of the row, unless an element of the scene shows it.
        /// </summary>
        private void RemoveTest_Click(object sender, RoutedEventArgs e)
        {
            PerformanceTest test = (PerformanceTest)((FrameworkElement)sender).DataContext;
            SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            foreach (ChildLayer layer in currentSceneProperties.ChildLayers)
            {
                if (layer.Child.SelectedSource == test)
                {
                    ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage(
                        (string)Application.Current.Resources["Information"],
                        (string)Application.Current.Resources["PerformanceTestInUse"]);
                    return;
                }
            }

            currentSceneProperties.PerformanceTests.Tests.Remove(test);
        }
    }
}
