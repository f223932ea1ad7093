/*
 * Editable entry in the current scene's CAN input list, which is read from the SceneProperties
 * object stored in application resources under "currentSceneProperties". Running SelectCANSignal
 * checks whether the signal is in use, may ask about loading a database, and opens EditCANSignal.
 * Afterwards it appends a blank trailing row or removes an invalid one. Description, OpacityValue
 * and save enablement are refreshed from the entry's own PropertyChanged events.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Melmevo.DataTypes;
using Melmevo.DataTypes.CAN;
using VideoVBOXSetup.Select_CAN_Signal;
using VideoVBOXSetup.Helpers;

namespace VideoVBOXSetup
{
    public class newFullCAN : FullCAN
    {
        #region Private Fields

        private bool logRawCan;
        private ICommand selectCANSignal;

        #endregion Private Fields

        #region Public Constructors

        public newFullCAN()
            : base()
        {
            // A new signal starts with Length 1, so only a name and an identifier are still needed
            // to pass IsValid. The change handler is attached afterwards, so this assignment
            // triggers none of its updates.
            Length = 1;
            PropertyChanged += new PropertyChangedEventHandler(newFullCAN_PropertyChanged);
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets the Description of the CAN signal.
        /// </summary>
        public string Description
        {
            get
            {
                if (!string.IsNullOrEmpty(Name))
                {
                    return Name;
                }
                else
                {
                    // Unnamed signals display the "New" string resource.
                    return (string)Application.Current.Resources["New"];
                }
            }
        }

        /// <summary>
        /// Gets if the FullCAN signal is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Raw logging needs only a nonzero identifier; otherwise name, identifier and
                // length must all be set. For example, Identifier 0x100 with no name is valid only
                // in raw mode.
                if (LogRawCan)
                {
                    return (Identifier != 0);
                }
                else
                {
                    return ((!string.IsNullOrEmpty(Name)) && (Identifier != 0) && (Length != 0));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to log the raw can.
        /// </summary>
        public bool LogRawCan
        {
            get
            {
                // Reads true only when the current scene's CAN settings support raw logging, even
                // if the field holds true; the field keeps the requested value either way.
                return ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).CAN.SupportsLoggingRawCan && logRawCan;
            }
            set
            {
                logRawCan = value;
                OnNotify("LogRawCan");
                OnNotify("Description");
                OnNotify("OpacityValue");
                OnNotify("IsValid");
            }
        }

        /// <summary>
        /// Gets the opacity of the signal name.
        /// </summary>
        public double OpacityValue
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Gets or sets the command to execute to select the CAN signal.
        /// </summary>
        public ICommand SelectCANSignal
        {
            get
            {
                // Created lazily on first read and cached; assigning replaces it.
                return selectCANSignal ?? (selectCANSignal = new TestCommand(ExecuteSelectCANSignal, CanExecuteSelectCANSignal));
            }
            set
            {
                selectCANSignal = value;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Checks whether the CAN input can be selected.
        /// </summary>
        /// <param name="param">Parameter.</param>
        /// <returns>Whether the CAN input can be selected.</returns>
        private bool CanExecuteSelectCANSignal(object param)
        {
            return true;
        }

        /// <summary>
        /// Executed when the CAN Input is selected.
        /// </summary>
        /// <param name="param"></param>
        public void ExecuteSelectCANSignal(Object param)
        {
            // selectedSignal stays this instance throughout, since EditSignal copies into it
            // rather than assigning a new one.
            newFullCAN selectedSignal = this;
            SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

            bool canEdit = true;
            // A signal used by any child layer or maths channel is passed to the editor with
            // canEdit false.
            foreach (ChildLayer childLayer in currentSceneProperties.ChildLayers)
            {
                if (childLayer.Child.SelectedSource == selectedSignal)
                {
                    canEdit = false;
                    break;
                }
            }

            if (canEdit)
            {
                foreach (MathsChannel mathsChannel in currentSceneProperties.MathsChannelSettings.Channels)
                {
                    foreach (object dataSource in mathsChannel.DataSources)
                    {
                        // The break leaves only the inner loop; later channels are still scanned,
                        // but canEdit stays false.
                        if (dataSource is newFullCAN && (newFullCAN)dataSource == selectedSignal)
                        {
                            canEdit = false;
                            break;
                        }
                    }
                }
            }

            // When no database signals are loaded, an editable signal first gets a load-database
            // confirmation, and the editor then opens only if its Result is None. A locked signal
            // skips the confirmation.
            if (currentSceneProperties.CANDataBaseSignals.Count == 0 && canEdit == true)
            {
                LoadDatabaseConfirmation loadDatabaseConfirmation = new LoadDatabaseConfirmation(LoadDatabaseConfirmationTypes.Manual, false);
                loadDatabaseConfirmation.ShowDialog();
                if (loadDatabaseConfirmation.Result == System.Windows.Forms.DialogResult.None)
                {
                    EditSignal(ref selectedSignal, canEdit);
                }
            }
            else
            {
                EditSignal(ref selectedSignal, canEdit);
            }

            // Keeps one trailing row for adding signals. If this is the last row and is now valid,
            // a blank row is appended while the count is under MaximumCANInputChannels (3 rows
            // with a limit of 8 gives 4). An invalid row elsewhere is removed.
            if (currentSceneProperties.CAN.Inputs.IndexOf(selectedSignal) == currentSceneProperties.CAN.Inputs.Count - 1)
            {
                if (currentSceneProperties.CAN.Inputs.Count < currentSceneProperties.CAN.MaximumCANInputChannels && selectedSignal.IsValid)
                {
                    currentSceneProperties.CAN.Inputs.Add(new newFullCAN());
                }
            }
            else if (!selectedSignal.IsValid)
            {
                currentSceneProperties.CAN.Inputs.Remove(selectedSignal);
            }
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Opens the details dialog for the selected signal.
        /// </summary>
        /// <param name="signal">The selected signal.</param>
        /// <param name="canEdit">Whether the signal can be editted.</param>
        private void EditSignal(ref newFullCAN signal, bool canEdit)
        {
            SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

            EditCANSignal editCANSignal = new EditCANSignal(signal, canEdit);

            // Advanced options start expanded when the scene has no database signals.
            editCANSignal.AdvancedOptions.IsExpanded = (currentSceneProperties.CANDataBaseSignals.Count == 0);

            editCANSignal.ShowDialog();

            if (editCANSignal.DialogResult == true)
            {
                // Changes are applied only on OK. logRawCan is read from the field, so the scene
                // support check in the getter cannot hide the chosen value. It is set through the
                // setter so its notifications fire.
                editCANSignal.Signal.Clone(signal);
                signal.LogRawCan = editCANSignal.Signal.logRawCan;
                currentSceneProperties.LogOptions.ForceAvailableCANUpdate();
                currentSceneProperties.CAN.UpdateSaveEnabled();
            }
        }

        /// <summary>
        /// Executed when the CAN source is changed.
        /// </summary>
        /// <param name="sender">The sender of the PropertyChanged event.</param>
        /// <param name="e">Information about what has changed.</param>
        private void newFullCAN_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names re-raised here match neither branch, so handling them does not recurse.
            if (e.PropertyName == "Name")
            {
                OnNotify("Description");
            }
            else if (e.PropertyName == "Length" || e.PropertyName == "Identifier")
            {
                OnNotify("Description");
                OnNotify("OpacityValue");
                ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).CAN.UpdateSaveEnabled();
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Gets the string representation of the CAN signal.
        /// </summary>
        public override string ToString()
        {
            // Lists and other text displays therefore show the name, or the "New" text for unnamed
            // signals.
            return Description;
        }

        #endregion Public Methods
    }
}
