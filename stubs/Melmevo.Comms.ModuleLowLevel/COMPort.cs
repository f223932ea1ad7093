// Stand-in for the maker's Melmevo.Comms.ModuleLowLevel library, the logger unit and its serial link: only the members
// VideoVBOX Setup calls, written from its callers. No unit can be had here: the unit is a folder, its storage, named by the
// environment variable VIDEOVBOX_UNIT_DIR (unset or missing folder: no unit connected). The folder holds
//   Files\            the scene (*.SCN) and config files sent by UploadFiles, read back by DownloadFiles
//   SceneIndex.txt    the index of the selected scene, written by SetSceneIndex
//   BroadcastCamera\  the broadcast camera settings files
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using Melmevo.Comms.LowLevel;

namespace Melmevo.Comms.ModuleLowLevel
{
    /// <summary>
    /// The logger's USB serial port: finds and opens the unit and carries the device jobs.
    /// </summary>
    public class COMPort : Melmevo.Comms.LowLevel.COMPort
    {
        private const string UnitFolderVariable = "VIDEOVBOX_UNIT_DIR";
        private const string FilesFolder = "Files";
        private const string SceneIndexFile = "SceneIndex.txt";
        private const string BroadcastCameraFolder = "BroadcastCamera";

        private bool isOpen;

        /// <summary>
        /// Raised after each file copied to or from the unit, then once with 0 percent and empty text when the copy ends.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Lists the ports of connected units: the unit folder's path when the folder exists, else none.
        /// The stand-in's unit answers to any USB vendor and product id.
        /// </summary>
        /// <param name="vendorId">The USB vendor id of the unit.</param>
        /// <param name="productId">The USB product id of the unit.</param>
        /// <returns>The port names found.</returns>
        public List<string> GetMelmevoPort(int vendorId, uint productId)
        {
            List<string> ports = new List<string>();
            string unit = ConnectedUnit();
            if (unit != null)
            {
                ports.Add(unit);
            }
            return ports;
        }

        /// <summary>
        /// Opens a port that GetMelmevoPort lists; opening it again is allowed.
        /// </summary>
        /// <param name="portName">The port name.</param>
        /// <returns>True once the port is open.</returns>
        /// <exception cref="CommPortException">No unit is connected on that port.</exception>
        public bool Open(string portName)
        {
            if (portName == null || portName != ConnectedUnit())
            {
                throw new CommPortException("Unable to open " + portName);
            }
            Settings.PortName = portName;
            isOpen = true;
            return true;
        }

        /// <summary>
        /// Sends every file under a folder (scene and config files), subfolders included, to the unit;
        /// files of the same name on the unit are replaced.
        /// </summary>
        /// <param name="folder">The folder to send.</param>
        public void UploadFiles(string folder)
        {
            CopyFolder(folder, Path.Combine(UnitFolder(), FilesFolder));
        }

        /// <summary>
        /// Reads every file the unit holds into a folder, subfolders included.
        /// </summary>
        /// <param name="folder">The folder that receives the files; it is created if missing.</param>
        public void DownloadFiles(string folder)
        {
            CopyFolder(Path.Combine(UnitFolder(), FilesFolder), folder);
        }

        /// <summary>
        /// Writes the unit's output picture to a file: a blank (black) bitmap of the size asked for.
        /// </summary>
        /// <param name="file">The bitmap file to write.</param>
        /// <param name="width">The width in pixels.</param>
        /// <param name="height">The height in pixels.</param>
        public void GetScreenShot(string file, int width, int height)
        {
            UnitFolder();
            SaveBlankBitmap(file, width, height);
        }

        /// <summary>
        /// Writes a frame of the unit's camera to a file: a blank (black) bitmap of the size asked for.
        /// </summary>
        /// <param name="file">The bitmap file to write.</param>
        /// <param name="width">The width in pixels.</param>
        /// <param name="height">The height in pixels.</param>
        public void GetCameraFrame(string file, int width, int height)
        {
            UnitFolder();
            SaveBlankBitmap(file, width, height);
        }

