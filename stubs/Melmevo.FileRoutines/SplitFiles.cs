// Stand-in for the maker's Melmevo.FileRoutines library: only the members VideoVBOX Setup calls, written from its callers.
// This part reads the .SPL split files that LapTimingSettings.ExecuteSaveSplits writes.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Melmevo.DataTypes;

[assembly: InternalsVisibleTo("VideoVBOXSetup.Tests")]

namespace Melmevo.FileRoutines
{
    /// <summary>
    /// The result of LoadSplitFile: the file's status and, when it was read, its gates.
    /// </summary>
    public class SplitFileStatusCompleteEventArgs : FileStatusCompleteEventArgs
    {
        /// <summary>
        /// Takes the file's status and the gates read from it (null when it could not be read).
        /// </summary>
        public SplitFileStatusCompleteEventArgs(FileInformation info, Splits splits)
            : base(info)
        {
            Splits = splits;
        }

        /// <summary>
        /// Gets the gates read from the file.
        /// </summary>
        public Splits Splits { get; }
    }

    public partial class FileRoutines
    {
        /// <summary>
        /// Section headers as ExecuteSaveSplits writes them; each is followed by "]" or " ¬ name]".
        /// </summary>
        private const string StartFinishHeader = "[Start finish";
        private const string FinishHeader = "[finish";
        private const string SplitHeader = "[split ";
        private const string NameMark = " ¬ ";

        /// <summary>
        /// Raised when LoadSplitFile has read, or failed to read, the chosen file.
        /// </summary>
        public event EventHandler<SplitFileStatusCompleteEventArgs> SplitFileStatusComplete;

        /// <summary>
        /// Asks for a .SPL file and reads its start finish line, finish line and splits, then raises
        /// SplitFileStatusComplete (OK with the gates, or Failed with the reason). Nothing is raised
        /// when the user cancels.
        /// </summary>
        public void LoadSplitFile()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Split files (*.SPL)|*.SPL";
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                FileInformation info = new FileInformation { File = new FileInfo(dialog.FileName) };
                Splits splits = null;
                try
                {
                    splits = ReadSplitFile(dialog.FileName);
                    info.Result = FileStatus.OK;
                }
                catch (Exception e) when (e is IOException || e is FormatException || e is UnauthorizedAccessException)
                {
                    info.Result = FileStatus.Failed;
                    info.Message = e.Message;
                }
                SplitFileStatusComplete?.Invoke(this, new SplitFileStatusCompleteEventArgs(info, splits));
            }
        }

        /// <summary>
        /// Reads a .SPL file: a header, then sections "[Start finish]", "[finish]" and "[split n]",
        /// each header optionally ending " ¬ name]" and followed by one line of four coordinates in
        /// deg_min_sec_point: longitude with its sign flipped, latitude, then the same for the point
        /// behind the gate. A section of four zeros holds no gate.
        /// </summary>
        internal static Splits ReadSplitFile(string fileName)
        {
            Splits splits = new Splits();
            string[] lines = File.ReadAllLines(fileName);
            for (int i = 0; i < lines.Length; i++)
            {
                string header = lines[i];

                splitType type;
                string rest;
                if (header.StartsWith(StartFinishHeader))
                {
                    type = splitType.Start;
                    rest = header.Substring(StartFinishHeader.Length);
                }
                else if (header.StartsWith(FinishHeader))
                {
                    type = splitType.Finish;
                    rest = header.Substring(FinishHeader.Length);
                }
                else if (header.StartsWith(SplitHeader))
                {
                    type = splitType.Split;
                    rest = header.Substring(SplitHeader.Length).TrimStart('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
                }
                else
                {
                    continue;
                }

                if (i + 1 >= lines.Length || !rest.EndsWith("]"))
                {
                    throw new FormatException("Bad split section: " + lines[i]);
                }
                string name = rest.StartsWith(NameMark) ? rest.Substring(NameMark.Length, rest.Length - NameMark.Length - 1) : string.Empty;

                i++;
                string[] values = lines[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (values.Length != 4)
                {
                    throw new FormatException("Bad split coordinates: " + lines[i]);
                }
                longitude x = -longitude.Parse(values[0], LatLongFormat.deg_min_sec_point);
                latitude y = latitude.Parse(values[1], LatLongFormat.deg_min_sec_point);
                longitude xMinus10 = -longitude.Parse(values[2], LatLongFormat.deg_min_sec_point);
                latitude yMinus10 = latitude.Parse(values[3], LatLongFormat.deg_min_sec_point);
                if (x != 0 || y != 0 || xMinus10 != 0 || yMinus10 != 0)
                {
                    splits.Add(new splitPositionInformation(type, name, x, y, xMinus10, yMinus10));
                }
            }
            return splits;
        }
    }
}
