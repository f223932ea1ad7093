/*
 * Holds the main window's view and editing handlers. It registers the named parameter-string lists
 * as application resources and keeps the zoom slider, scroll position and panel sizes in step with
 * the window. It draws grid and camera-division lines on the scene canvas, and turns key presses
 * into copy, paste, move, delete and transparency actions on scene elements. Most handlers fetch
 * the shared SceneProperties object from the "currentSceneProperties" application resource and act
 * on its ChildLayers, so that resource must exist before they run. SetupDataSources reads string
 * resources that must already be loaded, and it can run only once because each list is added under
 * a fixed key. Copying fills SceneProperties.ClipboardDataLinkedElements with clones rather than
 * using the system clipboard.
 */
namespace VideoVBOXSetup
{
    using Data_Linked_Elements;


    using Microsoft.Win32;


    using Melmevo.Information;
    using Melmevo.Maths;
    using Melmevo.Comms.LowLevel;

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;

    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Builds eight lists of display strings and publishes each under its own key, such as
        /// "GPSSources" or "ZephyrSources". Seven of them are filled by looking up localised
        /// strings in the application resources, and the last stays empty. A key missing from the
        /// resources gives null from the indexer, so a null entry is added rather than an exception
        /// raised. ResourceDictionary.Add throws when a key already exists, so a second call fails
        /// at the first publishing Add.
        /// </summary>
        private void SetupDataSources()
        {
            // setup GPS data source
            GPSSourceStrings myGpsSources = new GPSSourceStrings();
            // Entries keep the order of these Add calls, so inserting or reordering a line here
            // shifts the position of every later entry in the list.
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_Satellites"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_DgpsStatus"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_utcTime"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_Latitude"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_Longitude"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_Speed"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_SmoothedSpeed"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_Heading"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_Height"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_LongAcc"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_LatAcc"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_RadiusOfTurn"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_ElapsedTime"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_StationaryTime"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_TotalElapsedTime"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_VerticalSpeed"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_EngineTime"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_EngineDate"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_Distance"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_TotalDistance"]);
            myGpsSources.Add((string)Application.Current.Resources["GPSParameters_BearingToReference"]);
            // The list object itself is stored, so the filled list is what any later lookup of
            // "GPSSources" receives.
            Application.Current.Resources.Add("GPSSources", myGpsSources);

            // setup LapTiming data source
            LapTimingSourceStrings myLapTimingSources = new LapTimingSourceStrings();
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_currentlap"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_sessioncurrentlap"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_currentlapsprint"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_sessioncurrentlapsprint"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_currentlaptime"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_completedlaps"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_lastlaptime"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_bestlaptime"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_bestsessionlaptime"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_currentsplit"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_currentsplittime"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_currentsplit_lastsplittime"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_currentsplit_bestsplittime"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_lastsplit_lastsplittime"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_lastsplit_bestsplittime"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_currentspeed"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_lastsplit_minspeed"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_lastsplit_maxspeed"]);
            myLapTimingSources.Add((string)Application.Current.Resources["LapTimingParamters_lastsplit_avgspeed"]);
            Application.Current.Resources.Add("LapTimingSources", myLapTimingSources);

            // setup PredictiveLapTiming data source
            PredictiveLapTimingSourceStrings myPredictiveLapTimingSources = new PredictiveLapTimingSourceStrings();
            myPredictiveLapTimingSources.Add((string)Application.Current.Resources["PredictiveLapTimingParameters_ReferenceLapTime"]);
            myPredictiveLapTimingSources.Add((string)Application.Current.Resources["PredictiveLapTimingParameters_LapTime"]);
            myPredictiveLapTimingSources.Add((string)Application.Current.Resources["PredictiveLapTimingParameters_DeltaT"]);
            Application.Current.Resources.Add("PredictiveLapTimingSources", myPredictiveLapTimingSources);

            // setup DriftBox data source
            DriftBoxSourceStrings myDriftBoxSources = new DriftBoxSourceStrings();
            myDriftBoxSources.Add((string)Application.Current.Resources["DriftBoxParameters_Drift"]);
            myDriftBoxSources.Add((string)Application.Current.Resources["DriftBoxParameters_Score"]);
            Application.Current.Resources.Add("DriftBoxSources", myDriftBoxSources);

            // sextup VBOXHD Maths Channels setup data source
            VBoxHDMathsChannelSourceStrings myVBoxHDMathsChannelSources = new VBoxHDMathsChannelSourceStrings();
            myVBoxHDMathsChannelSources.Add((string)Application.Current.Resources["VBoxHDMathsChannelParameters_ComboG"]);
            myVBoxHDMathsChannelSources.Add((string)Application.Current.Resources["VBoxHDMathsChannelParameters_GearRatioKmh"]);
            myVBoxHDMathsChannelSources.Add((string)Application.Current.Resources["VBoxHDMathsChannelParameters_GearRatioMph"]);
            Application.Current.Resources.Add("VBoxHDMathsChannelSources", myVBoxHDMathsChannelSources);

            // setup SysInfo
            SysInfoSourceStrings mySysInfoSources = new SysInfoSourceStrings();
            mySysInfoSources.Add((string)Application.Current.Resources["SysInfoParameters_FreeSpacePercent"]);
            mySysInfoSources.Add((string)Application.Current.Resources["SysInfoParameters_FreeSpace"]);
            mySysInfoSources.Add((string)Application.Current.Resources["SysInfoParameters_Capacity"]);
            mySysInfoSources.Add((string)Application.Current.Resources["SysInfoParameters_LogFileOpen"]);
            mySysInfoSources.Add((string)Application.Current.Resources["SysInfoParameters_IsLogging"]);
            mySysInfoSources.Add((string)Application.Current.Resources["SysInfoParameters_LoggingStopped"]);
            mySysInfoSources.Add((string)Application.Current.Resources["SysInfoParameters_MediaFull"]);
            mySysInfoSources.Add((string)Application.Current.Resources["SysInfoParameters_MediaAvailable"]);
            Application.Current.Resources.Add("SysInfoSources", mySysInfoSources);

            // setup Zephyr
            Zephyr3DataSources myZephyr3Sources = new Zephyr3DataSources();
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_EcgNoise"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_Temperature"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_EcgAmplitude"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_SystemConfidence"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_BatteryVoltage"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_DeviceTemperature"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_BatteryLevel"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_EcgWaveform"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_AccelerationX"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_AccelerationY"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_AccelerationZ"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_AccelerationPeak"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_PostureAngle"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_LinkQuality"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_SignalStrength"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_HeartRateInterval"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_HeartRateIntervalVariation"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_HeartRateConfidence"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_HeartRate"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_BreathingWaveform"]);
            myZephyr3Sources.Add((string)Application.Current.Resources["Zephyr3Parameters_BreathingRate"]);
            Application.Current.Resources.Add("ZephyrSources", myZephyr3Sources);

            // Registered with no entries under "UserSources"; nothing in this method adds to it.
            UserSourceStrings myUserSources = new UserSourceStrings();
            Application.Current.Resources.Add("UserSources", myUserSources);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Moves the zoom slider by exactly one unit per wheel event, whatever the size of Delta,
        /// and clamps at the slider's ends. Example: with Value 9.5 and Maximum 10, 10.5 is not
        /// below 10, so Value is set to 10 rather than stepping past it.
        /// </summary>
        private void mainViewWindow_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A Delta of zero matches neither branch and leaves the slider unchanged.
            if (e.Delta > 0)
            {
                if((zoomSlider.Value + 1) < zoomSlider.Maximum)
                {
                    zoomSlider.Value += 1;
                }
                else
                {
                    zoomSlider.Value = zoomSlider.Maximum;
                }
            }
            else if(e.Delta < 0)
            {
                if((zoomSlider.Value - 1) > zoomSlider.Minimum)
                {
                    zoomSlider.Value -= 1;
                }
                else
                {
                    zoomSlider.Value = zoomSlider.Minimum;
                }
            }
        }

        /// <summary>
        /// Selection changes that arrive while ScenesTabPage is still null show nothing; otherwise
        /// only an information message is shown and no log rate is applied.
        /// </summary>
        private void LogRate_Changed(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (ScenesTabPage != null)
            {
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], "need to implement change of log rate");
            }
        }

        /// <summary>
        /// Shows the selected element's properties panel by adding it to the Elements tab grid, and
        /// removes it again on deselection; any other SelectionType value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void OnDLESelectionChange(object sender, DLESelectedEventArgs e)
        {
            switch(e.selectionType)
            {
                case SelectionType.selected:
                    ElementsTabPage.mainGrid.Children.Add(e.propertiesControl);
                    break;
                case SelectionType.deselected:
                    ElementsTabPage.mainGrid.Children.Remove(e.propertiesControl);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("OnDLESelectionChange has unknown SelectionType arguement");
            }
        }

        /// <summary>
        /// Recomputes panel limits from the window's current size, and is skipped while the window
        /// is minimised. Example: with ActualHeight 900, the scene list row may grow to 650 and the
        /// element list row to 575.
        /// </summary>
        private void mainForm_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.WindowState != WindowState.Minimized)
            {
                ScenesTabPage.sceneSelectionRow.MaxHeight = this.ActualHeight - 250;
                ElementsTabPage.elementSelectionRow.MaxHeight = this.ActualHeight - 325;
                // The view's group box gets whatever height is left once the status bar, menu,
                // upload/export panel, both sets of margins, the caption bar and two window
                // borders are taken off the window height.
                mainViewWindowGroupBox.Height = this.ActualHeight - MainStatusBar.ActualHeight
                                                                  - mainViewWindowGroupBox.Margin.Top
                                                                  - mainViewWindowGroupBox.Margin.Bottom
                                                                  - MainMenu.ActualHeight
                                                                  - MainMenu.Margin.Top
                                                                  - MainMenu.Margin.Bottom
                                                                  - UploadExportPanel.ActualHeight
                                                                  - SystemParameters.CaptionHeight
                                                                  - 2 * SystemParameters.BorderWidth;

                // need - 340 and accept that the main window view will not fill all the space avaliable.
                mainWindowColumn.MaxWidth = this.ActualWidth - 340;
            }
        }

        /// <summary>
        /// Scrolls so the selected element's centre sits in the middle of the viewport at the given
        /// zoom. Element positions are in unscaled canvas units, while ScrollViewer offsets are in
        /// scaled pixels. The viewport is therefore divided by the zoom to find the visible area in
        /// canvas units, and the resulting top-left corner is multiplied back by the zoom. Example:
        /// an element at (100, 50) sized 40x20 has centre (120, 60); at zoom 2 with a 400x300
        /// viewport the visible area is 200x150, giving offsets (120-100)*2 = 40 and (60-75)*2 =
        /// -30.
        /// </summary>
        private void ShowSelectedItem(double zoomLevel)
        {
            // With no canvas or no selected element, nothing scrolls.
            if (mainViewWindow != null && mainViewWindow.SelectedItem != null)
            {
                Point itemPosition = new Point(DataLinkedElement.GetLeft(mainViewWindow.SelectedItem),
                                               DataLinkedElement.GetTop(mainViewWindow.SelectedItem));

                Size itemSize = new Size(mainViewWindow.SelectedItem.Properties.Size.Width, mainViewWindow.SelectedItem.Properties.Size.Height);

                // Shifts from the element's top-left corner to its centre, so the centre rather
                // than the corner ends up mid-view.
                itemPosition = new Point(itemPosition.X + (itemSize.Width / 2), itemPosition.Y + (itemSize.Height / 2));

                Size viewSize = new Size(mainScrollViewer.ViewportWidth / zoomLevel, mainScrollViewer.ViewportHeight / zoomLevel);

                mainScrollViewer.ScrollToHorizontalOffset((itemPosition.X - (viewSize.Width / 2)) * zoomLevel);
                // A negative result, as in the vertical example above, is clamped to the start by
                // the ScrollViewer.
                mainScrollViewer.ScrollToVerticalOffset((itemPosition.Y - (viewSize.Height / 2)) * zoomLevel);
            }
        }

        /// <summary>
        /// Uses the new value carried by the event, so the recentring matches the zoom being
        /// applied.
        /// </summary>
        private void ZoomLevelChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
           ShowSelectedItem(e.NewValue);
        }

        /// <summary>
        /// Opens the About dialog modally with this window as owner, passing it the COM port and
        /// upload state members; the handler returns only after the dialog closes.
        /// </summary>
        private void About_Click(object sender, RoutedEventArgs e)
        {
            AboutBox.About aboutDialog = new AboutBox.About(ApplicationCOMPort, UploadingDownloading);
            aboutDialog.Owner = this;
            aboutDialog.ShowDialog();
        }

        /// <summary>
        /// Looks for the manual in a folder named after the current UI culture beside the
        /// executable, and falls back to "en-GB" when that folder is absent. If neither folder
        /// exists, docsPath is still a folder path rather than a file. File.Exists then returns
        /// false for it, and the "UnableToLocateManual" message is shown instead of starting
        /// anything.
        /// </summary>
        private void Manual_Click(object sender, RoutedEventArgs e)
        {
            FileInfo fi = new FileInfo(Assembly.GetExecutingAssembly().Location);
            string docsPath = System.IO.Path.Combine(fi.DirectoryName, Thread.CurrentThread.CurrentUICulture.Name);
            // Example: with UI culture "de-DE", the folder tried first is the executable's
            // directory plus "de-DE".
            if (!Directory.Exists(docsPath))
            {
                docsPath = System.IO.Path.Combine(fi.DirectoryName, "en-GB");
            }

            if (Directory.Exists(docsPath))
            {
                // The software manual items (main and broadcast menus) open the setup manual.
                // Every other sender opens the hardware manual.
                if (sender == this.softwareManual || sender == this.broadcastSoftwareManual)
                {
                    docsPath = System.IO.Path.Combine(docsPath, "VBHD_SetupSoftware_Manual.pdf");
                }
                else
                {
                    docsPath = System.IO.Path.Combine(docsPath, "VBHD_Hardware_Manual.pdf");
                }
            }

            if (File.Exists(docsPath))
            {
                Process.Start(docsPath);
            }
            else
            {
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["UnableToLocateManual"]);
            }
        }

        private void ResetMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ResetUserSettings();
        }

        /// <summary>
        /// Rebuilds every guide line on the scene canvas. It first removes every Line child,
        /// whatever drew it. It then inserts white grid lines at the front of the children, after
        /// the camera preview when that is first, so they sit beneath the scene elements. Finally
        /// it inserts thick red camera-division lines right after the grid block, above the grid
        /// but still beneath the elements. At equal ZIndex, children later in a Canvas collection
        /// draw over earlier ones, so stacking here is set purely by insertion position.
        /// </summary>
        private void DrawGrid()
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"] ;
            double x = 0;
            double y = 0;
            int i = 0;

            // The index advances only when nothing is removed, because removing a child shifts the
            // next one into the same index. Example: [Line, Image, Line] removes index 0, then
            // checks the Image now at 0, moves to 1 and removes the second Line, leaving [Image].
            while (i < mainViewWindow.Children.Count)
            {
                if (mainViewWindow.Children[i] is Line)
                {
                    mainViewWindow.Children.Remove(mainViewWindow.Children[i]);
                }
                else
                {
                    i++;
                }
            }

            int startIndex = 0;
            int currentChildIndex = 0;

            // make sure the grid lines are always behind all other elements excluding camera preview
            if (mainViewWindow.Children.Count > 0 && mainViewWindow.Children[0] == sceneProperties.CameraPreview)
            {
                // Index 0 stays with the camera preview, so the preview remains the bottom-most
                // child.
                startIndex = 1;
            }
            // currentChildIndex grows by one for each grid line, so after both loops it points
            // just past the grid block; with the grid hidden it equals startIndex.
            currentChildIndex = startIndex;

            if (sceneProperties.GridSettings.ShowGrid)
            {
                x = 0.5; //offset by 0.5 as the line positions are offset by the 0.5 pixel line thickness?
                // Vertical lines are placed at 0.5, 0.5 plus the spacing, and so on, while still
                // below the video width. Example: width 720 and spacing 20 give lines at 0.5,
                // 20.5, ..., 700.5, which is 36 lines.
                while (x < sceneProperties.Video.Width)
                {
                    Line newLine = new Line();
                    newLine.SetValue(Line.X1Property, x);
                    newLine.SetValue(Line.Y1Property, 0.0);
                    newLine.SetValue(Line.X2Property, x);
                    newLine.SetValue(Line.Y2Property, sceneProperties.Video.Height);
                    newLine.Stroke = new SolidColorBrush(Colors.White);
                    newLine.StrokeThickness = 1;
                    newLine.Focusable = false;
                    newLine.IsHitTestVisible = false;
                    newLine.Drop += DropImageOnMainWindow;
                    // Counts the grid lines inserted after the preview, so the red camera lines
                    // can be placed right after them.
                    currentChildIndex++;
                    // Each line is inserted at startIndex, ahead of the previous one, so the grid
                    // lines end up in reverse order but still stay together between the preview
                    // and the elements.
                    mainViewWindow.Children.Insert(startIndex, newLine);
                    x += sceneProperties.GridSettings.GridSpacing;
                }

                y = 0.5;
                // Horizontal lines follow the same rule against the video height; a height of 576
                // with spacing 20 gives 29 lines, from 0.5 to 560.5.
                while (y < sceneProperties.Video.Height)
                {
                    Line newLine = new Line();
                    newLine.SetValue(Line.X1Property, 0.0);
                    newLine.SetValue(Line.Y1Property, y);
                    newLine.SetValue(Line.X2Property, sceneProperties.Video.Width);
                    newLine.SetValue(Line.Y2Property, y);
                    newLine.Stroke = new SolidColorBrush(Colors.White);
                    newLine.StrokeThickness = 1;
                    newLine.Focusable = false;
                    newLine.IsHitTestVisible = false;
                    newLine.Drop += DropImageOnMainWindow;
                    currentChildIndex++;
                    mainViewWindow.Children.Insert(startIndex, newLine);
                    y += sceneProperties.GridSettings.GridSpacing;
                }
            }

            // as the user has no way to see where the quadrants are we will leave the lines always on in quadrant mode
            if (sceneProperties.CameraOptions.Mode == CameraModes.Quadrant)
            {
                // Quadrant mode draws one full-height and one full-width red line through the
                // centre of the video, for example at x = 360 and y = 288 for a 720x576 frame.
                x = sceneProperties.Video.Width / 2;
                y = sceneProperties.Video.Height / 2;
                // draw as many lines as needed, but draw them thicker and where needed
                // vertical line
                Line newLine = new Line();
                newLine.SetValue(Line.X1Property, x);
                newLine.SetValue(Line.Y1Property, 0.0);
                newLine.SetValue(Line.X2Property, x);
                newLine.SetValue(Line.Y2Property, sceneProperties.Video.Height);
                newLine.Stroke = new SolidColorBrush(Colors.Red);
                newLine.StrokeThickness = 3;
                newLine.Focusable = false;
                newLine.IsHitTestVisible = false;
                newLine.Drop += DropImageOnMainWindow;
                // Inserting at currentChildIndex puts the red lines after every grid line and
                // before the first scene element; the horizontal line inserted next at the same
                // index lands ahead of this one.
                mainViewWindow.Children.Insert(currentChildIndex, newLine);

                // horizontal line
                newLine = new Line();
                newLine.SetValue(Line.X1Property, 0.0);
                newLine.SetValue(Line.Y1Property, y);
                newLine.SetValue(Line.X2Property, sceneProperties.Video.Width);
                newLine.SetValue(Line.Y2Property, y);
                newLine.Stroke = new SolidColorBrush(Colors.Red);
                newLine.StrokeThickness = 3;
                newLine.Focusable = false;
                newLine.IsHitTestVisible = false;
                newLine.Drop += DropImageOnMainWindow;
                mainViewWindow.Children.Insert(currentChildIndex, newLine);
            }
            else if (sceneProperties.CameraOptions.Mode == CameraModes.Dual)
            {
                // In dual mode, each of the two camera locations gets a half-length horizontal
                // line and a half-length vertical line along the centre row and column, marking
                // the inner edges of that quarter. The coordinates are declared outside the loop.
                // A location matched by no case therefore reuses the previous pass's values, or
                // draws zero-length lines at the origin on the first pass.
                CameraLocations location;
                double x1 = 0, y1 = 0, x2 = 0, y2 = 0, x3 = 0, y3 = 0, x4 = 0, y4 = 0;
                for (i = 1; i <= 2; i++)
                {
                    if (i == 1)
                    {
                        location = sceneProperties.CameraOptions.Camera1Location;
                    }
                    else
                    {
                        location = sceneProperties.CameraOptions.Camera2Location;
                    }

                    switch (location)
                    {
                        // Example for TopLeft on a 720x576 frame: the horizontal line runs from
                        // (0, 288) to (360, 288) and the vertical line from (360, 288) up to (360,
                        // 0).
                        case CameraLocations.TopLeft:
                            x1 = 0.0;
                            x2 = sceneProperties.Video.Width / 2;
                            y1 = sceneProperties.Video.Height / 2;
                            y2 = sceneProperties.Video.Height / 2;

                            x3 = sceneProperties.Video.Width / 2;
                            x4 = sceneProperties.Video.Width / 2;
                            y3 = sceneProperties.Video.Height / 2;
                            y4 = 0.0;
                            break;

                        case CameraLocations.TopRight:
                            x1 = sceneProperties.Video.Width / 2;
                            x2 = sceneProperties.Video.Width;
                            y1 = sceneProperties.Video.Height / 2;
                            y2 = sceneProperties.Video.Height / 2;

                            x3 = sceneProperties.Video.Width / 2;
                            x4 = sceneProperties.Video.Width / 2;
                            y3 = sceneProperties.Video.Height / 2;
                            y4 = 0.0;
                            break;

                        // The bottom cases run the vertical line from the frame's bottom edge up
                        // to its centre, where the top cases run it from the centre to the top
                        // edge.
                        case CameraLocations.BottomLeft:
                            x1 = 0.0;
                            x2 = sceneProperties.Video.Width / 2;
                            y1 = sceneProperties.Video.Height / 2;
                            y2 = sceneProperties.Video.Height / 2;

                            x3 = sceneProperties.Video.Width / 2;
                            x4 = sceneProperties.Video.Width / 2;
                            y3 = sceneProperties.Video.Height;
                            y4 = sceneProperties.Video.Height / 2;
                            break;

                        case CameraLocations.BottomRight:
                            x1 = sceneProperties.Video.Width / 2;
                            x2 = sceneProperties.Video.Width;
                            y1 = sceneProperties.Video.Height / 2;
                            y2 = sceneProperties.Video.Height / 2;

                            x3 = sceneProperties.Video.Width / 2;
                            x4 = sceneProperties.Video.Width / 2;
                            y3 = sceneProperties.Video.Height;
                            y4 = sceneProperties.Video.Height / 2;
                            break;
                    }

                    // horizontal line
                    Line horizontalLine = new Line();
                    horizontalLine.SetValue(Line.X1Property, x1);
                    horizontalLine.SetValue(Line.Y1Property, y1);
                    horizontalLine.SetValue(Line.X2Property, x2);
                    horizontalLine.SetValue(Line.Y2Property, y2);
                    horizontalLine.Stroke = new SolidColorBrush(Colors.Red);
                    horizontalLine.StrokeThickness = 3;
                    horizontalLine.Focusable = false;
                    horizontalLine.IsHitTestVisible = false;
                    horizontalLine.Drop += DropImageOnMainWindow;
                    // Uses the same insertion point as quadrant mode, so both cameras' lines stay
                    // between the grid and the scene elements.
                    mainViewWindow.Children.Insert(currentChildIndex, horizontalLine);

                    // vertical line
                    Line verticalLine = new Line();
                    verticalLine.SetValue(Line.X1Property, x3);
                    verticalLine.SetValue(Line.Y1Property, y3);
                    verticalLine.SetValue(Line.X2Property, x4);
                    verticalLine.SetValue(Line.Y2Property, y4);
                    verticalLine.Stroke = new SolidColorBrush(Colors.Red);
                    verticalLine.StrokeThickness = 3;
                    verticalLine.Focusable = false;
                    verticalLine.IsHitTestVisible = false;
                    verticalLine.Drop += DropImageOnMainWindow;
                    mainViewWindow.Children.Insert(currentChildIndex, verticalLine);
                }
            }
        }

        /// <summary>
        /// The preview is removed from the canvas only when it is the first child, the position
        /// DrawGrid reserves for it; its UriSource value is cleared in either case.
        /// </summary>
        private void ClearCameraPreview_Click(object sender, RoutedEventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            if (mainViewWindow.Children.Count > 0 && mainViewWindow.Children[0] == sceneProperties.CameraPreview)
            {
                mainViewWindow.Children.Remove(sceneProperties.CameraPreview);
            }

            sceneProperties.CameraPreview.ClearValue(BitmapImage.UriSourceProperty);
        }

        /// <summary>
        /// The menu item's Tag supplies the language string, which is stored and saved before the
        /// window closes with RestartRequired set to true. A Tag that is not a string makes the
        /// cast throw before anything is saved.
        /// </summary>
        private void Language_Click(object sender, RoutedEventArgs e)
        {
            userSettings.Language = (string)((MenuItem)sender).Tag;
            userSettings.Save();
            RestartRequired = true;
            Close();
        }

        /// <summary>
        /// Runs on the tunnelling preview pass, ahead of the canvas's own key handling, and does
        /// nothing while the scene is busy. Arrow keys are passed to MoveElementViaKeyPress only
        /// for the first child found in the rubber-band selection group, and its return value
        /// decides whether the key is marked handled.
        /// </summary>
        private void mainViewWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            if (!sceneProperties.SceneBusy)
            {
                // check for CTRL+V so the canvas in SceneDesigner does not intercept that key press as pasting into the Scene is now done from the menu
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && (e.Key == Key.V))
                {
                    // Any data on the Windows clipboard is discarded on every Ctrl+V, not only
                    // scene data; the bitwise test also matches Ctrl held together with Shift or
                    // Alt.
                    Clipboard.Clear();
                }

                if ((e.Key == Key.Left) || (e.Key == Key.Right) || (e.Key == Key.Up) || (e.Key == Key.Down))
                {
                    foreach (ChildLayer childLayer in sceneProperties.ChildLayers)
                    {
                        if (childLayer.Child.Properties.GroupName == "RubberBandSelectionGroup")
                        {
                            e.Handled = DataLinkedElement.MoveElementViaKeyPress(childLayer.Child, e);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releasing Space turns ShowTransparency off on every child layer, undoing what the
        /// key-down handler set while Space was held. Delete removes the first rubber-band member
        /// whose visual parent is a SceneDesigner; members with another parent are passed over and
        /// the search continues.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            if (!sceneProperties.SceneBusy)
            {
                if (e.Key == Key.Space)
                {
                    foreach (ChildLayer childLayer in sceneProperties.ChildLayers) 
                    {
                        childLayer.Child.Properties.ShowTransparency = false;
                    }
                }
                else if (e.Key == Key.Delete)
                {
                    foreach (ChildLayer childLayer in sceneProperties.ChildLayers)
                    {
                        if (childLayer.Child.Properties.GroupName == "RubberBandSelectionGroup")
                        {
                            // The as-cast yields null when the parent is not a SceneDesigner,
                            // which keeps the loop running instead of breaking.
                            SceneDesigner s = VisualTreeHelper.GetParent(childLayer.Child) as SceneDesigner;
                            if (s != null)
                            {
                                s.DeleteElement(childLayer.Child);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Auto-repeated key-downs are ignored, so holding Ctrl+V pastes once and holding Space
        /// sets transparency once. Ctrl+V goes to PasteElement_Click and Ctrl+C to OnCopyElement,
        /// and both mark the key handled. As in the preview handler, extra modifiers held with Ctrl
        /// still match.
        /// </summary>
        private void mainViewWindow_KeyDown(object sender, KeyEventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            if (!sceneProperties.SceneBusy)
            {
                if (!e.IsRepeat)
                {
                    if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        if (e.Key == Key.V)
                        {
                            PasteElement_Click(this, new RoutedEventArgs());
                            e.Handled = true;
                        }
                        else if (e.Key == Key.C)
                        {
                            OnCopyElement(null, EventArgs.Empty);
                            e.Handled = true;
                        }
                    }

                    if (e.Key == Key.Space)
                    {
                        foreach (ChildLayer childLayer in sceneProperties.ChildLayers)
                        {
                            childLayer.Child.Properties.ShowTransparency = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records the current scroll offset in the shared SceneProperties on every scroll change.
        /// </summary>
        private void mainScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            sceneProperties.ScrollOffset = new Point(e.HorizontalOffset, e.VerticalOffset);
        }

        /// <summary>
        /// Layer images are refreshed only while the Layers tab exists and is selected, so
        /// selection changes on other tabs skip the work.
        /// </summary>
        private void browser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((LayerTabItem != null) && LayerTabItem.IsSelected)
            {
                LayersTabPage.RequestUpdateImages();
            }
        }

        /// <summary>
        /// Called when a data linked element triggers its copy event.
        /// </summary>
        /// <param name="sender">
        /// The DataLinkedElement triggering a copy.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void OnCopyElement(object sender, EventArgs e)
        {
            // Clears the scene's clipboard list and refills it with clones, never with the scene's
            // own children. With a selected element that has no group name, only that element is
            // copied. If it belongs to the rubber-band group, all members of that group are copied
            // without asking. For any other group the user is asked, and the answer chooses
            // between the whole group and the selected element alone. With no selected element,
            // every member of the rubber-band group is copied.
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

            // Prepare the microinputs as we look through all the selected items.
            // This will also happen when we press save but this will be quicker.
            sceneProperties.UnitConfig.UsinguIM = false;
            // UsinguIM is first reset to false, then set true as soon as one micro input has Log
            // set, so it reflects the current channels before anything is copied.
            foreach (MIM01Channel microinput in sceneProperties.CAN.MicroInputs)
            {
                if (microinput.Log)
                {
                    sceneProperties.UnitConfig.UsinguIM = true;
                    break;
                }
            }

            // make sure clipboard is empty first
            sceneProperties.ClipboardDataLinkedElements.Clear();

            if (sceneProperties.SelectedDataLinkedElement != null)
            {
                bool copyElementsFromGroup = true;
                if (sceneProperties.SelectedDataLinkedElement.Properties.GroupName != string.Empty)
                {
                    if (!string.Equals(sceneProperties.SelectedDataLinkedElement.Properties.GroupName, "RubberBandSelectionGroup"))
                    {
                        copyElementsFromGroup = ((InformationMessage)Application.Current.Resources["InformationMessage"]).InputQuery((string)Application.Current.Resources["Confirmation"], (string)Application.Current.Resources["CopyElementGroup"], false, InformationMessageButton.YesNo);
                        // A false answer stores only the selected element; copyElementsFromGroup
                        // then stays false, so the group loop below is skipped.
                        if (!copyElementsFromGroup)
                        {
                            sceneProperties.ClipboardDataLinkedElements.Add((DataLinkedElement)sceneProperties.SelectedDataLinkedElement.Clone());
                        }
                    }

                    if (copyElementsFromGroup)
                    {
                        // add all elements in this group to the clipboard
                        foreach (ChildLayer childLayer in sceneProperties.ChildLayers)
                        {
                            // Group members are found by equal GroupName across all ChildLayers,
                            // so the clipboard keeps the ChildLayers order.
                            if (childLayer.Child.Properties.GroupName == sceneProperties.SelectedDataLinkedElement.Properties.GroupName)
                            {
                                sceneProperties.ClipboardDataLinkedElements.Add((DataLinkedElement)childLayer.Child.Clone());
                            }
                        }
                    }
                }
                else
                {
                    // just copy the selected DLE to the clipboard
                    sceneProperties.ClipboardDataLinkedElements.Add((DataLinkedElement)sceneProperties.SelectedDataLinkedElement.Clone());
                }
            }
            else
            {
                // look through the all DLEs to see if any have RubberBandSelectionGroup and copy them to the clipboard
                foreach (ChildLayer childLayer in sceneProperties.ChildLayers)
                {
                    if (string.Equals(childLayer.Child.Properties.GroupName, "RubberBandSelectionGroup"))
                    {
                        sceneProperties.ClipboardDataLinkedElements.Add((DataLinkedElement)childLayer.Child.Clone());
                    }
                }
            }
        }

        /// <summary>
        /// Routes the element's paste event to PasteElement_Click with a fresh RoutedEventArgs, the
        /// same call that Ctrl+V makes in the key-down handler.
        /// </summary>
        private void OnPasteElement(object sender, EventArgs e)
        {
            PasteElement_Click(this, new RoutedEventArgs());
        }
    }
}
