/*
 * Dialog that chooses a group name and group colour for elements of the current scene. The
 * constructor reads the shared scene properties, copies the default palette without the colours
 * child layers already use, and collects the existing group names for the selector. OK stores the
 * result in NewGroup and NewColour and sets DialogResult to true, so callers read both after
 * ShowDialog returns true. The visibility of AvailableGroups chooses the mode: when it is visible
 * an existing name may be reused with its colour, and when it is collapsed only a new name is
 * accepted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Interaction logic for GroupEditor.xaml
    /// </summary>
    public partial class GroupEditor : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Stays empty unless OK succeeds; only this dialog can set it.
        /// </summary>
        private string newGroup = string.Empty;
        public string NewGroup
        {
            get { return newGroup; }
            private set { newGroup = value; }
        }

        /// <summary>
        /// Stays transparent unless OK picks a colour.
        /// </summary>
        private SolidColorBrush newColour = Brushes.Transparent;
        public SolidColorBrush NewColour
        {
            get { return newColour; }
            private set { newColour = value; }
        }
        
        /// <summary>
        /// Palette entries not used by any layer; index 0 is the colour a new group gets.
        /// </summary>
        private readonly List<SolidColorBrush> GroupColours;

        private ObservableCollection<String> groupNames;
        public ObservableCollection<String> GroupNames 
        {
            get { return groupNames; }
            set
            {
                if (groupNames != value)
                {
                    groupNames = value;
                    OnNotify("GroupNames");
                }
            }
        }

        public GroupEditor(String GroupName)
        {
            // Must come before the loop below, which reads groupNames directly.
            GroupNames = new ObservableCollection<string>();
            #region DefaultColours Collection

            SceneProperties properties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

            GroupColours = new List<SolidColorBrush>();

            foreach (SolidColorBrush brush in DefaultColours.Brushes)
            {
                GroupColours.Add(brush);
            }

            #endregion

            foreach (ChildLayer childLayer in properties.ChildLayers)
            {
                // Brush comparison here is by reference, so only a layer holding one of the shared
                // palette instances removes it; the IndexOf check keeps Remove to colours that are
                // present.
                if (GroupColours.IndexOf(childLayer.GroupColour) != -1)
                {
                    GroupColours.Remove(childLayer.GroupColour);
                }
                if (childLayer.Child.Properties.GroupName != string.Empty && childLayer.Child.Properties.GroupName != "RubberBandSelectionGroup" && groupNames.IndexOf(childLayer.Child.Properties.GroupName) == -1)
                {
                    //each group only needs to be added once,
                    //and the rubber band selection group is never offered
                    GroupNames.Add(childLayer.Child.Properties.GroupName);
                }
            }
            // With every palette colour in use, a new group takes them again from the start.
            if (GroupColours.Count == 0)
            {
                // So GroupColours[0] in OK_Click always has an entry.
                GroupColours.AddRange(DefaultColours.Brushes);
            }

            InitializeComponent();
            GroupNameText.Text = GroupName;
            GroupNameText.Focus();
            // Puts the caret after the prefilled name, so typing adds to it.
            GroupNameText.SelectionStart = GroupNameText.Text.Length;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            SceneProperties cp = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            switch (AvailableGroups.Visibility)
            {
                // Visible: an existing name keeps its group's colour, taken from the first layer
                // in ChildLayers with that name; NewColour stays transparent if no layer matches.
                case Visibility.Visible:
                    NewGroup = GroupNameText.Text;

                    if (GroupNames.IndexOf(GroupNameText.Text) != -1)
                    {
                        //the current group name already exists, so use that colour
                        foreach (ChildLayer layer in cp.ChildLayers)
                        {
                            if (layer.Child.Properties.GroupName == NewGroup)
                            {
                                NewColour = layer.GroupColour;
                                break;
                            }
                        }

                    }
                    else
                    {
                        //otherwise, just use the first unused colour
                        NewColour = GroupColours[0];
                    }
                    DialogResult = true;
                    this.Close();
                    break;
                // Hidden: OK does nothing and the dialog stays open.
                case Visibility.Hidden:
                    break;
                case Visibility.Collapsed:
                    // Collapsed: an existing name is refused with a message and the dialog stays
                    // open for another name.
                    if (GroupNames.IndexOf(GroupNameText.Text) != -1)
                    {
                        MessageBox.Show(Application.Current.Resources["GroupAlreadyExists"] + Environment.NewLine + Application.Current.Resources["EnterNewName"], (string)Application.Current.Resources["Information"], MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        NewGroup = GroupNameText.Text;
                        NewColour = GroupColours[0];
                        DialogResult = true;
                        this.Close();
                    }
                    break;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when something has subscribed.
        /// </summary>
        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        #endregion

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the chosen existing name into the text box, and OK reads that text.
            this.GroupNameText.Text = (string)e.AddedItems[0];
        }
    }
}
