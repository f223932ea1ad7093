/*
 * Turns logged GPS latitude and longitude from a data file into a filled track outline, drawn as a
 * bitmap inside a scene element, with markers for the lap timing split gates. LoadTrack starts an
 * asynchronous file load, and its completion handler starts a BackgroundWorker. The worker drops
 * weak samples, finds the bounds, sets BasePoint and its longitude ratio, and stores every
 * accepted sample as a point in metres. The worker's completion then sizes the element through
 * SetBackgroundImage. SetTrackColour is the one drawing path: property setters, lap timing
 * changes, size changes and deferred mouse-up redraws all call it, and it reads positionInMetres,
 * BasePoint, TrackSizeInMetres and borderOffset. Handlers subscribed in InitialiseTrackmap stay
 * live until ReleaseModuleChannels removes them.
 */
using System;
using System.Linq;
using System.Windows;
using Melmevo.DataTypes;
using Melmevo.FileRoutines;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using VideoVBOXSetup;
using VideoVBOXSetup.Data_Linked_Elements.Controls;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using System.IO;
using Melmevo.Maths;
using System.Windows.Input;



namespace VideoVBOXSetup.Data_Linked_Elements
{
    public class TrackMap : DataLinkedElement
    {
        #region Constants

        /// <summary>
        /// Number of pixels that the polyline is inset when a track is added to the scene to allow for a border
        /// </summary>
        public static readonly double FixedOffset = 20;
        /// <summary>
        /// Read from application resources when the instance is built, so "currentSceneProperties"
        /// must already be registered before any TrackMap is constructed, or InitialiseTrackmap
        /// fails when it subscribes to LapTiming.
        /// </summary>
        private SceneProperties sceneProperties = (SceneProperties)System.Windows.Application.Current.Resources["currentSceneProperties"];

        #endregion //Constants

        #region Delegates

        /// <summary>
        /// Signature of the anonymous method that SetTrackColour queues with BeginInvoke to roll
        /// the outline width back after a resize is refused.
        /// </summary>
        delegate void ReSetOutlineWidth();

        #endregion //Delegate

        #region Event Handlers

        /// <summary>
        /// Raised with the properties control on selection and again on deselection, so a listener
        /// can show and then drop the same control instance.
        /// </summary>
        public event EventHandler<DLESelectedEventArgs> DLESelectionChange;

        #endregion //Event Handlers

        #region Fields

        /// <summary>
        /// Built anew on each successful selection and set to null on deselection; between those it
        /// is the instance passed to DLESelectionChange.
        /// </summary>
        private TrackMapProperties propertiesControl;
        /// <summary>
        /// Backing field for PositionIndicator; changing it also recomputes TrackmapMargin from the
        /// image size.
        /// </summary>
        private Uri positionIndicator;
        /// <summary>
        /// Geographic origin in minutes. After a load, LongitudeX is the smallest accepted
        /// longitude and LatitudeY the largest accepted latitude, so each point is measured east
        /// and south of this corner.
        /// </summary>
        private basePoint basePoint;
        /// <summary>
        /// Indicate whether or not the track has been rendered
        /// </summary>
        private bool rendered = false;
        /// <summary>
        /// The upper right point (relative to base point) of the track
        /// </summary>
        private Point trackSizeInMetres;

        /// <summary>
        /// One point per accepted sample, in the same scale as TrackSizeInMetres, with X growing
        /// east and Y growing south of BasePoint to match screen axes. It is null until a load
        /// succeeds and is replaced as a whole array, never edited in place.
        /// </summary>
        internal System.Windows.Point[] positionInMetres;
        /// <summary>
        /// Deprecated
        /// </summary>
        private bool isTrackExpanded;

        /// <summary>
        /// Used to indicate when the custom background image has been changed
        /// </summary>
        private bool backgroundImageSet;

        /// <summary>
        /// Property colour variable
        /// </summary>
        private Color colour = System.Windows.Media.Colors.Orange;
        /// <summary>
        /// Property outlineColour variable
        /// </summary>
        private Color outlineColour = System.Windows.Media.Colors.Orange;
        /// <summary>
        /// Property outlineVisible variable
        /// </summary>
        private bool outlineVisible = true;
        /// <summary>
        /// Property outlineWidth variable represents size of outline in metres
        /// </summary>
        private uint outlineWidth = 2;
        /// <summary>
        /// Keep track of the old value in case we need to change it back
        /// </summary>
        private uint oldOutlineWidth = 2;
        /// <summary>
        /// Space around the trackmap, used to draw outline
        /// </summary>
        private double borderOffset = FixedOffset / 2;
        /// <summary>
        /// Trackmap can be moved off edge of scene canvas. Used to stop that.
        /// </summary>
        private int trackmapMargin = 4;
        /// <summary>
        /// Set to indicate if this is a auto-generated track
        /// </summary>
        private bool _isAutoTrackMap;

        /// <summary>
        /// Parsed channels for the current load. LoadTrack replaces it, and the worker negates its
        /// latitudes in place, so it must never be processed twice.
        /// </summary>
        private parsedData data;
        /// <summary>
        /// A new instance is made on each LoadTrack, and its completion and progress events feed
        /// the handlers below.
        /// </summary>
        private FileRoutines file;
        /// <summary>
        /// Worker that converts the parsed samples into positions; a new one is created for each
        /// successful file load.
        /// </summary>
        private BackgroundWorker CreateTrackMap;
        /// <summary>
        /// Set to LoadManually only when LoadTrack gets no file name; the final completion handler
        /// shows the split reminder in that case and then resets it to None.
        /// </summary>
        private TrackmapWizard.Actions LoadAction;

        #endregion //Fields

        #region Properties

