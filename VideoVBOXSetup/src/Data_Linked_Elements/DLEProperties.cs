using System;
using System.ComponentModel;
using System.Windows;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// The stored state of a data linked element: where it sits in the scene, its size, its name and
    /// group, its background and whether it has been changed since it was last saved. Every change
    /// of a stored value sets IsModified; the temporary values (TempGroupName, ShowTransparency) and
    /// moves into or out of the rubber-band selection group do not.
    /// </summary>
    public class DLEProperties : INotifyPropertyChanged
    {
        /// <summary>
        /// The group name given to the elements of a rubber-band (multiple) selection.
        /// </summary>
        internal const string RubberBandSelectionGroup = "RubberBandSelectionGroup";

        private Point location;
        private Size size;
        private Size originalSize;
        private string name = string.Empty;
        private string groupName = string.Empty;
        private string tempGroupName = string.Empty;
        private bool isTransparent;
        private bool showTransparency;
        private Uri backgroundImageUri;
        private bool isModified;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the top-left corner of the element in its parent canvas.
        /// </summary>
        public Point Location
        {
            get { return location; }
            set
            {
                if (location != value)
                {
                    location = value;
                    OnNotify("Location", true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the element.
        /// </summary>
        public Size Size
        {
            get { return size; }
            set
            {
                if (size != value)
                {
                    size = value;
                    OnNotify("Size", true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the element's background image as loaded; the aspect-ratio lock
        /// of a resize keeps to it.
        /// </summary>
        public Size OriginalSize
        {
            get { return originalSize; }
            set
            {
                if (originalSize != value)
                {
                    originalSize = value;
                    OnNotify("OriginalSize", true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the name the element is saved under.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnNotify("Name", true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the group the element belongs to; empty when it is in no group.
        /// </summary>
        public string GroupName
        {
            get { return groupName; }
            set
            {
                if (groupName != value)
                {
                    // Joining or leaving the rubber-band selection is not an edit of the element.
                    bool modified = groupName != RubberBandSelectionGroup && value != RubberBandSelectionGroup;
                    groupName = value;
                    OnNotify("GroupName", modified);
                }
            }
        }

        /// <summary>
        /// Gets or sets the real group name kept while the element is in the rubber-band selection.
        /// </summary>
        public string TempGroupName
        {
            get { return tempGroupName; }
            set
            {
                if (tempGroupName != value)
                {
                    tempGroupName = value;
                    OnNotify("TempGroupName", false);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the element is drawn without its background.
        /// </summary>
        public bool IsTransparent
        {
            get { return isTransparent; }
            set
            {
                if (isTransparent != value)
                {
                    isTransparent = value;
                    OnNotify("IsTransparent", true);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the scene is previewing transparency (while Space is held): a
        /// transparent element then hides its background completely.
        /// </summary>
        public bool ShowTransparency
        {
            get { return showTransparency; }
            set
            {
                if (showTransparency != value)
                {
                    showTransparency = value;
                    OnNotify("ShowTransparency", false);
                }
            }
        }

        /// <summary>
        /// Gets or sets the file the element's background comes from; null for the default one.
        /// </summary>
        public Uri BackgroundImageUri
        {
            get { return backgroundImageUri; }
            set
            {
                if (backgroundImageUri != value)
                {
                    backgroundImageUri = value;
                    OnNotify("BackgroundImageUri", true);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the element has changed since it was created, loaded or saved.
        /// </summary>
        public bool IsModified
        {
            get { return isModified; }
            set
            {
                if (isModified != value)
                {
                    isModified = value;
                    OnNotify("IsModified", false);
                }
            }
        }

        private void OnNotify(string propertyName, bool modified)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            if (modified)
            {
                IsModified = true;
            }
        }
    }
}
