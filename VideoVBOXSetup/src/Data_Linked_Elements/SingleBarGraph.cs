using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// A bar graph with one bar, centred on its background, and an optional position marker. The
    /// data source is the bar's; it starts as GPS speed.
    /// </summary>
    public class SingleBarGraph : DataLinkedElement
    {
        private BarGraph bar;
        private Marker positionMarker;
        private SingleBarGraphProperties propertiesControl;
        private double minimum;
        private double maximum = 100;

        /// <summary>
        /// Initializes a new bar graph at the top-left corner of its parent.
        /// </summary>
        public SingleBarGraph(bool autoSelectItem, bool makeEditable)
            : base(autoSelectItem, makeEditable)
        {
            InitialiseSingleBarGraph();
        }

        /// <summary>
        /// Initializes a new bar graph at the given location.
        /// </summary>
        public SingleBarGraph(bool autoSelectItem, bool makeEditable, Point location)
            : base(autoSelectItem, makeEditable, location)
        {
            InitialiseSingleBarGraph();
        }

        /// <summary>
        /// Occurs when the graph is selected or deselected, with its properties panel.
        /// </summary>
        public event EventHandler<DLESelectedEventArgs> DLESelectionChange;

        /// <summary>
        /// Gets the bar.
        /// </summary>
        public BarGraph Bar
        {
            get { return bar; }
        }

        /// <summary>
        /// Gets or sets the value at which the bar is empty.
        /// </summary>
        public double Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
                OnNotify("Minimum");
            }
        }

        /// <summary>
        /// Gets or sets the value at which the bar is full.
        /// </summary>
        public double Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                OnNotify("Maximum");
            }
        }

        /// <summary>
        /// Gets or sets the position marker; a new one replaces the old one on the graph, null
        /// removes it.
        /// </summary>
        public Marker PositionMarker
        {
            get { return positionMarker; }
            set
            {
                if (positionMarker != value)
                {
                    if (positionMarker != null)
                    {
                        myCanvas.Children.Remove(positionMarker);
                    }
                    positionMarker = value;
                    if (positionMarker != null)
                    {
                        positionMarker.Properties.GroupName = Properties.GroupName;
                        myCanvas.Children.Add(positionMarker);
                    }
                    OnNotify("PositionMarker");
                }
            }
        }

        /// <summary>
        /// Sets the colour of the bar.
        /// </summary>
        public void ChangeColour(Color colour)
        {
            Bar.Colour = colour;
        }

        /// <summary>
        /// Removes the position marker.
        /// </summary>
        public void RemoveMarker()
        {
            PositionMarker = null;
        }

        /// <summary>
        /// Selects the graph and shows its properties panel.
        /// </summary>
        public override void SelectItem()
        {
            SelectItem(true);
            if (IsSelected)
            {
                propertiesControl = new SingleBarGraphProperties(this);
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.selected));
                }
            }
        }

        /// <summary>
        /// Deselects the graph and removes its properties panel.
        /// </summary>
        public override void DeSelectItem(bool DeSelectThis)
        {
            base.DeSelectItem(DeSelectThis);
            if (DeSelectThis && !IsSelected)
            {
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.deselected));
                }
                propertiesControl = null;
            }
        }

        /// <summary>
        /// Returns a copy of the graph, with copies of its bar and marker, not selected and not on
        /// any scene.
        /// </summary>
        public override object Clone()
        {
            SingleBarGraph clone = new SingleBarGraph(false, false);
            clone.Minimum = Minimum;
            clone.Maximum = Maximum;
            clone.myCanvas.Children.Remove(clone.bar);
            clone.bar = (BarGraph)Bar.Clone();
            clone.myCanvas.Children.Add(clone.bar);
            if (PositionMarker != null)
            {
                clone.PositionMarker = (Marker)PositionMarker.Clone();
            }
            Clone(clone);
            return clone;
        }

        private void InitialiseSingleBarGraph()
        {
            bar = new BarGraph(Orientation.Horizontal, false, false, true);
            bar.Width = 160;
            bar.ElementParameterType = ElementParameterTypes.GPS;
            bar.SelectedSource = (string)Application.Current.Resources["GPSParameters_Speed"];
            SetLeft(bar, (int)((Properties.Size.Width - bar.Width) / 2));
            SetTop(bar, (int)((Properties.Size.Height - bar.Height) / 2));
            AddChildContent();
            myCanvas.Children.Add(bar);

            // The bar and marker follow the graph's group so they move with it.
            Properties.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "GroupName")
                {
                    bar.Properties.GroupName = Properties.GroupName;
                    if (positionMarker != null)
                    {
                        positionMarker.Properties.GroupName = Properties.GroupName;
                    }
                }
            };
            Properties.IsModified = false;
        }
    }
}
