using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Melmevo.Comms.ModuleLowLevel;
using Melmevo.DataTypes.CAN;
using Melmevo.Information;
using Melmevo.Utilities.Video;
using VideoVBOXSetup.Data_Linked_Elements;
using VideoVBOXSetup.DataTypes;
using VideoVBOXSetup.MainWindow;

namespace VideoVBOXSetup
{
    /// <summary>
    /// The scene being edited and the program's shared state, held in the application resource
    /// "currentSceneProperties": the unit's settings, the scene's layers and selection, its name,
    /// its progress messages and the circuit chosen from the database. A change of any unit
    /// setting marks the scene modified unless a scene is loading.
    /// </summary>
    internal class SceneProperties : INotifyPropertyChanged
    {
        /// <summary>
        /// How long a finished task's progress text stays before it clears itself.
        /// </summary>
        private static readonly TimeSpan ProgressTextShown = TimeSpan.FromSeconds(3);

        private readonly DispatcherTimer progressTextTimer = new DispatcherTimer();
        private bool isModified;
        private bool loadingScene;
        private bool sceneBusy;
        private bool uploadingDownloading;
        private string progressText = string.Empty;
        private double progressValue;
        private string sceneName = string.Empty;
        private string sceneFullName = string.Empty;
        private DataLinkedElement selectedDataLinkedElement;
        private List<string> themeDirectories;
        private string currentTheme;
        private Country selectedCountry;
        private string selectedCircuit;
        private CircuitDatabase circuitDatabase;
        private ImageSource trackmapPreviewImage;
        private int trackmapPreviewLength;
        private bool generatingTrackmapDataBase;
        private double zoomLevel = 1;
        private Point scrollOffset;
        private ElementType currentElementType;
        private object selectedTabPage;
        private SerialApplications serialApplication;
        private bool videoFilter;
        private string defaultVideoVBOXDataBase = string.Empty;
        private double minLapStartSpeed;
        private bool isBroadcastCameraSetup;

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneProperties"/> class: makes the unit's
        /// settings, reads the recent scenes and themes, and sets up a new scene.
        /// </summary>
        public SceneProperties()
        {
            UnitConfig = new VideoVBOXConfig(new PropertyChangedEventHandler[] { OnSettingChanged });
            CAN = new CANSettings(OnSettingChanged, UnitConfig);
            CAN.MaximumCANInputChannels = CAN.MaximumVCIChannelCount;
            LapTiming = new LapTimingSettings(OnSettingChanged);
            LogOptions = new LogOptionsConfig(OnSettingChanged);
            PerformanceTests = new PerformanceTestsConfig(OnSettingChanged);
            GPSSettings = new GPSSettingsConfig(OnSettingChanged);
            Audio = new AudioSettings(OnSettingChanged);
            MathsChannelSettings = new MathsChannelsSettings();
            MathsChannelSettings.PropertyChanged += OnSettingChanged;
            SystemSettings = new SystemSettingsConfig();
            SystemSettings.PropertyChanged += OnSettingChanged;
            Smoothing = new SmoothLevelSettings(OnSettingChanged);
            GridSettings = new GridSettingsConfig();
            CameraOptions = new CameraSettings(OnSettingChanged, UnitConfig);
            VBoxHD = new VBoxHDCameraSettings(OnSettingChanged);
            Video = new VideoSettings();
            Video.PropertyChanged += OnSettingChanged;
            PltOverCan = new MelmevoMessage("PltOverCan", 0, false);
            PltOverCan.PropertyChanged += OnSettingChanged;
            LogOptions.SetupOnPropertyChangedEvents(Video, CAN);

            ChildLayers = new ObservableCollection<ChildLayer>();
            ClipboardDataLinkedElements = new List<DataLinkedElement>();
            CustomColours = new List<int>();
            CANDataBaseSignals = new ObservableCollection<FullCAN>();
            CameraPreview = new Image();

            string vbhdFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Melmevo\VBHD");
            string recentScenesFile = System.IO.Path.Combine(vbhdFolder, @"Recent Scenes\Local Recent Scenes List.TXT");
            RecentSceneList = File.Exists(recentScenesFile) ? File.ReadAllLines(recentScenesFile).Where(line => line.Trim().Length > 0).ToList() : new List<string>();
            string themesFolder = System.IO.Path.Combine(vbhdFolder, "Themes");
            themeDirectories = Directory.Exists(themesFolder) ? Directory.GetDirectories(themesFolder).Select(d => System.IO.Path.GetFileName(d)).ToList() : new List<string>();
            if (themeDirectories.Count == 0)
            {
                // Scenes and elements are always saved in a theme; the first save makes its folder.
                themeDirectories.Add("Default");
            }
            currentTheme = themeDirectories.FirstOrDefault() ?? string.Empty;

            progressTextTimer.Interval = ProgressTextShown;
            progressTextTimer.Tick += ProgressTextTimer_Tick;

            Reset();
        }

