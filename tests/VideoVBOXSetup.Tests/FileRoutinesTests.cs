/*
 * Provides a per-test temporary folder, then tests the asynchronous loading of a data file and the
 * tar packing of a scene folder. Loads start in the background and report once through
 * FileStatusComplete, so each test subscribes first, starts the load and waits on an event before
 * reading the filled arrays. The tar tests pack a staged folder, extract it somewhere else and
 * compare both trees file by file, and also add a second folder to an existing archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Melmevo.Compression;
using Melmevo.FileRoutines;
using Xunit;

namespace VideoVBOXSetup.Tests
{
    // Each test gets a fresh folder of its own, deleted after it.
    public abstract class TempFolderTest : IDisposable
    {
        /// <summary>
        /// The "N" format gives the GUID as 32 digits with no hyphens, so parallel tests never
        /// share a folder.
        /// </summary>
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "VideoVBOXSetupTests-" + Guid.NewGuid().ToString("N"));

        protected TempFolderTest()
        {
            // xUnit builds a new instance for each test, so every test starts with an empty
            // folder.
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The delete is recursive, so archives and extracted trees go too.
            Directory.Delete(folder, true);
        }
    }

    public class DataFileTests : TempFolderTest
    {
        private string WriteVbo(string columnNames, params string[] dataLines)
        {
            string file = Path.Combine(folder, "track.vbo");
            // Column names are separated by spaces and each data line must hold one field per
            // name.
            File.WriteAllText(file,
                "File created on 01/02/2024 at 10:00:00\r\n\r\n[header]\r\nsatellites\r\ntime\r\nlatitude\r\nlongitude\r\n\r\n" +
                "[column names]\r\n" + columnNames + "\r\n\r\n[data]\r\n" + string.Join("\r\n", dataLines) + "\r\n");
            return file;
        }

        /// <summary>
        /// Loads as TrackMap.LoadTrack does (latitude, longitude and satellites selected) and waits for the result.
        /// </summary>
        private static FileInformation Load(parsedData data, string file, Action<FileRoutines> afterStart = null)
        {
            FileRoutines routines = new FileRoutines();
            FileInformation result = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                // The handler is attached before the load starts so that a fast completion is not
                // missed; result is set before done, so it can be read once the wait returns.
                routines.FileStatusComplete += (sender, e) => { result = e.Info; done.Set(); };
                // Everything is deselected first so that only these three columns get filled.
                data.DeSelectLoadAll();
                data.LatitudeLoad = true;
                data.LongitudeLoad = true;
                data.SatellitesLoad = true;
                routines.LoadMelmevoDataFile(data, file);
                // afterStart runs while the load is still in progress, which is how the cancel
                // test gets in before it ends.
                afterStart?.Invoke(routines);
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            }
            return result;
        }

        [Fact]
        public void VboFileFillsTheSelectedColumnsWithLongitudeEastPositive()
        {
            string file = WriteVbo("sats time lat long velocity",
                "008 100000.00 +03119.09973 +00058.49247 012.345",
                "003 100000.10 +03119.10000 -00058.50000 012.500");
            parsedData data = new parsedData();

            FileInformation info = Load(data, file);

            Assert.Equal(FileStatus.OK, info.Result);
            Assert.Equal(string.Empty, info.Message);
            Assert.Equal(file, info.File.FullName);
            Assert.Equal(new byte[] { 8, 3 }, data.Satellites);
            Assert.Equal(new[] { 3119.09973, 3119.1 }, data.LatitudeY_minutes.Select(l => (double)l));
            // The file's +58.49247 comes back as -58.49247 and -58.5 as 58.5: the loaded longitude
            // has the opposite sign to the file.
            Assert.Equal(new[] { -58.49247, 58.5 }, data.LongitudeX_minutes.Select(l => (double)l));
        }

        [Fact]
        public void FileWithoutLongitudeFailsWithAMessageAndFillsNothing()
        {
            string file = WriteVbo("sats time lat", "008 100000.00 +03119.09973");
            parsedData data = new parsedData();

            FileInformation info = Load(data, file);

            Assert.Equal(FileStatus.Failed, info.Result);
            Assert.Contains("long", info.Message);
            // A failed load leaves the arrays null rather than partly filled.
            Assert.Null(data.LatitudeY_minutes);
            Assert.Null(data.LongitudeX_minutes);
        }

        [Fact]
        public void FileWithoutSatellitesLoadsWithSatellitesNull()
        {
            // The track map callers then keep every sample.
            string file = WriteVbo("time lat long", "100000.00 +03119.09973 +00058.49247");
            parsedData data = new parsedData();

            FileInformation info = Load(data, file);

            Assert.Equal(FileStatus.OK, info.Result);
            Assert.Null(data.Satellites);
            Assert.Single(data.LatitudeY_minutes);
        }

        [Fact]
        public void ShortDataLineFails()
        {
            string file = WriteVbo("sats time lat long", "008 100000.00 +03119.09973 +00058.49247", "008 100000.10 +03119.10000");

            FileInformation info = Load(new parsedData(), file);

            Assert.Equal(FileStatus.Failed, info.Result);
            Assert.Contains("line", info.Message);
        }

        [Fact]
        public void CancelledLoadEndsCancelledAndIdle()
        {
            // 200000 lines keep the load running long enough for the cancel to arrive before it
            // finishes.
            string file = WriteVbo("sats time lat long", Enumerable.Repeat("008 100000.00 +03119.09973 +00058.49247", 200000).ToArray());
            parsedData data = new parsedData();
            FileRoutines loader = null;

            FileInformation info = Load(data, file, routines => { loader = routines; routines.CancelFileLoad(); });

            Assert.Equal(FileStatus.Cancelled, info.Result);
            Assert.Null(data.LatitudeY_minutes);
            // IsBusy is polled for up to ten seconds instead of checked at once, giving it time to
            // clear after the completion event.
            SpinWait.SpinUntil(() => !loader.IsBusy, TimeSpan.FromSeconds(10));
            Assert.False(loader.IsBusy);
        }
    }

    public class ZipFolderUtilTests : TempFolderTest
    {
        private static SortedDictionary<string, string> Tree(string root)
        {
            // Each file's content by relative path, each folder as "<folder>".
            SortedDictionary<string, string> tree = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (string path in Directory.GetFileSystemEntries(root, "*", SearchOption.AllDirectories))
            {
                // Skipping root.Length + 1 characters drops the root and its separator, which is
                // why callers pass the root without a trailing separator; an ordinal sort lets two
                // trees compare entry by entry.
                tree[path.Substring(root.Length + 1)] = Directory.Exists(path) ? "<folder>" : Convert.ToBase64String(File.ReadAllBytes(path));
            }
            return tree;
        }

        private string MakeScene()
        {
            // Laid out as a scene export stages it, with a trailing separator as the element export passes it.
            string scene = Path.Combine(folder, "scene");
            Directory.CreateDirectory(Path.Combine(scene, "graphicscfg"));
            Directory.CreateDirectory(Path.Combine(scene, "GAUGES", "Speedo"));
            Directory.CreateDirectory(Path.Combine(scene, "PNGIMAGES"));
            File.WriteAllText(Path.Combine(scene, "graphicscfg", "scenelist.cfg"), "name=Track\r\nscene=GAUGES/SPEEDO/SPEEDO.CFG\r\n");
            File.WriteAllText(Path.Combine(scene, "GAUGES", "Speedo", "Speedo.CFG"), "name=Speedo\r\n");
            // 1500 bytes fill more than one 512-byte tar block, so content spread across several
            // blocks is checked too.
            File.WriteAllBytes(Path.Combine(scene, "GAUGES", "Speedo", "needle.png"), Enumerable.Range(0, 1500).Select(i => (byte)i).ToArray());
            return scene + Path.DirectorySeparatorChar;
        }

        [Fact]
        public void FolderTarredAndExtractedGivesTheSameTree()
        {
            string scene = MakeScene();
            string archive = Path.Combine(folder, "Track.PAL.SCN");
            string extracted = Path.Combine(folder, "extracted");
            Directory.CreateDirectory(extracted);
            List<ZipEventArgs> completed = new List<ZipEventArgs>();
            List<double> progress = new List<double>();

            ZipFolderUtil packer = new ZipFolderUtil();
            packer.ZipActionCompleted += (sender, e) => completed.Add(e);
            packer.ProgressChanged += (sender, e) => progress.Add(e.percentComplete);
            packer.TarCompress(scene, archive, TarCompressionMode.store, OnZipOutputExists.Overwrite, OnZipComplete.None);
            ZipFolderUtil unpacker = new ZipFolderUtil();
            unpacker.ZipActionCompleted += (sender, e) => completed.Add(e);
            unpacker.TarExtract(archive, extracted, TarCompressionMode.store, OnZipOutputExists.Overwrite, OnZipComplete.None);

            // Both handlers add to the same list, so completed[0] is from packing and completed[1]
            // from extracting.
            Assert.Equal(Tree(scene.TrimEnd(Path.DirectorySeparatorChar)), Tree(extracted));
            Assert.Equal(100, progress.Last());
            Assert.Equal(archive, completed[0].output);
            // The scene import reads the extracted folder from output and the archive name from input.
            Assert.Equal(archive, completed[1].input);
            Assert.Equal(extracted, completed[1].output);
            // A plain tar: the entry name sits uncompressed at the start of the file.
            Assert.StartsWith("GAUGES/", Encoding.ASCII.GetString(File.ReadAllBytes(archive), 0, 7));
        }

        [Fact]
        public void FolderAddedToAnExistingTarJoinsItsEntries()
        {
            string scene = MakeScene();
            string archive = Path.Combine(folder, "Speedo.ELM");
            string added = Path.Combine(folder, "added");
            Directory.CreateDirectory(added);
            string preview = Path.Combine(added, "~Speedo.jpg");
            File.WriteAllBytes(preview, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            string extracted = Path.Combine(folder, "extracted");
            Directory.CreateDirectory(extracted);
            ZipFolderUtil zip = new ZipFolderUtil();
            zip.TarCompress(scene, archive, TarCompressionMode.store, OnZipOutputExists.Overwrite, OnZipComplete.None);

            // The contents of the added folder join the archive at its root, next to the packed
            // scene entries.
            zip.ZipCompress(zipAction.ADDEXISTINGFILETOTAR, added, archive, string.Empty, OnZipOutputExists.Overwrite, OnZipComplete.None);
            zip.TarExtract(archive, extracted, TarCompressionMode.store, OnZipOutputExists.Overwrite, OnZipComplete.None);

            SortedDictionary<string, string> expected = Tree(scene.TrimEnd(Path.DirectorySeparatorChar));
            expected["~Speedo.jpg"] = Convert.ToBase64String(File.ReadAllBytes(preview));
            Assert.Equal(expected, Tree(extracted));
            // The ".tmp" working file used while rewriting the archive must be removed once the
            // add is done.
            Assert.False(File.Exists(archive + ".tmp"));
        }
    }
}
