/*
 * Reads and writes the plain-text cfg files for auto track maps, display ranges and simple shapes,
 * and renders the track map and display range images. Each loader reads its reader line by line
 * and matches keys against an upper-cased copy of the line. It raises newElementLoadedHandler
 * once, after the whole input is consumed, with an extra-data object, but only if the settings it
 * requires were found. The savers take a SaveElementArguments, either directly or through a
 * DoWork-shaped wrapper that also fills e.Result. They render images through synchronous
 * dispatcher calls, then write a cfg whose keys and relative paths the matching loader reads back.
 * Every load and save switches the thread culture to en-GB and restores it in a finally block.
 */
namespace VideoVBOXSetup.File_Routines
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Threading;
    using VideoVBOXSetup.Data_Linked_Elements;

    public partial class ElementFileRoutines
    {
        /// <summary>
        /// Invoked by each loader once its reader is exhausted; while it is null the parsed element
        /// is dropped without error.
        /// </summary>
        private EventHandler<newElementEventArgs> newElementLoadedHandler;
        private EventHandler sceneLoadedHandler;
        private BackgroundWorker backgroundElementSaver;
        private EventHandler<ElementSavedEventArgs> elementSavedHandler;
        private BackgroundWorker backgroundSceneSaver;
        private EventHandler<SceneSavedEventArgs> sceneSavedHandler;
        private bool savingElement;

        /// <summary>
        /// Loads the automatic track map.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="RootDir">The root dir.</param>
        /// <param name="Name">The name.</param>
        /// <param name="Source">The source.</param>
        internal void LoadAutoTrackMap(TextReader reader, string RootDir, string Name, string Source, Point location, string group, bool autoSelect)
        {
            // Saved before the try so the finally block can restore the caller's culture even when
            // a read or parse throws.
            System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");

                string line;
                Uri foregroundImageURI = null;

                string[] sep = new string[0];

                while ((line = reader.ReadLine()) != null)
                {
                    // Upper-casing lets the lower-case keys the saver writes, such as
                    // foreground=none, match the upper-case prefixes; the extracted path comes out
                    // upper-cased too.
                    line = line.ToUpper();

                    #region Extract Foreground Image
                    if (splitCommaText(line, "FOREGROUND=", ref sep, 1))
                    {
                        // The saver writes foreground=PNGIMAGES/NAME.PNG with a forward slash,
                        // which becomes PNGIMAGES\NAME.PNG before it is joined to the root.
                        sep[0] = sep[0].Replace("/", "\\");
                        //Build a uri
                        string rootName;
                        // The image path is relative to the folder above the track map folders.
                        // RootDir C:\S\AUTOTRACKMAPS\MAP\ is cut at AUTOTRACKMAPS\ to give C:\S\,
                        // so the image resolves to C:\S\PNGIMAGES\NAME.PNG. That is the folder
                        // SaveAutoTrackMap renders into. When AUTOTRACKMAPS\ is absent, the cut is
                        // made at TRACKMAPS\ instead.
                        if (RootDir.IndexOf("AUTOTRACKMAPS\\") != -1)
                        {
                            rootName = RootDir.Remove(RootDir.IndexOf("AUTOTRACKMAPS\\"));
                        }
                        else
                        {
                            rootName = RootDir.Remove(RootDir.IndexOf("TRACKMAPS\\"));
                        }
                        // A missing file leaves foregroundImageURI null. The message is shown only
                        // when the entry is not the NONE placeholder that the saver writes for
                        // maps without a position indicator.
                        if (File.Exists(rootName + sep[0]))
                        {
                            foregroundImageURI = new Uri(rootName + sep[0]);
                        }
                        else if (!sep[0].EndsWith("NONE"))
                        {
                            ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((((string)Application.Current.Resources["FileError"])), (string)Application.Current.Resources["UnableToLocateElementPNGFile"] + System.Environment.NewLine + rootName + sep[0]);
                        }


                    }
                    #endregion

                }

                //All the information should now be read, so pass it onto the layers
                if (newElementLoadedHandler != null) newElementLoadedHandler(this, new newElementEventArgs(ElementType.AUTOTRACKMAPS, autoSelect, false, new AutoTrackMapExtraData(Name, group, foregroundImageURI, location)));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            }
        }

        /// <summary>
        /// Loads the automatic track map.
        /// </summary>
        /// <param name="cfgFile">The CFG file.</param>
        internal void LoadAutoTrackMap(FileInfo cfgFile, Point location)
        {
            using (TextReader reader = new StreamReader(cfgFile.FullName))
            {
                // RootDir is the full path with the file name cut off, and Name is the file name
                // without its extension. C:\S\AUTOTRACKMAPS\MAP\MAP.CFG gives
                // C:\S\AUTOTRACKMAPS\MAP\ and MAP. The map is auto-selected, with empty source and
                // group.
                LoadAutoTrackMap(reader, cfgFile.FullName.Remove(cfgFile.FullName.IndexOf(cfgFile.Name)), cfgFile.Name.Remove(cfgFile.Name.IndexOf(cfgFile.Extension)), string.Empty, location, string.Empty, true);
            }//Using
        }

        /// <summary>
        /// Saves the automatic track map.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        internal void SaveAutoTrackMap(object sender, DoWorkEventArgs e)
        {
            //Do the save
            SaveAutoTrackMap((SaveElementArguments)e.Argument);
            // Hands the worker's completion handler the saved item, export file name and file
            // time, all taken from the same arguments object; this is reached only if the save
            // returned without throwing.
            e.Result = new ElementSavedResults(((SaveElementArguments)e.Argument).item, ((SaveElementArguments)e.Argument).exportFileName, ((SaveElementArguments)e.Argument).fileTime);
        }

        /// <summary>
        /// Saves the automatic track map.
        /// </summary>
        /// <param name="arguments">The save arguments.</param>
        internal void SaveAutoTrackMap(SaveElementArguments arguments)
        {
            System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
                // The shared scene properties held in the application resources receive the
                // progress text for this save.
                SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                currentSceneProperties.ProgressText = (string)Application.Current.Resources["SavingAutoTrackMap"];
                AutoTrackMap autoTrackMap = (AutoTrackMap)arguments.item;

                //Create dir structure 
                string imageName = string.Empty;
                // Images go to a PNGIMAGES folder beside AUTOTRACKMAPS, not inside it.
                // C:\S\AUTOTRACKMAPS\MAP.CFG gives C:\S\PNGIMAGES, which is created if absent.
                string outputDir = arguments.file.FullName.Remove(arguments.file.FullName.IndexOf("\\AUTOTRACKMAPS")) + "\\PNGIMAGES";
                if (!Directory.Exists(outputDir))
                {
                    Directory.CreateDirectory(outputDir);
                }



                // With no position indicator, nothing is rendered here and the cfg records
                // foreground=none.
                if (autoTrackMap.PositionIndicator != null)
                {
                    //we need to get the name of the file
                    FileInfo sourceUri;
                    // Picks the indicator source and its saved name. An existing local file keeps
                    // its base name with .PNG. An existing target whose URI is not a file falls
                    // back to RED DOT.PNG with no source. A missing file URI is looked up by file
                    // name in the per-user current scene PNGIMAGES folder. Anything else also
                    // falls back to RED DOT.PNG.
                    if (File.Exists(autoTrackMap.PositionIndicator.LocalPath))
                    {
                        sourceUri = new FileInfo(autoTrackMap.PositionIndicator.LocalPath);
                        if (autoTrackMap.PositionIndicator.IsFile)
                        {
                            // Swaps the extension for .PNG, so ARROW.BMP becomes ARROW.PNG; this
                            // is the name later written to the foreground line.
                            imageName = sourceUri.Name.Remove(sourceUri.Name.IndexOf(sourceUri.Extension)) + ".PNG";

                            if (!File.Exists(autoTrackMap.PositionIndicator.LocalPath))
                            {
                                //we need to copy from the user directory
                                string sPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                                sPath += @"\Melmevo\VBHD\OverwriteScene\graphicscfg\PNGIMAGES\";
                                sourceUri = new FileInfo(sPath + imageName);
                            }

                        }
                        else
                        {
                            sourceUri = null;
                            imageName = "RED DOT.PNG";
                        }
                    }
                    else if (autoTrackMap.PositionIndicator.IsFile)
                    {
                        // The file name is taken after the last backslash of LocalPath, so
                        // C:\Old\ARROW.PNG is looked for as ARROW.PNG under local application
                        // data.
                        string userDir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), @"Melmevo\VBHD\Current Scene\graphicscfg\PNGIMAGES");
                        string indicatorFileName = autoTrackMap.PositionIndicator.LocalPath.Substring(autoTrackMap.PositionIndicator.LocalPath.LastIndexOf(@"\") + 1);
                        sourceUri = new FileInfo(System.IO.Path.Combine(userDir, indicatorFileName));
                        imageName = sourceUri.Name.Remove(sourceUri.Name.IndexOf(sourceUri.Extension)) + ".PNG";
                    }
                    else
                    {
                        sourceUri = null;
                        imageName = "RED DOT.PNG";
                    }

                    //Render the position indicator
                    RenderPositionImageDelegate positionIndicator = new RenderPositionImageDelegate(SavePositionIndicator);
                    // The synchronous Invoke runs SavePositionIndicator on the thread that owns
                    // the background image, because WPF objects may only be used from their
                    // dispatcher's thread; this thread waits until it returns. sourceUri is null
                    // in both red-dot cases.
                    autoTrackMap.BackgroundImage.Dispatcher.Invoke(DispatcherPriority.Normal, positionIndicator, outputDir, sourceUri);

                }//If position indicator not null

                // Only the name is used: MAP.CFG becomes MAP.PNG, which is appended to the
                // PNGIMAGES folder to give C:\S\PNGIMAGES\MAP.PNG as the background render target.
                FileInfo fileName = new FileInfo(arguments.file.Name.Remove(arguments.file.Name.IndexOf(arguments.file.Extension)) + ".PNG");
                outputDir += "\\" + fileName.Name;
                RenderBackgroundImageDelegate RenderBackgroundImage = new RenderBackgroundImageDelegate(SharedSaveRoutines.RenderBackgroundImageOnUI);

                // ActualWidth and ActualHeight stay 0 until the container has been laid out. The
                // element's stored size is used then, so a 300 by 200 map that has not been shown
                // still renders at 300 by 200.
                int renderWidth = (int)autoTrackMap.Container.ActualWidth == 0 ? (int)autoTrackMap.Properties.Size.Width : (int)autoTrackMap.Container.ActualWidth;
                int renderHeight = (int)autoTrackMap.Container.ActualHeight == 0 ? (int)autoTrackMap.Properties.Size.Height : (int)autoTrackMap.Container.ActualHeight;

                // Renders the whole container at its own size into the PNGIMAGES file built above;
                // the call blocks until the UI thread finishes.
                autoTrackMap.BackgroundImage.Dispatcher.Invoke(DispatcherPriority.Normal, RenderBackgroundImage,
                    autoTrackMap.Container, renderWidth, renderHeight, RenderSize.KeepOriginalSize, outputDir);




                //Now render out a thumb nail
                outputDir = arguments.file.FullName.Remove(arguments.file.FullName.IndexOf(arguments.file.Name));
                // outputDir is reused and now names a folder beside the file, called after it.
                // C:\S\AUTOTRACKMAPS\MAP.CFG gives C:\S\AUTOTRACKMAPS\MAP, so the PNGIMAGES path
                // must already have been used by this point.
                outputDir += arguments.file.Name.Remove(arguments.file.Name.IndexOf(arguments.file.Extension));
                if (!Directory.Exists(outputDir))
                {
                    Directory.CreateDirectory(outputDir);
                }
                // The thumbnail goes in that folder, e.g.
                // C:\S\AUTOTRACKMAPS\MAP\MAP_THUMBNAIL.PNG. It is rendered only when saveThumbnail
                // is set, at the same width and height but with the thumbnail option.
                string renderFile = outputDir + @"\" + arguments.file.Name.Remove(arguments.file.Name.IndexOf(arguments.file.Extension)) + @"_THUMBNAIL.PNG";
                if (arguments.saveThumbnail) autoTrackMap.Container.Dispatcher.Invoke(DispatcherPriority.Normal, RenderBackgroundImage, autoTrackMap.Container, renderWidth, renderHeight, RenderSize.CreateThumbNail, renderFile);

                string lcName = arguments.file.Name.Remove(arguments.file.Name.IndexOf(arguments.file.Extension));
                // The cfg is written inside the new folder under the original file name,
                // C:\S\AUTOTRACKMAPS\MAP\MAP.CFG, replacing any existing copy. Loading that file
                // gives RootDir C:\S\AUTOTRACKMAPS\MAP\, which the loader cuts back to C:\S\ to
                // reach PNGIMAGES.
                using (TextWriter writer = new StreamWriter(File.Open(outputDir + @"\" + arguments.file.Name, FileMode.Create)))
                {
                    writer.WriteLine("name=" + lcName);
                    writer.WriteLine("type=autotrackmap");
                    if (autoTrackMap.PositionIndicator != null)
                    {
                        // The path is relative to the folder above AUTOTRACKMAPS and uses a
                        // forward slash, which the loader turns back into a backslash.
                        writer.WriteLine("foreground=PNGIMAGES/" + imageName);
                    }
                    else
                    {
                        writer.WriteLine("foreground=none");
                    }
                    // Dimension is read from the AutoTrackMap type, not from this instance; the
                    // loader in this class reads only the foreground line.
                    writer.WriteLine(string.Format("dimension={0}", AutoTrackMap.Dimension));
                }
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            }

        }


        /// <summary>
        /// Loads the display range.
        /// </summary>
        /// <param name="cfgFile">The CFG file.</param>
        internal void LoadDisplayRange(FileInfo cfgFile, string rootDir, Point location)
        {
            using (TextReader reader = new StreamReader(cfgFile.FullName))
            {
                // Unlike the track map overload, the root directory comes from the caller, and the
                // background and image paths in the file are joined to it as written.
                LoadDisplayRange(reader, rootDir, cfgFile.Name.Remove(cfgFile.Name.IndexOf(cfgFile.Extension)), location, string.Empty, string.Empty, true);
            }//Using
        }

        /// <summary>
        /// Parses a display range cfg. Each DISPRANGE line adds a range and makes it current.
        /// DEFAULT_IMAGE fills the default range, which is also current until the first DISPRANGE
        /// line. A #TYPE line applies to whichever range is current. Font, colour and transparency
        /// apply to the whole element, and the last value wins. Nothing is raised unless a
        /// background file was found and both #FONTFAMILY and #FONTSIZE were read.
        /// </summary>
        internal void LoadDisplayRange(TextReader reader, string RootDir, string Name, Point location, string group, string source, bool autoSelect)
        {
            CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under en-GB, double.Parse reads "12.5" as 12.5 whatever the user's regional
                // settings, so the commas between values are never taken for decimal separators.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");

                string line, compareLine;
                string[] sep = new string[0];
                Uri backgroundImageURi = null;
                System.Windows.Media.Color textColour = System.Windows.Media.Colors.Black;
                string textstring = string.Empty;
                bool bold = false, italic = false;
                double? fontSize = null;
                FontFamily fontFamily = null;
                // currentRange starts as the same object as defaultRange, so settings met before
                // any DISPRANGE line go to the default.
                DispRange defaultRange = new DispRange(null), currentRange = defaultRange;
                ObservableCollection<DispRange> ranges = new ObservableCollection<DispRange>();
                bool bTransparent = false;


                while ((line = reader.ReadLine()) != null)
                {
                    // Keys are matched on the upper-cased copy. Values whose case matters, such as
                    // paths, type names, font names and source, are cut from the line as read.
                    compareLine = line.ToUpper();

                    #region Extract Background Image
                    // The background path is appended to RootDir as written, e.g.
                    // DISPRANGE/DR/PNGIMAGES/DR.PNG. If no such file exists, the URI stays null
                    // and the element is not raised.
                    if (splitCommaText(compareLine, "BACKGROUND=", ref sep, 1))
                    {
                        //Create new path
                        if (File.Exists(RootDir + sep[0]))
                        {
                            backgroundImageURi = new Uri(RootDir + sep[0]);
                        }
                    }
                    #endregion

                    #region Range Extraction

                    else if (compareLine.StartsWith("DEFAULT_IMAGE="))
                    {
                        // default_image=none, which the saver writes for a text default with no
                        // text, leaves the default range untouched.
                        if (compareLine != "DEFAULT_IMAGE=NONE")
                        {
                            // 14 is the length of DEFAULT_IMAGE=, so the rest of the original line
                            // goes to GetRangeSettings.
                            GetRangeSettings(line.Substring(14), ref currentRange, RootDir);
                        }

                    }
                    else if (compareLine.StartsWith("DISPRANGE="))
                    {
                        //Create a new Disp Range
                        ranges.Add(new DispRange(null));
                        // The new range becomes current so that the #type line following it in the
                        // file applies to it.
                        currentRange = ranges[ranges.Count - 1];
                        GetRangeSettings(line.Substring(10), ref currentRange, RootDir);
                    }
                    else if (compareLine.StartsWith("#TYPE="))
                    {
                        // 6 skips #TYPE=. The word before the first space is the enum name and
                        // anything after it is the text. #type=Text Lap 1 gives type Text with
                        // text Lap 1. The saver's #type=Image with a trailing space gives type
                        // Image with empty text.
                        compareLine = line.Substring(6, line.Length - 6);
                        if (compareLine.IndexOf(' ') == -1)
                        {
                            line = compareLine;
                        }
                        else
                        {
                            line = compareLine.Substring(0, compareLine.IndexOf(' '));
                            currentRange.Text = compareLine.Substring(line.Length + 1);
                        }

                        // Enum.Parse here is case-sensitive and throws on a name that is not a
                        // DispRangeTypes member; the exception leaves the method, and the finally
                        // still restores the culture.
                        currentRange.DispRangeType = (DispRangeTypes)Enum.Parse(typeof(DispRangeTypes), line);
                    }
                    else if (splitCommaText(compareLine, "#FONTFAMILY=", ref sep, 1))
                    {
                        // 12 is the length of #FONTFAMILY=. The name is cut from the original
                        // line, so it keeps its case and any commas.
                        line = line.Remove(0, 12);
                        fontFamily = new FontFamily(line);
                    }
                    else if (splitCommaText(compareLine, "#BOLD=", ref sep, 1))
                    {
                        // bool.Parse ignores case, so the upper-cased TRUE made from the saver's
                        // True reads back.
                        bold = bool.Parse(sep[0]);
                    }
                    else if (splitCommaText(compareLine, "#ITALIC=", ref sep, 1))
                    {
                        italic = bool.Parse(sep[0]);
                    }
                    else if (splitCommaText(compareLine, "#FONTSIZE=", ref sep, 1))
                    {
                        fontSize = double.Parse(sep[0]);
                    }
                    else if (splitCommaText(compareLine, "#COLOUR=", ref sep, 4))
                    {
                        // Fields are red, green, blue and alpha, the order SaveDisplayRange writes
                        // them, so sep[3] is the alpha: #colour=255,0,0,128 is half-transparent
                        // red.
                        textColour = System.Windows.Media.Color.FromArgb(byte.Parse(sep[3]), byte.Parse(sep[0]), byte.Parse(sep[1]), byte.Parse(sep[2]));

                        //Little hack so we are never dealing with black
                        if (textColour.A == 255 && textColour.R == 0 && textColour.G == 0 && textColour.B == 0)
                        {
                            // For example 0,0,0,255 becomes alpha 255 with red, green and blue
                            // 2,2,2, while 0,0,0,128 stays black because it is not opaque.
                            textColour = System.Windows.Media.Color.FromArgb(textColour.A, 2, 2, 2);
                        }
                    }
                    else if (splitCommaText(compareLine, "#TRANSPARENT=", ref sep, 1))
                    {
                        bTransparent = Boolean.Parse(sep[0]);
                    }
                    #endregion
                    else if (splitCommaText(compareLine, "#SOURCE=", ref sep, 1))
                    {
                        // Only outside a scene load does the text after #SOURCE=, which is 8
                        // characters, replace the source argument, keeping its original case.
                        if (((SceneProperties)Application.Current.Resources["currentSceneProperties"]).LoadingScene)
                        {
                            //Do nothing because this in inforamtion is specified in the scene file
                        }
                        else
                        {
                            source = line.Remove(0, 8);
                        }
                    }
                }
                //All the information should now be read, so pass it onto the layers
                if (backgroundImageURi != null && fontFamily != null && fontSize != null && newElementLoadedHandler != null) newElementLoadedHandler(this, new newElementEventArgs(ElementType.DISPRANGE, autoSelect, bTransparent, new DisplayRangeExtraData(Name, group, location, backgroundImageURi, textstring, fontFamily, fontSize.Value, bold, italic, textColour, defaultRange, ranges, source)));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            }
        }

        /// <summary>
        /// Gets the range settings.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="range">The range.</param>
        /// <param name="rootDir">The root dir.</param>
        private void GetRangeSettings(string line, ref DispRange range, string rootDir)
        {
            // Matches POS(x,y) and RANGE(a,b), each number with an optional minus sign and decimal
            // part, and PATH(...), ignoring case. Numbers written as .5 or 1e3 do not match and
            // leave that setting as it was. PATH is greedy up to the last closing bracket on the
            // line, so anything after it is taken into the path.
            Regex r = new Regex(@"(((pos)|(range))(\(\-?[0-9]+(?:\.[0-9]*)?,\-?[0-9]+(?:\.[0-9]*)?\))|(path\(([\w\W])+\)))", RegexOptions.IgnoreCase);
            MatchCollection mc = r.Matches(line);
            foreach (Match m in mc)
            {

                if (m.ToString().StartsWith("range(", StringComparison.OrdinalIgnoreCase))
                {
                    // Strips RANGE( and the closing bracket, then splits at the first comma.
                    // RANGE(0,10.5) has length 13, and Substring(6,6) is 0,10.5, so Minimum
                    // becomes 0 and Maximum 10.5.
                    line = m.ToString().Substring(6, m.ToString().Length - 7);
                    range.Minimum = double.Parse(line.Substring(0, line.IndexOf(',')));
                    range.Maximum = double.Parse(line.Substring(line.IndexOf(',') + 1));
                }
                else if (m.ToString().StartsWith("pos(", StringComparison.OrdinalIgnoreCase))
                {
                    // POS(-12,34) gives Location (-12,34) by the same stripping and split.
                    line = m.ToString().Substring(4, m.ToString().Length - 5);
                    // The save writes the position as it stands, fractions included.
                    range.Location = new Point(double.Parse(line.Substring(0, line.IndexOf(','))), double.Parse(line.Substring(line.IndexOf(',') + 1)));
                }
                else if (m.ToString().StartsWith("path(", StringComparison.OrdinalIgnoreCase))
                {
                    line = m.ToString().Substring(5, m.ToString().Length - 6);
                    // PATH(DISPRANGE/DR/PNGIMAGES/DR_1.PNG) is joined to rootDir; Path.Combine
                    // returns the second path alone if it is already rooted.
                    range.ImageUri = Path.Combine(rootDir, line);
                }
            }//For each match in the collection
        }

        /// <summary>
        /// Loads the simple shape.
        /// </summary>
        /// <param name="cfgFile">The CFG file.</param>
        /// <param name="rootDir">The root dir.</param>
        /// <param name="location">The location.</param>
        internal void LoadSimpleShape(FileInfo cfgFile, string rootDir, Point location)
        {
            using (TextReader reader = new StreamReader(cfgFile.FullName))
            {
                // The root directory comes from the caller and the name from the file without its
                // extension; group and source are empty and the shape is auto-selected.
                LoadSimpleShape(reader, rootDir, cfgFile.Name.Remove(cfgFile.Name.IndexOf(cfgFile.Extension)), location, string.Empty, string.Empty, true);
            }//Using
        }

        /// <summary>
        /// Loads the simple shape.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="RootDir">The root dir.</param>
        /// <param name="Name">The name.</param>
        /// <param name="location">The location.</param>
        /// <param name="autoSelect">if set to <c>true</c> [automatic select].</param>
        internal void LoadSimpleShape(TextReader reader, string RootDir, string Name, Point location, string group, string source, bool autoSelect)
        {
            CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");

                string line, compareLine;
                string[] sep = new string[0];
                // These defaults apply when the file omits a key: rectangle, thickness 5, left to
                // right, no rotation. Colour and size have no default, and if either is missing
                // nothing is raised.
                VideoVBOXSetup.Data_Linked_Elements.Shapes shape = VideoVBOXSetup.Data_Linked_Elements.Shapes.Rectangle;
                System.Windows.Media.Color? fillColour = null;
                System.Windows.Size? size = null;
                double lineThickness = 5d;
                VideoVBOXSetup.Data_Linked_Elements.FillDirections lineDirection = VideoVBOXSetup.Data_Linked_Elements.FillDirections.LeftToRight;
                RotationAngle rotation = RotationAngle.Zero;

                while ((line = reader.ReadLine()) != null)
                {
                    compareLine = line.ToUpper();

                    if (splitCommaText(compareLine, "#COLOUR=", ref sep, 4))
                    {
                        // Same red, green, blue, alpha order and the same opaque-black nudge as
                        // the display range loader.
                        fillColour = System.Windows.Media.Color.FromArgb(byte.Parse(sep[3]), byte.Parse(sep[0]), byte.Parse(sep[1]), byte.Parse(sep[2]));

                        //Little hack so we are never dealing with black
                        if (fillColour.Value.A == 255 && fillColour.Value.R == 0 && fillColour.Value.G == 0 && fillColour.Value.B == 0)
                        {
                            fillColour = System.Windows.Media.Color.FromArgb(fillColour.Value.A, 2, 2, 2);
                        }

                    }
                    else if (splitCommaText(compareLine, "#SHAPE=", ref sep, 1))
                    {
                        //Sure is probably a nicer way of doing this but cannot think of one at the moment
                        //this is because of the way the original DLL worked, it stored the shape type
                        //out in the cfg file
                        if (sep[0].ToUpper() == "SEMICIRCLE")
                        {
                            shape = VideoVBOXSetup.Data_Linked_Elements.Shapes.SemiCircle;
                        }
                        else if (sep[0].ToUpper() == "ELLIPSE")
                        {
                            shape = VideoVBOXSetup.Data_Linked_Elements.Shapes.Ellipse;
                        }
                        else if (sep[0].ToUpper() == "LINE")
                        {
                            shape = VideoVBOXSetup.Data_Linked_Elements.Shapes.Line;
                        }
                        else
                        {
                            // Any other value, including RECTANGLE or an unrecognised word, gives
                            // a rectangle.
                            shape = VideoVBOXSetup.Data_Linked_Elements.Shapes.Rectangle;
                        }

                    }
                    else if (splitCommaText(compareLine, "#SIZE=", ref sep, 2))
                    {
                        // #SIZE=W,H, so 120,40.5 gives width 120 and height 40.5 under en-GB.
                        size = new System.Windows.Size(double.Parse(sep[0]), double.Parse(sep[1]));
                    }
                    else if (splitCommaText(line, "#ROTATION=", ref sep, 1))
                    {
                        //Try to convert the rotation angle
                        object tryParse = Enum.Parse(typeof(VideoVBOXSetup.Data_Linked_Elements.RotationAngle), sep[0]);
                        // Unlike its neighbours, the test above is given the line as read, not the
                        // upper-cased copy. Enum.Parse also accepts numbers, so IsDefined drops a
                        // value such as 7 that names no RotationAngle member; an unknown name
                        // throws instead.
                        if (Enum.IsDefined(typeof(VideoVBOXSetup.Data_Linked_Elements.RotationAngle), tryParse))
                        {
                            rotation = (RotationAngle)tryParse;
                        }
                    }
                    else if (splitCommaText(compareLine, "#LINETHICKNESS=", ref sep, 1))
                    {
                        // The thickness is read and passed on whatever the shape.
                        lineThickness = double.Parse(sep[0]);
                    }
                    else if (splitCommaText(compareLine, "#LINEDIRECTION=", ref sep, 1))
                    {
                        try
                        {
                            // 15 is the length of #LINEDIRECTION=, so the name keeps its original
                            // case. A value that fails to parse is swallowed, leaving the previous
                            // direction.
                            lineDirection = (FillDirections)Enum.Parse(typeof(FillDirections), line.Remove(0, 15));
                        }
                        catch { }

                    }
                }
                //All the information should now be read, so pass it onto the layers
                if (fillColour != null && size != null && newElementLoadedHandler != null) newElementLoadedHandler(this, new newElementEventArgs(ElementType.SIMPLESHAPES, autoSelect, false, new SimpleShapeExtraData(Name, group, location, fillColour.Value, size.Value, shape, rotation, lineThickness, lineDirection)));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            }
        }

        /// <summary>
        /// Saves the display range.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        internal void SaveDisplayRange(object sender, DoWorkEventArgs e)
        {
            SaveDisplayRange((SaveElementArguments)e.Argument);
            // Once the save has returned, the completion handler receives the item, export name
            // and file time from the same arguments.
            e.Result = new ElementSavedResults(((SaveElementArguments)e.Argument).item, ((SaveElementArguments)e.Argument).exportFileName, ((SaveElementArguments)e.Argument).fileTime);
        }

        /// <summary>
        /// Writes a display range as a folder named after the file. The folder holds the cfg, an
        /// optional thumbnail and a PNGIMAGES subfolder with the background, a default image and
        /// one image per range. Rendering runs on the element's dispatcher through synchronous
        /// Invoke calls, while this method stays on the calling thread. Paths in the cfg start at
        /// the DISPRANGE folder, so LoadDisplayRange can join them to its root directory.
        /// </summary>
        internal void SaveDisplayRange(SaveElementArguments arguments)
        {
            CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
                SceneProperties currentSceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];
                currentSceneProperties.ProgressText = (string)Application.Current.Resources["SavingDisplayRange"];
                Data_Linked_Elements.DisplayRange displayRange = (Data_Linked_Elements.DisplayRange)arguments.item;

                //Drop a folder
                string dRangeDirPath = arguments.file.FullName.Remove(arguments.file.FullName.IndexOf(arguments.file.Extension));
                // The folder is the file path without its extension: C:\S\DISPRANGE\DR.CFG gives
                // C:\S\DISPRANGE\DR, with its images in C:\S\DISPRANGE\DR\PNGIMAGES.
                if (!Directory.Exists(dRangeDirPath))
                {
                    Directory.CreateDirectory(dRangeDirPath);
                }

                //Create a folder for the images
                string pngImagesDir = dRangeDirPath + @"\PNGIMAGES";
                if (!Directory.Exists(pngImagesDir))
                {
                    Directory.CreateDirectory(pngImagesDir);
                }
                #region Background image

                FileInfo backgroundImageName = new FileInfo(arguments.file.Name.Remove(arguments.file.Name.IndexOf(arguments.file.Extension)) + ".PNG");
                RenderBackgroundImageDelegate RenderBackgroundImage = new RenderBackgroundImageDelegate(SharedSaveRoutines.RenderBackgroundImageOnUI);
                // The background is rendered into PNGIMAGES\DR.PNG between the HideMyCanvas and
                // ShowMyCanvas calls, at the container's laid-out size.
                displayRange.HideMyCanvas();
                displayRange.BackgroundImage.Dispatcher.Invoke(DispatcherPriority.Normal, RenderBackgroundImage, displayRange.Container, (int)displayRange.Container.ActualWidth, (int)displayRange.Container.ActualHeight, RenderSize.KeepOriginalSize, pngImagesDir + @"\" + backgroundImageName.Name);
                displayRange.ShowMyCanvas();

                //Assign a variable to get around the fact we can't access stuff
                //created on non UI threads
                double oldTestValue = 0;

                //Defines the lambda method
                SetTestValueDelegate setTestValue = (newValue) =>
                {
                    // Runs on the display range's dispatcher and stores the current TestValue in
                    // the captured local before replacing it. The first call therefore saves the
                    // live value, and the second puts it back.
                    oldTestValue = displayRange.TestValue;
                    displayRange.TestValue = newValue;
                    HelperFunctions.WaitForPriority();

                    return;
                };


                // The thumbnail is rendered while TestValue is NaN. For example, with TestValue
                // 42, this call stores 42 in oldTestValue and sets NaN.
                displayRange.Dispatcher.Invoke(setTestValue, new object[] { double.NaN });

                //Create a thumb nail render
                string renderThumbNail = dRangeDirPath + @"\" + arguments.file.Name.Remove(arguments.file.Name.IndexOf(arguments.file.Extension)) + @"_THUMBNAIL.PNG";
                if (arguments.saveThumbnail)
                {
                    displayRange.Container.Dispatcher.Invoke(DispatcherPriority.Normal,
                        RenderBackgroundImage, displayRange.Container, (int)displayRange.Container.ActualWidth, (int)displayRange.Container.ActualHeight, RenderSize.CreateThumbNail, renderThumbNail);
                }
                // The argument array is built before the call, so it carries 42. Inside,
                // oldTestValue is overwritten with NaN, but TestValue is set back to 42. This runs
                // whether or not a thumbnail was made.
                displayRange.Dispatcher.Invoke(setTestValue, new object[] { oldTestValue });
                #endregion

                //We're lucky in that the objects are mostly created on the UI thread so we should be able to access them
                string lcName = arguments.file.Name.Remove(arguments.file.Name.IndexOf(arguments.file.Extension));
                // The cfg is written inside the new folder under the original name,
                // C:\S\DISPRANGE\DR\DR.CFG, replacing any existing file.
                using (TextWriter writer = new StreamWriter(File.Open(dRangeDirPath + @"\" + arguments.file.Name, FileMode.Create)))
                {
                    // lcDir runs from the first DISPRANGE, in any case, to the file, without the
                    // extension and with forward slashes. C:\S\DISPRANGE\DR.CFG gives
                    // DISPRANGE/DR, the prefix of every image path in the cfg.
                    string lcDir = arguments.file.FullName.Remove(0, arguments.file.FullName.IndexOf("DISPRANGE", StringComparison.OrdinalIgnoreCase));
                    lcDir = lcDir.Remove(lcDir.IndexOf(arguments.file.Extension)).Replace(@"\", @"/");
                    writer.WriteLine("name=" + lcName);
                    writer.WriteLine("type=disprange");

                    // Gives background=DISPRANGE/DR/PNGIMAGES/DR.PNG, the file rendered above.
                    writer.WriteLine(string.Format("background={0}/PNGIMAGES/{1}.PNG", lcDir, backgroundImageName.Name.Remove(backgroundImageName.Name.IndexOf(backgroundImageName.Extension))));

                    int Counter = 0;
                    // The default image takes the counter with no underscore, DR0.PNG, while
                    // ranges use DR_1.PNG, DR_2.PNG and so on.
                    renderThumbNail = arguments.file.Name.Remove(arguments.file.Name.IndexOf(arguments.file.Extension)) + Counter.ToString() + ".PNG";

                    // DefaultRange[0] is the default. Image types go through SaveDispRangeImage
                    // and text types through SaveDispRangeText. A text default with empty text
                    // gets no image, and any other type renders nothing here.
                    switch (displayRange.DefaultRange[0].DispRangeType)
                    {
                        case DispRangeTypes.Image:
                            SaveDispRangeImage(pngImagesDir, renderThumbNail, displayRange.DefaultRange[0], displayRange);

                            break;

                        case DispRangeTypes.Text:
                            //render the text
                            if (!string.IsNullOrEmpty(displayRange.DefaultRange[0].Text))
                                SaveDispRangeText(Path.Combine(pngImagesDir, renderThumbNail), displayRange, displayRange.DefaultRange[0].Text);
                            break;

                    }

                    // This test mirrors the empty-text case above, for which no image exists; the
                    // loader skips default_image=none.
                    if (displayRange.DefaultRange[0].DispRangeType == DispRangeTypes.Text && string.IsNullOrEmpty(displayRange.DefaultRange[0].Text))
                    {
                        writer.WriteLine("default_image=none");
                    }
                    else
                    {
                        // The default has no RANGE part, only POS and PATH, e.g.
                        // default_image=POS(10,20) PATH(DISPRANGE/DR/PNGIMAGES/DR0.PNG).
                        writer.WriteLine(string.Format("default_image=POS({0},{1}) PATH({2}/PNGIMAGES/{3})",
                                                                                                                    displayRange.DefaultRange[0].Location.X,
                                                                                                                    displayRange.DefaultRange[0].Location.Y, lcDir, renderThumbNail));
                    }

                    // Written after the default line so the loader applies it to the default
                    // range. Empty text leaves a trailing space, which the loader reads as the
                    // type plus empty text.
                    writer.WriteLine(string.Format("#type={0} {1}", displayRange.DefaultRange[0].DispRangeType.ToString(), displayRange.DefaultRange[0].Text));

                    // Counter is 1 on entering the loop, so the first range saves as DR_1.PNG.
                    Counter++;
                    foreach (DispRange dRange in displayRange.Ranges)
                    {
                        //have to render the icons on the UI thread
                        renderThumbNail = arguments.file.Name.Remove(arguments.file.Name.IndexOf(arguments.file.Extension)) + '_' + Counter.ToString() + ".PNG";

                        #region Save Icons

                        // Unlike the default, a text range is rendered even when its text is
                        // empty.
                        switch (dRange.DispRangeType)
                        {

                            case DispRangeTypes.Image:
                                SaveDispRangeImage(pngImagesDir, renderThumbNail, dRange, displayRange);
                                break;
                            case DispRangeTypes.Text:
                                SaveDispRangeText(Path.Combine(pngImagesDir, renderThumbNail), displayRange, dRange.Text);
                                break;
                        }

                        #endregion Save Icons

                        // Incremented after the name was built, so the PATH written below still
                        // names the image just rendered.
                        Counter++;
                        // Under en-GB, a range from 0 to 10.5 at 12,34 writes
                        // disprange=RANGE(0,10.5) POS(12,34)
                        // PATH(DISPRANGE/DR/PNGIMAGES/DR_1.PNG), which GetRangeSettings reads
                        // back. The #type line after it attaches to this range on load.
                        writer.WriteLine(string.Format("disprange=RANGE({0},{1}) POS({2},{3}) PATH({4}/PNGIMAGES/{5})", dRange.Minimum, dRange.Maximum, dRange.Location.X, dRange.Location.Y, lcDir, renderThumbNail));
                        writer.WriteLine(string.Format("#type={0} {1}", dRange.DispRangeType.ToString(), dRange.Text));
                    }
                    // Element-wide text settings follow all ranges; the loader accepts them in any
                    // order.
                    writer.WriteLine(string.Format("#fontfamily={0}", displayRange.Text.Font.ToString()));
                    // Booleans format as True or False, which bool.Parse reads back after the
                    // loader upper-cases them.
                    writer.WriteLine(string.Format("#bold={0}", displayRange.Text.IsBold));
                    writer.WriteLine(string.Format("#italic={0}", displayRange.Text.IsItalic));
                    writer.WriteLine(string.Format("#fontsize={0}", displayRange.Text.SizeOfFont));
                    // Written red, green, blue, alpha, the order LoadDisplayRange reads them in.
                    writer.WriteLine(string.Format("#colour={0},{1},{2},{3}", displayRange.Text.Colour.R, displayRange.Text.Colour.G, displayRange.Text.Colour.B, displayRange.Text.Colour.A));
                    writer.WriteLine(string.Format("#transparent={0}", displayRange.Properties.IsTransparent));
                    // The source text comes from SharedSaveRoutines.GetSourceString; on load it is
                    // applied only when no scene is being loaded.
                    writer.WriteLine("#source=" + SharedSaveRoutines.GetSourceString(displayRange, "SavingElement"));
                }//Using
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            }
        }//Save display range

    }
}
