using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using VideoVBOXSetup.File_Routines;
using Melmevo.DataTypes;
using Melmevo.Maths;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// This class defines an auto TrackMap
    /// </summary>
    public class AutoTrackMap : DataLinkedElement
    {
        #region Public Events

        //Constant
        public static readonly int Dimension = 180;

        //Represents the event handler for DLESelectionChange event
        public event EventHandler<DLESelectedEventArgs> DLESelectionChange;


        #endregion


        #region Private Fields

        /// <summary>
        /// Holds the Location of the Marker Image
        /// </summary>
        private Uri positionIndicator; //Variable holding path name of red dot

        /// <summary>
        /// The user control that edits changes in the properties constructor
        /// </summary>
        private AutoTrackMapProperties propertiesControl;

        /// <summary>
        /// Default margin until a position indicator image sets it; the setter keeps it at 1 or
        /// more.
        /// </summary>
        private int trackmapMargin = 4;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of <see cref="AutoTrackMap"/> class
        /// </summary>
        /// <param name="autoSelectItem">Automatically select this element?</param>
        /// <param name="makeEditable">Make this DLE editable</param>
        public AutoTrackMap(bool autoSelectItem, bool makeEditable)
            : base(autoSelectItem, makeEditable)

        {
            // Both constructors share this setup so a new track map always starts at 180 by 180
            // with the default marker and no pending modification.
            InitialiseAutoTrackmap();
        }

        /// <summary>
        /// Creates a new instance of a <see cref="AutoTrackMap"/> class
        /// </summary>
        /// <param name="autoSelectItem">Automatically select this element?</param>
        /// <param name="makeEditable">Make this DLE editable</param>
        /// <param name="location">The top-left corner of the element</param>
        public AutoTrackMap(bool autoSelectItem, bool makeEditable, Point location)
            : base(autoSelectItem, makeEditable, location)

        {
            InitialiseAutoTrackmap();
        }

        /// <summary>
        /// Function to initialise the AutoTrackmap
        /// </summary>
        private void InitialiseAutoTrackmap()
        {
            //Set the Default red dot position
            PositionIndicator = HelperFunctions.GetRedDotUri();

            //Set size
            Properties.Size = new Size(Dimension, Dimension);
            // Width and Height are set alongside Properties.Size so the stored size and the drawn
            // size agree from the start.
            Width = Dimension;
            Height = Dimension;

            //Make sure that the modified flag is clear
            Properties.IsModified = false;
        }

        #endregion

        #region Virtual Functions

        public override void SelectItem()
        {
            // Selection is done first; the properties panel is only built and announced if the
            // element really ended up selected.
            SelectItem(true);

            //If the item has now been selected then raise an event
            if (IsSelected)
            {
                //Create a new graphical control
                propertiesControl = new AutoTrackMapProperties(this);

                //Raise the OnDLESelectionChange
                if (DLESelectionChange != null)
                {
                    // The panel travels with the event so the listener can show it; a new panel is
                    // made on each selection.
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.selected));
                }
            }
        }

        /// <summary>
        /// Function gets called when a <see cref="DataLinkedElement"/> is deselected
        /// </summary>
        public override void DeSelectItem(bool DeSelectThis)
        {
            // The base call decides whether the element is still selected, so the deselect event
            // must follow it.
            base.DeSelectItem(DeSelectThis);

            //If we actually deselect this item then raise a deselect event
            if (DeSelectThis && !IsSelected)
            {
                //Raise the OnDLESelectionChange
                if (DLESelectionChange != null)
                {
                    // The same panel instance that was sent on selection is passed back here, then
                    // dropped.
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.deselected));
                }

                //clear value
                propertiesControl = null;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The URI of the PositionIndicator
        /// </summary>
        public Uri PositionIndicator
        {
            get { return positionIndicator; }
            set
            {
                // Assigning an equal URI does nothing, so the image is not reloaded and no change
                // is notified.
                if (positionIndicator != value)
                {
                    positionIndicator = value;
                    OnNotify("PositionIndicator");



                    // The image is loaded only to read its pixel size for the margin; it is not
                    // kept.
                    BitmapImage image = new BitmapImage();

                    image.BeginInit();

                    image.UriSource = value;

                    image.EndInit();

                    // Half the larger side lets the marker be drawn at the map edge without
                    // clipping, e.g. a 20 by 12 image gives a margin of 10.
                    int largerSide = Math.Max(image.PixelHeight, image.PixelWidth);

                    image = null;

                    TrackmapMargin = largerSide / 2;

                    // A marker image of 1 by 1 pixel gives a margin of 0, which is raised to 1,
                    // in ElementMargin too.
                    if (trackmapMargin < 1)
                    {
                        TrackmapMargin = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Setting this also pushes the value to ElementMargin so the element's layout follows the
        /// marker size.
        /// </summary>
        public int TrackmapMargin
        {
            get { return trackmapMargin; }
            private set {
                trackmapMargin = value;
                ElementMargin = value;
            }
        }

        #endregion


        #region Public Methods
        /// <summary>
        /// The copy starts unselected and not editable; a file-based marker path is copied before
        /// the base fields.
        /// </summary>
        public override object Clone()
        {
            AutoTrackMap newElement = new AutoTrackMap(false, false);
            // Copy the location of the position indicator image
            if (PositionIndicator != null && PositionIndicator.IsFile)
                newElement.PositionIndicator = new Uri(PositionIndicator.LocalPath);
            base.Clone(newElement);

            return newElement;
        }

        #endregion
    }
}
