namespace VideoVBOXSetup
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// The Scenes tab: the scenes saved in the current theme, the scene jobs, and the scene's unit settings.
    /// </summary>
    public partial class scenesTabPage : UserControl
    {
        /// <summary>
        /// Raised when a scene is double-clicked, with its thumbnail.
        /// </summary>
        public event EventHandler<sceneSelectedEventArgs> sceneSelected;

        /// <summary>
        /// Raised when a scene is right-clicked, to delete it, with its thumbnail.
        /// </summary>
        public event EventHandler<sceneSelectedEventArgs> deleteScene;

        /// <summary>
        /// Raised by the Upload button.
        /// </summary>
        public event EventHandler UploadScene;

        /// <summary>
        /// Raised by the Download button.
        /// </summary>
        public event EventHandler DownloadScene;

        /// <summary>
        /// Raised by the Import button.
        /// </summary>
        public event EventHandler importScene;

        /// <summary>
        /// Raised by the Export button.
        /// </summary>
        public event EventHandler exportScene;

        /// <summary>
        /// Raised by the Save button.
        /// </summary>
        public event EventHandler saveScene;

        /// <summary>
        /// Initializes a new instance of the <see cref="scenesTabPage"/> class and lists the current theme's scenes.
        /// </summary>
        public scenesTabPage()
        {
            InitializeComponent();
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

            // The list follows the theme, and is read again when a scene has been saved or loaded (it is then unmodified).
            // The element list also follows the element type.
            sceneProperties.PropertyChanged += delegate(object s, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "CurrentTheme" || e.PropertyName == "CurrentElementType" || (e.PropertyName == "IsModified" && !sceneProperties.IsModified))
                {
                    LoadSceneList();
                }
            };
            LoadSceneList();
        }

        /// <summary>
        /// Fills the scene thumbnails with the scenes of the current theme (%LOCALAPPDATA%\Melmevo\VBHD\Themes\theme):
        /// each name_THUMBNAIL.PNG that lies beside its name.CFG, except those of elements and groups (whose folder, or
        /// the folder above it, is named after an element type: GAUGES\name, GROUPED\name\graphicscfg). Those of the
        /// current element type fill the element thumbnails of the Elements tab.
        /// </summary>
        private void LoadSceneList()
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            Scenes scenes = (Scenes)Application.Current.Resources["sceneThumbnailImages"];
            Elements elements = (Elements)Application.Current.Resources["elementThumbnailImages"];
            scenes.List.Clear();
            elements.List.Clear();
            string themeFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Melmevo\\VBHD\\Themes\\" + sceneProperties.CurrentTheme);
            if (string.IsNullOrEmpty(sceneProperties.CurrentTheme) || !Directory.Exists(themeFolder))
            {
                return;
            }
            foreach (string thumbnail in Directory.GetFiles(themeFolder, "*_THUMBNAIL.PNG", SearchOption.AllDirectories))
            {
                DirectoryInfo folder = new FileInfo(thumbnail).Directory;
                string name = Path.GetFileName(thumbnail);
                name = name.Remove(name.IndexOf("_THUMBNAIL", StringComparison.OrdinalIgnoreCase));
                if (File.Exists(Path.Combine(folder.FullName, name + ".CFG")) && !IsElementTypeFolder(folder.Parent) && !IsElementTypeFolder(folder.Parent.Parent))
                {
                    scenes.List.Add(new Uri(thumbnail));
                }
                else if (IsElementTypeFolder(sceneProperties.CurrentElementType == ElementType.GROUPED ? folder.Parent.Parent : folder.Parent, sceneProperties.CurrentElementType))
                {
                    elements.List.Add(new Uri(thumbnail));
                }
            }
        }

        /// <summary>
        /// Whether a folder is named after an element type.
        /// </summary>
        private static bool IsElementTypeFolder(DirectoryInfo folder)
        {
            ElementType type;
            return folder != null && Enum.TryParse(folder.Name, true, out type) && Enum.IsDefined(typeof(ElementType), type);
        }

        /// <summary>
        /// Whether a folder is named after the given element type.
        /// </summary>
        private static bool IsElementTypeFolder(DirectoryInfo folder, ElementType elementType)
        {
            ElementType type;
            return folder != null && Enum.TryParse(folder.Name, true, out type) && type == elementType;
        }

        private void SaveScene_Click(object sender, RoutedEventArgs e)
        {
            if (saveScene != null)
            {
                saveScene(this, EventArgs.Empty);
            }
        }

        private void ImportScene_Click(object sender, RoutedEventArgs e)
        {
            if (importScene != null)
            {
                importScene(this, EventArgs.Empty);
            }
        }

        private void ExportScene_Click(object sender, RoutedEventArgs e)
        {
            if (exportScene != null)
            {
                exportScene(this, EventArgs.Empty);
            }
        }

        private void UploadScene_Click(object sender, RoutedEventArgs e)
        {
            if (UploadScene != null)
            {
                UploadScene(this, EventArgs.Empty);
            }
        }

        private void DownloadScene_Click(object sender, RoutedEventArgs e)
        {
            if (DownloadScene != null)
            {
                DownloadScene(this, EventArgs.Empty);
            }
        }

        private void SceneList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Uri scene = SceneUnderMouse(e);
            if (scene != null && sceneSelected != null)
            {
                sceneSelected(this, new sceneSelectedEventArgs(scene));
            }
        }

        private void SceneList_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Uri scene = SceneUnderMouse(e);
            if (scene != null && deleteScene != null)
            {
                deleteScene(this, new sceneSelectedEventArgs(scene));
            }
        }

        /// <summary>
        /// Dragging a scene onto the main view opens it there.
        /// </summary>
        private void SceneList_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Uri scene = SceneUnderMouse(e);
            if (e.LeftButton == MouseButtonState.Pressed && scene != null)
            {
                DragDrop.DoDragDrop((DependencyObject)e.OriginalSource, new dragData(scene, dragDataType.Scene), DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// The thumbnail of the scene the mouse is over, or null.
        /// </summary>
        private static Uri SceneUnderMouse(MouseEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            return element != null ? element.DataContext as Uri : null;
        }
    }
}
