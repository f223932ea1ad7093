using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using VideoVBOXSetup.File_Routines;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Interaction logic for GPlotProperties.xaml
    /// </summary>
    public partial class GPlotProperties : UserControl
    {
        #region private data
        /// <summary>
        /// The associated GPlot
        /// </summary>
        private GPlot gplot;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the GPlotProperties class.
        /// </summary>
        /// <param name="item">The GPlot whose properties are being edited.</param>
        public GPlotProperties(GPlot item)
        {
            this.InitializeComponent();
            gplot = item;
            // The panel places itself in row 2 of whatever Grid it is added to.
            Grid.SetRow(this, 2);
            // All bindings in the XAML resolve against the GPlot itself, so its property
            // notifications update the panel directly.
            this.DataContext = gplot;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Checks the box_ preview mouse down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void CheckBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Turning transparency off is checked against the marker and background image. The
            // click is swallowed when CanTransparencyBeRemoved returns true.
            if (gplot.Properties.IsTransparent == true)
            {
                e.Handled = DataLinkedElement.CanTransparencyBeRemoved(gplot.PositionMarker, gplot.Properties.BackgroundImageUri, 0, false);
            }
        }

        /// <summary>
        /// Handles the myExpander_ButtonPressed event of the MyExpander control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void myExpander_ButtonPressed(object sender, System.EventArgs e)
        {
            ElementFileRoutines file = new ElementFileRoutines();
            file.LoadBackgroundImage(gplot);
        }

        /// <summary>
        /// Loads the position indicator image_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void LoadPositionIndicatorImage_Click(object sender, System.EventArgs e)
        {
            ElementFileRoutines file = new ElementFileRoutines();
            // The marker image is loaded with its reference point at the origin, and the prompt
            // text comes from a localized resource.
            file.LoadMarkerImage(gplot, new System.Windows.Point(0, 0), (string)Application.Current.Resources["SelectPositionImage"]);
        }

        /// <summary>
        /// Handles the Filter event of the VerticalFillDirections control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Data.FilterEventArgs"/> instance containing the event data.</param>
        private void VerticalFillDirections_Filter(object sender, FilterEventArgs e)
        {
            // Only vertical directions are offered in this list; the horizontal list is filtered
            // the same way for left and right.
            e.Accepted = ((FillDirections)e.Item == FillDirections.TopToBottom
                || (FillDirections)e.Item == FillDirections.BottomToTop);
        }

        /// <summary>
        /// Handles the Filter event of the HorizontalFillDirections control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Data.FilterEventArgs"/> instance containing the event data.</param>
        private void HorizontalFillDirections_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = ((FillDirections)e.Item == FillDirections.LeftToRight
                || (FillDirections)e.Item == FillDirections.RightToLeft);
        }
        #endregion
    }
}
