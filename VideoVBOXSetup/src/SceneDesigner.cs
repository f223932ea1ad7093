using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using VideoVBOXSetup.Data_Linked_Elements;

namespace VideoVBOXSetup
{
    /// <summary>
    /// The canvas of the main window that holds the elements of the scene. A click on empty space
    /// deselects everything; dragging over empty space draws a rubber band, and the elements it
    /// touches become the rubber-band selection: their group name is set to
    /// "RubberBandSelectionGroup" (the real one is kept in TempGroupName) so they move, copy,
    /// save and delete together.
    /// </summary>
    public class SceneDesigner : Canvas
    {
        private Rectangle rubberBand;
        private Point rubberBandStart;

        /// <summary>
        /// Initializes a new instance of the SceneDesigner class with a background that takes
        /// clicks on empty space.
        /// </summary>
        public SceneDesigner()
        {
            Background = Brushes.Transparent;
        }

        /// <summary>
        /// Occurs when a click on empty space clears the selection, so the layer selection can be
        /// cleared too.
        /// </summary>
        public event EventHandler ClearSelectedLayers;

        /// <summary>
        /// Gets or sets the selected element.
        /// </summary>
        public DataLinkedElement SelectedItem { get; set; }

        /// <summary>
        /// Deletes an element from the scene; an element of the rubber-band selection takes the
        /// whole selection with it.
        /// </summary>
        public void DeleteElement(DataLinkedElement element)
        {
            DeleteElement(element, true);
        }

        /// <summary>
        /// Deletes an element from the scene and from the scene's layers, deselecting it first.
        /// With deleteSelectionGroup, every element of the rubber-band selection the element is in
        /// is deleted too.
        /// </summary>
        public void DeleteElement(object element, bool deleteSelectionGroup)
        {
            DataLinkedElement dle = (DataLinkedElement)element;
            List<DataLinkedElement> elements = new List<DataLinkedElement>();
            if (deleteSelectionGroup && dle.Properties.GroupName == "RubberBandSelectionGroup")
            {
                elements.AddRange(Children.OfType<DataLinkedElement>().Where(d => d.Properties.GroupName == "RubberBandSelectionGroup"));
            }
            else
            {
                elements.Add(dle);
            }

            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            foreach (DataLinkedElement item in elements)
            {
                item.DeSelectItem(true);
                Children.Remove(item);
                foreach (ChildLayer layer in sceneProperties.ChildLayers.Where(cl => cl.Child == item).ToList())
                {
                    sceneProperties.ChildLayers.Remove(layer);
                }
                if (SelectedItem == item)
                {
                    SelectedItem = null;
                }
            }
            foreach (DataLinkedElement item in elements)
            {
                item.ReleaseModuleChannels();
            }
            sceneProperties.IsModified = true;
        }

        /// <summary>
        /// Ends the rubber-band selection: every element in it gets its real group name back.
        /// </summary>
        internal void ClearRubberBandGroup()
        {
            foreach (DataLinkedElement dle in Children.OfType<DataLinkedElement>().Where(d => d.Properties.GroupName == "RubberBandSelectionGroup"))
            {
                dle.Properties.GroupName = dle.Properties.TempGroupName;
                dle.Properties.TempGroupName = string.Empty;
                dle.IsLayerSelected = false;
            }
        }

        /// <summary>
        /// A click that no element took deselects everything and starts a rubber band.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!e.Handled)
            {
                if (SelectedItem != null)
                {
                    SelectedItem.DeSelectItem(true);
                }
                ClearRubberBandGroup();
                if (ClearSelectedLayers != null)
                {
                    ClearSelectedLayers(this, EventArgs.Empty);
                }

                rubberBandStart = e.GetPosition(this);
                rubberBand = new Rectangle();
                rubberBand.Stroke = Brushes.White;
                rubberBand.StrokeDashArray = new DoubleCollection(new double[] { 2, 2 });
                rubberBand.IsHitTestVisible = false;
                SetLeft(rubberBand, rubberBandStart.X);
                SetTop(rubberBand, rubberBandStart.Y);
                Children.Add(rubberBand);
                CaptureMouse();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Stretches the rubber band to the mouse.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (rubberBand != null)
            {
                Rect band = new Rect(rubberBandStart, e.GetPosition(this));
                SetLeft(rubberBand, band.Left);
                SetTop(rubberBand, band.Top);
                rubberBand.Width = band.Width;
                rubberBand.Height = band.Height;
            }
        }

        /// <summary>
        /// Selects what the rubber band touches: one element is selected, several become the
        /// rubber-band selection together with the other members of their groups.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (rubberBand != null)
            {
                Rect band = new Rect(rubberBandStart, e.GetPosition(this));
                Children.Remove(rubberBand);
                rubberBand = null;
                ReleaseMouseCapture();

                List<DataLinkedElement> touched = Children.OfType<DataLinkedElement>()
                    .Where(d => d.IsVisible && band.IntersectsWith(new Rect(d.Properties.Location, new Size(d.ActualWidth, d.ActualHeight)))).ToList();
                if (touched.Count == 1)
                {
                    touched[0].SelectItem();
                }
                else if (touched.Count > 1)
                {
                    List<string> groups = touched.Select(d => d.Properties.GroupName).Where(g => g != string.Empty).ToList();
                    foreach (DataLinkedElement dle in Children.OfType<DataLinkedElement>().Where(d => touched.Contains(d) || groups.Contains(d.Properties.GroupName)))
                    {
                        dle.Properties.TempGroupName = dle.Properties.GroupName;
                        dle.Properties.GroupName = "RubberBandSelectionGroup";
                        dle.IsLayerSelected = true;
                    }
                }
                e.Handled = true;
            }
        }
    }
}
