/*
 * Builds an editor panel for one PictureInPicture, whose XAML bindings read and write that item
 * through DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Melmevo.Maths;
using Melmevo.DataTypes;
using VideoVBOXSetup.File_Routines;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Interaction logic for PiPProperties.xaml
    /// </summary>
    public partial class PiPProperties
    {

        #region Private Fields

        /// <summary>
        /// Holds the image to edit
        /// </summary>
        private PictureInPicture pip;
        #endregion

        #region Constructor

        public PiPProperties(PictureInPicture item)
        {
            InitializeComponent();
            pip = item;

            // The row is an attached value that takes effect only once the panel is added to a
            // Grid.
            Grid.SetRow(this, 2);

            DataContext = pip;
        }
        #endregion
    }
}