        /// <summary>
        /// Occurs when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Unit settings

        /// <summary>
        /// Gets the CAN inputs and modules.
        /// </summary>
        public CANSettings CAN { get; private set; }

        /// <summary>
        /// Gets the lap timing settings and splits.
        /// </summary>
        public LapTimingSettings LapTiming { get; private set; }

        /// <summary>
        /// Gets the logging options.
        /// </summary>
        public LogOptionsConfig LogOptions { get; private set; }

        /// <summary>
        /// Gets the performance tests.
        /// </summary>
        public PerformanceTestsConfig PerformanceTests { get; private set; }

        /// <summary>
        /// Gets the GPS settings.
        /// </summary>
        public GPSSettingsConfig GPSSettings { get; private set; }

        /// <summary>
        /// Gets the state shared by the unit's settings while they are configured.
        /// </summary>
        public VideoVBOXConfig UnitConfig { get; private set; }

        /// <summary>
        /// Gets the audio settings.
        /// </summary>
        public AudioSettings Audio { get; private set; }

        /// <summary>
        /// Gets the maths channels.
        /// </summary>
        public MathsChannelsSettings MathsChannelSettings { get; private set; }

        /// <summary>
        /// Gets the time zone settings.
        /// </summary>
        public SystemSettingsConfig SystemSettings { get; private set; }

        /// <summary>
        /// Gets the smoothing levels.
        /// </summary>
        public SmoothLevelSettings Smoothing { get; private set; }

        /// <summary>
        /// Gets the grid shown over the scene (a preference of the user, not part of the scene).
        /// </summary>
        public GridSettingsConfig GridSettings { get; private set; }

        /// <summary>
        /// Gets the camera mode and locations.
        /// </summary>
        public CameraSettings CameraOptions { get; private set; }

        /// <summary>
        /// Gets the VideoVBOXHD camera settings.
        /// </summary>
        public VBoxHDCameraSettings VBoxHD { get; private set; }

        /// <summary>
        /// Gets the video format and quality.
        /// </summary>
        public VideoSettings Video { get; private set; }

        /// <summary>
        /// Gets the message that sends predictive lap timing over CAN.
        /// </summary>
        public MelmevoMessage PltOverCan { get; private set; }

        /// <summary>
        /// Gets whether the unit can send predictive lap timing over CAN.
        /// </summary>
        public bool SupportsPltOverCan
        {
            get { return true; }
        }

        /// <summary>
        /// Gets whether any CAN input is logged raw.
        /// </summary>
        public bool IsLoggingRawCan
        {
            get { return CAN.Inputs.Any(input => input.LogRawCan); }
        }

        /// <summary>
        /// Gets or sets the application the unit's serial port serves.
        /// </summary>
        public SerialApplications SerialApplication
        {
            get { return serialApplication; }
            set { Set(ref serialApplication, value, "SerialApplication"); }
        }

        /// <summary>
        /// Gets or sets the slowest speed at which a lap may start.
        /// </summary>
        public double MinLapStartSpeed
        {
            get { return minLapStartSpeed; }
            set { Set(ref minLapStartSpeed, value, "MinLapStartSpeed"); }
        }

