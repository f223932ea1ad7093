using System;
using System.Collections.ObjectModel;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Holds the scene file Uris shown as thumbnails, as Elements does for elements.
    /// </summary>
    public class Scenes
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Scenes"/> class with an empty list.
        /// </summary>
        public Scenes()
        {
            List = new ObservableCollection<Uri>();
        }

        /// <summary>
        /// Gets or sets the thumbnail Uris.
        /// </summary>
        public ObservableCollection<Uri> List { get; set; }
    }

    /// <summary>
    /// Identifies a scene by the Uri of its thumbnail.
    /// </summary>
    public class sceneSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// The Uri of the scene's thumbnail.
        /// </summary>
        public readonly Uri imageURI;

        /// <summary>
        /// Initializes a new instance of the <see cref="sceneSelectedEventArgs"/> class.
        /// </summary>
        public sceneSelectedEventArgs(Uri ImageURI)
        {
            imageURI = ImageURI;
        }
    }
}
