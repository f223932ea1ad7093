/*
 * Wires the main setup window to the shared scene state and keeps the two in step. The constructor
 * marks the scene as loading, checks registration, and clears leftover temporary folders. It then
 * subscribes handlers to the tab pages, elements, scene properties, CAN settings, context menu and
 * information pop-up, and clears the loading flag at the end. After that, property changes drive
 * the work: the window title, grid, picture-in-picture layers, channel logging and the serial
 * application follow what the user edits. When the window loads, a new scene is created, and then
 * either the command line or the startup screen decides what opens next. A video format change
 * that leaves elements outside the new frame is refused and reverted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using VideoVBOXSetup.Data_Linked_Elements;
using VideoVBOXSetup.File_Routines;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Reflection;
using Melmevo.Comms.ModuleLowLevel;

namespace VideoVBOXSetup
{    
    public partial class Window1 : System.Windows.Window
    {
        bool RestartRequired = false;
        /// <summary>
        /// Created once in the constructor, and the same instance is handed to the scene properties
        /// and to the startup screen, so every part shares one port object.
        /// </summary>
        public static COMPort ApplicationCOMPort { get; private set; }
        bool uploadingDownloading = false;
        OutputPreview preview = null;
        UserSettings userSettings;

        public Window1()
        {
            // The skin is applied before any XAML is loaded, so the resources the window builds
            // from are already in place.
            Skin.Apply();

            SceneProperties sp = ((SceneProperties)Application.Current.Resources["currentSceneProperties"]);


            Title = (String)Application.Current.Resources["ApplicationTitle"];
            // LoadingScene stays true until the last line of the constructor. Handlers such as the
            // element source handler and the title updater check it and do nothing while the
            // window is being wired.
            sp.LoadingScene = true;

            userSettings = new UserSettings();

            if (!userSettings.IsRegistered)
            {
                // Registration runs as a modal dialog before the window's own components are
                // built, so construction waits until that dialog closes.
                new CheckRegistration().ShowDialog();
            }

            // The data sources are set up before InitializeComponent builds the XAML tree.
            SetupDataSources();
            InitializeComponent();
            ImageSource icon = SetIconImage();

            if (icon != null)
            {
                Icon = icon;
            }

            ApplicationCOMPort = new COMPort();

            #region Load user settings
            LoadUserSettings();       

            string fileSystemFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            fileSystemFolder += "\\Melmevo\\VBHD\\";
            // Any temp and Unit Config folders under the local application data path are deleted
            // recursively at each start, so nothing left from an earlier run is reused.
            if (Directory.Exists(fileSystemFolder + "temp"))
            {
                Directory.Delete(fileSystemFolder + "temp", true);
            }

            if (Directory.Exists(fileSystemFolder + "Unit Config"))
            {
                Directory.Delete(fileSystemFolder + "Unit Config", true);
            }
            #endregion

            #region Event Handlers / Binding

            ScenesTabPage.sceneSelected += new EventHandler<sceneSelectedEventArgs>(OnSceneSelected);
            ScenesTabPage.UploadScene += new System.EventHandler(OnUploadScene);
            ScenesTabPage.DownloadScene += new System.EventHandler(OnDownloadScene);
            ScenesTabPage.importScene += new System.EventHandler(OnImportScene);
            ScenesTabPage.exportScene += new System.EventHandler(OnExportScene);
            ScenesTabPage.saveScene += new System.EventHandler(OnSaveScene);
            ScenesTabPage.deleteScene += new EventHandler<sceneSelectedEventArgs>(OnDeleteScene);
            ScenesTabPage.logOptionsView.logRateComboBox.SelectionChanged += LogRate_Changed;
            ElementsTabPage.createNewElement += new EventHandler<newElementEventArgs>(OnCreateNewElement);
            ElementsTabPage.elementSelected += new EventHandler<elementSelectedEventArgs>(OnElementSelected);
            ElementsTabPage.importElement += new System.EventHandler(OnImportElement);
            ElementsTabPage.exportElement += new System.EventHandler(OnExportElement);
            ElementsTabPage.saveElement += new System.EventHandler(OnSaveElement);
            ElementsTabPage.deleteElement += new EventHandler<elementSelectedEventArgs>(OnDeleteElement);
            ElementsTabPage.saveGroup += new EventHandler(OnSaveGroup);
            ElementsTabPage.exportGroup += new System.EventHandler(OnExportScene);
            DataLinkedElement.ElementSourceChanged += new EventHandler<ElementSourceArgs>(DataLinkedElement_ElementSourceChanged);
            GPlot.YElementSourceChanged += new EventHandler<ElementSourceArgs>(DataLinkedElement_ElementSourceChanged);
            DataLinkedElement.CopyElement += new EventHandler(OnCopyElement);
            DataLinkedElement.PasteElement += new EventHandler(OnPasteElement);
            sp.ComPort = Window1.ApplicationCOMPort;
            sp.CameraOptions.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(CameraOptions_PropertyChanged);
            // A change to the log file's base name or time-naming option tells every ValueText
            // layer, so each one reloads its data under the new file name; layers of other types
            // are skipped.
            sp.LogOptions.PropertyChanged += delegate(object s, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "BaseFileName" || e.PropertyName == "UseTimeName")
                {
                    foreach (ChildLayer layer in sp.ChildLayers)
                    {
                        if (layer.Child is ValueText)
                        {
                            ((ValueText)layer.Child).FileNameOptionsChanged();
                        }
                    }
                }
            };   // Used to reload the data for the latest filename 
            sp.GridSettings.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(GridSettings_PropertyChanged);


            mainViewWindow.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(mainViewWindow_MouseWheel);
            mainViewWindow.ClearSelectedLayers += delegate(object s, EventArgs e) { LayersTabPage.LayersControl.ClearAllSelectedLayers(); };


            #region Event Handler for calling Update Video format function

            // The format in force is recorded before FormatChanged is subscribed, so the first
            // refused change has a format to revert to.
            videoFormatInForce = sp.Video.Format;
            sp.Video.FormatChanged += new EventHandler(Video_FormatChanged);

            #endregion

            #endregion

            sp.IsModified = false;
            // One handler serves several scene properties. A circuit selection loads a track map,
            // a name, modified or loading change rebuilds the title, and a VideoFilter change is
            // treated as a format change.
            sp.PropertyChanged += delegate(object s, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "SelectedCircuit")
                {
                    // The circuit file is looked for as "<circuit>.CIR" in a folder named after
                    // the selected country, inside a CIR Files folder under common application
                    // data. Nothing happens if that file does not exist.
                    string Path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                            sub = "Melmevo\\CIR Files";
                    Path = System.IO.Path.Combine(Path, sub);
                    Path = System.IO.Path.Combine(Path, sp.SelectedCountry.Name);
                    Path = System.IO.Path.Combine(Path, sp.SelectedCircuit + ".CIR");


                    if (File.Exists(Path))
                    {
                        // A TRACKMAPS element is created from the circuit file as if the user had
                        // asked for a new element, and the start/finish line for the same country
                        // and circuit is then looked up.
                        OnCreateNewElement(null, new newElementEventArgs(ElementType.TRACKMAPS, Path));

                        TrackmapDatabase.GetStartFinishLine(sp.SelectedCountry.Name, sp.SelectedCircuit);
                    }
                }
                else if (e.PropertyName == "SceneName" || e.PropertyName == "IsModified" || e.PropertyName == "LoadingScene")
                {
                    #region Window Title Updating

                    string tempTitle = (String)Application.Current.Resources["ApplicationTitle"];

                    // The title is left alone while a scene is loading, so a load that changes
                    // several properties does not show titles that are only partly right.
                    if (!sp.LoadingScene)
                    {
                        // For example, a modified scene named "Race" gives "<application title> -
                        // Race*". An unnamed modified scene gives "<application title> - *", and
                        // an unnamed unmodified scene shows just the application title.
                        if (!string.IsNullOrEmpty(sp.SceneName) || sp.IsModified)
                        {
                            tempTitle += " - ";
                            tempTitle += sp.SceneName;

                            if (sp.IsModified)
                            {
                                tempTitle += "*";
                            }
                        }

                        // The title is set through the dispatcher, so the change is queued on the
                        // UI thread and does not happen inside the notification.
                        Application.Current.Dispatcher.BeginInvoke(
                           new Action(
                               delegate
                               {
                                   Title = tempTitle;
                               }
                           )
                       );
                    }
                    #endregion
                }
                else if (string.Equals(e.PropertyName, "VideoFilter"))
                {
                    Video_FormatChanged(s, e);
                }
            };

            // When the log-all flags change in the CAN settings, the matching check boxes in the
            // scene tab's CAN views are updated, for the micro input module and the mini input
            // module.
            sp.CAN.PropertyChanged += delegate(object s, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "MicroInputLogAll")
                {
                    ScenesTabPage.canSettingsView.microInputModuleView.main.CheckBoxIsChecked = sp.CAN.MicroInputLogAll;
                }
                if (e.PropertyName == "MIM01LogAll")
                {
                    ScenesTabPage.canSettingsView.miniInputModuleView.main.CheckBoxIsChecked = sp.CAN.MIM01LogAll;
                }
            };

            mainViewWindow.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(delegate(object s, System.Windows.Controls.ContextMenuEventArgs e)
            {
                // Copy is enabled when an element is selected or when any layer belongs to the
                // rubber-band selection group. Paste is enabled only when the clipboard list of
                // elements has at least one entry.
                bool grouped = sp.SelectedDataLinkedElement != null;

                if (!grouped)
                {
                    foreach (ChildLayer layer in sp.ChildLayers)
                    {
                        if (layer.Child.Properties.GroupName == "RubberBandSelectionGroup")
                        {
                            grouped = true;
                            break;
                        }
                    }
                }

                ((MenuItem)mainViewWindow.ContextMenu.Items[0]).IsEnabled = grouped;
                ((MenuItem)mainViewWindow.ContextMenu.Items[1]).IsEnabled = sp.ClipboardDataLinkedElements.Count > 0;
            });

            ((MenuItem)mainViewWindow.ContextMenu.Items[0]).Click += delegate(object sender, RoutedEventArgs e) { OnCopyElement(this, EventArgs.Empty); };
            ((MenuItem)mainViewWindow.ContextMenu.Items[1]).Click += delegate(object sender, RoutedEventArgs e) { PasteElement_Click(this, new RoutedEventArgs()); };

            ((MenuItem)mainViewWindow.ContextMenu.Items[2]).Click += delegate(object sender, RoutedEventArgs e) { OnSaveGroup(this, EventArgs.Empty); };
            ((MenuItem)mainViewWindow.ContextMenu.Items[3]).Click += delegate(object sender, RoutedEventArgs e) { OnExportScene(exportGroupMainMenu, EventArgs.Empty); };
            // A second opening handler shows the save-group and export-group items only when a
            // rubber-band group exists, and collapses them otherwise. The four menu items are
            // reached by their position, so their order in the XAML matters.
            mainViewWindow.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(delegate(object s, System.Windows.Controls.ContextMenuEventArgs e)
            {
                System.Windows.Visibility exportVisibility = System.Windows.Visibility.Collapsed;
                foreach (ChildLayer layer in sp.ChildLayers)
                {
                    if ("RubberBandSelectionGroup".Equals(layer.Child.Properties.GroupName))
                    {
                        exportVisibility = System.Windows.Visibility.Visible;
                        break;
                    }
                }
                ((MenuItem)mainViewWindow.ContextMenu.Items[2]).Visibility = exportVisibility;
                ((MenuItem)mainViewWindow.ContextMenu.Items[3]).Visibility = exportVisibility;
            });



            #region Grid

                // The grid is drawn once here, after the handlers are in place. Later redraws come
                // from grid, camera and format changes.
                DrawGrid();

            #endregion

            #region Events handlers for refreshing the group colours

            // A group colour change in any data-linked element refreshes the group colours on the
            // layers tab.
            DataLinkedElement.UpdateGroupColoursRequired += delegate(object s, EventArgs e)
            {
                LayersTabPage.UpdateGroupColours();
            };
            
            #endregion

            #region Event Handler For Information Pop Up

            InformationMessage infoMessage = (InformationMessage)Application.Current.Resources["InformationMessage"];
            infoMessage.PropertyChanged += delegate(object s, System.ComponentModel.PropertyChangedEventArgs e) 
            {
                // While the pop-up shows with buttons, the scene is marked busy and keyboard focus
                // goes to the button panel, or to the yes button when it is visible. The zoom
                // slider and grid splitter stop taking focus and clicks, so input stays on the
                // message.
                if (e.PropertyName == "DisplayMessage" || e.PropertyName == "ButtonVisibility")
                {
                    if (infoMessage.DisplayMessage && infoMessage.ButtonVisibility == Visibility.Visible)
                    {
                        sp.SceneBusy = true;
                        InfoMessagePanel.buttonPanel.Focus();
                        if (InfoMessagePanel.yesbutton.Visibility == Visibility.Visible)
                        {
                            InfoMessagePanel.yesbutton.Focus();
                        }
                        zoomSlider.Focusable = false;
                        zoomSlider.IsHitTestVisible = false;
                        gridSplitter1.Focusable = false;
                        gridSplitter1.IsHitTestVisible = false;
                    }
                    else
                    {
                        // The restore runs through Dispatcher.Invoke, so the controls come back on
                        // the UI thread even when the message is hidden from elsewhere.
                        Application.Current.Dispatcher.Invoke(new Action(
                            delegate
                            {
                                sp.SceneBusy = false;
                                zoomSlider.Focusable = true;
                                zoomSlider.IsHitTestVisible = true;
                                gridSplitter1.Focusable = true;
                                gridSplitter1.IsHitTestVisible = true;
                            }));
                    }
                }
            };

            #endregion

            // Picking an element in the layers list switches both the scene's selected tab and the
            // browser to the Elements tab.
            LayersTabPage.LayersControl.ElementSelected += new EventHandler(delegate(object s, EventArgs e) 
            {
                sp.SelectedTabPage = ElementsTabItem;
                browser.SelectedItem = ElementsTabItem;
            });

            // The scene is reported as no longer loading only after all subscriptions exist.
            // Changes from this point on reach the handlers above.
            sp.LoadingScene = false;
        }

        #region Camera / Grid Settings Changed

        private void CameraOptions_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // On a camera location or mode change, every PictureInPicture child is deleted from
            // the main view, and the grid is then redrawn.
            if (e.PropertyName == "Camera1Location" || e.PropertyName == "Camera2Location" || e.PropertyName == "Mode")
            {
                // The index moves on only past children that are not picture-in-picture. After a
                // deletion, the next child takes the same index, so it is checked on the following
                // pass.
                int index = 0;
                while (index < mainViewWindow.Children.Count)
                {
                    if (mainViewWindow.Children[index] is PictureInPicture)
                    {
                        SceneDesigner designer = VisualTreeHelper.GetParent(mainViewWindow.Children[index]) as SceneDesigner;

                        if (designer != null)
                        {
                            // DeleteElement is called with false as its second argument, through
                            // the SceneDesigner found as the child's visual parent.
                            designer.DeleteElement(mainViewWindow.Children[index], false);
                        }
                    }
                    else
                    {
                        index++;
                    }
                }

                DrawGrid();
            }
        }

        private void GridSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            DrawGrid();
        }

        #endregion

        #region Post Processing

        /// <summary>
        /// Starts the overlay program on the current scene. A scene that is unsaved, modified, or
        /// whose file is missing is first saved to a temporary file.
        /// </summary>
        private void OnPostProcessOverlay(object sender, EventArgs e)
        {
            SceneProperties sceneProperties = ((SceneProperties)Application.Current.Resources["currentSceneProperties"]);

            if (sceneProperties.IsModified || string.IsNullOrEmpty(sceneProperties.SceneFullName) || !File.Exists(sceneProperties.SceneFullName))
            {
                // The temporary scene is always named TempOverlay.SCN inside an HdOverlay folder
                // under local application data. The folder is created if needed, and an older copy
                // of the file is deleted first.
                string tempPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melmevo\\VBHD\\HdOverlay");

                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }

                tempPath = System.IO.Path.Combine(tempPath, "TempOverlay.SCN");

                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }

                // An unnamed scene is given the name TempOverlay before saving.
                if (string.IsNullOrEmpty(sceneProperties.SceneName))
                {
                    sceneProperties.SceneName = "TempOverlay";
                }


                // The scene is marked busy and the SceneSaved handler is subscribed before
                // SaveSceneForUpload starts, so the end of the save is not missed.
                sceneProperties.SceneBusy = true;
                ElementFileRoutines elementFileRoutines = new ElementFileRoutines();               
                
                elementFileRoutines.SceneSaved += new EventHandler<SceneSavedEventArgs>(saveSceneForExport_SceneSaved);
                elementFileRoutines.SaveSceneForUpload(mainViewWindow, zoomSlider, tempPath, string.Empty);
            }
            else
            {
                // A saved, unmodified scene is passed straight to the overlay program by its full
                // file name.
                StartOverlaySoftware(sceneProperties.SceneFullName);
            }
           

        }

        /// <summary>
        /// Looks for Hdoverlay.exe in an HDoverlay folder next to the running assembly. If found,
        /// it starts the program with that folder as the working directory; otherwise it shows an
        /// information message that ends with the path it tried.
        /// </summary>
        internal static void StartOverlaySoftware(string sceneName)
        {
            FileInfo assemblyLocation = new FileInfo(Assembly.GetExecutingAssembly().Location);

            string sourcePath = System.IO.Path.Combine(System.IO.Path.Combine(assemblyLocation.Directory.FullName, "HDoverlay"), "Hdoverlay.exe");

            if (File.Exists(sourcePath))
            {
                // The scene path is wrapped in double quotes, so a path with spaces reaches the
                // program as one argument.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(sourcePath, "\"" + sceneName + "\"")
                    {
                        WorkingDirectory = System.IO.Path.Combine(assemblyLocation.Directory.FullName, "HDoverlay"),
                    });
            }
            else
            {
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((String)Application.Current.Resources["Information"], String.Format("{0}{1}{2}", (String)Application.Current.Resources["UnableToLocate"], Environment.NewLine, sourcePath));
            }
        }

        #endregion

        #region Create/ Delete Theme

        public void OnCreateTheme(object sender, EventArgs e)
        {
            CreateThemeDialog createThemeDialog = new CreateThemeDialog();
            createThemeDialog.Owner = this;
            createThemeDialog.ShowDialog();
        }

        public void OnDeleteTheme(object sender, EventArgs e)
        {
             DeleteThemeDialog deleteThemeDialog = new DeleteThemeDialog();
             deleteThemeDialog.Owner = this;
             deleteThemeDialog.ShowDialog();
        }
        #endregion
        #region Uploading/ Downloading


        #region Uploading Downloading Property Changed

        /// <summary>
        /// Setting this clears every kind of selection before the value is passed on to the scene
        /// properties. The selected element is deselected, the reference to it is dropped once it
        /// is no longer selected, the main view's selected item is cleared and every layer is
        /// marked unselected.
        /// </summary>
        public Boolean UploadingDownloading
        {
            get { return uploadingDownloading; }
            set
            {
                uploadingDownloading = value;
                SceneProperties sceneProperties = ((SceneProperties)Application.Current.Resources["currentSceneProperties"]);

                if (sceneProperties.SelectedDataLinkedElement != null)
                {
                    if (sceneProperties.SelectedDataLinkedElement.IsSelected)
                    {
                        sceneProperties.SelectedDataLinkedElement.DeSelectItem(true);
                    }
                }

                // This second check runs after the deselect above, so the reference is cleared
                // only when the element really ended up unselected.
                if (sceneProperties.SelectedDataLinkedElement != null)
                {
                    if (!sceneProperties.SelectedDataLinkedElement.IsSelected)
                    {
                        sceneProperties.SelectedDataLinkedElement = null;
                    }
                }

                if (mainViewWindow.SelectedItem != null)
                {
                    mainViewWindow.SelectedItem = null;
                }

                foreach (ChildLayer childlayer in ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).ChildLayers)
                {
                    childlayer.Child.IsLayerSelected = false;
                }
                sceneProperties.UploadingDownloading = value;
            }
        }

        #endregion

        #endregion

        #region Element Routines

        #region Data Linked Element Changed
        /// <summary>
        /// Keeps scene settings in step with the data source an element uses. It is skipped for the
        /// element tagged as the maths-channel-only dummy, and while a scene is loading.
        /// </summary>
        private void DataLinkedElement_ElementSourceChanged(object sender, ElementSourceArgs e)
        {
            if (!object.Equals("DummyElementForMathsChannelOnly", ((DataLinkedElement)sender).Tag))
            {
                SceneProperties sceneProperties = ((SceneProperties)Application.Current.Resources["currentSceneProperties"]);

                if (!sceneProperties.LoadingScene)
                {
                    // Choosing the drift or score parameter moves the serial application to
                    // DriftBox when it was None or OLED. Only the change from OLED shows a
                    // message. Any other serial application is left as it is.
                    if (e.SelectedSource is string && ((string)e.SelectedSource == (string)Application.Current.Resources["DriftBoxParameters_Drift"] || (string)e.SelectedSource == (string)Application.Current.Resources["DriftBoxParameters_Score"]))
                    {
                        switch (sceneProperties.SerialApplication)
                        {
                            case SerialApplications.None:
                                sceneProperties.SerialApplication = SerialApplications.DriftBox;
                                break;
                            case SerialApplications.OLED:
                                sceneProperties.SerialApplication = SerialApplications.DriftBox;
                                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((String)Application.Current.Resources["Information"], (String)Application.Current.Resources["SerialAppSetToDriftBox"]);
                                break;
                        }
                    }
                    else if (e.SelectedSource is Melmevo.Comms.LowLevel.MIM01Channel)
                    {
                        // The newly chosen MIM01 channel is switched to logging, whichever of the
                        // two input lists holds it; the lists are matched with ==.
                        foreach (Melmevo.Comms.LowLevel.MIM01Channel channel in sceneProperties.CAN.MIM01Inputs)
                        {
                            if ((Melmevo.Comms.LowLevel.MIM01Channel)e.SelectedSource == channel)
                            {
                                channel.Log = true;
                            }
                        }
                        foreach (Melmevo.Comms.LowLevel.MIM01Channel channel in sceneProperties.CAN.MicroInputs)
                        {
                            if ((Melmevo.Comms.LowLevel.MIM01Channel)e.SelectedSource == channel)
                            {
                                channel.Log = true;
                            }
                        }
                    }

                    // When the old channel is no longer in use, logging is turned off in each
                    // list, unless that list's log-all flag is set. For example, if MIM01LogAll is
                    // true, an input that is no longer used in that list keeps logging.
                    if (e.OldSource is Melmevo.Comms.LowLevel.MIM01Channel && !((Melmevo.Comms.LowLevel.MIM01Channel)e.OldSource).InUse)
                    {

                        foreach (Melmevo.Comms.LowLevel.MIM01Channel channel in sceneProperties.CAN.MIM01Inputs)
                        {
                            if ((Melmevo.Comms.LowLevel.MIM01Channel)e.OldSource == channel)
                            {
                                if (!sceneProperties.CAN.MIM01LogAll)
                                {
                                    channel.Log = false;
                                }
                            }
                            
                        }
                        foreach (Melmevo.Comms.LowLevel.MIM01Channel channel in sceneProperties.CAN.MicroInputs)
                        {
                            if ((Melmevo.Comms.LowLevel.MIM01Channel)e.OldSource == channel)
                            {
                                if (!sceneProperties.CAN.MicroInputLogAll)
                                {
                                    channel.Log = false;
                                }
                            }
                            
                        }
                    }
                }
            }
        }
        #endregion

        #endregion
        #region Check Elements Still Fit
        /// <summary>
        /// With no size given, the check runs against the current video width and height.
        /// </summary>
        internal static bool CheckElementsStillFit()
        {
            return CheckElementsStillFit(null);
        }

        internal static bool CheckElementsStillFit(Size? maximumSize)
        {
            bool elementsFit = true;
            SceneProperties sp = ((SceneProperties)Application.Current.Resources["currentSceneProperties"]);

            if (!maximumSize.HasValue)
            {
                maximumSize = new Size(sp.Video.Width, sp.Video.Height);
            }


            foreach (ChildLayer layer in sp.ChildLayers)
            {
                // Each element's far edge includes its margin, and reaching the boundary counts as
                // not fitting. For example, with a width of 720, an element at X 600 with width
                // 100 and margin 20 gives 720 ≥ 720, so the result is false. The loop stops at the
                // first such element.
                if ((layer.Child.Properties.Location.X + layer.Child.Properties.Size.Width + layer.Child.ElementMargin >= maximumSize.Value.Width)
                    ||
                    (layer.Child.Properties.Location.Y + layer.Child.Properties.Size.Height + layer.Child.ElementMargin >= maximumSize.Value.Height))
                {
                    elementsFit = false;
                    break;
                }
            }

            return elementsFit;
        }

        #endregion
        #region Video Format


        #region Video Format Changed

        /// <summary>
        /// The format the elements last fitted; a refused format change goes back to it.
        /// </summary>
        private videoFormat videoFormatInForce;

        private void Video_FormatChanged(object sender, EventArgs e)
        {
            SceneProperties sp = ((SceneProperties)Application.Current.Resources["currentSceneProperties"]);

            // The change is accepted only when every element still fits the new frame. The
            // accepted format then becomes the one in force, and the grid is redrawn.
            if (CheckElementsStillFit())
            {
                videoFormatInForce = sp.Video.Format;
                DrawGrid();
                foreach (ChildLayer layer in sp.ChildLayers)
                {
                    if (layer.Child is PictureInPicture)
                    {
                        // A picture-in-picture element keeps the smaller of its two sides as its
                        // width. Its height becomes that width times the video's height-to-width
                        // ratio, rounded, so it keeps the frame's aspect ratio. Its stored Size is
                        // updated to match.
                        double size = (layer.Child.Properties.Size.Width < layer.Child.Properties.Size.Height) ? layer.Child.Properties.Size.Width : layer.Child.Properties.Size.Height;

                        layer.Child.Height = (int)Math.Round(size * (sp.Video.Height / sp.Video.Width));
                        layer.Child.Width = size;

                        layer.Child.Properties.Size = new Size(layer.Child.Width, layer.Child.Height);
                    }
                }
            }
            else
            {
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((String)Application.Current.Resources["Information"], (String)Application.Current.Resources["Unable to change video format."] + Environment.NewLine + (String)Application.Current.Resources["Elements will be outside of background.  Please move / resize elements and try again."]);

                // The format in force before the change is written back, asynchronously, without
                // this handler (the elements are as they were); NTSC and HD are kept and any other
                // value is written as PAL. The grid is then redrawn.
                ResetVideoFormat resetFormat = delegate()
                {
                    sp.Video.FormatChanged -= Video_FormatChanged;
                    switch (videoFormatInForce)
                    {
                        case videoFormat.NTSC:
                            sp.Video.Format = videoFormat.NTSC;
                            break;
                        case videoFormat.HD:
                            sp.Video.Format = videoFormat.HD;
                            break;
                        default:
                            sp.Video.Format = videoFormat.PAL;
                            break;
                    }
                    sp.Video.FormatChanged += Video_FormatChanged;
                    DrawGrid();
                };

                // BeginInvoke runs the reset on the UI thread outside the current FormatChanged
                // call, so the property is not set again from inside its own change notification.
                this.Dispatcher.BeginInvoke(resetFormat);
            }

        }

        #endregion
        #endregion
        #region Command Line Startup

        /// <summary>
        /// Joins all command-line arguments after the program path with single spaces. For example,
        /// the arguments "C:\a b\x.SCN" and "extra" give "C:\a b\x.SCN extra". With no extra
        /// arguments the result is an empty string.
        /// </summary>
        internal static String GetCommandLineArguments()
        {
            String argument = string.Empty;
        
            String[] args = Environment.GetCommandLineArgs();
            

            if (args.Length > 1)
            {
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 1; i < args.Length; i++)
                {
                    stringBuilder.Append(args[i] + " ");
                }

                argument = stringBuilder.ToString().TrimEnd();


            }

            return argument;
        }

        private bool SplashScreenRequired()
        {
            bool required = true;


            String argument = GetCommandLineArguments();

            // An argument that names an existing file opens it when it ends in .SCN or .ELM,
            // compared without regard to case. Any other existing file leaves the splash screen
            // on.
            if (File.Exists(argument))
            {
                if (argument.ToUpper().EndsWith(".SCN"))
                {
                    required = false;
                    ImportScene(argument, false);
                }
                else if (argument.ToUpper().EndsWith(".ELM"))
                {
                    required = false;
                    ImportElement(argument);
                }
            }
            else if (string.Equals(argument, "create track database"))
            {
                // The track database task runs only when the scene's IsTexOrMattOrSupport flag is
                // set. Otherwise the splash screen is still shown.
                if (((SceneProperties)Application.Current.Resources["currentSceneProperties"]).IsTexOrMattOrSupport)
                {
                    required = false;
                    VideoVBOXSetup.elementsTabPage.CreateTrackmapPngImages();
                }
            }
            else if (string.Equals(argument, "broadcast camera"))
            {
                // The broadcast camera is the HD unit's: only an HD scene carries its settings (CAMERA.CFG).
                required = false;
                SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                sceneProperties.Video.Format = videoFormat.HD;
                sceneProperties.IsBroadcastCameraSetup = true;
            }

            return required;
        }

        private void mainForm_Loaded(object sender, RoutedEventArgs e)
        {
            #region Create New Scene

            // A new scene is always created first, so whatever the command line or splash screen
            // opens afterwards starts from an empty scene.
            OnCreateNewScene(this, EventArgs.Empty);

            #endregion


            // The splash screen is shown only when the command line did not already open a scene,
            // an element, the track database task or the broadcast camera set-up.
            if (SplashScreenRequired())
            {
                // The startup screen is modal and shares the application's COM port. Its chosen
                // action and scene URI are copied out before the reference is dropped.
                StartupScreen startupScreen = new StartupScreen(ApplicationCOMPort);
                
                startupScreen.Owner = this;
                startupScreen.ShowDialog();
                SplashScreenAction action = startupScreen.Action;

                Uri uri = null;

                if (startupScreen.SceneUri != null)
                {
                    uri = new Uri(startupScreen.SceneUri.LocalPath);
                }


                startupScreen = null;

                switch (action)
                {
                    case SplashScreenAction.Close:
                    case SplashScreenAction.Ignore:
                        break;
                    case SplashScreenAction.SelectScene:

                        // The theme name is the first folder below the Themes folder under local
                        // application data. For example, "<Themes>\Dark\Scene1.SCN" first becomes
                        // "Dark\Scene1.SCN" and then "Dark". The theme is switched only if it is
                        // among the known theme directories.
                        String themeDIR = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        themeDIR += "\\Melmevo\\VBHD\\Themes\\";

                        themeDIR = uri.LocalPath.Remove(0, themeDIR.Length);
                        themeDIR = themeDIR.Remove(themeDIR.IndexOf("\\"));

                        SceneProperties sp = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

                        if (sp.ThemeDirectories.IndexOf(themeDIR) != -1)
                        {
                            sp.CurrentTheme = themeDIR;
                        }

                        // The chosen scene is opened through the same handler that the scenes tab
                        // uses.
                        OnSceneSelected(this, new sceneSelectedEventArgs(uri));

                        break;
                    case SplashScreenAction.ImportScene:
                        // The other actions reuse the same handlers as the menus and tab pages.
                        // Close and Ignore leave the new empty scene in place.
                        OnImportScene(this, EventArgs.Empty);
                        break;
                    case SplashScreenAction.NewScene:
                        OnCreateNewScene(this, EventArgs.Empty);
                        break;
                    case SplashScreenAction.DownloadScene:
                        OnDownloadScene(this, EventArgs.Empty);
                        break;
                    case SplashScreenAction.SnapShot:
                        OnGetOutputPreview(this, EventArgs.Empty);
                        break;
                }
            }
        }
        #endregion
    }
}