        /// <summary>
        /// Gets the signals of the loaded CAN database.
        /// </summary>
        public ObservableCollection<FullCAN> CANDataBaseSignals { get; private set; }

        /// <summary>
        /// Gets or sets the serial port of the unit.
        /// </summary>
        public COMPort ComPort { get; set; }

        /// <summary>
        /// Gets or sets whether the window shows the broadcast camera settings instead of the scene.
        /// </summary>
        public bool IsBroadcastCameraSetup
        {
            get { return isBroadcastCameraSetup; }
            set { Set(ref isBroadcastCameraSetup, value, "IsBroadcastCameraSetup"); }
        }

        #endregion

        #region Scene state

        /// <summary>
        /// Gets the scene's layers, the top element first.
        /// </summary>
        public ObservableCollection<ChildLayer> ChildLayers { get; private set; }

        /// <summary>
        /// Gets whether the scene holds any element.
        /// </summary>
        public bool HasChildren
        {
            get { return ChildLayers.Count > 0; }
        }

        /// <summary>
        /// Gets or sets the selected element.
        /// </summary>
        public DataLinkedElement SelectedDataLinkedElement
        {
            get { return selectedDataLinkedElement; }
            set { Set(ref selectedDataLinkedElement, value, "SelectedDataLinkedElement"); }
        }

        /// <summary>
        /// Gets the copied elements waiting to be pasted.
        /// </summary>
        public List<DataLinkedElement> ClipboardDataLinkedElements { get; private set; }

        /// <summary>
        /// Gets or sets whether the scene has changed since it was made, loaded or saved.
        /// </summary>
        public bool IsModified
        {
            get { return isModified; }
            set { Set(ref isModified, value, "IsModified"); }
        }

        /// <summary>
        /// Gets or sets whether a scene is loading; changes made meanwhile do not mark it modified.
        /// </summary>
        public bool LoadingScene
        {
            get { return loadingScene; }
            set { Set(ref loadingScene, value, "LoadingScene"); }
        }

        /// <summary>
        /// Gets or sets whether a task or a question keeps the scene from being edited.
        /// </summary>
        public bool SceneBusy
        {
            get { return sceneBusy; }
            set { Set(ref sceneBusy, value, "SceneBusy"); }
        }

        /// <summary>
        /// Gets or sets whether the scene is being sent to or read from the unit.
        /// </summary>
        public bool UploadingDownloading
        {
            get { return uploadingDownloading; }
            set { Set(ref uploadingDownloading, value, "UploadingDownloading"); }
        }

        /// <summary>
        /// Gets or sets the text of the status bar. A text set while no progress runs (value 0)
        /// clears itself after a few seconds.
        /// </summary>
        public string ProgressText
        {
            get
            {
                return progressText;
            }
            set
            {
                Set(ref progressText, value, "ProgressText");
                RestartProgressTextTimer();
            }
        }

        /// <summary>
        /// Gets or sets the progress of the running task in percent; 0 when none runs.
        /// </summary>
        public double ProgressValue
        {
            get
            {
                return progressValue;
            }
            set
            {
                Set(ref progressValue, value, "ProgressValue");
                RestartProgressTextTimer();
            }
        }

        /// <summary>
        /// Gets or sets the scene's name.
        /// </summary>
        public string SceneName
        {
            get { return sceneName; }
            set { Set(ref sceneName, value, "SceneName"); }
        }

        /// <summary>
        /// Gets or sets the path of the scene's file.
        /// </summary>
        public string SceneFullName
        {
            get { return sceneFullName; }
            set { Set(ref sceneFullName, value, "SceneFullName"); }
        }

        /// <summary>
        /// Gets the recent scenes, each a path under the local application data folder, as read at
        /// start from "Local Recent Scenes List.TXT".
        /// </summary>
        public List<string> RecentSceneList { get; private set; }

