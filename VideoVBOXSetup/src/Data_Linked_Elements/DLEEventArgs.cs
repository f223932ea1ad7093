using System;
using System.Windows;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Sent when an element is selected or deselected, with the properties panel to show or remove.
    /// </summary>
    public class DLESelectedEventArgs : EventArgs
    {
        /// <summary>
        /// The element's properties panel.
        /// </summary>
        public readonly UIElement propertiesControl;

        /// <summary>
        /// Whether the element was selected or deselected.
        /// </summary>
        public readonly SelectionType selectionType;

        /// <summary>
        /// Initializes a new instance of the DLESelectedEventArgs class.
        /// </summary>
        public DLESelectedEventArgs(UIElement propertiesControl, SelectionType selectionType)
        {
            this.propertiesControl = propertiesControl;
            this.selectionType = selectionType;
        }
    }

    /// <summary>
    /// Sent when the data source of an element changes.
    /// </summary>
    public class ElementSourceArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the ElementSourceArgs class.
        /// </summary>
        public ElementSourceArgs(object selectedSource, object oldSource)
        {
            SelectedSource = selectedSource;
            OldSource = oldSource;
        }

        /// <summary>
        /// Gets the new source.
        /// </summary>
        public object SelectedSource { get; private set; }

        /// <summary>
        /// Gets the source it replaced.
        /// </summary>
        public object OldSource { get; private set; }
    }

    /// <summary>
    /// Sent when an element has been moved. MoveBy is the old position less the new one, so it is
    /// positive for a move left or up; MoveElement takes the same value.
    /// </summary>
    public class ElementHasMovedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the ElementHasMovedEventArgs class.
        /// </summary>
        public ElementHasMovedEventArgs(string groupName, Vector moveBy)
        {
            GroupName = groupName;
            MoveBy = moveBy;
        }

        /// <summary>
        /// Gets the group of the moved element; its other members move with it.
        /// </summary>
        public string GroupName { get; private set; }

        /// <summary>
        /// Gets the move, old position less new position.
        /// </summary>
        public Vector MoveBy { get; private set; }
    }

    /// <summary>
    /// Asks for an element to be put at a new place in the drawing order.
    /// </summary>
    public class DleZOrderEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the DleZOrderEventArgs class.
        /// </summary>
        public DleZOrderEventArgs(int newZIndex)
        {
            NewZIndex = newZIndex;
        }

        /// <summary>
        /// Gets the new place counted from the top: 0 is in front of every other element, and the
        /// element's index in the scene's layer list gives its place.
        /// </summary>
        public int NewZIndex { get; private set; }
    }
}