        /// <summary>
        /// Lists the names of the scenes on the unit (its *.SCN files without the extension), in name order;
        /// a scene's index is its position here.
        /// </summary>
        /// <returns>The scene names.</returns>
        public List<string> GetSceneNames()
        {
            string folder = Path.Combine(UnitFolder(), FilesFolder);
            if (!Directory.Exists(folder))
            {
                return new List<string>();
            }
            return Directory.GetFiles(folder)
                .Where(file => file.EndsWith(".SCN", StringComparison.OrdinalIgnoreCase))
                .Select(Path.GetFileNameWithoutExtension)
                .OrderBy(name => name, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Counts the scenes on the unit.
        /// </summary>
        /// <returns>The number of scenes.</returns>
        public int GetNumberOfScenes()
        {
            return GetSceneNames().Count;
        }

        /// <summary>
        /// Gives the name of the scene at an index.
        /// </summary>
        /// <param name="index">The scene index.</param>
        /// <returns>The scene name.</returns>
        /// <exception cref="ArgumentOutOfRangeException">The unit has no scene at that index.</exception>
        public string GetSceneName(int index)
        {
            return GetSceneNames()[index];
        }

        /// <summary>
        /// Selects the scene the unit shows.
        /// </summary>
        /// <param name="index">The scene index.</param>
        /// <exception cref="ArgumentOutOfRangeException">The unit has no scene at that index.</exception>
        public void SetSceneIndex(int index)
        {
            if (index < 0 || index >= GetNumberOfScenes())
            {
                throw new ArgumentOutOfRangeException("index");
            }
            File.WriteAllText(Path.Combine(UnitFolder(), SceneIndexFile), index.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gives the index of the scene the unit shows.
        /// </summary>
        /// <returns>The index last set, or -1 if none was ever set.</returns>
        public int GetSceneIndex()
        {
            string file = Path.Combine(UnitFolder(), SceneIndexFile);
            return File.Exists(file) ? int.Parse(File.ReadAllText(file), CultureInfo.InvariantCulture) : -1;
        }

        /// <summary>
        /// Sends a broadcast camera settings file to the unit, where it keeps its file name.
        /// </summary>
        /// <param name="file">The settings file.</param>
        public void UploadBroadcastCameraSettings(string file)
        {
            CopyFiles(new[] { file }, Path.GetDirectoryName(file), Path.Combine(UnitFolder(), BroadcastCameraFolder));
        }

        /// <summary>
        /// Reads the unit's broadcast camera settings files into a folder.
        /// </summary>
        /// <param name="folder">The folder that receives the files; it is created if missing.</param>
        public void DownloadBroadcastCameraSettings(string folder)
        {
            CopyFolder(Path.Combine(UnitFolder(), BroadcastCameraFolder), folder);
        }

        /// <summary>
        /// The folder the environment variable names, if it exists; else null (no unit connected).
        /// </summary>
        private static string ConnectedUnit()
        {
            string folder = Environment.GetEnvironmentVariable(UnitFolderVariable);
            return !string.IsNullOrEmpty(folder) && Directory.Exists(folder) ? folder : null;
        }

        /// <summary>
        /// The unit's folder.
        /// </summary>
        /// <exception cref="CommPortException">The port is not open or the unit has gone.</exception>
        private string UnitFolder()
        {
            if (!isOpen || !Directory.Exists(Settings.PortName))
            {
                throw new CommPortException("No unit on an open port");
            }
            return Settings.PortName;
        }

        /// <summary>
        /// Copies every file under a folder, if it exists, into another.
        /// </summary>
        private void CopyFolder(string source, string target)
        {
            string[] files = Directory.Exists(source) ? Directory.GetFiles(source, "*", SearchOption.AllDirectories) : new string[0];
            CopyFiles(files, source, target);
        }

        /// <summary>
        /// Copies files, keeping their paths below the source folder, and reports the progress.
        /// </summary>
        private void CopyFiles(string[] files, string source, string target)
        {
            Directory.CreateDirectory(target);
            for (int i = 0; i < files.Length; i++)
            {
                string relativePath = files[i].Substring(source.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string destination = Path.Combine(target, relativePath);
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                File.Copy(files[i], destination, true);
                OnProgressChanged(100.0 * (i + 1) / files.Length, relativePath);
            }
            OnProgressChanged(0.0, string.Empty);
        }

        /// <summary>
        /// Writes a black 24-bit bitmap.
        /// </summary>
        private static void SaveBlankBitmap(string file, int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                bitmap.Save(file, ImageFormat.Bmp);
            }
        }

        private void OnProgressChanged(double percentComplete, string progressText)
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(percentComplete, progressText));
        }

        /// <summary>
        /// The progress of a copy to or from the unit.
        /// </summary>
        public class ProgressChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Creates the arguments.
            /// </summary>
            /// <param name="percentComplete">The percentage done.</param>
            /// <param name="progressText">The file just copied, or empty when the copy ends.</param>
            public ProgressChangedEventArgs(double percentComplete, string progressText)
            {
                this.percentComplete = percentComplete;
                this.progressText = progressText;
            }

            /// <summary>
            /// The percentage done; 0 when the copy ends.
            /// </summary>
            public double percentComplete { get; }

            /// <summary>
            /// The file just copied (its path below the copied folder), or empty when the copy ends.
            /// </summary>
            public string progressText { get; }
        }
    }
}
