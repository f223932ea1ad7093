/*
 * Saves, exports and creates scene elements for the main window. Every step goes through the
 * SceneProperties object kept in application resources under "currentSceneProperties". Save
 * requests hand the canvas and zoom slider to ElementFileRoutines and report completion as
 * progress text. New elements come from menu clicks or from file data. Each is built by type at
 * the scene position of the visible top-left corner, added to the canvas and to the front of the
 * layer list, and wired by JoinElementToScene to the save, export, z-order and move handlers
 * below. Moving a grouped element drags the rest of its group and scrolls the view when the mouse
 * is near an edge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Melmevo.Compression;
using VideoVBOXSetup.Data_Linked_Elements;
using VideoVBOXSetup.File_Routines;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        //handles the save element event from the a datalinkedelement that wants to save it's locations. Saves to temp/Element folder to be zipped up later
        private void saveElementForExport_ElementSaved(object sender, ElementSavedEventArgs e)
        {
            // Staging folder under the user's local application data. The next line appends a
            // subfolder named from the export file and its time, so exports of one file made at
            // different times get different folders.
            string saveElementSceneExport = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Melmevo\VBHD\temp\Export\Element\";
            FileInfo info = new FileInfo(e.exportFileName);
            // Example: an exportFileName ending in "gauge.xml" with a fileTime of 42 gives a
            // folder ending in "Element\gauge_42\". The extension is cut from where it first
            // occurs in the name, and a trailing backslash is added for the archive calls.
            saveElementSceneExport += info.Name.Remove(info.Name.IndexOf(info.Extension)) + "_" + e.fileTime.ToString() + "\\";
            //create a new zip folder util for the tar part
            ZipFolderUtil tarArchiveAction = new ZipFolderUtil();
            // Both archive actions share this completion handler, so the progress reset and the
            // "ElementExported" text run once for each action that completes.
            tarArchiveAction.ZipActionCompleted += zipElement_ZipActionCompleted;
            // Tar step in store mode, overwriting any existing output. No follow-up action runs on
            // completion.
            tarArchiveAction.TarCompress(saveElementSceneExport, e.exportFileName, TarCompressionMode.store, OnZipOutputExists.Overwrite, OnZipComplete.None);
            // creas a new zip folder util for the image file preview
            if (((SceneProperties)Application.Current.Resources["currentSceneProperties"]).IsTexOrMatt)
            {
                // A second archive action runs only for scenes flagged IsTexOrMatt. It adds the
                // element's preview image to the same staging folder.
                ZipFolderUtil jpgArchiveAction = new ZipFolderUtil();
                jpgArchiveAction.ZipActionCompleted += zipElement_ZipActionCompleted;
                FileInfo finfo = new FileInfo(e.exportFileName);
                // The preview image sits beside the export file with "~" in front of its name. For
                // example, a file at C:\x\gauge.xml has its preview at C:\x\~gauge.xml.
                string saveImageFileExport = finfo.DirectoryName + @"\~" + finfo.Name;
                // Adds the existing preview file into the tar. Both actions use the same staging
                // folder, so the image ends up with the element's files.
                jpgArchiveAction.ZipCompress(zipAction.ADDEXISTINGFILETOTAR, saveElementSceneExport, saveImageFileExport, string.Empty, OnZipOutputExists.Overwrite, OnZipComplete.None);
            }

        }

        /// <summary>
        /// Runs when either archive action finishes. It clears the progress bar and shows the
        /// exported message taken from resources.
        /// </summary>
        private void zipElement_ZipActionCompleted(object sender, ZipEventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            sceneProperties.ProgressValue = 0;
            sceneProperties.ProgressText = (string)Application.Current.Resources["ElementExported"];
        }

        private void OnSaveScene(object sender, EventArgs e)
        {
            // A scene with no child elements is not saved, and no message is shown.
            if (CheckSceneHasElements())
            {
                exportSceneButton.Focus();//move focus otherwise the datalinkedelement properties does not get set in time on the read back
                ElementFileRoutines SceneFile = new ElementFileRoutines();
                SceneFile.SceneSaved += sceneFile_SceneSaved;
                // Passes null as the group argument; OnSaveGroup calls the same method with a
                // group name instead.
                SceneFile.SaveScene(mainViewWindow, zoomSlider, null);
            }
        }

        /// <summary>
        /// Reads HasChildren from the shared scene properties, so the answer reflects the scene at
        /// the moment of the call.
        /// </summary>
        private bool CheckSceneHasElements()
        {
            return ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).HasChildren;
        }

        /// <summary>
        /// After a full scene save, this clears the modified flag and drops the current selection.
        /// The group-save handler below does neither.
        /// </summary>
        private void sceneFile_SceneSaved(object sender, SceneSavedEventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            sceneProperties.ProgressText = (string)Application.Current.Resources["SceneSaved"];
            sceneProperties.IsModified = false;
            sceneProperties.DeSelectSelectedItem();
        }

        private void OnSaveElement(object sender, EventArgs e)
        {
            // Focus moves even when nothing is selected, because the selection check comes after
            // this line.
            exportSceneButton.Focus();//move focus otherwise the datalinkedelement properties does not get set in time on the read back
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            if (sceneProperties.SelectedDataLinkedElement != null)
            {
                ElementFileRoutines ElementFile = new ElementFileRoutines();
                // The empty string is passed as the second argument, in place of a name. When no
                // element is selected, nothing is saved and no message is shown.
                ElementFile.SaveElement(sceneProperties.SelectedDataLinkedElement, string.Empty);
            }
        }

        /// <summary>
        /// Takes the group name from one of three places. If an element raised the event, its own
        /// group is used. The main menu item uses the group of the selected element. Any other
        /// sender saves the rubber-band selection, but only if at least one layer belongs to
        /// "RubberBandSelectionGroup".
        /// </summary>
        private void OnSaveGroup(Object sender, EventArgs e)
        {
            // This stays empty when none of the sources supplies a name, and an empty name skips
            // the save entirely.
            string groupName = string.Empty;
            DataLinkedElement dle = sender as DataLinkedElement;
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            if (dle != null)
            {
                groupName = dle.Properties.GroupName;
            }
            else if (sender == saveGroupMainMenu)
            {
                if (sceneProperties.SelectedDataLinkedElement != null)
                {
                    groupName = sceneProperties.SelectedDataLinkedElement.Properties.GroupName;
                }
            }
            else
            {
                // The loop stops at the first layer in the rubber-band group, because the group
                // name is the only thing it needs.
                foreach (ChildLayer cl in sceneProperties.ChildLayers)
                {
                    if (string.Equals(cl.Child.Properties.GroupName, "RubberBandSelectionGroup"))
                    {
                        groupName = "RubberBandSelectionGroup";
                        break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(groupName))
            {
                // The element type is set to GROUPED before the save starts, and this method never
                // resets it.
                sceneProperties.CurrentElementType = ElementType.GROUPED;
                exportSceneButton.Focus();//move focus otherwise the datalinkedelement properties does not get set in time on the read back
                ElementFileRoutines SceneFile = new ElementFileRoutines();
                SceneFile.SceneSaved += groupFile_Saved;
                // Unlike OnSaveScene, the group name is passed here, and completion is routed to
                // groupFile_Saved instead.
                SceneFile.SaveScene(mainViewWindow, zoomSlider, groupName);
            }
        }

        /// <summary>
        /// Shows the group-saved text. The scene's modified flag and selection are left as they
        /// are.
        /// </summary>
        private void groupFile_Saved(object sender, SceneSavedEventArgs e)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            sceneProperties.ProgressText = (string)Application.Current.Resources["GroupSaved"];
        }

        /// <summary>
        /// Maps the clicked menu item to an element type by comparing object references. A sender
        /// that matches none of them shows an information message, and item stays null.
        /// </summary>
        private void NewElementMenu_Click(object sender, RoutedEventArgs e)
        {
            ElementType? item = null;
            if (sender == newGauge)
            {
                item = ElementType.GAUGES;
            }
            else if (sender == newSingleBarGraph)
            {
                item = ElementType.BAR;
            }
            else if (sender == newDoubleBarGraph)
            {
                item = ElementType.DBLBAR;
            }
            else if (sender == newTrackMap)
            {
                item = ElementType.TRACKMAPS;
            }
            else if (sender == newAutoTrackMap)
            {
                item = ElementType.AUTOTRACKMAPS;
            }
            else if (sender == newText)
            {
                item = ElementType.TEXT;
            }
            else if (sender == newStaticLabel)
            {
                item = ElementType.STATICLABELS;
            }
            else if (sender == newStaticImage)
            {
                item = ElementType.STATICIMAGES;
            }
            else if (sender == newPictureInPicture)
            {
                item = ElementType.PICTUREINPICTURES;
            }
            else if (sender == newGPlot)
            {
                item = ElementType.GPLOT;
            }
            else if (sender == newSimpleShape)
            {
                item = ElementType.SIMPLESHAPES;
            }
            else if (sender == newDisplayRange)
            {
                item = ElementType.DISPRANGE;
            }
            else
            {
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], "Unhandled ElementType in Window1.NewElementMenu_Click" + System.Environment.NewLine + sender.ToString());
            }
            if (item != null)
            {
                // Only the element type is set here, so the element is created the way
                // OnCreateNewElement handles arguments that carry no file data.
                OnCreateNewElement(sender, new newElementEventArgs((ElementType)item));
            }
        }

        /// <summary>
        /// Builds the element for the requested type and, if file data is present, applies it. It
        /// then adds the element to the canvas, links it to the window, selects it if requested,
        /// and puts its layer at the front of the list. When the type is refused (a second auto
        /// track map, no free camera, or an unknown type), dle stays null and nothing after the
        /// switch runs.
        /// </summary>
        private void OnCreateNewElement(object sender, newElementEventArgs e)
        {
            DataLinkedElement dle = null;
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            // Converts the scroll offset from zoomed pixels to scene units, so the new element
            // appears at the top-left of the visible area. For example, a scroll offset of (200,
            // 100) at a zoom level of 2 gives an origin of (100, 50).
            Point Corigin = new Point(sceneProperties.ScrollOffset.X / sceneProperties.ZoomLevel, sceneProperties.ScrollOffset.Y / sceneProperties.ZoomLevel);
            switch (e.TypeOfElement)
            {
                case ElementType.GAUGES:
                    // Each type subscribes its own selection-change event separately, by casting
                    // dle to the concrete type it was just given.
                    dle = new Gauge(e.isSelected, e.makeEditable, Corigin);
                    ((Gauge)dle).DLESelectionChange += OnDLESelectionChange;
                    break;
                case ElementType.TRACKMAPS:
                    dle = new TrackMap(e.isSelected, e.makeEditable, Corigin);
                    ((TrackMap)dle).DLESelectionChange += OnDLESelectionChange;
                    break;
                case ElementType.AUTOTRACKMAPS:
                    // A scene can hold only one AutoTrackMap. If one is already among the layers,
                    // a message is shown and no element is made.
                    bool noAutoTrackMapLoaded = true;
                    foreach (ChildLayer cl in sceneProperties.ChildLayers)
                    {
                        if (cl.Child is AutoTrackMap)
                        {
                            noAutoTrackMapLoaded = false;
                            break;
                        }
                    }
                    if (noAutoTrackMapLoaded)
                    {
                        dle = new AutoTrackMap(e.isSelected, e.makeEditable, Corigin);
                        ((AutoTrackMap)dle).DLESelectionChange += OnDLESelectionChange;
                    }
                    else
                    {
                        ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["SceneContainsAutoTrackMap"]);
                    }
                    break;
                case ElementType.STATICLABELS:
                    dle = new StaticLabel(e.isSelected, e.makeEditable, Corigin);
                    ((StaticLabel)dle).DLESelectionChange += OnDLESelectionChange;
                    break;
                case ElementType.TEXT:
                    dle = new ValueText(e.isSelected, e.makeEditable, Corigin);
                    ((ValueText)dle).DLESelectionChange += OnDLESelectionChange;
                    break;
                case ElementType.BAR:
                    dle = new SingleBarGraph(e.isSelected, e.makeEditable, Corigin);
                    ((SingleBarGraph)dle).DLESelectionChange += OnDLESelectionChange;
                    break;
                case ElementType.DBLBAR:
                    dle = new DoubleBarGraph(e.isSelected, e.makeEditable, Corigin);
                    ((DoubleBarGraph)dle).DLESelectionChange += OnDLESelectionChange;
                    break;
                case ElementType.STATICIMAGES:
                    dle = new StaticImage(e.isSelected, e.makeEditable, Corigin);
                    ((StaticImage)dle).DLESelectionChange += OnDLESelectionChange;
                    break;
                case ElementType.GPLOT:
                    dle = new GPlot(e.isSelected, e.makeEditable, Corigin);
                    ((GPlot)dle).DLESelectionChange += OnDLESelectionChange;
                    break;
                case ElementType.SIMPLESHAPES:
                    dle = new SimpleShape(e.isSelected, e.makeEditable, Corigin);
                    ((SimpleShape)dle).DLESelectionChange += OnDLESelectionChange;
                    break;
                case ElementType.DISPRANGE:
                    dle = new DisplayRange(e.isSelected, e.makeEditable, Corigin);
                    ((DisplayRange)dle).DLESelectionChange += OnDLESelectionChange;
                    break;
                case ElementType.PICTUREINPICTURES:
                    // A new picture in picture takes the lowest camera number (one for each of the
                    // CameraLocations) that no picture in picture in the scene has yet; with all
                    // taken, a message is shown and nothing is added. One read from a file gets its
                    // own camera number in LoadExtraData.
                    uint cameraNumber = 1;
                    // Example: if pictures in picture already use cameras 1 and 2, the loop stops
                    // at 3. When ExtraData is present the loop does not run, so the number stays 1
                    // and LoadExtraData replaces it.
                    while (e.ExtraData == null && cameraNumber <= Enum.GetValues(typeof(CameraLocations)).Length &&
                           sceneProperties.ChildLayers.Any(cl => cl.Child is PictureInPicture && ((PictureInPicture)cl.Child).CameraNumber == cameraNumber))
                    {
                        cameraNumber++;
                    }
                    // If every camera number is taken, cameraNumber ends one past the number of
                    // CameraLocations values and fails this test.
                    if (cameraNumber <= Enum.GetValues(typeof(CameraLocations)).Length)
                    {
                        dle = new PictureInPicture(cameraNumber, e.isSelected, e.makeEditable, Corigin);
                        ((PictureInPicture)dle).DLESelectionChange += OnDLESelectionChange;
                    }
                    else
                    {
                        ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources["SceneContainsFourPictureInPictures"]);
                    }
                    break;
                default:
                    ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], "OnCreateNewElement TypeOfElement not yet implemented" + System.Environment.NewLine + e.TypeOfElement.ToString());
                    break;
            }

            if (dle != null)
            {
                // File data is applied while the unit configuration is marked as configuring. The
                // flag is cleared again straight after LoadExtraData returns.
                if (e.ExtraData != null)
                {
                    ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).UnitConfig.IsConfiguring = true;
                    LoadExtraData(dle, e.TypeOfElement, e.ExtraData);
                    ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).UnitConfig.IsConfiguring = false;
                    // During a full scene load this re-positioning is skipped. It runs only when a
                    // single element or group is read in.
                    if (!sceneProperties.LoadingScene)
                    {
                        DataLinkedElement.SetLeft(dle, DataLinkedElement.GetLeft(dle));//we must explicitly recall the attached propert Top/Left since although we are not changing the value we need the change event to re-position it.
                        DataLinkedElement.SetTop(dle, DataLinkedElement.GetTop(dle));
                    }
                }
                // A transparent element loses its background image.
                dle.Properties.IsTransparent = e.isTransparent;
                if (dle.Properties.IsTransparent)
                {
                    dle.Properties.BackgroundImageUri = null;
                }
                // The element joins the canvas before the track or background image is loaded for
                // it.
                mainViewWindow.Children.Add(dle);
                //check that we have an ExtraData array passed from the selected file. The ExtraData array is only present when
                //loading a scene that was not a save action
                if (e.ExtraData == null)
                {
                    // Only elements created without file data load a track or background image
                    // here. The track comes from e.filename.
                    if (dle is TrackMap)
                    {
                        ((TrackMap)dle).LoadTrack(e.filename);
                    }
                    else if (dle is StaticImage)
                    {
                        if (dle is StaticImage)
                        {
                            ElementFileRoutines ElementFile = new ElementFileRoutines();
                            ElementFile.LoadBackgroundImage(dle);
                        }
                    }
                }
                // Links the element's events only after it is on the canvas.
                JoinElementToScene(dle);
                if (e.isSelected)
                {
                    // Setting the selected element comes before the element's layer is inserted
                    // below.
                    sceneProperties.SelectedDataLinkedElement = dle;
                    dle.Focus();//needed if the element is added as part of a group.
                }
                // The newest element's layer goes first in ChildLayers. That is the order the
                // z-order and group loops below see.
                sceneProperties.ChildLayers.Insert(0, new ChildLayer(dle));
                // Configuring is cleared last, once the element is on the canvas, linked to the
                // window, and listed as a layer.
                dle.Configuring = false;
            }
        }

        /// <summary>
        /// Hands the element's save, export, z-order and move requests to the window, and keeps its layer's
        /// selection in step with it.
        /// </summary>
        private void JoinElementToScene(DataLinkedElement dle)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            dle.SaveElement += OnSaveElement;
            dle.ExportElement += OnExportElement;
            dle.SaveGroup += OnSaveGroup;
            dle.ExportGroup += OnExportScene;
            dle.ZorderChanged += dle_ZorderChanged;
            dle.ElementHasMoved += dle_ElementHasMoved;
            // Only IsSelected changes are handled. They keep the Layers tab selection matching
            // selection changes made on the canvas.
            dle.PropertyChanged += ((s, args) =>
                {
                    if (args.PropertyName == "IsSelected")
                    {
                        DataLinkedElement element = (DataLinkedElement)s;
                        if (element.IsSelected == true)
                        {
                            // Selecting an element first clears every selected layer, so this
                            // element's layer ends up as the only one selected in the Layers tab.
                            LayersTabPage.LayersControl.ClearAllSelectedLayers();
                        }
                        // Matches the layer that wraps this element by reference. The loop below
                        // then handles only that layer.
                        bool FindLayer(ChildLayer cl)
                        {
                            return cl.Child == element;
                        }
                        foreach (ChildLayer cl in sceneProperties.ChildLayers.Where(FindLayer))
                        {
                            // -1 means the layer is not currently among the Layers tab's selected
                            // items.
                            int selectedIndex = LayersTabPage.LayersViewer.SelectedItems.IndexOf(cl);
                            //if the element has been marked as a selected in a non layer tab directly and we don't yet have it as a selected item we need to select it
                            if (element.IsSelected == true && selectedIndex == -1)
                            {
                                LayersTabPage.LayersViewer.SelectedItems.Add(cl);
                            }
                            //if the element has been marked as a deselected in a non layer tab directly and we do have it as a selected item we need to de-select it
                            if ((element.IsSelected == false) && (selectedIndex != -1))
                            {
                                LayersTabPage.LayersViewer.SelectedItems.Remove(cl);
                            }
                        }
                    }
                });
        }

        private void dle_ElementHasMoved(object sender, ElementHasMovedEventArgs e)
        {
            // The bounding box starts as the moved element's own rectangle, taken from its
            // attached Left and Top and its rendered size.
            Point topLeft = new Point(DataLinkedElement.GetLeft((DataLinkedElement)sender), DataLinkedElement.GetTop((DataLinkedElement)sender));
            Point bottomRight = new Point(DataLinkedElement.GetLeft((DataLinkedElement)sender) + ((DataLinkedElement)sender).ActualWidth, DataLinkedElement.GetTop((DataLinkedElement)sender) + ((DataLinkedElement)sender).ActualHeight);
            // With an empty group name, only the sender moves and only the edge scrolling below
            // runs.
            if (e.GroupName != string.Empty)
            {
                SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                for (int n = 0; n < sceneProperties.ChildLayers.Count; n++)
                {
                    if ((sceneProperties.ChildLayers[n].Child != sender) && (sceneProperties.ChildLayers[n].Child.Properties.GroupName == e.GroupName))
                    {
                        // The handler is detached for the time the member moves, so that any
                        // ElementHasMoved the member raises cannot re-enter this handler and move
                        // the group again. It is re-attached after the member has moved.
                        sceneProperties.ChildLayers[n].Child.ElementHasMoved -= dle_ElementHasMoved;
                        // Every other member of the group moves by the same MoveBy, so the group
                        // keeps its shape.
                        sceneProperties.ChildLayers[n].Child.MoveElement(e.MoveBy);
                        // The bounding box grows to enclose each moved member, using the member's
                        // Location and rendered size.
                        if (sceneProperties.ChildLayers[n].Child.Properties.Location.X < topLeft.X)
                        {
                            topLeft.X = sceneProperties.ChildLayers[n].Child.Properties.Location.X;
                        }
                        if (sceneProperties.ChildLayers[n].Child.Properties.Location.Y < topLeft.Y)
                        {
                            topLeft.Y = sceneProperties.ChildLayers[n].Child.Properties.Location.Y;
                        }
                        if (sceneProperties.ChildLayers[n].Child.Properties.Location.X + sceneProperties.ChildLayers[n].Child.ActualWidth > bottomRight.X)
                        {
                            bottomRight.X = sceneProperties.ChildLayers[n].Child.Properties.Location.X + sceneProperties.ChildLayers[n].Child.ActualWidth;
                        }
                        if (sceneProperties.ChildLayers[n].Child.Properties.Location.Y + sceneProperties.ChildLayers[n].Child.ActualHeight > bottomRight.Y)
                        {
                            bottomRight.Y = sceneProperties.ChildLayers[n].Child.Properties.Location.Y + sceneProperties.ChildLayers[n].Child.ActualHeight;
                        }
                        sceneProperties.ChildLayers[n].Child.ElementHasMoved += dle_ElementHasMoved;
                    }
                }
            }
            // The mouse position is in canvas units. The scroll offsets are in zoomed pixels, so
            // they are divided by the zoom value before the two are compared.
            Point MousePosition = Mouse.GetPosition(mainViewWindow);
            // Distance in canvas units from a viewport edge at which dragging scrolls the view.
            double HotZoneSize = 5;
            // Example: at a horizontal offset of 300 and zoom 2, the left visible edge is at 150.
            // A mouse at x 152 is 2 units away, which is under 5. With MoveBy.X at 4, the offset
            // becomes 300 - 4 * 2 = 292.
            if ((e.MoveBy.X > 0) && (MousePosition.X - (mainScrollViewer.HorizontalOffset / zoomSlider.Value) < HotZoneSize))
            {
                mainScrollViewer.ScrollToHorizontalOffset(mainScrollViewer.HorizontalOffset - (e.MoveBy.X * zoomSlider.Value));
                MousePosition.X = Left + 30;
            }
            else if ((e.MoveBy.X < 0) && (((mainScrollViewer.HorizontalOffset + mainScrollViewer.ActualWidth) / zoomSlider.Value) - MousePosition.X < HotZoneSize))
            {
                mainScrollViewer.ScrollToHorizontalOffset(mainScrollViewer.HorizontalOffset - (e.MoveBy.X * zoomSlider.Value));
                MousePosition.X = Left + mainScrollViewer.ActualWidth - 10;
            }
            // The same hot-zone test, applied to the top and bottom edges with the vertical offset
            // and the viewer height.
            if ((e.MoveBy.Y > 0) && (MousePosition.Y - (mainScrollViewer.VerticalOffset / zoomSlider.Value) < HotZoneSize))
            {
                mainScrollViewer.ScrollToVerticalOffset(mainScrollViewer.VerticalOffset - (e.MoveBy.Y * zoomSlider.Value));
                MousePosition.Y = Top + 100;
            }
            else if ((e.MoveBy.Y < 0) && (((mainScrollViewer.VerticalOffset + mainScrollViewer.ActualHeight) / zoomSlider.Value) - MousePosition.Y < HotZoneSize))
            {
                mainScrollViewer.ScrollToVerticalOffset(mainScrollViewer.VerticalOffset - (e.MoveBy.Y * zoomSlider.Value));
                MousePosition.Y = Top + mainScrollViewer.ActualHeight + 50;
            }
        }

        /// <summary>
        /// Delegate event handler method which is dynamically added as and when a Data Linked Element has it's z-order value changed.
        /// </summary>
        /// <param name="sender">Reference to the object raising the event.</param>
        /// <param name="e">Argument which provides for detail of the event raised.</param>
        private void dle_ZorderChanged(object sender, DleZOrderEventArgs e)
        {
            // Removing the element before inserting it again shortens Children by one. The insert
            // index is computed after that.
            int index = mainViewWindow.Children.IndexOf((DataLinkedElement)sender);
            mainViewWindow.Children.Remove((DataLinkedElement)sender);
            // The element is placed at Count minus NewZIndex, counted from the end. For example,
            // with 5 children there are 4 after removal. NewZIndex 0 puts the element last, and
            // NewZIndex 4 puts it first. NewZIndex must lie between 0 and that reduced count, or
            // Insert throws.
            mainViewWindow.Children.Insert(mainViewWindow.Children.Count - e.NewZIndex, (DataLinkedElement)sender);
        }
    }
}
