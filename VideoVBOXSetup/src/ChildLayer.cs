using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using VideoVBOXSetup.Data_Linked_Elements;

namespace VideoVBOXSetup
{
    /// <summary>
    /// One element of the scene as the layers list shows it: the element, whether it is shown and
    /// the colour of its group. A change of the element's group asks for the group colours to be
    /// worked out again, and a change of the element marks the scene modified.
    /// </summary>
    public class ChildLayer : INotifyPropertyChanged
    {
        private SolidColorBrush groupColour = Brushes.Transparent;
        private bool show = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChildLayer"/> class for an element added to
        /// the scene, which marks the scene modified unless a scene is loading.
        /// </summary>
        /// <param name="child">The element.</param>
        public ChildLayer(DataLinkedElement child)
        {
            Child = child;
            Child.Properties.IsModified = false;
            Child.Properties.PropertyChanged += Properties_PropertyChanged;
            ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).SceneChanged();
        }

        /// <summary>
        /// Occurs when the group colours need working out again.
        /// </summary>
        public static event EventHandler UpdateGroupColours;

        /// <summary>
        /// Occurs when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the element.
        /// </summary>
        public DataLinkedElement Child { get; private set; }

        /// <summary>
        /// Gets or sets the colour of the element's group; transparent for no group.
        /// </summary>
        public SolidColorBrush GroupColour
        {
            get
            {
                return groupColour;
            }
            set
            {
                if (groupColour != value)
                {
                    groupColour = value;
                    OnNotify("GroupColour");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the element is shown in the scene.
        /// </summary>
        public bool Show
        {
            get
            {
                return show;
            }
            set
            {
                if (show != value)
                {
                    show = value;
                    Child.SetVisibility(show ? Visibility.Visible : Visibility.Hidden);
                    OnNotify("Show");
                }
            }
        }

        private void Properties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "GroupName" && UpdateGroupColours != null)
            {
                UpdateGroupColours(this, EventArgs.Empty);
            }
            else if (e.PropertyName == "IsModified" && Child.Properties.IsModified)
            {
                ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).SceneChanged();
                // Cleared again so that the element's next change marks the scene too (after a save or load).
                Child.Properties.IsModified = false;
            }
        }

        private void OnNotify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
