/*
 * Builds a list of countries and their circuits from a start/finish XML database in the common
 * application data folder. Only circuits whose .CIR track file exists are kept. CircuitDatabase
 * reads the file in its constructor with a forward-only XmlTextReader and collects each country's
 * circuit names and lengths into two reused lists. When the country's end element is reached,
 * those lists become a Country. A TrackMapType filter decides whether single circuits, combo
 * circuits or both are kept, and the result is exposed as the read-only Countries collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;

namespace VideoVBOXSetup
{
    /// <summary>
    /// All parsing happens in the constructor. Countries has a private setter and is assigned only
    /// once, at the constructor's end.
    /// </summary>
    internal class CircuitDatabase
    {
        /// <summary>
        /// Gets the countries.
        /// </summary>
        public ReadOnlyCollection<Country> Countries { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CircuitDatabase"/> class.
        /// </summary>
        internal CircuitDatabase(TrackMapType trackMapType)
        {
            List<Country> list = new List<Country>();

            string dataBasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Melmevo\Start Finish DataBase\StartFinishDataBase.xml");
            string circuitPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Melmevo\CIR Files");
            string track = string.Empty;

            // If the database file is absent, the parsing is skipped and Countries ends up as an
            // empty collection rather than null.
            if (File.Exists(dataBasePath))
            {
                string currentCountry = string.Empty;
                List<string> circuits = new List<string>();
                List<int> circuitLengths = new List<int>();
                bool combo = false;

                using (XmlTextReader reader = new XmlTextReader(dataBasePath))
                {
                    // With no resolver, DTDs or external entities referenced by the file are not
                    // fetched while it is read.
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "MelmevoStartFinishDatabase")
                        {
                            while (reader.Read())
                            {
                                // A self-closing country has no circuits and no end element.
                                if (reader.NodeType == XmlNodeType.Element && 
                                    reader.Name == "country" && !reader.IsEmptyElement && reader.MoveToAttribute("name"))
                                {
                                    // circuits and circuitLengths are shared by every country and
                                    // are emptied here, so no entries carry over from the previous
                                    // country.
                                    currentCountry = reader.Value;
                                    circuits.Clear();
                                    circuitLengths.Clear();

                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "country")
                                        {
                                            // A country is kept only if it has a name and at least
                                            // one of its circuits passed the checks below.
                                            if (!string.IsNullOrEmpty(currentCountry) && circuits.Count > 0)
                                            {
                                                list.Add(new Country(currentCountry, circuits, circuitLengths));
                                            }
                                            currentCountry = string.Empty;
                                            circuits.Clear();
                                            break;
                                        }

                                        if (reader.NodeType == XmlNodeType.Element)
                                        {
                                            if (reader.Name == "circuit")
                                            {
                                                // combo and track are reset for each circuit. A
                                                // circuit with no name, a name already collected for
                                                // this country, or no .CIR file therefore leaves
                                                // track empty and is dropped at the length check.
                                                combo = false;
                                                track = string.Empty;

                                                // Check if the circuit already exists.  Some of the circuits in Melmevo's
                                                // database, have the same name.  Being artifically created, this is a
                                                // error within the database so it is simpler for VideoVBOX Setup
                                                // to handy these errors by ignoring the duplicates (Perhaps 'Meant to be', but different circuit)
                                                if (reader.MoveToAttribute("name")
                                                    && circuits.IndexOf(reader.Value) == -1)
                                                {
                                                    track = Path.Combine(circuitPath, currentCountry);
                                                    // For example, a circuit named X in country Y is
                                                    // kept only if CIR Files\Y\X.CIR exists. Otherwise
                                                    // track becomes empty.
                                                    track = File.Exists(Path.Combine(track, reader.Value + ".CIR")) ? reader.Value : string.Empty;
                                                }

                                                if (reader.MoveToAttribute("combo"))
                                                {
                                                    // If the combo attribute is missing or is not a
                                                    // valid boolean, combo stays false and the circuit
                                                    // counts as single.
                                                    bool.TryParse(reader.Value, out combo);
                                                }

                                                if (reader.MoveToAttribute("length") && !string.IsNullOrEmpty(track))
                                                {
                                                    // All keeps every circuit, Single keeps only
                                                    // non-combo circuits, and Combo keeps only combo
                                                    // circuits.
                                                    if (trackMapType == TrackMapType.All
                                                        || (trackMapType == TrackMapType.Single && combo == false)
                                                        || (trackMapType == TrackMapType.Combo && combo != false)
                                                        ) 
                                                    {
                                                        circuits.Add(track);
                                                        // Names and lengths are added together, so index i
                                                        // of each list describes the same circuit. A length
                                                        // that is not an integer makes int.Parse throw,
                                                        // which aborts the whole constructor.
                                                        circuitLengths.Add(int.Parse(reader.Value));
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
            }
            this.Countries = new ReadOnlyCollection<Country>(new List<Country>(list));
        }
    }

    /// <summary>
    /// Holds one country's name with parallel Circuits and CircuitLengths collections, matched by
    /// index.
    /// </summary>
    internal class Country
    {
        public string Name { get; private set; }
        public ObservableCollection<string> Circuits { get; set; }
        public ObservableCollection<int> CircuitLengths { get; set; }

        /// <summary>
        /// The lists are copied, so when the reader clears its reused lists after this call, the
        /// country keeps its circuits.
        /// </summary>
        internal Country(string name, List<string> circuits, List<int> circuitLengths)
        {
            this.Name = name;
            this.Circuits = new ObservableCollection<string>(new List<string>(circuits));
            this.CircuitLengths = new ObservableCollection<int>(new List<int>(circuitLengths));
        }
    }  
}
