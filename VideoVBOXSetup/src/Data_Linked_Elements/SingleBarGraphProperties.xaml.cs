/*
 * Drives the properties panel of a single bar graph. The panel binds to the graph, and its
 * parameter selector binds to the graph's bar. The colour button runs a Windows Forms colour
 * dialog that shares and extends the scene's custom colours before recolouring the graph. Loading
 * a background image is followed by a re-check of the bar's position against the size and location
 * recorded beforehand. Marker buttons load or remove the extent marker, and a preview handler can
 * block the transparency checkbox click.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System;
using System.Windows.Media.Effects;



using VideoVBOXSetup.File_Routines;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Interaction logic for SingleBarGraphProperties.xaml
    /// </summary>
    public partial class SingleBarGraphProperties : UserControl
    {
        SingleBarGraph singleBarGraph = null;
        public SingleBarGraphProperties(SingleBarGraph item)
        {
            this.InitializeComponent();
            this.singleBarGraph = item;
            // The panel places itself in row 2 of whatever Grid hosts it.
            Grid.SetRow(this, 2);

            this.DataContext = this.singleBarGraph;
            ParameterSelector.DataContext = this.singleBarGraph.Bar;
        }

        private void barColour_Click(object sender, RoutedEventArgs e)
        {
            // Custom colours come from the scene properties held in application resources, so they
            // carry over between dialogs.
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            System.Windows.Forms.ColorDialog colorDlg = new System.Windows.Forms.ColorDialog();
            colorDlg.CustomColors = sceneProperties.CustomColours.ToArray();

            // The dialog opens on the bar's current colour, alpha included.
            colorDlg.Color = System.Drawing.Color.FromArgb(singleBarGraph.Bar.Colour.A, singleBarGraph.Bar.Colour.R, singleBarGraph.Bar.Colour.G, singleBarGraph.Bar.Colour.B);

            if (colorDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Opaque pure black is replaced by 2,2,2, so ChangeColour never receives opaque
                // black from this dialog.
                Color colour = (colorDlg.Color.A == 255) && (colorDlg.Color.R == 0) && (colorDlg.Color.G == 0) && (colorDlg.Color.B == 0)
                                 ? System.Windows.Media.Color.FromArgb(colorDlg.Color.A, 2, 2, 2)
                                 : System.Windows.Media.Color.FromArgb(colorDlg.Color.A, colorDlg.Color.R, colorDlg.Color.G, colorDlg.Color.B);


                // The dialog's custom colours are merged into the scene list, skipping the value
                // 16777215 and any colour already stored.
                foreach (int col in colorDlg.CustomColors)
                {
                    if (col != 16777215 && sceneProperties.CustomColours.IndexOf(col) == -1)
                    {
                        sceneProperties.CustomColours.Add(col);
                    }
                }


                this.singleBarGraph.ChangeColour(colour);
            }

            // Make this a little more efficient (stop unwanted mouse events being passed through to the designer.
            e.Handled = true;
        }

        private void myExpander_ButtonPressed(object sender, EventArgs e)
        {
            // The size and bar location are copied before the image loads, so CheckBarPosition can
            // compare them with the new layout.
            Size oldSize = new Size(singleBarGraph.Properties.Size.Width, singleBarGraph.Properties.Size.Height);
            Point oldLocation = new Point(singleBarGraph.Bar.Properties.Location.X, singleBarGraph.Bar.Properties.Location.Y);


            ElementFileRoutines routines = new ElementFileRoutines();
            routines.LoadBackgroundImage(this.singleBarGraph);
            Data_Linked_Elements.BarGraph.CheckBarPosition(singleBarGraph, singleBarGraph.Bar, oldSize, oldLocation);
        }
        private void LoadExtentImage_Click(object sender, EventArgs e)
        {
            ElementFileRoutines routines = new ElementFileRoutines();
            // The marker image is loaded at the origin, with a prompt text taken from application
            // resources.
            routines.LoadMarkerImage(this.singleBarGraph, new Point(0, 0), (string)Application.Current.Resources["SelectGaugeMarkerImage"]);
        }
        private void ClearMarker_Click(object sender, RoutedEventArgs e)
        {
            this.singleBarGraph.RemoveMarker();
        }

        private void CheckBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (singleBarGraph.Properties.IsTransparent)  // Is true only if we are CHECKING to see if transparency should be REMOVED.
            {
                // If either call returns true, the mouse-down is marked handled, so the checkbox
                // never gets the click and stays checked.
                e.Handled = DataLinkedElement.CanTransparencyBeRemoved(singleBarGraph.Bar, singleBarGraph.Properties.BackgroundImageUri, 0, true)
                              || (singleBarGraph.PositionMarker != null && DataLinkedElement.CanTransparencyBeRemoved(singleBarGraph.PositionMarker, singleBarGraph.Properties.BackgroundImageUri, 0, true));
            }
        }
    }
}
