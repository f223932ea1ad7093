#region Using Directives

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// DoubleBarGraph Data Linked Control
    /// </summary>
    public class DoubleBarGraph : DataLinkedElement
    {
        #region Local Variables
        /// <summary>
        /// Selected Item Changed Event
        /// </summary>
        public event EventHandler<DLESelectedEventArgs> DLESelectionChange;

        /// <summary>
        /// Double Bar Graph Properties
        /// </summary>
        DoubleBarGraphProperties propertiesControl;

        /// <summary>
        /// Horizontal Bar in the Double Bar Graph
        /// </summary>
        DoubleBar horizontalBar;

        /// <summary>
        /// Vertical Bar in the Double Bar Graph
        /// </summary>
        DoubleBar verticalBar;

        /// <summary>
        /// Vertical FillDirection
        /// </summary>
        FillDirections verticalFillDirection;

        /// <summary>
        /// Whether to expand the Vertical Bar
        /// </summary>
        Boolean isVerticalBarExpanded;

        /// <summary>
        /// Whether to expand the Horizontal Bar
        /// </summary>
        Boolean isHorizontalBarExpanded;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the Horizontal Bar
        /// </summary>
        public DoubleBar HorizontalBar
        {
            get { return horizontalBar; }
        }

        /// <summary>
        /// Gets the Vertical Bar
        /// </summary>
        public DoubleBar VerticalBar
        {
            get { return verticalBar; }
        }

        /// <summary>
        /// Gets or sets direction as to how the vertical bar moves.
        /// </summary>
        /// <example>Fill from bottom to top or top to bottom</example>
        public FillDirections VerticalFillDirection
        {
            get { return verticalFillDirection; }
            set
            {
                if (verticalFillDirection != value)
                {
                    verticalFillDirection = value;
                    this.OnNotify("VerticalFillDirection");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the the vertical bar needs to be expanded if needs be.
        /// </summary>
        public bool IsVerticalBarExpanded
        {
            get { return isVerticalBarExpanded; }
            set
            {
                if (isVerticalBarExpanded != value)
                {
                    isVerticalBarExpanded = value;
                    this.OnNotify("IsVerticalBarExpanded");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the the horizontal bar needs to be expanded if needs be.
        /// </summary>
        public bool IsHorizontalBarExpanded
        {
            get { return isHorizontalBarExpanded; }
            set
            {
                if (isHorizontalBarExpanded != value)
                {
                    isHorizontalBarExpanded = value;
                    this.OnNotify("IsHorizontalBarExpanded");
                }
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the DoubleBarGraph class.
        /// </summary>
        /// <param name="autoSelectItem">flag to control auto selection for the newly created item</param>
        /// <param name="makeEditable">flag to control resizing and diagram placement for the newly created element</param>
        public DoubleBarGraph(bool autoSelectItem, bool makeEditable)
            : base(autoSelectItem, makeEditable)
        {
            this.InitialiseDoubleBarGraph();
        }

        /// <summary>
        /// Initializes a new instance of the DoubleBarGraph class.
        /// </summary>
        /// <param name="autoSelectItem">flag to control auto selection for the newly created item</param>
        /// <param name="makeEditable">flag to control resizing and diagram placement for the newly created element</param>
        /// <param name="location">the location for the newly created element</param>
        public DoubleBarGraph(bool autoSelectItem, bool makeEditable, Point location)
            : base(autoSelectItem, makeEditable, location)
        {
            this.InitialiseDoubleBarGraph();
        }

        /// <summary>
        /// Sets up both axes with default sources of lateral and longitudinal acceleration. All
        /// four bars are added to the canvas after AddChildContent.
        /// </summary>
        private void InitialiseDoubleBarGraph()
        {
            this.VerticalFillDirection = FillDirections.TopToBottom;
            this.horizontalBar = new DoubleBar(Orientation.Horizontal, this.Properties.Size);
            this.HorizontalBar.PositiveBar.SelectedSource = (string)Application.Current.Resources["GPSParameters_LatAcc"];
            this.verticalBar = new DoubleBar(Orientation.Vertical, this.Properties.Size);
            this.VerticalBar.PositiveBar.SelectedSource = (string)Application.Current.Resources["GPSParameters_LongAcc"];

            this.AddChildContent();

            this.AttachBars();
            this.Properties.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.Properties_PropertyChanged);
            // Setup changes are cleared from the modified flag so a new element does not count as
            // unsaved.
            this.Properties.IsModified = false;
        }

        /// <summary>
        /// Puts the bars of both axes on the canvas and passes their source changes on.
        /// </summary>
        private void AttachBars()
        {
            this.myCanvas.Children.Add(this.horizontalBar.NegativeBar);
            this.myCanvas.Children.Add(this.horizontalBar.PositiveBar);
            this.myCanvas.Children.Add(this.verticalBar.NegativeBar);
            this.myCanvas.Children.Add(this.verticalBar.PositiveBar);
            this.HorizontalBar.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.DoubleBar_PropertyChanged);
            this.VerticalBar.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.DoubleBar_PropertyChanged);
        }

        private void DoubleBar_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Source changes on either bar are passed on as one graph-level SourceHasChanged
            // notice.
            if (e.PropertyName == "DoubleBar.BarGraph.SelectedSource" || e.PropertyName == "DoubleBar.BarGraph.ElementParameterType")
            {
                this.OnNotify("SourceHasChanged");
            }
        }

        private void Properties_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A new group name is copied to all four bars so they are grouped and moved with the
            // graph.
            if (e.PropertyName == "GroupName")
            {
                this.HorizontalBar.PositiveBar.Properties.GroupName = this.Properties.GroupName;
                this.HorizontalBar.NegativeBar.Properties.GroupName = this.Properties.GroupName;
                this.VerticalBar.PositiveBar.Properties.GroupName = this.Properties.GroupName;
                this.VerticalBar.NegativeBar.Properties.GroupName = this.Properties.GroupName;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the visibility of this control.
        /// </summary>
        /// <param name="visibility">the visibility of this control</param>
        public override void SetVisibility(Visibility visibility)
        {
            base.SetVisibility(visibility);

            this.horizontalBar.PositiveBar.SetVisibility(visibility);
            this.horizontalBar.NegativeBar.SetVisibility(visibility);
            this.verticalBar.PositiveBar.SetVisibility(visibility);
            this.verticalBar.NegativeBar.SetVisibility(visibility);
        }

        /// <summary>
        /// Override the select item to add properties buttons.
        /// </summary>
        public override void SelectItem()
        {
            this.SelectItem(true);

            // A properties panel is only built and announced when the base select actually left
            // the item selected.
            if (IsSelected == true)
            {
                this.propertiesControl = new DoubleBarGraphProperties(this);
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(this.propertiesControl, SelectionType.selected));
                }
            }
        }

        /// <summary>
        /// Override the deselect item to add and remove properties buttons.
        /// </summary>
        /// <param name="DeSelectThis">flag controlling whether the deselect should be passed to child elements</param>
        public override void DeSelectItem(bool DeSelectThis)
        {
            base.DeSelectItem(DeSelectThis);

            // The same panel instance given on select is passed on deselect so listeners can
            // remove it, and then it is dropped.
            if (DeSelectThis == true && IsSelected == false)
            {
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(this.propertiesControl, SelectionType.deselected));
                }
                this.propertiesControl = null;
            }
        }

        /// <summary>
        /// Clone Method
        /// </summary>
        /// <returns>The cloned object</returns>
        public override object Clone()
        {
            DoubleBarGraph returnValue = new DoubleBarGraph(false, false);

            returnValue.VerticalFillDirection = this.VerticalFillDirection;
            returnValue.IsVerticalBarExpanded = this.IsVerticalBarExpanded;
            returnValue.IsHorizontalBarExpanded = this.IsHorizontalBarExpanded;
            // The cloned bars replace the constructor's, on the clone's canvas and in its handlers too.
            returnValue.myCanvas.Children.Clear();
            returnValue.horizontalBar = (DoubleBar)this.HorizontalBar.Clone();
            returnValue.verticalBar = (DoubleBar)this.VerticalBar.Clone();
            returnValue.AttachBars();

            this.Clone(returnValue);

            return returnValue;
        }
        #endregion
    }
}
