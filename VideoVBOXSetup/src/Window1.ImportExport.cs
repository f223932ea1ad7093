/*
 * Handles the import and export side of the main window: deleting thumbnails from the
 * import/export pane, dropping scene or element thumbnails onto the main view, and moving scenes,
 * groups and single elements in and out of tar archives. Imports pick a file and extract it into a
 * folder under the local application data temp area. The result is then loaded by a completion
 * handler that is chosen when the extraction starts. Scene and group exports validate the
 * elements, build the target file name, let ElementFileRoutines write the content to a folder, and
 * then compress that folder on the dispatcher, while completion handlers write status back. Every
 * step shares the SceneProperties object kept in the application resources as
 * currentSceneProperties, whose ProgressText, ProgressValue, SceneBusy and SceneFullName drive the
 * interface, and the per-type folders such as GAUGES or DBLBAR written on element export are the
 * ones looked for on element import.
 */
namespace VideoVBOXSetup {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using VideoVBOXSetup.DataTypes;
    using Melmevo.DataTypes;
    using System.ComponentModel;
    using System.Windows.Media.Effects;
    using System.Collections.ObjectModel;
    using System.Timers;
    using System.Windows.Media.Animation;
    using System.Windows.Interop;
    using VideoVBOXSetup.File_Routines;
    using VideoVBOXSetup.Data_Linked_Elements;
    using System.Xml.Serialization;
    using System.Windows.Threading;
    using Melmevo.Compression;
    using VideoVBOXSetup.Views;
    using System.IO;
    using Application = System.Windows.Application;

    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window {

        /// <summary>
        /// Removes the selected element from the scene designer that is its direct visual parent.
        /// If the element sits under any other parent, nothing happens.
        /// </summary>
        private void OnDeleteSelectedElementClick(object sender, EventArgs e) {
            SceneProperties CurrentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            // The as-cast yields null whenever the selected element's visual parent is not a
            // SceneDesigner, and that is what turns the delete into a no-op in that case.
            SceneDesigner parent = VisualTreeHelper.GetParent(CurrentSceneProperties.SelectedDataLinkedElement) as SceneDesigner;
            if (parent != null) {
                parent.DeleteElement(CurrentSceneProperties.SelectedDataLinkedElement);
            }
        }

        /// <summary>
        /// Handle deletion of scenes from the import/export pane
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="directoryToDelete"></param>
        /// <param name="imageURI"></param>
        /// <param name="list"></param>
        private void DeleteSceneOrElement(object sender, string directoryToDelete, Uri imageURI, ObservableCollection<Uri> list) {
            // Builds a one-item context menu on the fly and opens it at the sender; the delete
            // itself runs only when the user clicks that item and then confirms in the dialog.
            ContextMenu contextMenu = new ContextMenu();
            MenuItem item = new MenuItem();
            item.Header = (string)Application.Current.Resources["DeleteQuery"];
            item.Click += new RoutedEventHandler((object o, RoutedEventArgs args) => {
                FileInfo fileInformation = new FileInfo(imageURI.LocalPath);
                // The confirmation text names the item by cutting the thumbnail file name at
                // "_THUMBNAIL", so "Lap1_THUMBNAIL.png" is shown as "Lap1". ShowDialog().Value
                // reads the nullable result, and only true proceeds.
                if (new File_Routines.InputQueryDialog() {
                    Title = (string)Application.Current.Resources["Confirmation"],
                    Owner = Application.Current.MainWindow,
                    Message = { Text = (string)Application.Current.Resources["DeleteQuery"] + " " + fileInformation.Name.Remove(fileInformation.Name.IndexOf("_THUMBNAIL")) + "?" }
                }.ShowDialog().Value) {
                    // Nothing is deleted if the scene or element directory is already gone.
                    if (Directory.Exists(directoryToDelete)) {
                        string fileToDelete = imageURI.LocalPath; // since we're going to be manipulating the URI collection, we need to capture the string
                        // The URI is dropped from the observable collection before the file is
                        // touched, and DoEvents then pumps pending messages so the pane can react
                        // to the removal before deletion is attempted.
                        ClearUriReference(fileToDelete, list);
                        System.Windows.Forms.Application.DoEvents();
                        // The directory is removed only after a successful thumbnail delete; if
                        // the thumbnail file no longer exists at this point, the directory is left
                        // in place.
                        if (File.Exists(fileToDelete)) {
                            bool fileDeleted = false;
                            uint tryCount = 0;
                            // Retries the delete in a tight loop. Because tryCount is
                            // post-incremented inside the test, the body runs at most 101 times:
                            // the test sees 0 through 100 and stops once it reads 100.
                            do {
                                fileDeleted = DeleteFile(fileToDelete);
                                if (fileDeleted)
                                    break;
                            } while (tryCount++ < 100);
                            // Once every retry has failed, the user is told which file could not
                            // be deleted and the directory is kept.
                            if (!fileDeleted) {
                                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["ErrorOccurredDeletingFile"] + Environment.NewLine + fileToDelete);
                                fileToDelete = string.Empty;
                                return;
                            }
                            // The recursive delete removes the directory together with everything
                            // still inside it.
                            Directory.Delete(directoryToDelete, true);
                        }
                    }
                }
            });
            contextMenu.Items.Add(item);
            contextMenu.PlacementTarget = sender as UIElement;
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Removes the URI for fileName from the list, but only while the file still exists on
        /// disk. The match relies on Uri equality with a URI built from the same local path, and a
        /// path that is not in the list is simply ignored.
        /// </summary>
        private void ClearUriReference(string fileName, ObservableCollection<Uri> List) {
            if (File.Exists(fileName)) {
                Uri referenceToFile = new Uri(fileName);
                if (List.IndexOf(referenceToFile) >= 0) {
                    List.Remove(referenceToFile);
                }
                referenceToFile = null;
            }
        }

        /// <summary>
        /// Returns true when the file is gone afterwards, including when it never existed, and
        /// false when File.Delete throws, for instance because the file is still open. Each call
        /// forces a full garbage collection and pumps pending messages before trying, so the retry
        /// loop's repeated calls are not cheap.
        /// </summary>
        private bool DeleteFile(string file) {
            bool deleted = false;
            //This will release any file handlers
            GC.Collect();
            System.Windows.Forms.Application.DoEvents();
            try {
                if (File.Exists(file)) {
                    File.Delete(file);
                }
                deleted = true;
            } catch {
                deleted = false;
            }
            return deleted;
        }

        /// <summary>
        /// Dispatches a drop by the type of its dragData payload. Scenes load through
        /// OnSceneSelected, and elements go to OnElementSelected with the drop point measured
        /// relative to mainViewWindow, so they land where they were released. A drop without a
        /// dragData payload is ignored, and an unknown type shows an information message with empty
        /// text.
        /// </summary>
        private void DropImage(object sender, System.Windows.DragEventArgs e) {
            dragData dData = (dragData)e.Data.GetData(typeof(dragData));
            if (dData != null) {
                switch (dData.dataType) {
                    case dragDataType.Scene:
                        OnSceneSelected(this, new sceneSelectedEventArgs(dData.uri));
                        break;
                    case dragDataType.Element:
                        OnElementSelected(this, new elementSelectedEventArgs(dData.uri), e.GetPosition(mainViewWindow));
                        break;
                    default:
                        ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], string.Empty);
                        break;
                }
            }
        }

        /// <summary>
        /// Forwards the drop only when the pointer, measured relative to this window, lies over the
        /// main view window, so drops elsewhere on the window do nothing.
        /// </summary>
        private void DropImageOnMainWindow(object sender, System.Windows.DragEventArgs e) {
            if (HelperFunctions.CheckForMouseOverMainViewWindow(this, e.GetPosition(this))) {
                DropImage(sender, e);
            }
        }

        /// <summary>
        /// Sets the drag cursor feedback with the same position test used on drop: every effect is
        /// allowed over the main view window and none elsewhere.
        /// </summary>
        private void mainViewWindow_DragEnter(object sender, DragEventArgs e) {
            if (HelperFunctions.CheckForMouseOverMainViewWindow(this, e.GetPosition(this))) {
                e.Effects = DragDropEffects.All;
            } else {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Extracts a scene (.SCN) or group (.GEL) archive into its own temp folder and leaves the
        /// loading to the completion handler picked by isGroupImport.
        /// </summary>
        private void ImportScene(string SceneName, bool isGroupImport) {
            SceneProperties CurrentSceneProperties = ((SceneProperties)Application.Current.Resources["currentSceneProperties"]);
            // SceneFullName is cleared first so the scene being imported is not tied to an earlier
            // file.
            CurrentSceneProperties.SceneFullName = string.Empty;
            string extractPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            extractPath += "\\Melmevo\\VBHD\\temp\\";
            FileInfo fi = new FileInfo(SceneName);
            // The folder is named after the archive without its extension, so "D:\Scenes\Lap.SCN"
            // extracts into ...\temp\Lap.
            extractPath += fi.Name.Remove(fi.Name.IndexOf(fi.Extension));
            // A folder left by an earlier import of the same name is deleted recursively so that
            // old files cannot mix with the new extraction. The second check stops the import with
            // a message if the folder is still present afterwards.
            if (Directory.Exists(extractPath)) {
                // delete folder
                Directory.Delete(extractPath, true);
            }
            if (Directory.Exists(extractPath)) {
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["CannotExtractElement"] + Environment.NewLine + (string)Application.Current.Resources["ElementAlreadyExists"]);
                return;
            }
            Directory.CreateDirectory(extractPath);
            Melmevo.Compression.ZipFolderUtil zipUtil = new Melmevo.Compression.ZipFolderUtil();
            // The completion handler is chosen here, which lets the same extraction code serve
            // both scenes and groups, and extraction progress is routed to unzip_ProgressChanged.
            zipUtil.ZipActionCompleted += isGroupImport ? new EventHandler<ZipEventArgs>(unzipGroup_ZipActionCompleted) : new EventHandler<ZipEventArgs>(unzipScene_ZipActionCompleted);
            zipUtil.ProgressChanged += new EventHandler<Melmevo.Compression.ProgressChangedEventArgs>(unzip_ProgressChanged);
            try {
                zipUtil.TarExtract(SceneName, extractPath, // no password for the time being
                    Melmevo.Compression.TarCompressionMode.store,
                    Melmevo.Compression.OnZipOutputExists.Overwrite, Melmevo.Compression.OnZipComplete.None);
            } catch (Exception exSerial) {
                // An extraction failure shows the raw exception text first and then a localized
                // message chosen by import kind; the temp folder created above is not removed.
                MessageBox.Show(exSerial.Message);
                if (isGroupImport) {
                    ((InformationMessage)Application.Current.Resources["InformationMessage"]).InputQuery((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["An error occurred whilst trying to extract the group file."], false, InformationMessageButton.OK);
                } else {
                    ((InformationMessage)Application.Current.Resources["InformationMessage"]).InputQuery((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["An error occurred whilst trying to extract the scene file."], false, InformationMessageButton.OK);
                }
            }
        }

        /// <summary>
        /// Shared handler for the scene and group import menu items, where a sender equal to
        /// importGroupMainMenu means a group import. Only a scene import first calls
        /// checkForSceneSaved, and it gives up when that returns false.
        /// </summary>
        public void OnImportScene(object sender, EventArgs e) {
            bool importingGroup = sender == importGroupMainMenu;
            if (!importingGroup && !checkForSceneSaved()) {
                return;
            }
            using (System.Windows.Forms.OpenFileDialog sceneSelector = new System.Windows.Forms.OpenFileDialog()) {
                sceneSelector.DefaultExt = importingGroup ? ".GEL" : ".SCN";
                sceneSelector.Filter = importingGroup ? (string)Application.Current.Resources["GELFilter"] : (string)Application.Current.Resources["SCNFilter"];
                // The chosen name must end with the default extension after upper-casing, so
                // "lap.scn" passes as ".SCN", while any other extension is ignored without a
                // message.
                if (sceneSelector.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK) && sceneSelector.FileName.ToUpper().EndsWith(sceneSelector.DefaultExt)) {
                    ImportScene(sceneSelector.FileName, importingGroup);
                }
            }
        }

        /// <summary>
        /// Mirrors packing or extraction progress into the shared scene properties and pumps messages so the
        /// bar redraws during the work.
        /// </summary>
        private void unzip_ProgressChanged(object sender, Melmevo.Compression.ProgressChangedEventArgs e) {
            SceneProperties CurrentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            CurrentSceneProperties.ProgressText = e.message;
            CurrentSceneProperties.ProgressValue = e.percentComplete;
            System.Windows.Forms.Application.DoEvents();
        }

        private void unzipScene_ZipActionCompleted(object sender, ZipEventArgs e) {
            unzipCompleted(e, false);
        }

        private void unzipGroup_ZipActionCompleted(object sender, ZipEventArgs e) {
            unzipCompleted(e, true);
        }

        /// <summary>
        /// Finishes a scene or group import once extraction is done. It resets the progress display
        /// and reads the camera settings for scenes, then walks graphicscfg\scenelist.cfg in the
        /// extracted folder and loads each scene listed there. If that list file is missing,
        /// nothing is loaded and no message is shown.
        /// </summary>
        private void unzipCompleted(ZipEventArgs e, bool isGroup) {
            SceneProperties CurrentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            // zip complete
            CurrentSceneProperties.ProgressText = string.Empty;
            string SceneName = string.Empty;
            CurrentSceneProperties.ProgressValue = 0;
            // An HD scene's camera settings, read before its elements so that the loaded scene starts unmodified.
            if (!isGroup && File.Exists(e.output + "\\CAMERA.CFG")) {
                ReadCameraSettings(e.output + "\\CAMERA.CFG");
            }
            if (File.Exists(e.output + "\\graphicscfg\\scenelist.cfg")) {
                using (TextReader tr = new StreamReader(e.output + "\\graphicscfg\\scenelist.cfg")) {
                    string line;
                    // Lines are read in order, so a "name=" line applies to every "scene=" line
                    // after it until another name line replaces it.
                    while ((line = tr.ReadLine()) != null) {
                        if (line.StartsWith("name=")) {
                            SceneName = line.Remove(0, 5);
                        } else if (line.StartsWith("scene=")) {
                            // A scene entry becomes an upper-case Windows relative path under
                            // graphicscfg, so "scene=scenes/lap.cfg" turns into "SCENES\LAP.CFG".
                            line = line.Remove(0, 6);
                            line = line.Replace("/", "\\");
                            line = line.ToUpper();
                            // Each scene entry gets a new ElementFileRoutines whose sceneLoaded
                            // and newElementLoaded events are wired to this window, so loaded
                            // elements are created through OnCreateNewElement.
                            ElementFileRoutines elementRoutines = new ElementFileRoutines();
                            elementRoutines.sceneLoaded += new EventHandler(OnSceneLoaded);
                            elementRoutines.newElementLoaded += new EventHandler<newElementEventArgs>(OnCreateNewElement);
                            // Without a preceding name line, the scene takes the archive's file
                            // name without its extension, so "Lap.SCN" gives "Lap".
                            if (String.IsNullOrEmpty(SceneName)) {
                                FileInfo fi = new FileInfo(e.input);
                                SceneName = fi.Name.Remove(fi.Name.IndexOf(fi.Extension));
                            }
                            // A scene keeps the archive path as its full name, while a group
                            // import leaves the full name empty.
                            if (!isGroup) {
                                CurrentSceneProperties.SceneFullName = e.input;
                            } else {
                                CurrentSceneProperties.SceneFullName = string.Empty;
                            }
                            elementRoutines.LoadScene(new FileInfo(e.output + "\\graphicscfg\\" + line), SceneName, isGroup);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Import a element from a custom elm file
        /// </summary>
        /// <param name="ElementName"></param>
        private void ImportElement(string ElementName) {
            // Extracts a .ELM archive into a fresh folder under temp\Import\Element, and
            // unzipElement_ZipActionCompleted then finds and loads the element. Unlike
            // ImportScene, this method does not catch extraction errors, so they reach the caller.
            string extractPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            extractPath += "\\Melmevo\\VBHD\\temp\\Import\\Element\\";
            FileInfo fi = new FileInfo(ElementName);
            // The current file time is appended to the name, so "Speedo.ELM" becomes Speedo
            // followed by a long tick count, and the existence check below fires only if two
            // imports share the same tick.
            extractPath += fi.Name.Remove(fi.Name.IndexOf(fi.Extension)) + DateTime.Now.ToFileTime().ToString(); // make unique
            if (Directory.Exists(extractPath)) {
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["CannotExtractElement"] + Environment.NewLine + (string)Application.Current.Resources["ElementAlreadyExists"]);
                return;
            }
            Directory.CreateDirectory(extractPath);
            Melmevo.Compression.ZipFolderUtil zipUtil = new Melmevo.Compression.ZipFolderUtil();
            zipUtil.ZipActionCompleted += new EventHandler<ZipEventArgs>(unzipElement_ZipActionCompleted);
            zipUtil.TarExtract(ElementName, extractPath, // no password for the time being
                Melmevo.Compression.TarCompressionMode.store,
                Melmevo.Compression.OnZipOutputExists.Overwrite, Melmevo.Compression.OnZipComplete.None);
        }

        /// <summary>
        /// Import a element from a custom elm file
        /// </summary>
        private void OnImportElement(object sender, EventArgs e) {
            using (System.Windows.Forms.OpenFileDialog elementSelector = new System.Windows.Forms.OpenFileDialog()) {
                elementSelector.DefaultExt = ".ELM";
                elementSelector.Filter = (string)Application.Current.Resources["DLEFilter"];
                // Only names ending in .ELM after upper-casing are accepted; anything else is
                // dropped silently.
                if (elementSelector.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK) && elementSelector.FileName.ToUpper().EndsWith(".ELM")) {
                    ImportElement(elementSelector.FileName);
                }
            }
        }

        private void unzipElement_ZipActionCompleted(object sender, ZipEventArgs e) {
            // Loads the single element from an extracted .ELM folder. The element type comes from
            // the first top-level folder found, checked in a fixed order from GAUGES to DISPRANGE
            // that matches the folders OnExportElement writes, and an archive with none of these
            // folders throws.
            ElementType fType = ElementType.GAUGES;
            string baseUnzipPath = e.output;
            string fSearch = baseUnzipPath;
            if (Directory.Exists(baseUnzipPath + "\\GAUGES")) {
                fType = ElementType.GAUGES;
                fSearch += "\\GAUGES";
            } else if (Directory.Exists(baseUnzipPath + "\\DBLBAR")) {
                fType = ElementType.DBLBAR;
                fSearch += "\\DBLBAR";
            } else if (Directory.Exists(baseUnzipPath + "\\BAR")) {
                fType = ElementType.BAR;
                fSearch += "\\BAR";
            } else if (Directory.Exists(baseUnzipPath + "\\STATICIMAGES")) {
                fType = ElementType.STATICIMAGES;
                fSearch += "\\STATICIMAGES";
            } else if (Directory.Exists(baseUnzipPath + "\\STATICLABELS")) {
                fType = ElementType.STATICLABELS;
                fSearch += "\\STATICLABELS";
            } else if (Directory.Exists(baseUnzipPath + "\\TRACKMAPS")) {
                fType = ElementType.TRACKMAPS;
                fSearch += "\\TRACKMAPS";
            } else if (Directory.Exists(baseUnzipPath + "\\AUTOTRACKMAPS")) {
                fType = ElementType.AUTOTRACKMAPS;
                fSearch += "\\AUTOTRACKMAPS";
            } else if (Directory.Exists(baseUnzipPath + "\\TEXT")) {
                fType = ElementType.TEXT;
                fSearch += "\\TEXT";
            } else if (Directory.Exists(baseUnzipPath + "\\SIMPLESHAPES")) {
                fType = ElementType.SIMPLESHAPES;
                fSearch += "\\SIMPLESHAPES";
            } else if (Directory.Exists(baseUnzipPath + "\\GPLOT")) {
                fType = ElementType.GPLOT;
                fSearch += "\\GPLOT";
            } else if (Directory.Exists(baseUnzipPath + "\\DISPRANGE")) {
                fType = ElementType.DISPRANGE;
                fSearch += "\\DISPRANGE";
            } else {
                throw new ArgumentOutOfRangeException("unzipElement_ZipActionCompleted" + Environment.NewLine + "Unrecognised element extracted");
            }
            DirectoryInfo di = new DirectoryInfo(fSearch);
            System.IO.DirectoryInfo[] aDirectories = di.GetDirectories();
            // elm can only contain one element - so we should only ever get one element here
            if (aDirectories.Length != 1) {
                throw new ArgumentException("unzipElement_ZipActionCompleted" + Environment.NewLine + "Too many subdirectories cannot extract data");
            }
            // relativePath keeps its leading backslash. With fSearch ending in "\GAUGES" and the
            // element folder "\GAUGES\Speedo", relativePath is "\Speedo" and the expected data
            // file is "...\GAUGES\Speedo\Speedo.CFG".
            string relativePath = aDirectories[0].FullName.Remove(0, fSearch.Length);
            string fullPathToElementDataSource = aDirectories[0].FullName + aDirectories[0].FullName.Remove(0, fSearch.Length) + ".CFG";
            // A double bar is recognised by its companion "_LATACC.CFG" or "_LONGACC.CFG" file
            // rather than by the main CFG, and fSearch then becomes the bare relative file name,
            // such as "Speedo.CFG", instead of a full path.
            if (fType == ElementType.DBLBAR) {
                string elementFileWithoutExtension = fullPathToElementDataSource.Remove(fullPathToElementDataSource.IndexOf(".CFG"));
                // need to check for LONG | LAT files
                fSearch = string.Empty;
                foreach (FileInfo fi in aDirectories[0].GetFiles()) {
                    if (fi.FullName == elementFileWithoutExtension + "_LATACC.CFG" || fi.FullName == elementFileWithoutExtension + "_LONGACC.CFG") {
                        fSearch = relativePath.Remove(0, 1) + ".CFG";
                        break;
                    }
                }

            } else {
                // Every other type needs the exact CFG named after its folder. If that file is
                // absent, fSearch stays empty and the import ends without loading or reporting
                // anything.
                fSearch = string.Empty;
                foreach (FileInfo fi in aDirectories[0].GetFiles()) {
                    if (fi.FullName == fullPathToElementDataSource) {
                        fSearch = fi.FullName;
                        break;
                    }
                }
            }
            // only continue if we have something to load
            if (fSearch != string.Empty) {
                // LoadElementFile receives the extracted root with a trailing backslash and places
                // the element at the origin. A false result ends in an exception for every type
                // detected above.
                if (!LoadElementFile(fType, new FileInfo(fSearch), baseUnzipPath + "\\", "\\DBLBAR\\" + relativePath + "\\" + fSearch, new Point(0, 0))) {
                    if (fType == ElementType.GROUPED) {
                        MessageBox.Show("To Do - Load Grouped element");
                    } else {
                        throw new ArgumentOutOfRangeException("unzipElement_ZipActionCompleted" + Environment.NewLine + "Unrecognised element type");
                    }
                }
            }
        }

        private void OnExportScene(object sender, EventArgs e) {
            // Exports either the whole scene or one group. The group name comes from the group
            // export menu, which uses the selected element's group or "RubberBandSelectionGroup"
            // when nothing is selected, or from a DataLinkedElement sender that carries a group.
            // Otherwise the name stays empty and the whole scene is exported.
            SceneProperties CurrentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            // ensure it keeps focus if in broadcast UI
            if (CurrentSceneProperties.IsBroadcastCameraSetup) {
                broadcastCameraSettingsView.ExposureSlider.Focus();
            }
            string GroupName = string.Empty;
            if (sender == exportGroupMainMenu) {
                GroupName = CurrentSceneProperties.SelectedDataLinkedElement == null ? "RubberBandSelectionGroup" : CurrentSceneProperties.SelectedDataLinkedElement.Properties.GroupName;
            }
            if (sender is DataLinkedElement && !string.IsNullOrEmpty((sender as DataLinkedElement).Properties.GroupName)) {
                GroupName = (sender as DataLinkedElement).Properties.GroupName;
            }
            // Validation covers every child layer for a scene export but only the group's members
            // otherwise. It stops at the first element that ElementFileRoutines rejects, and in
            // that case no dialog opens.
            bool checkOK = true;
            foreach (ChildLayer cl in CurrentSceneProperties.ChildLayers) {
                if (string.IsNullOrEmpty(GroupName) || string.Equals(GroupName, cl.Child.Properties.GroupName)) {
                    checkOK = ElementFileRoutines.IsElementOKToSave(cl.Child);
                }
                if (!checkOK) {
                    break;
                }
            }
            if (checkOK) {
                using (System.Windows.Forms.SaveFileDialog dataFileSaver = new System.Windows.Forms.SaveFileDialog()) {
                    string msvFormat = string.Empty;
                    // Determine whether this is a scene or group save
                    if (string.IsNullOrEmpty(GroupName)) {
                        // The video format becomes an infix in the scene file name, so PAL gives
                        // ".PAL" and the saved file is Name.PAL.SCN; a format not listed here
                        // leaves the infix empty.
                        switch (CurrentSceneProperties.Video.Format) {
                            case videoFormat.PAL:
                                msvFormat = ".PAL";
                                break;
                            case videoFormat.NTSC:
                                msvFormat = ".NTSC";
                                break;
                            case videoFormat.HD:
                                msvFormat = ".HD";
                                break;
                        }
                        dataFileSaver.DefaultExt = ".SCN";
                        dataFileSaver.Filter = (string)Application.Current.Resources["SCNFilter"];
                    } else {
                        dataFileSaver.DefaultExt = ".GEL";
                        dataFileSaver.Filter = (string)Application.Current.Resources["GELFilter"];
                    }
                    // The dialog's own overwrite prompt is off because the final name is known
                    // only after the rewriting below, and the existing-file check is made against
                    // that final name.
                    dataFileSaver.OverwritePrompt = false;
                    dataFileSaver.AddExtension = true;
                    if (dataFileSaver.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK)) {
                        // sceneFile captures the name as chosen, before FileName is rewritten, and
                        // the scene name is later taken from it.
                        FileInfo sceneFile = new FileInfo(dataFileSaver.FileName);
                        // Both default extensions are four characters long, which the fixed
                        // removal of four characters relies on.
                        if (dataFileSaver.FileName.ToUpper().EndsWith(dataFileSaver.DefaultExt)) {
                            // get rid of default ext before checking for .PAL
                            dataFileSaver.FileName = dataFileSaver.FileName.Remove(dataFileSaver.FileName.Length - 4);
                        }
                        // For PAL, "C:\X\Lap.PAL.SCN" is cut to "C:\X\Lap.PAL" and then to
                        // "C:\X\Lap". The scene name from sceneFile is "Lap.PAL", and cutting off
                        // any .PAL, .NTSC or .HD part gives "Lap". The infix and extension are
                        // then added back to give "C:\X\Lap.PAL.SCN", and a name chosen without
                        // the infix gains it the same way. With an empty infix, EndsWith("") is
                        // true and removes nothing.
                        if (string.IsNullOrEmpty(GroupName)) {
                            // Check if scene name contains .PAL - i.e. Video not disabled
                            if (dataFileSaver.FileName.ToUpper().EndsWith(msvFormat)) {
                                // remove .PAL
                                dataFileSaver.FileName = dataFileSaver.FileName.Remove(dataFileSaver.FileName.Length - msvFormat.Length);
                            }
                            // work out batch name
                            string fName = sceneFile.Name.Substring(0, sceneFile.Name.Length - sceneFile.Extension.Length);
                            if (fName.Contains(".PAL")) {
                                fName = fName.Substring(0, fName.IndexOf(".PAL"));
                            }
                            if (fName.Contains(".NTSC")) {
                                fName = fName.Substring(0, fName.IndexOf(".NTSC"));
                            }
                            if (fName.Contains(".HD")) {
                                fName = fName.Substring(0, fName.IndexOf(".HD"));
                            }
                            CurrentSceneProperties.SceneName = fName;
                            // add .PAL
                            dataFileSaver.FileName += msvFormat;
                        } else {
                            // The new group name is the chosen file name without its folder and
                            // extension, so "C:\X\Dash.GEL" gives "Dash". Every element in the old
                            // group is renamed to it, and the renamed group is the one saved.
                            string newGroupName = dataFileSaver.FileName.Contains("\\") ? dataFileSaver.FileName.Substring(dataFileSaver.FileName.LastIndexOf("\\") + 1) : dataFileSaver.FileName;
                            foreach (ChildLayer cl in CurrentSceneProperties.ChildLayers) {
                                if (string.Equals(GroupName, cl.Child.Properties.GroupName)) {
                                    cl.Child.Properties.GroupName = newGroupName;
                                }
                            }
                            GroupName = newGroupName;
                        }
                        // add the extension
                        if (!dataFileSaver.DefaultExt.StartsWith(".")) {
                            dataFileSaver.FileName += ".";
                        }
                        dataFileSaver.FileName += dataFileSaver.DefaultExt;
                        // The full path including its extension may be at most 150 characters. The
                        // message states the excess, so a 153-character path reports 3 characters,
                        // and the singular word is used when the excess is exactly 1.
                        bool fileNameGood = true;
                        // check max length of full path + filename + extension
                        if (dataFileSaver.FileName.Length > 150) {
                            int errVal = dataFileSaver.FileName.Length - 150;
                            string errMessage = string.Empty;
                            if (string.IsNullOrEmpty(GroupName))
                                errMessage = (string)Application.Current.Resources["SceneNameTooLong"] + Environment.NewLine + Environment.NewLine + (string)Application.Current.Resources["FileNameTooLong"] + " " + errVal.ToString() + " ";
                            else
                                errMessage = (string)Application.Current.Resources["GroupNameTooLong"] + Environment.NewLine + Environment.NewLine + (string)Application.Current.Resources["FileNameTooLong"] + " " + errVal.ToString() + " ";
                            if (errVal > 1)
                                errMessage += (string)Application.Current.Resources["characters"];
                            else
                                errMessage += (string)Application.Current.Resources["character"];
                            ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], errMessage);
                            fileNameGood = false;
                        } else if (File.Exists(dataFileSaver.FileName)) {
                            // An existing file is overwritten only when the user answers Yes.
                            fileNameGood = ((InformationMessage)Application.Current.Resources["InformationMessage"]).InputQuery(
                                    (string)Application.Current.Resources["Confirmation"],
                                    (string)Application.Current.Resources["File already exists"] + Environment.NewLine + (string)Application.Current.Resources["OverwriteQuery"],
                                    false,
                                    InformationMessageButton.YesNo);
                        }
                        if (fileNameGood) {
                            // Let the main window know we're doing something so it can busy everything off
                            CurrentSceneProperties.SceneBusy = true;
                            // SceneBusy stays set through writing and compressing and is cleared
                            // in zipComplete. SaveSceneForUpload writes the content and raises
                            // SceneSaved, and that event starts the compression.
                            ElementFileRoutines elementWriter = new ElementFileRoutines();
                            elementWriter.SceneSaved += new EventHandler<File_Routines.SceneSavedEventArgs>(saveSceneForExport_SceneSaved);
                            elementWriter.SaveSceneForUpload(mainViewWindow, zoomSlider, dataFileSaver.FileName, GroupName);
                        }
                    }
                }
            }
            // Always do this to ensure text box visible
            Application.Current.Dispatcher.BeginInvoke(new Action(() => CommandManager.InvalidateRequerySuggested()));
        }

        private void saveSceneForExport_SceneSaved(object sender, SceneSavedEventArgs e) {
            // Runs once the scene or group has been written to a folder. It shows the compressing
            // message, yields to the GUI, and then queues the compression of e.rootDir into
            // e.exportFileName on this window's dispatcher.
            SceneProperties CurrentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            CurrentSceneProperties.ProgressText = (string)Application.Current.Resources["CompressingScene"];
            // Give it a bit of time to get the GUI updated before we block the UI thread to zip the file
            HelperFunctions.WaitForPriority();
            CompressSceneDelegate compressScene = delegate() {
                Melmevo.Compression.ZipFolderUtil zipUtil = new Melmevo.Compression.ZipFolderUtil();
                // An export whose target ends in HDOverlay\TempOverlay.SCN, compared without
                // regard to case, gets the overlay handler. Every other export picks the group or
                // scene handler from e.IsGroup.
                if(e.exportFileName.EndsWith(@"HDOverlay\TempOverlay.SCN", StringComparison.OrdinalIgnoreCase)) {
                    zipUtil.ZipActionCompleted += new EventHandler<ZipEventArgs>(zipSceneForOverlay_ZipActionCompleted);
                } else {
                    zipUtil.ZipActionCompleted += e.IsGroup ? new EventHandler<ZipEventArgs>(zipGroupForExport_ZipActionCompleted) : new EventHandler<ZipEventArgs>(zipSceneForExport_ZipActionCompleted);
                }
                // Compression progress reuses the extraction progress handler, so packing and
                // extraction drive the same bar.
                zipUtil.ProgressChanged += new EventHandler<Melmevo.Compression.ProgressChangedEventArgs>(unzip_ProgressChanged);
                zipUtil.TarCompress(e.rootDir, e.exportFileName, Melmevo.Compression.TarCompressionMode.store, // no password for the time being
                    Melmevo.Compression.OnZipOutputExists.Overwrite, Melmevo.Compression.OnZipComplete.None);
            };
            this.Dispatcher.BeginInvoke(compressScene);
        }

        private void zipSceneForOverlay_ZipActionCompleted(object sender, ZipEventArgs e) {
            // After the overlay archive is built, the overlay software is started with that
            // archive, and only then is the busy state cleared.
            StartOverlaySoftware(e.output);
            zipComplete();
        }

        private void zipSceneForExport_ZipActionCompleted(object sender, ZipEventArgs e) {
            SceneProperties CurrentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            CurrentSceneProperties.ProgressText = (string)Application.Current.Resources["SceneExported"];
            // The scene now refers to the archive that was just written.
            CurrentSceneProperties.SceneFullName = e.output;
            zipComplete();
        }

        private void zipGroupForExport_ZipActionCompleted(object sender, ZipEventArgs e) {
            SceneProperties CurrentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            // A group export leaves SceneFullName unchanged.
            CurrentSceneProperties.ProgressText = (string)Application.Current.Resources["GroupExported"];
            zipComplete();
        }

        private void zipComplete() {
            // Shared end of every export: it resets the progress bar and clears SceneBusy, and it
            // leaves the completion message in ProgressText.
            SceneProperties CurrentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            // zip complete
            CurrentSceneProperties.ProgressValue = 0;
            CurrentSceneProperties.SceneBusy = false;
        }

        private void OnExportElement(object sender, EventArgs e) {
            // Exports the selected element to a .ELM file, but only when an element is selected
            // and ElementFileRoutines accepts it. The element is first written into a fresh
            // staging folder under temp\Export\Element, named from the target file plus a file
            // time, with a subfolder for the element type.
            SceneProperties CurrentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            if (CurrentSceneProperties.SelectedDataLinkedElement != null) {
                if (ElementFileRoutines.IsElementOKToSave(CurrentSceneProperties.SelectedDataLinkedElement)) {
                    using (System.Windows.Forms.SaveFileDialog elementSaver = new System.Windows.Forms.SaveFileDialog()) {
                        elementSaver.DefaultExt = ".ELM";
                        elementSaver.Filter = (string)Application.Current.Resources["DLEFilter"];
                        if (elementSaver.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK)) {
                            // A missing .ELM extension is appended so that the archive name and
                            // the staging names agree.
                            if (!elementSaver.FileName.ToUpper().EndsWith(".ELM"))
                                elementSaver.FileName += ".ELM";
                            ElementFileRoutines elementWriter = new ElementFileRoutines();
                            elementWriter.ElementSaved += new EventHandler<ElementSavedEventArgs>(saveElementForExport_ElementSaved);
                            string basePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                            FileInfo fi = new FileInfo(elementSaver.FileName);
                            DateTime dNow = DateTime.Now;
                            // "Speedo.ELM" holding a GAUGES element gives
                            // ...\Export\Element\Speedo_ followed by the file time and then
                            // \GAUGES, and the same timestamp is later passed to SaveElement.
                            basePath += "\\Melmevo\\VBHD\\temp\\Export\\Element\\" + fi.Name.Remove(fi.Name.IndexOf(fi.Extension)) + "_" + dNow.ToFileTime().ToString();
                            // The type folder follows CurrentElementType from the shared scene
                            // properties. An unlisted type only shows a message, and the path then
                            // has no type folder.
                            switch (CurrentSceneProperties.CurrentElementType) {
                                case ElementType.DBLBAR:
                                    basePath += "\\DBLBAR";
                                    break;
                                case ElementType.GAUGES:
                                    basePath += "\\GAUGES";
                                    break;
                                case ElementType.BAR:
                                    basePath += "\\BAR";
                                    break;
                                case ElementType.STATICIMAGES:
                                    basePath += "\\STATICIMAGES";
                                    break;
                                case ElementType.STATICLABELS:
                                    basePath += "\\STATICLABELS";
                                    break;
                                case ElementType.TRACKMAPS:
                                    basePath += "\\TRACKMAPS";
                                    break;
                                case ElementType.AUTOTRACKMAPS:
                                    basePath += "\\AUTOTRACKMAPS";
                                    break;
                                case ElementType.TEXT:
                                    basePath += "\\TEXT";
                                    break;
                                case ElementType.SIMPLESHAPES:
                                    basePath += "\\SIMPLESHAPES";
                                    break;
                                case ElementType.GPLOT:
                                    basePath += "\\GPLOT";
                                    break;
                                case ElementType.DISPRANGE:
                                    basePath += "\\DISPRANGE";
                                    break;
                                default:
                                    ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], "OnExportElement - unhandled element type");
                                    break;
                            }
                            var dirCheck = basePath;
                            // The timestamp makes a clash unlikely, but an existing folder still
                            // stops the export with a message.
                            if (Directory.Exists(dirCheck)) {
                                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["ElementAlreadyExists"]);
                                return;
                            }
                            Directory.CreateDirectory(dirCheck);
                            // The data file is named after the target, such as
                            // ...\GAUGES\Speedo.CFG. SaveElement receives it along with the .ELM
                            // path and the file time, and it reports completion through
                            // ElementSaved.
                            dirCheck = dirCheck + "\\" + fi.Name.Remove(fi.Name.IndexOf(fi.Extension)) + ".CFG";
                            elementWriter.SaveElement(CurrentSceneProperties.SelectedDataLinkedElement, dirCheck, elementSaver.FileName, dNow.ToFileTime());
                        }
                    }
                }
            }
        }
    }
}
