/*
 * Lists circuit files from a fixed folder under the common application-data directory as a
 * two-level tree, with one node per subfolder and one child per file inside it. Confirming with
 * the button, or double-clicking a file, stores the selected file's full path as CircuitName. It
 * then takes the parent folder name as the country and the file name without extension as the
 * circuit, and loads that circuit's timing lines from an XML database into the scene's lap timing
 * splits. Finally it closes the window. CircuitName stays empty if the window is closed any other
 * way.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows;
using System.Threading;
using System.ComponentModel;
using SysForms = System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Media;
using Melmevo.DataTypes;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Interaction logic for TrackmapDatabase.xaml
    /// </summary>
    public partial class TrackmapDatabase : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Full path of the chosen circuit file; only Button_Click sets it.
        /// </summary>
        public string CircuitName
        {
            get { return circuitName; }
            private set { circuitName = value; }
        }
        string circuitName = string.Empty;

        #region Constructor

        public TrackmapDatabase()
        {
            InitializeComponent();

            ImageSource icon = Window1.SetIconImage();

            if (icon != null)
            {
                this.Icon = icon;
            }

            // GetDirectories needs this folder to exist, and TrackmapWizard checks that before
            // opening this window. Only files one level down are listed, so files placed directly
            // in this folder do not appear.
            string databaseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
                @"Melmevo\CIR files");

            DirectoryInfo directoryInfo = new DirectoryInfo(databaseFolder);

            foreach (DirectoryInfo directory in directoryInfo.GetDirectories())
            {
                TreeViewItem directoryTreeViewItem = new TreeViewItem();
                // Folder nodes carry a DirectoryInfo header, so CircuitSelectedConverter gives
                // false for them.
                directoryTreeViewItem.Header = directory;

                foreach (FileInfo fileInfo in directory.GetFiles())
                {
                    TreeViewItem fileTreeViewItem = new TreeViewItem();
                    fileTreeViewItem.Header = fileInfo;
                    // Double-clicking a file runs the same code as the button, which reads
                    // CircuitTreeView.SelectedItem rather than this particular node.
                    fileTreeViewItem.MouseDoubleClick += delegate { Button_Click(null,new RoutedEventArgs()); };

                    directoryTreeViewItem.Items.Add(fileTreeViewItem);
                }

                CircuitTreeView.Items.Add(directoryTreeViewItem);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnNotify(string PropertyName)
        {
            //If anyone wants to know about changes they can, if not doesn't really matter
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The selected node must be a file node whose Header is a FileInfo. Example: a path
            // ending in England\Track.cir gives circuit "Track". It gives country "England", taken
            // from the text after the last backslash of the folder path.
            this.CircuitName = ((FileInfo)((TreeViewItem)CircuitTreeView.SelectedItem).Header).FullName;
            string circuit = Path.GetFileName(CircuitName);
            circuit = Path.GetFileNameWithoutExtension(circuit);
            string country = Path.GetDirectoryName(CircuitName);
            country = country.Substring(country.LastIndexOf('\\') + 1);
            GetStartFinishLine(country, circuit);

            base.Close();
        }

        /// <summary>
        /// Switches the thread culture to en-GB so that coordinate numbers parse with a dot decimal
        /// separator whatever the user's locale. It puts back the culture saved beforehand once
        /// reading is done. The XML is expected to contain a root element holding country elements
        /// with a name attribute. These hold circuit elements with a name attribute, which hold
        /// Start, Finish and Split elements that are read up to a closing splitinfo element.
        /// Country and circuit names are compared regardless of case.
        /// </summary>
        public static void GetStartFinishLine(string country, string circuit)
        {
            System.Globalization.CultureInfo cultureInfo =
                new System.Globalization.CultureInfo(SysForms.Application.CurrentCulture.Name);
            // this will make all the startFinish files have the same format for reading
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");

            //Check in the file system that the file exists.
            string xmlFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
                @"Melmevo\Start Finish DataBase\StartFinishDataBase.xml");

            // If the database file is missing, the scene's splits are left unchanged.
            if (File.Exists(xmlFile))
            {
                //Create list of splits
                Splits tempSplits = new Splits();

                //Get the scene properties so that we can set the start finish line
                SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

                using (XmlTextReader reader = new XmlTextReader(xmlFile))
                {
                    // With no resolver, DTDs or external entities referenced by the file are not
                    // fetched.
                    reader.XmlResolver = null;

                    while (reader.Read())
                    {
                        if ((reader.NodeType == XmlNodeType.Element) &&
                            (reader.Name == "MelmevoStartFinishDatabase"))
                        {
                            while (reader.Read())
                            {
                                //Found a country then go search for the country name
                                if ((reader.NodeType == XmlNodeType.Element) &&
                                    (reader.Name == "country"))
                                {
                                    //If a circuit is already found no need to carry on looking
                                    if (tempSplits.Count > 0)
                                    {
                                        break;
                                    }

                                    //Find a country name then see if it matches our selected country name
                                    if ((reader.MoveToAttribute("name")) && (reader.Value.ToLower() == country.ToLower()))
                                    {
                                        //Found a circuit then go search for the circuit name
                                        while (reader.Read())
                                        {
                                            // Reaching the end of the matching country without
                                            // finding the circuit stops the circuit search, and
                                            // the outer loop carries on reading.
                                            if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == "country"))
                                            {
                                                break;
                                            }

                                            if ((reader.NodeType == XmlNodeType.Element) &&
                                                (reader.Name == "circuit"))
                                            {
                                                //If a circuit is already found no need to carry on looking
                                                if (tempSplits.Count > 0)
                                                {
                                                    break;
                                                }

                                                //Find a circuit name then see if it matches our selected circuit name
                                                if ((reader.MoveToAttribute("name")) && (reader.Value.ToLower() == circuit.ToLower()))
                                                {
                                                    //We need to load all the splits within this circuit so read until
                                                    //the end of the select
                                                    while (reader.Read())
                                                    {
                                                        // Reading stops at the end of splitinfo, not at the
                                                        // end of circuit, so the split elements must sit
                                                        // inside a splitinfo element.
                                                        if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name == "splitinfo"))
                                                        {
                                                            break;
                                                        }

                                                        #region Read Splits
                                                        //Read the Start line
                                                        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == splitType.Start.ToString()))
                                                        {
                                                            tempSplits.Add(ExtractSplitInfo(reader, splitType.Start));
                                                        }

                                                        //Read the Finish line
                                                        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name.ToLower() == splitType.Finish.ToString().ToLower()))
                                                        {
                                                            // The Finish element name is compared regardless of
                                                            // case, while Start and Split must match exactly.
                                                            tempSplits.Add(ExtractSplitInfo(reader, splitType.Finish));
                                                        }

                                                        //Read the Split line
                                                        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == splitType.Split.ToString()))
                                                        {
                                                            tempSplits.Add(ExtractSplitInfo(reader, splitType.Split));
                                                        }
                                                        #endregion
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            } 

                        }
                    }
                }

                // Replaces the scene's splits whenever the file exists, so if no country or
                // circuit matches, the scene is left with an empty split list.
                sceneProperties.LapTiming.Splits = tempSplits;
                tempSplits = null;
            }
            Thread.CurrentThread.CurrentCulture = cultureInfo;
        }

        /// <summary>
        /// Reads the name, lat, long, oldlat and oldlong attributes of the current element. A
        /// missing attribute leaves an empty name or a default-constructed coordinate. Numbers
        /// parse under the thread culture set by GetStartFinishLine, and text that does not parse
        /// throws FormatException. The result is built with longitude before latitude.
        /// </summary>
        static private splitPositionInformation ExtractSplitInfo(XmlTextReader reader, splitType splitType)
        {
            string splitName = string.Empty;
            latitude lat = new latitude();
            latitude oldlat = new latitude();
            longitude lon = new longitude();
            longitude oldlon = new longitude();

            if (reader.MoveToAttribute("name"))
            {
                splitName = reader.Value;
            }

            //Extract the  splits lat and long
            if (reader.MoveToAttribute("lat"))
            {
                lat = double.Parse(reader.Value);
            }

            if (reader.MoveToAttribute("long"))
            {
                lon = double.Parse(reader.Value);
            }

            //Extract the splits old lat and long
            if (reader.MoveToAttribute("oldlat"))
            {
                oldlat = double.Parse(reader.Value);
            }

            if (reader.MoveToAttribute("oldlong"))
            {
                oldlon = double.Parse(reader.Value);
            }

            return new splitPositionInformation(splitType, splitName, lon, lat, oldlon, oldlat);
        }
    }
}
