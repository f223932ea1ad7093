namespace VideoVBOXSetup
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Xml;
    using Melmevo.Comms.ModuleLowLevel;
    using VideoVBOXSetup.Data_Linked_Elements;
    using VideoVBOXSetup.File_Routines;

    /// <summary>
    /// The main window's scene, element and unit jobs that its menus, tab pages and elements call.
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// The program's working folder, %LOCALAPPDATA%\Melmevo\VBHD.
        /// </summary>
        private static string ProgramDataFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melmevo\\VBHD"); }
        }

        /// <summary>
        /// The window icon: the placeholder image MainWindow/Icon.png.
        /// </summary>
        public static ImageSource SetIconImage()
        {
            return BitmapFrame.Create(new Uri("pack://application:,,,/MainWindow/Icon.png"));
        }

        /// <summary>
        /// Takes the unit's output picture into a new bitmap file in the temp folder, at the size of the scene's video.
        /// </summary>
        /// <param name="port">The unit's open port.</param>
        /// <returns>The bitmap file, or an empty string when the unit did not answer.</returns>
        public static string GetScreenShot(COMPort port)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            string file = NewTempFile("ScreenShot", ".bmp");
            try
            {
                port.GetScreenShot(file, (int)sceneProperties.Video.Width, (int)sceneProperties.Video.Height);
            }
            catch (Melmevo.Comms.LowLevel.CommPortException)
            {
                return string.Empty;
            }
            return file;
        }

        /// <summary>
        /// Replaces the scene with a blank one: no elements, the unit settings reset, no name. An unsaved scene is
        /// offered for saving first, and a Cancel keeps it.
        /// </summary>
        private void OnCreateNewScene(object sender, EventArgs e)
        {
            if (!checkForSceneSaved())
            {
                return;
            }
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            sceneProperties.LoadingScene = true;
            ElementFileRoutines.ClearScene();
            sceneProperties.MathsChannelSettings.Channels.Clear();
            sceneProperties.PerformanceTests.Tests.Clear();
            sceneProperties.LoadingScene = false;
            sceneProperties.Reset();
            DrawGrid();
        }

        /// <summary>
        /// Opens a scene of the theme library, named by its thumbnail (THEME\...\name_THUMBNAIL.PNG beside name.CFG),
        /// after offering to save the current one, and puts it at the top of the recent scenes.
        /// </summary>
        private void OnSceneSelected(object sender, sceneSelectedEventArgs e)
        {
            if (!checkForSceneSaved())
            {
                return;
            }
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            string thumbnail = e.imageURI.LocalPath;
            string sceneName = Path.GetFileName(thumbnail);
            sceneName = sceneName.Remove(sceneName.IndexOf("_THUMBNAIL", StringComparison.OrdinalIgnoreCase));
            FileInfo sceneFile = new FileInfo(Path.Combine(Path.GetDirectoryName(thumbnail), sceneName + ".CFG"));
            if (!sceneFile.Exists)
            {
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["UnableToLocateSceneCFGFile"] + Environment.NewLine + sceneFile.FullName);
                return;
            }

            // The recent list holds the thumbnails relative to %LOCALAPPDATA%, newest first, five at most.
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\";
            if (thumbnail.StartsWith(localAppData, StringComparison.OrdinalIgnoreCase))
            {
                string recentScene = thumbnail.Substring(localAppData.Length);
                sceneProperties.RecentSceneList.RemoveAll(scene => string.Equals(scene, recentScene, StringComparison.OrdinalIgnoreCase));
                sceneProperties.RecentSceneList.Insert(0, recentScene);
                if (sceneProperties.RecentSceneList.Count > 5)
                {
                    sceneProperties.RecentSceneList.RemoveRange(5, sceneProperties.RecentSceneList.Count - 5);
                }
            }

            // A library scene is not an archive, so it leaves no SceneFullName for the overlay to reuse.
            sceneProperties.SceneFullName = string.Empty;
            ElementFileRoutines elementRoutines = new ElementFileRoutines();
            elementRoutines.sceneLoaded += new EventHandler(OnSceneLoaded);
            elementRoutines.sceneLoaded += delegate(object s, EventArgs args) { sceneProperties.IsModified = false; };
            elementRoutines.newElementLoaded += new EventHandler<newElementEventArgs>(OnCreateNewElement);
            elementRoutines.LoadScene(sceneFile, sceneName, false);
        }

        /// <summary>
        /// After a scene or group has loaded: a scene imported from an archive (SceneFullName set) starts unmodified,
        /// a group added to the scene leaves it modified; the grid is redrawn for the scene's video format.
        /// </summary>
        private void OnSceneLoaded(object sender, EventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            if (!string.IsNullOrEmpty(sceneProperties.SceneFullName))
            {
                sceneProperties.IsModified = false;
            }
            DrawGrid();
        }

        /// <summary>
        /// Adds an element of the library, chosen on the Elements tab, at the top left of the visible part of the scene.
        /// </summary>
        private void OnElementSelected(object sender, elementSelectedEventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            OnElementSelected(sender, e, new Point(sceneProperties.ScrollOffset.X / sceneProperties.ZoomLevel, sceneProperties.ScrollOffset.Y / sceneProperties.ZoomLevel));
        }

        /// <summary>
        /// Adds an element of the library, named by its thumbnail (ROOT\TYPE\name\name_THUMBNAIL.PNG beside
        /// name.CFG), at a position of the scene; a group of the library (ROOT\GROUPED\name\graphicscfg) is added
        /// as an imported group is.
        /// </summary>
        private void OnElementSelected(object sender, elementSelectedEventArgs e, Point position)
        {
            FileInfo thumbnail = new FileInfo(e.imageURI.LocalPath);
            string name = thumbnail.Name.Remove(thumbnail.Name.IndexOf("_THUMBNAIL", StringComparison.OrdinalIgnoreCase));
            FileInfo elementFile = new FileInfo(Path.Combine(thumbnail.DirectoryName, name + ".CFG"));
            if (elementFile.Exists && string.Equals(thumbnail.Directory.Parent.Parent.Name, ElementType.GROUPED.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                ElementFileRoutines groupRoutines = new ElementFileRoutines();
                groupRoutines.sceneLoaded += new EventHandler(OnSceneLoaded);
                groupRoutines.newElementLoaded += new EventHandler<newElementEventArgs>(OnCreateNewElement);
                groupRoutines.LoadScene(elementFile, name, true);
                return;
            }
            ElementType type;
            bool typeKnown = Enum.TryParse(thumbnail.Directory.Parent.Name, true, out type) && Enum.IsDefined(typeof(ElementType), type);

            // A double bar graph is kept as name_LATACC.CFG and name_LONGACC.CFG, either of which will do.
            string elementFileWithoutExtension = Path.Combine(thumbnail.DirectoryName, name);
            bool elementFound = type == ElementType.DBLBAR ? File.Exists(elementFileWithoutExtension + "_LATACC.CFG") || File.Exists(elementFileWithoutExtension + "_LONGACC.CFG") : elementFile.Exists;
            if (!typeKnown || !elementFound)
            {
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["UnableToLocateElementCFGFile"] + Environment.NewLine + elementFile.FullName);
                return;
            }

            // The loaders take the folder above the type folder, as they do for an imported element.
            string rootDir = thumbnail.Directory.Parent.Parent.FullName + "\\";
            LoadElementFile(type, elementFile, rootDir, "\\DBLBAR\\\\" + name + "\\" + elementFile.Name, position);
        }

        /// <summary>
        /// Adds an element to the scene from its file through its type's loader. Paths in the file are relative to
        /// rootDir, and a double bar graph is named by doubleBarPath below it.
        /// </summary>
        /// <returns>False for a type that has no loader.</returns>
        private bool LoadElementFile(ElementType type, FileInfo elementFile, string rootDir, string doubleBarPath, Point position)
        {
            ElementFileRoutines elementRoutines = new ElementFileRoutines();
            elementRoutines.newElementLoaded += new EventHandler<newElementEventArgs>(OnCreateNewElement);
            switch (type)
            {
                case ElementType.STATICIMAGES:
                    elementRoutines.LoadStaticImage(elementFile, rootDir, position);
                    break;
                case ElementType.STATICLABELS:
                    elementRoutines.LoadStaticLabel(elementFile, rootDir, position);
                    break;
                case ElementType.TRACKMAPS:
                    elementRoutines.LoadTrackMap(elementFile, position);
                    break;
                case ElementType.AUTOTRACKMAPS:
                    elementRoutines.LoadAutoTrackMap(elementFile, position);
                    break;
                case ElementType.GAUGES:
                    elementRoutines.LoadGauge(elementFile, rootDir, position);
                    break;
                case ElementType.DBLBAR:
                    // The double bar loader takes a path relative to the root instead of a FileInfo.
                    elementRoutines.LoadDoubleBarGraph(rootDir, doubleBarPath, position);
                    break;
                case ElementType.BAR:
                    elementRoutines.LoadSingleBarGraph(elementFile, rootDir, position);
                    break;
                case ElementType.TEXT:
                    elementRoutines.LoadValueText(elementFile, rootDir, position);
                    break;
                case ElementType.GPLOT:
                    elementRoutines.LoadGPlot(elementFile, rootDir, position);
                    break;
                case ElementType.SIMPLESHAPES:
                    elementRoutines.LoadSimpleShape(elementFile, rootDir, position);
                    break;
                case ElementType.DISPRANGE:
                    elementRoutines.LoadDisplayRange(elementFile, rootDir, position);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes a scene of the theme library, after the user confirms.
        /// </summary>
        private void OnDeleteScene(object sender, sceneSelectedEventArgs e)
        {
            DeleteSceneOrElement(sender, Path.GetDirectoryName(e.imageURI.LocalPath), e.imageURI, ((Scenes)Application.Current.Resources["sceneThumbnailImages"]).List);
        }

        /// <summary>
        /// Deletes an element of the library, after the user confirms.
        /// </summary>
        private void OnDeleteElement(object sender, elementSelectedEventArgs e)
        {
            DeleteSceneOrElement(sender, Path.GetDirectoryName(e.imageURI.LocalPath), e.imageURI, ((Elements)Application.Current.Resources["elementThumbnailImages"]).List);
        }

        /// <summary>
        /// Adds a copy of each copied element to the scene, where the original stood. A second auto track map is refused.
        /// </summary>
        private void PasteElement_Click(object sender, RoutedEventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            foreach (DataLinkedElement copied in sceneProperties.ClipboardDataLinkedElements)
            {
                if (copied is AutoTrackMap && sceneProperties.ChildLayers.Any(layer => layer.Child is AutoTrackMap))
                {
                    ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["SceneContainsAutoTrackMap"]);
                    continue;
                }
                DataLinkedElement dle = (DataLinkedElement)copied.Clone();

                // The element is joined to the scene as OnCreateNewElement joins a new one. Each element type declares
                // its own DLESelectionChange event.
                dle.GetType().GetEvent("DLESelectionChange").AddEventHandler(dle, new EventHandler<DLESelectedEventArgs>(OnDLESelectionChange));
                mainViewWindow.Children.Add(dle);
                JoinElementToScene(dle);
                sceneProperties.ChildLayers.Insert(0, new ChildLayer(dle));
                dle.Configuring = false;
                sceneProperties.IsModified = true;
            }
        }

        /// <summary>
        /// Offers to save a modified scene that has elements before it is replaced (Yes saves it, No drops it).
        /// </summary>
        /// <returns>False when the user cancels or the scene is not saved; the scene must then stay.</returns>
        private bool checkForSceneSaved()
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            bool carryOn = true;
            if (sceneProperties.IsModified && CheckSceneHasElements())
            {
                // As on closing: the answer comes through the message's close event, so the dispatcher is pumped until it
                // has arrived, and after a Yes until the save has finished.
                bool waitingForResponse = true;
                EventHandler<InformationMessageCloseEventArgs> informationMessageClosed = delegate(object infoMessage, InformationMessageCloseEventArgs args)
                {
                    carryOn = args.Result.HasValue;
                    if (args.Result.HasValue && args.Result.Value)
                    {
                        if (new ElementFileRoutines().CheckSceneOK(mainViewWindow, null))
                        {
                            sceneProperties.ProgressValue = 0.01;
                            OnSaveScene(null, EventArgs.Empty);
                            while (sceneProperties.ProgressValue != 0 || sceneProperties.ProgressText != string.Empty)
                            {
                                HelperFunctions.WaitForPriority();
                            }
                            // A save cancelled in the name dialog leaves the scene modified.
                            carryOn = !sceneProperties.IsModified;
                        }
                        else
                        {
                            carryOn = false;
                        }
                    }
                    waitingForResponse = false;
                };
                if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                }
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["SceneNotSaved"], (string)Application.Current.Resources["SaveSceneQuery"], InformationMessageButton.YesNoCancel, informationMessageClosed);
                while (waitingForResponse)
                {
                    HelperFunctions.WaitForPriority();
                }
            }
            return carryOn;
        }

        /// <summary>
        /// Gives a new element the settings a file loader read for it (the extra data of its newElementEventArgs).
        /// </summary>
        /// <param name="dle">The element just made for the type.</param>
        /// <param name="type">The element's type.</param>
        /// <param name="extraData">The loader's ...ExtraData object for that type.</param>
        private void LoadExtraData(DataLinkedElement dle, ElementType type, object extraData)
        {
            switch (type)
            {
                case ElementType.GAUGES:
                    {
                        GaugeExtraData data = (GaugeExtraData)extraData;
                        Gauge gauge = (Gauge)dle;
                        SetCommonData(dle, data.Name, data.Group, data.location, data.background);
                        SetSource(dle, data.source);
                        gauge.Minimum = data.range.X;
                        gauge.Maximum = data.range.Y;
                        if (data.needle != null)
                        {
                            // rotation is the gauge's centre of rotation and needleRotation the needle's pivot, so the
                            // needle sits with its pivot on the centre.
                            Point pivot = data.needleRotation ?? new Point(0, 0);
                            Point centre = data.rotation ?? pivot;
                            gauge.AddNeedle(data.needle, new Point(centre.X - pivot.X, centre.Y - pivot.Y), data.needleRotation, false, false);
                            if (data.angle != null)
                            {
                                gauge.MainNeedle.MinimumAngle = data.angle.Value.X;
                                gauge.MainNeedle.MaximumAngle = data.angle.Value.Y;
                            }
                            gauge.MainNeedle.RotationDirection = data.rotationDirection;
                        }
                        break;
                    }
                case ElementType.DBLBAR:
                    {
                        DoubleBarGraphExtraData data = (DoubleBarGraphExtraData)extraData;
                        DoubleBarGraph graph = (DoubleBarGraph)dle;
                        SetCommonData(dle, data.Name, data.Group, data.location, data.background);
                        graph.VerticalFillDirection = data.verticalFillDirection;
                        SetDoubleBarData(graph.VerticalBar, data.verticalBar);
                        SetDoubleBarData(graph.HorizontalBar, data.horizontalBar);
                        break;
                    }
                case ElementType.BAR:
                    {
                        SingleBarGraphExtraData data = (SingleBarGraphExtraData)extraData;
                        SingleBarGraph graph = (SingleBarGraph)dle;
                        SetCommonData(dle, data.Name, data.group, data.location, data.background);
                        graph.Minimum = data.minimum;
                        graph.Maximum = data.maximum;
                        SetBarData(graph.Bar, data.bar);
                        SetSource(graph.Bar, data.source);
                        graph.Bar.IsElementEnabled = data.drawBar;
                        if (data.positionMarker != null)
                        {
                            graph.PositionMarker = new Marker(data.positionMarkerLocation ?? new Point(0, 0), data.positionMarker, graph.Properties.GroupName, false, false);
                        }
                        break;
                    }
                case ElementType.TRACKMAPS:
                    {
                        TrackMapExtraData data = (TrackMapExtraData)extraData;
                        TrackMap trackMap = (TrackMap)dle;
                        SetCommonData(dle, data.Name, data.Group, data.location, null);
                        SetSource(dle, data.source);
                        if (data.positionImage != null)
                        {
                            trackMap.PositionIndicator = data.positionImage;
                        }
                        trackMap.BasePoint = data.basepoint;
                        trackMap.Colour = data.colour;
                        trackMap.OutlineColour = data.outlineColour;
                        trackMap.OutlineVisible = data.outlineVisible;
                        trackMap.OutlineWidth = data.outlineWidth;
                        trackMap.MakeTransparent = data.transparent;
                        trackMap.ShowSplitPoints = data.showsplits;
                        trackMap.TrackSizeInMetres = data.trackSize;
                        trackMap.positionInMetres = data.positionInMetres;
                        if (data.background != null)
                        {
                            trackMap.SetBackgroundImage(data.background.LocalPath);
                        }
                        trackMap.Width = data.size.Width;
                        trackMap.Height = data.size.Height;
                        break;
                    }
                case ElementType.AUTOTRACKMAPS:
                    {
                        AutoTrackMapExtraData data = (AutoTrackMapExtraData)extraData;
                        SetCommonData(dle, data.Name, data.Group, data.location, null);
                        if (data.foreground != null)
                        {
                            ((AutoTrackMap)dle).PositionIndicator = data.foreground;
                        }
                        break;
                    }
                case ElementType.TEXT:
                    {
                        ValueTextExtraData data = (ValueTextExtraData)extraData;
                        ValueText text = (ValueText)dle;
                        SetCommonData(dle, data.Name, data.Group, data.location, data.background);
                        // SaveValueText writes the source's spaces as '|', so that LoadValueText keeps it whole.
                        SetSource(dle, data.source.Replace('|', ' '));
                        text.Font = data.fontfamily;
                        text.SizeOfFont = data.fontsize;
                        text.IsBold = data.isBold;
                        text.IsItalic = data.isItalic;
                        text.IsMonospaced = data.isMonoSpaced;
                        text.Colour = data.colour;
                        text.IntegerPlaces = data.integerPlaces;
                        text.DecimalPlaces = data.decimalPlaces;
                        text.PadCharacter = data.padCharacter;
                        text.Align = data.align;
                        text.IsAlwaysSigned = data.isSigned;
                        text.LatLongFormat = data.latLongFormat;
                        text.TimeFormat = data.timeFormat;
                        text.GPSTimeFormat = data.gpsTimeFormat;
                        text.GPSDateFormat = data.gpsDateFormat;
                        text.SecondaryDisplay = data.secondaryDisplay;
                        break;
                    }
                case ElementType.STATICLABELS:
                    {
                        StaticLabelExtraData data = (StaticLabelExtraData)extraData;
                        StaticLabel label = (StaticLabel)dle;
                        SetCommonData(dle, data.Name, data.Group, data.location, data.background);
                        label.DisplayString = data.text;
                        label.Font = data.fontfamily;
                        label.SizeOfFont = data.fontsize;
                        label.IsBold = data.isBold;
                        label.IsItalic = data.isItalic;
                        label.Colour = data.colour;
                        break;
                    }
                case ElementType.STATICIMAGES:
                    {
                        StaticImageExtraData data = (StaticImageExtraData)extraData;
                        SetCommonData(dle, data.Name, data.Group, data.location, data.background);
                        break;
                    }
                case ElementType.GPLOT:
                    {
                        GPlotExtraData data = (GPlotExtraData)extraData;
                        GPlot plot = (GPlot)dle;
                        SetCommonData(dle, data.Name, data.Group, data.location, data.background);
                        plot.XMinimum = data.xMinimum;
                        plot.XMaximum = data.xMaximum;
                        plot.YMinimum = data.yMinimum;
                        plot.YMaximum = data.yMaximum;
                        SetSource(dle, data.XSource);
                        ElementParameterTypes ySourceType;
                        object ySource;
                        if (ParseSourceText(data.YSource, out ySourceType, out ySource))
                        {
                            plot.YElementParameterType = ySourceType;
                            plot.SelectedYSource = ySource;
                        }
                        if (data.positionIndicator != null)
                        {
                            plot.PositionIndicator = data.positionIndicator;
                        }
                        plot.HorizontalFillDirection = data.HorizontalFillDirection;
                        plot.VerticalFillDirection = data.VerticalFillDirection;
                        if (data.size.HasValue)
                        {
                            plot.Width = data.size.Value.Width;
                            plot.Height = data.size.Value.Height;
                        }
                        break;
                    }
                case ElementType.SIMPLESHAPES:
                    {
                        SimpleShapeExtraData data = (SimpleShapeExtraData)extraData;
                        SimpleShape shape = (SimpleShape)dle;
                        SetCommonData(dle, data.Name, data.Group, data.location, null);
                        shape.Width = data.size.Width;
                        shape.Height = data.size.Height;
                        shape.Colour = data.Colour;
                        shape.Shape = data.Shape;
                        shape.AngleOfRotation = data.Rotation;
                        shape.LineThickness = data.LineThickness;
                        shape.LineDirection = data.LineDirection;
                        break;
                    }
                case ElementType.PICTUREINPICTURES:
                    {
                        PictureInPictureExtraData data = (PictureInPictureExtraData)extraData;
                        PictureInPicture pip = (PictureInPicture)dle;
                        pip.SetCameraNumber(data.cameraNumber);
                        DataLinkedElement.SetLeft(dle, data.location.X);
                        DataLinkedElement.SetTop(dle, data.location.Y);
                        pip.FlipHorizontal = data.FlipHorizontal;
                        pip.FlipVertical = data.FlipVertical;
                        // Set as Clone sets it, so no prompt or crop dialog is shown.
                        if (data.rect != null)
                        {
                            pip.SetIsCropped(true, data.rect.Value);
                        }
                        pip.Width = data.size.X;
                        pip.Height = data.size.Y;
                        break;
                    }
                case ElementType.DISPRANGE:
                    {
                        DisplayRangeExtraData data = (DisplayRangeExtraData)extraData;
                        DisplayRange range = (DisplayRange)dle;
                        SetCommonData(dle, data.Name, data.Group, data.location, data.background);
                        SetSource(dle, data.source);
                        range.Text.Font = data.fontfamily;
                        range.Text.SizeOfFont = data.fontsize;
                        range.Text.IsBold = data.isBold;
                        range.Text.IsItalic = data.isItalic;
                        range.Text.Colour = data.colour;
                        range.DefaultRange[0] = data.defaultRange.Clone(range);
                        range.Ranges.Clear();
                        foreach (DispRange dispRange in data.ranges)
                        {
                            range.Ranges.Add(dispRange.Clone(range));
                        }

                        // The file holds no image sizes: each image is shown at its own, as when it was chosen.
                        foreach (DispRange dispRange in range.DefaultRange.Concat(range.Ranges).Where(r => r.DispRangeType == DispRangeTypes.Image && !string.IsNullOrEmpty(r.ImageUri)))
                        {
                            BitmapImage image = new BitmapImage(new Uri(dispRange.ImageUri));
                            dispRange.ItemSize = new Size(image.PixelWidth, image.PixelHeight);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets what every element file holds: the name, the group, the background image (when there is one; the
        /// element takes its size) and the position.
        /// </summary>
        private static void SetCommonData(DataLinkedElement dle, string name, string group, Point location, Uri background)
        {
            dle.Properties.Name = name;
            dle.Properties.GroupName = group;
            if (background != null)
            {
                dle.SetBackgroundImage(background.LocalPath);
            }
            DataLinkedElement.SetLeft(dle, location.X);
            DataLinkedElement.SetTop(dle, location.Y);
        }

        /// <summary>
        /// Sets one axis of a double bar graph; an axis the file leaves out is hidden.
        /// </summary>
        private static void SetDoubleBarData(DoubleBar doubleBar, DoubleBarData data)
        {
            if (data == null)
            {
                doubleBar.IsElementEnabled = false;
                return;
            }
            doubleBar.Minimum = data.minimum;
            doubleBar.Maximum = data.maximum;
            SetBarData(doubleBar.PositiveBar, data.positiveBar);
            SetBarData(doubleBar.NegativeBar, data.negativeBar);
            SetSource(doubleBar.PositiveBar, data.Source);
        }

        /// <summary>
        /// Sets a bar's size, position, colour and fill direction.
        /// </summary>
        private static void SetBarData(BarGraph bar, SingleBarData data)
        {
            bar.Width = data.size.Width;
            bar.Height = data.size.Height;
            DataLinkedElement.SetLeft(bar, data.location.X);
            DataLinkedElement.SetTop(bar, data.location.Y);
            bar.Colour = data.colour;
            bar.FillDirection = data.fillDirection;
        }

        /// <summary>
        /// Gives an element the data source a file names; a text that names no source leaves the element's own.
        /// </summary>
        private static void SetSource(DataLinkedElement dle, string text)
        {
            ElementParameterTypes type;
            object source;
            if (ParseSourceText(text, out type, out source))
            {
                // The kind is set first: setting it clears the source.
                dle.ElementParameterType = type;
                dle.SelectedSource = source;
                if (type == ElementParameterTypes.PerformanceTests && dle is StaticLabel && text.Contains(" "))
                {
                    PerformanceTestDisplaySources display;
                    if (Enum.TryParse(text.Substring(text.IndexOf(' ') + 1), true, out display))
                    {
                        ((StaticLabel)dle).PerformanceTestDisplaySource = display;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the data source of a file's text, as SharedSaveRoutines.GetSourceString writes it: "GPS SPEED" (a
        /// kind and the name of its resource text), "USER name", "CAN SIGNALn" (a CAN input, or a logged module input
        /// numbered after them), "CANRAW SLOTn", "PERFTESTn ...". A lone resource name ("SPEED") is looked for in
        /// every kind. Any other text is matched, in any case, against the text of each maths channel of the scene.
        /// </summary>
        /// <returns>False when the text names no source.</returns>
        private static bool ParseSourceText(string text, out ElementParameterTypes type, out object source)
        {
            type = ElementParameterTypes.GPS;
            source = null;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            string kind = text.Contains(" ") ? text.Substring(0, text.IndexOf(' ')).ToUpperInvariant() : string.Empty;
            string name = text.Substring(kind.Length).Trim();
            int index;
            if (kind == "USER")
            {
                type = ElementParameterTypes.User;
                source = name;
            }
            else if (kind == "CAN" && name.StartsWith("SIGNAL", StringComparison.OrdinalIgnoreCase) && int.TryParse(name.Substring(6), out index))
            {
                if (index < sceneProperties.CAN.Inputs.Count)
                {
                    type = ElementParameterTypes.CAN;
                    source = sceneProperties.CAN.Inputs[index];
                }
                else
                {
                    // The logged MIM inputs, then the logged micro inputs, follow the CAN inputs.
                    int number = sceneProperties.CAN.Inputs.Count;
                    foreach (Melmevo.Comms.LowLevel.MIM01Channel channel in sceneProperties.CAN.MIM01Inputs.Concat(sceneProperties.CAN.MicroInputs))
                    {
                        if (channel.Log && number++ == index)
                        {
                            type = sceneProperties.CAN.MIM01Inputs.Contains(channel) ? ElementParameterTypes.MIM01 : ElementParameterTypes.Micro;
                            source = channel;
                            break;
                        }
                    }
                }
            }
            else if (kind == "CANRAW" && name.StartsWith("SLOT", StringComparison.OrdinalIgnoreCase) && int.TryParse(name.Substring(4), out index) && index < sceneProperties.CAN.Inputs.Count)
            {
                type = ElementParameterTypes.CAN;
                source = sceneProperties.CAN.Inputs[index];
            }
            else if (text.StartsWith("PERFTEST", StringComparison.OrdinalIgnoreCase) && int.TryParse(text.Substring(8).Split(' ')[0], out index) && index < sceneProperties.PerformanceTests.Tests.Count)
            {
                type = ElementParameterTypes.PerformanceTests;
                source = sceneProperties.PerformanceTests.Tests[index];
            }
            else
            {
                foreach (Tuple<string, ElementParameterTypes, string> sourceKind in SharedSaveRoutines.ResourceSourceKinds)
                {
                    if (kind == sourceKind.Item1 || kind.Length == 0)
                    {
                        source = SharedSaveRoutines.FindResourceText(sourceKind.Item3 + name);
                        if (source != null)
                        {
                            type = sourceKind.Item2;
                            break;
                        }
                    }
                }
            }
            if (source == null)
            {
                source = sceneProperties.MathsChannelSettings.Channels.FirstOrDefault(channel => string.Equals(SharedSaveRoutines.SourceToken(ElementParameterTypes.MathsChannel, channel), text, StringComparison.OrdinalIgnoreCase));
                type = ElementParameterTypes.MathsChannel;
            }
            return source != null;
        }

        /// <summary>
        /// Sends the scene and the unit's config files to the unit: the scene is saved for upload, packed into
        /// name.SCN and sent, with the config files beside it, through the port chosen as the start screen does.
        /// </summary>
        private void OnUploadScene(object sender, EventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            foreach (ChildLayer layer in sceneProperties.ChildLayers)
            {
                if (!ElementFileRoutines.IsElementOKToSave(layer.Child))
                {
                    return;
                }
            }
            if (!HelperFunctions.SelectMelmevoCOMPort(ApplicationCOMPort))
            {
                return;
            }
            UploadingDownloading = true;
            sceneProperties.SceneBusy = true;
            string uploadFolder = NewFolder("Upload");
            string sceneName = string.IsNullOrEmpty(sceneProperties.SceneName) ? "Scene" : sceneProperties.SceneName;
            ElementFileRoutines elementWriter = new ElementFileRoutines();
            elementWriter.SceneSaved += new EventHandler<SceneSavedEventArgs>(uploadScene_SceneSaved);
            elementWriter.SaveSceneForUpload(mainViewWindow, zoomSlider, Path.Combine(uploadFolder, sceneName + ".SCN"), string.Empty);
        }

        /// <summary>
        /// Packs the saved scene and sends it with the config files to the unit.
        /// </summary>
        private void uploadScene_SceneSaved(object sender, SceneSavedEventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            sceneProperties.ProgressText = (string)Application.Current.Resources["CompressingScene"];

            // As for an export, the packing is queued so the progress text is drawn before the UI thread is busy.
            Dispatcher.BeginInvoke(new Action(delegate
            {
                try
                {
                    Melmevo.Compression.ZipFolderUtil zipUtil = new Melmevo.Compression.ZipFolderUtil();
                    zipUtil.ProgressChanged += new EventHandler<Melmevo.Compression.ProgressChangedEventArgs>(unzip_ProgressChanged);
                    zipUtil.TarCompress(e.rootDir, e.exportFileName, Melmevo.Compression.TarCompressionMode.store, Melmevo.Compression.OnZipOutputExists.Overwrite, Melmevo.Compression.OnZipComplete.None);

                    // The unit gets the archive and, beside it, the config files written beside the scene's folders.
                    string unitFiles = Path.GetDirectoryName(e.exportFileName);
                    foreach (string configFile in Directory.GetFiles(e.rootDir, "*.CFG"))
                    {
                        File.Copy(configFile, Path.Combine(unitFiles, Path.GetFileName(configFile)));
                    }
                    sceneProperties.ProgressText = string.Empty;
                    if (SendToUnit(delegate { ApplicationCOMPort.UploadFiles(unitFiles); }))
                    {
                        sceneProperties.ProgressText = (string)Application.Current.Resources["SceneUploaded"];
                    }
                }
                finally
                {
                    sceneProperties.ProgressValue = 0;
                    sceneProperties.SceneBusy = false;
                    UploadingDownloading = false;
                }
            }));
        }

        /// <summary>
        /// Reads the unit's files into %LOCALAPPDATA%\Melmevo\VBHD\Unit Config and opens the scene the unit shows (or
        /// its first) as the current scene, after offering to save the current one.
        /// </summary>
        private void OnDownloadScene(object sender, EventArgs e)
        {
            if (!checkForSceneSaved() || !HelperFunctions.SelectMelmevoCOMPort(ApplicationCOMPort))
            {
                return;
            }
            string unitConfig = Path.Combine(ProgramDataFolder, "Unit Config");
            if (Directory.Exists(unitConfig))
            {
                Directory.Delete(unitConfig, true);
            }
            List<string> sceneNames = null;
            int sceneIndex = -1;
            UploadingDownloading = true;
            try
            {
                if (!SendToUnit(delegate
                    {
                        ApplicationCOMPort.DownloadFiles(unitConfig);
                        sceneNames = ApplicationCOMPort.GetSceneNames();
                        sceneIndex = ApplicationCOMPort.GetSceneIndex();
                    }))
                {
                    return;
                }
            }
            finally
            {
                UploadingDownloading = false;
            }
            if (sceneNames.Count == 0)
            {
                ShowUnitMessage((string)Application.Current.Resources["UnitNoScenes"]);
                return;
            }
            string sceneName = (sceneIndex >= 0 && sceneIndex < sceneNames.Count) ? sceneNames[sceneIndex] : sceneNames[0];
            ImportScene(Path.Combine(unitConfig, sceneName + ".SCN"), false);
        }

        /// <summary>
        /// Shows a frame of the unit's camera behind the scene, as the canvas's first child (the camera preview).
        /// </summary>
        private void OnGetCameraPreview(object sender, RoutedEventArgs e)
        {
            if (!HelperFunctions.SelectMelmevoCOMPort(ApplicationCOMPort))
            {
                return;
            }
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            string file = NewTempFile("CameraPreview", ".bmp");
            if (SendToUnit(delegate { ApplicationCOMPort.GetCameraFrame(file, (int)sceneProperties.Video.Width, (int)sceneProperties.Video.Height); }))
            {
                Image cameraPreview = sceneProperties.CameraPreview;
                cameraPreview.Source = new BitmapImage(new Uri(file));
                cameraPreview.Width = sceneProperties.Video.Width;
                cameraPreview.Height = sceneProperties.Video.Height;
                cameraPreview.Stretch = Stretch.Fill;
                if (!mainViewWindow.Children.Contains(cameraPreview))
                {
                    mainViewWindow.Children.Insert(0, cameraPreview);
                }
            }
        }

        /// <summary>
        /// Shows the unit's output picture in the output preview window; Refresh takes a new one.
        /// </summary>
        private void OnGetOutputPreview(object sender, EventArgs e)
        {
            if (!HelperFunctions.SelectMelmevoCOMPort(ApplicationCOMPort))
            {
                return;
            }
            string file = GetScreenShot(ApplicationCOMPort);
            if (file == string.Empty)
            {
                ShowNoUnitMessage();
                return;
            }
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            if (preview != null)
            {
                preview.Close();
            }
            OutputPreview outputPreview = new OutputPreview();
            preview = outputPreview;
            outputPreview.Owner = this;
            outputPreview.Title = (string)Application.Current.Resources["ApplicationTitle"];
            outputPreview.previewImage.Width = sceneProperties.Video.Width;
            outputPreview.previewImage.Height = sceneProperties.Video.Height;
            outputPreview.previewImage.Stretch = Stretch.Fill;
            outputPreview.BMP = new BitmapImage(new Uri(file));
            if (sceneProperties.GridSettings.ShowGrid)
            {
                outputPreview.DrawGrid(sceneProperties.GridSettings.GridSpacing);
            }
            outputPreview.refresh.Click += delegate(object s, RoutedEventArgs args)
            {
                string screenShot = GetScreenShot(ApplicationCOMPort);
                if (screenShot != string.Empty)
                {
                    outputPreview.BMP = new BitmapImage(new Uri(screenShot));
                }
            };
            outputPreview.ok.Click += delegate(object s, RoutedEventArgs args) { outputPreview.Close(); };
            outputPreview.cancel.Click += delegate(object s, RoutedEventArgs args) { outputPreview.Close(); };
            outputPreview.Closed += delegate(object s, EventArgs args)
            {
                if (preview == outputPreview)
                {
                    preview = null;
                }
            };
            outputPreview.Show();
        }

        /// <summary>
        /// Lists the names of the scenes on the unit.
        /// </summary>
        private void GetAllSceneNames_Click(object sender, RoutedEventArgs e)
        {
            List<string> sceneNames = null;
            if (HelperFunctions.SelectMelmevoCOMPort(ApplicationCOMPort) && SendToUnit(delegate { sceneNames = ApplicationCOMPort.GetSceneNames(); }))
            {
                ShowUnitMessage(sceneNames.Count == 0 ? (string)Application.Current.Resources["UnitNoScenes"] : (string)Application.Current.Resources["UnitSceneNames"] + Environment.NewLine + string.Join(Environment.NewLine, sceneNames));
            }
        }

        /// <summary>
        /// Shows how many scenes the unit holds.
        /// </summary>
        private void GetNumberOfScenes_Click(object sender, RoutedEventArgs e)
        {
            int numberOfScenes = 0;
            if (HelperFunctions.SelectMelmevoCOMPort(ApplicationCOMPort) && SendToUnit(delegate { numberOfScenes = ApplicationCOMPort.GetNumberOfScenes(); }))
            {
                ShowUnitMessage((string)Application.Current.Resources["UnitNumberOfScenes"] + " " + numberOfScenes.ToString());
            }
        }

        /// <summary>
        /// Shows the name of the scene the unit shows.
        /// </summary>
        private void GetSceneName_Click(object sender, RoutedEventArgs e)
        {
            int sceneIndex = -1;
            string sceneName = string.Empty;
            if (HelperFunctions.SelectMelmevoCOMPort(ApplicationCOMPort) && SendToUnit(delegate
                {
                    sceneIndex = ApplicationCOMPort.GetSceneIndex();
                    if (sceneIndex >= 0 && sceneIndex < ApplicationCOMPort.GetNumberOfScenes())
                    {
                        sceneName = ApplicationCOMPort.GetSceneName(sceneIndex);
                    }
                }))
            {
                ShowUnitMessage(sceneName == string.Empty ? (string)Application.Current.Resources["UnitNoSceneSelected"] : (string)Application.Current.Resources["UnitSceneName"] + " " + sceneIndex.ToString() + " - " + sceneName);
            }
        }

        /// <summary>
        /// Asks for a scene index and makes the unit show that scene.
        /// </summary>
        private void SetSceneIndex_Click(object sender, RoutedEventArgs e)
        {
            if (!HelperFunctions.SelectMelmevoCOMPort(ApplicationCOMPort))
            {
                return;
            }
            InputQueryDialog query = new InputQueryDialog();
            query.Owner = this;
            query.Title = (string)Application.Current.Resources["ApplicationTitle"];
            query.labeledit.LabelText = (string)Application.Current.Resources["UnitSceneIndexQuery"];
            if (query.ShowDialog() == true)
            {
                int sceneIndex = query.WholeValue;
                string sceneName = string.Empty;
                if (SendToUnit(delegate
                    {
                        if (sceneIndex >= 0 && sceneIndex < ApplicationCOMPort.GetNumberOfScenes())
                        {
                            ApplicationCOMPort.SetSceneIndex(sceneIndex);
                            sceneName = ApplicationCOMPort.GetSceneName(sceneIndex);
                        }
                    }))
                {
                    ShowUnitMessage(sceneName == string.Empty ? (string)Application.Current.Resources["UnitNoSceneAtIndex"] + " " + sceneIndex.ToString() : (string)Application.Current.Resources["UnitSceneName"] + " " + sceneIndex.ToString() + " - " + sceneName);
                }
            }
        }

        /// <summary>
        /// Writes the VBOX HD camera settings into a file and sends it to the unit.
        /// </summary>
        private void OnUploadBroadCastCameraSettings(object sender, RoutedEventArgs e)
        {
            if (!HelperFunctions.SelectMelmevoCOMPort(ApplicationCOMPort))
            {
                return;
            }
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            string folder = NewFolder("CameraSettings");
            sceneProperties.VBoxHD.SaveSettings(folder, sceneProperties);
            UploadingDownloading = true;
            try
            {
                if (SendToUnit(delegate
                    {
                        foreach (string file in Directory.GetFiles(folder))
                        {
                            ApplicationCOMPort.UploadBroadcastCameraSettings(file);
                        }
                    }))
                {
                    sceneProperties.ProgressText = (string)Application.Current.Resources["CameraSettingsUploaded"];
                }
            }
            finally
            {
                UploadingDownloading = false;
            }
        }

        /// <summary>
        /// Reads the unit's camera settings files and takes the VBOX HD camera settings from the first that holds them.
        /// </summary>
        private void OnDownloadBroadCastCameraSettings(object sender, RoutedEventArgs e)
        {
            if (!HelperFunctions.SelectMelmevoCOMPort(ApplicationCOMPort))
            {
                return;
            }
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            string folder = NewFolder("CameraSettings");
            UploadingDownloading = true;
            try
            {
                if (!SendToUnit(delegate { ApplicationCOMPort.DownloadBroadcastCameraSettings(folder); }))
                {
                    return;
                }
            }
            finally
            {
                UploadingDownloading = false;
            }
            foreach (string file in Directory.GetFiles(folder))
            {
                if (ReadCameraSettings(file))
                {
                    sceneProperties.ProgressText = (string)Application.Current.Resources["CameraSettingsDownloaded"];
                    return;
                }
            }
            ShowUnitMessage((string)Application.Current.Resources["UnitNoCameraSettings"]);
        }

        /// <summary>
        /// Takes the VBOX HD camera settings (a vvbhdcamera section) of the file into the scene; false when it holds none.
        /// </summary>
        private bool ReadCameraSettings(string file)
        {
            using (XmlReader reader = XmlReader.Create(file))
            {
                if (!reader.ReadToFollowing("vvbhdcamera"))
                {
                    return false;
                }
                ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).VBoxHD.ReadXml(reader);
                return true;
            }
        }

        /// <summary>
        /// Runs a request to the unit with its copy progress shown; a unit that has gone is reported as not
        /// connected.
        /// </summary>
        /// <returns>False when the unit did not answer.</returns>
        private bool SendToUnit(Action request)
        {
            ApplicationCOMPort.ProgressChanged += applicationCOMPort_ProgressChanged;
            try
            {
                request();
                return true;
            }
            catch (Melmevo.Comms.LowLevel.CommPortException)
            {
                ShowNoUnitMessage();
                return false;
            }
            finally
            {
                ApplicationCOMPort.ProgressChanged -= applicationCOMPort_ProgressChanged;
            }
        }

        /// <summary>
        /// Says that no unit is connected, as the start screen does.
        /// </summary>
        private static void ShowNoUnitMessage()
        {
            ShowUnitMessage((string)Application.Current.Resources["UnableToDetectUnit"] + Environment.NewLine + (string)Application.Current.Resources["EnsureUnitConnectedAndPoweredUp"]);
        }

        /// <summary>
        /// Shows the unit's answer in the information message.
        /// </summary>
        private static void ShowUnitMessage(string message)
        {
            ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], message);
        }

        /// <summary>
        /// A new, empty folder of that name in the temp folder (which is emptied at every start).
        /// </summary>
        private static string NewFolder(string name)
        {
            string folder = Path.Combine(ProgramDataFolder, "temp\\" + name);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A new file name in the temp folder, made unique by the time.
        /// </summary>
        private static string NewTempFile(string name, string extension)
        {
            string folder = Path.Combine(ProgramDataFolder, "temp");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name + "_" + DateTime.Now.ToFileTime().ToString() + extension);
        }
    }
}
