/*
 * Turns gauges, static images, static labels, track maps, double bar graphs and G-plots into .CFG
 * text and back again, and writes value texts, single bar graphs, simple shapes and the signal
 * sections of CAN.CFG. Each loader either takes a reader or opens the file and hands it on. It
 * switches the thread culture to en-GB, tests every line against upper-case keys and fills in
 * defaults for keys the file lacks. It then passes the result to newElementLoadedHandler, but only
 * when the background image exists. Each saver first renders the element's images through
 * SaveElementImages, then writes lower-case "key=value" lines into a file made by
 * CreateElementFile, so the helpers at the end set the folder layout that both sides rely on. The
 * CAN writers pass a shared flag between calls so that signals are separated by blank lines.
 */
namespace VideoVBOXSetup.File_Routines
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;
    using Melmevo.Comms.LowLevel;
    using VideoVBOXSetup.Data_Linked_Elements;

    /// <summary>
    /// The .CFG files of the element types that the other files of this class do not cover, and
    /// the CAN signal sections of CAN.CFG.
    /// </summary>
    /// <remarks>
    /// An element saved as &lt;root&gt;\TYPE\name.CFG writes its files into &lt;root&gt;\TYPE\name\: the
    /// .CFG, PNGIMAGES\name.PNG (its background) and name_THUMBNAIL.PNG. Paths in the files are
    /// relative to the root and use '/'. Numbers are written and read under the en-GB culture,
    /// colours as R,G,B,A. A loader raises newElementLoaded only when the background image exists;
    /// its #SOURCE line counts only outside a scene load (a scene file gives the source itself).
    /// </remarks>
    public partial class ElementFileRoutines
    {
        /// <summary>
        /// Display texts for the lat/long formats, indexed by the LatLongFormat value cast to int
        /// in SaveValueText, so their order must follow that enum's order; a value past the end
        /// throws IndexOutOfRangeException.
        /// </summary>
        private static readonly string[] LatLongFormatTexts = { "DDDD.DDDDDDD°", "DDD°MM.MMMMM'", "DDD°MM'SSS.SSSS\"", "MMMMM.MMMMM'", "MMMM'SSS.SSSS\"", "DDDD.DDDDDDD°H", "DDD°MM.MMMMM'H", "DDD°MM'SSS.SSSS\"H", "MMMM'SSS.SSSS\"H" };
        /// <summary>
        /// Indexed by the TimeFormat value cast to int, in the same way as the lat/long texts.
        /// </summary>
        private static readonly string[] TimeFormatTexts = { "HH:MM:SS.SS", "MM:SS.SS", "SSSSS.SS" };
        /// <summary>
        /// Indexed by the GPSDateFormat value cast to int; there are four entries, so only values 0
        /// to 3 can be written.
        /// </summary>
        private static readonly string[] GPSDateFormatTexts = { "DD/MM/YY", "MM/DD/YY", "DD/MM/YYYY", "MM/DD/YYYY" };

        #region Gauge

        /// <summary>
        /// Loads a gauge .CFG whose paths are relative to rootDir; the name is the file name.
        /// </summary>
        internal void LoadGauge(FileInfo cfgFile, string rootDir, Point location)
        {
            // The using block closes the file once the reader-based overload returns or throws;
            // the element gets no group and no source and is selected on load.
            using (TextReader reader = new StreamReader(cfgFile.FullName))
            {
                LoadGauge(reader, rootDir, Path.GetFileNameWithoutExtension(cfgFile.Name), location, string.Empty, string.Empty, true);
            }
        }

        /// <summary>
        /// Reads a gauge .CFG (format as SaveGauge writes it) and raises newElementLoaded with a
        /// GaugeExtraData.
        /// </summary>
        internal void LoadGauge(TextReader reader, string RootDir, string Name, Point location, string group, string source, bool autoSelect)
        {
            // The caller's culture is kept so the finally block can restore it even when a Parse
            // call throws on a bad line.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // en-GB reads '.' as the decimal point, so "1.5" parses as one and a half whatever
                // culture the user runs.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                string line;
                // Passed by ref to splitCommaText on every key test; each branch reads only as
                // many entries as the count it passes.
                string[] values = new string[0];
                Uri background = null, needle = null;
                // Used when the file has no RANGE line: 0 to 100, with X as the minimum and Y as
                // the maximum, the way SaveGauge writes them.
                Point range = new Point(0, 100);
                // These stay null when the file has no needle lines, because SaveGauge writes them
                // only for a gauge that has a needle.
                Point? angle = null, rotation = null, needleRotation = null;
                RotationDirections direction = RotationDirections.Clockwise;
                bool transparent = false;
                // Keys are tested in upper case while SaveGauge writes them in lower case; a line
                // that matches no key is skipped, and a later line for the same key overwrites an
                // earlier one.
                while ((line = reader.ReadLine()) != null)
                {
                    // A background path that names a missing file leaves background null, which
                    // later stops the event from being raised.
                    if (splitCommaText(line, "BACKGROUND=", ref values, 1)) background = ExistingFile(RootDir, values[0]);
                    else if (splitCommaText(line, "NEEDLE=", ref values, 1)) needle = ExistingFile(RootDir, values[0]);
                    else if (splitCommaText(line, "RANGE=", ref values, 2)) range = ParsePoint(values);
                    else if (splitCommaText(line, "ANGLE=", ref values, 2)) angle = ParsePoint(values);
                    else if (splitCommaText(line, "ROTATIONDIRECTION=", ref values, 1)) direction = (RotationDirections)Enum.Parse(typeof(RotationDirections), values[0], true);
                    else if (splitCommaText(line, "ROTATIONPOINT=", ref values, 2)) rotation = ParsePoint(values);
                    else if (splitCommaText(line, "NEEDLEROTATIONPOINT=", ref values, 2)) needleRotation = ParsePoint(values);
                    else if (splitCommaText(line, "#TRANSPARENT=", ref values, 1)) transparent = bool.Parse(values[0]);
                    else if (splitCommaText(line, "#SOURCE=", ref values, 1) && !IsLoadingScene()) source = values[0];
                }
                // One rotation for each half turn the needle sweeps, at least one.
                int rotations = angle == null ? 1 : Math.Max(1, (int)Math.Ceiling(Math.Abs(angle.Value.Y - angle.Value.X) / 180));
                // Without an existing background or a subscriber, the element is dropped and this
                // method reports nothing.
                if (background != null && newElementLoadedHandler != null)
                {
                    // The range, angles and both pivots go into GaugeExtraData exactly as read,
                    // and any missing angle or pivot is left null.
                    newElementLoadedHandler(this, new newElementEventArgs(ElementType.GAUGES, autoSelect, transparent, new GaugeExtraData(Name, group, location, source, background, range, angle, direction, rotation, needle, needleRotation, rotations)));
                }
            }
            finally
            {
                // Runs on every exit path, including exceptions from Parse or from the event
                // handler, so the thread does not keep en-GB after this call.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Writes the gauge: background, range and, with a needle, its image (name_NEEDLE.PNG),
        /// angles, direction, the pivot in the gauge and the pivot in the needle image.
        /// </summary>
        internal void SaveGauge(SaveElementArguments arguments)
        {
            // The cast requires arguments.item to be a Gauge; any other element throws
            // InvalidCastException.
            Gauge gauge = (Gauge)arguments.item;
            string name = ElementName(arguments);
            // Images are rendered before the .CFG is opened, and the relative path returned here
            // is what the background line records.
            string background = SaveElementImages(arguments);
            // The .CFG keeps the chosen file name but is created inside the element's folder, so
            // saving GAUGES\SPEEDO.CFG writes GAUGES\SPEEDO\SPEEDO.CFG.
            using (TextWriter writer = CreateElementFile(arguments, arguments.file.Name))
            {
                writer.WriteLine("name=" + name);
                writer.WriteLine("type=gauge");
                writer.WriteLine("background=" + background);
                // The R format writes each double so that parsing it back gives the same value.
                writer.WriteLine(string.Format("range={0:R},{1:R}", gauge.Minimum, gauge.Maximum));
                Needle needle = gauge.MainNeedle;
                // A gauge without a main needle writes no needle, angle, direction or pivot lines,
                // so LoadGauge keeps those values null and uses a rotation count of 1.
                if (needle != null)
                {
                    // The needle image is rendered at its original size into the same PNGIMAGES
                    // folder as the background.
                    RenderImage(needle.BackgroundImage, needle, RenderSize.KeepOriginalSize, Path.Combine(ElementDirectory(arguments), "PNGIMAGES", name + "_NEEDLE.PNG"));
                    writer.WriteLine("needle=" + RelativeDirectory(arguments) + "/PNGIMAGES/" + name + "_NEEDLE.PNG");
                    // LoadGauge reads these back as the X (minimum) and Y (maximum) of a point,
                    // and their difference sets the rotation count.
                    writer.WriteLine(string.Format("angle={0},{1}", needle.MinimumAngle, needle.MaximumAngle));
                    writer.WriteLine("rotationdirection=" + needle.RotationDirection);
                    // The pivot in gauge coordinates is the needle's left and top plus its pivot
                    // inside the needle image; for example, a needle at left 40 with pivot X 10
                    // writes 50.
                    writer.WriteLine(string.Format("rotationpoint={0:R},{1:R}", DataLinkedElement.GetLeft(needle) + needle.RotationPoint.X, DataLinkedElement.GetTop(needle) + needle.RotationPoint.Y));
                    // The pivot relative to the needle image alone, which is read back as
                    // NEEDLEROTATIONPOINT.
                    writer.WriteLine(string.Format("needlerotationpoint={0:R},{1:R}", needle.RotationPoint.X, needle.RotationPoint.Y));
                }
                // bool.ToString writes True or False, and bool.Parse in the loaders accepts both.
                writer.WriteLine("#transparent=" + gauge.Properties.IsTransparent);
                // Written with the leading '#' that the loader's #SOURCE= key test includes.
                writer.WriteLine("#source=" + SharedSaveRoutines.GetSourceString(gauge, "SavingElement"));
            }
        }

        #endregion

        #region Static image and static label

        /// <summary>
        /// Loads a static image .CFG whose paths are relative to rootDir.
        /// </summary>
        internal void LoadStaticImage(FileInfo cfgFile, string rootDir, Point location)
        {
            // The file is closed when the delegated load returns; the element gets an empty group
            // and is selected.
            using (TextReader reader = new StreamReader(cfgFile.FullName))
            {
                LoadStaticImage(reader, rootDir, Path.GetFileNameWithoutExtension(cfgFile.Name), location, string.Empty, true);
            }
        }

        /// <summary>
        /// Reads a static image .CFG and raises newElementLoaded with a StaticImageExtraData.
        /// </summary>
        internal void LoadStaticImage(TextReader reader, string RootDir, string Name, Point location, string group, bool autoSelect)
        {
            string line;
            string[] values = new string[0];
            Uri background = null;
            bool transparent = false;
            // Only the background and transparency are read; every other line, including the name
            // and type lines that SaveStaticImage writes, is ignored.
            while ((line = reader.ReadLine()) != null)
            {
                if (splitCommaText(line, "BACKGROUND=", ref values, 1)) background = ExistingFile(RootDir, values[0]);
                else if (splitCommaText(line, "#TRANSPARENT=", ref values, 1)) transparent = bool.Parse(values[0]);
            }
            // No culture switch is made here, as only a path and a bool are parsed.
            if (background != null && newElementLoadedHandler != null)
            {
                // The transparency goes into the event arguments, not into StaticImageExtraData.
                newElementLoadedHandler(this, new newElementEventArgs(ElementType.STATICIMAGES, autoSelect, transparent, new StaticImageExtraData(Name, group, location, background)));
            }
        }

        /// <summary>
        /// Writes the static image: its background and transparency.
        /// </summary>
        internal void SaveStaticImage(SaveElementArguments arguments)
        {
            // SaveElementImages also writes the thumbnail when arguments.saveThumbnail is set.
            string background = SaveElementImages(arguments);
            using (TextWriter writer = CreateElementFile(arguments, arguments.file.Name))
            {
                writer.WriteLine("name=" + ElementName(arguments));
                writer.WriteLine("type=staticimage");
                writer.WriteLine("background=" + background);
                // arguments.item is used without a cast, because only the Properties of
                // DataLinkedElement are needed.
                writer.WriteLine("#transparent=" + arguments.item.Properties.IsTransparent);
            }
        }

        /// <summary>
        /// Loads a static label .CFG whose paths are relative to rootDir.
        /// </summary>
        internal void LoadStaticLabel(FileInfo cfgFile, string rootDir, Point location)
        {
            // Hands on to the reader overload with an empty group and autoSelect true; the using
            // block closes the file afterwards.
            using (TextReader reader = new StreamReader(cfgFile.FullName))
            {
                LoadStaticLabel(reader, rootDir, Path.GetFileNameWithoutExtension(cfgFile.Name), location, string.Empty, true);
            }
        }

        /// <summary>
        /// Reads a static label .CFG and raises newElementLoaded with a StaticLabelExtraData; the font
        /// family is required.
        /// </summary>
        internal void LoadStaticLabel(TextReader reader, string RootDir, string Name, Point location, string group, bool autoSelect)
        {
            // Unlike LoadStaticImage, this loader switches the culture, because the font size is
            // parsed as a double.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                string line;
                string[] values = new string[0];
                Uri background = null;
                // Defaults for lines the file lacks: empty text, size 12, regular style and white
                // text.
                string text = string.Empty;
                // Stays null unless a #FONTFAMILY line exists; without one the label is not
                // raised.
                FontFamily fontFamily = null;
                double fontSize = 12;
                bool bold = false, italic = false, transparent = false;
                Color colour = Colors.White;
                // The same key loop as the gauge: upper-case tests against the lower-case '#' keys
                // that SaveStaticLabel writes, with later lines overwriting earlier ones.
                while ((line = reader.ReadLine()) != null)
                {
                    if (splitCommaText(line, "BACKGROUND=", ref values, 1)) background = ExistingFile(RootDir, values[0]);
                    else if (splitCommaText(line, "TEXT=", ref values, 1)) text = values[0];
                    else if (splitCommaText(line, "#FONTFAMILY=", ref values, 1)) fontFamily = new FontFamily(values[0]);
                    else if (splitCommaText(line, "#BOLD=", ref values, 1)) bold = bool.Parse(values[0]);
                    else if (splitCommaText(line, "#ITALIC=", ref values, 1)) italic = bool.Parse(values[0]);
                    else if (splitCommaText(line, "#FONTSIZE=", ref values, 1)) fontSize = double.Parse(values[0]);
                    else if (splitCommaText(line, "#COLOUR=", ref values, 4)) colour = ParseColour(values);
                    else if (splitCommaText(line, "#TRANSPARENT=", ref values, 1)) transparent = bool.Parse(values[0]);
                }
                // A label needs both an existing background and a font family; if either is
                // missing, the label is dropped without notice.
                if (background != null && fontFamily != null && newElementLoadedHandler != null)
                {
                    // Bold and italic travel as flags, and the colour goes in as ParseColour
                    // returned it.
                    newElementLoadedHandler(this, new newElementEventArgs(ElementType.STATICLABELS, autoSelect, transparent, new StaticLabelExtraData(Name, group, location, background, text, fontFamily, fontSize, bold, italic, colour)));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Writes the static label: background, text, font, style, size, colour and transparency.
        /// </summary>
        internal void SaveStaticLabel(SaveElementArguments arguments)
        {
            StaticLabel label = (StaticLabel)arguments.item;
            string background = SaveElementImages(arguments);
            using (TextWriter writer = CreateElementFile(arguments, arguments.file.Name))
            {
                writer.WriteLine("name=" + ElementName(arguments));
                writer.WriteLine("type=staticlabel");
                writer.WriteLine("background=" + background);
                writer.WriteLine("text=" + label.DisplayString);
                writer.WriteLine("#fontfamily=" + label.Font.Source);
                writer.WriteLine("#bold=" + label.IsBold);
                writer.WriteLine("#italic=" + label.IsItalic);
                // Round-trip format, so the size reads back as the same double under en-GB.
                writer.WriteLine("#fontsize=" + label.SizeOfFont.ToString("R"));
                // Written as R,G,B,A to match the order ParseColour reads.
                writer.WriteLine("#colour=" + ColourText(label.Colour));
                writer.WriteLine("#transparent=" + label.Properties.IsTransparent);
            }
        }

        #endregion

        #region Track map

        /// <summary>
        /// Loads a track map .CFG stored as &lt;root&gt;\TRACKMAPS\name\name.CFG.
        /// </summary>
        internal void LoadTrackMap(FileInfo cfgFile, Point location)
        {
            using (TextReader reader = new StreamReader(cfgFile.FullName))
            {
                // The root is three levels up from the .CFG: the folder of name.CFG is name, its
                // parent is TRACKMAPS, and that folder's parent is the root; the trailing
                // backslash is needed because ExistingFile joins root and path with no separator.
                LoadTrackMap(reader, cfgFile.Directory.Parent.Parent.FullName + @"\", Path.GetFileNameWithoutExtension(cfgFile.Name), location, string.Empty, string.Empty, true);
            }
        }

        /// <summary>
        /// Reads a track map .CFG (format as SaveTrackMap writes it) and raises newElementLoaded with a
        /// TrackMapExtraData.
        /// </summary>
        internal void LoadTrackMap(TextReader reader, string RootDir, string Name, Point location, string group, string source, bool autoSelect)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                string line;
                string[] values = new string[0];
                Uri background = null, positionImage = null;
                // A default basePoint is kept when the file has no BASEPOINT line, which
                // SaveTrackMap leaves out for a map without one.
                basePoint basepoint = new basePoint();
                Size size = new Size();
                // Defaults: orange track and outline, outline shown at width 2, splits shown, and
                // make-transparent off.
                Color colour = Colors.Orange, outlineColour = Colors.Orange;
                bool outlineVisible = true, makeTransparent = false, showSplits = true, transparent = false;
                uint outlineWidth = 2;
                Point trackSize = new Point();
                // POINT lines are collected in file order, which is the order in which
                // SaveTrackMap wrote positionInMetres.
                List<Point> points = new List<Point>();
                // Keys are tested in the order shown, and each line sets at most one value.
                while ((line = reader.ReadLine()) != null)
                {
                    if (splitCommaText(line, "POINT=", ref values, 2)) points.Add(ParsePoint(values));
                    else if (splitCommaText(line, "BACKGROUND=", ref values, 1)) background = ExistingFile(RootDir, values[0]);
                    else if (splitCommaText(line, "FOREGROUND=", ref values, 1)) positionImage = ExistingFile(RootDir, values[0]);
                    else if (splitCommaText(line, "SIZE=", ref values, 2)) size = new Size(double.Parse(values[0]), double.Parse(values[1]));
                    else if (splitCommaText(line, "COLOUR=", ref values, 4)) colour = ParseColour(values);
                    else if (splitCommaText(line, "OUTLINECOLOUR=", ref values, 4)) outlineColour = ParseColour(values);
                    else if (splitCommaText(line, "OUTLINEVISIBLE=", ref values, 1)) outlineVisible = bool.Parse(values[0]);
                    else if (splitCommaText(line, "OUTLINEWIDTH=", ref values, 1)) outlineWidth = uint.Parse(values[0]);
                    else if (splitCommaText(line, "MAKETRANSPARENT=", ref values, 1)) makeTransparent = bool.Parse(values[0]);
                    else if (splitCommaText(line, "SHOWSPLITS=", ref values, 1)) showSplits = bool.Parse(values[0]);
                    else if (splitCommaText(line, "BASEPOINT=", ref values, 3))
                    {
                        basepoint.LatitudeY = double.Parse(values[0]);
                        basepoint.LongitudeX = double.Parse(values[1]);
                        basepoint.LongRatio = double.Parse(values[2]);
                    }
                    else if (splitCommaText(line, "TRACKSIZE=", ref values, 2)) trackSize = ParsePoint(values);
                    else if (splitCommaText(line, "#TRANSPARENT=", ref values, 1)) transparent = bool.Parse(values[0]);
                    else if (splitCommaText(line, "#SOURCE=", ref values, 1) && !IsLoadingScene()) source = values[0];
                }
                if (background != null && newElementLoadedHandler != null)
                {
                    // ToArray gives the extra data its own array of the points collected in file
                    // order.
                    newElementLoadedHandler(this, new newElementEventArgs(ElementType.TRACKMAPS, autoSelect, transparent, new TrackMapExtraData(Name, group, background, positionImage, basepoint, location, size, source,
                        colour, outlineVisible, outlineColour, outlineWidth, makeTransparent, showSplits, trackSize, points.ToArray())));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Writes the track map: its track image, position indicator (name_POSITION.PNG or
        /// "none"), size, colours, outline, base point, track size and every track point in metres.
        /// </summary>
        internal void SaveTrackMap(SaveElementArguments arguments)
        {
            TrackMap map = (TrackMap)arguments.item;
            string background = SaveElementImages(arguments);
            using (TextWriter writer = CreateElementFile(arguments, arguments.file.Name))
            {
                writer.WriteLine("name=" + ElementName(arguments));
                writer.WriteLine("type=trackmap");
                writer.WriteLine("background=" + background);
                // Writes the indicator image and returns its relative path, or the word none; on
                // load, ExistingFile(root, "none") finds no file unless one of that name sits in
                // the root, so the indicator comes back null.
                writer.WriteLine("foreground=" + SavePositionImage(arguments, map.PositionIndicator));
                // The element's size from Properties, read back under the SIZE key.
                writer.WriteLine(string.Format("size={0:R},{1:R}", map.Properties.Size.Width, map.Properties.Size.Height));
                writer.WriteLine("colour=" + ColourText(map.Colour));
                writer.WriteLine("outlinecolour=" + ColourText(map.OutlineColour));
                writer.WriteLine("outlinevisible=" + map.OutlineVisible);
                writer.WriteLine("outlinewidth=" + map.OutlineWidth);
                writer.WriteLine("maketransparent=" + map.MakeTransparent);
                writer.WriteLine("showsplits=" + map.ShowSplitPoints);
                // Without a base point no BASEPOINT line is written, and the loader keeps a
                // default basePoint.
                if (map.BasePoint != null)
                {
                    // Latitude first, then longitude and ratio, the same order the loader assigns
                    // them.
                    writer.WriteLine(string.Format("basepoint={0:R},{1:R},{2:R}", (double)map.BasePoint.LatitudeY, (double)map.BasePoint.LongitudeX, map.BasePoint.LongRatio));
                }
                // The track extent in metres, read back as a point.
                writer.WriteLine(string.Format("tracksize={0:R},{1:R}", map.TrackSizeInMetres.X, map.TrackSizeInMetres.Y));
                // A null point list writes no POINT lines and loads back as an empty array.
                if (map.positionInMetres != null)
                {
                    foreach (Point point in map.positionInMetres)
                    {
                        // One line per point, in R format, so positions read back exactly.
                        writer.WriteLine(string.Format("point={0:R},{1:R}", point.X, point.Y));
                    }
                }
                writer.WriteLine("#transparent=" + map.Properties.IsTransparent);
                writer.WriteLine("#source=" + SharedSaveRoutines.GetSourceString(map, "SavingElement"));
            }
        }

        #endregion

        #region Double bar graph

        /// <summary>
        /// Loads a double bar graph from the _LATACC (horizontal) and _LONGACC (vertical) files
        /// beside the .CFG given relative to rootDir; either may be missing.
        /// </summary>
        internal void LoadDoubleBarGraph(string rootDir, string relativePath, Point location)
        {
            // Root and relative path are joined with no separator added, as ExistingFile also
            // does.
            LoadDoubleBarGraph(rootDir, rootDir + relativePath, location, string.Empty, true);
        }

        /// <summary>
        /// Reads the axis files beside cfgFile (a full path) and raises newElementLoaded with a
        /// DoubleBarGraphExtraData when the background and at least one axis exist.
        /// </summary>
        internal void LoadDoubleBarGraph(string rootDir, string cfgFile, Point location, string group, bool autoSelect)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // en-GB also covers both axis files, because LoadBarAxis parses inside this try
                // block.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                // The name and stem come from the .CFG path alone; that file itself is never
                // opened, and only the axis files are read.
                string name = Path.GetFileNameWithoutExtension(cfgFile);
                // For C:\R\DBLBAR\G\G.CFG the stem is C:\R\DBLBAR\G\G, so the axes are read from
                // G_LATACC.CFG and G_LONGACC.CFG in the same folder.
                string stem = Path.Combine(Path.GetDirectoryName(cfgFile), name);
                Uri background = null;
                bool transparent = false;
                FillDirections verticalFill = FillDirections.TopToBottom;
                // background, transparent and verticalFill are shared by ref, so when both files
                // set them, the _LONGACC values, read second, win.
                DoubleBarData horizontal = LoadBarAxis(stem + "_LATACC.CFG", rootDir, name, ref background, ref transparent, ref verticalFill);
                DoubleBarData vertical = LoadBarAxis(stem + "_LONGACC.CFG", rootDir, name, ref background, ref transparent, ref verticalFill);
                // At least one axis must exist besides the background; a missing axis is passed
                // into the extra data as null.
                if (background != null && (horizontal != null || vertical != null) && newElementLoadedHandler != null)
                {
                    // The element's own source is empty because each axis carries its own; the
                    // vertical axis comes before the horizontal one in the constructor's
                    // arguments.
                    newElementLoadedHandler(this, new newElementEventArgs(ElementType.DBLBAR, autoSelect, transparent, new DoubleBarGraphExtraData(name, group, location, string.Empty, background, vertical, horizontal, verticalFill)));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Reads one axis file of a double bar graph (null when it does not exist); its source is
        /// always read from the file.
        /// </summary>
        private static DoubleBarData LoadBarAxis(string file, string rootDir, string name, ref Uri background, ref bool transparent, ref FillDirections verticalFill)
        {
            // A missing axis file is not an error and leaves every ref value untouched.
            if (!File.Exists(file))
            {
                return null;
            }
            string line, source = string.Empty;
            string[] values = new string[0];
            // Defaults for missing lines: range -2 to 2, white bars, the positive bar filling left
            // to right and the negative bar right to left.
            double minimum = -2, maximum = 2;
            Size positiveSize = new Size(), negativeSize = new Size();
            Point positiveLocation = new Point(), negativeLocation = new Point();
            Color positiveColour = Colors.White, negativeColour = Colors.White;
            FillDirections positiveFill = FillDirections.LeftToRight, negativeFill = FillDirections.RightToLeft;
            using (TextReader reader = new StreamReader(file))
            {
                while ((line = reader.ReadLine()) != null)
                {
                    // Each axis file repeats the background line, so the file read last decides
                    // it; a missing image in that file sets background back to null.
                    if (splitCommaText(line, "BACKGROUND=", ref values, 1)) background = ExistingFile(rootDir, values[0]);
                    else if (splitCommaText(line, "RANGE_MIN=", ref values, 1)) minimum = double.Parse(values[0]);
                    else if (splitCommaText(line, "RANGE_MAX=", ref values, 1)) maximum = double.Parse(values[0]);
                    else if (splitCommaText(line, "POSITIVESIZE=", ref values, 2)) positiveSize = new Size(double.Parse(values[0]), double.Parse(values[1]));
                    else if (splitCommaText(line, "POSITIVEPOSITION=", ref values, 2)) positiveLocation = ParsePoint(values);
                    else if (splitCommaText(line, "POSITIVECOLOUR=", ref values, 4)) positiveColour = ParseColour(values);
                    else if (splitCommaText(line, "POSITIVEFILL=", ref values, 1)) positiveFill = (FillDirections)Enum.Parse(typeof(FillDirections), values[0], true);
                    else if (splitCommaText(line, "NEGATIVESIZE=", ref values, 2)) negativeSize = new Size(double.Parse(values[0]), double.Parse(values[1]));
                    else if (splitCommaText(line, "NEGATIVEPOSITION=", ref values, 2)) negativeLocation = ParsePoint(values);
                    else if (splitCommaText(line, "NEGATIVECOLOUR=", ref values, 4)) negativeColour = ParseColour(values);
                    else if (splitCommaText(line, "NEGATIVEFILL=", ref values, 1)) negativeFill = (FillDirections)Enum.Parse(typeof(FillDirections), values[0], true);
                    else if (splitCommaText(line, "VERTICALFILL=", ref values, 1)) verticalFill = (FillDirections)Enum.Parse(typeof(FillDirections), values[0], true);
                    else if (splitCommaText(line, "#TRANSPARENT=", ref values, 1)) transparent = bool.Parse(values[0]);
                    else if (splitCommaText(line, "#SOURCE=", ref values, 1)) source = values[0];
                }
            }
            // Both bars are built with Colors.Transparent as their second colour, and the axis
            // takes the background as it stands after this file.
            return new DoubleBarData(name, source, background, minimum, maximum,
                new SingleBarData(positiveSize, positiveLocation, positiveColour, Colors.Transparent, positiveFill),
                new SingleBarData(negativeSize, negativeLocation, negativeColour, Colors.Transparent, negativeFill));
        }

        /// <summary>
        /// Writes one file per enabled axis: name_LATACC.CFG for the horizontal bar and
        /// name_LONGACC.CFG for the vertical bar, sharing one background.
        /// </summary>
        internal void SaveDoubleBarGraph(SaveElementArguments arguments)
        {
            DoubleBarGraph graph = (DoubleBarGraph)arguments.item;
            // The background is rendered once, and its path is shared by both axis files.
            string background = SaveElementImages(arguments);
            // The horizontal bar is saved under _LATACC and the vertical bar under _LONGACC, the
            // suffixes LoadDoubleBarGraph looks for.
            SaveBarAxis(arguments, graph, graph.HorizontalBar, "_LATACC", background);
            SaveBarAxis(arguments, graph, graph.VerticalBar, "_LONGACC", background);
        }

        /// <summary>
        /// Writes one axis file (range, both bars, the vertical fill direction, transparency and
        /// source); a disabled axis writes nothing.
        /// </summary>
        private static void SaveBarAxis(SaveElementArguments arguments, DoubleBarGraph graph, DoubleBar axis, string suffix, string background)
        {
            // A disabled axis writes no file here; the loader returns null for an axis whose file
            // is absent.
            if (!axis.IsElementEnabled)
            {
                return;
            }
            // The axis file sits in the element's folder as name plus suffix, for example
            // G_LATACC.CFG.
            using (TextWriter writer = CreateElementFile(arguments, ElementName(arguments) + suffix + ".CFG"))
            {
                writer.WriteLine("name=" + ElementName(arguments) + suffix);
                writer.WriteLine("type=dblbar");
                writer.WriteLine("background=" + background);
                writer.WriteLine("range_min=" + axis.Minimum.ToString("R"));
                writer.WriteLine("range_max=" + axis.Maximum.ToString("R"));
                // The prefixes give keys such as positivesize and negativefill, which LoadBarAxis
                // tests as POSITIVESIZE= and NEGATIVEFILL=.
                WriteBar(writer, "positive", axis.PositiveBar);
                WriteBar(writer, "negative", axis.NegativeBar);
                // The vertical fill is a graph-wide setting, but it is repeated in each axis file.
                writer.WriteLine("verticalfill=" + graph.VerticalFillDirection);
                writer.WriteLine("#transparent=" + graph.Properties.IsTransparent);
                // The axis source is taken from its positive bar.
                writer.WriteLine("#source=" + SharedSaveRoutines.GetSourceString(axis.PositiveBar, "SavingElement"));
            }
        }

        /// <summary>
        /// Writes a bar's size, position, colour and fill direction under keys starting with prefix.
        /// </summary>
        private static void WriteBar(TextWriter writer, string prefix, BarGraph bar)
        {
            // Size and position come from the bar's Properties, in R format so they read back
            // exactly.
            writer.WriteLine(string.Format("{0}size={1:R},{2:R}", prefix, bar.Properties.Size.Width, bar.Properties.Size.Height));
            writer.WriteLine(string.Format("{0}position={1:R},{2:R}", prefix, bar.Properties.Location.X, bar.Properties.Location.Y));
            writer.WriteLine(prefix + "colour=" + ColourText(bar.Colour));
            // The fill direction is written by its enum name, which LoadBarAxis parses ignoring
            // case.
            writer.WriteLine(prefix + "fill=" + bar.FillDirection);
        }

        #endregion

        #region G-plot

        /// <summary>
        /// Loads a G-plot .CFG whose paths are relative to rootDir.
        /// </summary>
        internal void LoadGPlot(FileInfo cfgFile, string rootDir, Point location)
        {
            using (TextReader reader = new StreamReader(cfgFile.FullName))
            {
                // Hands on an empty group and source; outside a scene load, a #SOURCE line in the
                // file replaces the empty source.
                LoadGPlot(reader, rootDir, Path.GetFileNameWithoutExtension(cfgFile.Name), location, string.Empty, string.Empty, true);
            }
        }

        /// <summary>
        /// Reads a G-plot .CFG (format as SaveGPlot writes it) and raises newElementLoaded with a
        /// GPlotExtraData.
        /// </summary>
        internal void LoadGPlot(TextReader reader, string RootDir, string Name, Point location, string group, string source, bool autoSelect)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                // ySource defaults to empty and is read from #YSOURCE whether or not a scene is
                // loading, while the X source follows the #SOURCE rule.
                string line, ySource = string.Empty;
                string[] values = new string[0];
                Uri background = null, positionIndicator = null;
                // Size stays null when the file has no SIZE line.
                Size? size = null;
                // Each range holds the minimum in X and the maximum in Y, and both default to -2
                // to 2.
                Point xRange = new Point(-2, 2), yRange = new Point(-2, 2);
                FillDirections horizontalFill = FillDirections.LeftToRight, verticalFill = FillDirections.TopToBottom;
                bool transparent = false;
                while ((line = reader.ReadLine()) != null)
                {
                    // The foreground line names the position indicator; the text none gives null
                    // unless a file of that name exists in the root.
                    if (splitCommaText(line, "BACKGROUND=", ref values, 1)) background = ExistingFile(RootDir, values[0]);
                    else if (splitCommaText(line, "FOREGROUND=", ref values, 1)) positionIndicator = ExistingFile(RootDir, values[0]);
                    else if (splitCommaText(line, "SIZE=", ref values, 2)) size = new Size(double.Parse(values[0]), double.Parse(values[1]));
                    else if (splitCommaText(line, "XRANGE=", ref values, 2)) xRange = ParsePoint(values);
                    else if (splitCommaText(line, "YRANGE=", ref values, 2)) yRange = ParsePoint(values);
                    else if (splitCommaText(line, "HORIZONTALFILL=", ref values, 1)) horizontalFill = (FillDirections)Enum.Parse(typeof(FillDirections), values[0], true);
                    else if (splitCommaText(line, "VERTICALFILL=", ref values, 1)) verticalFill = (FillDirections)Enum.Parse(typeof(FillDirections), values[0], true);
                    else if (splitCommaText(line, "#TRANSPARENT=", ref values, 1)) transparent = bool.Parse(values[0]);
                    else if (splitCommaText(line, "#YSOURCE=", ref values, 1)) ySource = values[0];
                    else if (splitCommaText(line, "#SOURCE=", ref values, 1) && !IsLoadingScene()) source = values[0];
                }
                if (background != null && newElementLoadedHandler != null)
                {
                    // The point pairs are unpacked into separate minimum and maximum arguments for
                    // each axis.
                    newElementLoadedHandler(this, new newElementEventArgs(ElementType.GPLOT, autoSelect, transparent, new GPlotExtraData(Name, group, location, size, background,
                        xRange.X, xRange.Y, yRange.X, yRange.Y, positionIndicator, source, ySource, horizontalFill, verticalFill)));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Writes the G-plot: background, position indicator, size, axis ranges, fill directions
        /// and the X (#source) and Y (#ysource) sources.
        /// </summary>
        internal void SaveGPlot(SaveElementArguments arguments)
        {
            GPlot plot = (GPlot)arguments.item;
            // A throwaway ValueText carries the Y parameter type and source, so GetSourceString
            // formats the Y source the same way as the X source taken from the plot itself.
            ValueText ySource = new ValueText(false, false);
            ySource.ElementParameterType = plot.YElementParameterType;
            ySource.SelectedSource = plot.SelectedYSource;
            // Rendering happens before the file is opened, as for every element with a background.
            string background = SaveElementImages(arguments);
            using (TextWriter writer = CreateElementFile(arguments, arguments.file.Name))
            {
                writer.WriteLine("name=" + ElementName(arguments));
                writer.WriteLine("type=gplot");
                writer.WriteLine("background=" + background);
                // The position indicator is written as name_POSITION.PNG, or as none when the plot
                // has no indicator.
                writer.WriteLine("foreground=" + SavePositionImage(arguments, plot.PositionIndicator));
                writer.WriteLine(string.Format("size={0:R},{1:R}", plot.Properties.Size.Width, plot.Properties.Size.Height));
                // Each range is written as minimum,maximum and read back as the X and Y of a
                // point.
                writer.WriteLine(string.Format("xrange={0:R},{1:R}", plot.XMinimum, plot.XMaximum));
                writer.WriteLine(string.Format("yrange={0:R},{1:R}", plot.YMinimum, plot.YMaximum));
                writer.WriteLine("horizontalfill=" + plot.HorizontalFillDirection);
                writer.WriteLine("verticalfill=" + plot.VerticalFillDirection);
                writer.WriteLine("#transparent=" + plot.Properties.IsTransparent);
                writer.WriteLine("#source=" + SharedSaveRoutines.GetSourceString(plot, "SavingElement"));
                writer.WriteLine("#ysource=" + SharedSaveRoutines.GetSourceString(ySource, "SavingElement"));
            }
        }

        #endregion

        #region Value text, single bar graph and simple shape (their loaders are in the other files of this class)

        /// <summary>
        /// Writes the value text as LoadValueText reads it: name.CFG with background, secondary
        /// display (EVENT), justification, source (DEFAULTTYPE, where LoadValueText keeps only the
        /// first word, so the source's spaces are written as '|', which LoadExtraData reads back)
        /// and the name of name_FONT.CFG, which holds the number format, font and display formats.
        /// </summary>
        internal void SaveValueText(SaveElementArguments arguments)
        {
            ValueText text = (ValueText)arguments.item;
            string name = ElementName(arguments);
            string background = SaveElementImages(arguments);
            using (TextWriter writer = CreateElementFile(arguments, arguments.file.Name))
            {
                writer.WriteLine("name=" + name);
                writer.WriteLine("type=text");
                writer.WriteLine("background=" + background);
                // Spaces become '|' so the source survives as one word; a source "A B" is written
                // as A|B.
                writer.WriteLine("defaulttype=" + SharedSaveRoutines.GetSourceString(text, "SavingElement").Replace(' ', '|'));
                // An enabled secondary display writes the trigger, the timeout in ms and the
                // display name separated by spaces, so a timeout of 2000 becomes the middle word
                // 2000; a disabled one writes event=NONE.
                writer.WriteLine(text.SecondaryDisplay.IsEnabled
                    ? string.Format("event={0} {1} {2}", text.SecondaryDisplay.TriggerEvent, text.SecondaryDisplay.DisplayTimeoutmS, SharedSaveRoutines.LapTimingDisplayName(text.SecondaryDisplay.TriggerDisplay))
                    : "event=NONE");
                // Every alignment other than Left is written as RIGHT.
                writer.WriteLine("justify=" + (text.Align == PadSides.Left ? "LEFT" : "RIGHT"));
                // Only the font file's name is recorded, without a folder; the file is created in
                // the same element folder below.
                writer.WriteLine("fontconfig=" + name + "_FONT.CFG");
            }
            using (TextWriter writer = CreateElementFile(arguments, name + "_FONT.CFG"))
            {
                // Booleans are written as True or False, and counts as plain integers.
                writer.WriteLine("signed=" + text.IsAlwaysSigned);
                writer.WriteLine("integerplaces=" + text.IntegerPlaces);
                writer.WriteLine("decimalplaces=" + text.DecimalPlaces);
                // Any pad character other than Space is written as ZERO.
                writer.WriteLine("padcharacter=" + (text.PadCharacter == PadCharacters.Space ? "SPACE" : "ZERO"));
                writer.WriteLine("fontfamily=" + text.Font.Source);
                writer.WriteLine("bold=" + text.IsBold);
                writer.WriteLine("italic=" + text.IsItalic);
                writer.WriteLine("monospaced=" + text.IsMonospaced);
                writer.WriteLine("fontsize=" + text.SizeOfFont.ToString("R"));
                writer.WriteLine("colour=" + ColourText(text.Colour));
                // Enum values become fixed texts through the tables at the top of the class, so
                // each enum value needs an entry at its index.
                writer.WriteLine("latlongformat=" + LatLongFormatTexts[(int)text.LatLongFormat]);
                writer.WriteLine("timeformat=" + TimeFormatTexts[(int)text.TimeFormat]);
                // The GPS time format is always written as HH:MM:SS, whatever the element holds.
                writer.WriteLine("gpstimeformat=HH:MM:SS");
                writer.WriteLine("gpsdateformat=" + GPSDateFormatTexts[(int)text.GPSDateFormat]);
            }
        }

        /// <summary>
        /// Writes the single bar graph as LoadSingleBarGraph reads it, with its marker in
        /// name_MARKER.CFG (see SaveMarker).
        /// </summary>
        internal void SaveSingleBarGraph(SaveElementArguments arguments)
        {
            SingleBarGraph graph = (SingleBarGraph)arguments.item;
            string name = ElementName(arguments);
            string background = SaveElementImages(arguments);
            using (TextWriter writer = CreateElementFile(arguments, arguments.file.Name))
            {
                writer.WriteLine("name=" + name);
                writer.WriteLine("type=bar");
                writer.WriteLine("background=" + background);
                writer.WriteLine("range_min=" + graph.Minimum.ToString("R"));
                writer.WriteLine("range_max=" + graph.Maximum.ToString("R"));
                // Width and height go on separate lines here, unlike the size pairs in the other
                // element files.
                writer.WriteLine("width=" + graph.Bar.Properties.Size.Width.ToString("R"));
                writer.WriteLine("height=" + graph.Bar.Properties.Size.Height.ToString("R"));
                // The bar's offset inside the graph, taken from its Properties location.
                writer.WriteLine(string.Format("positionoffset={0:R},{1:R}", graph.Bar.Properties.Location.X, graph.Bar.Properties.Location.Y));
                writer.WriteLine("colour=" + ColourText(graph.Bar.Colour));
                // The int value of FillDirection indexes the four bar type names, so the enum's
                // first four values must follow that order; a higher value throws
                // IndexOutOfRangeException.
                writer.WriteLine("bartype=" + new[] { "LEFT_RIGHT", "RIGHT_LEFT", "UP_DOWN", "DOWN_UP" }[(int)graph.Bar.FillDirection]);
                // The marker file and its gaugemarker line exist only when the graph has a
                // position marker.
                if (graph.PositionMarker != null)
                {
                    // SaveMarker writes the marker into the element's folder as name_MARKER.CFG.
                    SaveMarker(graph, new FileInfo(Path.Combine(ElementDirectory(arguments), name + "_MARKER.CFG")));
                    writer.WriteLine("gaugemarker=" + RelativeDirectory(arguments) + "/" + name + "_MARKER.CFG");
                }
                // drawbar records whether the bar itself is enabled.
                writer.WriteLine("drawbar=" + graph.Bar.IsElementEnabled);
                // This file writes transparent without the leading '#' that the other element
                // types use.
                writer.WriteLine("transparent=" + graph.Properties.IsTransparent);
                // The source is taken from the bar, not from the graph.
                writer.WriteLine("#source=" + SharedSaveRoutines.GetSourceString(graph.Bar, "SavingElement"));
            }
        }

        /// <summary>
        /// Writes the simple shape as LoadSimpleShape reads it.
        /// </summary>
        internal void SaveSimpleShape(SaveElementArguments arguments)
        {
            SimpleShape shape = (SimpleShape)arguments.item;
            // A simple shape has no background image, so the only image rendered is the thumbnail,
            // when one is asked for, taken from the shape's container.
            if (arguments.saveThumbnail)
            {
                // The thumbnail path matches the one SaveElementImages uses for the other
                // elements.
                RenderImage(shape.Container, shape, RenderSize.CreateThumbNail, Path.Combine(ElementDirectory(arguments), ElementName(arguments) + "_THUMBNAIL.PNG"));
            }
            using (TextWriter writer = CreateElementFile(arguments, arguments.file.Name))
            {
                writer.WriteLine("name=" + ElementName(arguments));
                writer.WriteLine("type=simpleshape");
                // Every shape key carries the '#' prefix, and no background line is written.
                writer.WriteLine("#colour=" + ColourText(shape.Colour));
                writer.WriteLine("#shape=" + shape.Shape);
                writer.WriteLine(string.Format("#size={0:R},{1:R}", shape.Properties.Size.Width, shape.Properties.Size.Height));
                writer.WriteLine("#rotation=" + shape.AngleOfRotation);
                writer.WriteLine("#linethickness=" + shape.LineThickness.ToString("R"));
                writer.WriteLine("#linedirection=" + shape.LineDirection);
            }
        }

        #endregion

        #region CAN.CFG signals

        /// <summary>
        /// Writes a CAN input (newFullCAN, only when valid and not logged raw) or a module input
        /// (MIM01Channel) as SIGNAL=index followed by its frame position, scaling, range, name and
        /// units, one "KEY=value" line each. Signals are separated by a blank line: first is false
        /// for the first signal of a section and set true once one is written. Lines written after
        /// this (CONTROL=EVENT=...) belong to the signal.
        /// </summary>
        private void WriteCanSignal(ref bool first, StreamWriter canFile, object signal, int index)
        {
            // At most one of can and channel is non-null.
            newFullCAN can = signal as newFullCAN;
            MIM01Channel channel = signal as MIM01Channel;
            // An invalid CAN input is skipped here, and so is one logged raw, which
            // WriteRawCanSignal writes instead; neither changes first.
            if (can != null && (!can.IsValid || can.LogRawCan))
            {
                return;
            }
            // first being true means an earlier signal was written, so a blank line separates it
            // from this one; the first signal of a section gets no blank line.
            if (first)
            {
                canFile.WriteLine();
            }
            first = true;
            // The index is written exactly as the caller numbers it.
            canFile.WriteLine("SIGNAL=" + index.ToString());
            if (can != null)
            {
                // X8 pads the identifier to eight hex digits, so 0x1A3 is written as
                // ID=0x000001A3.
                canFile.WriteLine("ID=0x" + can.Identifier.ToString("X8"));
                canFile.WriteLine("IDFORMAT=" + can.IdFormat);
                canFile.WriteLine("STARTBIT=" + can.StartBit);
                canFile.WriteLine("LENGTH=" + can.Length);
                canFile.WriteLine("ENDIAN=" + can.Endian);
                canFile.WriteLine("FORMAT=" + can.DataFormat);
                canFile.WriteLine("SCALE=" + can.Scale);
                canFile.WriteLine("OFFSET=" + can.Offset);
                canFile.WriteLine("MIN=" + can.Minimum);
                canFile.WriteLine("MAX=" + can.Maximum);
                canFile.WriteLine("NAME=" + can.Name);
                canFile.WriteLine("UNITS=" + can.Units);
            }
            else
            {
                // Any signal that is not a newFullCAN reaches this branch, so the caller must pass
                // an MIM01Channel here, or channel is null.
                canFile.WriteLine("CHANNEL=" + channel.ChannelDescription);
                canFile.WriteLine("SCALE=" + channel.Scale);
                canFile.WriteLine("OFFSET=" + channel.Offset);
                canFile.WriteLine("MIN=" + channel.Minimum);
                canFile.WriteLine("MAX=" + channel.Maximum);
                canFile.WriteLine("NAME=" + channel.Name);
                canFile.WriteLine("UNITS=" + channel.Units);
            }
        }

        /// <summary>
        /// Writes a CAN input logged raw (only when valid) as SLOT=index with its identifier and
        /// identifier format, separated from the previous slot by a blank line as in WriteCanSignal.
        /// </summary>
        private void WriteRawCanSignal(ref bool first, StreamWriter canFile, newFullCAN signal, int index)
        {
            // Only valid inputs logged raw are written; the rest are left to WriteCanSignal or
            // skipped, and first is left unchanged.
            if (!signal.IsValid || !signal.LogRawCan)
            {
                return;
            }
            if (first)
            {
                canFile.WriteLine();
            }
            first = true;
            // A raw slot records only the identifier and its format, with no scaling or range.
            canFile.WriteLine("SLOT=" + index.ToString());
            canFile.WriteLine("ID=0x" + signal.Identifier.ToString("X8"));
            canFile.WriteLine("IDFORMAT=" + signal.IdFormat);
        }

        #endregion

        #region Helpers

        private static string ElementName(SaveElementArguments arguments)
        {
            // For SPEEDO.CFG this gives SPEEDO; the same name also names the element folder and
            // its image files.
            return Path.GetFileNameWithoutExtension(arguments.file.Name);
        }

        /// <summary>
        /// The folder of the element's files: TYPE\name beside the given .CFG path.
        /// </summary>
        private static string ElementDirectory(SaveElementArguments arguments)
        {
            // For C:\R\GAUGES\SPEEDO.CFG this gives C:\R\GAUGES\SPEEDO.
            return Path.Combine(arguments.file.DirectoryName, ElementName(arguments));
        }

        /// <summary>
        /// The element's folder relative to the root, for example "GAUGES/SPEEDO".
        /// </summary>
        private static string RelativeDirectory(SaveElementArguments arguments)
        {
            // Only the name of the .CFG's parent folder is used, so the .CFG must sit directly in
            // a type folder under the root for the path to be relative to the root.
            return arguments.file.Directory.Name + "/" + ElementName(arguments);
        }

        /// <summary>
        /// Creates (or overwrites) a file in the element's folder.
        /// </summary>
        private static TextWriter CreateElementFile(SaveElementArguments arguments, string fileName)
        {
            // CreateDirectory does nothing when the folder already exists, so every file of an
            // element can call this.
            Directory.CreateDirectory(ElementDirectory(arguments));
            // FileMode.Create truncates an existing file; the caller owns the returned writer and
            // disposes of it with using.
            return new StreamWriter(File.Open(Path.Combine(ElementDirectory(arguments), fileName), FileMode.Create));
        }

        /// <summary>
        /// Renders the element's background image into PNGIMAGES\name.PNG and, when asked, the whole
        /// element into name_THUMBNAIL.PNG; returns the background's path relative to the root.
        /// </summary>
        private static string SaveElementImages(SaveElementArguments arguments)
        {
            DataLinkedElement item = arguments.item;
            string name = ElementName(arguments);
            // The background is always rendered at its original size, whether or not a thumbnail
            // is asked for.
            RenderImage(item.BackgroundImage, item, RenderSize.KeepOriginalSize, Path.Combine(ElementDirectory(arguments), "PNGIMAGES", name + ".PNG"));
            if (arguments.saveThumbnail)
            {
                // The thumbnail is rendered from the element's container, not just from its
                // background.
                RenderImage(item.Container, item, RenderSize.CreateThumbNail, Path.Combine(ElementDirectory(arguments), name + "_THUMBNAIL.PNG"));
            }
            // The returned path uses '/' and has no leading separator, for example
            // GAUGES/SPEEDO/PNGIMAGES/SPEEDO.PNG, which the loaders join to their root.
            return RelativeDirectory(arguments) + "/PNGIMAGES/" + name + ".PNG";
        }

        /// <summary>
        /// Renders visual at its laid-out size, or at the element's size before it has been laid out.
        /// </summary>
        private static void RenderImage(FrameworkElement visual, DataLinkedElement item, RenderSize renderSize, string fileName)
        {
            // ActualWidth is 0 before layout, so the element's stored size is used instead; the
            // cast truncates, so 120.7 becomes 120.
            int width = (int)(visual.ActualWidth == 0 ? item.Properties.Size.Width : visual.ActualWidth);
            int height = (int)(visual.ActualHeight == 0 ? item.Properties.Size.Height : visual.ActualHeight);
            SharedSaveRoutines.RenderBackgroundImageOnUI(visual, width, height, renderSize, fileName);
        }

        /// <summary>
        /// Writes a position indicator image as PNGIMAGES\name_POSITION.PNG and returns its path
        /// relative to the root, or "none" without one.
        /// </summary>
        private static string SavePositionImage(SaveElementArguments arguments, Uri indicator)
        {
            if (indicator == null)
            {
                // The word none stands for no indicator in FOREGROUND lines.
                return "none";
            }
            // The indicator is saved as name_POSITION.PNG in the same PNGIMAGES folder as the
            // background.
            string fileName = ElementName(arguments) + "_POSITION.PNG";
            SaveImageAsPng(indicator, Path.Combine(ElementDirectory(arguments), "PNGIMAGES", fileName));
            return RelativeDirectory(arguments) + "/PNGIMAGES/" + fileName;
        }

        /// <summary>
        /// The file rootDir + path, or null when it does not exist.
        /// </summary>
        private static Uri ExistingFile(string rootDir, string path)
        {
            // rootDir and path are joined by plain concatenation, so rootDir needs its trailing
            // separator; a missing file gives null, which makes the loaders drop the element or
            // the image.
            return File.Exists(rootDir + path) ? new Uri(rootDir + path) : null;
        }

        private static Point ParsePoint(string[] values)
        {
            // Both entries must parse as doubles under the current culture, which the loaders that
            // call this set to en-GB.
            return new Point(double.Parse(values[0]), double.Parse(values[1]));
        }

        private static string ColourText(Color colour)
        {
            // Bytes in R,G,B,A order, for example 255,0,0,255 for opaque red.
            return string.Format("{0},{1},{2},{3}", colour.R, colour.G, colour.B, colour.A);
        }

        /// <summary>
        /// Reads R,G,B,A; opaque black becomes 2,2,2 because black marks transparent areas.
        /// </summary>
        private static Color ParseColour(string[] values)
        {
            // The file order is R,G,B,A but FromArgb takes alpha first, so values[3] comes first
            // here; a value over 255 makes byte.Parse throw.
            Color colour = Color.FromArgb(byte.Parse(values[3]), byte.Parse(values[0]), byte.Parse(values[1]), byte.Parse(values[2]));
            // For example 0,0,0,255 becomes 2,2,2,255, while 0,0,0,128 is returned unchanged
            // because only fully opaque black matches.
            return colour == Colors.Black ? Color.FromArgb(255, 2, 2, 2) : colour;
        }

        private static bool IsLoadingScene()
        {
            // Reads the LoadingScene flag of the SceneProperties kept in the application resources
            // under currentSceneProperties.
            return ((SceneProperties)Application.Current.Resources["currentSceneProperties"]).LoadingScene;
        }

        #endregion
    }
}
