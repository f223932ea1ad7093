namespace VideoVBOXSetup
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Management;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Shell;
    using VideoVBOXSetup.File_Routines;
    using Melmevo.Comms.LowLevel;
    using Melmevo.Comms.ModuleLowLevel;
    using Melmevo.Compression;
    using Melmevo.DataTypes;
    using Melmevo.FileRoutines;
    using Melmevo.Information;
    using VideoVBOXSetup.Views;
    #endregion //Using Directives


    /// <summary>
    /// Main program window for VideoVBOX Setup Software
    /// </summary>
    public partial class Window1 : Window
    {
        #region Delegates
        /// <summary>
        /// Used inside the program after file compression
        /// has been completed
        /// </summary>
        private delegate void CompressSceneDelegate();


        /// <summary>
        /// Used inside the program after decompression has been completed
        /// </summary>
        private delegate void ResetVideoFormat();


        /// <summary>
        /// Delegate used when confirming the overwriting of
        /// the DLE for a drift Box
        /// </summary>
        private delegate void CheckDLEForDriftBoxDataSource();
        #endregion //Delegates

        #region Event Handlers
        /// <summary>
        /// Called whenever a Compression percentage is updated
        /// or compression starts and stops with a 0 percent message
        /// </summary>
        /// <param name="sender">The object which raised the event</param>
        /// <param name="e">The event arguments</param>
        private static void applicationCOMPort_ProgressChanged(object sender, Melmevo.Comms.ModuleLowLevel.COMPort.ProgressChangedEventArgs e)
        {
            // The handler is static, so it reaches the shared scene state through the application
            // resource rather than through a window instance.
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            sceneProperties.ProgressValue = e.percentComplete;
            // At exactly 0 the text is shown on its own, so the start and stop messages do not
            // read "0%".
            if (e.percentComplete == 0.0)
            {
                sceneProperties.ProgressText = e.progressText;
            }
            else
            {
                // The "0" format rounds to a whole number, e.g. text "Compressing" at 42.6 is
                // shown as "Compressing 43%".
                sceneProperties.ProgressText = e.progressText + " " + e.percentComplete.ToString("0") + "%";
            }
        }


        /// <summary>
        /// Loads the user settings.
        /// Rebinds the relevant control properties to the settings where possible.
        /// </summary>
        private void LoadUserSettings()
        {
            // userSettings may still be null on the first call. When LoadUserSettings is called
            // from ResetUserSettings the existing instance is reused.
            if (userSettings == null)
            {
                userSettings = new UserSettings();
            }

            // The upgrade runs once. The flag is cleared here and is stored when the settings are
            // saved on close, so later starts skip the upgrade.
            if (userSettings.CallUpgrade)
            {
                userSettings.Upgrade();
                userSettings.CallUpgrade = false;
            }
            
            // Position, size and state are bound two-way, so moving or resizing the window keeps
            // userSettings current. mainForm_Closing saves these values without copying them back.
            Binding bind = new Binding("Left");
            bind.Source = userSettings;
            bind.Mode = BindingMode.TwoWay;
            SetBinding(LeftProperty, bind);

            bind = new Binding("Top");
            bind.Source = userSettings;
            bind.Mode = BindingMode.TwoWay;
            SetBinding(TopProperty, bind);

            bind = new Binding("Width");
            bind.Source = userSettings;
            bind.Mode = BindingMode.TwoWay;
            SetBinding(WidthProperty, bind);

            bind = new Binding("Height");
            bind.Source = userSettings;
            bind.Mode = BindingMode.TwoWay;
            SetBinding(HeightProperty, bind);

            bind = new Binding("WindowState");
            bind.Source = userSettings;
            bind.Mode = BindingMode.TwoWay;
            SetBinding(WindowStateProperty, bind);

            // Column and row sizes are copied once rather than bound. mainForm_Closing copies them
            // back before saving, so both places must stay in step.
            this.mainWindowColumn.Width = userSettings.MainWindowColumnSize;
            this.ScenesTabPage.sceneSelectionRow.Height = userSettings.SceneSelectionRowHeight;
            this.ElementsTabPage.elementSelectionRow.Height = userSettings.ElementSelectionRowHeight;

            // These scene preferences are the same fields that mainForm_Closing writes back to
            // userSettings. Adding a preference means adding it in both places.
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            sceneProperties.GridSettings.ShowGrid = userSettings.ShowGrid;
            sceneProperties.GridSettings.GridSpacing = userSettings.GridSpacing;
            sceneProperties.DefaultVideoVBOXDataBase = userSettings.DefaultVideoVBOXDataBase;
            sceneProperties.Video.Format = userSettings.VideoFormat;
            sceneProperties.Video.Quality = userSettings.VideoQuality;
            sceneProperties.VideoFilter = userSettings.VideoFilter;

            // A null colour list leaves the scene's current custom colours in place.
            if (userSettings.CustomColours != null)
            {
                sceneProperties.CustomColours = userSettings.CustomColours;
            }

            sceneProperties.Audio.Channels = userSettings.AudioChannels;

            //If the window position is defined in the settings see if it is visible on the screen
            //This is to ensure a screen change has not caused the VideoVBOX Setup to be off screen
            if (!double.IsNaN(userSettings.Left) && !double.IsNaN(userSettings.Top))
            {
                // The window counts as visible only if it fits wholly inside a single screen's
                // working area. For example, Left 1900 with Width 800 on one 1920-wide screen
                // gives 2700 > 1920, so the position is discarded.
                bool isWindowVisible = false;
                foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
                {
                    if (userSettings.Left >= screen.WorkingArea.Left)
                    {
                        if (userSettings.Top >= screen.WorkingArea.Top)
                        {
                            if ((userSettings.Left + this.Width) <= (screen.WorkingArea.Left + screen.WorkingArea.Width))
                            {
                                if ((userSettings.Top + this.Height) <= (screen.WorkingArea.Top + screen.WorkingArea.Height))
                                {
                                    isWindowVisible = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (isWindowVisible == false)
                {
                    // NaN marks the position as unset, which makes the block below centre the
                    // window.
                    userSettings.Left = double.NaN;
                    userSettings.Top = double.NaN;
                }
            }


            // This runs when the position is unset, either because no saved value exists or
            // because the check above rejected it.
            if (double.IsNaN(userSettings.Left) || double.IsNaN(userSettings.Top))
            {
                //Centralize the VideoVBOX Setup so that the window is visible
                System.Drawing.Rectangle visibleScreenArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;

                // The size is clamped before centring so the computed offset is never negative.
                if (this.Width > visibleScreenArea.Width)
                {
                    this.Width = visibleScreenArea.Width;
                }

                // For example, a working area 1920 wide and a window 1200 wide give Left = (1920 -
                // 1200) / 2 = 360.
                Left = (visibleScreenArea.Width - this.Width) / 2;

                // This keeps the window from starting left of the working area, e.g. when the
                // area's left edge lies beyond the computed offset.
                if (Left < visibleScreenArea.Left)
                {
                    Left = (double)visibleScreenArea.Left;
                }

                if (this.Height > visibleScreenArea.Height)
                {
                    this.Height = visibleScreenArea.Height;
                }

                Top = (visibleScreenArea.Height - this.Height) / 2;

                if (Top < visibleScreenArea.Top)
                {
                    Top = (double)visibleScreenArea.Top;
                }
            }
        }


        /// <summary>
        /// Resets the users settings to their defaults and loads them
        /// </summary>
        private void ResetUserSettings()
        {
            // Reset restores the default values. Reloading then rebinds the window to them and
            // copies them into the scene properties.
            userSettings.Reset();
            LoadUserSettings();
        }
        #endregion //Events Handlers

        #region Event Callbacks
        /// <summary>
        /// Called whenever the main form is closing
        /// </summary>
        /// <param name="sender">The object which triggered the event</param>
        /// <param name="e">The properties of the event</param>
        private void mainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SceneProperties sp = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

            // Closing is refused while a progress operation is running. A non-zero value or
            // non-empty text counts as running, and both must be cleared before the window can
            // close.
            e.Cancel = (sp.ProgressValue != 0) || sp.ProgressText != string.Empty;

            if (!e.Cancel)
            {
                // If an information message is already showing, closing is cancelled and a
                // minimized window is restored, so the user can see and answer that message first.
                if (((InformationMessage)Application.Current.Resources["InformationMessage"]).DisplayMessage)
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }
                    e.Cancel = true;
                }
                else
                {
                    //If the scene has been modified then ask the use if they want to save  before exit
                    e.Cancel = !checkForSceneSaved();

                    if (!e.Cancel)
                    {
                        // The cast requires ApplicationCOMPort to be a
                        // Melmevo.Comms.LowLevel.COMPort.
                        userSettings.SelectedCOMPort = ((Melmevo.Comms.LowLevel.COMPort)ApplicationCOMPort).Settings.PortName;
                        userSettings.MainWindowColumnSize = mainWindowColumn.Width;
                        userSettings.SceneSelectionRowHeight = ScenesTabPage.sceneSelectionRow.Height;
                        userSettings.ElementSelectionRowHeight = ElementsTabPage.elementSelectionRow.Height;
                        // With the two-way binding removed, the saved state can be changed below
                        // without that change being applied to the closing window.
                        BindingOperations.ClearBinding((DependencyObject)this, WindowStateProperty);

                        // A minimized state is never saved, so the next start opens with a visible
                        // window.
                        if (userSettings.WindowState == WindowState.Minimized)
                        {
                            userSettings.WindowState = WindowState.Normal;
                        }

                        // These assignments mirror the scene preferences applied in
                        // LoadUserSettings.
                        userSettings.ShowGrid = sp.GridSettings.ShowGrid;
                        userSettings.GridSpacing = sp.GridSettings.GridSpacing;
                        userSettings.DefaultVideoVBOXDataBase = sp.DefaultVideoVBOXDataBase;
                        userSettings.VideoFormat = sp.Video.Format;
                        userSettings.VideoQuality = sp.Video.Quality;
                        userSettings.VideoFilter = sp.VideoFilter;
                        userSettings.AudioChannels = sp.Audio.Channels;
                        userSettings.CustomColours = sp.CustomColours;
                        // Save is called only after every field has been copied, so one call
                        // stores the complete set.
                        userSettings.Save();

                        // The recent-scenes list is kept per user, under the local application
                        // data folder.
                        string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        folderPath += "\\Melmevo\\VBHD\\Recent Scenes";

                        // An empty list writes nothing, so any list file already on disk is left
                        // unchanged.
                        if (sp.RecentSceneList.Count > 0)
                        {

                            // CreateDirectory also creates any missing parent folders.
                            if (!Directory.Exists(folderPath))
                            {
                                Directory.CreateDirectory(folderPath);
                            }

                            try
                            {
                                // The file is overwritten with one scene per line. If writing
                                // fails, the error is shown and closing carries on.
                                using (TextWriter writer = new StreamWriter(folderPath + "\\Local Recent Scenes List.TXT"))
                                {
                                    foreach (string scene in sp.RecentSceneList)
                                    {
                                        writer.WriteLine(scene);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Error"], ex.Message);
                            }
                        }
                    }
                }

                // The new instance is started from the executing assembly's location, with the
                // working directory set to that folder so relative paths resolve the same way.
                // A close cancelled above keeps this instance, so nothing restarts.
                if (RestartRequired && !e.Cancel)
                {
                    Process process = new Process();
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    Application.Current.Shutdown();
                    FileInfo fileInfo = new FileInfo(assembly.Location);
                    Environment.CurrentDirectory = fileInfo.DirectoryName;
                    Process.Start(assembly.Location);
                }
            }
        }
        #endregion //Event Callbacks
    }
}
