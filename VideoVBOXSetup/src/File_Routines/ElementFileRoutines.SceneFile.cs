namespace VideoVBOXSetup.File_Routines
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// The text rules shared by the .CFG readers and the scene file's element list. This file uses
    /// no WPF type, so the tests compile it on its own.
    /// </summary>
    public partial class ElementFileRoutines
    {
        /// <summary>
        /// Reads one "KEY=value" line. The line must start with key (letter case is ignored). With
        /// count 1 the whole rest of the line is the one value, commas included; with a larger
        /// count the rest must split on commas into exactly count values. Only on success are the
        /// values stored and true returned.
        /// </summary>
        internal static bool splitCommaText(string line, string key, ref string[] values, int count)
        {
            if (!line.StartsWith(key, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string text = line.Substring(key.Length);
            string[] parts = count == 1 ? new string[] { text } : text.Split(',');
            if (parts.Length != count)
            {
                return false;
            }
            values = parts;
            return true;
        }

        /// <summary>
        /// Writes one element of a scene file as an [element] block.
        /// </summary>
        internal static void WriteSceneElement(TextWriter writer, SceneElementEntry entry)
        {
            writer.WriteLine("[element]");
            writer.WriteLine("type=" + entry.Type);
            writer.WriteLine("name=" + entry.Name);
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "position={0:R},{1:R}", entry.X, entry.Y));
            writer.WriteLine("group=" + entry.Group);
            writer.WriteLine("source=" + entry.Source);
            if (entry.Type == "PICTUREINPICTURES")
            {
                writer.WriteLine("camera=" + entry.Camera);
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "size={0:R},{1:R}", entry.Width, entry.Height));
                writer.WriteLine("flip=" + entry.FlipHorizontal + "," + entry.FlipVertical);
                if (entry.Crop != null)
                {
                    writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "crop={0:R},{1:R},{2:R},{3:R}", entry.Crop[0], entry.Crop[1], entry.Crop[2], entry.Crop[3]));
                }
            }
            writer.WriteLine(@"[\element]");
        }

        /// <summary>
        /// Reads the [element] blocks of a scene file in file order. Lines outside a block (the
        /// scene's own name and version) are skipped, and a block without its end line is dropped.
        /// </summary>
        internal static List<SceneElementEntry> ReadSceneElements(TextReader reader)
        {
            List<SceneElementEntry> entries = new List<SceneElementEntry>();
            SceneElementEntry entry = null;
            string[] values = new string[0];
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line == "[element]")
                {
                    entry = new SceneElementEntry();
                }
                else if (entry == null)
                {
                    continue;
                }
                else if (line == @"[\element]")
                {
                    entries.Add(entry);
                    entry = null;
                }
                else if (splitCommaText(line, "TYPE=", ref values, 1))
                {
                    entry.Type = values[0];
                }
                else if (splitCommaText(line, "NAME=", ref values, 1))
                {
                    entry.Name = values[0];
                }
                else if (splitCommaText(line, "POSITION=", ref values, 2))
                {
                    entry.X = double.Parse(values[0], CultureInfo.InvariantCulture);
                    entry.Y = double.Parse(values[1], CultureInfo.InvariantCulture);
                }
                else if (splitCommaText(line, "GROUP=", ref values, 1))
                {
                    entry.Group = values[0];
                }
                else if (splitCommaText(line, "SOURCE=", ref values, 1))
                {
                    entry.Source = values[0];
                }
                else if (splitCommaText(line, "CAMERA=", ref values, 1))
                {
                    entry.Camera = uint.Parse(values[0], CultureInfo.InvariantCulture);
                }
                else if (splitCommaText(line, "SIZE=", ref values, 2))
                {
                    entry.Width = double.Parse(values[0], CultureInfo.InvariantCulture);
                    entry.Height = double.Parse(values[1], CultureInfo.InvariantCulture);
                }
                else if (splitCommaText(line, "FLIP=", ref values, 2))
                {
                    entry.FlipHorizontal = bool.Parse(values[0]);
                    entry.FlipVertical = bool.Parse(values[1]);
                }
                else if (splitCommaText(line, "CROP=", ref values, 4))
                {
                    entry.Crop = Array.ConvertAll(values, value => double.Parse(value, CultureInfo.InvariantCulture));
                }
            }
            return entries;
        }
    }

    /// <summary>
    /// One element of a scene file: its type folder (the ElementType name, e.g. GAUGES), the name
    /// of its .CFG, where it sits in the scene, its group and its data source. A picture in
    /// picture (PICTUREINPICTURES) has no .CFG: its entry also holds its camera, size, flips and
    /// crop.
    /// </summary>
    internal class SceneElementEntry
    {
        internal string Type = string.Empty;
        internal string Name = string.Empty;
        internal double X;
        internal double Y;
        internal string Group = string.Empty;
        internal string Source = string.Empty;
        internal uint Camera;
        internal double Width;
        internal double Height;
        internal bool FlipHorizontal;
        internal bool FlipVertical;
        /// <summary>The crop's left, top, width and height; null when not cropped.</summary>
        internal double[] Crop;
    }
}