        /// <summary>
        /// Gets or sets the names of the theme folders, as found at start under VBHD\Themes; a name
        /// given twice, such as the "Default" placeholder once its folder is made, is kept once.
        /// </summary>
        public List<string> ThemeDirectories
        {
            get { return themeDirectories; }
            set { Set(ref themeDirectories, value.Distinct().ToList(), "ThemeDirectories"); }
        }

        /// <summary>
        /// Gets or sets the theme scenes and elements are saved in; at start the first theme found,
        /// or "Default" when there is none.
        /// </summary>
        public string CurrentTheme
        {
            get { return currentTheme; }
            set { Set(ref currentTheme, value, "CurrentTheme"); }
        }

        /// <summary>
        /// Gets or sets the kind of element the Elements tab makes and shows.
        /// </summary>
        public ElementType CurrentElementType
        {
            get { return currentElementType; }
            set { Set(ref currentElementType, value, "CurrentElementType"); }
        }

        /// <summary>
        /// Gets or sets the tab shown beside the scene.
        /// </summary>
        public object SelectedTabPage
        {
            get { return selectedTabPage; }
            set { Set(ref selectedTabPage, value, "SelectedTabPage"); }
        }

        /// <summary>
        /// Gets or sets the zoom of the scene view, 1 for actual size.
        /// </summary>
        public double ZoomLevel
        {
            get { return zoomLevel; }
            set { Set(ref zoomLevel, value, "ZoomLevel"); }
        }

        /// <summary>
        /// Gets or sets the scroll position of the scene view in zoomed pixels.
        /// </summary>
        public Point ScrollOffset
        {
            get { return scrollOffset; }
            set { Set(ref scrollOffset, value, "ScrollOffset"); }
        }

        /// <summary>
        /// Gets the picture from the unit's camera shown behind the scene.
        /// </summary>
        public Image CameraPreview { get; private set; }

        /// <summary>
        /// Gets or sets the colours the user keeps in the colour dialogs, as Win32 colour values.
        /// </summary>
        public List<int> CustomColours { get; set; }

        /// <summary>
        /// Gets or sets the database of signals offered first (a user preference).
        /// </summary>
        public string DefaultVideoVBOXDataBase
        {
            get { return defaultVideoVBOXDataBase; }
            set { Set(ref defaultVideoVBOXDataBase, value, "DefaultVideoVBOXDataBase"); }
        }

        /// <summary>
        /// Gets or sets whether the video filter is on (a user preference).
        /// </summary>
        public bool VideoFilter
        {
            get { return videoFilter; }
            set { Set(ref videoFilter, value, "VideoFilter"); }
        }

        /// <summary>
        /// Gets whether the user is one of the developers (false off the work domain).
        /// </summary>
        public bool IsTexOrMatt
        {
            get { return EmployeeInformation.IsUserDevelopmentDepartment(); }
        }

        /// <summary>
        /// Gets whether the user is a developer or in support (false off the work domain).
        /// </summary>
        public bool IsTexOrMattOrSupport
        {
            get { return IsTexOrMatt || EmployeeInformation.IsUserSupportDepartment(); }
        }

        #endregion

        #region Circuit database

        /// <summary>
        /// Gets or sets the circuits of the database; set to null to read the database again on
        /// the next get.
        /// </summary>
        public CircuitDatabase CircuitDatabase
        {
            get
            {
                return circuitDatabase ?? (circuitDatabase = new CircuitDatabase(TrackMapType.All));
            }
            set
            {
                circuitDatabase = value;
                OnNotify("CircuitDatabase");
            }
        }

        /// <summary>
        /// Gets or sets the country whose circuits are listed.
        /// </summary>
        public Country SelectedCountry
        {
            get { return selectedCountry; }
            set { Set(ref selectedCountry, value, "SelectedCountry"); }
        }

        /// <summary>
        /// Gets or sets the circuit chosen from the list; every choice is announced, so choosing
        /// the same circuit again adds its track map again.
        /// </summary>
        public string SelectedCircuit
        {
            get
            {
                return selectedCircuit;
            }
            set
            {
                selectedCircuit = value;
                OnNotify("SelectedCircuit");
            }
        }

