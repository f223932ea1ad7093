using System;
using System.Windows;
using System.Windows.Controls;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Represents a static image
    /// </summary>
    public class StaticImage : DataLinkedElement
    {
        /// <summary>
        /// Called when the DLE selection has changed
        /// </summary>
        public event EventHandler<DLESelectedEventArgs> DLESelectionChange;

        private StaticImageProperties propertiesControl;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="autoSelectItem">Whether item should be selected at time of creation</param>
        /// <param name="makeEditable">Whether item should be editable </param>
        public StaticImage(bool autoSelectItem, bool makeEditable)
            : base(autoSelectItem, makeEditable)
        {
            // A new element starts unmodified, even if the base constructor set values.
            Properties.IsModified = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="autoSelectItem">Whether item should be selected at time of creation</param>
        /// <param name="makeEditable">Whether item should be editable </param>
        /// <param name="location">Location of the image</param>
        public StaticImage(bool autoSelectItem, bool makeEditable, Point location)
            : base(autoSelectItem, makeEditable, location)
        {
            Properties.IsModified = false;
        }

        /// <summary>
        /// Select item
        /// </summary>
        public override void SelectItem()
        {
            // SelectItem(true) may leave the item unselected, so the properties panel is built
            // only when IsSelected is true afterwards.
            SelectItem(true);
            if (IsSelected)
            {
                // A fresh properties control is made on each selection and passed to listeners
                // through DLESelectionChange.
                propertiesControl = new StaticImageProperties(this);
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.selected));
                }
            }
        }

        /// <summary>
        /// DeSelect item
        /// </summary>
        /// <param name="DeSelectThis">Whether this item should be deselected</param>
        public override void DeSelectItem(bool DeSelectThis)
        {
            base.DeSelectItem(DeSelectThis);
            // The event is raised only when this item was asked to deselect and really ended up
            // deselected.
            if (DeSelectThis && !IsSelected)
            {
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.deselected));
                }

                // The control is released only after listeners have received it, so they can
                // remove the same instance they were given.
                propertiesControl = null;
            }
        }
        /// <summary>
        /// Override of DataLink Clone
        /// </summary>
        /// <returns>Copied DataLinkedElement</returns>
        public override object Clone()
        {
            // The clone is created unselected and not editable, then Clone(cloneObject) copies
            // this element's state into it.
            StaticImage cloneObject = new StaticImage(false, false);
            Clone(cloneObject);
            return cloneObject;
        }
    }
}
