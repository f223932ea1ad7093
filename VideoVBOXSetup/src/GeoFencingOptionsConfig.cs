/*
 * Holds the geofencing options: the log region and the collection of regions shown to the user,
 * each a named list of points in minutes. Regions arrive two ways: the AddNewRegion command lets
 * the user pick a KML file and LoadKML turns its coordinates into one region, while an import
 * fills the parallel RegionNames and RegionPoints lists and UpdateRegions moves them into Regions.
 * Each region added either way gets a handler so its own clear command removes it from Regions.
 * The constructor leaves the collections null, so Reset or the setters must supply them before a
 * region is added.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Globalization;
using VideoVBOXSetup.DataTypes;
using VideoVBOXSetup.Helpers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using System.Threading;
using Melmevo.Maths;
using System.IO;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Class to hold the Geofencing options
    /// </summary>
    public class GeoFencingOptionsConfig : INotifyPropertyChanged
    {
        #region Events
        /// <summary>
        /// Event to indicate that a value has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Functions
        /// <summary>
        /// Method to check if a property changed and invoke event if property exists
        /// </summary>
        /// <param name="PropertyName">Name of property that has changed</param>
        private void OnNotify(string PropertyName)
        {
            // Raises PropertyChanged with the given name; nothing happens when no handler is
            // attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));            
        }        
        #endregion

        #region Private fields
        /// <summary>
        /// Log region that should be used
        /// </summary>
        private GeoFencingLogRegion logRegion;

        /// <summary>
        /// Geofencing regions that should be used
        /// </summary>
        private ObservableCollection<GeoFencingRegion> regions;

        /// <summary>
        /// Add new region via a KML file
        /// </summary>
        private ICommand addNewRegion;
        #endregion

        #region Properties
        /// <summary>
        /// Name of the regions when importing (required for import)
        /// </summary>
        public List<string> RegionNames { get; set; }

        /// <summary>
        /// Points for the regions when importing (required for import
        /// </summary>
        public List<List<Point>> RegionPoints { get; set; }  

        /// <summary>
        /// Get/Set the Log Region that will be sent when using OVB logging
        /// </summary>
        public GeoFencingLogRegion LogRegion
        {
            get { return logRegion; }
            set
            {
                if (logRegion != value)
                {
                    logRegion = value;
                    OnNotify("LogRegion");
                }
            }
        }

        /// <summary>
        /// Get/Set the Geo Fencing Regions
        /// </summary>
        public ObservableCollection<GeoFencingRegion> Regions
        {
            get { return regions; }
            set
            {
                if (regions != value)
                {
                    regions = value;
                    OnNotify("Regions");
                }
            }
        }

        /// <summary>
        /// Command to add new region via a KML
        /// </summary>
        public ICommand AddNewRegion
        {
            // Built on first read and reused afterwards; a value assigned through the setter
            // replaces it.
            get { return addNewRegion ?? (addNewRegion = new TestCommand(ExecuteAddNewRegion, CanExecuteAddNewRegion)); }
            set { addNewRegion = value; }
        }
        #endregion

        #region Commands
        public bool CanExecuteAddNewRegion(object param)
        {
            return true;
        }

        public void ExecuteAddNewRegion(object param)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // The file type filter comes from the application resource keyed KMLFilter, so that
            // resource must exist in Application.Current.
            dlg.Filter = (string)Application.Current.Resources["KMLFilter"];
            // Loads only when the user confirms a file; a cancelled dialog leaves Regions
            // unchanged.
            if (((bool)dlg.ShowDialog()) == true)
            {                
                LoadKML(dlg.FileName);
            }  
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public GeoFencingOptionsConfig()
        { 
        }
        #endregion

        #region Functions to reset
        /// <summary>
        /// Replaces the collections with new empty ones, so regions added earlier and their
        /// handlers are no longer referenced by this object.
        /// </summary>
        internal void Reset()
        {
            LogRegion = GeoFencingLogRegion.Internal;
            Regions = new ObservableCollection<GeoFencingRegion>();
            RegionNames = new List<string>();
            RegionPoints = new List<List<Point>>();
        }
        #endregion

        #region Functions to add to Geo Fencing Regions
        private void LoadKML(string newFileName)
        {
            List<Point> points = new List<Point>();
            // Last point kept, used to drop a point equal to the one before it.
            Point lastPoint = new Point();

            // Saved so the finally block can put the separator back.
            string strDecimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

            // Set the decimal separator.
            CultureInfo ci = new CultureInfo(Thread.CurrentThread.CurrentCulture.Name);
            // double.TryParse below uses the current culture, and KML writes numbers with a dot;
            // in a culture whose separator is a comma, 52.1 would otherwise fail to parse.
            ci.NumberFormat.NumberDecimalSeparator = ".";
            Thread.CurrentThread.CurrentCulture = ci;

            try
            {
                StringBuilder strLine = new StringBuilder();
                using (TextReader tr = new StreamReader(newFileName, true))
                {
                    String line = null;
                    // note, simplest is to ReadLine, not Read
                    while ((line = tr.ReadLine()) != null)
                    {
                        // A line joins the buffer if it holds either tag, or if the buffer already
                        // starts with the opening tag, meaning a block that spans several lines is
                        // still open.
                        if (line.Contains("<coordinates>") ||
                            line.Contains("</coordinates>") ||
                            strLine.ToString().StartsWith("<coordinates>"))
                        {
                            // Trimming removes indentation so the buffer can begin with the
                            // opening tag. A space keeps tuples on separate lines apart.
                            strLine.Append(line.Trim()).Append(' ');

                            //Complete line found
                            if (strLine.ToString().Contains("<coordinates>") &&
                                strLine.ToString().Contains("</coordinates>") &&
                                strLine.ToString().Contains("<coordinates>") &&
                                strLine.ToString().Contains("</coordinates>"))
                            {
                                // Holds one complete block; the next two steps cut away the 13
                                // characters of the opening tag and everything from the closing
                                // tag on.
                                string line2 = strLine.ToString();

                                line2 = line2.Remove(line2.IndexOf("<coordinates>"), 13);
                                line2 = line2.Remove(line2.IndexOf("</coordinates>"));

                                // Each space-separated tuple is longitude, latitude, altitude;
                                // empty pieces from repeated spaces fail the checks below and are
                                // skipped.
                                string[] coordinates = line2.Split(new char[] { ' ' });
                                foreach (string strCoord in coordinates)
                                {
                                    string[] lineCoord = strCoord.Split(new char[] { ',' });
                                    double doubLat;
                                    double doubLon;
                                    double doubAlt;
                                    // Only tuples with exactly three parseable numbers are used,
                                    // so a two-value tuple such as lon,lat is ignored; the
                                    // altitude is parsed but not kept.
                                    if (lineCoord.Length == 3 && double.TryParse(lineCoord[1], out doubLat) &&
                                        double.TryParse(lineCoord[0], out doubLon) &&
                                        double.TryParse(lineCoord[2], out doubAlt))
                                    {
                                        // Degrees become minutes with X as longitude: the tuple
                                        // -1.5,52.1,0 gives the point (-90, 3126).
                                        Point newPoint = new Point(doubLon * 60, doubLat * 60);
                                        // A point equal to the last kept point, as judged by
                                        // MathsFunctions.Compare, is skipped, so repeated tuples
                                        // in a row add one point.
                                        if ((MathsFunctions.Compare(lastPoint.X, newPoint.X) != ValueIs.Equal) ||
                                            (MathsFunctions.Compare(lastPoint.Y, newPoint.Y) != ValueIs.Equal))
                                        {
                                            points.Add(newPoint);
                                            lastPoint = new Point(newPoint.X, newPoint.Y);
                                        }
                                    }
                                }

                                // Emptied after each block, so a file with several coordinate
                                // blocks adds all their points to the same list, giving one region
                                // per file.
                                strLine = new StringBuilder();
                            }
                        }
                    }
                }
            }
            finally
            {
                // Restore the original decimal setting
                ci.NumberFormat.NumberDecimalSeparator = strDecimalSeparator;
                // Runs even when reading fails, putting the saved separator back on the current
                // thread's culture.
                Thread.CurrentThread.CurrentCulture = ci;
                ci = null;
            }

            //Only add the region if we have any coordinates
            if (points.Count > 0)
            {
                // The region is named after the file name with its extension but without the
                // folder; a file with no usable coordinates adds nothing.
                Regions.Add(new GeoFencingRegion(new FileInfo(newFileName).Name, points));
                // Lets the region's clear command remove it: the handler takes the region out of
                // Regions and then empties its own copy of the points.
                Regions[Regions.Count - 1].RemoveRegion += (s, e) =>
                    {
                        GeoFencingRegion geoFence = (GeoFencingRegion)s;
                        Regions.Remove(geoFence);
                        geoFence.Points.Clear();
                        geoFence = null;                        
                    };                
            }          
        }

        internal void UpdateRegions()
        {
            // Names and points pair up by index, so nothing is added unless the counts match; on a
            // mismatch both lists are left as they are.
            if (RegionNames.Count == RegionPoints.Count)
            {
                for (int index = 0; index < RegionNames.Count; index++)
                {
                    // GeoFencingRegion copies the points into its own list, so the new region does
                    // not share the imported lists.
                    Regions.Add(new GeoFencingRegion(RegionNames[index], RegionPoints[index]));
                    Regions[Regions.Count - 1].RemoveRegion += (s, e) =>
                    {
                        GeoFencingRegion geoFence = (GeoFencingRegion)s;                        
                        Regions.Remove(geoFence);
                        geoFence.Points.Clear();
                        geoFence = null;
                    };
                }
                // Emptied so a second call cannot add the same regions twice.
                RegionNames.Clear();
                RegionPoints.Clear();
            }
        }
        #endregion
    }
}