        /// <summary>
        /// Gets or sets the preview of the circuit under the mouse; null while none is ready.
        /// </summary>
        public ImageSource TrackmapPreviewImage
        {
            get { return trackmapPreviewImage; }
            set { Set(ref trackmapPreviewImage, value, "TrackmapPreviewImage"); }
        }

        /// <summary>
        /// Gets or sets the length of the circuit under the mouse, in metres.
        /// </summary>
        public int TrackmapPreviewLength
        {
            get { return trackmapPreviewLength; }
            set { Set(ref trackmapPreviewLength, value, "TrackmapPreviewLength"); }
        }

        /// <summary>
        /// Gets or sets whether the track map images of the whole database are being made.
        /// </summary>
        public bool GeneratingTrackmapDataBase
        {
            get { return generatingTrackmapDataBase; }
            set { Set(ref generatingTrackmapDataBase, value, "GeneratingTrackmapDataBase"); }
        }

        /// <summary>
        /// Draws the circuit under the mouse as TrackmapPreviewImage: its points, in metres, scaled
        /// so the longer side of the track is 150 pixels.
        /// </summary>
        /// <param name="results">The track's size and points in metres.</param>
        public void GenerateTrackmapPreview(TrackMapPreviewResults results)
        {
            const double previewSize = 150;
            double longerSide = Math.Max(results.TrackSize.X, results.TrackSize.Y);
            if (longerSide <= 0)
            {
                return;
            }
            double margin = results.Offset + 1;
            double scale = (previewSize - 2 * margin) / longerSide;
            Polyline track = new Polyline { Stroke = Brushes.Orange, StrokeThickness = 2 };
            foreach (Point point in results.Points)
            {
                track.Points.Add(new Point(margin + point.X * scale, margin + point.Y * scale));
            }
            int width = (int)Math.Ceiling(results.TrackSize.X * scale + 2 * margin);
            int height = (int)Math.Ceiling(results.TrackSize.Y * scale + 2 * margin);
            track.Measure(new Size(width, height));
            track.Arrange(new Rect(0, 0, width, height));
            RenderTargetBitmap preview = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            preview.Render(track);
            preview.Freeze();
            TrackmapPreviewImage = preview;
        }

        #endregion

        /// <summary>
        /// Deselects the selected element and forgets it.
        /// </summary>
        public void DeSelectSelectedItem()
        {
            if (SelectedDataLinkedElement != null && SelectedDataLinkedElement.IsSelected)
            {
                SelectedDataLinkedElement.DeSelectItem(true);
            }
            SelectedDataLinkedElement = null;
        }

        /// <summary>
        /// Sets up a new scene: each unit setting goes back to its defaults through its own Reset,
        /// the MIM and micro input channels are set up again, and the scene has no name and no
        /// changes. The caller clears the layers with the view.
        /// </summary>
        internal void Reset()
        {
            CAN.Reset();
            CAN.ResetMIM01Channels();
            LapTiming.Reset();
            LogOptions.Reset();
            GPSSettings.Reset();
            SystemSettings.Reset();
            Smoothing.Reset();
            SceneName = string.Empty;
            SceneFullName = string.Empty;
            IsModified = false;
        }

        /// <summary>
        /// Marks the scene modified, unless a scene is loading.
        /// </summary>
        internal void SceneChanged()
        {
            if (!LoadingScene)
            {
                IsModified = true;
            }
        }

        private void OnSettingChanged(object sender, PropertyChangedEventArgs e)
        {
            SceneChanged();
        }

        private void RestartProgressTextTimer()
        {
            progressTextTimer.Stop();
            if (!string.IsNullOrEmpty(progressText))
            {
                progressTextTimer.Start();
            }
        }

        private void ProgressTextTimer_Tick(object sender, EventArgs e)
        {
            progressTextTimer.Stop();
            if (progressValue == 0)
            {
                ProgressText = string.Empty;
            }
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnNotify(propertyName);
            }
        }

        private void OnNotify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
