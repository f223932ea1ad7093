using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Picks the data source of an element: a list of source kinds (GPS, CAN, lap timing, ...) and a
    /// list of the sources of the chosen kind. ParameterType and Source are bound two-way, by
    /// default to the ElementParameterType and SelectedSource of the DataContext; a host can bind
    /// them to other properties (a G-plot's Y source).
    /// </summary>
    public class ParameterSelector : UserControl
    {
        /// <summary>
        /// Identifies the ParameterType dependency property.
        /// </summary>
        public static readonly DependencyProperty ParameterTypeProperty = DependencyProperty.Register("ParameterType", typeof(ElementParameterTypes), typeof(ParameterSelector),
            new FrameworkPropertyMetadata(ElementParameterTypes.GPS, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectionChanged));

        /// <summary>
        /// Identifies the Source dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(object), typeof(ParameterSelector),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectionChanged));

        private readonly ComboBox typeList = new ComboBox();
        private readonly ComboBox sourceList = new ComboBox();
        private bool updating;

        /// <summary>
        /// Initializes a new instance of the ParameterSelector class.
        /// </summary>
        public ParameterSelector()
        {
            typeList.ItemsSource = Enum.GetValues(typeof(ElementParameterTypes));
            typeList.SelectionChanged += delegate
            {
                if (!updating && typeList.SelectedItem != null)
                {
                    ParameterType = (ElementParameterTypes)typeList.SelectedItem;
                }
            };
            sourceList.SelectionChanged += delegate
            {
                if (!updating)
                {
                    Source = sourceList.SelectedItem;
                }
            };
            StackPanel panel = new StackPanel();
            panel.Children.Add(typeList);
            panel.Children.Add(sourceList);
            Content = panel;

            SetBinding(ParameterTypeProperty, new Binding("ElementParameterType"));
            SetBinding(SourceProperty, new Binding("SelectedSource"));
            Refresh();
        }

        /// <summary>
        /// Gets or sets the kind of source.
        /// </summary>
        public ElementParameterTypes ParameterType
        {
            get { return (ElementParameterTypes)GetValue(ParameterTypeProperty); }
            set { SetValue(ParameterTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Returns the sources of a kind: the lists the main window keeps as resources, the CAN,
        /// input-module, maths-channel and performance-test lists of the scene, or the two AVI
        /// sources.
        /// </summary>
        private static IEnumerable GetSources(ElementParameterTypes parameterType)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            switch (parameterType)
            {
                case ElementParameterTypes.GPS:
                    return (IEnumerable)Application.Current.Resources["GPSSources"];
                case ElementParameterTypes.LapTiming:
                    return (IEnumerable)Application.Current.Resources["LapTimingSources"];
                case ElementParameterTypes.PredictiveLapTiming:
                    return (IEnumerable)Application.Current.Resources["PredictiveLapTimingSources"];
                case ElementParameterTypes.DriftBox:
                    return (IEnumerable)Application.Current.Resources["DriftBoxSources"];
                case ElementParameterTypes.VBoxHDMathsChannel:
                    return (IEnumerable)Application.Current.Resources["VBoxHDMathsChannelSources"];
                case ElementParameterTypes.SysInfo:
                    return (IEnumerable)Application.Current.Resources["SysInfoSources"];
                case ElementParameterTypes.ZephyrBioHarness3:
                    return (IEnumerable)Application.Current.Resources["ZephyrSources"];
                case ElementParameterTypes.User:
                    return (IEnumerable)Application.Current.Resources["UserSources"];
                case ElementParameterTypes.CAN:
                    return sceneProperties.CAN.Inputs;
                case ElementParameterTypes.MIM01:
                    return sceneProperties.CAN.MIM01Inputs;
                case ElementParameterTypes.Micro:
                    return sceneProperties.CAN.MicroInputs;
                case ElementParameterTypes.MathsChannel:
                    return sceneProperties.MathsChannelSettings.Channels;
                case ElementParameterTypes.PerformanceTests:
                    return sceneProperties.PerformanceTests.Tests;
                default:
                    return new[] { Application.Current.Resources["AviMuxParameters_SyncTime"], Application.Current.Resources["AviMuxParameters_FileName"] };
            }
        }

        private static void OnSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ParameterSelector)d).Refresh();
        }

        /// <summary>
        /// Shows the kind and source as they now are, listing the sources of the kind.
        /// </summary>
        private void Refresh()
        {
            updating = true;
            typeList.SelectedItem = ParameterType;
            sourceList.ItemsSource = GetSources(ParameterType);
            sourceList.SelectedItem = Source;
            updating = false;
        }
    }
}
