namespace VideoVBOXSetup.File_Routines
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Melmevo.Comms.LowLevel;
    using VideoVBOXSetup.Data_Linked_Elements;

    /// <summary>
    /// Renders a visual into a PNG file (see SharedSaveRoutines.RenderBackgroundImageOnUI).
    /// </summary>
    internal delegate void RenderBackgroundImageDelegate(Visual visual, int width, int height, RenderSize renderSize, string fileName);

    /// <summary>
    /// Writes a position indicator image into a folder (see ElementFileRoutines.SavePositionIndicator).
    /// </summary>
    internal delegate void RenderPositionImageDelegate(string outputDir, FileInfo source);

    /// <summary>
    /// Sets a test value on the UI thread.
    /// </summary>
    internal delegate void SetTestValueDelegate(double newValue);

    /// <summary>
    /// What one element save needs: the element, its .CFG file (TYPE\name.CFG below the root;
    /// the element's files go into TYPE\name\), whether a thumbnail is rendered and the thumbnail
    /// list it then joins, and the export name and time handed on to ElementSaved.
    /// </summary>
    internal class SaveElementArguments
    {
        internal readonly DataLinkedElement item;
        internal readonly FileInfo file;
        internal readonly bool saveThumbnail;
        internal readonly ObservableCollection<Uri> List;
        internal readonly string exportFileName;
        internal readonly long fileTime;

        internal SaveElementArguments(DataLinkedElement item, FileInfo file, bool saveThumbnail, ObservableCollection<Uri> list, string exportFileName, long fileTime)
        {
            this.item = item;
            this.file = file;
            this.saveThumbnail = saveThumbnail;
            this.List = list;
            this.exportFileName = exportFileName;
            this.fileTime = fileTime;
        }
    }

    /// <summary>
    /// What an auto track map file holds: its name, group, position indicator image (null for
    /// none) and where it sits in the scene.
    /// </summary>
    public class AutoTrackMapExtraData
    {
        /// <summary>The element name.</summary>
        public readonly string Name;
        /// <summary>The element's group.</summary>
        public readonly string Group;
        /// <summary>The position indicator image, or null.</summary>
        public readonly Uri foreground;
        /// <summary>The position in the scene.</summary>
        public readonly Point location;

        /// <summary>
        /// Stores the values as given.
        /// </summary>
        public AutoTrackMapExtraData(string Name, string group, Uri foreground, Point location)
        {
            this.Name = Name;
            this.Group = group;
            this.foreground = foreground;
            this.location = location;
        }
    }

    /// <summary>
    /// Helpers shared by the element savers and loaders: the file text of a data source, the
    /// lap timing display names and the rendering of visuals into PNG files.
    /// </summary>
    internal static class SharedSaveRoutines
    {
        private const int ThumbnailWidth = 160;
        private const int ThumbnailHeight = 120;
        private const string LapTimingKeyPrefix = "LapTimingParamters_";

        /// <summary>
        /// Each source kind whose sources are resource texts: its word in a file, and its resource key prefix.
        /// </summary>
        internal static readonly Tuple<string, ElementParameterTypes, string>[] ResourceSourceKinds = new[]
        {
            Tuple.Create("GPS", ElementParameterTypes.GPS, "GPSParameters_"),
            Tuple.Create("LAPTIMING", ElementParameterTypes.LapTiming, LapTimingKeyPrefix),
            Tuple.Create("PREDICTIVE", ElementParameterTypes.PredictiveLapTiming, "PredictiveLapTimingParameters_"),
            Tuple.Create("DRIFTBOX", ElementParameterTypes.DriftBox, "DriftBoxParameters_"),
            Tuple.Create("AVIMUX", ElementParameterTypes.AviMux, "AviMuxParameters_"),
            Tuple.Create("SYSINFO", ElementParameterTypes.SysInfo, "SysInfoParameters_"),
            Tuple.Create("BIOHARNESS3", ElementParameterTypes.ZephyrBioHarness3, "Zephyr3Parameters_"),
            Tuple.Create("VBOXHDMATHS", ElementParameterTypes.VBoxHDMathsChannel, "VBoxHDMathsChannelParameters_"),
        };

        /// <summary>
        /// The file text of the element's data source (see GetSourceString(DataLinkedElement, bool, string)),
        /// showing the message named by messageKey when a selected source cannot be named; a null
        /// key shows nothing.
        /// </summary>
        internal static string GetSourceString(DataLinkedElement element, string messageKey)
        {
            return GetSourceString(element, messageKey != null, messageKey);
        }

        /// <summary>
        /// The file text of the element's data source: the category and the source's resource
        /// name ("GPS SPEED", "LAPTIMING CURRENTLAP", "DRIFTBOX DRIFT", "USER name"), the logger
        /// channel of a CAN or module input ("CAN SIGNAL3", "CANRAW SLOT2"), a maths channel's
        /// equation with each input replaced by its text, or "PERFTESTn" plus the display of a text.
        /// An element without a source gives an empty string. A selected source that cannot be
        /// named also gives an empty string and, when showMessage is set, shows the text of
        /// messageKey with the element's name.
        /// </summary>
        internal static string GetSourceString(DataLinkedElement element, bool showMessage, string messageKey)
        {
            if (element.SelectedSource == null)
            {
                return string.Empty;
            }
            string source = SourceToken(element.ElementParameterType, element.SelectedSource);
            if (source != null && element.ElementParameterType == ElementParameterTypes.PerformanceTests && element is StaticLabel)
            {
                source += " " + ((StaticLabel)element).PerformanceTestDisplaySource;
            }
            if (source == null)
            {
                if (showMessage)
                {
                    ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"], (string)Application.Current.Resources[messageKey] + Environment.NewLine + element.Properties.Name);
                }
                return string.Empty;
            }
            return source;
        }

        /// <summary>
        /// The lap timing display shown for the file text of a value text's EVENT line (the
        /// resource name after "LapTimingParamters_", in any case); an unknown name gives the
        /// first lap timing display.
        /// </summary>
        internal static string GetLapTimingDisplay(string display)
        {
            return FindResourceText(LapTimingKeyPrefix + display) ?? ((IList<string>)Application.Current.Resources["LapTimingSources"])[0];
        }

        /// <summary>
        /// The file text of a lap timing display for a value text's EVENT line: its resource name
        /// after "LapTimingParamters_" in upper case, or an empty string when it has none.
        /// </summary>
        internal static string LapTimingDisplayName(string display)
        {
            return ResourceToken(string.Empty, LapTimingKeyPrefix, display) ?? string.Empty;
        }

        /// <summary>
        /// Renders visual, taken as width x height pixels from its top left corner, into the PNG
        /// file fileName (its folder is created). A thumbnail is scaled down to fit 160 x 120.
        /// </summary>
        internal static void RenderBackgroundImageOnUI(Visual visual, int width, int height, RenderSize renderSize, string fileName)
        {
            double scale = renderSize == RenderSize.CreateThumbNail ? Math.Min(1.0, Math.Min(ThumbnailWidth / (double)width, ThumbnailHeight / (double)height)) : 1.0;
            int pixelWidth = Math.Max(1, (int)(width * scale));
            int pixelHeight = Math.Max(1, (int)(height * scale));
            DrawingVisual drawing = new DrawingVisual();
            using (DrawingContext context = drawing.RenderOpen())
            {
                VisualBrush brush = new VisualBrush(visual) { Viewbox = new Rect(0, 0, width, height), ViewboxUnits = BrushMappingMode.Absolute };
                context.DrawRectangle(brush, null, new Rect(0, 0, pixelWidth, pixelHeight));
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(drawing);
            SavePng(bitmap, fileName);
        }

        /// <summary>
        /// Writes bitmap as a PNG file, creating its folder.
        /// </summary>
        internal static void SavePng(BitmapSource bitmap, string fileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (FileStream stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// The file text of a source of the given kind, or null when it cannot be named.
        /// </summary>
        internal static string SourceToken(ElementParameterTypes type, object source)
        {
            SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
            foreach (Tuple<string, ElementParameterTypes, string> kind in ResourceSourceKinds)
            {
                if (kind.Item2 == type)
                {
                    return ResourceToken(kind.Item1 + " ", kind.Item3, source);
                }
            }
            switch (type)
            {
                case ElementParameterTypes.User:
                    return "USER " + source;
                case ElementParameterTypes.CAN:
                    newFullCAN can = source as newFullCAN;
                    int index = can == null ? -1 : sceneProperties.CAN.Inputs.IndexOf(can);
                    if (index == -1)
                    {
                        return null;
                    }
                    return (can.LogRawCan ? "CANRAW SLOT" : "CAN SIGNAL") + index.ToString();
                case ElementParameterTypes.MIM01:
                case ElementParameterTypes.Micro:
                    return ModuleToken(sceneProperties, source as MIM01Channel);
                case ElementParameterTypes.MathsChannel:
                    MathsChannel channel = source as MathsChannel;
                    return channel == null ? null : Regex.Replace(channel.Equation, "'(G|C|MIM|uIM|DB)([0-9]+)'", m => MathsInputToken(sceneProperties, m) ?? m.Value);
                case ElementParameterTypes.PerformanceTests:
                    int test = sceneProperties.PerformanceTests.Tests.IndexOf(source as PerformanceTest);
                    return test == -1 ? null : "PERFTEST" + test.ToString();
            }
            return null;
        }

        /// <summary>
        /// A module input is logged as a CAN signal numbered after the CAN inputs, counting the
        /// logged MIM inputs and then the logged micro inputs before it (as VBHDLOGGER.CFG does).
        /// </summary>
        private static string ModuleToken(SceneProperties sceneProperties, MIM01Channel channel)
        {
            int number = sceneProperties.CAN.Inputs.Count;
            List<MIM01Channel> inputs = new List<MIM01Channel>(sceneProperties.CAN.MIM01Inputs);
            inputs.AddRange(sceneProperties.CAN.MicroInputs);
            foreach (MIM01Channel input in inputs)
            {
                if (input == channel)
                {
                    return "CAN SIGNAL" + number.ToString();
                }
                if (input.Log)
                {
                    number++;
                }
            }
            return null;
        }

        /// <summary>
        /// The file text of one input of a maths equation ('G5', 'C2', 'MIM1', 'uIM0', 'DB1': the
        /// tab of MathsChannelSetup and the index in its list), or null.
        /// </summary>
        private static string MathsInputToken(SceneProperties sceneProperties, Match input)
        {
            int index = int.Parse(input.Groups[2].Value);
            switch (input.Groups[1].Value)
            {
                case "G":
                    return SourceToken(ElementParameterTypes.GPS, ((IList<string>)Application.Current.Resources["GPSSources"])[index]);
                case "C":
                    // 'C' numbers count only the valid inputs, as the CAN tab lists them.
                    return SourceToken(ElementParameterTypes.CAN, sceneProperties.CAN.Inputs.Where(can => can.IsValid).ElementAt(index));
                case "MIM":
                    return ModuleToken(sceneProperties, sceneProperties.CAN.MIM01Inputs[index]);
                case "uIM":
                    return ModuleToken(sceneProperties, sceneProperties.CAN.MicroInputs[index]);
                default:
                    return SourceToken(ElementParameterTypes.DriftBox, ((IList<string>)Application.Current.Resources["DriftBoxSources"])[index]);
            }
        }

        /// <summary>
        /// prefix plus the upper-case name after keyPrefix of the resource whose text is source,
        /// or null when no such resource exists.
        /// </summary>
        private static string ResourceToken(string prefix, string keyPrefix, object source)
        {
            string key = FindResourceKey(Application.Current.Resources, (name, value) => name.StartsWith(keyPrefix) && Equals(value, source));
            return key == null ? null : prefix + key.Substring(keyPrefix.Length).ToUpperInvariant();
        }

        /// <summary>
        /// The string resource whose key is the given one in any case, or null.
        /// </summary>
        internal static string FindResourceText(string key)
        {
            string found = FindResourceKey(Application.Current.Resources, (name, value) => string.Equals(name, key, StringComparison.OrdinalIgnoreCase));
            return found == null ? null : Application.Current.Resources[found] as string;
        }

        /// <summary>
        /// The first string key of dictionary or its merged dictionaries whose entry matches.
        /// </summary>
        private static string FindResourceKey(ResourceDictionary dictionary, Func<string, object, bool> match)
        {
            foreach (DictionaryEntry entry in dictionary)
            {
                if (entry.Key is string && match((string)entry.Key, entry.Value))
                {
                    return (string)entry.Key;
                }
            }
            foreach (ResourceDictionary merged in dictionary.MergedDictionaries)
            {
                string key = FindResourceKey(merged, match);
                if (key != null)
                {
                    return key;
                }
            }
            return null;
        }
    }
}
