using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using VideoVBOXSetup.File_Routines;
using System.Windows.Forms;
using SysColours = System.Drawing;


namespace VideoVBOXSetup.Data_Linked_Elements
{
    public partial class SimpleShapeProperties : System.Windows.Controls.UserControl
    {
        SimpleShape simpleShape;

        public SimpleShapeProperties(SimpleShape item)
        {
            InitializeComponent();
            // simpleShape must be assigned before the slider is set. Setting Value raises
            // Slider_ValueChanged, which writes the same alpha straight back, so the colour does
            // not actually change.
            this.simpleShape = item;

            //Set the alpha slider as it cant be data bound
            AlphaSlider.Value = simpleShape.Colour.A;

            // Puts this control in row 2 of whatever Grid it is added to.
            Grid.SetRow(this, 2);

            this.DataContext = simpleShape;
        }

        private void myExpander_ButtonPressed(object sender, EventArgs e)
        {
            //Create a file routine
            ElementFileRoutines elementFileRoutines = new ElementFileRoutines();

            //Load a background image for the simple shape
            elementFileRoutines.LoadBackgroundImage(simpleShape);
        }

        private void LoadPositionIndicatorImage_Click(object sender, EventArgs e)
        {
            //Create a file routine
            ElementFileRoutines elementFileRoutines = new ElementFileRoutines();

            //Load a position marker image for the item at this position
            elementFileRoutines.LoadMarkerImage(simpleShape, new Point(0,0),
                (string)System.Windows.Application.Current.Resources["SelectPositionImage"]);
        }

        private void ColourButton_Click(object sender, RoutedEventArgs e)
        {
            //Set the colour of the simple shape

            //Get alpha value as colour cannot be use as it is readonly and the color dialog box
            //only has 4 custom colours unless you separate the alpha
            byte alphaValue = simpleShape.Colour.A;

            //Get the custom colours collection
            SceneProperties sceneProperties = (SceneProperties)System.Windows.Application.Current.Resources["currentSceneProperties"];

            ColorDialog colourDialog = new ColorDialog();
            colourDialog.CustomColors = sceneProperties.CustomColours.ToArray();
            colourDialog.Color = SysColours.Color.FromArgb(simpleShape.Colour.A, 
                               simpleShape.Colour.R, simpleShape.Colour.G, simpleShape.Colour.B);

            if (colourDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //Re-add the 16 custom colours to the scene to maintain them for future use if not
                //white
                foreach (int customColour in colourDialog.CustomColors)
                {
                    // White entries are skipped and values already in the list are not added
                    // again. Entries are never removed here, so the scene's list only grows.
                    if ((customColour != 0xFFFFFF) && (sceneProperties.CustomColours.IndexOf
                        (customColour) == -1))
                    {
                        sceneProperties.CustomColours.Add(customColour);
                    }
                }

                //Set the colour, if the colour is black change it as black means transparent so that
                //the user can select pure black
                if ((colourDialog.Color.R != 0) || (colourDialog.Color.G != 0) || (colourDialog.Color.B != 0))
                    simpleShape.Colour = Color.FromArgb(alphaValue, colourDialog.Color.R, colourDialog.Color.G,
                        colourDialog.Color.B);
                else //Pure black is made visible
                    simpleShape.Colour = Color.FromArgb(alphaValue, 2, 2, 2);
            }

            // Stops the click from bubbling to the parent controls.
            e.Handled = true;
        }

        /// <summary>
        /// The slider range is 0 to 255, so the cast to byte keeps the whole range. Only alpha
        /// changes; red, green and blue are kept.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //Set the alpha value of the background colour
            simpleShape.Colour = Color.FromArgb((byte) e.NewValue,
                simpleShape.Colour.R, simpleShape.Colour.G, simpleShape.Colour.B);
        }


        /// <summary>
        /// Only LeftToRight and RightToLeft are offered, because a line is drawn between opposite
        /// corners.
        /// </summary>
        private void HorizontalFillDirections_Filter(object sender, FilterEventArgs e)
        {
            //Filter the results
            e.Accepted = (FillDirections)e.Item == FillDirections.LeftToRight || 
                (FillDirections)e.Item == FillDirections.RightToLeft;
        }
    }
}
