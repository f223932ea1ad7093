/*
 * Edits a TrackMap through data binding. The constructor places the control in row 2 of its parent
 * Grid and makes the track its DataContext, so the XAML bindings read and write the track
 * directly. Click handlers load a track file, pick the outline or fill colour through a Windows
 * Forms colour dialog, and load a position-indicator image. Custom colours from the dialog are
 * added to the shared scene properties resource, so later colour dialogs start with them. A
 * converter turns any value into true when it is not null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Data;
using System.Globalization;

using System.Windows.Media;
using Color=System.Drawing.Color;
using MediaColor=System.Windows.Media.Color;
using Point = System.Windows.Point;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Interaction logic for TrackMapProperties.xaml
    /// </summary>
    public partial class TrackMapProperties : UserControl
    {
        private TrackMap track;

        public TrackMapProperties(TrackMap item)
        {
            InitializeComponent();
            track = item;
            // The attached row value only takes effect once the control is added to a Grid.
            Grid.SetRow(this, 2);
            DataContext = track;

        }

        private void LoadTrackFile_Click(object sender, EventArgs e)
        {
            track.LoadTrack(string.Empty);
        }

        private void SelectTrackOutlineColour_Click(object sender, EventArgs e)
        {
            SetColour(true);
        }

        private void SelectTrackColour_Click(object sender, EventArgs e)
        {
            SetColour(false);
        }

        private void SetColour(bool outline)
        {
            SceneProperties cp = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            ColorDialog picker = new ColorDialog();
            // Seeds the dialog's custom colour slots from the shared list.
            picker.CustomColors = cp.CustomColours.ToArray();
            if (outline)
            {
                // Copies the WPF colour's ARGB channels into a System.Drawing colour, so the
                // dialog opens on the current colour.
                picker.Color = Color.FromArgb(track.OutlineColour.A, track.OutlineColour.R, track.OutlineColour.G, track.OutlineColour.B);
            }
            else
            {
                picker.Color = Color.FromArgb(track.Colour.A, track.Colour.R, track.Colour.G, track.Colour.B);
            }

            DialogResult Result = picker.ShowDialog();
            if (Result == DialogResult.OK)
            {
                foreach (int customColour in picker.CustomColors)
                {
                    // Skips the value 16777215 (0xFFFFFF) and any colour already in the shared
                    // list, so that list never gains a duplicate from this dialog.
                    if (customColour != 16777215)
                    {
                        if (cp.CustomColours.IndexOf(customColour) == -1)
                        {
                            cp.CustomColours.Add(customColour);
                        }
                    }
                }

                // Pure black is swapped for (2,2,2) with the same alpha, and every other colour is
                // copied as is; for example, a picked (255,0,0,0) is stored as (255,2,2,2).
                MediaColor mediaColour = picker.Color.R == 0 && picker.Color.G == 0 && picker.Color.B == 0 ? MediaColor.FromArgb(picker.Color.A, 2, 2, 2) : MediaColor.FromArgb(picker.Color.A, picker.Color.R, picker.Color.G, picker.Color.B);
                if (outline)
                {
                    track.OutlineColour = mediaColour;
                }
                else
                {
                    track.Colour = mediaColour;
                }
            }
        }

        private void LoadPositionIndicatorImage_Click(object sender, EventArgs e)
        {
            // Kept so the previous image can be put back if the new one makes the layout fail.
            Uri originalUri = track.PositionIndicator;
            VideoVBOXSetup.File_Routines.ElementFileRoutines fileRoutines = new File_Routines.ElementFileRoutines();
            fileRoutines.LoadMarkerImage(track, new Point(0, 0), (string)Application.Current.Resources["SelectPositionImage"]);
            if (track.PositionIndicator != null)
            {
                //User has just loaded a position indicator image, so expand the expander to show the options for it
                PositionIndicatorExpander.IsExpanded = true;
                // The expander stays open even when the image is reverted here.
                if (!Window1.CheckElementsStillFit())
                {
                    track.PositionIndicator = originalUri;
                }
            }
        }
    }

    class PositionIndicatorConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Any non-null value gives true and null gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter only works one way, so a two-way binding that writes back throws.
            throw new NotSupportedException();
        }

        #endregion
    }

}
