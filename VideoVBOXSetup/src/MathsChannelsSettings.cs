/*
 * Keeps the list of maths channels and a command to add one. The command opens a MathsChannelSetup
 * dialog. When the dialog is confirmed, its Channel is added to the MathsChannelSettings of the
 * current scene taken from application resources, which may be a different instance from the one
 * that ran the command. The channel collection is an ObservableCollection, so bound views see
 * additions without a PropertyChanged event.
 */
using System.ComponentModel;
using Melmevo.DataTypes;
using System.Collections.ObjectModel;
using VideoVBOXSetup.Helpers;
using System.Windows.Input;
using System.Windows;

namespace VideoVBOXSetup
{
    class MathsChannelsSettings : INotifyPropertyChanged
    {
        #region Props

        ObservableCollection<MathsChannel> channels = new ObservableCollection<MathsChannel>();

        public ObservableCollection<MathsChannel> Channels
        {
            get { return channels; }
            set { channels = value; }
        }

        #region AddNewChannel command
        ICommand addNewChannel;
        public ICommand AddNewChannel
        {
            get
            {
                // Created on first read from this class's Execute/CanExecute pair; the setter
                // allows a replacement command.
                return addNewChannel ?? (addNewChannel = new TestCommand(ExecuteAddNewChannel, CanExecuteAddNewChannel));
            }
            set
            {
                addNewChannel = value;
            }
        }

        #endregion

        #endregion

        #region Commands

        public bool CanExecuteAddNewChannel(object param)
        {
            return true;
        }

        public void ExecuteAddNewChannel(object param)
        {
            MathsChannelSetup mathsChannelSetup = new MathsChannelSetup();
            // Value is true only when the dialog is confirmed; cancelling adds nothing.
            if (mathsChannelSetup.ShowDialog().Value)
            {
                SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                currentSceneProperties.MathsChannelSettings.Channels.Add(mathsChannelSetup.Channel);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void OnNotify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
