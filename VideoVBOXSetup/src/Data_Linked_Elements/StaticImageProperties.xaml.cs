/*
 * A properties panel for one StaticImage: it binds its controls to that image through DataContext,
 * sets itself to grid row 2 of a parent grid, and loads a new background image when the expander's
 * button is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VideoVBOXSetup.File_Routines;


namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Interaction logic for StaticImageProperties.xaml
    /// </summary>
    public partial class StaticImageProperties : UserControl
    {
        private StaticImage staticImage;

        public StaticImageProperties(StaticImage item)
        {
            InitializeComponent();

            staticImage = item;
            Grid.SetRow(this, 2);
            DataContext = staticImage;
        }

        private void myExpander_ButtonPressed(object sender, EventArgs e)
        {
            ElementFileRoutines efr = new ElementFileRoutines();
            // Loading is handed to ElementFileRoutines for the image this panel was built with.
            efr.LoadBackgroundImage(staticImage);
        }
    }
}