        /// <summary>
        /// Property TrackmapMargin indicates the margin kept between the trackmap and the edge of the scene
        /// </summary>
        public int TrackmapMargin
        {
            get { return trackmapMargin; }
            // Also pushes the value into the base class ElementMargin, keeping both margins equal.
            private set { trackmapMargin = value; ElementMargin = value; }
        }

        /// <summary>
        /// Set by other code to defer a redraw; the main window's next mouse release performs it
        /// once and clears the flag.
        /// </summary>
        public bool RedrawRequired { get; set; }

        /// <summary>
        /// Gets whether a track load started by LoadTrack has yet to end, with a track or without.
        /// </summary>
        internal bool IsLoadingTrack { get; private set; }

        private bool makeTransparent = false;
        /// <summary>
        /// Property MakeTransparent indicates if a track should be not be rendered
        /// </summary>
        public bool MakeTransparent
        {
            get { return makeTransparent; }
            set
            {
                // Each appearance setter below acts only on a real change. This one redraws
                // without resizing, because the fill does not change the border.
                if (makeTransparent != value)
                {
                    makeTransparent = value;
                    OnNotify("MakeTransparent");
                    SetTrackColour(false);
                }
            }
        }

        private bool showSplitPoints = true;
        /// <summary>
        /// Property showSplitPoints idicates if split points should be shown on track
        /// </summary>
        public bool ShowSplitPoints
        {
            get { return showSplitPoints; }
            set
            {
                // Redraws without resizing; SetTrackColour adds or leaves out the split ellipses
                // based on this flag.
                if (showSplitPoints != value)
                {
                    showSplitPoints = value;
                    OnNotify("ShowSplitPoints");
                    SetTrackColour(false);
                }
            }
        }
        /// <summary>
        /// Property positionIndicator indicates the image that overlays the video screen to show current location
        /// </summary>
        public Uri PositionIndicator
        {
            get
            {
                return positionIndicator;
            }
            set
            {
                if (positionIndicator != value)
                {
                    positionIndicator = value;
                    OnNotify("PositionIndicator");
                    // The image is loaded here only to read its pixel size; the margin is half its
                    // larger side, using integer division, so a 21 × 15 image gives a margin of
                    // 10.
                    BitmapImage img = new BitmapImage();
                    img.BeginInit();
                    img.UriSource = value;
                    img.EndInit();
                    int largerSide = Math.Max(img.PixelHeight, img.PixelWidth);
                    TrackmapMargin = largerSide / 2;
                    // A 1 × 1 image gives 0, which is raised to 1 in ElementMargin too.
                    if (trackmapMargin < 1)
                    {
                        TrackmapMargin = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Holds a reference: the worker writes into whatever instance is current, and Clone gives
        /// the copy a new one.
        /// </summary>
        public basePoint BasePoint
        {
            get { return this.basePoint; }
            set { this.basePoint = value; }
        }

        /// <summary>
        /// Property trackSizeInMetres indicates the differece between the upper and lower limits of the track polylines
        /// </summary>
        public System.Windows.Point TrackSizeInMetres
        {
            // Set by the worker from the accepted bounds; SetTrackColour divides the drawable size
            // by it to get pixels per metre, and SetBackgroundImage uses its aspect ratio.
            get { return trackSizeInMetres; }
            set { trackSizeInMetres = value; }
        }

        /// <summary>
        /// Property outlineColour indicates what colour any outline of the track will be
        /// </summary>
        public Color OutlineColour
        {
            get { return outlineColour; }
            set
            {
                // Only the stroke colour changes, so the track is redrawn without resizing.
                if (outlineColour != value)
                {
                    outlineColour = value;
                    OnNotify("OutlineColour");
                    SetTrackColour(false);
                }
            }
        }
        /// <summary>
        /// Property outlineVisible indicates whether to render the outline of the track
        /// </summary>
        public bool OutlineVisible
        {
            get
            {
                return outlineVisible;
            }
            set
            {
                // The outline changes the border around the track, so this redraw may resize.
                // Drawing happens before the notification, so TrackMap_PropertyChanged sees the
                // new size.
                if (outlineVisible != value)
                {
                    outlineVisible = value;
                    SetTrackColour(true);
                    OnNotify("OutlineVisible");
                }
            }
        }

        /// <summary>
        /// Width of the outline of the track in meters
        /// </summary>
        public uint OutlineWidth
        {
            get
            {
                return outlineWidth;
            }
            set
            {
                // The previous width is recorded on every assignment, even an unchanged one, so
                // the rollback in SetTrackColour returns to the value held just before the last
                // set.
                oldOutlineWidth = outlineWidth;
                if (outlineWidth != value)
                {
                    outlineWidth = value;
                    OnNotify("OutlineWidth");
                    // The stroke width feeds the border offset, so this redraw is allowed to
                    // resize the element.
                    SetTrackColour(true);
                }
            }
        }

        /// <summary>
        /// Lets a caller choose the width that the deferred rollback in SetTrackColour falls back
        /// to when a resize does not fit the scene.
        /// </summary>
        internal void SetOldOutlineWidth(uint value)
        {
            this.oldOutlineWidth = value;
        }

        /// <summary>
        /// Property borderOffset. Space around the trackmap to show the outline
        /// </summary>
        public double BorderOffset
        {
            // Starts at half of FixedOffset; SetTrackColour raises it to the outline-adjusted
            // offset when a resize is accepted, and Clone copies it.
            get { return borderOffset; }
        }

        /// <summary>
        /// Property colour indicates what colour inside positions of the track should be rendered
        /// </summary>
        public Color Colour
        {
            get { return colour; }
            set
            {
                if (colour != value)
                {
                    // Fill colour change; ForceTrackToRedraw uses this setter to make two redraws.
                    colour = value;
                    OnNotify("Colour");
                    SetTrackColour(false);
                }
            }
        }

        /// <summary>
        /// Deprecated - IsTrackExpanded
        /// </summary>
        public bool IsTrackExpanded
        {
            get { return isTrackExpanded; }
            set
            {
                if (isTrackExpanded != value)
                {
                    // Stores and notifies only; nothing in this class reads the value to draw.
                    isTrackExpanded = value;
                    OnNotify("IsTrackExpanded");
                }
            }
        }

        #endregion //Properties

        #region Methods

        public TrackMap(bool autoSelectItem, bool makeEditable, bool isAutoTrackMap = false) 
            : base(autoSelectItem, makeEditable) 
        {
            _isAutoTrackMap = isAutoTrackMap;
            InitialiseTrackmap();
        }

        /// <summary>
        /// Places the element at a given location; _isAutoTrackMap stays false here.
        /// </summary>
        public TrackMap(bool autoSelectItem, bool makeEditable, Point location)
            : base(autoSelectItem, makeEditable, location)
        {
            InitialiseTrackmap();
        }

        private void InitialiseTrackmap()
        {
            basePoint = new basePoint();
            trackSizeInMetres = new Point(0, 0);
            // Assigning through the property loads the default indicator image and sets the
            // margins from its size.
            PositionIndicator = HelperFunctions.GetRedDotUri();             
            this.PropertyChanged += new PropertyChangedEventHandler(TrackMap_PropertyChanged);
            // Cleared after the defaults above are applied, so a new element starts unmodified.
            this.Properties.IsModified = false;
            // The lap timing and main-window subscriptions keep this element reachable from those
            // objects; ReleaseModuleChannels must undo both.
            sceneProperties.LapTiming.PropertyChanged += new PropertyChangedEventHandler(lapTiming_PropertyChanged);
            System.Windows.Application.Current.MainWindow.PreviewMouseUp += new MouseButtonEventHandler(MainWindow_PreviewMouseUp);
        }

        /// <summary>
        /// A deleted track map also stops listening to the lap timing and the main window, so it
        /// is no longer redrawn or kept alive by them.
        /// </summary>
        internal override void ReleaseModuleChannels()
        {
            base.ReleaseModuleChannels();
            // A new delegate with the same target and method compares equal, so this removes the
            // handler added in InitialiseTrackmap.
            sceneProperties.LapTiming.PropertyChanged -= new PropertyChangedEventHandler(lapTiming_PropertyChanged);
            System.Windows.Application.Current.MainWindow.PreviewMouseUp -= new MouseButtonEventHandler(MainWindow_PreviewMouseUp);
        }

        void lapTiming_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the splits or the gate width alter the drawn markers; the track
            // outline and size stay the same, so no resize is allowed.
            if (e.PropertyName == "Splits" || e.PropertyName == "GateWidth")
            {
                SetTrackColour(false);
            }
        }

        void TrackMap_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // OutlineVisible is notified after SetTrackColour has run, so setting the position to
            // its current value happens with the new border offset already in place.
            if (e.PropertyName == "OutlineVisible")
            {
                // this is just a stupid work around to force the offset to be updated while loading a scene.
                // I would prefer not to have to do it
                DataLinkedElement.SetLeft(this, GetLeft(this));
                DataLinkedElement.SetTop(this, GetTop(this));
            }
        }

        public override void SelectItem()
        {
            // The overload with true does the base selection work; the properties control and
            // event follow only if the element really ended up selected.
            SelectItem(true);
            if (IsSelected)
            {
                propertiesControl = new TrackMapProperties(this);
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.selected));
                }
            }
        }

