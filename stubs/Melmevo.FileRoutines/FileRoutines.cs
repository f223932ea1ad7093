// Stand-in for the maker's Melmevo.FileRoutines library: only the members VideoVBOX Setup calls, written from its callers.
// This part reads logged .VBO files and .CIR circuit files (the same text format) into parsedData.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Melmevo.DataTypes;

namespace Melmevo.FileRoutines
{
    /// <summary>
    /// How a file load ended.
    /// </summary>
    public enum FileStatus
    {
        /// <summary>The file was read.</summary>
        OK,
        /// <summary>The file could not be read or lacks a needed column; Message says why.</summary>
        Failed,
        /// <summary>The load was cancelled, or no file was chosen.</summary>
        Cancelled
    }

    /// <summary>
    /// The kinds of data file a user can be asked to choose.
    /// </summary>
    public enum FileType
    {
        /// <summary>A logged .VBO file.</summary>
        FileTypeVBO
    }

    /// <summary>
    /// A file being loaded: its name, progress and result.
    /// </summary>
    public class FileInformation
    {
        /// <summary>
        /// Gets or sets the file (null when no file was chosen).
        /// </summary>
        public FileInfo File { get; set; }

        /// <summary>
        /// Gets or sets how the load ended.
        /// </summary>
        public FileStatus Result { get; set; }

        /// <summary>
        /// Gets or sets the text to show the user; empty when there is nothing to say.
        /// </summary>
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets how much of the file has been read, 0 to 100.
        /// </summary>
        public double PercentComplete { get; set; }
    }

    /// <summary>
    /// Carries the result of a finished file load.
    /// </summary>
    public class FileStatusCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Takes the finished file's information.
        /// </summary>
        public FileStatusCompleteEventArgs(FileInformation info)
        {
            Info = info;
        }

