using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using Melmevo.DataTypes.CAN;
using Melmevo.Comms.LowLevel;
using VideoVBOXSetup.Helpers;
using VideoVBOXSetup.Select_CAN_Signal;

namespace VideoVBOXSetup
{
    /// <summary>
    /// CAN Collection class.
    /// </summary>
    public class CANSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Delegate use for adding CAN input channel without blocking the main thread.
        /// </summary>
        private delegate void AddBlankCanInput();

        /// <summary>
        /// Delegate used for checking the modules in use without blocking the main thread.
        /// </summary>
        private delegate void CheckForModulesInUseDelegate();

        /// <summary>
        /// The read only maximum VCI channel count value.
        /// </summary>
        public readonly byte MaximumVCIChannelCount = 32;

        /// <summary>
        /// The baud rate (private)
        /// </summary>
        private CANBaudRates canBaudRate = CANBaudRates.FiveHundredKBit;

        private bool acknowledgeCAN;

        private ObservableCollection<CANModes> availableCanModes;

        private ICommand clearAllCAN;

        private ObservableCollection<newFullCAN> inputs;

        private bool isClearEnabled;

        private bool isSaveEnabled;

        private ICommand loadCANFile;

        private ICommand logAllMicroInputChannels;

        private ICommand logAllMIM01Channels;

        private byte maximumCANInputChannels;

        private MIM01Channels microInputs;

        private MIM01Channels mim01Inputs;

        private CANModes mode;

        private ICommand saveCAN;

