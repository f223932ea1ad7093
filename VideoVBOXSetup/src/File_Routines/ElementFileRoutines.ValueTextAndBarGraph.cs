/*
 * Reads and writes the text config files behind scene elements, and checks a G-plot before it is
 * saved. SaveMarker renders a bar graph's marker image into a PNGIMAGES folder and writes a small
 * key=value marker file. LoadSingleBarGraph reads that file's background and #position lines back
 * through the GAUGEMARKER key. The loaders scan upper-cased lines for known keys and gather the
 * values into locals. Only when the required values were found and newElementLoadedHandler has a
 * subscriber do they raise it with a ValueTextExtraData or SingleBarGraphExtraData. SaveMarker and
 * both reader-based loaders switch the thread culture to en-GB for their run and restore the
 * earlier culture in a finally block, so numbers use a dot as decimal separator whatever the
 * user's settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using VideoVBOXSetup.Data_Linked_Elements;

namespace VideoVBOXSetup.File_Routines
{
    public partial class ElementFileRoutines
    {
        #region Static methods
        /// <summary>
        /// Runs every check without stopping at the first failure, so one message lists all
        /// problems at once. The checks are a missing background on a non-transparent plot, an X or
        /// Y range whose minimum is not below its maximum, a missing needle, and a missing X or Y
        /// source. For example, XMinimum 10 with XMaximum 10 fails. Returns true only when all
        /// checks pass; otherwise it selects the plot and shows the collected text, then returns
        /// false.
        /// </summary>
        private static bool IsGPlotOKToSave(GPlot gplot)
        {
            bool isOK = true;
            // The message starts with a heading line and a blank line, and each failed check then
            // appends one line taken from the application resources.
            StringBuilder gplotErrors = new StringBuilder();
            gplotErrors.AppendLine((string)Application.Current.Resources["SelectedGPlotIncorrect"]);
            gplotErrors.AppendLine();
            //transparency setting of false and background image not defined
            if (gplot.Properties.IsTransparent == false && gplot.Properties.BackgroundImageUri == null)
            {
                isOK = false;
                gplotErrors.AppendLine((string)Application.Current.Resources["NoBackgroundDefined"]);
            }
            //x axis min and x axis max not correct
            if (gplot.XMinimum >= gplot.XMaximum)
            {
                isOK = false;
                gplotErrors.AppendLine((string)Application.Current.Resources["XAxisRangeError"]);
            }
            //y axis min and y axis max not correct
            if (gplot.YMinimum >= gplot.YMaximum)
            {
                isOK = false;
                gplotErrors.AppendLine((string)Application.Current.Resources["YAxisRangeError"]);
            }
            //needle not defined
            if (gplot.PositionMarker == null)
            {
                isOK = false;
                gplotErrors.AppendLine((string)Application.Current.Resources["NoNeedleDefined"]);
            }
            //no x source
            if (string.IsNullOrEmpty(SharedSaveRoutines.GetSourceString(gplot, false, null)) == true)
            {
                isOK = false;
                gplotErrors.AppendLine((string)Application.Current.Resources["ElementXSourceError"]);
            }
            //no y source
            ValueText vt = new ValueText(false, false);
            vt.ElementParameterType = gplot.YElementParameterType;
            vt.SelectedSource = gplot.SelectedYSource;
            if (string.IsNullOrEmpty(SharedSaveRoutines.GetSourceString(vt, false, null)) == true)
            {
                isOK = false;
                gplotErrors.AppendLine((string)Application.Current.Resources["ElementYSourceError"]);
            }
            vt = null;
            if (isOK == false) //one or more of the above requirements not met
            {
                // Marks the plot as selected, both on the element and in the shared scene
                // properties, before the message box is shown.
                gplot.SelectItem();
                SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                currentSceneProperties.SelectedDataLinkedElement = gplot;
                InformationMessage infoBox = (InformationMessage)Application.Current.Resources["InformationMessage"];
                infoBox.ShowInformationMessage((string)Application.Current.Resources["Information"], gplotErrors.ToString());
            }
            return isOK;
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Writes the marker config for a bar graph's position marker to SaveFile and renders the
        /// marker image as a PNG beside it. Nothing at all is written when the marker's background
        /// Uri is not a file Uri. SaveFile must sit below a folder named BAR, because the
        /// background path written into the file is made relative from that segment.
        /// </summary>
        internal void SaveMarker(SingleBarGraph SingleBar, FileInfo SaveFile)
        {
            CultureInfo prevCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under en-GB the numbers formatted here match what the loaders parse, since they
                // switch to the same culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                // Shows a progress text on the shared scene properties while the marker is being
                // saved.
                currentSceneProperties.ProgressText = (string)Application.Current.Resources["SavingMarker"];
                FileInfo saveFile = null;
                // saveFile starts as the marker image's own local path and is only replaced when
                // that file cannot be found.
                saveFile = new FileInfo(SingleBar.PositionMarker.Properties.BackgroundImageUri.LocalPath);

                //if image is on the local file system
                if (SingleBar.PositionMarker.Properties.BackgroundImageUri.IsFile)
                {
                    //its possible for some parts to be sourced externally (VBOXTools or Scene Source), but the file is stored as a local file,
                    //reference is then to a local drive which will not exist for that user..
                    //as Marker background images were named differently in V1 and if the user has created a Marker in V1 then we need to build the filename
                    string filename = saveFile.Name.Remove(saveFile.Name.IndexOf(saveFile.Extension)) + ".PNG";
                    //if the source is correct then the file should exist, otherwise the file is sourced internally as the Uri references a file that does not exist
                    if (File.Exists(SingleBar.PositionMarker.Properties.BackgroundImageUri.LocalPath) == false)
                    {
                        //Assumption - point to the local disk, as its most likey the Marker was sourced or distorted in V1 which will mean its local, this may not always be the case
                        string localDirPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        // When the referenced image is missing, the same PNG name is looked for in
                        // a fixed graphicscfg\PNGIMAGES folder below the user's local application
                        // data.
                        localDirPath += "\\Melmevo\\VBHD\\OverwriteScene\\graphicscfg\\PNGIMAGES\\";
                        saveFile = new FileInfo(localDirPath + filename);
                    }
                    //Create Directory to save PNG file into
                    //save directory (as V1 is saved to the BAR directory opposed to a BAR/PNG directory
                    string savedirPath = SaveFile.DirectoryName + "\\PNGIMAGES";
                    //if png directory does not exist then create it
                    if (Directory.Exists(savedirPath) == false)
                    {
                        Directory.CreateDirectory(savedirPath);
                    }

                    // The output PNG name is taken from the Uri path, so it matches the
                    // background= line written below. The render goes through the image's
                    // Dispatcher.Invoke, which blocks until RenderBackgroundImageOnUI has run on
                    // the thread that owns the WPF element. The size is ActualWidth and
                    // ActualHeight rounded by adding 0.5 and truncating, so 63.6 becomes 64.
                    FileInfo markerFile = new FileInfo(SingleBar.PositionMarker.Properties.BackgroundImageUri.LocalPath);
                    //copy background image
                    SingleBar.PositionMarker.BackgroundImage.Dispatcher.Invoke(DispatcherPriority.Normal, new RenderBackgroundImageDelegate(SharedSaveRoutines.RenderBackgroundImageOnUI), SingleBar.PositionMarker.BackgroundImage, (int)(SingleBar.PositionMarker.BackgroundImage.ActualWidth + 0.5), (int)(SingleBar.PositionMarker.BackgroundImage.ActualHeight + 0.5), RenderSize.KeepOriginalSize, savedirPath + "\\" + markerFile.Name.Remove(markerFile.Name.IndexOf(markerFile.Extension)) + ".PNG");
                    //write out the marker file
                    using (TextWriter writer = new StreamWriter(SaveFile.FullName, false))
                    {
                        // Cuts the directory down so it starts at its \BAR\ segment, found
                        // case-insensitively; for X:\Scene\BAR\Speed this gives \BAR\Speed.
                        string gpl_saveFilePath = SaveFile.DirectoryName.Remove(0, SaveFile.DirectoryName.IndexOf("\\BAR\\", StringComparison.OrdinalIgnoreCase));
                        // Turns the separators into forward slashes and appends the image folder,
                        // so \BAR\Speed becomes /BAR/Speed/PNGIMAGES/.
                        string relativeDirectory = gpl_saveFilePath.Replace(@"\", "/") + "/PNGIMAGES/";

                        // Drops the leading slash, giving BAR/Speed/PNGIMAGES/, which the loaders
                        // append to their root directory when they read a background= line.
                        relativeDirectory = relativeDirectory.Remove(0, 1);

                        // The element name written to the file is the marker file name without its
                        // extension.
                        string mFile = SaveFile.Name.Remove(SaveFile.Name.IndexOf(SaveFile.Extension));

                        //********************************************************************
                        //************* WE ARE WRITING THE INFO TO THE FILE ******************
                        //********************************************************************
                        writer.WriteLine("name=" + mFile);
                        // The keys are written in lower case; the loaders upper-case every line
                        // before matching, so case does not matter when the file is read back.
                        writer.WriteLine("type=marker");
                        // With the example path above and an image named needle, this writes
                        // background=BAR/Speed/PNGIMAGES/needle.PNG.
                        writer.WriteLine(string.Format(@"background={0}{1}.PNG", relativeDirectory, markerFile.Name.Remove(markerFile.Name.IndexOf(markerFile.Extension))));
                        // The offset is the marker position measured from the corner of the bar
                        // where filling starts. Any fill direction not listed below leaves both
                        // offsets at zero.
                        double OffsetX = 0.0;
                        double OffsetY = 0.0;
                        switch (SingleBar.Bar.FillDirection)
                        {
                            // For left-to-right and top-to-bottom bars the origin is the bar's own
                            // location, its top-left corner. A marker at (120, 40) on a bar at
                            // (100, 30) gets offset 20,10.
                            case FillDirections.LeftToRight:
                            case FillDirections.TopToBottom:
                                OffsetX = SingleBar.PositionMarker.Properties.Location.X - SingleBar.Bar.Properties.Location.X;
                                OffsetY = SingleBar.PositionMarker.Properties.Location.Y - SingleBar.Bar.Properties.Location.Y;
                                break;
                            // Right-to-left bars fill from their right edge, so X is measured from
                            // location plus ActualWidth. A bar at X 100 that is 200 wide ends at
                            // 300, and a marker at X 280 gets an X offset of -20.
                            case FillDirections.RightToLeft:
                                OffsetX = SingleBar.PositionMarker.Properties.Location.X - (SingleBar.Bar.Properties.Location.X + SingleBar.Bar.ActualWidth);
                                OffsetY = SingleBar.PositionMarker.Properties.Location.Y - SingleBar.Bar.Properties.Location.Y;
                                break;
                            // Bottom-to-top bars fill from their bottom edge, so Y is measured
                            // from location plus ActualHeight, while X is measured from the left
                            // edge as before.
                            case FillDirections.BottomToTop:
                                OffsetX = SingleBar.PositionMarker.Properties.Location.X - SingleBar.Bar.Properties.Location.X;
                                OffsetY = SingleBar.PositionMarker.Properties.Location.Y - (SingleBar.Bar.Properties.Location.Y + SingleBar.Bar.ActualHeight);
                                break;
                        }
                        // Adding 0.5 and then rounding down gives the nearest integer, so -10.4
                        // becomes -10.
                        writer.WriteLine(string.Format("offset={0},{1}",
                                                        (int)Math.Floor(OffsetX + 0.5),
                                                        (int)Math.Floor(OffsetY + 0.5)));
                        // The absolute marker location is also written, under a key starting with
                        // #, and LoadSingleBarGraph reads it back as the marker position through
                        // the GAUGEMARKER link. Each coordinate is rounded by adding 0.5 and
                        // casting, so 120.6 becomes 121 and 40.2 becomes 40. The loader parses
                        // these with int.Parse, so they must stay whole numbers.
                        writer.WriteLine(string.Format("#position={0},{1}",
                                                        (int)(SingleBar.PositionMarker.Properties.Location.X + 0.5),
                                                        (int)(SingleBar.PositionMarker.Properties.Location.Y + 0.5)));
                    }
                }
            }
            finally
            {
                // Restores the caller's culture even when rendering or writing throws.
                Thread.CurrentThread.CurrentCulture = prevCulture;
            }
        }

        /// <summary>
        /// Reads a text readout config line by line. It fills in the font and number formatting
        /// from the linked *_FONT.CFG file and raises newElementLoaded with the result. No element
        /// is created unless the font size, font family, integer places and decimal places were
        /// all found and newElementLoaded has a subscriber.
        /// </summary>
        internal void LoadValueText(TextReader reader, string RootDir, string Name, Point location, string source, string group, bool autoSelect)
        {
            // The caller's culture is kept so the finally block can put it back. While parsing,
            // en-GB makes double.Parse read 12.5 as twelve and a half whatever the user's regional
            // settings.
            CultureInfo prevCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                string line;
                // writeValues is refilled by every key match and by the EVENT split, so each
                // branch reads it straight after it has been filled.
                string[] writeValues = new string[] { };
                Uri backgroundUri = null;
                // These are the defaults used when a key is absent: black fill, unsigned, zero
                // padding, right justification and the first listed format of each kind. Size,
                // font family and the two place counts start as null so the end of the method can
                // tell whether they were found.
                Color fillColour = Colors.Black;
                bool bold = false;
                bool italic = false;
                bool monospaced = false;
                double? size = null;
                FontFamily fontFamily = null;
                bool signed = false;
                uint? integerPlaces = null;
                uint? decimalPlaces = null;
                PadCharacters padCharacter = PadCharacters.Zero;
                PadSides justify = PadSides.Right;
                SecondaryDisplayOptions LapTimingSetup = new SecondaryDisplayOptions();
                GPSTimeFormats gpsTimeFormat = GPSTimeFormats.hhmmss;
                GPSDateFormats gpsDateFormat = GPSDateFormats.ddmmyy;
                LatLongFormats latLongFormat = LatLongFormats.DEGMINHEMI;
                TimeFormats timeFormat = TimeFormats.HOURMINSEC;
                while ((line = reader.ReadLine()) != null) //line is the raw string from the file
                {
                    // Upper-casing each line makes key matching case-insensitive, but it also
                    // upper-cases the values, which is why the format names below are compared in
                    // capitals.
                    line = line.ToUpper();
                    if (splitCommaText(line, @"BACKGROUND=", ref writeValues, 1))
                    {
                        // A background is only used when the file exists under RootDir; otherwise
                        // backgroundUri stays null and the readout is still created without one.
                        if (File.Exists(RootDir + writeValues[0]) == true)
                        {
                            backgroundUri = new Uri(RootDir + writeValues[0]);
                        }
                    }
                    else if (splitCommaText(line, "DEFAULTTYPE=", ref writeValues, 1))
                    {
                        // DEFAULTTYPE replaces the source passed in, keeping only the text before
                        // the first space, so SPEED KMH becomes SPEED.
                        source = writeValues[0];
                        if ((source.Contains(" ") == true))
                        {
                            source = source.Substring(0, source.IndexOf(' '));
                        }
                    }
                    else if (line.StartsWith("EVENT="))
                    {
                        // Strips the six-character EVENT= prefix. NONE turns lap timing off;
                        // anything else turns it on and is expected to have three space-separated
                        // parts: trigger event, display timeout in milliseconds and display
                        // choice. With any other count, lap timing stays enabled with its default
                        // values.
                        line = line.Remove(0, 6);
                        if (line == "NONE")
                        {
                            LapTimingSetup.IsEnabled = false;
                        }
                        else
                        {
                            LapTimingSetup.IsEnabled = true;
                            writeValues = line.Split(' ');
                            if (writeValues.Length == 3)
                            {
                                try
                                {
                                    // Enum.Parse ignores case because the line is already
                                    // upper-case. An unknown event name falls back to finishlap
                                    // instead of failing the load, whereas a timeout that is not a
                                    // whole number throws from uint.Parse.
                                    LapTimingSetup.TriggerEvent = (LapTimingTriggerEvents)Enum.Parse(typeof(LapTimingTriggerEvents), writeValues[0], true);
                                }
                                catch
                                {
                                    LapTimingSetup.TriggerEvent = LapTimingTriggerEvents.finishlap;
                                }
                                LapTimingSetup.DisplayTimeoutmS = uint.Parse(writeValues[1]);
                                LapTimingSetup.TriggerDisplay = SharedSaveRoutines.GetLapTimingDisplay(writeValues[2]);
                            }
                        }
                    }
                    else if (splitCommaText(line, "JUSTIFY=", ref writeValues, 1))
                    {
                        // Only LEFT gives left justification; any other value, including an
                        // unknown word, gives right.
                        switch (writeValues[0])
                        {
                            case "LEFT":
                                justify = PadSides.Left;
                                break;
                            default:
                                justify = PadSides.Right;
                                break;
                        }
                    }
                    else if (splitCommaText(line, @"FONTCONFIG=", ref writeValues, 1))
                    {
                        // The font file lives in a folder named after the config without its
                        // _FONT.CFG suffix, so SPEED_FONT.CFG is looked for at
                        // RootDir\TEXT\SPEED\SPEED_FONT.CFG. The value must contain _FONT.CFG for
                        // the Remove call to find its cut point.
                        if (File.Exists(RootDir + @"\TEXT\" + writeValues[0].Remove(writeValues[0].IndexOf("_FONT.CFG")) + @"\" + writeValues[0]) == true)
                        {
                            using (TextReader reader2 = new StreamReader(RootDir + @"\TEXT\" + writeValues[0].Remove(writeValues[0].IndexOf("_FONT.CFG")) + @"\" + writeValues[0]))
                            {
                                // This loop reuses line and leaves it null when done, but the
                                // outer while reads its own next line afterwards, so parsing of
                                // the main config carries on after the font file.
                                while ((line = reader2.ReadLine()) != null) //line is the raw string from the file
                                {
                                    // line keeps its original case for FONTFAMILY, while line2 is
                                    // the upper-cased copy used for key matching.
                                    string line2 = line.ToUpper();
                                    if (splitCommaText(line2, "SIGNED=", ref writeValues, 1))
                                    {
                                        // bool.Parse accepts TRUE and FALSE in capitals, so the
                                        // upper-cased value parses; any other text throws.
                                        signed = bool.Parse(writeValues[0]);
                                    }
                                    else if (splitCommaText(line2, "INTEGERPLACES=", ref writeValues, 1))
                                    {
                                        // INTEGERPLACES and DECIMALPLACES must be non-negative
                                        // whole numbers, because uint.Parse throws on a minus sign
                                        // or a decimal point.
                                        integerPlaces = uint.Parse(writeValues[0]);
                                    }
                                    else if (splitCommaText(line2, "DECIMALPLACES=", ref writeValues, 1))
                                    {
                                        decimalPlaces = uint.Parse(writeValues[0]);
                                    }
                                    else if (splitCommaText(line2, "PADCHARACTER=", ref writeValues, 1))
                                    {
                                        // SPACE is the only recognised pad character; any other
                                        // value leaves the zero default.
                                        switch (writeValues[0])
                                        {
                                            case "SPACE":
                                                padCharacter = PadCharacters.Space;
                                                break;
                                        }
                                    }
                                    else if (splitCommaText(line2, "FONTFAMILY=", ref writeValues, 1))
                                    {
                                        // The family name is taken from the original-case line by
                                        // dropping the 11-character FONTFAMILY= prefix, so the
                                        // name keeps its capitals. This relies on the key starting
                                        // the line.
                                        line = line.Remove(0, 11);
                                        fontFamily = new FontFamily(line);
                                    }
                                    else if (splitCommaText(line2, "BOLD=", ref writeValues, 1))
                                    {
                                        bold = bool.Parse(writeValues[0]);
                                    }
                                    else if (splitCommaText(line2, "ITALIC=", ref writeValues, 1))
                                    {
                                        italic = bool.Parse(writeValues[0]);
                                    }
                                    else if (splitCommaText(line2, "MONOSPACED=", ref writeValues, 1))
                                    {
                                        monospaced = bool.Parse(writeValues[0]);
                                    }
                                    else if (splitCommaText(line2, "FONTSIZE=", ref writeValues, 1))
                                    {
                                        size = double.Parse(writeValues[0]);
                                    }
                                    else if (splitCommaText(line2, "COLOUR=", ref writeValues, 4))
                                    {
                                        // The file lists red, green, blue and then alpha, while
                                        // Color.FromArgb takes alpha first, so COLOUR=255,0,0,255
                                        // is opaque red. Opaque pure black, COLOUR=0,0,0,255,
                                        // becomes ARGB 255,2,2,2; black with any other alpha is
                                        // kept.
                                        fillColour = Color.FromArgb(byte.Parse(writeValues[3]), byte.Parse(writeValues[0]), byte.Parse(writeValues[1]), byte.Parse(writeValues[2]));
                                        if (fillColour.A == 255 && fillColour.R == 0 && fillColour.G == 0 && fillColour.B == 0)
                                        {
                                            fillColour = Color.FromArgb(fillColour.A, 2, 2, 2); //set to 2,2,2 as black marks an area transparent
                                        }
                                    }
                                    else if (splitCommaText(line2, "LATLONGFORMAT=", ref writeValues, 1))
                                    {
                                        // The patterns are in capitals because the value was
                                        // upper-cased. The degree-minute forms with two or three
                                        // M's and a hemisphere both map to DEGMINHEMI. An unknown
                                        // pattern shows a message and leaves the earlier value in
                                        // place, DEGMINHEMI by default.
                                        switch (writeValues[0])
                                        {
                                            case @"DDDD.DDDDDDD°":
                                                latLongFormat = LatLongFormats.DEG;
                                                break;
                                            case @"DDDD.DDDDDDD°H":
                                                latLongFormat = LatLongFormats.DEGHEMI;
                                                break;
                                            case @"DDD°MM.MMMMM'":
                                                latLongFormat = LatLongFormats.DEGMIN;
                                                break;
                                            case @"DDD°MM.MMMMM'H":
                                            case @"DDD°MMM.MMMMM'H":
                                                latLongFormat = LatLongFormats.DEGMINHEMI;
                                                break;
                                            case @"DDD°MM'SSS.SSSS""":
                                                latLongFormat = LatLongFormats.DEGMINSEC;
                                                break;
                                            case @"DDD°MM'SSS.SSSS""H":
                                                latLongFormat = LatLongFormats.DEGMINSECHEMI;
                                                break;
                                            case @"MMMMM.MMMMM'":
                                                latLongFormat = LatLongFormats.MIN;
                                                break;
                                            case @"MMMM'SSS.SSSS""":
                                                latLongFormat = LatLongFormats.MINSEC;
                                                break;
                                            case @"MMMM'SSS.SSSS""H":
                                                latLongFormat = LatLongFormats.MINSECHEMI;
                                                break;
                                            default:
                                                InformationMessage infoBox = (InformationMessage)Application.Current.Resources["InformationMessage"];
                                                infoBox.ShowInformationMessage((string)Application.Current.Resources["Information"], @"LoadValueText - Unknown latlong format " + writeValues[0]);
                                                break;
                                        }
                                    }
                                    else if (splitCommaText(line2, @"TIMEFORMAT=", ref writeValues, 1))
                                    {
                                        // Three fixed patterns are recognised first; an unknown
                                        // one shows a message and keeps the previous format.
                                        switch (writeValues[0])
                                        {
                                            case @"HH:MM:SS.SS":
                                                timeFormat = TimeFormats.HOURMINSEC;
                                                break;
                                            case @"MM:SS.SS":
                                                timeFormat = TimeFormats.MINSEC;
                                                break;
                                            case @"SSSSS.SS":
                                                timeFormat = TimeFormats.SEC;
                                                break;
                                            default:
                                                {
                                                    InformationMessage infoBox = (InformationMessage)Application.Current.Resources["InformationMessage"];
                                                    infoBox.ShowInformationMessage((string)Application.Current.Resources["Information"], @"LoadValueText - Unknown time format " + writeValues[0]);
                                                    break;
                                                }
                                        }
                                        // The value is then compared with the upper-cased display
                                        // names of every TimeFormats member from the
                                        // resource-based converter. The first match sets the
                                        // format, overriding the switch above.
                                        var timeformats = Enumeration.Localization.ResourceEnumConverter.GetValues(typeof(TimeFormats));
                                        foreach (var format in timeformats)
                                        {
                                            if (format.Value.ToUpper() == writeValues[0])
                                            {
                                                timeFormat = (TimeFormats)format.Key;
                                                break;
                                            }
                                        }
                                    }
                                    else if (splitCommaText(line2, @"GPSTIMEFORMAT=", ref writeValues, 1))
                                    {
                                        // Only HH:MM:SS is recognised; other values show a message
                                        // and keep hhmmss.
                                        switch (writeValues[0])
                                        {
                                            case @"HH:MM:SS":
                                                gpsTimeFormat = GPSTimeFormats.hhmmss;
                                                break;
                                            default:
                                                {
                                                    InformationMessage infoBox = (InformationMessage)Application.Current.Resources["InformationMessage"];
                                                    infoBox.ShowInformationMessage((string)Application.Current.Resources["Information"], @"LoadValueText - Unknown gps time format " + writeValues[0]);
                                                    break;
                                                }
                                        }
                                    }
                                    else if (splitCommaText(line2, @"GPSDATEFORMAT=", ref writeValues, 1))
                                    {
                                        // Day-first and month-first forms are recognised, each
                                        // with a two- or four-digit year; others show a message
                                        // and keep the previous format, ddmmyy by default.
                                        switch (writeValues[0])
                                        {
                                            case @"DD/MM/YY":
                                                gpsDateFormat = GPSDateFormats.ddmmyy;
                                                break;
                                            case @"MM/DD/YY":
                                                gpsDateFormat = GPSDateFormats.mmddyy;
                                                break;
                                            case @"DD/MM/YYYY":
                                                gpsDateFormat = GPSDateFormats.ddmmyyyy;
                                                break;
                                            case @"MM/DD/YYYY":
                                                gpsDateFormat = GPSDateFormats.mmddyyyy;
                                                break;
                                            default:
                                                {
                                                    InformationMessage infoBox = (InformationMessage)Application.Current.Resources["InformationMessage"];
                                                    infoBox.ShowInformationMessage((string)Application.Current.Resources["Information"], @"LoadValueText - Unknown gps date format " + writeValues[0]);
                                                    break;
                                                }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A missing font file is reported and the load continues. Because the
                            // font keys then stay unset, no readout is raised unless a later
                            // FONTCONFIG line finds a font file.
                            InformationMessage infoBox = (InformationMessage)Application.Current.Resources["InformationMessage"];
                            infoBox.ShowInformationMessage((string)Application.Current.Resources["FileError"],
                                                           (string)Application.Current.Resources["UnableToLocateElementPNGFile"] +
                                                           Environment.NewLine + RootDir + @"\TEXT\" + writeValues[0].Remove(writeValues[0].IndexOf("_FONT.CFG")) + @"\" + writeValues[0]);
                        }
                    }
                }
                // The event carries the caller's Name and location and the source, which
                // DEFAULTTYPE may have replaced. The third argument is always false here, while
                // the bar loader passes its TRANSPARENT value in that place.
                if (size != null && fontFamily != null && integerPlaces != null && decimalPlaces != null && newElementLoadedHandler != null)
                {
                    newElementLoadedHandler(this, new newElementEventArgs(ElementType.TEXT, autoSelect, false, new ValueTextExtraData(Name, group, source, location, backgroundUri, fontFamily, size.Value, bold, italic, monospaced, fillColour, integerPlaces.Value, decimalPlaces.Value, padCharacter, justify, signed, latLongFormat, timeFormat, gpsTimeFormat, gpsDateFormat, LapTimingSetup)));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = prevCulture;
            }
        }

        /// <summary>
        /// Opens the file and loads it with the file name minus its extension as the element name,
        /// so SPEED.CFG gives SPEED. Source and group are empty and the element is selected
        /// automatically. The using block closes the reader whether loading returns or throws.
        /// </summary>
        internal void LoadValueText(FileInfo cfgFile, string rootDir, Point location)
        {
            using (TextReader reader = new StreamReader(cfgFile.FullName))
            {
                LoadValueText(reader, rootDir, cfgFile.Name.Remove(cfgFile.Name.IndexOf(cfgFile.Extension)), location, string.Empty, string.Empty, true);
            }
        }

        /// <summary>
        /// Reads a single bar graph config, including the gauge marker .cfg it links to, and raises
        /// newElementLoaded with the result. It needs the background, minimum and maximum range,
        /// width, height, position offset and colour. If any of them is missing, or
        /// newElementLoaded has no subscriber, nothing is raised.
        /// </summary>
        internal void LoadSingleBarGraph(TextReader reader, string RootDir, string Name, Point location, string group, string source, bool autoSelect)
        {
            // Saved so the finally block can restore it; en-GB keeps values such as RANGE_MIN=0.5
            // readable with a dot.
            CultureInfo prevCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                string line;
                string[] writeValues = new string[] { };
                // The required values are nullable so the end of the method can test what was
                // found. When their keys are absent, drawBar defaults to true, transparency to
                // false and the fill direction to left-to-right.
                Uri backgroundUri = null, markerUri = null;
                Point? markerLocation = null;
                bool drawBar = true;
                SingleBarData barData = null;
                Size? size = null;
                Point? bLocation = null;
                Color? fillColour = null;
                double? minRange = null, maxRange = null, height = null, width = null;
                string markerImagePath = string.Empty;
                bool transparent = false;
                FillDirections fillDirection = FillDirections.LeftToRight;
                while ((line = reader.ReadLine()) != null) //line is the raw string from the file
                {
                    line = line.ToUpper();

                    //split the string by the relevent tag, deciding not to do start with heading
                    //and if so, return the following section of the string into writeValue
                    if (splitCommaText(line, @"BACKGROUND=", ref writeValues, 1))
                    {
                        if (File.Exists(RootDir + writeValues[0]) == true)
                        {
                            // The bar's background is kept only when the file exists under
                            // RootDir, and without it no element is raised.
                            backgroundUri = new Uri(RootDir + writeValues[0]);
                        }
                    }
                    else if (splitCommaText(line, @"RANGE_MIN=", ref writeValues, 1))
                    {
                        //which ever first is intercepted should remain
                        if (minRange == null)
                        {
                            // A later RANGE_MIN line is ignored. A value that is not a number
                            // throws FormatException, which ends the load after the finally block
                            // restores the culture.
                            minRange = double.Parse(writeValues[0]);
                        }
                    }
                    else if (splitCommaText(line, @"RANGE_MAX=", ref writeValues, 1))
                    {
                        //which ever first is intercepted should remain
                        if (maxRange == null)
                        {
                            maxRange = double.Parse(writeValues[0]);
                        }
                    }
                    else if (splitCommaText(line, @"HEIGHT=", ref writeValues, 1))
                    {
                        // HEIGHT and WIDTH take the last value seen, unlike the two range keys.
                        height = double.Parse(writeValues[0]);
                    }
                    else if (splitCommaText(line, @"WIDTH=", ref writeValues, 1))
                    {
                        width = double.Parse(writeValues[0]);
                    }
                    else if (splitCommaText(line, @"POSITIONOFFSET=", ref writeValues, 2))
                    {
                        // POSITIONOFFSET gives the bar's position inside the element as two
                        // numbers, so POSITIONOFFSET=10,20 gives the point (10, 20).
                        bLocation = new Point(double.Parse(writeValues[0]), double.Parse(writeValues[1]));
                    }
                    else if (splitCommaText(line, @"COLOUR=", ref writeValues, 4))
                    {
                        // Uses the same R, G, B, A order and black substitution as the text
                        // colour, so COLOUR=0,0,0,255 becomes ARGB 255,2,2,2.
                        fillColour = Color.FromArgb(byte.Parse(writeValues[3]), byte.Parse(writeValues[0]), byte.Parse(writeValues[1]), byte.Parse(writeValues[2]));
                        if (fillColour.Value.A == 255 && fillColour.Value.R == 0 && fillColour.Value.G == 0 && fillColour.Value.B == 0)
                        {
                            fillColour = Color.FromArgb(fillColour.Value.A, 2, 2, 2); //set to 2,2,2 as black marks an area transparent
                        }
                    }
                    else if (splitCommaText(line, @"BARTYPE=", ref writeValues, 1))
                    {
                        // The four bar types map to the fill directions SaveMarker uses for its
                        // offsets. Any other value throws, so no element is raised, and the
                        // culture is still restored in finally.
                        switch (writeValues[0])
                        {
                            case @"LEFT_RIGHT":
                                fillDirection = FillDirections.LeftToRight;
                                break;
                            case @"RIGHT_LEFT":
                                fillDirection = FillDirections.RightToLeft;
                                break;
                            case @"UP_DOWN":
                                fillDirection = FillDirections.TopToBottom;
                                break;
                            case @"DOWN_UP":
                                fillDirection = FillDirections.BottomToTop;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException("LoadSingleBar - fill direction not recognised" + Environment.NewLine + writeValues[0]);
                        }
                    }
                    else if (splitCommaText(line, @"GAUGEMARKER=", ref writeValues, 1))
                    {
                        // GAUGEMARKER names a marker config relative to RootDir, the kind of file
                        // SaveMarker writes. It is read in place, reusing line and writeValues,
                        // before the outer loop continues.
                        if (File.Exists(RootDir + writeValues[0]) == true)
                        {
                            using (TextReader reader2 = new StreamReader(RootDir + writeValues[0]))
                            {
                                while ((line = reader2.ReadLine()) != null) //line is the raw string from the file
                                {
                                    line = line.ToUpper();
                                    if (splitCommaText(line, @"BACKGROUND=", ref writeValues, 1))
                                    {
                                        if (File.Exists(RootDir + writeValues[0]) == true)
                                        {
                                            // Only the path is noted here; it becomes markerUri
                                            // when a #POSITION line follows. BACKGROUND must
                                            // therefore come before #POSITION in the marker file
                                            // for the image to be picked up.
                                            markerImagePath = RootDir + writeValues[0];
                                        }
                                        else
                                        {
                                            InformationMessage infoBox = (InformationMessage)Application.Current.Resources["InformationMessage"];
                                            infoBox.ShowInformationMessage((string)Application.Current.Resources["FileError"],
                                                                           (string)Application.Current.Resources["UnableToLocateElementPNGFile"] +
                                                                           Environment.NewLine + RootDir + writeValues[0]);
                                        }
                                    }
                                    else if (splitCommaText(line, @"#POSITION=", ref writeValues, 2))
                                    {
                                        // Once markerUri is set, later #POSITION lines are
                                        // ignored. If no background was found, markerUri stays
                                        // null, so each further #POSITION line replaces
                                        // markerLocation and the last one wins.
                                        if (markerUri == null)
                                        {
                                            if (markerImagePath != string.Empty)
                                            {
                                                markerUri = new Uri(markerImagePath);
                                            }
                                            // Positions are parsed as whole numbers with
                                            // int.Parse, matching the rounded values SaveMarker
                                            // writes; a value such as 12.5 throws.
                                            markerLocation = new Point((double)int.Parse(writeValues[0]),
                                                                       (double)int.Parse(writeValues[1]));
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A missing marker config is reported, and the bar is still loaded,
                            // just without a marker.
                            InformationMessage infoBox = (InformationMessage)Application.Current.Resources["InformationMessage"];
                            infoBox.ShowInformationMessage((string)Application.Current.Resources["FileError"],
                                                           (string)Application.Current.Resources["UnableToLocateElementCFGFile"] +
                                                           Environment.NewLine + RootDir + writeValues[0]);
                        }
                    }
                    else if (splitCommaText(line, @"DRAWBAR=", ref writeValues, 1))
                    {
                        // bool.Parse ignores case, so DRAWBAR=TRUE parses; other text throws.
                        drawBar = bool.Parse(writeValues[0]);
                    }
                    else if (splitCommaText(line, @"TRANSPARENT=", ref writeValues, 1))
                    {
                        transparent = bool.Parse(writeValues[0]);
                    }
                    else if (splitCommaText(line, @"#SOURCE=", ref writeValues, 1))
                    {
                        // #SOURCE overrides the source argument only when no scene is being
                        // loaded; during a scene load the caller's source is kept. Dropping the
                        // eight-character #SOURCE= prefix leaves the upper-cased remainder.
                        if (((SceneProperties)Application.Current.Resources["currentSceneProperties"]).LoadingScene == false)
                        {
                            source = line.Remove(0, 8);
                        }
                    }
                }
                // A size needs both dimensions, and the bar data needs size, offset and colour.
                // The bar's second colour is always transparent.
                if (height != null && width != null) size = new Size(width.Value, height.Value);
                if (size != null && bLocation != null && fillColour != null) barData = new SingleBarData(size.Value, bLocation.Value, fillColour.Value, Colors.Transparent, fillDirection);
                // The marker Uri and location may still be null here, so a bar without a marker is
                // still raised.
                if (backgroundUri != null && newElementLoadedHandler != null && barData != null && minRange != null && maxRange != null)
                {
                    newElementLoadedHandler(this, new newElementEventArgs(ElementType.BAR, autoSelect, transparent, new SingleBarGraphExtraData(Name, group, location, source, backgroundUri, barData, minRange.Value, maxRange.Value, markerUri, markerLocation, drawBar)));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = prevCulture;
            }
        }

        /// <summary>
        /// Works like the readout wrapper: the element is named after the file without its
        /// extension, group and source start empty, and the element is selected automatically.
        /// </summary>
        internal void LoadSingleBarGraph(FileInfo cfgFile, string rootDir, Point location)
        {
            using (TextReader reader = new StreamReader(cfgFile.FullName))
            {
                LoadSingleBarGraph(reader, rootDir, cfgFile.Name.Remove(cfgFile.Name.IndexOf(cfgFile.Extension)), location, string.Empty, string.Empty, true);
            }
        }
        #endregion
    }
}