        void MainWindow_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Waits for the mouse button to be released, for example after a drag, so a pending
            // redraw runs once and not on every move.
            if (RedrawRequired)
            {
                ForceTrackToRedraw();
            }
            RedrawRequired = false;
        }

        private void ForceTrackToRedraw()
        {
            // Setting Colour to Transparent and then back runs the setter twice, which redraws and
            // notifies each time. IsModified is restored afterwards so this forced redraw does not
            // count as an edit.
            bool isModified = Properties.IsModified;
            Color oldValue = Colour;
            Colour = Colors.Transparent;
            Colour = oldValue;
            Properties.IsModified = isModified;
        }

        public void ForceRedraw()
        {
            // Unlike ForceTrackToRedraw, this redraw may also resize the element for the current
            // outline.
            SetTrackColour(true);
        }

        public override void DeSelectItem(bool DeSelectThis)
        {            
            base.DeSelectItem(DeSelectThis);
            // The event is raised only when this element was the target and the base call left it
            // unselected; the same control is sent as was sent on selection.
            if (DeSelectThis && !IsSelected)
            {
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.deselected));
                }
                propertiesControl = null;
            }
        }

        protected override void OnRenderSizeChanged(System.Windows.SizeChangedInfo sizeInfo)
        {           
            // Resizing is held back while a scene is loading, so saved sizes are drawn as they
            // are.
            SetTrackColour(!sceneProperties.LoadingScene);
            // SetBackgroundImage sets this flag after it changes Width and Height; the first size
            // change afterwards runs one zero-distance resize pass and clears it.
            if (backgroundImageSet)
            {
                backgroundImageSet = false;
                VideoVBOXSetup.Data_Linked_Elements.Controls.Resize.DoResize(this, this.HorizontalAlignment, this.VerticalAlignment, new System.Windows.Controls.Primitives.DragDeltaEventArgs(0, 0));
            }
        }

        public void SetBackgroundImage(string track_filename) // Texturebrush
        {
            int minimum_size = _isAutoTrackMap ? 160 : 200;

            double size = minimum_size + 1 * TrackMap.FixedOffset;

            // The track's source file path is also stored as the background image URI; a relative
            // path is rejected by the Uri constructor.
            Properties.BackgroundImageUri = new Uri(track_filename);

            // Drawn at the current size first; the new Width and Height below then trigger
            // OnRenderSizeChanged, which draws again.
            SetTrackColour(true);

            // Keeps the track's aspect ratio: a 1000 × 500 metre track gives Width 220 and Height
            // round(220 × 0.5) = 110. Equal sides take the else branch.
            if (trackSizeInMetres.X > trackSizeInMetres.Y)
            {
                Width = size;
                Height = (int)Math.Round(size * (trackSizeInMetres.Y / trackSizeInMetres.X)); 
            }
            else
            {
                Height = size;
                Width = (int)Math.Round(size * (trackSizeInMetres.X / trackSizeInMetres.Y));
            }

            Properties.Size = new Size(Width, Height);

            backgroundImageSet = true;
        }

        public void LoadTrack(string filename)
        {
            // Remains true until one of the completion handlers ends the load, with or without a
            // track.
            IsLoadingTrack = true;
            data = new parsedData();
            file = new FileRoutines();
            // Only latitude, longitude and satellite channels are requested; the worker needs
            // nothing else.
            data.CANLoad = false;
            data.GPSLatAccLoad = false;
            data.DeSelectLoadAll();
            data.LatitudeLoad = true;
            data.LongitudeLoad = true;
            data.SatellitesLoad = true;

            // Both handlers are attached before the load starts, so events raised during the load
            // call still arrive.
            file.FileStatusComplete += new EventHandler<FileStatusCompleteEventArgs>(file_FileStatusComplete);
            file.FileProgressUpdated += new EventHandler<FileProgressEventArgs>(file_FileProgressUpdated);
            if (string.IsNullOrEmpty(filename))
            {
                // With no path, FileRoutines is asked to load by file type, and the final
                // completion will remind the user to set splits.
                LoadAction = TrackmapWizard.Actions.LoadManually;
                file.LoadMelmevoDataFile(data,  FileType.FileTypeVBO);
            }
            else
            {
                file.LoadMelmevoDataFile(data, filename);
            }
        }

        private void file_FileStatusComplete(object sender, FileStatusCompleteEventArgs e)
        {
            // Any message from the loader is shown whether or not the load succeeded.
            if (e.Info.Message != string.Empty)
            {
                (Application.Current.Resources["InformationMessage"] as InformationMessage).
                    ShowInformationMessage(Application.Current.Resources["Information"] as string, e.Info.Message);
            }
            // This local reads the same resource as the field of the same name.
            SceneProperties sceneProperties = (SceneProperties)System.Windows.Application.Current.Resources["currentSceneProperties"];
            sceneProperties.ProgressValue = 0;
            sceneProperties.ProgressText = string.Empty;
            FileInformation info = e.Info;
            // On success the file path is passed to the worker as its argument, and the worker
            // hands it back as its result; on failure the load ends here.
            if(info.Result == FileStatus.OK)  
            {
                CreateTrackMap = new BackgroundWorker();
                CreateTrackMap.DoWork += new DoWorkEventHandler(CreateTrackMap_DoWork);
                CreateTrackMap.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CreateTrackMap_RunWorkerCompleted);
                CreateTrackMap.WorkerReportsProgress = true;
                CreateTrackMap.ProgressChanged += new ProgressChangedEventHandler(CreateTrackMap_ProgressChanged);
                CreateTrackMap.RunWorkerAsync(e.Info.File.FullName);
            }
            else
            {
                LoadAction = TrackmapWizard.Actions.None;
                IsLoadingTrack = false;
            }
        }

        void ProgressChanged(double PercentComplete)
        {
            SceneProperties sceneProperties = (SceneProperties)System.Windows.Application.Current.Resources["currentSceneProperties"];
            sceneProperties.ProgressValue = PercentComplete;
        }

        void CreateTrackMap_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressChanged(e.ProgressPercentage);
        }

        void CreateTrackMap_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                SetBackgroundImage((string)e.Result);
                // Re-applies the stored location after SetBackgroundImage has changed the size.
                DataLinkedElement.SetLeft(this, Properties.Location.X);
                DataLinkedElement.SetTop(this, Properties.Location.Y);
                FileInfo track = new FileInfo((string)e.Result);
                // For a .VBO file, checked without regard to case, the track is shown as an
                // outline only, with a transparent fill.
                if (track.Extension.ToUpper() == ".VBO")
                {
                    OutlineVisible = true;
                    MakeTransparent = true;
                }
                track = null;
            }
            SceneProperties sceneProperties = (SceneProperties)System.Windows.Application.Current.Resources["currentSceneProperties"];
            sceneProperties.ProgressValue = 0;
            sceneProperties.ProgressText = string.Empty;
            if (LoadAction == TrackmapWizard.Actions.LoadManually)
            {
               (Application.Current.Resources["InformationMessage"] as InformationMessage).
                    ShowInformationMessage(Application.Current.Resources["Information"] as string, Application.Current.Resources["SetSplitsReminder"] as string);
            }
            LoadAction = TrackmapWizard.Actions.None;
            IsLoadingTrack = false;
        }

        void file_FileProgressUpdated(object sender, FileProgressEventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)System.Windows.Application.Current.Resources["currentSceneProperties"];
            // The text combines the localised "Loading" resource with the file name, for example
            // "Loading - lap1.vbo" in an English resource set.
            sceneProperties.ProgressText = Application.Current.Resources["Loading"] as string + " - " + e.Info.File.Name;
            ProgressChanged(e.Info.PercentComplete);
        }

        public static double CalculateRatio(double longitude, double latitude)
        {
            double earth_radius = 6371.315d; // mean value at 46 degrees 39' latitude in km

            // Convert latitude and longitude (given in degrees and minutes) to radians.
            double phi = (Math.PI * (latitude / 60d)) / 180d;
            // Despite the name, the second point is not an input; it is the first longitude plus
            // one degree.
            double the = (Math.PI * (longitude / 60d)) / 180d;
            double tim = (Math.PI * (longitude / 60d + 1d)) / 180d;
            // convert phi and the to lie in 0-pi, 0-2pi
            phi = (Math.PI / 2) - phi;
            the = (Math.PI / 2) - the;
            tim = (Math.PI / 2) - tim;

            double xbasept = earth_radius * Math.Cos(the) * Math.Sin(phi);
            double ybasept = earth_radius * Math.Sin(the) * Math.Sin(phi);
            double zbasept = earth_radius * Math.Cos(phi);

            double xlocpt = earth_radius * Math.Cos(tim) * Math.Sin(phi);
            double ylocpt = earth_radius * Math.Sin(tim) * Math.Sin(phi);
            double zlocpt = earth_radius * Math.Cos(phi);

            // Chord length between the two points in kilometres; the next step turns it into the
            // angle between them.
            double magBL = Math.Sqrt((xbasept - xlocpt) * (xbasept - xlocpt) + (ybasept - ylocpt) * (ybasept - ylocpt) + (zbasept - zlocpt) * (zbasept - zlocpt));

            // Find angle between triangle sides
            double cosTRI = (earth_radius * earth_radius + earth_radius * earth_radius - magBL * magBL) / (2d * earth_radius * earth_radius);
            double angleTRI = Math.Acos(cosTRI);

            // Find distanced along surface between the two points
            double theActualDistance = angleTRI * earth_radius;

            // Return the ratio of displacement per degree of longitude
            return theActualDistance / 111.20042443169142d;
        }

        /// <summary>
        /// The rendering of the track is done using a multi-thread background worker
        /// </summary>
        void CreateTrackMap_DoWork(object sender, DoWorkEventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)System.Windows.Application.Current.Resources["currentSceneProperties"];
            sceneProperties.ProgressText = Application.Current.Resources["ConvertingDataToMetres"] as string;
            FileInfo trackFileInfo = new FileInfo((string)e.Argument);
            // True when the file comes from a fixed subfolder of the common application data
            // folder; only those files trigger the warning about missing satellite data.
            bool samplesTrackFileLoaded = trackFileInfo.DirectoryName.StartsWith(
                System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Melmevo\\CIR files"));
            trackFileInfo = null;

            // An early return leaves e.Result null, so the completion handler only resets progress
            // and ends the load.
            if (data.LatitudeY_minutes == null 
                || data.LatitudeY_minutes.Count == 0 
                || data.LongitudeX_minutes == null 
                || data.LongitudeX_minutes.Count == 0)
            {
                (Application.Current.Resources["InformationMessage"] as InformationMessage).
                    ShowInformationMessage(
                    Application.Current.Resources["Information"] as string,
                    Application.Current.Resources["FileDoesNotContainNecessaryInformation"] as string + Environment.NewLine +
                    Application.Current.Resources["UnableToSetAsTrackMap"] as string);
                return;
            }

            // The bounds are taken from the accepted samples only. In latitude they hold negated
            // values.
            System.Windows.Point minimums = new Point(double.MaxValue, double.MaxValue);
            System.Windows.Point maximums = new Point(double.MinValue, double.MinValue);

            int actualSamples = 0; 
            int totalNumberSamples;

            // With satellite data, its count sets the loop length, and the latitude and longitude
            // lists must be at least that long. Without it, every sample is accepted.
            if (data.Satellites != null)
            {
                totalNumberSamples = data.Satellites.Count;
            }
            else
            {
                totalNumberSamples = data.LatitudeY_minutes.Count;

                if (samplesTrackFileLoaded)
                {
                    (Application.Current.Resources["InformationMessage"] as InformationMessage).
                        ShowInformationMessage(
                        Application.Current.Resources["Information"] as string,
                        Application.Current.Resources["FileDoesNotContainSatellites"] as string + Environment.NewLine +
                        Application.Current.Resources["TrackQualityMayBeInaccurate"] as string);
                }
            }

            for (int i = 0; i < totalNumberSamples; i++)
            {
                // Every sample is negated, whether accepted or not, so larger latitudes give
                // smaller Y values and north ends up at the top of the screen.
                data.LatitudeY_minutes[i] *= -1;
                // A sample is accepted only when the satellite value is 4 or more, or when there
                // is no satellite channel at all.
                if ((data.Satellites != null ? ((byte)data.Satellites[i] < 4 ? false : true) : true))
                {
                    actualSamples++;
                    if (data.LongitudeX_minutes[i] < minimums.X)
                    {
                        minimums.X = data.LongitudeX_minutes[i];
                    }
                    if (data.LongitudeX_minutes[i] > maximums.X)
                    {
                        maximums.X = data.LongitudeX_minutes[i];
                    }
                    if (data.LatitudeY_minutes[i] < minimums.Y)
                    {
                        minimums.Y = data.LatitudeY_minutes[i];
                    }
                    if (data.LatitudeY_minutes[i] > maximums.Y)
                    {
                        maximums.Y = data.LatitudeY_minutes[i];
                    }
                }
            }


            // With zero accepted samples, for example when every sample has fewer than 4
            // satellites, a message is shown and positionInMetres keeps its previous value.
            if (actualSamples > 0)
            {
                BasePoint.LongitudeX = minimums.X;
                // minimums.Y holds the negated largest latitude, so negating it again stores the
                // northernmost latitude as the base.
                BasePoint.LatitudeY = -minimums.Y;
                BasePoint.LongRatio = CalculateRatio(BasePoint.LongitudeX, BasePoint.LatitudeY);
                // This term is always zero because the base longitude equals the minimum. Each
                // difference in minutes is scaled by 1853; longitude is also scaled by the ratio.
                double minimums_in_x = (BasePoint.LongitudeX - minimums.X) * BasePoint.LongRatio * 1853;
                double maximums_in_x = (BasePoint.LongitudeX - maximums.X) * BasePoint.LongRatio * 1853;
                double deltaX = Math.Abs(maximums_in_x - minimums_in_x);
                double minimums_in_y = (BasePoint.LatitudeY - minimums.Y) * 1853;
                double maximums_in_y = (BasePoint.LatitudeY - maximums.Y) * 1853;
                // The base terms cancel, leaving (largest − smallest latitude) × 1853: latitudes
                // from 3000.0 to 3000.5 minutes give 0.5 × 1853 = 926.5.
                double deltaY = Math.Abs(maximums_in_y - minimums_in_y);
                TrackSizeInMetres = new Point(deltaX, deltaY);
                // The array is sized to the count of accepted samples from the first pass. The
                // second pass must apply the same satellite test, or the index will run past the
                // end or leave zeros behind. It replaces the drawn points only once it is filled.
                Point[] positions = new Point[actualSamples];
                actualSamples = 0;
                bool satelliteCheck;
                for (int i = 0; i < totalNumberSamples; i++)
                {
                    if (data.Satellites != null)
                    {
                        satelliteCheck = ((byte)data.Satellites[i] < 4 ? false : true);
                    }
                    else
                    {
                        satelliteCheck = true;
                    }
                    if (satelliteCheck)
                    {
                        // X is the distance east of the westernmost accepted sample, using the
                        // same ratio and scale as TrackSizeInMetres.X.
                        positions[actualSamples].X = Math.Abs((BasePoint.LongitudeX - data.LongitudeX_minutes[i]) * BasePoint.LongRatio * 1853);
                        // Adding the negated stored latitude gives the distance south of the
                        // northernmost accepted sample, so Y runs from 0 to TrackSizeInMetres.Y.
                        positions[actualSamples].Y = Math.Abs((-BasePoint.LatitudeY - data.LatitudeY_minutes[i]) * 1853);
                        actualSamples++;
                    }
                }
                positionInMetres = positions;

                e.Result = e.Argument;
            }
            else
            {
                (Application.Current.Resources["InformationMessage"] as InformationMessage).
                    ShowInformationMessage(
                    Application.Current.Resources["Information"] as string,
                    Application.Current.Resources["FileDoesNotContainNecessaryInformation"] as string);
                e.Result = null;
            }
        }

        private void SetTrackColour(bool resize)
        {
            // The track is drawn inside a border of half FixedOffset, 10 pixels, which a visible
            // outline widens by half its stroke.
            double offset = FixedOffset / 2;
            uint outlinewidth = 0;
            bool rendersuccess = true;

            // With no track loaded, the outline and markers are skipped, but a call with a
            // non-zero size still marks the element as rendered.
            if ((this.ActualHeight > 0) && (this.ActualWidth > 0))//ensure that when control does not fit in scene the system will not crash
            {
                if (positionInMetres != null)
                {
                    Polyline polyLine = new Polyline();
                    polyLine.FillRule = FillRule.EvenOdd;
                    polyLine.StrokeLineJoin = PenLineJoin.Round;
                    polyLine.Fill = MakeTransparent ? new SolidColorBrush(Colors.Transparent) : new SolidColorBrush(Colour);
                    if (OutlineVisible)
                    {
                        // Odd widths are rounded up to even, so the unsigned halving below is
                        // exact: a width of 3 becomes 4 and adds 2 to the offset, giving 12.
                        outlinewidth = OutlineWidth + OutlineWidth % 2;
                        polyLine.Stroke = new SolidColorBrush(OutlineColour);
                        polyLine.StrokeThickness = outlinewidth;
                        offset += outlinewidth / 2;
                    }
                    // Scale uses the border in place before any resize: a 220-pixel element with a
                    // 10-pixel border and a 1000-metre track gives 0.2 pixels per metre.
                    double pixelsPerMetreX = (this.ActualWidth - 2 * borderOffset) / TrackSizeInMetres.X;
                    double pixelsPerMetreY = (this.ActualHeight - 2 * borderOffset) / TrackSizeInMetres.Y;

                    // A negative scale, when the element is narrower than twice the border, is
                    // replaced by a tiny positive one.
                    if (Melmevo.Maths.MathsFunctions.Compare(pixelsPerMetreX, 0.0) == ValueIs.IsLessThan)
                    { pixelsPerMetreX = 0.00001; } // Stops the polyline/trackmap for being rendered as a single pixel off the screen
                    if (Melmevo.Maths.MathsFunctions.Compare(pixelsPerMetreY, 0.0) == ValueIs.IsLessThan)
                    { pixelsPerMetreY = 0.00001; } // Stops the polyline/trackmap for being rendered as a single pixel off the screen

                    if (resize)
                    {
                        // The size changes only by the difference between the new offset and the
                        // last accepted border, so turning on a 4-pixel outline over a 10-pixel
                        // border adds 4 pixels in each direction.
                        double width = Width + 2 * offset - 2 * borderOffset;
                        double height = Height + 2 * offset - 2 * borderOffset;
                        SceneDesigner scene = VisualTreeHelper.GetParent(this) as SceneDesigner;
                        if (scene != null)
                        {
                            // The grown element must stay inside the parent scene, less twice the
                            // margin, on both axes; if the parent is not a SceneDesigner, no
                            // resize happens and drawing goes ahead.
                            if ((width + Properties.Location.X < scene.ActualWidth - 2 * TrackmapMargin) &&
                                (height + Properties.Location.Y < scene.ActualHeight - 2 * TrackmapMargin))
                            {
                                Width += 2 * offset - 2 * borderOffset;
                                Height += 2 * offset - 2 * borderOffset;
                                borderOffset = offset;
                                Properties.Size = new Size(Width, Height);
                            }
                            else
                            {
                                // A refused resize skips drawing only after a first successful
                                // pass, so an element that has never been drawn still draws once.
                                if (rendered) // we don't want to make it render when it doesn't hasn't been rendered already - security measure
                                {
                                    rendersuccess = false; // limits resiziging causes new polyline to only be formed when it stops resizing rather than at every render interval.
                                }
                            }
                        }
                    }

                    if (rendersuccess)
                    {
                        // Each point is placed at the offset plus its distance times the scale, so
                        // the westernmost and northernmost samples sit on the border.
                        for (int i = 0; i < positionInMetres.Length; i++)
                        {
                            polyLine.Points.Add(new Point(offset + positionInMetres[i].X * pixelsPerMetreX, offset + positionInMetres[i].Y * pixelsPerMetreY));
                        }

                        // The bitmap takes the layout Width and Height at 96 DPI, so one bitmap
                        // pixel maps to one device-independent unit.
                        RenderTargetBitmap polyLineTarget = new RenderTargetBitmap((Int32)Width, (Int32)Height, 96, 96, PixelFormats.Pbgra32);
                        polyLine.Measure(new Size(Width, Height));
                        polyLine.Arrange(new Rect(0, 0, Width, Height));
                        polyLineTarget.Render(polyLine);
                        polyLine = null; // clear polyline

                        // Keeps only the first child and removes split ellipses left by an earlier
                        // draw before new ones are added.
                        while (container.Children.Count > 1)
                        {
                            container.Children.RemoveAt(container.Children.Count - 1);
                        }

                        BackgroundImage.Source = polyLineTarget;
                        polyLineTarget = null;

                        // The first loop finds one marker size, the smallest over all splits, so
                        // every marker is drawn the same size; the second loop draws them.
                        if (ShowSplitPoints && sceneProperties.LapTiming.Splits.Count > 0)
                        {
                            //Calculate ellipse size
                            Size ellipseSize = new Size(double.MaxValue, double.MaxValue);
                            Brush ellipseColour = Brushes.Transparent;
                            Size ellipseScreenSize = new Size();
                            foreach (splitPositionInformation split in sceneProperties.LapTiming.Splits)
                            {
                                // Split latitudes are stored un-negated, so they are measured from
                                // the base latitude directly, giving the same south-growing Y as
                                // the track points.
                                double xTemp = Math.Abs((BasePoint.LongitudeX - split.X_Longitude) * BasePoint.LongRatio * 1853);
                                xTemp = offset + xTemp * pixelsPerMetreX;
                                double yTemp = Math.Abs((BasePoint.LatitudeY - split.Y_Latitude) * 1853);
                                yTemp = offset + yTemp * pixelsPerMetreY;
                                // The gate width in metres is converted to pixels on each axis,
                                // with at least 10 pixels per axis.
                                ellipseScreenSize.Width = sceneProperties.LapTiming.GateWidth * pixelsPerMetreX;
                                if (ellipseScreenSize.Width < 10)
                                {
                                    ellipseScreenSize.Width = 10;
                                }
                                ellipseScreenSize.Height = sceneProperties.LapTiming.GateWidth * pixelsPerMetreY;
                                if (ellipseScreenSize.Height < 10)
                                {
                                    ellipseScreenSize.Height = 10;
                                }
                                // When a marker would cross the left or top edge, both sides
                                // shrink by one factor so that half its size just reaches the
                                // edge: xTemp 3 with width 10 gives 0.6, and the width becomes 6.
                                if (xTemp - ellipseScreenSize.Width / 2 < 0 || yTemp - ellipseScreenSize.Height / 2 < 0)
                                {
                                    double tempWidth = xTemp - ellipseScreenSize.Width / 2;
                                    if (tempWidth < 0)
                                    {
                                        tempWidth = xTemp * 2 / ellipseScreenSize.Width;
                                    }
                                    else
                                    {
                                        tempWidth = 1;
                                    }
                                    double tempHeight = yTemp - ellipseScreenSize.Height / 2;
                                    if (tempHeight < 0)
                                    {                                        
                                        tempHeight = yTemp * 2 / ellipseScreenSize.Height;
                                    }
                                    else
                                    {
                                        tempHeight = 1;
                                    }
                                    tempWidth = tempWidth < tempHeight ? tempWidth : tempHeight;
                                    // The smaller of the two factors is used; a result not above 0
                                    // or above 1 is replaced by 1, leaving the size unchanged.
                                    if (Melmevo.Maths.MathsFunctions.Compare(tempWidth, 0.0) != ValueIs.IsGreaterThan || Melmevo.Maths.MathsFunctions.Compare(tempWidth, 1.0) == ValueIs.IsGreaterThan)
                                    {
                                        tempWidth = 1;
                                    }
                                    ellipseScreenSize.Width *= tempWidth;
                                    ellipseScreenSize.Height *= tempWidth;
                                }
                                // The same shrinking applies at the right and bottom edges,
                                // measured from the centre to ActualWidth and ActualHeight.
                                if (xTemp - ellipseScreenSize.Width / 2 + ellipseScreenSize.Width > ActualWidth ||
                                    yTemp - ellipseScreenSize.Height / 2 + ellipseScreenSize.Height > ActualHeight)
                                {
                                    double tempWidth = ActualWidth - (xTemp - ellipseScreenSize.Width / 2 + ellipseScreenSize.Width);
                                    if (tempWidth < 0)
                                    {
                                        tempWidth = (ActualWidth - xTemp) * 2 / ellipseScreenSize.Width;
                                    }
                                    else
                                    {
                                        tempWidth = 1;
                                    }
                                    double tempHeight = ActualHeight - (yTemp - ellipseScreenSize.Height / 2 + ellipseScreenSize.Height);
                                    if (tempHeight < 0)
                                    {
                                        tempHeight = (ActualHeight - yTemp) * 2 / ellipseScreenSize.Height;
                                    }
                                    else
                                    {
                                        tempHeight = 1;
                                    }
                                    tempWidth = tempWidth < tempHeight ? tempWidth : tempHeight;
                                    if (Melmevo.Maths.MathsFunctions.Compare(tempWidth, 0.0) != ValueIs.IsGreaterThan || Melmevo.Maths.MathsFunctions.Compare(tempWidth, 1.0) == ValueIs.IsGreaterThan)
                                    {
                                        tempWidth = 1;
                                    }
                                    ellipseScreenSize.Width *= tempWidth;
                                    ellipseScreenSize.Height *= tempWidth;
                                }
                                if (ellipseScreenSize.Width < ellipseSize.Width)
                                {
                                    ellipseSize.Width = ellipseScreenSize.Width;
                                }
                                if (ellipseScreenSize.Height < ellipseSize.Height)
                                {
                                    ellipseSize.Height = ellipseScreenSize.Height;
                                }
                            }

                            //Draw ellipses
                            foreach (splitPositionInformation split in sceneProperties.LapTiming.Splits)
                            {
                                // A split type not listed here keeps the brush of the previous
                                // split, or Transparent for the first.
                                switch(split.Type) 
                                {
                                    case splitType.Straight:
                                    case splitType.FixedTimeDefaultTextname:
                                        ellipseColour = Brushes.Lime;
                                        break;
                                    case splitType.Corner:
                                    case splitType.FixedTimeSpecificTextname:
                                        ellipseColour = Brushes.Red;
                                        break;
                                    case splitType.Sector:
                                        ellipseColour = Brushes.Blue;
                                        break;
                                }
                                double xTemp = Math.Abs((BasePoint.LongitudeX - split.X_Longitude) * BasePoint.LongRatio * 1853);
                                xTemp = offset + xTemp * pixelsPerMetreX;
                                double yTemp = Math.Abs((BasePoint.LatitudeY - split.Y_Latitude) * 1853);
                                yTemp = offset + yTemp * pixelsPerMetreY;
                                //Draw Ellipse
                                Ellipse ellipse = new Ellipse();
                                ellipse.Fill = ellipseColour;

                                ellipse.Height = ellipseSize.Height;

                                ellipse.Width = ellipseSize.Width;

                                ellipse.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                                ellipse.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                                // With left and top alignment, the margin acts as an absolute
                                // position that centres the ellipse on the split point.
                                ellipse.Margin = new Thickness(xTemp - ellipse.Width / 2, yTemp - ellipse.Height / 2, 0, 0);

                                container.Children.Add(ellipse);
                            }
                        }
                    }
                    else
                    {
                        // Reached only when a resize was refused. The field is set directly,
                        // without going through the setter, so no new draw starts, and the
                        // notification makes bindings read the width back, for example from an
                        // attempted 6 back to 2.
                        ReSetOutlineWidth reSetOutlineWidthWorker = new ReSetOutlineWidth(
                            delegate
                            {
                                if (oldOutlineWidth < outlinewidth)
                                {
                                    outlineWidth = oldOutlineWidth;
                                }
                                OnNotify("OutlineWidth");
                            });

                        // BeginInvoke on a delegate runs it on a thread-pool thread, not the UI
                        // thread.
                        reSetOutlineWidthWorker.BeginInvoke(null, null);
                    }
                }
                rendered = true;
            }
        }

        public override object Clone()
        {
            TrackMap trackMap = new TrackMap(false, false);

            // Only a file indicator is copied; otherwise the copy keeps the default indicator set
            // during construction.
            if (PositionIndicator != null && PositionIndicator.IsFile)
            {
                trackMap.PositionIndicator = new Uri(PositionIndicator.LocalPath);
            }
            trackMap.BasePoint = new basePoint();
            trackMap.BasePoint.LatitudeY = BasePoint.LatitudeY;
            trackMap.BasePoint.LongitudeX = BasePoint.LongitudeX;
            trackMap.BasePoint.LongRatio = BasePoint.LongRatio;
            // These setters call SetTrackColour, which draws nothing yet because the copy has no
            // size or points at this stage.
            trackMap.Colour = Colour;
            trackMap.OutlineColour = OutlineColour;
            trackMap.OutlineVisible = OutlineVisible;
            trackMap.OutlineWidth = OutlineWidth;
            trackMap.MakeTransparent = MakeTransparent;
            trackMap.ShowSplitPoints = ShowSplitPoints;
            trackMap.TrackSizeInMetres = new Point(TrackSizeInMetres.X, TrackSizeInMetres.Y);
            // Copied into the field directly, since the property has no setter, so the copy uses
            // the same border when it is first drawn.
            trackMap.borderOffset = BorderOffset;
            // The points are copied one by one, so the clone does not share the original's array.
            // With no track loaded there are none, and the clone has none either.
            if (positionInMetres != null)
            {
                trackMap.positionInMetres = new Point[positionInMetres.Length];
                for (int i = 0; i < positionInMetres.Length; i++)
                {
                    trackMap.positionInMetres[i] = new Point(positionInMetres[i].X, positionInMetres[i].Y);
                }
            }

            // The base class overload copies the shared element state onto the new track map.
            Clone(trackMap);
            return trackMap;
        }

        #endregion //Methods
    }
}