        /// <summary>
        /// Initializes a new instance of the <see cref="CANSettings"/> class.
        /// </summary>
        /// <param name="OnPropertyChanged">The on property changed.</param>
        /// <param name="UnitConfig">The unit config.</param>
        public CANSettings(PropertyChangedEventHandler OnPropertyChanged, VideoVBOXConfig UnitConfig)
        {
            // The caller's handler is subscribed directly, so it receives every property
            // notification this instance raises.
            PropertyChanged += OnPropertyChanged;

            // IsSaveEnabled and IsClearEnabled are computed from Inputs and store nothing, so
            // every add, remove or replace in the collection has to re-raise them.
            this.Inputs.CollectionChanged += (s, e) => this.UpdateSaveEnabled();

            // VCI and Melmevo are always offered. The combined mode is added only when the
            // application's supported functions include 5.
            this.AvailableCanModes.Add(CANModes.VCI);
            this.AvailableCanModes.Add(CANModes.Melmevo);
            if ((Application.Current as App).SupportedFunctions.Contains(5))
            {
                AvailableCanModes.Add(CANModes.MelmevoAndVci);
            }
        }

        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Verifies CAN acknowledgement is required if channels are Logged.
        /// </summary>
        internal void CheckForCANAcknowledge()
        {
            // The note is shown only when acknowledgement is on outside plain Melmevo mode, and
            // never while a scene is loading, so restoring a scene raises no message.
            if (this.acknowledgeCAN
                && this.Mode != CANModes.Melmevo
                && ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).LoadingScene == false)
            {
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage(
                    (string)Application.Current.Resources["Information"],
                    (string)Application.Current.Resources["VCICANAcknowledgeNote"]);
            }
        }

        /// <summary>
        /// Resets this instance. It clears the Acknowledge CAN flag, sets the baud rate to 500Kbs, clears the Inputs list,
        /// sets the CAN mode to VCI and adds a blank input to the Inputs list.
        /// </summary>
        internal void Reset()
        {
            // Mode is set before AcknowledgeCAN because switching to either Melmevo mode forces
            // acknowledgement on, and clearing it afterwards leaves it false. Clearing it still
            // queues the module check, which turns it back on if any MIM01 or micro input channel
            // is logged.
            this.BaudRate = CANBaudRates.FiveHundredKBit;
            this.Mode = CANModes.VCI;
            this.AcknowledgeCAN = false;

            // Inputs always ends with exactly one blank input, whatever MaximumCANInputChannels
            // is.
            this.Inputs.Clear();
            this.Inputs.Add(new newFullCAN());
        }

        /// <summary>
        /// Updates the save flags <see cref="IsSaveEnabled"/> and <see cref="IsClearEnabled"/>.
        /// </summary>
        internal void UpdateSaveEnabled()
        {
            // Both flags are derived on read, so raising the notifications is enough to make
            // bindings re-evaluate them.
            OnNotify("IsSaveEnabled");
            OnNotify("IsClearEnabled");
        }

        /// <summary>
        /// Gets or sets the micro inputs.
        /// </summary>
        /// <value>The micro inputs.</value>
        public VideoVBOXSetup.MIM01Channels MicroInputs
        {
            get
            {
                // Created on first read, so this getter never returns null. The setter can store
                // null, and the next read then replaces it with an empty collection.
                if (this.microInputs == null)
                {
                    this.microInputs = new MIM01Channels();
                }
                return this.microInputs;
            }

            set
            {
                if (this.microInputs != value)
                {
                    this.microInputs = value;
                    OnNotify("MicroInputs");
                }
            }
        }

        /// <summary>
        /// Gets or sets the MIM01 inputs.
        /// </summary>
        /// <value>The MIM01 inputs.</value>
        public VideoVBOXSetup.MIM01Channels MIM01Inputs
        {
            get
            {
                // Same lazy creation as MicroInputs.
                if (this.mim01Inputs == null)
                {
                    this.mim01Inputs = new MIM01Channels();
                }
                return this.mim01Inputs;
            }

            set
            {
                if (this.mim01Inputs != value)
                {
                    this.mim01Inputs = value;
                    OnNotify("MIM01Inputs");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance supports logging raw can.
        /// </summary>
        /// <value><c>true</c> if this instance supports logging raw can; otherwise, <c>false</c>.</value>
        public bool SupportsLoggingRawCan
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Called when [notify].
        /// </summary>
        /// <param name="PropertyName">Name of the property.</param>
        private void OnNotify(string PropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CANSettings"/> is acknowledge CAN.
        /// </summary>
        /// <value>
        ///   <c>true</c> if acknowledge CAN; otherwise, <c>false</c>.
        /// </value>
        public bool AcknowledgeCAN
        {
            get
            {
                return this.acknowledgeCAN;
            }

            set
            {
                // Only a real change runs the body. Once the first forced set in the deferred
                // check has fired, the second one below is a no-op.
                if (this.acknowledgeCAN != value)
                {
                    this.acknowledgeCAN = value;
                    this.OnNotify("AcknowledgeCAN");
                    // The note check reads the field, so it has to run after the assignment.
                    this.CheckForCANAcknowledge();

                    // If acknowledgement is cleared while any micro input or MIM01 channel is
                    // logged, this turns it back on and says why. Each collection shows at most
                    // one message.
                    CheckForModulesInUseDelegate del = delegate()
                        {
                            foreach (MIM01Channel mic in this.MicroInputs)
                            {
                                if (mic.Log)
                                {
                                    this.AcknowledgeCAN = true;
                                    ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage(
                                        (string)Application.Current.Resources["Information"],
                                        (string)Application.Current.Resources["CANAcknowledgeWithMicroInput"]);
                                    break;
                                }
                            }

                            foreach (MIM01Channel mic in this.MIM01Inputs)
                            {
                                if (mic.Log)
                                {
                                    this.AcknowledgeCAN = true;
                                    ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage(
                                        (string)Application.Current.Resources["Information"],
                                        (string)Application.Current.Resources["CANAcknowledgeWithMiniInput"]);
                                    break;
                                }
                            }
                        };

                    // Only clearing acknowledgement can conflict with logged module channels, so
                    // setting it skips the check.
                    if (value == false)
                    {
                        // The check is queued on the current thread's dispatcher, so the forced
                        // re-enable happens after this setter and its caller have returned, as a
                        // separate change.
                        Dispatcher.CurrentDispatcher.BeginInvoke(del);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the available can modes.
        /// </summary>
        /// <value>The available can modes.</value>
        public ObservableCollection<CANModes> AvailableCanModes
        {
            get 
            {
                // Created on first read so the constructor can add modes without a prior
                // assignment.
                return (this.availableCanModes ?? (this.availableCanModes = new ObservableCollection<CANModes>()));
            }
            set
            {
                this.availableCanModes = value;
                this.OnNotify("AvailableCanModes");
            }
        }

        /// <summary>
        /// Gets or sets the baud rate.
        /// </summary>
        /// <value>The baud rate.</value>
        public CANBaudRates BaudRate
        {
            get
            {
                return this.canBaudRate;
            }

            set
            {
                if (this.canBaudRate != value)
                {
                    this.canBaudRate = value;
                    this.OnNotify("BaudRate");
                }
            }
        }

        /// <summary>
        /// Gets or sets the command to clear all CAN.
        /// </summary>
        /// <value>The command to clear all CAN.</value>
        public ICommand ClearAllCAN
        {
            get
            {
                // Commands are built on first read. Assigning null makes the next read build a
                // fresh one.
                return (this.clearAllCAN ?? (this.clearAllCAN = new TestCommand(this.ExecuteClearAllCAN, this.CanExecuteClearAllCAN)));
            }

            set
            {
                this.clearAllCAN = value;
            }
        }

        /// <summary>
        /// Gets or sets the inputs.
        /// </summary>
        /// <value>The inputs.</value>
        public ObservableCollection<newFullCAN> Inputs
        {
            get
            {
                return (this.inputs ?? (this.inputs = new ObservableCollection<newFullCAN>()));
            }

            set
            {
                if (this.inputs != value)
                {
                    this.inputs = value;
                    OnNotify("Inputs");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is acknowledge <see cref="CANSettings.AcknowledgeCAN"/> enabled.
        /// </summary>
        public bool IsAcknowledgeCANEnabled
        {
            get
            {
                // Acknowledgement can be edited only in VCI mode. In both Melmevo modes, the
                // Mode setter forces it on and re-raises this property.
                return this.Mode == CANModes.VCI;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is clear enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is clear enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsClearEnabled
        {
            get
            {
                // True when at least one input is valid. An empty Inputs gives false.
                bool result = false;
                foreach (newFullCAN input in this.Inputs)
                {
                    if (input.IsValid)
                    {
                        result = true;
                        break;
                    }
                }
                return result;
            }

            set
            {
                this.isClearEnabled = value;
                this.OnNotify("IsClearEnabled");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is save enabled.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is save enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsSaveEnabled
        {
            get
            {
                // Saving needs at least one valid input that is not encrypted, because the export
                // writes no encrypted input.
                bool result = false;
                foreach (newFullCAN input in this.Inputs)
                {
                    if (input.IsValid && input.IsEncrypted == false)
                    {
                        result = true;
                        break;
                    }
                }
                return result;
            }

            set
            {
                this.isSaveEnabled = value;
                this.OnNotify("IsSaveEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the load can file.
        /// </summary>
        /// <value>The load can file.</value>
        public ICommand LoadCANFile
        {
            get
            {
                return (this.loadCANFile ?? (this.loadCANFile = new TestCommand(this.ExecuteLoadCANFile, this.CanExecuteLoadCANFile)));
            }

            set
            {
                this.loadCANFile = value;
            }
        }

        /// <summary>
        /// Gets or sets the log all micro input channels.
        /// </summary>
        /// <value>The log all micro input channels.</value>
        public ICommand LogAllMicroInputChannels
        {
            get
            {
                return (this.logAllMicroInputChannels ?? (this.logAllMicroInputChannels = new TestCommand(this.ExecuteLogAllMicroInputChannels, this.CanExecuteLogAllMicroInputChannels)));
            }

            set
            {
                this.logAllMicroInputChannels = value;
            }
        }

        /// <summary>
        /// Gets or sets the log all MIM01 channels.
        /// </summary>
        /// <value>The log all MIM01 channels.</value>
        public ICommand LogAllMIM01Channels
        {
            get
            {
                return (this.logAllMIM01Channels ?? (this.logAllMIM01Channels = new TestCommand(this.ExecuteLogAllMIM01Channels, this.CanExecuteLogAllMIM01Channels)));
            }

            set
            {
                this.logAllMIM01Channels = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum CAN input channels.
        /// </summary>
        /// <value>The maximum CAN input channels.</value>
        public byte MaximumCANInputChannels
        {
            get
            {
                return this.maximumCANInputChannels;
            }

            set
            {
                if (this.maximumCANInputChannels != value)
                {
                    this.maximumCANInputChannels = value;
                    this.OnNotify("MaximumCANInputChannels");

                    // Lowering the limit drops inputs from the end until the count fits, and a
                    // limit of 0 empties Inputs. Raising it adds nothing.
                    while (this.Inputs.Count > this.maximumCANInputChannels)
                    {
                        this.Inputs.RemoveAt(this.Inputs.Count - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [micro inputs enabled].
        /// </summary>
        /// <value>  <c>true</c> if [micro inputs enabled]; otherwise, <c>false</c>. </value>
        public bool MicroInputsEnabled
        {
            get
            {
                // Micro inputs are disabled as soon as any MIM01 channel is logged. MIM01Enabled
                // applies the same rule the other way round.
                bool result = true;
                foreach (MIM01Channel channel in this.MIM01Inputs)
                {
                    if (channel.Log)
                    {
                        result = false;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [micro input log all].
        /// </summary>
        /// <value>  <c>true</c> if [micro input log all]; otherwise, <c>false</c>. </value>
        public bool MicroInputLogAll
        {
            get
            {
                // An empty collection reports false, so "log all" is never shown ticked with no
                // channels.
                bool result = this.MicroInputs.Count > 0;
                foreach (MIM01Channel mic in this.MicroInputs)
                {
                    if (mic.Log == false)
                    {
                        result = false;
                    }
                    else
                    {
                        // Reading this getter has a side effect: any logged channel forces
                        // AcknowledgeCAN on. The loop has no break, so this happens even after
                        // result is false. Bindings that re-read it after a Log change therefore
                        // keep acknowledgement on.
                        this.AcknowledgeCAN = true;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value> The mode. </value>
        public CANModes Mode
        {
            get
            {
                return this.mode;
            }

            set
            {
                if (this.mode != value)
                {
                    this.mode = value;
                    this.OnNotify("Mode");
                    // IsAcknowledgeCANEnabled is derived from Mode, so it is re-raised here.
                    this.OnNotify("IsAcknowledgeCANEnabled");

                    // If we're switching to Melmevo protocol, acknowledge CAN has to be true.
                    if (this.mode == CANModes.Melmevo || this.mode == CANModes.MelmevoAndVci)
                    {
                        this.AcknowledgeCAN = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the save CAN.
        /// </summary>
        /// <value>The save CAN.</value>
        public ICommand SaveCAN
        {
            get
            {
                return (this.saveCAN ?? (this.saveCAN = new TestCommand(this.ExecuteSaveCAN, this.CanExecuteSaveCAN)));
            }

            set
            {
                this.saveCAN = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [MIM01 enabled].
        /// </summary>
        /// <value>  <c>true</c> if [MIM01 enabled]; otherwise, <c>false</c>. </value>
        public bool MIM01Enabled
        {
            get
            {
                bool result = true;
                // MIM01 logging is disabled as soon as any micro input channel is logged,
                // mirroring MicroInputsEnabled.
                foreach (MIM01Channel channel in this.MicroInputs)
                {
                    if (channel.Log)
                    {
                        result = false;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [MIM01 log all].
        /// </summary>
        /// <value>  <c>true</c> if [MIM01 log all]; otherwise, <c>false</c>. </value>
        public bool MIM01LogAll
        {
            get
            {
                // Empty reports false, as in MicroInputLogAll.
                bool result = this.MIM01Inputs.Count > 0;
                foreach (MIM01Channel mic in this.MIM01Inputs)
                {
                    if (mic.Log == false)
                    {
                        result = false;
                    }
                    else
                    {
                        // Same AcknowledgeCAN side effect as MicroInputLogAll.
                        this.AcknowledgeCAN = true;
                    }
                }
                return result;
            }
        }

        public bool CanExecuteClearAllCAN(object param)
        {
            return true;
        }

        public bool CanExecuteLoadCANFile(object param)
        {
            return true;
        }

        public bool CanExecuteLogAllMicroInputChannels(object param)
        {
            // The command stays available when every micro input is already logged, so it can
            // untick them. Otherwise it is blocked while any MIM01 channel is logged. Reading
            // MicroInputLogAll here can itself force AcknowledgeCAN on.
            bool result = true;
            if (this.MicroInputLogAll == false)
            {
                foreach (MIM01Channel mic in this.MIM01Inputs)
                {
                    if (mic.Log)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        public bool CanExecuteLogAllMIM01Channels(object param)
        {
            // Mirror of the micro input rule, with the roles of the two modules swapped.
            bool result = true;
            if (this.MIM01LogAll == false)
            {
                foreach (MIM01Channel mic in this.MicroInputs)
                {
                    if (mic.Log)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        public bool CanExecuteSaveCAN(object param)
        {
            return true;
        }

        /// <summary>
        /// Clears the CAN data.
        /// </summary>
        /// <param name="param">The paramater of the method.</param>
        public void ExecuteClearAllCAN(object param)
        {
            // Nothing is touched unless the user answers Yes.
            if (((InformationMessage)Application.Current.Resources["InformationMessage"]).InputQuery(
                (string)Application.Current.Resources["Confirmation"],
                (string)Application.Current.Resources["DeleteAllCANQuery"] + Environment.NewLine + (string)Application.Current.Resources["ContinueQuestion"],
                false,
                InformationMessageButton.YesNo))
            {
                bool deletedWithErrors = false;
                bool deletedWithMathsErrors = false;
                // Operates on the current scene's CAN inputs.
                SceneProperties currentScene = ((SceneProperties)Application.Current.Resources["currentSceneProperties"]);

                // The index advances only when an input is kept. RemoveAt shifts the next input
                // into slot i, so advancing after a removal would skip it.
                for (int i = 0; i < currentScene.CAN.Inputs.Count; )
                {
                    bool canDelete = true;

                    // An input used as the source of any child layer is kept.
                    foreach (ChildLayer child in currentScene.ChildLayers)
                    {
                        if (child.Child.SelectedSource == currentScene.CAN.Inputs[i])
                        {
                            canDelete = false;
                            deletedWithErrors = true;
                            break;
                        }
                    }

                    // Check maths channels
                    if (canDelete)
                    {
                        // An input referenced by any maths channel is kept. The break leaves only
                        // the innermost loop, and the remaining channels are still scanned without
                        // changing the outcome.
                        foreach (MathsChannel maths in currentScene.MathsChannelSettings.Channels)
                        {
                            foreach (object source in maths.DataSources)
                            {
                                if (source is newFullCAN)
                                {
                                    if ((newFullCAN)source == currentScene.CAN.Inputs[i])
                                    {
                                        canDelete = false;
                                        deletedWithMathsErrors = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // As per bug 17288, we need to update maths channels after deleting a channel, if necessary.
                    if (canDelete)
                    {
                        // Removing slot i moves every later input down by one, so equations that
                        // refer to inputs by position are renumbered first, while IndexOf still
                        // returns the old positions. Equations count the valid inputs ('C5', as
                        // the CAN tab of MathsChannelSetup lists them), formatted equations the
                        // slots (CAN SIGNAL5). Each token is renumbered once, in one pass, so a
                        // renumbered token is not renumbered again, and C1 is not read out of C12.
                        int position = currentScene.CAN.Inputs.Take(i).Count(input => input.IsValid);
                        foreach (MathsChannel maths in currentScene.MathsChannelSettings.Channels)
                        {
                            if (currentScene.CAN.Inputs[i].IsValid)
                            {
                                maths.Equation = Regex.Replace(maths.Equation, "'C([0-9]+)'", m => { int number = int.Parse(m.Groups[1].Value); return number > position ? string.Format("'C{0}'", number - 1) : m.Value; });
                            }
                            // Inputs before i keep their slots. Input i itself is never referenced
                            // here, since referenced inputs are kept; module inputs, also written
                            // as CAN SIGNAL, are not among the CAN sources.
                            List<int> slots = maths.DataSources.OfType<newFullCAN>().Select(input => currentScene.CAN.Inputs.IndexOf(input)).ToList();
                            maths.FormattedEquation = Regex.Replace(maths.FormattedEquation, "(CAN SIGNAL|CANRAW SLOT)([0-9]+)", m => { int slot = int.Parse(m.Groups[2].Value); return slot > i && slots.Contains(slot) ? m.Groups[1].Value + (slot - 1) : m.Value; });
                        }

                        currentScene.CAN.Inputs.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }

                // Add the blank CAN channel at the end (as the Input might have been cleared).
                if (currentScene.CAN.Inputs.Count < currentScene.CAN.MaximumCANInputChannels)
                {
                    currentScene.CAN.Inputs.Add(new newFullCAN());
                }

                // Inputs kept for layers or maths channels produce one combined message.
                if (deletedWithMathsErrors || deletedWithErrors)
                {
                    ((InformationMessage)
                      Application.Current.Resources["InformationMessage"]).ShowInformationMessage(
                        (string)Application.Current.Resources["Information"],
                          (string)Application.Current.Resources["Unable to delete all CAN inputs"] + Environment.NewLine + (string)Application.Current.Resources["The remaining inputs were being used by elements or maths channels."]);
                }
            }
        }

        /// <summary>
        /// Executes the load CAN file.
        /// </summary>
        /// <param name="param">The paramater.</param>
        public void ExecuteLoadCANFile(object param)
        {
            // The dialog does the loading. Afterwards the save and clear flags are re-raised
            // because the inputs may have changed.
            new LoadDatabaseConfirmation(LoadDatabaseConfirmationTypes.Normal, false).ShowDialog();
            this.UpdateSaveEnabled();
        }

        /// <summary>
        /// Executes the ExecuteLogAllMicroInputChannels command.
        /// </summary>
        /// <param name="param">
        /// The parameter is a bool indicating whether to log all channels - useful when enabling
        /// the MIM.  If param is null, all channels are toggled.
        /// </param>
        public void ExecuteLogAllMicroInputChannels(object param)
        {
            // A bool parameter sets every channel to that value. Anything else, including null,
            // toggles against the current MicroInputLogAll state.
            var allChannelsValue = param is bool ? (bool)param : !this.MicroInputLogAll;
            foreach (MIM01Channel channel in MicroInputs)
            {
                // Turning logging on sets every channel, but turning it off leaves channels marked
                // InUse logged.
                if (allChannelsValue)
                {
                    channel.Log = allChannelsValue;
                }
                else
                {
                    if (channel.InUse == false)
                    {
                        channel.Log = allChannelsValue;
                    }
                }
            }

            this.OnNotify("MicroInputLogAll");
        }

        /// <summary>
        /// Executes the ExecuteLogAllMIM01Channels command.
        /// </summary>
        /// <param name="param">
        /// The parameter is a bool indicating whether to log all channels - useful when enabling
        /// the MIM.  If param is null, all channels are toggled.
        /// </param>
        public void ExecuteLogAllMIM01Channels(object param)
        {
            // Same parameter and InUse rules as the micro input command.
            var allChannelsValue = param is bool ? (bool)param : !this.MIM01LogAll;
            foreach (MIM01Channel channel in MIM01Inputs)
            {
                if (allChannelsValue)
                {
                    channel.Log = allChannelsValue;
                }
                else
                {
                    if (channel.InUse == false)
                    {
                        channel.Log = allChannelsValue;
                    }
                }
            }
        }

        /// <summary>
        /// Executes the save CAN.
        /// </summary>
        /// <param name="param">The paramater of the method.</param>
        public void ExecuteSaveCAN(object param)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.OverwritePrompt = true;
            saveDialog.Filter = "Melmevo VCI File (*.VCI)|*.VCI";
            saveDialog.DefaultExt = "*.VCI";
            saveDialog.AddExtension = true;

            // ShowDialog returns bool?, and only an explicit OK continues.
            if ((bool)saveDialog.ShowDialog())
            {
                // Each row is a replacement pair applied to names and units before writing: '['
                // becomes '(', ']' becomes ')', and a space becomes an underscore.
                char[,] removeForVbox = new char[,] { { '[', '(' }, { ']', ')' }, { ' ', '_' } };

                SceneProperties currentScene = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                // StreamWriter replaces any existing file. The dialog has already asked before
                // overwriting.
                using (TextWriter writer = new StreamWriter(saveDialog.FileName))
                {
                    foreach (newFullCAN can in currentScene.CAN.Inputs)
                    {
                        // Inputs with zero length and encrypted inputs are not written.
                        if (((RawCAN)can).Length != 0 && can.IsEncrypted == false)
                        {
                            string name = ((CANData)can).Name;
                            string units = ((CANData)can).Units;
                            for (int i = 0; i < removeForVbox.GetLength(0); i++)
                            {
                                name = name.Replace(removeForVbox[i, 0], removeForVbox[i, 1]);
                            }
                            for (int i = 0; i < removeForVbox.GetLength(0); i++)
                            {
                                units = units.Replace(removeForVbox[i, 0], removeForVbox[i, 1]);
                            }

                            // Each exported input is eleven lines in this fixed order: name,
                            // identifier, units, start bit, length, offset, scale, maximum,
                            // minimum, data format, endian.
                            writer.WriteLine(name);
                            uint iD = ((RawCAN)can).Identifier;
                            if (((RawCAN)can).IdFormat == IdFormats.Standard)
                            {
                                // Standard identifiers are marked by setting bit 31, and extended
                                // ones are written unchanged. Example: 0x100 (256) is written as
                                // 2147483904.
                                iD = iD | ((uint)1 << 31);
                            }
                            writer.WriteLine(iD.ToString());
                            writer.WriteLine(units);
                            byte startbit = ((RawCAN)can).StartBit;
                            if (((RawCAN)can).Endian == Endians.Big)
                            {
                                // For start bits 0 to 63, big-endian start bits move to the
                                // mirrored byte while keeping the bit within the byte: bit b of
                                // byte n becomes bit b of byte 7 − n. Integer division gives 7 →
                                // (56 / 8) × 16 − 56 + 7 = 63, 15 → 55 and 0 → 56.
                                int start = (int)startbit;
                                start = ((63 - start) / 8) * 16;
                                start = start - 56;
                                start = start + (int)startbit;
                                startbit = (byte)start;
                            }

                            writer.WriteLine(startbit.ToString());
                            writer.WriteLine(((RawCAN)can).Length.ToString());
                            writer.WriteLine(((CANData)can).Offset.ToString());
                            writer.WriteLine(((CANData)can).Scale.ToString());
                            writer.WriteLine(((CANData)can).Maximum.ToString());
                            writer.WriteLine(((CANData)can).Minimum.ToString());
                            writer.WriteLine(((RawCAN)can).DataFormat.ToString());
                            writer.WriteLine(((RawCAN)can).Endian.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the MIM01 channels. This is a horribly long function that sets all the MIM01 channel scaling;
        /// this is done so in the case the VideoVBOX Setup is connected to a modern or
        /// BTV, then this will scale the values accordingly.
        /// </summary>
        public void ResetMIM01Channels()
        {
            // The first call creates 13 MIM01 and 5 micro input channels and subscribes to each
            // one. Later calls reset the same objects in place, so subscriptions and bindings
            // survive. The reset branch indexes by position and relies on this order and count.
            if (this.MIM01Inputs.Count == 0)
            {
                this.MIM01Inputs.Add(new MIM01Channel("Voltage_1", "V", 784, 8, 1, 32, 32, 1F, 0, 100, 0, false, "MIM.Analogue1"));
                this.MIM01Inputs.Add(new MIM01Channel("Voltage_2", "V", 784, 8, 1, 0, 32, 1F, 0, 100, 0, false, "MIM.Analogue2"));
                this.MIM01Inputs.Add(new MIM01Channel("Voltage_3", "V", 785, 8, 1, 32, 32, 1F, 0, 100, 0, false, "MIM.Analogue3"));
                this.MIM01Inputs.Add(new MIM01Channel("Voltage_4", "V", 785, 8, 1, 0, 32, 1F, 0, 100, 0, false, "MIM.Analogue4"));
                this.MIM01Inputs.Add(new MIM01Channel("Voltage_5", "V", 786, 8, 1, 32, 32, 1F, 0, 100, 0, false, "MIM.Analogue5"));
                this.MIM01Inputs.Add(new MIM01Channel("Voltage_6", "V", 786, 8, 1, 0, 32, 1F, 0, 100, 0, false, "MIM.Analogue6"));
                this.MIM01Inputs.Add(new MIM01Channel("Voltage_7", "V", 787, 8, 1, 32, 32, 1F, 0, 100, 0, false, "MIM.Analogue7"));
                this.MIM01Inputs.Add(new MIM01Channel("Voltage_8", "V", 787, 8, 1, 0, 32, 1F, 0, 100, 0, false, "MIM.Analogue8"));
                this.MIM01Inputs.Add(new MIM01Channel("TC1", "°C", 788, 8, 1, 32, 32, 1F, 0, 300, -100, false, "MIM.Thermocouple1"));
                this.MIM01Inputs.Add(new MIM01Channel("TC2", "°F", 788, 8, 1, 0, 32, 1.799, 32.072, 600, -150, false, "MIM.Thermocouple2"));
                this.MIM01Inputs.Add(new MIM01Channel("Freq_Tag", "Pulse/sec", 789, 8, 1, 32, 32, 1F, 0, 100000, 0, false, "MIM.Digital1"));
                this.MIM01Inputs.Add(new MIM01Channel("Freq", "-----", 789, 8, 1, 0, 32, 1F, 0, 100000, 0, false, "MIM.Digital2"));
                this.MIM01Inputs.Add(new MIM01Channel("Revs", "RPM", 790, 8, 1, 32, 32, 1F, 0, 10000, 0, false, "MIM.Digital3"));
                foreach (MIM01Channel channel in this.MIM01Inputs)
                {
                    // The handler re-raises the derived log-all and enabled flags whenever a
                    // channel's Log changes.
                    channel.PropertyChanged += this.MIM01MicroInputs_PropertyChanged;
                }  

                this.MicroInputs.Add(new MIM01Channel("Freq", "-----", 1025, 8, 1, 32, 32, 1F, 0, 600, 0, false, "uIM.Digital1"));
                this.MicroInputs.Add(new MIM01Channel("Voltage_1", "V", 1025, 8, 1, 0, 32, 1F, 0, 15, 0, false, "uIM.Analogue1"));
                this.MicroInputs.Add(new MIM01Channel("Voltage_2", "V", 1057, 8, 1, 32, 32, 1F, 0, 15, 0, false, "uIM.Analogue2"));
                this.MicroInputs.Add(new MIM01Channel("Voltage_3", "V", 1057, 8, 1, 0, 32, 1F, 0, 15, 0, false, "uIM.Analogue3"));
                this.MicroInputs.Add(new MIM01Channel("Voltage_4", "V", 1089, 8, 1, 32, 32, 1F, 0, 15, 0, false, "uIM.Analogue4"));
                foreach (MIM01Channel channel in this.MicroInputs)
                {
                    channel.PropertyChanged += this.MIM01MicroInputs_PropertyChanged;
                }
            }
            else
            {
                this.MIM01Inputs[0].Reset("Voltage_1", "V", 1F, 0, 100, 0, false);
                this.MIM01Inputs[1].Reset("Voltage_2", "V", 1F, 0, 100, 0, false);
                this.MIM01Inputs[2].Reset("Voltage_3", "V", 1F, 0, 100, 0, false);
                this.MIM01Inputs[3].Reset("Voltage_4", "V", 1F, 0, 100, 0, false);
                this.MIM01Inputs[4].Reset("Voltage_5", "V", 1F, 0, 100, 0, false);
                this.MIM01Inputs[5].Reset("Voltage_6", "V", 1F, 0, 100, 0, false);
                this.MIM01Inputs[6].Reset("Voltage_7", "V", 1F, 0, 100, 0, false);
                this.MIM01Inputs[7].Reset("Voltage_8", "V", 1F, 0, 100, 0, false);
                this.MIM01Inputs[8].Reset("TC1", "°C", 1F, 0, 300, -100, false);
                this.MIM01Inputs[9].Reset("TC2", "°F", 1.799, 32.072, 600, -150, false);
                this.MIM01Inputs[10].Reset("Freq_Tag", "Pulse/sec", 1F, 0, 100000, 0, false);
                this.MIM01Inputs[11].Reset("Freq", "-----", 1F, 0, 100000, 0, false);
                this.MIM01Inputs[12].Reset("Revs", "RPM", 1F, 0, 10000, 0, false);
                this.MicroInputs[0].Reset("Freq", "-----", 1F, 0, 600, 0, false);
                this.MicroInputs[1].Reset("Voltage_1", "V", 1F, 0, 15, 0, false);
                this.MicroInputs[2].Reset("Voltage_2", "V", 1F, 0, 15, 0, false);
                this.MicroInputs[3].Reset("Voltage_3", "V", 1F, 0, 15, 0, false);
                this.MicroInputs[4].Reset("Voltage_4", "V", 1F, 0, 15, 0, false);
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the MIM01MicroInputs control.
        /// </summary>
        /// <remarks>
        /// The <see cref="CANSettings.MIM01LogAll"/>, <see cref="CANSettings.MicroInputsEnabled"/>,
        /// <see cref="CANSettings.MicroInputLogAll"/> and <see cref="CANSettings.MIM01Enabled"/> properties
        /// must be updated when individual channels change.
        /// </remarks>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void MIM01MicroInputs_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Log affects these flags. All four are raised because each enabled flag depends
            // on the other module's channels. Bindings re-reading MicroInputLogAll or MIM01LogAll
            // can also force AcknowledgeCAN on.
            if (e.PropertyName == "Log")
            {
                this.OnNotify("MIM01LogAll");
                this.OnNotify("MicroInputsEnabled");
                this.OnNotify("MicroInputLogAll");
                this.OnNotify("MIM01Enabled");
            }
        }
    }
}
