// Stand-in for the maker's Melmevo.Compression namespace (in Melmevo.FileRoutines.dll): only the members VideoVBOX Setup
// calls, written from its callers. Scene (.SCN), group (.GEL) and element (.ELM) files are plain uncompressed tar
// archives that keep folder paths; SharpZipLib writes and reads the tar format.
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Tar;

namespace Melmevo.Compression
{
    /// <summary>
    /// How an archive's contents are packed.
    /// </summary>
    public enum TarCompressionMode
    {
        /// <summary>Stored as they are: a plain uncompressed tar.</summary>
        store
    }

    /// <summary>
    /// What happens when the output already exists.
    /// </summary>
    public enum OnZipOutputExists
    {
        /// <summary>The output is replaced (added to, for ADDEXISTINGFILETOTAR).</summary>
        Overwrite
    }

    /// <summary>
    /// What happens after the archive action, besides raising ZipActionCompleted.
    /// </summary>
    public enum OnZipComplete
    {
        /// <summary>Nothing more.</summary>
        None
    }

    /// <summary>
    /// The actions of ZipCompress.
    /// </summary>
    public enum zipAction
    {
        /// <summary>Adds an existing file, or a folder's contents, to a tar archive, keeping what it holds.</summary>
        ADDEXISTINGFILETOTAR
    }

    /// <summary>
    /// Names what an archive action read and wrote.
    /// </summary>
    public class ZipEventArgs : EventArgs
    {
        /// <summary>
        /// The folder or file packed, or the archive extracted.
        /// </summary>
        public readonly string input;

        /// <summary>
        /// The archive written, or the folder extracted into.
        /// </summary>
        public readonly string output;

        /// <summary>
        /// Takes what the action read and wrote.
        /// </summary>
        public ZipEventArgs(string input, string output)
        {
            this.input = input;
            this.output = output;
        }
    }

    /// <summary>
    /// The progress of an archive action.
    /// </summary>
    public class ProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The archive entry (path inside the archive) just handled.
        /// </summary>
        public readonly string message;

        /// <summary>
        /// How much of the action is done, 0 to 100.
        /// </summary>
        public readonly double percentComplete;

        /// <summary>
        /// Takes the entry just handled and the progress.
        /// </summary>
        public ProgressChangedEventArgs(string message, double percentComplete)
        {
            this.message = message;
            this.percentComplete = percentComplete;
        }
    }

    /// <summary>
    /// Packs folders into tar archives and extracts them. Each action runs on the caller's thread,
    /// raising ProgressChanged as it goes and ZipActionCompleted at the end; errors are thrown.
    /// </summary>
    public class ZipFolderUtil
    {
        /// <summary>
        /// Raised after each archive entry.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Raised when an action has finished.
        /// </summary>
        public event EventHandler<ZipEventArgs> ZipActionCompleted;

        /// <summary>
        /// Packs everything under the input folder into a new tar file at output, with paths
        /// relative to the folder ("graphicscfg/scenelist.cfg"), empty folders included.
        /// </summary>
        public void TarCompress(string input, string output, TarCompressionMode mode, OnZipOutputExists outputExists, OnZipComplete complete)
        {
            using (FileStream stream = File.Create(output))
            using (TarOutputStream tar = new TarOutputStream(stream, Encoding.UTF8))
            {
                AddFolder(tar, input);
            }
            ZipActionCompleted?.Invoke(this, new ZipEventArgs(input, output));
        }

        /// <summary>
        /// Extracts the tar file input into the output folder, recreating its folders. An entry
        /// that would land outside the folder throws.
        /// </summary>
        public void TarExtract(string input, string output, TarCompressionMode mode, OnZipOutputExists outputExists, OnZipComplete complete)
        {
            using (FileStream stream = File.OpenRead(input))
            using (TarArchive archive = TarArchive.CreateInputTarArchive(stream, Encoding.UTF8))
            {
                archive.ProgressMessageEvent += (sender, entry, message) =>
                    ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(entry.Name, stream.Position * 100.0 / stream.Length));
                archive.ExtractContents(output);
            }
            ZipActionCompleted?.Invoke(this, new ZipEventArgs(input, output));
        }

        /// <summary>
        /// ADDEXISTINGFILETOTAR: adds the input folder's contents (as TarCompress names them) to
        /// the tar file at output, after the entries it already holds; a missing output is created. The archives have no password, so it must be empty.
        /// </summary>
        public void ZipCompress(zipAction action, string input, string output, string password, OnZipOutputExists outputExists, OnZipComplete complete)
        {
            if (!string.IsNullOrEmpty(password))
            {
                throw new NotSupportedException("Archives with a password are not supported.");
            }
            string temporary = output + ".tmp";
            using (FileStream stream = File.Create(temporary))
            using (TarOutputStream tar = new TarOutputStream(stream, Encoding.UTF8))
            {
                if (File.Exists(output))
                {
                    using (FileStream oldStream = File.OpenRead(output))
                    using (TarInputStream oldTar = new TarInputStream(oldStream, Encoding.UTF8))
                    {
                        TarEntry entry;
                        while ((entry = oldTar.GetNextEntry()) != null)
                        {
                            tar.PutNextEntry(entry);
                            oldTar.CopyEntryContents(tar);
                            tar.CloseEntry();
                        }
                    }
                }
                AddFolder(tar, input);
            }
            File.Delete(output);
            File.Move(temporary, output);
            ZipActionCompleted?.Invoke(this, new ZipEventArgs(input, output));
        }

        private void AddFolder(TarOutputStream tar, string folder)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string[] paths = Directory.GetFileSystemEntries(root, "*", SearchOption.AllDirectories);
            Array.Sort(paths, StringComparer.Ordinal);
            for (int i = 0; i < paths.Length; i++)
            {
                string name = paths[i].Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                AddEntry(tar, paths[i], name);
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(name, (i + 1) * 100.0 / paths.Length));
            }
        }

        private static void AddEntry(TarOutputStream tar, string path, string name)
        {
            TarEntry entry = TarEntry.CreateEntryFromFile(path);
            entry.Name = entry.IsDirectory ? name + "/" : name;
            tar.PutNextEntry(entry);
            if (!entry.IsDirectory)
            {
                using (FileStream file = File.OpenRead(path))
                {
                    file.CopyTo(tar);
                }
            }
            tar.CloseEntry();
        }
    }
}
