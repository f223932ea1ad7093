/*
 * Code-behind for the elements tab. It turns mouse gestures and button clicks into calls on the
 * public handler fields, drags element thumbnails, and draws a track-map preview for the circuit
 * under the pointer. The preview runs in three steps: a property change restarts a 250 ms timer,
 * the timer tick starts loading that circuit's .CIR file into trackmapData, and a successful load
 * starts a background worker that projects the samples to points for the shared SceneProperties.
 * Each step gets SceneProperties from the application resources, and each cancels and waits out
 * earlier busy work before starting its own.
 */
using System.Linq;
using System.Xml.XPath;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO;
using VideoVBOXSetup.File_Routines;
using VideoVBOXSetup.Data_Linked_Elements;
using Melmevo.FileRoutines;
using Melmevo.DataTypes;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Interaction logic for ElementsTabPage.xaml
    /// </summary>
    public partial class elementsTabPage : UserControl
    {
        /// <summary>
        /// These are handler fields rather than events. Each raiser below checks for null first, so
        /// nothing happens when no one has subscribed.
        /// </summary>
        public EventHandler<elementSelectedEventArgs> elementSelected;
        public EventHandler<elementSelectedEventArgs> deleteElement;
        public EventHandler<newElementEventArgs> createNewElement;
        public EventHandler importElement;
        public EventHandler exportElement;
        public EventHandler saveElement;
        public EventHandler saveGroup;
        public EventHandler exportGroup;

        /// <summary>
        /// Shared by the timer tick, which replaces it and loads into it, and the worker, which
        /// reads it and negates its latitudes in place.
        /// </summary>
        private parsedData trackmapData;
        private Melmevo.FileRoutines.FileRoutines trackmapFile;
        private BackgroundWorker CreateTrackMap;
        private DispatcherTimer TrackPreviewDelayTimer;

        public elementsTabPage()
        {
            this.InitializeComponent();
            trackmapData = new parsedData();
            trackmapFile = new Melmevo.FileRoutines.FileRoutines();
            // Load selections are cleared first and then only latitude, longitude and satellites
            // are picked, the three channels the projection reads.
            trackmapData.DeSelectLoadAll();

            trackmapData.LatitudeLoad = true;
            trackmapData.LongitudeLoad = true;
            trackmapData.SatellitesLoad = true;

            trackmapFile.FileStatusComplete += trackmapFile_FileStatusComplete;
            trackmapPreview.PropertyChanged += trackmapPreview_PropertyChanged;
            CreateTrackMap = new BackgroundWorker();
            CreateTrackMap.DoWork += CreateTrackMap_DoWork;
            CreateTrackMap.RunWorkerCompleted += CreateTrackMap_RunWorkerCompleted;
            // DoWork checks for cancellation once per sample in its first pass; without this flag
            // CancelAsync would throw.
            CreateTrackMap.WorkerSupportsCancellation = true;
            TrackPreviewDelayTimer = new DispatcherTimer();
            TrackPreviewDelayTimer.Tick += TrackPreviewDelayTimer_Tick;
        }

        /// <summary>
        /// Runs off the UI thread. A first pass counts the usable samples and finds their bounding
        /// box. A second pass fills an array of exactly that many points, each measured from the
        /// box's minimum corner. If either position list is null or empty, Result is never set.
        /// </summary>
        private void CreateTrackMap_DoWork(object sender, DoWorkEventArgs e)
        {
            SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

            if (trackmapData.LatitudeY_minutes != null && trackmapData.LatitudeY_minutes.Count > 0
                && trackmapData.LongitudeX_minutes != null && trackmapData.LongitudeX_minutes.Count > 0)
            {
                // Latitude is negated so Y grows downward like screen coordinates; min and max
                // are taken from the samples that pass the filter only.
                System.Windows.Point min = new System.Windows.Point(double.MaxValue, double.MaxValue);
                System.Windows.Point max = new System.Windows.Point(double.MinValue, double.MinValue);

                int count = 0;
                int checkValues = 0;
                // With satellite data, that list's length sets how many samples are read, and a
                // sample counts only with at least 4 satellites (3 is skipped, 4 is kept). Without
                // satellite data, every latitude sample counts.
                if (trackmapData.Satellites!=null)
                {
                    checkValues = trackmapData.Satellites.Count;
                }
                else
                {
                    checkValues = trackmapData.LatitudeY_minutes.Count;
                }

                for (int i = 0; i < checkValues; i++)
                {
                    // A cancelled run sets count to 0, which falls through to a null Result, so no
                    // preview is drawn.
                    if (CreateTrackMap.CancellationPending)
                    {
                        count = 0;
                        break;
                    }

                        trackmapData.LatitudeY_minutes[i] = (latitude)((double)trackmapData.LatitudeY_minutes[i] * -1);

                        bool enabled;
                        if (trackmapData.Satellites != null)
                        {
                            enabled = ((byte)trackmapData.Satellites[i] >= 4) ? true : false;
                        }
                        else
                        {
                            enabled = true;
                        }

                        if (enabled)
                        {
                            count++;

                            if (trackmapData.LongitudeX_minutes[i] < min.X) min.X = (double)trackmapData.LongitudeX_minutes[i];
                            if (trackmapData.LongitudeX_minutes[i] > max.X) max.X = (double)trackmapData.LongitudeX_minutes[i];
                            if (trackmapData.LatitudeY_minutes[i] < min.Y) min.Y = (double)trackmapData.LatitudeY_minutes[i];
                            if (trackmapData.LatitudeY_minutes[i] > max.Y) max.Y = (double)trackmapData.LatitudeY_minutes[i];
                        }
                }
                if (count > 0)
                {
                    // The base point is the box's minimum corner, with its latitude negated back
                    // to the stored sign. Worked example: longitudes 10 to 12 give xsize = 2 ×
                    // LongRatio × 1853. Negated latitudes −51.5 to −51.4 give minDistance = 103 ×
                    // 1853 and maxDistance = 102.9 × 1853, so ysize = 0.1 × 1853 = 185.3.
                    basePoint basePoint = new basePoint();
                    basePoint.LongitudeX = (longitude)min.X;
                    basePoint.LatitudeY = (latitude)(-min.Y);
                    basePoint.LongRatio = TrackMap.CalculateRatio(basePoint.LongitudeX, basePoint.LatitudeY);
                    double minDistance = ((basePoint.LongitudeX - min.X) * basePoint.LongRatio) * 1853;
                    double maxDistance = ((basePoint.LongitudeX - max.X) * basePoint.LongRatio) * 1853;
                    double xsize = Math.Abs(maxDistance - minDistance);
                    minDistance = ((basePoint.LatitudeY - min.Y) * 1853);
                    maxDistance = ((basePoint.LatitudeY - max.Y) * 1853);
                    double ysize = Math.Abs(maxDistance - minDistance);
                    System.Windows.Point size = new System.Windows.Point(xsize, ysize);

                    // The second pass must apply the same satellite test, or the points would not
                    // fill tempPix exactly. Because −basePoint.LatitudeY equals min.Y, each
                    // coordinate is an absolute distance from the minimum corner. A sample at
                    // longitude 11 gets X = |(10 − 11) × LongRatio| × 1853.
                    System.Windows.Point[] tempPix = new System.Windows.Point[count];
                    count = 0;
                    for (int i = 0; i < checkValues; i++)
                    {

                    bool enabled;
                        if (trackmapData.Satellites != null)
                        {
                            enabled = ((byte)trackmapData.Satellites[i] >= 4) ? true : false;
                        }
                        else
                        {
                            enabled = true;
                        }
                        if (enabled)
                        {
                            tempPix[count].X = Math.Abs(((basePoint.LongitudeX - (double)trackmapData.LongitudeX_minutes[i]) * basePoint.LongRatio) * 1853);
                            tempPix[count].Y = Math.Abs(((-basePoint.LatitudeY - (double)trackmapData.LatitudeY_minutes[i])) * 1853);
                            count++;
                        }
                    }
                    e.Result = new MainWindow.TrackMapPreviewResults(size, 0, tempPix);
                }
                else
                {
                    e.Result = null;
                }
            }
        }

        

        /// <summary>
        /// Runs on the UI thread, so the result can go straight to SceneProperties. A null Result
        /// (cancelled, no usable samples, or no position data) leaves the cleared preview empty.
        /// </summary>
        private void CreateTrackMap_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                currentSceneProperties.GenerateTrackmapPreview((MainWindow.TrackMapPreviewResults)e.Result);
            }
        }

        /// <summary>
        /// Fires only once per pause, because it stops itself at once. Any file load and any
        /// running projection are cancelled and waited out with WaitForPriority before trackmapData
        /// is replaced. This keeps neither of them working on the old or the new data.
        /// </summary>
        private void TrackPreviewDelayTimer_Tick(object sender, EventArgs e)
        {
            TrackPreviewDelayTimer.Stop();

            if (trackmapFile.IsBusy)
            {
                trackmapFile.CancelFileLoad();
            }

            while (trackmapFile.IsBusy)
            {
                HelperFunctions.WaitForPriority();
            }

            SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            string CIRFileFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Melmevo\CIR Files");
            // Path is CommonApplicationData\Melmevo\CIR Files\<country>\<circuit>.CIR.
            CIRFileFolder = Path.Combine(CIRFileFolder, currentSceneProperties.SelectedCountry.Name);
            CIRFileFolder = Path.Combine(CIRFileFolder, trackmapPreview.LivePreviewItem + ".CIR");
            // The old preview is cleared even when no .CIR file exists, so a circuit without one
            // shows no image.
            currentSceneProperties.TrackmapPreviewImage = null;
            if (File.Exists(CIRFileFolder))
            {
                if (CreateTrackMap.IsBusy)
                {
                    CreateTrackMap.CancelAsync();
                }

                while (CreateTrackMap.IsBusy)
                {
                    HelperFunctions.WaitForPriority();
                }
                trackmapData = new parsedData();
                trackmapData.DeSelectLoadAll();

                trackmapData.LatitudeLoad = true;
                trackmapData.LongitudeLoad = true;
                trackmapData.SatellitesLoad = true;

                // The worker is not started here. trackmapFile_FileStatusComplete starts it once
                // the load reports OK.
                trackmapFile.LoadMelmevoDataFile(trackmapData, CIRFileFolder);

                // Circuits and CircuitLengths are read as parallel lists: the length at the
                // matching index is used. When no circuit matches, the previous length stays.
                for (int i = 0; i < currentSceneProperties.SelectedCountry.Circuits.Count; i++)
                {
                    if (string.Equals(currentSceneProperties.SelectedCountry.Circuits[i], trackmapPreview.LivePreviewItem as string))
                    {
                        currentSceneProperties.TrackmapPreviewLength = currentSceneProperties.SelectedCountry.CircuitLengths[i];
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only a real change of item restarts the timer. Moving across several circuits within 250
        /// ms therefore loads just the last one. The image is cleared straight away so that a stale
        /// preview is not shown while the timer waits.
        /// </summary>
        private void trackmapPreview_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LivePreviewItem" && (trackmapPreview.LivePreviewItem as string) != (trackmapPreview.OldLivePreviewItem as string))
            {
            SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                currentSceneProperties.TrackmapPreviewImage = null;
                TrackPreviewDelayTimer.Stop();
                TrackPreviewDelayTimer.Interval = TimeSpan.FromMilliseconds(250);
                TrackPreviewDelayTimer.Start();
            }
        }



        /// <summary>
        /// Any result other than OK leaves the worker idle and the preview empty. RunWorkerAsync
        /// throws while the worker is still busy, so a running projection is cancelled and waited
        /// out first.
        /// </summary>
        private void trackmapFile_FileStatusComplete(object sender, FileStatusCompleteEventArgs e)
        {
            FileInformation details = e.Info;

            if (details.Result == FileStatus.OK)
            {

                SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

                if (CreateTrackMap.IsBusy)
                {
                    CreateTrackMap.CancelAsync();
                }

                while (CreateTrackMap.IsBusy)
                {
                    HelperFunctions.WaitForPriority();
                }

                if (trackmapData != null)
                {
                    CreateTrackMap.RunWorkerAsync(e.Info.File.FullName);
                }
            }

        }

        /// <summary>
        /// Does nothing unless elementSelected has a subscriber. For the picture-in-picture element
        /// type, a double-click creates a new element instead of selecting one. Otherwise the Uri
        /// held in the Tag of the image under the pointer is reported; a double-click off any image
        /// is ignored.
        /// </summary>
        private void elementThumbNailViewer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (elementSelected != null)
            {
                Image temp = null;

                SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

                if (currentSceneProperties.CurrentElementType == ElementType.PICTUREINPICTURES)
                {
                    newElement_Click(this, new RoutedEventArgs());
                }
                else if (HelperFunctions.CheckForMouseOverImage(this, e.GetPosition(this), ref temp))
                {
                    elementSelected(this, new elementSelectedEventArgs((Uri)temp.Tag));
                }
            }
        }

        /// <summary>
        /// The Uri comes from the Tag of the image under the pointer. A right click that is not
        /// over an image, or one with no deleteElement subscriber, is ignored.
        /// </summary>
        private void elementThumbNailViewer_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image temp = null;
            if (HelperFunctions.CheckForMouseOverImage(this, e.GetPosition(this), ref temp) && deleteElement != null)
            {
                deleteElement(this, new elementSelectedEventArgs((Uri)temp.Tag));
            }
        }

        public bool IsDragging { get; private set; }

        /// <summary>
        /// A drag starts only while the left button is held over an image. IsDragging keeps a
        /// second drag from starting while one is under way.
        /// </summary>
        private void elementThumbNailViewer_MouseMove(object sender, MouseEventArgs e)
        {

            SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

            Image temp = null;
            if (e.LeftButton == MouseButtonState.Pressed && !this.IsDragging && HelperFunctions.CheckForMouseOverImage(this, e.GetPosition(this), ref temp))
            {
                 dragData data = new dragData((Uri)temp.Tag, dragDataType.Element);
                 StartDrag(e, data, temp);
            }

        }

        /// <summary>
        /// DoDragDrop blocks until the drop ends, so everything after it is cleanup. The floating
        /// window showing the image is destroyed and IsDragging is reset. Both handlers are removed
        /// so they do not pile up over repeated drags.
        /// </summary>
        private void StartDrag(MouseEventArgs e, dragData data, Image i)
        {

            GiveFeedbackEventHandler feedback = DragSource_GiveFeedback;

            this.GiveFeedback += feedback;
            QueryContinueDragEventHandler queryContinue = DragSource_QueryContinueDrag;
            this.QueryContinueDrag += queryContinue;
            this.IsDragging = true;

           DragDropHelper.CreateDragDropWindow(ref _dragdropWindow,i);
           DragDropHelper.UpdateWindowLocation(ref _dragdropWindow);

            DragDrop.DoDragDrop(i as DependencyObject, data, DragDropEffects.All);

            DragDropHelper.DestroyDragDropWindow(ref _dragdropWindow);

            this.IsDragging = false;

            this.GiveFeedback -= feedback;
            this.QueryContinueDrag -= queryContinue;

        }

        private Window _dragdropWindow;

        /// <summary>
        /// Turning off the default cursors and marking the event handled keeps the system drag
        /// cursors from showing, which leaves the floating window as the drag's visual.
        /// </summary>
        void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = false;
            e.Handled = true;
        }

        /// <summary>
        /// Raised repeatedly while the drag lasts, so the floating window follows the pointer. The
        /// decision to continue or cancel is left unchanged.
        /// </summary>
        void DragSource_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
           DragDropHelper.UpdateWindowLocation(ref _dragdropWindow);
        }






        /// <summary>
        /// Called both by the button and by a double-click in picture-in-picture mode. The element
        /// is created with the current element type and the one-argument constructor's defaults.
        /// </summary>
        private void newElement_Click(object sender, RoutedEventArgs e)
        {

            if (createNewElement != null)
            {
                SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                createNewElement(this, new newElementEventArgs(currentSceneProperties.CurrentElementType));
            }
        }

        private void ImportElement_Click(object sender, RoutedEventArgs e)
        {

            if (importElement != null)
            {
                importElement(this, EventArgs.Empty);
            }
        }

        private void ExportElement_Click(object sender, RoutedEventArgs e)
        {

            if (exportElement != null)
            {
                exportElement(this, EventArgs.Empty);
            }
        }

        private void saveElement_Click(object sender, RoutedEventArgs e)
        {

            if (saveElement != null)
            {
                saveElement(this, EventArgs.Empty);
            }
        }

        private void CreateTrackmapPngImages_Click(object sender, RoutedEventArgs e)
        {
            CreateTrackmapPngImages();
        }

        /// <summary>
        /// Builds a .CFG track-map element for every circuit in every country, written to
        /// LocalApplicationData\Melmevo\DataBaseTrackmapFiles\&lt;country&gt;\TRACKMAPS. Runs on
        /// the UI thread and keeps it responsive through WaitForPriority.
        /// </summary>
        internal static void CreateTrackmapPngImages()
        {
            SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

            string CIRFileFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Melmevo\CIR Files");

            string countryFolder;
            string TrackmapFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), @"Melmevo\DataBaseTrackmapFiles");

            // TrackMapType.All lists every circuit of every country, not only those of the type
            // chosen in the tab.
            CircuitDatabase temp = new CircuitDatabase(TrackMapType.All);


            // The flag stays raised for the whole run and is lowered only after the last country.
            currentSceneProperties.GeneratingTrackmapDataBase = true;

            

            foreach (Country c in temp.Countries)//Go through each country
            {

                countryFolder = Path.Combine(CIRFileFolder, c.Name);

                foreach (string trackMapName in c.Circuits)//Go through each trackmap
                {
                    // A missing .CIR file shows a "File doesn't exist" message for that circuit,
                    // and the loop moves on to the next one.
                    if (File.Exists(Path.Combine(countryFolder, trackMapName + ".CIR")))
                    {
                        HelperFunctions.WaitForPriority();
                        TrackMap tempTM = new TrackMap(false, false, true);

                        tempTM.Colour = Colors.Orange;
                        tempTM.OutlineVisible = true;
                        tempTM.OutlineWidth = 2;
                        tempTM.OutlineColour = Colors.Orange;
                        HelperFunctions.WaitForPriority();

                        tempTM.LoadTrack(Path.Combine(countryFolder, trackMapName + ".CIR"));

                        // Loading is asynchronous, so this waits until it has ended, with a
                        // track or without.
                        while (tempTM.IsLoadingTrack)
                        {
                            HelperFunctions.WaitForPriority();
                        }

                        // A circuit whose track could not be built (the track map has said why)
                        // is not saved.
                        if (tempTM.positionInMetres == null)
                        {
                            continue;
                        }


                        // The track map is never placed in a window, so Measure and Arrange at its
                        // configured size give it a layout before it is saved.
                        tempTM.Measure(new System.Windows.Size(tempTM.Properties.Size.Width, tempTM.Properties.Size.Height));
                        tempTM.Arrange(new Rect(new System.Windows.Size(tempTM.Properties.Size.Width, tempTM.Properties.Size.Height)));

                        tempTM.InvalidateVisual();

                        HelperFunctions.WaitForPriority();

                        ElementFileRoutines saveElement = new ElementFileRoutines();

                        saveElement.SaveElement(tempTM, Path.Combine(Path.Combine(Path.Combine(TrackmapFolder, c.Name), "TRACKMAPS"), trackMapName + ".CFG"));


                        // Each save is waited out before the next circuit starts, so only one save
                        // runs at a time.
                        while (saveElement.IsBusy)
                        {
                            HelperFunctions.WaitForPriority();
                        }
                    }
                    else
                    {
                        ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], "File doesn't exist");
                    }


                    
                }
            }

            currentSceneProperties.GeneratingTrackmapDataBase = false;
            
            ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], "Done");
        }

        /// <summary>
        /// The clicked TextBlock's text is taken as the circuit name and stored as the selected
        /// circuit.
        /// </summary>
        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).SelectedCircuit = ((TextBlock)sender).Text;
        }

        private void TrackMapType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // The chosen item must be a TrackMapType value, as the cast requires.
            SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

            // The database is built again for the chosen type; the country list follows it, and
            // the country combo then drops its old choice, which empties the circuit list.
            currentSceneProperties.CircuitDatabase = new CircuitDatabase((TrackMapType)((ComboBox)sender).SelectedItem);
        }

    }
}
