/*
 * Drives the layer list of the current scene: LayersViewer lists the ChildLayers of the
 * SceneProperties held in application resources, and the handlers here change that collection and
 * its layers directly. It shows or hides every layer, puts selected layers into named groups,
 * gives each group a palette colour, and saves a group through the main window. Dragging reorders
 * layers while keeping picture-in-picture layers at the end. Selecting several layers moves them
 * and their fellow group members into a temporary "RubberBandSelectionGroup", and each layer's
 * real group comes back from TempGroupName as it leaves the selection. A drag starts only when
 * AllowDrag, IsScrolling and IsDragging all allow it.
 */
namespace VideoVBOXSetup
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Data_Linked_Elements;

    public partial class LayerControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only by a double-click on a row, not on blank list space.
        /// </summary>
        internal event EventHandler ElementSelected;

        /// <summary>
        /// Set when the scroll viewer scrolls and cleared by a selection change, mouse leave or
        /// button release; while it is set, mouse moves cannot start a drag, so dragging the scroll
        /// bar does not move layers.
        /// </summary>
        private bool IsScrolling;
        private double startY;
        /// <summary>
        /// Filled by StartDrag and read by LayersViewer_Drop, which moves these layers rather than
        /// reading them back from the drag data.
        /// </summary>
        private ChildLayer[] DraggedItems;
        /// <summary>
        /// Passed by reference to DragDropHelper on every QueryContinueDrag, so the same feedback
        /// window is kept across calls.
        /// </summary>
        private Window _dragdropWindow;
        /// <summary>
        /// Set by a mouse press on a row border, cleared by any mouse move that does not start a
        /// drag and after a drop, so a drag must begin with a press on a border.
        /// </summary>
        private bool AllowDrag;

        /// <summary>
        /// GroupName is cleared before the editor is built, so the editor always receives an empty
        /// name. On OK the name and colour come from the editor and true is returned; on cancel the
        /// name stays empty, the colour stays null and false is returned.
        /// </summary>
        public static bool AddElementToGroup(ref String GroupName, out SolidColorBrush GroupColour)
        {
            bool GroupSelected = false;
            GroupName = string.Empty;
            GroupColour = null;
            GroupEditor groupEditor = new GroupEditor(GroupName);
            if (groupEditor.ShowDialog() == true)
            {
                GroupSelected = true;
                GroupName = groupEditor.NewGroup;
                GroupColour = groupEditor.NewColour;
            }
            return GroupSelected;
        }

        /// <summary>
        /// Clearing SelectedItems raises SelectionChanged for the removed rows; the loop then also
        /// resets the flag on any scene layer still marked selected.
        /// </summary>
        public void ClearAllSelectedLayers()
        {
            LayersViewer.SelectedItems.Clear();
            SceneProperties sp = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            foreach (ChildLayer layer in sp.ChildLayers)
            {
                layer.Child.IsLayerSelected = false;
            }
        }

        public LayerControl()
        {
            InitializeComponent();

            // Colours are assigned once the control has loaded, and again each time ChildLayer
            // raises its static UpdateGroupColours event.
            this.Loaded += (_, __) => UpdateGroupColours();
            ChildLayer.UpdateGroupColours += (_, __) => UpdateGroupColours();
        }
        
        private void ShowAll_Click(object sender, RoutedEventArgs e)
        {
            SceneProperties sceneprop = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            foreach (ChildLayer layer in sceneprop.ChildLayers)
            {
                layer.Show = true;
            }
        }

        private void HideAll_Click(object sender, RoutedEventArgs e)
        {
            SceneProperties sceneprop = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            foreach (ChildLayer layer in sceneprop.ChildLayers)
            {
                layer.Show = false;
            }
        }

        private void AddToGroup_Click(object sender, RoutedEventArgs e)
        {
            List<string> previouslySelectedGroups = new List<string>();
            foreach (ChildLayer layer in LayersViewer.SelectedItems)
            {
                if (layer.Child.Properties.GroupName != string.Empty && previouslySelectedGroups.IndexOf(layer.Child.Properties.GroupName) == -1)
                {
                    previouslySelectedGroups.Add(layer.Child.Properties.GroupName);
                }
            }
            // The name is the one existing group among the selected layers, if there is exactly
            // one. For example, groups "A", "A" and none give "A", while "A" and "B" give an empty
            // name.
            string GroupName = previouslySelectedGroups.Count == 1 ? previouslySelectedGroups[0] : string.Empty;
            SolidColorBrush GroupColour;
            // On OK every selected layer takes the chosen name and colour, replacing any group it
            // had.
            if (AddElementToGroup(ref GroupName, out GroupColour))
            {
                foreach (ChildLayer layer in LayersViewer.SelectedItems)
                {
                    layer.Child.Properties.GroupName = GroupName;
                    layer.GroupColour = GroupColour;
                }
            }
        }

        private void RemoveFromGroup_Click(object sender, RoutedEventArgs e)
        {
            foreach (ChildLayer layer in LayersViewer.SelectedItems)
            {
                layer.Child.Properties.GroupName = string.Empty;
                // Transparent marks "no colour"; UpdateGroupColours ignores layers with an empty
                // group name, so the colour stays transparent.
                layer.GroupColour = Brushes.Transparent;
            }
        }

        private void SaveGroup_Click(object sender, RoutedEventArgs e)
        {
            // The clicked layer's group is saved as Window1.OnSaveGroup saves the group of an element.
            ChildLayer layer = ((FrameworkElement)sender).DataContext as ChildLayer;
            // The button's DataContext is the row's layer; an ungrouped layer saves nothing.
            if (layer != null && !string.IsNullOrEmpty(layer.Child.Properties.GroupName))
            {
                SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                Window1 mainWindow = (Window1)Window.GetWindow(this);
                // The element type is set to GROUPED before SaveScene runs, and only the named
                // group is passed to it.
                sceneProperties.CurrentElementType = ElementType.GROUPED;
                mainWindow.exportSceneButton.Focus();
                File_Routines.ElementFileRoutines sceneFile = new File_Routines.ElementFileRoutines();
                sceneFile.SceneSaved += delegate { sceneProperties.ProgressText = (string)Application.Current.Resources["GroupSaved"]; };
                sceneFile.SaveScene(mainWindow.mainViewWindow, mainWindow.zoomSlider, layer.Child.Properties.GroupName);
            }
        }

        /// <summary>
        /// Works in three passes. The first records, for each real group, the colour of its first
        /// member in list order whose colour is not transparent. The second builds a free list of
        /// palette brushes not yet used by any recorded group. The third gives every grouped layer
        /// its group's colour, taking the next free palette colour for groups that have none yet.
        /// </summary>
        public void UpdateGroupColours()
        {
            Dictionary<string, SolidColorBrush> GroupColours = new Dictionary<string, SolidColorBrush>();
            foreach (ChildLayer layer in LayersViewer.Items)
            {
                // "RubberBandSelectionGroup" is never recorded, so layers in the temporary
                // selection group keep whatever colour they already have.
                if (!string.IsNullOrEmpty(layer.Child.Properties.GroupName) &&
                    !string.Equals(layer.Child.Properties.GroupName, "RubberBandSelectionGroup") &&
                    !GroupColours.ContainsKey(layer.Child.Properties.GroupName) &&
                    layer.GroupColour.Color != Colors.Transparent)
                {
                    GroupColours.Add(layer.Child.Properties.GroupName, layer.GroupColour);
                }
            }
            //Update colours
            List<SolidColorBrush> UpdatedColours = new List<SolidColorBrush>();
            foreach (SolidColorBrush StoredColour in DefaultColours.Brushes)
            {
                if (!GroupColours.ContainsValue(StoredColour))
                {
                    UpdatedColours.Add(StoredColour);
                }
            }
            // Example: with palette [R, G, B] and group A already R, new groups C, D and E get G,
            // B and then R again once the free list has been refilled.
            foreach (ChildLayer layer in LayersViewer.Items)
            {
                if (!string.IsNullOrEmpty(layer.Child.Properties.GroupName))
                {
                    if (GroupColours.ContainsKey(layer.Child.Properties.GroupName))
                    {
                        layer.GroupColour = GroupColours[layer.Child.Properties.GroupName];
                    }
                    else if (!string.Equals(layer.Child.Properties.GroupName, "RubberBandSelectionGroup"))
                    {
                        // The taken colour is removed from the free list so no two groups share
                        // it. Later members of the same group hit the dictionary branch above.
                        // Once every palette colour is taken, they are handed out again.
                        if (UpdatedColours.Count == 0)
                        {
                            UpdatedColours.AddRange(DefaultColours.Brushes);
                        }
                        GroupColours.Add(layer.Child.Properties.GroupName, UpdatedColours[0]);
                        layer.GroupColour = UpdatedColours[0];
                        UpdatedColours.RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// A write-only trigger: the value is ignored, and setting it only raises PropertyChanged
        /// for "UpdateImages" so that listeners can refresh.
        /// </summary>
        public bool UpdateImages
        {
            set
            {
                OnNotify("UpdateImages");
            }
        }

        public void RequestUpdateImages()
        {
            UpdateImages = true;
        }

        bool isDragging;
        /// <summary>
        /// True only while DoDragDrop runs. DoDragDrop blocks until the drop ends, so mouse moves
        /// in that time cannot start a second drag.
        /// </summary>
        public bool IsDragging
        {
            get { return isDragging; }
            private set { isDragging = value; }
        }

        private void border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AllowDrag = true;
        }

        private void LayersViewer_MouseMove(object sender, MouseEventArgs e)
        {
            // With the button held and AllowDrag set but nothing selected, nothing happens and
            // AllowDrag stays set; any other move clears it.
            if (AllowDrag && e.LeftButton == MouseButtonState.Pressed && !IsDragging && !IsScrolling)
            {

                if (LayersViewer.SelectedItem != null)
                {
                    StartDrag(e);
                }
            }
            else
            {
                AllowDrag = false;
            }
        }

        private void StartDrag (MouseEventArgs e)
        {
            // Both handlers are attached only for the length of this drag and are removed after
            // DoDragDrop returns.
            GiveFeedbackEventHandler giveFeedbackHandler = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
            GiveFeedback += giveFeedbackHandler;
            QueryContinueDragEventHandler queryContinueDragHandler = new QueryContinueDragEventHandler(DragSource_QueryContinueDrag);
            QueryContinueDrag += queryContinueDragHandler;
            IsDragging = true;
            // find out how many valid items to drag
            int valid = 0;
            // Picture-in-picture layers are never dragged; if only they are selected, no drag
            // starts and IsDragging is reset at once.
            foreach (ChildLayer layer in LayersViewer.SelectedItems)
            {
                if (!(layer.Child is PictureInPicture))
                {
                    valid += 1;
                }
            }
            if (valid > 0)
            {
                DraggedItems = new ChildLayer[valid];
                int x = 0;
                // Walks Items rather than SelectedItems so the dragged layers keep their list
                // order, not the order they were clicked.
                foreach (ChildLayer layer in LayersViewer.Items)
                {
                    if (!(layer.Child is PictureInPicture))
                    {
                        if (LayersViewer.SelectedItems.IndexOf(layer) != -1)
                        {
                            DraggedItems[x++] = layer;
                        }
                    }
                }
                // The payload is the ChildLayer[] array, which LayersViewer_Drop checks for by
                // type before acting.
                DragDrop.DoDragDrop(new Image(), DraggedItems, DragDropEffects.All);
            }
            IsDragging = false;
            GiveFeedback -= giveFeedbackHandler;
            QueryContinueDrag -= queryContinueDragHandler;
        }

        private void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Turns off the system drag cursors, leaving DragDropHelper's window as the only
            // feedback.
            e.UseDefaultCursors = false;
            e.Handled = true;
        }

        private void DragSource_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            DragDropHelper.UpdateWindowLocation(ref _dragdropWindow);
        }

        private void LayersViewer_Drop(object sender, DragEventArgs e)
        {
            SceneProperties sceneprop = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            ChildLayer item = null;
            // A drop on a row gives that row as the target. A drop on blank list space gives a
            // null item, which is taken as past the last layer, so the clamp below puts it before
            // any picture-in-picture layers at the end. A drop outside the list, or of anything
            // but the layers dragged from this list, moves nothing.
            if (e.Data.GetDataPresent(typeof(ChildLayer[])) && CheckForMouseOverChildLayer(this, e.GetPosition(this), out item))
            {
                int NewIndex = item != null ? LayersViewer.Items.IndexOf(item) : LayersViewer.Items.Count;

                // check first PiPs
                int MaxIndex = LayersViewer.Items.Count - 1;
                for (; MaxIndex >= 0; MaxIndex--)
                {
                    if (!(((ChildLayer)LayersViewer.Items[MaxIndex]).Child is PictureInPicture))
                    {
                        break;
                    }
                }
                // Example: items [A, B, C, P1, P2] with P1 and P2 picture-in-picture, dragging A
                // and B onto blank space. NewIndex 5 is clamped to 3, then lowered to 1 by the
                // next loop. After removal the list is [C, P1, P2], and inserting gives [C, A, B,
                // P1, P2].
                if (NewIndex > (MaxIndex + 1)) //Not Inserted behind PiP's
                {
                    NewIndex = MaxIndex + 1;
                }

                // Each dragged layer above the target will be removed first, which shifts the
                // target up by one, so the index is lowered to match.
                foreach (ChildLayer layer in DraggedItems)
                {
                    int ind = LayersViewer.Items.IndexOf(layer);
                    if (ind >= 0 && ind < NewIndex)
                    {
                        NewIndex -= 1;
                    }
                }

                foreach (ChildLayer layer in DraggedItems)
                {
                    // Remove from current Position
                    sceneprop.ChildLayers.Remove(layer);
                }
                // A target of -1 appends after the remaining layers.
                if (NewIndex == -1)
                {
                    NewIndex = sceneprop.ChildLayers.Count;
                }
                if (NewIndex > sceneprop.ChildLayers.Count)
                {
                    NewIndex = sceneprop.ChildLayers.Count;
                }

                // The layers are inserted one after another in list order; only these moved layers
                // get SetZOrder with their new index.
                foreach (ChildLayer layer in DraggedItems)
                {
                    sceneprop.ChildLayers.Insert(NewIndex, layer);
                    layer.Child.SetZOrder(NewIndex);
                    NewIndex++;
                }
            }
            // Colours are recomputed and AllowDrag cleared even when the drop moved nothing.
            UpdateGroupColours();
            AllowDrag = false;
        }

        /// <summary>
        /// Walks up the visual tree from the hit element to the first ListBoxItem or ListBox. It
        /// returns true with that row's layer for a row, and true with a null item for blank list
        /// space unless listBoxItemOnly is set. It returns false when nothing is hit or neither is
        /// found.
        /// </summary>
        private bool CheckForMouseOverChildLayer(UserControl uc, Point location, out ChildLayer item, bool listBoxItemOnly = false)
        {
            item = null;
            bool found = false;
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(uc, location);
            if (hitTestResult != null)
            {
                DependencyObject dependencyObject = hitTestResult.VisualHit;
                while (!(dependencyObject is ListBoxItem) && !(dependencyObject is ListBox))
                {
                    dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
                    if (dependencyObject == null)
                    {
                        break;
                    }
                }
                if (dependencyObject is ListBoxItem)
                {
                    found = true;
                    item = (ChildLayer)((ListBoxItem)dependencyObject).DataContext;
                }
                else if (dependencyObject is ListBox)
                {
                    if (!listBoxItemOnly)
                    {
                        found = true;
                    }
                    item = null;
                }
            }
            return found;
        }
        #region PropertyChanged and Notifiers
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notify that this property has changed
        /// </summary>
        /// <param name="PropertyName">Name of the property</param>
        private void OnNotify(String PropertyName)
        {
            if (this.PropertyChanged != null)
            {
                //Notify the parent of the change
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
        #endregion

        private void LayersViewer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change means a click on the list, so dragging is allowed again.
            IsScrolling = false;
            foreach (ChildLayer layer in e.AddedItems)
            {
                layer.Child.IsLayerSelected = true;
            }

            foreach (ChildLayer layer in e.RemovedItems)
            {
                layer.Child.IsLayerSelected = false;

                // When a layer leaves the selection, its real group name is restored from
                // TempGroupName. Members of that group that joined the temporary group without
                // being selected get theirs back too, once no selected layer of the group is left.
                if (string.Equals(layer.Child.Properties.GroupName, "RubberBandSelectionGroup"))
                {
                    // Example: X and Y are in group G, and X is selected with an ungrouped Z.
                    // Deselecting Z restores its empty name, and nothing else happens. Deselecting
                    // X restores G to X and, since Y is not selected, to Y as well.
                    string realGroup = layer.Child.Properties.TempGroupName;
                    layer.Child.Properties.GroupName = layer.Child.Properties.TempGroupName;
                    layer.Child.Properties.TempGroupName = string.Empty;
                    List<ChildLayer> groupLayers = LayersViewer.Items.Cast<ChildLayer>().Where(cl => string.Equals(cl.Child.Properties.GroupName, "RubberBandSelectionGroup") && String.Equals(cl.Child.Properties.TempGroupName, realGroup)).ToList();
                    if (!string.IsNullOrEmpty(realGroup) && !groupLayers.Any(cl => cl.Child.IsLayerSelected))
                    {
                        foreach (ChildLayer subItem in groupLayers)
                        {
                            subItem.Child.Properties.GroupName = realGroup;
                            subItem.Child.Properties.TempGroupName = string.Empty;
                        }
                    }
                }
            }
            SceneProperties sceneprop = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            DataLinkedElement foundLayer = null;
            List<ChildLayer> selectedLayers = new List<ChildLayer>();
            // foundLayer stays set only when exactly one scene layer is selected; with two or more
            // it ends null and the multi-select branch runs.
            foreach (ChildLayer layer in sceneprop.ChildLayers.Where(cl => cl.Child.IsLayerSelected))
            {
                if (selectedLayers.Count == 0)
                {
                    foundLayer = layer.Child;
                }
                else
                {
                    foundLayer = null;
                }
                selectedLayers.Add(layer);
            }
            if (foundLayer != null)
            {
                // With a single selected layer, its element is selected on the canvas unless it
                // already is.
                if (!foundLayer.IsSelected)
                {
                    foundLayer.SelectItem();
                }
            }
            else if (selectedLayers.Count > 1)
            {
                foreach (ChildLayer item in selectedLayers)
                {
                    // Layers already moved into the temporary group, including fellow group
                    // members handled earlier in this loop, are skipped, so TempGroupName is never
                    // overwritten with the temporary name.
                    if (!string.Equals(item.Child.Properties.GroupName, "RubberBandSelectionGroup"))
                    {
                        item.Child.Properties.TempGroupName = item.Child.Properties.GroupName;
                        item.Child.Properties.GroupName = "RubberBandSelectionGroup";

                        if (!string.IsNullOrEmpty(item.Child.Properties.TempGroupName))
                        {
                            // Fellow members of the selected layer's real group join the temporary
                            // group even when they are not selected, and keep the real name in
                            // TempGroupName.
                            foreach (ChildLayer subItem in sceneprop.ChildLayers.Where(cl => String.Equals(cl.Child.Properties.GroupName, item.Child.Properties.TempGroupName)))
                            {
                                subItem.Child.Properties.TempGroupName = subItem.Child.Properties.GroupName;
                                subItem.Child.Properties.GroupName = "RubberBandSelectionGroup";
                            }
                        }
                    }
                }
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            IsScrolling = true;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            IsScrolling = false;
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsScrolling = false;
            startY = e.GetPosition(this).Y;
        }

        private void LayersViewer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ChildLayer item = null;
            // listBoxItemOnly is true, so a double-click on blank list space does not raise
            // ElementSelected.
            if (CheckForMouseOverChildLayer(this, e.GetPosition(this), out item, true) && ElementSelected != null)
            {
                ElementSelected(this, EventArgs.Empty);
            }
        }
    }
}
