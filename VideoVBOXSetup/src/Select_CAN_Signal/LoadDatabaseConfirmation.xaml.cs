using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Melmevo.DataTypes.CAN;
using Microsoft.Win32;

namespace VideoVBOXSetup.Select_CAN_Signal
{
    /// <summary>
    /// Loads a CAN file into the scene's CAN database (SceneProperties.CANDataBaseSignals), the
    /// signal list EditCANSignal offers. Normal: opened by CANSettings.LoadCANFile, it may also add
    /// the signals to the CAN inputs. Manual: opened when a CAN input is edited with no database
    /// loaded, it also offers to set the signal up by hand.
    /// </summary>
    public partial class LoadDatabaseConfirmation : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoadDatabaseConfirmation"/> class.
        /// </summary>
        /// <param name="type">Normal to load a CAN file; Manual to load one or set the signal up by hand.</param>
        /// <param name="addSignalsToInputs">Whether adding the loaded signals to the CAN inputs starts ticked (Normal only).</param>
        public LoadDatabaseConfirmation(LoadDatabaseConfirmationTypes type, bool addSignalsToInputs)
        {
            InitializeComponent();
            Title = (string)Application.Current.Resources["ApplicationTitle"];
            Result = System.Windows.Forms.DialogResult.Cancel;
            addToInputs.IsChecked = addSignalsToInputs;
            if (type == LoadDatabaseConfirmationTypes.Manual)
            {
                normalText.Visibility = Visibility.Collapsed;
                addToInputs.Visibility = Visibility.Collapsed;
            }
            else
            {
                manualText.Visibility = Visibility.Collapsed;
                manualButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the outcome: None once a CAN file is loaded or manual set-up is chosen (the signal
        /// editor then opens), Cancel when the window is closed otherwise.
        /// </summary>
        public System.Windows.Forms.DialogResult Result { get; private set; }

        /// <summary>
        /// Reads the signals of a CAN file in the format CANSettings.ExecuteSaveCAN writes: eleven
        /// lines per signal (name, identifier with bit 31 set for a standard one, units, start bit
        /// with its byte mirrored for big endian, length, offset, scale, maximum, minimum, data
        /// format, endian), numbers in the current culture as the writer uses.
        /// </summary>
        /// <param name="fileName">The CAN file.</param>
        /// <returns>The signals, in file order; a last incomplete group of lines is ignored.</returns>
        internal static List<newFullCAN> ReadCANFile(string fileName)
        {
            string[] lines = File.ReadAllLines(fileName);
            List<newFullCAN> signals = new List<newFullCAN>();
            for (int i = 0; i + 11 <= lines.Length; i += 11)
            {
                newFullCAN signal = new newFullCAN();
                signal.Name = lines[i];
                uint identifier = uint.Parse(lines[i + 1]);
                signal.IdFormat = (identifier & 0x80000000) != 0 ? IdFormats.Standard : IdFormats.Extended;
                signal.Identifier = identifier & 0x7FFFFFFF;
                signal.Units = lines[i + 2];
                signal.Endian = (Endians)Enum.Parse(typeof(Endians), lines[i + 10]);
                byte startBit = byte.Parse(lines[i + 3]);
                if (signal.Endian == Endians.Big)
                {
                    // The writer's mapping moves bit b of byte n to bit b of byte 7 - n, and is its
                    // own inverse.
                    startBit = (byte)((((63 - startBit) / 8) * 16) - 56 + startBit);
                }
                signal.StartBit = startBit;
                signal.Length = int.Parse(lines[i + 4]);
                signal.Offset = double.Parse(lines[i + 5]);
                signal.Scale = double.Parse(lines[i + 6]);
                signal.Maximum = double.Parse(lines[i + 7]);
                signal.Minimum = double.Parse(lines[i + 8]);
                signal.DataFormat = (Melmevo.DataTypes.CAN.DataFormats)Enum.Parse(typeof(Melmevo.DataTypes.CAN.DataFormats), lines[i + 9]);
                signals.Add(signal);
            }
            return signals;
        }

        /// <summary>
        /// Asks for a CAN file, makes its signals the scene's CAN database (and, when ticked, adds
        /// them to the CAN inputs) and closes with Result None. A file that cannot be read leaves
        /// the window open with a message.
        /// </summary>
        private void Load_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Filter = "Melmevo VCI File (*.VCI)|*.VCI";
            if (openDialog.ShowDialog(this) != true)
            {
                return;
            }

            List<newFullCAN> signals = null;
            string errorKey = null;
            try
            {
                signals = ReadCANFile(openDialog.FileName);
                if (signals.Count == 0)
                {
                    errorKey = "FileDoesNotContainNecessaryInformation";
                }
            }
            catch (Exception)
            {
                errorKey = "FileError";
            }

            if (errorKey != null)
            {
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage(
                    (string)Application.Current.Resources["Information"],
                    (string)Application.Current.Resources[errorKey]);
                return;
            }

            SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            currentSceneProperties.CANDataBaseSignals.Clear();
            foreach (newFullCAN signal in signals)
            {
                currentSceneProperties.CANDataBaseSignals.Add(signal);
            }

            if (addToInputs.Visibility == Visibility.Visible && addToInputs.IsChecked == true)
            {
                AddToInputs(currentSceneProperties.CAN, signals);
            }

            Result = System.Windows.Forms.DialogResult.None;
            Close();
        }

        /// <summary>
        /// Closes with Result None, so the signal editor opens with no database.
        /// </summary>
        private void Manual_Click(object sender, RoutedEventArgs e)
        {
            Result = System.Windows.Forms.DialogResult.None;
            Close();
        }

        /// <summary>
        /// Adds copies of the signals to the CAN inputs up to MaximumCANInputChannels, keeping the
        /// blank input at the end while there is room for it.
        /// </summary>
        private static void AddToInputs(CANSettings can, List<newFullCAN> signals)
        {
            if (can.Inputs.Count > 0 && !can.Inputs[can.Inputs.Count - 1].IsValid)
            {
                can.Inputs.RemoveAt(can.Inputs.Count - 1);
            }

            foreach (newFullCAN signal in signals)
            {
                if (can.Inputs.Count >= can.MaximumCANInputChannels)
                {
                    break;
                }
                newFullCAN input = new newFullCAN();
                signal.Clone(input);
                can.Inputs.Add(input);
            }

            if (can.Inputs.Count < can.MaximumCANInputChannels)
            {
                can.Inputs.Add(new newFullCAN());
            }
        }
    }
}
