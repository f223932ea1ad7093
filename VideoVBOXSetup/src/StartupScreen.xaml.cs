/*
 * Shows the opening window where the user picks how to start: a new scene, an imported scene, a
 * snapshot or download from a connected unit, or one of up to five recent scenes. The choice is
 * recorded for the caller to read after the window closes. The constructor sizes the window, loads
 * its images from application resources and sets the separator widths. It then turns the stored
 * recent-scene list into SavedScene records and labels and enables the matching buttons.
 * Button_Click sets Action, and SceneUri for a recent scene, and closes the window unless opening
 * the unit's port failed. A recent scene whose files are missing gets a grey button; clicking it
 * offers to drop the scene from the list and rewrites the list file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Xml.Linq;
using Melmevo.Comms.ModuleLowLevel;
using Melmevo.Comms.LowLevel;
using System.IO;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Interaction logic for StartupScreen.xaml
    /// </summary>
    public partial class StartupScreen : Window, INotifyPropertyChanged
    {
       // Saved Scene Records
        private List<SavedScene> recentScenes;

        public StartupScreen(Melmevo.Comms.ModuleLowLevel.COMPort applicationCOMPort)
        {
            // Must run first, because every named element used below (images, buttons, panels,
            // header) is created here and would be null before it.
            InitializeComponent();
            // Only the window size and images depend on resources; a missing image resource leaves
            // the image set in the markup.
            SetSize();   
            SetImageSource(splashScreenBanner, "OpeningScreenImage");
            SetImageSource(outputPreviewImage, "OpeningScreenOutputPreviewImage");
            SetImageSource(downloadImage, "OpeningScreenDownloadImage");
            SetImageSource(importImage, "OpeningScreenImportImage");
            SetImageSource(newSceneImage, "OpeningScreenNewSceneImage");
            // A separator column takes a one-star share of the width only when the buttons on both
            // sides of it are visible, and collapses to zero otherwise so no empty gap sits beside
            // a hidden button. The visibility tested here is whatever the markup set, since
            // nothing earlier in the constructor changes it.
            if (snapshot.Visibility == System.Windows.Visibility.Visible && download.Visibility == System.Windows.Visibility.Visible)
            {
                SnapShotDownloadSeparatorColumnWidth = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                SnapShotDownloadSeparatorColumnWidth = new GridLength(0);
            }

            if (download.Visibility == System.Windows.Visibility.Visible && importScene.Visibility == System.Windows.Visibility.Visible)
            {
                DownloadImportSeparatorColumnWidth = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                DownloadImportSeparatorColumnWidth = new GridLength(0);
            }

            if (importScene.Visibility == System.Windows.Visibility.Visible && newScene.Visibility == System.Windows.Visibility.Visible)
            {
                ImportNewSeparatorColumnWidth = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                ImportNewSeparatorColumnWidth = new GridLength(0);
            }
            // The width properties are auto-properties that raise nothing when set, so each change
            // is announced here; OnNotify does nothing if no handler is attached yet.
            OnNotify("SnapShotDownloadSeparatorColumnWidth");
            OnNotify("DownloadImportSeparatorColumnWidth");
            OnNotify("ImportNewSeparatorColumnWidth");
            // Kept for opening the unit's port, which happens only when the snapshot or download
            // button is clicked.
            this.applicationCOMPort = applicationCOMPort;

            // Load a list of recent scenes        
            recentScenes = new List<SavedScene>();

            // RecentSceneList holds thumbnail paths relative to the user's local application data
            // folder, and each one is combined with that folder to rebuild a full file URI.
            SceneProperties currentProps = ((SceneProperties)Application.Current.Resources["currentSceneProperties"]);
            String thisUsersLocalAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            foreach(string recentSceneFile in currentProps.RecentSceneList)
            {
                recentScenes.Add(new SavedScene(new Uri(System.IO.Path.Combine(thisUsersLocalAppData, recentSceneFile))));
            }

            {
            
                FileInfo inf;
                Button thisButton = null;
                // All five buttons start disabled, so slots with no usable scene stay unclickable;
                // only the slots filled below are re-enabled.
                scene1.IsEnabled = false;
                scene2.IsEnabled = false;
                scene3.IsEnabled = false;
                scene4.IsEnabled = false;
                scene5.IsEnabled = false;

                // With an empty list the header is hidden and all five buttons stay disabled and
                // blank.
                if (recentScenes.Count == 0)
                {
                    RecentScenesHeader.Visibility = Visibility.Hidden;
                    return;
                }
                // Populate up to 5 recent scene buttons, with blank buttons where there is not a full 5 recent scenes.
                for (int i = 0; i < recentScenes.Count; i++)
                {
                    // An entry whose thumbnail file no longer exists is skipped, leaving the
                    // button at the same index disabled.
                    if (File.Exists(recentScenes[i].SceneUri.LocalPath))
                    {
                        inf = new FileInfo(recentScenes[i].SceneUri.LocalPath);

                        // Builds the label '<folder> - <scene name>'. The length of the themes
                        // root under local application data is cut from the front of the full
                        // path, then everything from the next backslash is dropped. For example,
                        // '<themes root>\Racing\Lap1_THUMBNAIL.PNG' leaves 'Racing', and the file
                        // name without '_THUMBNAIL.PNG' gives 'Racing - Lap1'. The Remove calls
                        // need the file to lie at least one folder below that root, with the
                        // suffix in exactly that case.
                        string Directory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        Directory = Directory + "\\Melmevo\\VBHD\\Themes\\";
                        Directory = inf.FullName.Remove(0, Directory.Length);
                        Directory = Directory.Remove(Directory.IndexOf("\\"));
                        Directory = Directory + " - " + inf.Name.Remove(inf.Name.IndexOf("_THUMBNAIL.PNG"));

                        // The loop index picks the button, so scene1 always pairs with
                        // recentScenes[0], scene2 with [1] and so on; both click handlers rely on
                        // the same pairing to map a button back to its record.
                        switch (i)
                        {
                            case 0:
                                thisButton = scene1;
                                break;
                            case 1:
                                thisButton = scene2;
                                break;
                            case 2:
                                thisButton = scene3;
                                break;
                            case 3:
                                thisButton = scene4;
                                break;
                            case 4:
                                thisButton = scene5;
                                break;
                        }

                        if (thisButton != null)
                        {
                            thisButton.Content = Directory;
                            thisButton.IsEnabled = true;

                            // The CFG path is the thumbnail path with its suffix replaced, so
                            // '...\Lap1_THUMBNAIL.PNG' gives '...\Lap1.CFG'. If either file is
                            // missing, the button stays enabled but is greyed. Its click is then
                            // routed to SceneUnavailable_Click, and Button_Click is detached so
                            // the click cannot also select the scene and close the window.
                            String CFGFileName = inf.FullName.Remove(inf.FullName.IndexOf("_THUMBNAIL.PNG")) + ".CFG";
                            if (!File.Exists(inf.FullName) || !File.Exists(CFGFileName))
                            {
                                thisButton.Foreground = new SolidColorBrush(Colors.Gray);

                                thisButton.Click -= new RoutedEventHandler(this.Button_Click);
                                thisButton.Click += new RoutedEventHandler(this.SceneUnavailable_Click);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the size only when both resources exist and are doubles, otherwise the size from
        /// the markup is kept. The width comes from TryFindResource, which returns null when the
        /// key is absent. The height comes from the Resources indexer, which also yields null for a
        /// missing key.
        /// </summary>
        private void SetSize()
        {
            object openingScreenWidth = Application.Current.TryFindResource("OpeningScreenWidth");
            object openingScreenHeight = Application.Current.Resources["OpeningScreenHeight"];
            if (openingScreenWidth != null && openingScreenHeight != null && openingScreenWidth is double && openingScreenHeight is double)
            {
                Width = (double)openingScreenWidth;
                Height = (double)openingScreenHeight;
            }
        }

        private void SetImageSource(Image image, string resourceKey)
        {
            // A missing resource leaves the markup's image in place, but a resource of a type
            // other than Uri makes this cast throw InvalidCastException.
            Uri uri = (Uri)Application.Current.Resources[resourceKey];
            if(uri != null)
            {
                image.Source = new BitmapImage(uri);
            }
        }

        /// <summary>
        /// Asks whether to remove a recent scene whose files are missing. All the work is in the
        /// callback given to the message box, so it runs only when the user answers, and a null
        /// result or a No leaves the list and the buttons untouched.
        /// </summary>
        private void SceneUnavailable_Click(object sender, RoutedEventArgs e)
        {
            EventHandler<InformationMessageCloseEventArgs> handler = delegate(object s, InformationMessageCloseEventArgs args)
            {
                if (args.Result != null)
                {
                    if ((bool)args.Result)
                    {
                        // Delete this link
                        // Set the flag for this scene.
                        SavedScene sc = null;
                        // The sender is matched to its record by the same slot pairing the
                        // constructor used, so scene3, for example, maps to recentScenes[2].
                        if (sender == scene1)
                        {
                            sc = recentScenes[0];
                        }
                        if (sender == scene2)
                        {
                            sc = recentScenes[1];
                        }
                        if (sender == scene3)
                        {
                            sc = recentScenes[2];
                        }
                        if (sender == scene4)
                        {
                            sc = recentScenes[3];
                        }
                        if (sender == scene5)
                        {
                            sc = recentScenes[4];
                        }
                        // The record is flagged rather than removed from recentScenes, so indexes
                        // stay aligned with the remaining buttons and the rewrite below can skip
                        // it. Taking the button out of the panel stops it from being clicked
                        // again.
                        sc.Delete = true;
                        // Remove the button from the splash screen
                        SceneListPanel.Children.Remove((Button)sender);
                        
                        // Remove it from the list of recent scenes
                        SceneProperties currentProps = ((SceneProperties)Application.Current.Resources["currentSceneProperties"]);
                        // The trailing backslash makes the stripped path match the stored relative
                        // form, so '<LocalAppData>\A\B_THUMBNAIL.PNG' becomes 'A\B_THUMBNAIL.PNG'.
                        // List.Remove drops only the first matching entry and does nothing when
                        // none matches.
                        string thisUsersLocalAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\";
                        string shortScenePath = sc.SceneUri.LocalPath.Remove(0, thisUsersLocalAppData.Length);
                        currentProps.RecentSceneList.Remove(shortScenePath);
            
                        // Rewrite the recent scenes list file
                        string ThisUsersHomeDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        // The whole list file is rewritten from recentScenes, leaving out every
                        // record flagged Delete, so scenes removed earlier in this session stay
                        // removed. The folder is created first because StreamWriter does not
                        // create missing directories, and StreamWriter replaces any existing file
                        // content.
                        ThisUsersHomeDirectory += "\\Melmevo\\VBHD\\Recent Scenes";
                        if (!Directory.Exists(ThisUsersHomeDirectory))
                        {
                            Directory.CreateDirectory(ThisUsersHomeDirectory);
                        }
                        using (TextWriter tw = new StreamWriter(ThisUsersHomeDirectory + "\\Local Recent Scenes List.TXT"))
                        {
                            foreach (SavedScene scene in recentScenes)
                            {
                                if (!scene.Delete)
                                {
                                    tw.WriteLine(scene.SceneUri.LocalPath.Remove(0, thisUsersLocalAppData.Length));
                                }
                            }
                        }
                    }
                }
            };
            ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["UnableToLocateSceneCFGFile"] + Environment.NewLine +  (string)Application.Current.Resources["RemoveLinkQuery"], InformationMessageButton.YesNo, handler);
        }

    /// <summary>
    /// Opens the COM port of the single connected unit.
    /// </summary>
    /// <returns>True if the COM port was successfully opened.</returns>
    private bool SelectMelmevoCOMPort()
    {
        bool status = false;
        // Both numeric arguments are passed through unchanged to find matching ports. Exactly one
        // match is required; no match or several matches each show a message and return false.
        List<string> melmevoComPorts = applicationCOMPort.GetMelmevoPort(6017, (UInt32)0x0A50);

        switch(melmevoComPorts.Count)
        {
            case 0:
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"],  (string)Application.Current.Resources["UnableToDetectUnit"] + '\r' + '\n' + (string)Application.Current.Resources["EnsureUnitConnectedAndPoweredUp"]);
                break;
            case 1:
                try
                {

                   
                    // A false return from Open leaves status false with no message; only a
                    // CommPortException shows a message naming the port.
                    if (applicationCOMPort.Open(melmevoComPorts[0]))
                    {
                        status = true;
                    }


                }
                catch (Melmevo.Comms.LowLevel.CommPortException)
                {
                    ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["UnableToOpenCOMPort"] + ' ' + melmevoComPorts[0] + '\r' + '\n' + (string)Application.Current.Resources["EnsureAllOtherApplicationsAreClosed"]);
                }
                break;
            default:
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["MultipleUnitsDetected"] + '\r' + '\n' + (string)Application.Current.Resources["RemoveExtraUnits"]);
                break;
        }
        return status;
    }

        /// <summary>
        /// Maps the clicked button to an action. Snapshot and download first need the unit's port
        /// open and fall back to Ignore when that fails.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == newScene)
            {
                this.action = SplashScreenAction.NewScene;
            }
            else if (sender == importScene)
            {
                this.action = SplashScreenAction.ImportScene;
            }
            else if (sender == snapshot)
            {
                if (!SelectMelmevoCOMPort())
                {
                    this.action = SplashScreenAction.Ignore;
                }
                else 
                { 
                    this.action = SplashScreenAction.SnapShot;
                }
            }
            else if (sender == download)
            {
                if (!SelectMelmevoCOMPort())
                {
                    this.action = SplashScreenAction.Ignore;
                }
                else
                {
                    this.action = SplashScreenAction.DownloadScene;
                }
            }
            else if (sender == scene1)
            {
                // Recent-scene buttons use the constructor's slot pairing, so each one reads the
                // SceneUri at its own index.
                this.action = SplashScreenAction.SelectScene;
                this.sceneUri = recentScenes[0].SceneUri;
            }
            else if (sender == scene2)
            {
                this.action = SplashScreenAction.SelectScene;
                this.sceneUri = recentScenes[1].SceneUri;
            }
            else if (sender == scene3)
            {
                this.action = SplashScreenAction.SelectScene;
                this.sceneUri = recentScenes[2].SceneUri;
            }
            else if (sender == scene4)
            {
                this.action = SplashScreenAction.SelectScene;
                this.sceneUri = recentScenes[3].SceneUri;
            }
            else if (sender == scene5)
            {
                this.action = SplashScreenAction.SelectScene;
                this.sceneUri = recentScenes[4].SceneUri;
            }

            // Any chosen action closes the window so the caller can read Action and SceneUri.
            // After a failed port open the window stays open with action set to Close, so if the
            // user then shuts it another way the caller sees Close rather than Ignore.
            if (this.action != SplashScreenAction.Ignore)
            {
                this.Close();
            }
            else
            {
                this.action = SplashScreenAction.Close;
            }
        }

        // Resulting action of the user's decision on this form
        private SplashScreenAction action;
        /// <summary>
        /// Read by the caller after the window closes; it holds the enum's default value if no
        /// button ever set it.
        /// </summary>
        public SplashScreenAction Action
        {
            get
            {
                return action;
            }
        }

        // If the user loads a file from recent scenes then this variable is populated with a URI pointing to it.
        private Uri sceneUri;
        /// <summary>
        /// Set only by the recent-scene buttons and null otherwise.
        /// </summary>
        public Uri SceneUri
        {
            get
            {
                return sceneUri;
            }
        }


        // Port used by the application
        Melmevo.Comms.ModuleLowLevel.COMPort applicationCOMPort;

        /// <summary>
        /// Raised only through OnNotify, for the three separator widths.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each width is set once in the constructor: one star when both neighbouring buttons are
        /// visible, zero otherwise.
        /// </summary>
        public GridLength SnapShotDownloadSeparatorColumnWidth
        {
            get;
            private set;
        }

        public GridLength DownloadImportSeparatorColumnWidth
        {
            get;
            private set;
        }

        public GridLength ImportNewSeparatorColumnWidth
        {
            get;
            private set;
        }

        private void OnNotify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }

    /// <summary>
    /// Class representing a Saved Scene Record
    /// </summary>
    public class SavedScene
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="SceneUri">The URI of the saved scene.</param>
        public SavedScene(Uri SceneUri)
        {
            this.SceneUri = SceneUri;
            this.Delete = false;
        }

        /// <summary>
        /// Full file URI of the scene's thumbnail; its LocalPath gives both the button label and
        /// the matching CFG file name.
        /// </summary>
        public Uri SceneUri;
        /// <summary>
        /// Set when the user removes the entry, so the record is left out when the recent-scenes
        /// file is rewritten.
        /// </summary>
        public bool Delete;

    }
}