        /// <summary>
        /// Gets the finished file's information.
        /// </summary>
        public FileInformation Info { get; }
    }

    /// <summary>
    /// Carries the progress of a file load.
    /// </summary>
    public class FileProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Takes the file's information with its PercentComplete.
        /// </summary>
        public FileProgressEventArgs(FileInformation info)
        {
            Info = info;
        }

        /// <summary>
        /// Gets the file's information with its PercentComplete.
        /// </summary>
        public FileInformation Info { get; }
    }

    /// <summary>
    /// The columns read from a data file, and the flags that select them. Every flag starts set.
    /// A column not selected, and the satellites of a file without them, stay null.
    /// </summary>
    public class parsedData
    {
        /// <summary>
        /// Gets or sets whether CAN channels are wanted (this stand-in reads none).
        /// </summary>
        public bool CANLoad { get; set; } = true;

        /// <summary>
        /// Gets or sets whether lateral acceleration is wanted (this stand-in reads none).
        /// </summary>
        public bool GPSLatAccLoad { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the "lat" column is read; a file without it then fails.
        /// </summary>
        public bool LatitudeLoad { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the "long" column is read; a file without it then fails.
        /// </summary>
        public bool LongitudeLoad { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the "sats" column is read when the file has it.
        /// </summary>
        public bool SatellitesLoad { get; set; } = true;

        /// <summary>
        /// Gets the satellites in use at each sample.
        /// </summary>
        public List<byte> Satellites { get; internal set; }

        /// <summary>
        /// Gets the latitude of each sample in minutes, north positive, as the file holds it.
        /// </summary>
        public List<latitude> LatitudeY_minutes { get; internal set; }

        /// <summary>
        /// Gets the longitude of each sample in minutes, east positive: the file's west-positive
        /// value negated, so that the track maps, which draw it left to right, are not mirrored.
        /// </summary>
        public List<longitude> LongitudeX_minutes { get; internal set; }

        /// <summary>
        /// Clears every load flag.
        /// </summary>
        public void DeSelectLoadAll()
        {
            CANLoad = false;
            GPSLatAccLoad = false;
            LatitudeLoad = false;
            LongitudeLoad = false;
            SatellitesLoad = false;
        }
    }

    public partial class FileRoutines
    {
        private readonly BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        private parsedData loadData;
        private FileInfo loadFile;

        /// <summary>
        /// Makes a loader with its background worker.
        /// </summary>
        public FileRoutines()
        {
            worker.DoWork += Worker_DoWork;
            worker.ProgressChanged += Worker_ProgressChanged;
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }

        /// <summary>
        /// Raised as a data file is read, on the thread that started the load.
        /// </summary>
        public event EventHandler<FileProgressEventArgs> FileProgressUpdated;

        /// <summary>
        /// Raised when a data file load ends, on the thread that started the load.
        /// </summary>
        public event EventHandler<FileStatusCompleteEventArgs> FileStatusComplete;

        /// <summary>
        /// Gets whether a data file is being read.
        /// </summary>
        public bool IsBusy
        {
            get { return worker.IsBusy; }
        }

        /// <summary>
        /// Asks for a file of the given type, then reads it as the other overload does. When no file
        /// is chosen, FileStatusComplete is raised at once with Cancelled.
        /// </summary>
        public void LoadMelmevoDataFile(parsedData data, FileType type)
        {
            string fileName = AskForFile(type);
            if (fileName == null)
            {
                FileStatusComplete?.Invoke(this, new FileStatusCompleteEventArgs(new FileInformation { Result = FileStatus.Cancelled }));
                return;
            }
            LoadMelmevoDataFile(data, fileName);
        }

        /// <summary>
        /// Reads a .VBO or .CIR file on a background worker into the columns of data that its flags
        /// select, raising FileProgressUpdated and then FileStatusComplete. A file lacking a selected
        /// latitude or longitude column ends Failed with a message.
        /// </summary>
        public void LoadMelmevoDataFile(parsedData data, string fileName)
        {
            loadData = data;
            loadFile = new FileInfo(fileName);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Stops the load under way; it ends with Cancelled and leaves the data unfilled.
        /// </summary>
        public void CancelFileLoad()
        {
            worker.CancelAsync();
        }

        private static string AskForFile(FileType type)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "VBO files (*.VBO)|*.VBO";
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            FileInformation info = new FileInformation { File = loadFile };
            e.Result = info;
            try
            {
                ReadDataFile(info, e);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is FormatException || ex is OverflowException)
            {
                info.Result = FileStatus.Failed;
                info.Message = ex.Message;
            }
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            FileProgressUpdated?.Invoke(this, new FileProgressEventArgs((FileInformation)e.UserState));
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            FileInformation info = e.Cancelled ? new FileInformation { File = loadFile, Result = FileStatus.Cancelled } : (FileInformation)e.Result;
            FileStatusComplete?.Invoke(this, new FileStatusCompleteEventArgs(info));
        }

        /// <summary>
        /// Reads the "[column names]" line (space-separated short names such as "sats time lat long")
        /// and the "[data]" lines (one sample a line, values in the same order); other sections are
        /// skipped. The lists go into loadData only when the whole file was read.
        /// </summary>
        private void ReadDataFile(FileInformation info, DoWorkEventArgs e)
        {
            List<byte> satellites = new List<byte>();
            List<latitude> latitudes = new List<latitude>();
            List<longitude> longitudes = new List<longitude>();
            string[] columns = new string[0];
            int satellitesColumn = -1;
            int latitudeColumn = -1;
            int longitudeColumn = -1;
            string section = string.Empty;
            int reportedPercent = -1;
            int lineNumber = 0;
            using (StreamReader reader = new StreamReader(info.File.FullName))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    lineNumber++;
                    line = line.Trim();
                    string[] values = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (line.StartsWith("["))
                    {
                        section = line.ToLowerInvariant();
                    }
                    else if (section == "[column names]" && values.Length > 0)
                    {
                        columns = values;
                        satellitesColumn = Array.FindIndex(columns, c => string.Equals(c, "sats", StringComparison.OrdinalIgnoreCase));
                        latitudeColumn = Array.FindIndex(columns, c => string.Equals(c, "lat", StringComparison.OrdinalIgnoreCase));
                        longitudeColumn = Array.FindIndex(columns, c => string.Equals(c, "long", StringComparison.OrdinalIgnoreCase));
                    }
                    else if (section == "[data]" && values.Length > 0)
                    {
                        if (values.Length < columns.Length)
                        {
                            throw new FormatException(string.Format("{0}, line {1}: {2} values where the file has {3} columns.", info.File.Name, lineNumber, values.Length, columns.Length));
                        }
                        if (satellitesColumn >= 0)
                        {
                            satellites.Add(byte.Parse(values[satellitesColumn], NumberStyles.Integer, CultureInfo.InvariantCulture));
                        }
                        if (latitudeColumn >= 0)
                        {
                            latitudes.Add(double.Parse(values[latitudeColumn], NumberStyles.Float, CultureInfo.InvariantCulture));
                        }
                        if (longitudeColumn >= 0)
                        {
                            longitudes.Add(-double.Parse(values[longitudeColumn], NumberStyles.Float, CultureInfo.InvariantCulture));
                        }
                    }

                    int percent = (int)(reader.BaseStream.Position * 100 / Math.Max(1, reader.BaseStream.Length));
                    if (percent != reportedPercent)
                    {
                        reportedPercent = percent;
                        worker.ReportProgress(percent, new FileInformation { File = info.File, PercentComplete = percent });
                    }
                }
            }

            List<string> missing = new List<string>();
            if (loadData.LatitudeLoad && latitudeColumn < 0)
            {
                missing.Add("lat");
            }
            if (loadData.LongitudeLoad && longitudeColumn < 0)
            {
                missing.Add("long");
            }
            if (missing.Count > 0)
            {
                info.Result = FileStatus.Failed;
                info.Message = string.Format("{0} does not contain the column(s): {1}.", info.File.Name, string.Join(", ", missing));
                return;
            }

            loadData.Satellites = loadData.SatellitesLoad && satellitesColumn >= 0 ? satellites : null;
            loadData.LatitudeY_minutes = loadData.LatitudeLoad ? latitudes : null;
            loadData.LongitudeX_minutes = loadData.LongitudeLoad ? longitudes : null;
            info.Result = FileStatus.OK;
        }
    }
}
