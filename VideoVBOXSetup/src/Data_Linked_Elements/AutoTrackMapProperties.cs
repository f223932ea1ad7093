using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VideoVBOXSetup.File_Routines;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Visual Control of AutoTrackMap properties
    /// </summary>
    public partial class AutoTrackMapProperties
    {
        
        #region Private Fields

        /// <summary>
        /// Holds the AutoTrackMap to edit
        /// </summary>
        private AutoTrackMap track;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of an <see cref="AutoTrackMapProperties"/> class
        /// </summary>
        /// <param name="item">Image to edit</param>
        public AutoTrackMapProperties(AutoTrackMap item)
        {
            InitializeComponent();
            track = item;

            // The panel occupies row 2 of the grid it is placed in.
            Grid.SetRow(this, 2);

            // Bindings in the panel edit the track map directly.
            DataContext = track;
        }

        #endregion

        #region Events

        private void LoadPositionIndicatorImage_Click(object sender, EventArgs e)
        {
            // The old marker is kept so it can be put back if the new one makes elements no longer
            // fit.
            Uri BackupURI = track.PositionIndicator;

            ElementFileRoutines fileRoutines = new ElementFileRoutines();
            // The file routine sets track.PositionIndicator itself; a cancelled choice leaves it
            // as it was.
            fileRoutines.LoadMarkerImage(track, new Point (0.0f, 0.0f), (string)Application.Current.Resources["SelectPositionImage"]);
            if (track.PositionIndicator != null)
            {
                PositionIndicatorExpander.IsExpanded = true;

                // A larger marker enlarges the margin, which can push elements out of bounds, so
                // the old marker is restored in that case.
                if(!Window1.CheckElementsStillFit())
                    track.PositionIndicator = BackupURI;
            }
        }
        #endregion
    }
}
