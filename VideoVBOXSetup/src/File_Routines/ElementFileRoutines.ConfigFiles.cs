/*
 * Writes a set of configuration files for a scene into one directory. In order: an encoder
 * settings file, a lap-timing and performance-test file, and a logged-channel list. Next come
 * either a CAN file, a GPS file and a controller file, or, for HD video, a call to the HD settings
 * object. Last is an XML file of maths channels and geofence names. Settings come from the
 * SceneProperties object held in the application resources, plus the scene's child elements for
 * the channel list. The thread culture is en-GB for the whole run so numbers are formatted the
 * same way, and it is restored afterwards; CAN signal numbers and the reference-heading condition
 * are worked out the same way in each file that uses them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Globalization;
using System.Threading;
using Melmevo.DataTypes;
using VideoVBOXSetup.Data_Linked_Elements;
using VideoVBOXSetup;
using System.Xml;
using Melmevo.Global;
using System.Security.Cryptography;
using Melmevo.Maths;
using Melmevo.DataTypes.CAN;
using Melmevo.Comms.LowLevel;

namespace VideoVBOXSetup.File_Routines 
{
    public partial class ElementFileRoutines
    {
        #region File Save Routines

        /// <summary>
        /// Writes each file in a fixed order, each opened with FileMode.Create so an existing file
        /// of the same name is replaced. An exception part way through, such as the unhandled
        /// preferred-drive value, stops the run and leaves the files already written in place,
        /// while the finally block still restores the culture. Each file name is joined to saveDir
        /// with a backslash.
        /// </summary>
        private void SaveDefaultConfigFiles(SceneDesigner scene, string saveDir)
        {
            // Shared flag for the CAN file sections. It is reset to false before each section and
            // passed by reference to the signal writers. In the predefined section it means a
            // signal block has already been written, so the next block gets a blank line before
            // it.
            bool first;
            // Saved so the caller's culture can be put back in the finally block, whether the save
            // succeeds or throws.
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // en-GB makes every ToString and string.Format below use a full stop as the
                // decimal separator, for example 12.5 rather than 12,5, so the files read the same
                // whatever the user's regional settings.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                // The settings are read from the application resource dictionary rather than from
                // the scene argument, and the cast throws if the resource holds another type. The
                // same resource object is read again when the controller file builds its display
                // channel mask.
                SceneProperties sceneProperties = (SceneProperties)Application.Current.Resources["currentSceneProperties"];

                // A null or empty base name is replaced with a fixed default. Because this writes
                // back into the shared settings object, the default stays set after saving. The
                // logger and controller files both call ToLower and ToUpper on this name, so it
                // must not be null by then.
                if (string.IsNullOrEmpty(sceneProperties.LogOptions.BaseFileName))
                    sceneProperties.LogOptions.BaseFileName = "VBOX";

                // The encoder file is a flat list of key = value lines with blank lines between
                // groups.
                using (TextWriter avimuxer = new StreamWriter(File.Open(saveDir + @"\AVIMUXER.CFG", FileMode.Create)))
                {
                    // AVIMUXER.cfg
                    avimuxer.Write("video_standard = ");
                    // Only NTSC and HD have their own values; every other format writes PAL.
                    switch (sceneProperties.Video.Format)
                    {
                        case videoFormat.NTSC: avimuxer.WriteLine("NTSC_DVD"); break;
                        case videoFormat.HD: avimuxer.WriteLine("HD"); break;
                        default: avimuxer.WriteLine("PAL"); break;
                    }

                    // These encoder values are fixed. Only the video standard, bitrate, stereo
                    // mode and gain depend on the scene.
                    avimuxer.WriteLine("video_enc_format = MPEG4");
                    avimuxer.WriteLine("video_rate_mode = MBlevel");
                    avimuxer.WriteLine("video_q_value = 5");

                    avimuxer.Write("video_bitrate = ");
                    // Low, Medium and High map to 100, 200 and 300. High falls through to the
                    // default, so any other quality value also gets 300.
                    switch (sceneProperties.Video.Quality)
                    {
                        case videoQuality.Low: avimuxer.WriteLine("100"); break;
                        case videoQuality.Medium: avimuxer.WriteLine("200"); break;
                        case videoQuality.High:
                        default: avimuxer.WriteLine("300"); break;
                    }

                    avimuxer.WriteLine("video_gop_nm = 50");
                    avimuxer.WriteLine("video_gop_m = 1");
                    avimuxer.WriteLine();
                    avimuxer.WriteLine("direct_mode = no");
                    avimuxer.WriteLine("4mv_mode = no");
                    avimuxer.WriteLine("simple_profile = no");

                    // Always on now
                    avimuxer.WriteLine("adaptive_quantization = yes");
                    avimuxer.WriteLine();

                    avimuxer.WriteLine("audio_enc_format = MP2");
                    avimuxer.WriteLine("audio_packetsize = 11");

                    avimuxer.Write("audio_stereo = ");
                    // Mixed and Mono are mapped explicitly; any other channel setting writes yes.
                    switch (sceneProperties.Audio.Channels)
                    {
                        case audioChannels.Mixed: avimuxer.WriteLine("mixed"); break;
                        case audioChannels.Mono: avimuxer.WriteLine("no"); break;
                        default: avimuxer.WriteLine("yes"); break;
                    }
                    
                    avimuxer.WriteLine("audio_mp2_bitrate = 10");
                    ALCSettings alc = sceneProperties.Audio.ALCSetting;

                    // Starts at the High value, so an ALC setting not named in the switch still
                    // writes 100.
                    int gain = 100;
                    switch (alc)
                    {
                        case ALCSettings.Mute: gain = 0; break;
                        case ALCSettings.High: gain = 100; break;
                        case ALCSettings.Medium: gain = 101; break;
                        case ALCSettings.Low: gain = 102; break;
                        // With ALC off the manual gain is used. The cast to int drops the fraction
                        // toward zero, so a gain of 55.9 is written as 55.
                        case ALCSettings.Off: gain = (int)sceneProperties.Audio.ALCGain; break;
                    }
                    avimuxer.WriteLine(string.Format("audio_gain_level = {0}", gain));

                    avimuxer.WriteLine();
                }


                // LAPTIMING.cfg
                using (TextWriter laptiming = new StreamWriter(File.Open(saveDir + @"\LAPTIMING.CFG", FileMode.Create)))
                {
                    // [config] Section
                    uint splitCount = 0;
                    // Sections in this file open with [name] and close with the same name after a
                    // backslash. "[\\config]" in a regular string literal writes [\config],
                    // because the doubled backslash is one character.
                    laptiming.WriteLine("[config]");
                    // The 0.0 format rounds to one decimal place, so a gate width of 12.34 is
                    // written as 12.3.
                    laptiming.WriteLine("GateWidth=" + sceneProperties.LapTiming.GateWidth.ToString("0.0"));
                    laptiming.WriteLine("MinLapStartSpeed=" + sceneProperties.MinLapStartSpeed.ToString("0.0"));
                    laptiming.WriteLine("IgnoreStartLineCount=" + sceneProperties.LapTiming.IgnoreStartLineCount.ToString());
                    laptiming.WriteLine("IgnoreFinishLineCount=" + sceneProperties.LapTiming.IgnoreFinishLineCount.ToString());

                    // When resetting is on, the configured delay is written as is. Otherwise -1 is
                    // written and the real delay follows as a # line.
                    if (sceneProperties.PerformanceTests.ResetTestsAtTestEnd)
                        laptiming.WriteLine(string.Format("PerfTestResetDelay={0}", sceneProperties.PerformanceTests.ResetTestsDelay));
                    else
                    {
                        //-1 to disable this function in VBOX, comment out used delay for reference
                        laptiming.WriteLine("PerfTestResetDelay=-1");
                        laptiming.WriteLine(string.Format("#PerfTestResetDelay={0}", sceneProperties.PerformanceTests.ResetTestsDelay));
                    }

                    // The beep lines are written only when the beep is enabled; otherwise the
                    // config section has no beep keys at all.
                    if (sceneProperties.LapTiming.BeepAtSpeed.Enable)
                    {
                        double beepAtSpeed = sceneProperties.LapTiming.BeepAtSpeed.Speed;
                        double hysteresis = sceneProperties.LapTiming.BeepAtSpeed.Hysteresis;

                        // Each listed unit divides both the speed and its hysteresis by the
                        // matching Constants.Velocity factor, so both values end up in the same
                        // unit. A unit with no case passes through unchanged. The unit the user
                        // chose is kept as a # line below.
                        switch (sceneProperties.LapTiming.BeepAtSpeed.SpeedUnits)
                        {
                            case VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.fps:
                                beepAtSpeed = beepAtSpeed / Constants.Velocity.KMH_FtS;
                                hysteresis = hysteresis / Constants.Velocity.KMH_FtS;
                                break;
                            case VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.knots:
                                beepAtSpeed = beepAtSpeed / Constants.Velocity.KMH_KNOTS;
                                hysteresis = hysteresis / Constants.Velocity.KMH_KNOTS;
                                break;
                            case VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.mph:
                                beepAtSpeed = beepAtSpeed / Constants.Velocity.KMH_MPH;
                                hysteresis = hysteresis / Constants.Velocity.KMH_MPH;
                                break;
                            case VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.mps:
                                beepAtSpeed = beepAtSpeed / Constants.Velocity.KMH_MS;
                                hysteresis = hysteresis / Constants.Velocity.KMH_MS;
                                break;
                        }

                        laptiming.WriteLine(string.Format("BeepAtSpeed={0}", beepAtSpeed));
                        laptiming.WriteLine(string.Format("BeepAtSpeedHysteresis={0}", hysteresis));
                        // BeepOnce is a bool, so it is written as True or False.
                        laptiming.WriteLine(string.Format("BeepOnce={0}", sceneProperties.LapTiming.BeepAtSpeed.BeepOnce));
                        laptiming.WriteLine(string.Format("#BeepAtSpeedUnits={0}", sceneProperties.LapTiming.BeepAtSpeed.SpeedUnits));
                    }
                    // The closing tag is followed by Environment.NewLine, which leaves a blank
                    // line before the first split block.
                    laptiming.WriteLine("[\\config]" + Environment.NewLine);

                    // Splits
                    for (int i = 0; i < sceneProperties.LapTiming.Splits.Count; i++)
                    {
                        // Builds each split's section tag from its type. Start and finish use
                        // fixed tags. Splits are numbered from zero in list order by splitCount,
                        // which counts only Split entries; for example Start, Split, Split, Finish
                        // gives startline, split0, split1, finishline. A type matching none of
                        // these leaves the tag empty.
                        string lapTimingType = string.Empty;
                        // Get unique identifier
                        if (sceneProperties.LapTiming.Splits[i].Type == splitType.Start) lapTimingType = "startline";
                        else if (sceneProperties.LapTiming.Splits[i].Type == splitType.Finish) lapTimingType = "finishline";
                        else if (sceneProperties.LapTiming.Splits[i].Type == splitType.Split)
                        {
                            lapTimingType = "split" + splitCount.ToString();
                            splitCount++;
                        }

                        // A blank line separates blocks, so none comes before the first block or
                        // after the last.
                        if (i > 0) laptiming.WriteLine();

                        // A non-empty name is added inside the opening tag after a ¬ separator,
                        // for example [split0 ¬ Hairpin]. The closing tag uses the bare type only.
                        laptiming.Write("[" + lapTimingType);
                        if (sceneProperties.LapTiming.Splits[i].Name != string.Empty)
                            laptiming.Write(" ¬ " + sceneProperties.LapTiming.Splits[i].Name);
                        laptiming.WriteLine("]");

                        // Each block holds the word enabled and then one line of four
                        // decimal-degree values separated by spaces: longitude and latitude, then
                        // the Minus10 longitude and latitude.
                        laptiming.WriteLine(@"enabled");
                        laptiming.Write(sceneProperties.LapTiming.Splits[i].X_Longitude.ToString(LatLongFormat.D_DecimalDegrees) + " ");
                        laptiming.Write(sceneProperties.LapTiming.Splits[i].Y_Latitude.ToString(LatLongFormat.D_DecimalDegrees) + " ");

                        laptiming.Write(sceneProperties.LapTiming.Splits[i].X_LongitudeMinus10.ToString(LatLongFormat.D_DecimalDegrees) + " ");
                        laptiming.WriteLine(sceneProperties.LapTiming.Splits[i].Y_LatitudeMinus10.ToString(LatLongFormat.D_DecimalDegrees));

                        laptiming.WriteLine("[\\" + lapTimingType + "]");
                    }

                    //Performance Tests
                    laptiming.WriteLine();
                    // One [testN] block is written per performance test, numbered by list position
                    // from 0, with a blank line after each.
                    for (int i = 0; i < sceneProperties.PerformanceTests.Tests.Count; i++)
                    {
                        laptiming.WriteLine(string.Format("[test{0}]", i));

                        // The start speed is divided by the Constants.Velocity factor for the
                        // test's speed unit, and a unit with no case is left unchanged. The end
                        // speed below uses the same factors through an if chain.
                        double startSpeedK = sceneProperties.PerformanceTests.Tests[i].StartSpeedKMH;
                        switch (sceneProperties.PerformanceTests.Tests[i].SISpeedUnits)
                        {
                            case VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.mph:
                                startSpeedK = startSpeedK / Constants.Velocity.KMH_MPH;
                                break;
                            case VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.knots:
                                startSpeedK = startSpeedK / Constants.Velocity.KMH_KNOTS;
                                break;
                            case VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.mps:
                                startSpeedK = startSpeedK / Constants.Velocity.KMH_MS;
                                break;
                            case VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.fps:
                                startSpeedK = startSpeedK / Constants.Velocity.KMH_FtS;
                                break;
                        }

                        // Both default to zero. A speed test leaves Distance at 0 and a distance
                        // test leaves EndSpeed at 0. An end type matching neither case writes no
                        // TestType line and zero for both values.
                        double endSpeed = 0.0;
                        double distance = 0.0;

                        switch (sceneProperties.PerformanceTests.Tests[i].EndType)
                        {
                            case PerformanceTestEndTypes.SPEED:
                                // With a mid speed enabled, MidSpeed replaces EndValue as the end
                                // speed.
                                endSpeed = sceneProperties.PerformanceTests.Tests[i].EndValue;
                                if (sceneProperties.PerformanceTests.Tests[i].UseMidSpeed)
                                    endSpeed = sceneProperties.PerformanceTests.Tests[i].MidSpeed;

                                // An end speed that MathsFunctions.Compare finds equal to
                                // double.MaxValue skips the unit division and is written
                                // unchanged.
                                if (MathsFunctions.Compare(endSpeed, double.MaxValue) != ValueIs.Equal)
                                {
                                    if (sceneProperties.PerformanceTests.Tests[i].SISpeedUnits == VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.mph)
                                        endSpeed = endSpeed / Constants.Velocity.KMH_MPH;
                                    else if (sceneProperties.PerformanceTests.Tests[i].SISpeedUnits == VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.knots)
                                        endSpeed = endSpeed / Constants.Velocity.KMH_KNOTS;
                                    else if (sceneProperties.PerformanceTests.Tests[i].SISpeedUnits == VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.mps)
                                        endSpeed = endSpeed / Constants.Velocity.KMH_MS;
                                    else if (sceneProperties.PerformanceTests.Tests[i].SISpeedUnits == VideoVBOXSetup.Data_Linked_Elements.SpeedUnits.fps)
                                        endSpeed = endSpeed / Constants.Velocity.KMH_FtS;
                                }

                                // Mid-speed tests are always ACCELDECEL. Otherwise the converted
                                // speeds decide: a start above the end gives DECEL, so 100 to 0
                                // decelerates, while equal speeds such as 50 and 50 give ACCEL.
                                if (sceneProperties.PerformanceTests.Tests[i].UseMidSpeed) laptiming.WriteLine("TestType=ACCELDECEL");
                                else if (startSpeedK > endSpeed) laptiming.WriteLine("TestType=DECEL");
                                else laptiming.WriteLine("TestType=ACCEL");
                                break;

                            // The distance is converted to metres. Feet are divided by the
                            // metres-to-feet factor. Kilometres, miles and nautical miles are
                            // multiplied by 1000, 1609.344 and 1853.24496. For example, 0.25 miles
                            // becomes 0.25 * 1609.344.
                            case PerformanceTestEndTypes.DISTANCE:
                                laptiming.WriteLine("TestType=DISTANCE");
                                // These ifs are not chained with else, but each tests a different
                                // unit, so at most one applies. Metres and any other unit pass
                                // through unchanged; for example 2 kilometres is written as 2000.
                                distance = sceneProperties.PerformanceTests.Tests[i].EndValue;
                                if (sceneProperties.PerformanceTests.Tests[i].SIDistanceUnits == VideoVBOXSetup.Data_Linked_Elements.DistanceUnits.feet)
                                    distance /= Constants.Distance.MetresToFeet();
                                if (sceneProperties.PerformanceTests.Tests[i].SIDistanceUnits == VideoVBOXSetup.Data_Linked_Elements.DistanceUnits.kilometres)
                                    distance *= 1000.0;
                                if (sceneProperties.PerformanceTests.Tests[i].SIDistanceUnits == VideoVBOXSetup.Data_Linked_Elements.DistanceUnits.miles)
                                    distance *= 1609.344;
                                if (sceneProperties.PerformanceTests.Tests[i].SIDistanceUnits == VideoVBOXSetup.Data_Linked_Elements.DistanceUnits.nauticalmiles)
                                    distance *= 1853.24496;
                                break;
                        }

                        // These three values use the default double format under en-GB, so they
                        // can carry many decimal places, unlike the one-decimal values in the
                        // config section.
                        laptiming.WriteLine(string.Format("StartSpeed={0}", startSpeedK.ToString()));
                        laptiming.WriteLine(string.Format("EndSpeed={0}", endSpeed.ToString()));
                        laptiming.WriteLine(string.Format("Distance={0}", distance.ToString()));

                        // OneFootRollout is written in capitals, while BeepEnabled writes the
                        // bool's own True or False.
                        if (sceneProperties.PerformanceTests.Tests[i].OneFootRollOut) laptiming.WriteLine("OneFootRollout=TRUE");
                        else laptiming.WriteLine("OneFootRollout=FALSE");

                        laptiming.WriteLine(string.Format("BeepEnabled={0}", sceneProperties.PerformanceTests.Tests[i].BeepAtEndOfTest));

                        // The unit names from HelperFunctions are upper-cased and written as #
                        // lines. They record the units the test was entered in, after the values
                        // above have been converted.
                        string speedUnit = HelperFunctions.SpeedUnits(sceneProperties.PerformanceTests.Tests[i].SISpeedUnits).ToUpper();

                        string distUnit = HelperFunctions.DistanceUnits(sceneProperties.PerformanceTests.Tests[i].SIDistanceUnits).ToUpper();
                        laptiming.WriteLine(string.Format("#Speed=" + speedUnit, i));
                        laptiming.WriteLine(string.Format("#Distance=" + distUnit, i));

                        laptiming.WriteLine(string.Format("[\\test{0}]", i));
                        laptiming.WriteLine();
                    }
                }

                // VBOLOGGER.cfg/VBHDLOGGER.cfg
                string configFileName = @"\VBOLOGGER.CFG";
                // The second assignment decides the name, so the channel list is always written to
                // VBHDLOGGER.CFG.
                configFileName = @"\VBHDLOGGER.CFG";

                // The file holds named sections, each closed by [end section]. Every channel line
                // has five quoted, comma-separated fields, and the last field is a printf-style
                // format or a keyword such as GPSTIME.
                using (TextWriter vboLogger = new StreamWriter(File.Open(saveDir + configFileName, FileMode.Create)))
                {
                    // VBOLOGGER.cfg
                    vboLogger.WriteLine("[vbo info]");
                    vboLogger.WriteLine("dirpath=\"/\"");
                    // The base name is lower-cased and given a trailing underscore, so Track
                    // becomes track_. The controller file writes the same name upper-cased and
                    // without the underscore.
                    vboLogger.WriteLine(string.Format("basename=\"{0}_\"", sceneProperties.LogOptions.BaseFileName.ToLower()));
                    vboLogger.WriteLine("[end section]");
                    vboLogger.WriteLine();

                    vboLogger.WriteLine("[extra comments]");
                    vboLogger.WriteLine("[end section]");
                    vboLogger.WriteLine();

                    // The section header and footer are always written, but the channel list
                    // between them is empty when NoVBO is set.
                    vboLogger.WriteLine("[required channels]");
                    if (!sceneProperties.LogOptions.NoVBO)
                    {
                        // GPS Data channels
                        if (sceneProperties.LogOptions.LogRlSats || sceneProperties.LogOptions.DigitalIoMode == DigitalIoMode.EventMarker) 
                            vboLogger.WriteLine("\"GPS RLSATS\",\"satellites\",\"sats\",\"\",\"%03d\"");
                        else 
                            vboLogger.WriteLine("\"GPS SATS\",\"satellites\",\"sats\",\"\",\"%03d\"");

                        // These GPS channels follow the satellite line in a fixed order whenever
                        // the list is written. The satellite line itself switches to the RLSATS
                        // form when raw satellites are logged or digital IO is in event-marker
                        // mode.
                        vboLogger.WriteLine("\"GPS TIME\",\"time\",\"time\",\"\",\"GPSTIME\"");
                        vboLogger.WriteLine("\"GPS LATITUDE:MINS\",\"latitude\",\"lat\",\"\",\"GPSLATITUDE\"");
                        vboLogger.WriteLine("\"GPS LONGITUDE:MINS\",\"longitude\",\"long\",\"\",\"GPSLONGITUDE\"");
                        vboLogger.WriteLine("\"GPS VELOCITY:KMH\",\"velocity kmh\",\"velocity\",\"kmh\",\"%07.3f\"");
                        vboLogger.WriteLine("\"GPS HEADING:DEGS\",\"heading\",\"heading\",\"degs\",\"%06.2f\"");

                        // Height and vertical speed use signed formats, so negative values keep
                        // their sign at a fixed width.
                        vboLogger.WriteLine("\"GPS HEIGHT:METRES\",\"height\",\"height\",\"m\",\"%+09.2f\"");
                        vboLogger.WriteLine("\"GPS VERTICALSPEED:MPS\",\"vertical velocity m/s\",\"vert-vel\",\"m/s\",\"%+07.2f\"");
                        vboLogger.WriteLine("\"GPS DGPSSTATUS\",\"dgps status\",\"dgps\",\"\",\"%03d\"");

                        // These flags keep each element-driven channel to a single line, even when
                        // several scene elements show the same source. The two drift flags are
                        // plain bools. bioFieldsDefined is a bit mask with one bit per source,
                        // from 1 up to 2097152, so all 22 sources fit in an int.
                        bool driftChannelDefined = false;
                        bool driftScoreChannelDefined = false;
                        int bioFieldsDefined = 0;
                        // Get DriftBox data
                        for (int i = 0; i < scene.Children.Count; i++)
                        {
                            // Only DataLinkedElement children are examined, in the scene's child
                            // order, which also sets the order of the channel lines written here.
                            if (scene.Children[i] is DataLinkedElement)
                            {
                                // Drift channel
                                if (((DataLinkedElement)scene.Children[i]).ElementParameterType == ElementParameterTypes.DriftBox)
                                {
                                    // Both sides are cast to string, so == compares text, not
                                    // references. The cast requires SelectedSource to hold a
                                    // string or null.
                                    if (!driftChannelDefined && (string)((DataLinkedElement)scene.Children[i]).SelectedSource == (string)Application.Current.Resources["DriftBoxParameters_Drift"])
                                    {
                                        driftChannelDefined = true;
                                        vboLogger.WriteLine("\"DRIFTBOX DRIFT\",\"drift\",\"drift\",\"degrees\",\"%+06.5E\"");
                                    }

                                    if (!driftScoreChannelDefined && (string)((DataLinkedElement)scene.Children[i]).SelectedSource == (string)Application.Current.Resources["DriftBoxParameters_Score"])
                                    {
                                        driftScoreChannelDefined = true;
                                        vboLogger.WriteLine("\"DRIFTBOX SCORE\",\"SCORE\",\"score\",\"\",\"%+06.5E\"");
                                    }
                                }
                                else if (((DataLinkedElement)scene.Children[i]).ElementParameterType == ElementParameterTypes.ZephyrBioHarness3)
                                {
                                    // Each source is tested on its own, and the bit test skips a
                                    // source that an earlier element already added. For example,
                                    // if two elements both show heart rate, the first sets 524288
                                    // and writes the line; the second finds that bit set and
                                    // writes nothing.
                                    DataLinkedElement dataLinkedElement = (DataLinkedElement)scene.Children[i];
                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_TimeStamp"]) && (bioFieldsDefined & 1) == 0)
                                    {
                                        bioFieldsDefined |= 1;
                                        vboLogger.WriteLine("\"BIOHARNESS3 TIMESTAMP\",\"bio timestamp\",\"bio_timestamp\",\"milliseconds\",\"%010d\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_EcgNoise"]) && (bioFieldsDefined & 2) == 0)
                                    {
                                        bioFieldsDefined |= 2;
                                        vboLogger.WriteLine("\"BIOHARNESS3 ECG_NOISE\",\"bio ecg noise\",\"bio_ecgnoise\",\"volts\",\"%+06.5f\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_Temperature"]) && (bioFieldsDefined & 4) == 0)
                                    {
                                        bioFieldsDefined |= 4;
                                        vboLogger.WriteLine("\"BIOHARNESS3 TEMPERATURE\",\"bio temperature\",\"bio_temperature\",\"degrees celcius\",\"%+06.5f\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_EcgAmplitude"]) && (bioFieldsDefined & 8) == 0)
                                    {
                                        bioFieldsDefined |= 8;
                                        vboLogger.WriteLine("\"BIOHARNESS3 ECG_AMPLITITUDE\",\"bio ecg amplitude\",\"bio_ecg_amplitude\",\"volts\",\"%+06.5f\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_SystemConfidence"]) && (bioFieldsDefined & 16) == 0)
                                    {
                                        bioFieldsDefined |= 16;
                                        vboLogger.WriteLine("\"BIOHARNESS3 SYS_CONFIDENCE\",\"bio sys confidence\",\"bio_sys_confidence\",\"percentage\",\"%03d\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_BatteryVoltage"]) && (bioFieldsDefined & 32) == 0)
                                    {
                                        bioFieldsDefined |= 32;
                                        vboLogger.WriteLine("\"BIOHARNESS3 BATTERY_VOLTAGE\",\"bio battery voltage\",\"bio_battery_voltage\",\"volts\",\"%+06.5f\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_DeviceTemperature"]) && (bioFieldsDefined & 64) == 0)
                                    {
                                        bioFieldsDefined |= 64;
                                        vboLogger.WriteLine("\"BIOHARNESS3 DEVICE_TEMPERATURE\",\"bio device temperature\",\"bio_device_temp\",\"degrees celcius\",\"%+06.5f\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_BatteryLevel"]) && (bioFieldsDefined & 128) == 0)
                                    {
                                        bioFieldsDefined |= 128;
                                        vboLogger.WriteLine("\"BIOHARNESS3 BATTERY_LEVEL\",\"bio battery level\",\"bio_battery_level\",\"percentage\",\"%03d\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_EcgWaveform"]) && (bioFieldsDefined & 256) == 0)
                                    {
                                        bioFieldsDefined |= 256;
                                        vboLogger.WriteLine("\"BIOHARNESS3 ECG_WAVEFORM\",\"bio ecg waveform\",\"bio_ecg_waveform\",\"volts\",\"%+06.5f\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_AccelerationX"]) && (bioFieldsDefined & 512) == 0)
                                    {
                                        bioFieldsDefined |= 512;
                                        vboLogger.WriteLine("\"BIOHARNESS3 ACCEL_X\",\"bio x accel\",\"bio_x_accel\",\"g\",\"%+06.5f\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_AccelerationY"]) && (bioFieldsDefined & 1024) == 0)
                                    {
                                        bioFieldsDefined |= 1024;
                                        vboLogger.WriteLine("\"BIOHARNESS3 ACCEL_Y\",\"bio y accel\",\"bio_y_accel\",\"g\",\"%+06.5f\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_AccelerationZ"]) && (bioFieldsDefined & 2048) == 0)
                                    {
                                        bioFieldsDefined |= 2048;
                                        vboLogger.WriteLine("\"BIOHARNESS3 ACCEL_Z\",\"bio z accel\",\"bio_z_accel\",\"g\",\"%+06.5f\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_AccelerationPeak"]) && (bioFieldsDefined & 4096) == 0)
                                    {
                                        bioFieldsDefined |= 4096;
                                        vboLogger.WriteLine("\"BIOHARNESS3 ACCEL_PEAK\",\"bio peak accel\",\"bio_peak_accel\",\"g\",\"%+06.5f\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_PostureAngle"]) && (bioFieldsDefined & 8192) == 0)
                                    {
                                        bioFieldsDefined |= 8192;
                                        vboLogger.WriteLine("\"BIOHARNESS3 POSTURE_ANGLE\",\"bio posture angle\",\"bio_posture_angle\",\"\",\"%+05d\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_LinkQuality"]) && (bioFieldsDefined & 16384) == 0)
                                    {
                                        bioFieldsDefined |= 16384;
                                        vboLogger.WriteLine("\"BIOHARNESS3 LINK_QUALITY\",\"bio link quality\",\"bio_link_quality\",\"\",\"%03d\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_SignalStrength"]) && (bioFieldsDefined & 32768) == 0)
                                    {
                                        bioFieldsDefined |= 32768;
                                        vboLogger.WriteLine("\"BIOHARNESS3 SIGNAL_STRENGTH\",\"bio signal strength\",\"bio_signal_strength\",\"dB\",\"%+03d\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_HeartRateInterval"]) && (bioFieldsDefined & 65536) == 0)
                                    {
                                        bioFieldsDefined |= 65536;
                                        vboLogger.WriteLine("\"BIOHARNESS3 HEART_RATE_INTERVAL\",\"bio heart rate interval\",\"bio_heart_rate_interval\",\"milliseconds\",\"%05d\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_HeartRateIntervalVariation"]) && (bioFieldsDefined & 131072) == 0)
                                    {
                                        bioFieldsDefined |= 131072;
                                        vboLogger.WriteLine("\"BIOHARNESS3 HEART_RATE_INTERVAL_VARIATON\",\"bio heart rate interval variation\",\"bio_heart_rate_interval_variation\",\"milliseconds\",\"%05d\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_HeartRateConfidence"]) && (bioFieldsDefined & 262144) == 0)
                                    {
                                        bioFieldsDefined |= 262144;
                                        vboLogger.WriteLine("\"BIOHARNESS3 HEART_RATE_CONFIDENCE\",\"bio heart rate confidence\",\"bio_heart_rate_confidence\",\"percentage\",\"%03d\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_HeartRate"]) && (bioFieldsDefined & 524288) == 0)
                                    {
                                        bioFieldsDefined |= 524288;
                                        vboLogger.WriteLine("\"BIOHARNESS3 HEART_RATE\",\"bio heart rate\",\"bio_heart_rate\",\"beats per minute\",\"%03d\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_BreathingWaveform"]) && (bioFieldsDefined & 1048576) == 0)
                                    {
                                        bioFieldsDefined |= 1048576;
                                        vboLogger.WriteLine("\"BIOHARNESS3 BREATHING_WAVEFORM\",\"bio breathing waveform\",\"bio_breathing_waveform\",\"\",\"%05d\"");
                                    }

                                    if (string.Equals((string)dataLinkedElement.SelectedSource, (string)Application.Current.Resources["Zephyr3Parameters_BreathingRate"]) && (bioFieldsDefined & 2097152) == 0)
                                    {
                                        bioFieldsDefined |= 2097152;
                                        vboLogger.WriteLine("\"BIOHARNESS3 BREATHING_RATE\",\"bio breathing rate\",\"bio_breathing_rate\",\"breaths per minute\",\"%+06.5f\"");
                                    }
                                }
                            }
                        }

                        // CAN Channels
                        for (int i = 0; i < sceneProperties.CAN.Inputs.Count; i++)
                        {
                            // Invalid inputs are skipped, but the number in CAN SIGNAL or CANRAW
                            // SLOT is still the input's list position, so three inputs with the
                            // middle one invalid give 0 and 2. Decoded inputs are cast to CANData
                            // and raw ones to RawCAN, so LogRawCan has to match the object's
                            // actual type or the cast throws.
                            if (sceneProperties.CAN.Inputs[i].IsValid)
                            {
                                if (!sceneProperties.CAN.Inputs[i].LogRawCan)
                                {
                                    vboLogger.Write("\"CAN SIGNAL" + i.ToString() + "\",\"");
                                    vboLogger.Write(((CANData)sceneProperties.CAN.Inputs[i]).Name + "\",\"");
                                    vboLogger.Write(((CANData)sceneProperties.CAN.Inputs[i]).Name + "\",\"");
                                    vboLogger.WriteLine(((CANData)sceneProperties.CAN.Inputs[i]).Units + "\",\"%+06.5E\"");
                                }
                                else
                                {
                                    vboLogger.Write("\"CANRAW SLOT" + i.ToString() + "\",\"");
                                    // The raw identifier is written as 0x and eight upper-case hex
                                    // digits, for example 0x000001A4, and is used for both name
                                    // fields.
                                    vboLogger.Write(string.Format("0x{0}", ((RawCAN)sceneProperties.CAN.Inputs[i]).Identifier.ToString("X8")) + "\",\"");
                                    vboLogger.Write(string.Format("0x{0}", ((RawCAN)sceneProperties.CAN.Inputs[i]).Identifier.ToString("X8")) + "\",\"");
                                    vboLogger.WriteLine("NONE\",\"CANRAW\"");
                                }
                            }
                        }

                        // Extra CAN channels are numbered after all the inputs, counting only
                        // channels marked Log: first the MIM01 list, then the micro list. For
                        // example, with 3 inputs and two logged MIM01 channels, those get SIGNAL3
                        // and SIGNAL4, and the first logged micro channel gets SIGNAL5. The
                        // predefcan section of the CAN file counts the same way from the same
                        // start, so the numbers match across both files.
                        int channelCount = sceneProperties.CAN.Inputs.Count;
                        foreach (MIM01Channel x in sceneProperties.CAN.MIM01Inputs)
                        {
                            if (x.Log)
                            {
                                vboLogger.Write("\"CAN SIGNAL" + channelCount.ToString() + "\",\"");
                                vboLogger.Write(x.Name + "\",\"");
                                vboLogger.Write(x.Name + "\",\"");
                                vboLogger.WriteLine(x.Units + "\",\"%+06.5E\"");
                                channelCount++;
                            }
                        }

                        foreach (MIM01Channel x in sceneProperties.CAN.MicroInputs)
                        {
                            if (x.Log)
                            {
                                vboLogger.Write("\"CAN SIGNAL" + channelCount.ToString() + "\",\"");
                                vboLogger.Write(x.Name + "\",\"");
                                vboLogger.Write(x.Name + "\",\"");
                                vboLogger.WriteLine(x.Units + "\",\"%+06.5E\"");
                                channelCount++;
                            }
                        }


                        // Only channels with at least one data source are listed. Every occurrence
                        // of the text pi in the equation becomes M_PI. The short name is the
                        // description with spaces turned into underscores, so Lap Delta becomes
                        // Lap_Delta.
                        foreach (MathsChannel mc in sceneProperties.MathsChannelSettings.Channels)
                        {
                            if (mc.DataSources != null && mc.DataSources.Count > 0)
                                vboLogger.WriteLine("\"" + mc.FormattedEquation.Replace("pi", "M_PI") + "\",\"" + mc.Description + "\",\"" + mc.Description.Replace(' ', '_') + "\",\"\",\"%+06.5E\"");
                        }

                        if (sceneProperties.GPSSettings.ReferenceHeadingEnabled)
                        {
                            // The bearing channel needs the feature enabled and at least one
                            // non-zero reference coordinate. GPS.CFG tests the same two conditions
                            // before writing the reference point.
                            if (sceneProperties.GPSSettings.ReferenceHeadingLatitudeMinutes != 0F || sceneProperties.GPSSettings.ReferenceHeadingLongitudeMinutes != 0F)
                            {
                                if (sceneProperties.GPSSettings.ReferenceHeadingUnits == AngleUnits.Radians)
                                    vboLogger.WriteLine("\"GPS HEADINGTOREF:RADIANS\",\"bearing\",\"bearing\",\"rads\",\"%06.2f\"");
                                else
                                    vboLogger.WriteLine("\"GPS HEADINGTOREF:DEGREES\",\"bearing\",\"bearing\",\"degs\",\"%06.2f\"");
                            }
                        }

                        // The two video sync channels close the list whenever it is written.
                        vboLogger.WriteLine("\"AVIMUX FILEINDEX\",\"avifileindex\",\"avifileindex\",\" \",\"%04d\"");
                        vboLogger.WriteLine("\"AVIMUX SYNCTIME\",\"avisynctime\",\"avitime\",\"s\",\"%09d\"");
                    }
                    vboLogger.WriteLine("[end section]");
                }

                // For HD video, none of the CAN, GPS or controller files below are written; the HD
                // settings object is asked to save into the same directory instead.
                if (sceneProperties.Video.Format != videoFormat.HD)
                {
                    // The CAN file is built in memory first, so the same bytes can be written out
                    // twice: once as a plain copy when required, and once through the encryption
                    // class.
                    using (MemoryStream stream = new MemoryStream())
                    using (StreamWriter canFile = new StreamWriter(stream))
                    {
                        // The file starts with a type line, then a system section holding the
                        // bitrate, the optional pltcan flag, the CAN mode flags and the
                        // acknowledgement setting.
                        canFile.WriteLine("type=CANCONFIG2");
                        canFile.WriteLine("[sysconfig]");
                        // The baud rate enum is written as its integer value.
                        canFile.WriteLine("bitrate=" + ((int)sceneProperties.CAN.BaudRate).ToString());
                        if (sceneProperties.SupportsPltOverCan && sceneProperties.PltOverCan.IsEnabled)
                            canFile.WriteLine("pltcan=enabled");

                        // Each listed mode writes both the rlcan and vcican flags; a mode not
                        // listed writes neither line.
                        if (sceneProperties.CAN.Mode == CANModes.Melmevo)
                        {
                            canFile.WriteLine("rlcan=enabled");
                            canFile.WriteLine("vcican=disabled");
                        }
                        else if (sceneProperties.CAN.Mode == CANModes.VCI)
                        {
                            canFile.WriteLine("rlcan=disabled");
                            canFile.WriteLine("vcican=enabled");
                        }
                        else if (sceneProperties.CAN.Mode == CANModes.MelmevoAndVci)
                        {
                            canFile.WriteLine("rlcan=enabled");
                            canFile.WriteLine("vcican=enabled");
                        }

                        // Acknowledgement is always written, as enabled or disabled.
                        if (sceneProperties.CAN.AcknowledgeCAN)
                            canFile.WriteLine("acks=enabled");
                        else
                            canFile.WriteLine("acks=disabled");

                        canFile.WriteLine("[\\sysconfig]");

                        canFile.WriteLine();
                        // The rlcan section is always written empty.
                        canFile.WriteLine("[rlcan]");
                        canFile.WriteLine("[\\rlcan]");
                        canFile.WriteLine();

                        canFile.WriteLine("[vcican]");
                        first = false;
                        // Every input is passed with its list index. The helper gets first by
                        // reference so it can update it between calls.
                        for (int i = 0; i < sceneProperties.CAN.Inputs.Count; i++)
                        {
                            WriteCanSignal(ref first, canFile, sceneProperties.CAN.Inputs[i], i);
                        }
                        canFile.WriteLine("[\\vcican]");

                        // Raw CAN entries get their own section only when the settings support raw
                        // logging; the same inputs and indices are passed again.
                        if (sceneProperties.CAN.SupportsLoggingRawCan)
                        {
                            canFile.WriteLine();
                            canFile.WriteLine("[rawcan]");
                            first = false;
                            for (int i = 0; i < sceneProperties.CAN.Inputs.Count; i++)
                            {
                                WriteRawCanSignal(ref first, canFile, sceneProperties.CAN.Inputs[i], i);
                            }
                            canFile.WriteLine("[\\rawcan]");
                        }
                        
                        canFile.WriteLine();
                        canFile.WriteLine("[cmdcan]");
                        first = false;
                        // Command entries are written only in user logging mode; other modes leave
                        // the section empty.
                        if (sceneProperties.LogOptions.Mode == LogModes.user)
                        {
                            for (int i = 0; i < sceneProperties.LogOptions.Advanced.Count; i++)
                            {
                                // Records whether the entry's signal was written, because events
                                // are attached only to a signal that is actually present in the
                                // file.
                                bool isLoggingEvents = false;

                                // Is this a CAN or MIM01 channel
                                if (sceneProperties.LogOptions.Advanced[i].Signal is newFullCAN)
                                {
                                    // A CAN signal qualifies only if it is still in the inputs
                                    // list. The number passed is the entry's position in the
                                    // advanced list, not its position in the inputs.
                                    int index = sceneProperties.CAN.Inputs.IndexOf((newFullCAN)sceneProperties.LogOptions.Advanced[i].Signal);

                                    if (index != -1)
                                    {
                                        WriteCanSignal(ref first, canFile, (newFullCAN)sceneProperties.LogOptions.Advanced[i].Signal, i);
                                        isLoggingEvents = true;
                                    }
                                }
                                else if (sceneProperties.LogOptions.Advanced[i].Signal is MIM01Channel)
                                {
                                    // A MIM01Channel is looked for in the MIM01 list first, and in
                                    // the micro list only when it is absent there. In either list
                                    // it qualifies only if marked Log.
                                    int index = sceneProperties.CAN.MIM01Inputs.IndexOf((MIM01Channel)sceneProperties.LogOptions.Advanced[i].Signal);

                                    if (index != -1)
                                    {
                                        if (sceneProperties.CAN.MIM01Inputs[index].Log)
                                        {
                                            WriteCanSignal(ref first, canFile, (MIM01Channel)sceneProperties.LogOptions.Advanced[i].Signal, i);
                                            isLoggingEvents = true;
                                        }
                                    }
                                    else
                                    {
                                        index = sceneProperties.CAN.MicroInputs.IndexOf((MIM01Channel)sceneProperties.LogOptions.Advanced[i].Signal);

                                        if (index != -1)
                                        {
                                            if (sceneProperties.CAN.MicroInputs[index].Log)
                                            {
                                                WriteCanSignal(ref first, canFile, (MIM01Channel)sceneProperties.LogOptions.Advanced[i].Signal, i);
                                                isLoggingEvents = true;
                                            }
                                        }
                                    }
                                }

                                // Setup the event handler - only if the can channel is actually being logged
                                if (isLoggingEvents)
                                {
                                    // Each event becomes one line of the form
                                    // CONTROL=EVENT=condition TRUE=action. A FALSE=action part is
                                    // added unless the false action is NONE. For example, a RANGE
                                    // event with minimum 10 and maximum 20 writes
                                    // CONTROL=EVENT=RANGE(10,20) TRUE= followed by the true
                                    // action's enum name.
                                    foreach (AdvancedLogEvent ev in sceneProperties.LogOptions.Advanced[i].Events)
                                    {
                                        StringBuilder sb = new StringBuilder();
                                        switch (ev.Condition)
                                        {
                                            case AdvancedLogConditions.EXISTS:
                                                sb.Append(string.Format("{0} ", ev.Condition));
                                                break;
                                            case AdvancedLogConditions.RANGE:
                                                sb.Append(string.Format("{0}({1},{2}) ", ev.Condition, ev.Minimum, ev.Maximum));
                                                break;
                                            // ABOVE, BELOW and EQUALS each take one argument, read
                                            // from Minimum. A condition not in the switch writes
                                            // only the TRUE part.
                                            case AdvancedLogConditions.ABOVE:
                                                sb.Append(string.Format("{0}({1}) ", ev.Condition, ev.Minimum));
                                                break;
                                            case AdvancedLogConditions.BELOW:
                                                sb.Append(string.Format("{0}({1}) ", ev.Condition, ev.Minimum));
                                                break;
                                            case AdvancedLogConditions.EQUALS:
                                                sb.Append(string.Format("{0}({1}) ", ev.Condition, ev.Minimum));
                                                break;
                                        }

                                        sb.Append(string.Format("TRUE={0}", ev.TrueAction));

                                        if (ev.FalseAction != AdvancedLogActions.NONE) sb.Append(string.Format(" FALSE={0}", ev.FalseAction));
                                        canFile.WriteLine(string.Format("CONTROL=EVENT={0}", sb.ToString()));
                                    }
                                }
                            }
                        }

                        canFile.WriteLine("[\\cmdcan]");

                        canFile.WriteLine();
                        canFile.WriteLine("[predefcan]");
                        first = false;
                        // Starts at the inputs count so these numbers line up with the CAN SIGNAL
                        // numbers in the channel list.
                        int signalIndex = sceneProperties.CAN.Inputs.Count;

                        foreach (var x in sceneProperties.CAN.MIM01Inputs)
                        {
                            if (x.Log)
                            {
                                // first is false only before the first block, so a blank line goes
                                // between blocks but not before the first one.
                                if (first) canFile.WriteLine();
                                first = true;
                                canFile.WriteLine("[signal]");
                                canFile.WriteLine("SIGNAL=" + signalIndex.ToString());
                                canFile.WriteLine("CHANNEL=" + x.ChannelDescription);
                                // Scale, offset and limits use the default number format under
                                // en-GB.
                                canFile.WriteLine("SCALE=" + x.Scale.ToString());
                                canFile.WriteLine("OFFSET=" + x.Offset.ToString());
                                canFile.WriteLine("MIN=" + x.Minimum.ToString());
                                canFile.WriteLine("MAX=" + x.Maximum.ToString());
                                canFile.WriteLine("NAME=" + x.Name);
                                canFile.WriteLine("UNITS=" + x.Units);
                                canFile.WriteLine("[\\signal]");
                                signalIndex++;
                            }
                        }

                        // Micro inputs continue the same numbering after the MIM01 channels, again
                        // counting only those marked Log.
                        foreach (var x in sceneProperties.CAN.MicroInputs)
                        {
                            if (x.Log)
                            {
                                if (first) canFile.WriteLine();
                                first = true;
                                canFile.WriteLine("[signal]");
                                canFile.WriteLine("SIGNAL=" + signalIndex.ToString());
                                canFile.WriteLine("CHANNEL=" + x.ChannelDescription);
                                canFile.WriteLine("SCALE=" + x.Scale.ToString());
                                canFile.WriteLine("OFFSET=" + x.Offset.ToString());
                                canFile.WriteLine("MIN=" + x.Minimum.ToString());
                                canFile.WriteLine("MAX=" + x.Maximum.ToString());
                                canFile.WriteLine("NAME=" + x.Name);
                                canFile.WriteLine("UNITS=" + x.Units);
                                canFile.WriteLine("[\\signal]");
                                signalIndex++;
                            }
                        }

                        // A blank line always comes before the closing tag, even when no signal
                        // was written.
                        canFile.WriteLine();
                        canFile.WriteLine("[\\predefcan]");

                        // If enabled write out the PLT ID
                        if (sceneProperties.SupportsPltOverCan && sceneProperties.PltOverCan.IsEnabled)
                        {
                            canFile.WriteLine();
                            canFile.WriteLine("[pltcan]");
                            // The identifier is written as eight upper-case hex digits. An
                            // extended identifier has bit 31 set by OR with 0x80000000, which
                            // needs unchecked because that value does not fit in an int; so 0x123
                            // extended is written as 0x80000123.
                            int pltID = sceneProperties.PltOverCan.Identifier;
                            if (sceneProperties.PltOverCan.IsExtended) pltID |= unchecked((int)0x80000000);
                            canFile.WriteLine(string.Format("ID=0,0x{0}", pltID.ToString("X8")));
                            canFile.WriteLine("[\\pltcan]");
                        }

                        // Flush pushes the writer's buffered text into the memory stream; without
                        // it, the stream could hold less than was written.
                        canFile.Flush();

                        // Rewound so the plain copy is read from the start.
                        stream.Position = 0;

                        if (sceneProperties.IsTexOrMatt)
                        {
                            //outputs a file for VBOX Tex to easily read
                            using (FileStream tex_stream = new FileStream(saveDir + @"\" + "CAN Raw.CFG", FileMode.Create, FileAccess.Write))
                            {
                                // The whole stream is copied into one array sized to the stream
                                // length and written out unencrypted.
                                byte[] temparr = new byte[stream.Length];
                                stream.Read(temparr, 0, (int)stream.Length);
                                tex_stream.Write(temparr, 0, temparr.Length);
                            }
                        }

                        // Rewound again because the copy above left the position at the end. The
                        // encryption call gets the stream and the output path.
                        stream.Position = 0;

                        //Encrypt using triple DES before writing to CFG
                        TripleDESEncryption des = new TripleDESEncryption();
                        des.Encrypt(stream, saveDir + @"\" + "CAN.CFG");
                    }

                    // GPS.CFG
                    using (TextWriter gpsFile = new StreamWriter(File.Open(saveDir + @"\" + "GPS.CFG", FileMode.Create)))
                    {
                        gpsFile.WriteLine("[system info]");
                        // The local offset is the time zone's base UTC offset in seconds, plus one
                        // hour when daylight saving is flagged. For example, a base offset of +1
                        // hour with daylight saving gives 3600 + 3600 = 7200. The zone id and the
                        // flag follow as # lines.
                        double daylightSavingSeconds = (sceneProperties.SystemSettings.IsDaylightSavingTime) ? 3600 : 0;
                        gpsFile.WriteLine(string.Format("localtimeoffset={0}", (sceneProperties.SystemSettings.TimeZone.BaseUtcOffset.TotalSeconds + daylightSavingSeconds)));
                        gpsFile.WriteLine(string.Format("#timezone={0}", sceneProperties.SystemSettings.TimeZone.Id));
                        gpsFile.WriteLine(string.Format("#isDaylightSaving={0}", sceneProperties.SystemSettings.IsDaylightSavingTime));
                        // Smoothing levels are written in their default format.
                        gpsFile.WriteLine(string.Format("smthlvlvelocity={0}", sceneProperties.Smoothing.Speed));
                        gpsFile.WriteLine(string.Format("smthlvllatacc={0}", sceneProperties.Smoothing.LatAcc));
                        gpsFile.WriteLine(string.Format("smthlvllngacc={0}", sceneProperties.Smoothing.LongAcc));
                        gpsFile.WriteLine(string.Format("smthlvlradiusofturn={0}", sceneProperties.Smoothing.RadiusOfTurn));
                        if (sceneProperties.LogOptions.GeoFencing.Regions.Count > 0)
                        {
                            StringBuilder sb = new StringBuilder();
                            // Each region gets its own geofenceregion line: the point count, then
                            // each point as (Y,X), separated by commas. For example, a three-point
                            // region gives 3,(y0,x0),(y1,x1),(y2,x2).
                            foreach (GeoFencingRegion reg in sceneProperties.LogOptions.GeoFencing.Regions)
                            {
                                sb = new StringBuilder();
                                sb.Append(reg.Points.Count);
                                sb.Append(',');

                                for (int i = 0; i < reg.Points.Count; i++)
                                {
                                    sb.Append(string.Format("({0},{1})", reg.Points[i].Y, reg.Points[i].X));
                                    if (i < reg.Points.Count - 1) sb.Append(',');
                                }
                                gpsFile.WriteLine(string.Format("geofenceregion={0}", sb.ToString()));
                            }
                        }
                        if (sceneProperties.GPSSettings.ReferenceHeadingEnabled)
                        {
                            if (sceneProperties.GPSSettings.ReferenceHeadingLatitudeMinutes != 0F || sceneProperties.GPSSettings.ReferenceHeadingLongitudeMinutes != 0F)
                            {

                                gpsFile.WriteLine(string.Format("#referenceHeadingUnits={0}", sceneProperties.GPSSettings.ReferenceHeadingUnits == AngleUnits.Radians ? "radians" : "degrees"));
                                // The reference point is written from the Minutes and Metres
                                // properties as stored, with no conversion.
                                gpsFile.WriteLine(string.Format("referenceforheadinglatitude={0}", sceneProperties.GPSSettings.ReferenceHeadingLatitudeMinutes));
                                gpsFile.WriteLine(string.Format("referenceforheadinglongitude={0}", sceneProperties.GPSSettings.ReferenceHeadingLongitudeMinutes));
                                gpsFile.WriteLine(string.Format("referenceforheadingaltitude={0}", sceneProperties.GPSSettings.ReferenceHeadingAltitudeMetres));
                            }
                        }
                        gpsFile.WriteLine("[end section]");
                        gpsFile.WriteLine();

                        // Only the two listed engines get a section; any other engine writes
                        // nothing after the system section.
                        switch (sceneProperties.GPSSettings.GPSEngine)
                        {
                            case GPSEngineTypes.uBlox:
                                gpsFile.WriteLine("[ublox config]");
                                gpsFile.WriteLine("msg=F100,10");
                                gpsFile.WriteLine("[end section]");
                                break;
                            case GPSEngineTypes.SX2:
                                gpsFile.WriteLine("[sx config]");
                                // A DGPS mode not in the switch writes no dgps line.
                                switch (sceneProperties.GPSSettings.DGPSMode)
                                {
                                    case DGPSModes.None:
                                        gpsFile.WriteLine("dgps=none");
                                        break;
                                    case DGPSModes.RTCM:
                                        gpsFile.WriteLine("dgps=rtcm");
                                        break;
                                    case DGPSModes.RTK:
                                        gpsFile.WriteLine("dgps=rtk");
                                        break;
                                    case DGPSModes.SBAS:
                                        gpsFile.WriteLine("dgps=sbas");
                                        break;
                                }
                                gpsFile.WriteLine("msg=BIN,1,20");
                                // GLONASS is turned off only when the settings say GPS only.
                                gpsFile.WriteLine(string.Format("glonass={0}", sceneProperties.GPSSettings.IsGpsOnly ? "false" : "true"));
                                gpsFile.WriteLine("[end section]");
                                break;
                        }
                    }
                    // VBCONTROLLER.cfg
                    using (TextWriter vbcontroller = new StreamWriter(File.Open(saveDir + @"\" + "VBCONTROLLER.CFG", FileMode.Create)))
                    {
                        vbcontroller.WriteLine("[preferred drive info]");
                        // The two drives are listed with the preferred one first. Any other value
                        // throws: the using block still closes this file and the finally block
                        // restores the culture, but SOFTWARE.CFG is not written.
                        switch (sceneProperties.LogOptions.PreferredDrive)
                        {
                            case PreferredDriveInformation.SdCard:
                                vbcontroller.WriteLine("sdcard");
                                vbcontroller.WriteLine("usbdrive");
                                break;
                            case PreferredDriveInformation.UsbDrive:
                                vbcontroller.WriteLine("usbdrive");
                                vbcontroller.WriteLine("sdcard");
                                break;
                            default:
                                throw new ArgumentOutOfRangeException("PreferredDriveInformation value not handled - Saving VBCONTROLLER.CFG");
                        }
                        vbcontroller.WriteLine("[end section]");
                        vbcontroller.WriteLine();

                        vbcontroller.WriteLine("[logging options]");
                        vbcontroller.WriteLine("minspeed=0.8");

                        // Manual mode writes a fixed minimum speed of 999 and a moving log mode
                        // instead of its own values. Other modes write RecMinSpeed to one decimal
                        // place and the mode's enum name.
                        if (sceneProperties.LogOptions.Mode == LogModes.manual)
                            vbcontroller.WriteLine("recminspeed=999");
                        else
                            vbcontroller.WriteLine(string.Format("recminspeed={0}", sceneProperties.LogOptions.RecMinSpeed.ToString("0.0")));

                        vbcontroller.WriteLine(string.Format("stoplogdelay={0}", sceneProperties.LogOptions.StopLogDelay.ToString("0.0")));

                        if (sceneProperties.LogOptions.Mode == LogModes.manual)
                            vbcontroller.WriteLine("logmode=moving");
                        else
                            vbcontroller.WriteLine(string.Format("logmode={0}", sceneProperties.LogOptions.Mode.ToString()));

                        // Bools are lower-cased here, giving true or false, unlike the True or
                        // False in the lap-timing file.
                        vbcontroller.WriteLine(string.Format("nocamnovideo={0}", sceneProperties.Video.NoCameraNoVideo.ToString().ToLower()));
                        vbcontroller.WriteLine(string.Format("updateheadingminspeed={0}", sceneProperties.GPSSettings.HeadingLockMinimumSpeed.ToString("0.0")));

                        // The geofence mode appears only when regions exist. Internal means
                        // inside, and any other setting means outside.
                        if (sceneProperties.LogOptions.GeoFencing.Regions.Count > 0)
                            vbcontroller.WriteLine(string.Format("geofencemode={0}", sceneProperties.LogOptions.GeoFencing.LogRegion == GeoFencingLogRegion.Internal ? "inside" : "outside"));

                        // Event-marker mode also switches the satellite channel to the RLSATS form
                        // in the channel list; every other mode writes loggingctrl.
                        vbcontroller.WriteLine(string.Format("digiomode={0}", (sceneProperties.LogOptions.DigitalIoMode == DigitalIoMode.EventMarker) ? "eventmarker" : "loggingctrl"));
                        vbcontroller.WriteLine("[end section]");
                        vbcontroller.WriteLine();

                        // Write out the VBo base filename
                        vbcontroller.WriteLine("[vbo info]");
                        vbcontroller.WriteLine("dirpath=\"media\"");
                        // The base name is upper-cased, and the avi section below uses the same
                        // upper-cased name in the same media directory.
                        vbcontroller.WriteLine(string.Format("basename=\"{0}\"", sceneProperties.LogOptions.BaseFileName.ToUpper()));
                        vbcontroller.WriteLine(string.Format("usetimename={0}", sceneProperties.LogOptions.UseTimeName.ToString().ToLower()));
                        vbcontroller.WriteLine(string.Format("usebarcodescanner={0}", sceneProperties.LogOptions.IsBarcodeScannerEnabled.ToString().ToLower()));

                        if (sceneProperties.LogOptions.NoVBO)
                            vbcontroller.WriteLine("novbo=true");
                        else
                            vbcontroller.WriteLine("novbo=false");

                        vbcontroller.WriteLine("[end section]");
                        vbcontroller.WriteLine();

                        // Write out the AVI base filename
                        vbcontroller.WriteLine("[avi info]");
                        vbcontroller.WriteLine("dirpath=\"media\"");
                        vbcontroller.WriteLine(string.Format("basename=\"{0}\"", sceneProperties.LogOptions.BaseFileName.ToUpper()));
                        vbcontroller.WriteLine("[end section]");
                        vbcontroller.WriteLine();

                        vbcontroller.WriteLine("[serialcomms info]");
                        // A serial application value not listed writes no app line.
                        switch (sceneProperties.SerialApplication)
                        {
                            case SerialApplications.None:
                                vbcontroller.WriteLine("app=\"none\"");
                                break;
                            case SerialApplications.DriftBox:
                                vbcontroller.WriteLine("app=\"driftbox\"");
                                break;
                            case SerialApplications.OLED:
                                vbcontroller.WriteLine("app=\"oled\"");
                                break;
                            case SerialApplications.BarCodeScanner:
                                vbcontroller.WriteLine("app=\"barcodescanner\"");
                                break;
                            case SerialApplications.VBoxComms:
                                vbcontroller.WriteLine("app=\"vboxcomms\"");
                                break;
                            case SerialApplications.ZephyrBioharness3:
                                vbcontroller.WriteLine("app=\"bioharness3\"");
                                break;
                        }

                        // A bit mask of display channels. PLT over CAN sets 0x02 and 0x04 together
                        // as 0x06, and each child layer showing reference lap time, lap time or
                        // delta time adds 0x01, 0x02 or 0x04. For example, PLT enabled plus a
                        // reference lap time layer gives 0x07, written as two lower-case hex
                        // digits.
                        int oledChannels = sceneProperties.SupportsPltOverCan && sceneProperties.PltOverCan.IsEnabled ? 0x06 : 0x00;

                        // Reads ChildLayers from the same resource object as sceneProperties. Only
                        // predictive lap timing layers whose selected source is a string are
                        // considered, and they are compared by text with the resource names.
                        foreach (ChildLayer x in ((SceneProperties)System.Windows.Application.Current.Resources["currentSceneProperties"]).ChildLayers)
                        {
                            if (x.Child.ElementParameterType == ElementParameterTypes.PredictiveLapTiming && x.Child.SelectedSource is string)
                            {
                                string paramName = (string)x.Child.SelectedSource;
                                if (paramName == (string)System.Windows.Application.Current.Resources["PredictiveLapTimingParameters_ReferenceLapTime"])
                                    oledChannels |= 0x01;
                                else if (paramName == (string)System.Windows.Application.Current.Resources["PredictiveLapTimingParameters_LapTime"])
                                    oledChannels |= 0x02;
                                else if (paramName == (string)System.Windows.Application.Current.Resources["PredictiveLapTimingParameters_DeltaT"])
                                    oledChannels |= 0x04;
                            }
                        }
                        vbcontroller.WriteLine(string.Format("oledchannels=0x{0}", oledChannels.ToString("x2")));
                        vbcontroller.WriteLine("[end section]");
                    }
                }
                else
                {
                    // HD formats save through the HD settings object, with the same directory and
                    // settings.
                    sceneProperties.VBoxHD.SaveSettings(saveDir, sceneProperties);
                }

                // SOFTWARE.cfg
                using (FileStream swStream = new FileStream(saveDir + @"\SOFTWARE.CFG", FileMode.Create))
                {
                    // SOFTWARE.CFG is indented XML under a root element that carries a fixed
                    // version attribute.
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    using (XmlWriter sw = XmlWriter.Create(swStream, settings))
                    {
                        sw.WriteStartDocument();
                        sw.WriteStartElement("VideoVBOXSetup");
                        sw.WriteAttributeString("version", "01.00.0001");

                        // The maths section is written only when channels exist, and it lists
                        // every channel, including those without data sources that the channel
                        // list left out. Each Channel element wraps one Details element with the
                        // name and the M_PI-substituted equation as attributes.
                        if (sceneProperties.MathsChannelSettings.Channels.Count > 0)
                        {
                            // Write out the Maths Channels
                            sw.WriteStartElement("MATHS_CHANNELS");
                            foreach (MathsChannel mc in sceneProperties.MathsChannelSettings.Channels)
                            {
                                sw.WriteStartElement("Channel");

                                sw.WriteStartElement("Details");
                                sw.WriteAttributeString("Name", mc.Name);
                                string equation = mc.FormattedEquation.Replace("pi", "M_PI");

                                sw.WriteAttributeString("Equation", equation);
                                sw.WriteEndElement();
                                sw.WriteEndElement();
                            }
                            sw.WriteEndElement();
                        }

                        if (sceneProperties.LogOptions.GeoFencing.Regions.Count > 0)
                        {
                            // Each region adds its own GEOFENCING element directly under the root,
                            // with the region name as its text.
                            foreach (GeoFencingRegion reg in sceneProperties.LogOptions.GeoFencing.Regions)
                            {
                                sw.WriteStartElement("GEOFENCING");
                                sw.WriteString(reg.Name);
                                sw.WriteEndElement();
                            }
                        }

                        // Closes the root element; WriteEndDocument then closes any elements still
                        // open.
                        sw.WriteEndElement();
                        sw.WriteEndDocument();
                    }
                }
            }
            finally
            {
                // Restores the caller's culture even when a write or the preferred-drive check
                // throws.
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }

        #endregion
    }
}
