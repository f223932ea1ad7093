/*
 * Tests shared data-type helpers without WPF: enum display text looked up in a resource table,
 * tolerant double comparison, mapping a range onto pixels, latitude and longitude held as minutes
 * of arc and written in two formats, cloning and clearing a CAN signal, and the split-gate file.
 * The split-file test writes the file with a copy of the dialog's save routine, then reads it with
 * FileRoutines.ReadSplitFile, so the two halves of the format are checked against each other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Globalized_Enum;
using Melmevo.DataTypes;
using Melmevo.DataTypes.CAN;
using Melmevo.FileRoutines;
using Melmevo.Maths;
using Xunit;

namespace VideoVBOXSetup.Tests
{
    // GlobalizedStringConverter and ResourceEnumConverter read Application.Current.Resources, which
    // cannot load here; these tests run their shared rule on a plain dictionary instead.
    public class GlobalizedStringConverterTests
    {
        /// <summary>
        /// Red has both an attribute and a resource, Green has an attribute but no resource, and
        /// Blue has no attribute, so each lookup path is covered.
        /// </summary>
        private enum Colour
        {
            [GlobalizedDescription("Colour", "Red")]
            Red,
            [GlobalizedDescription("Colour", "Green")]
            Green,
            Blue
        }

        [Fact]
        public void TextComesFromTheEnumMemberResourceAndReadsBack()
        {
            // The key "Colour_Red" is what the Red member's attribute arguments lead to, so Red
            // shows as "Rouge" while Green finds nothing.
            Hashtable resources = new Hashtable { { "Colour_Red", "Rouge" } };

            Assert.Equal("Rouge", EnumText.ToText(Colour.Red, resources));
            Assert.Equal(Colour.Red, EnumText.FindValue(typeof(Colour), "Rouge", resources));
        }

        [Fact]
        public void MemberNameStandsInWhenThereIsNoResource()
        {
            Hashtable resources = new Hashtable { { "Colour_Red", "Rouge" } };

            Assert.Equal("Green", EnumText.ToText(Colour.Green, resources));
            Assert.Equal("Blue", EnumText.ToText(Colour.Blue, resources));
            // With no resource table at all, even Red falls back to its member name.
            Assert.Equal("Red", EnumText.ToText(Colour.Red, null));
            Assert.Equal(Colour.Green, EnumText.FindValue(typeof(Colour), "Green", resources));
            // Once Red's text is "Rouge", the member name "Red" no longer matches anything, so
            // FindValue gives null rather than falling back to the member.
            Assert.Null(EnumText.FindValue(typeof(Colour), "Red", resources));
        }
    }

    public class MathsFunctionsTests
    {
        [Fact]
        public void CompareIsEqualWithinTheToleranceAndOrdersBeyondIt()
        {
            // An eighth of a mile entered in metres and converted to feet, as the performance tests compare it.
            Assert.Equal(ValueIs.Equal, MathsFunctions.Compare(201.168 / 0.3048, 660));
            // A difference of 1e-6 already lies outside the tolerance, so Compare orders these
            // values instead of calling them equal.
            Assert.Equal(ValueIs.IsGreaterThan, MathsFunctions.Compare(660 + 1e-6, 660));
            Assert.Equal(ValueIs.IsLessThan, MathsFunctions.Compare(660 - 1e-6, 660));
            Assert.Equal(ValueIs.Equal, MathsFunctions.Compare(double.MaxValue, double.MaxValue));
        }

        [Fact]
        public void FindExactValueMapsTheRangeOntoPixels()
        {
            // GPlot: on the -2..2 default range and a width of 200, x = 1 sits at 150.
            Assert.Equal(150, MathsFunctions.FindExactValue(-2, 2, 1, 0, 200), 9);
        }
    }

    public class LatLongTests
    {
        [Fact]
        public void DecimalDegreesAreTheMinutesOverSixty()
        {
            // Values are minutes of arc: 3150.5 / 60 = 52.5083333 degrees and -90.75 / 60 =
            // -1.5125 degrees, written to seven decimals.
            latitude north = 3150.5;
            longitude west = -90.75;

            Assert.Equal("52.5083333", north.ToString(LatLongFormat.D_DecimalDegrees));
            Assert.Equal("-1.5125000", west.ToString(LatLongFormat.D_DecimalDegrees));
        }

        [Fact]
        public void DegMinSecPointWritesDegreesMinutesAndTenthsOfSecondsAndReadsBack()
        {
            latitude north = 3150.44;   // 52°30'26.4"
            longitude west = -90.75;    // -1°30'45.0"
            // This is -30.99933 minutes, which is -0°30'59.96"; rounding the seconds to tenths
            // gives 60.0, which carries into the minutes as -0°31'00.0", so the text is
            // "-0.31000".
            longitude nearlyAMinute = -(30 + 59.96 / 60);

            // In this format the digits after the point are two of minutes, two of whole seconds
            // and one of tenths: 52°30'26.4" becomes "52.30264".
            Assert.Equal("52.30264", north.ToString(LatLongFormat.deg_min_sec_point));
            Assert.Equal("-1.30450", west.ToString(LatLongFormat.deg_min_sec_point));
            Assert.Equal("-0.31000", nearlyAMinute.ToString(LatLongFormat.deg_min_sec_point));
            Assert.Equal("0.00000", new longitude().ToString(LatLongFormat.deg_min_sec_point));
            // Parsing goes the other way, back to minutes of arc: "52.30264" gives 52 × 60 + 30 +
            // 26.4/60 = 3150.44.
            Assert.Equal(3150.44, latitude.Parse("52.30264", LatLongFormat.deg_min_sec_point), 9);
            Assert.Equal(-90.75, longitude.Parse("-1.30450", LatLongFormat.deg_min_sec_point), 9);
        }
    }

    public class FullCANTests
    {
        /// <summary>
        /// Every property is set to a value other than its default, so any field that Clone or
        /// Clear skips shows up in the asserts.
        /// </summary>
        private static FullCAN MakeSignal()
        {
            return new FullCAN
            {
                Name = "Brake pressure",
                Units = "bar",
                Offset = -10,
                Scale = 0.1,
                Minimum = -10,
                Maximum = 200,
                Identifier = 0x1A4,
                IdFormat = IdFormats.Extended,
                StartBit = 12,
                Length = 16,
                DataFormat = DataFormats.Signed,
                Endian = Endians.Big,
                IsEncrypted = true
            };
        }

        [Fact]
        public void CloneCarriesEveryFieldAcrossAndRaisesPropertyChanged()
        {
            FullCAN source = MakeSignal();
            FullCAN target = new FullCAN();
            List<string> changed = new List<string>();
            target.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            source.Clone(target);

            // The names must arrive in this exact order, one each, so Clone sets the properties
            // one by one in this sequence and raises an event for each.
            Assert.Equal(new[] { "Name", "Units", "Offset", "Scale", "Minimum", "Maximum", "Identifier", "IdFormat",
                "StartBit", "Length", "DataFormat", "Endian", "IsEncrypted" }, changed);
            // Comparing every public property through TypeDescriptor also catches a property added
            // later that Clone does not copy.
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(FullCAN)))
            {
                Assert.Equal(property.GetValue(source), property.GetValue(target));
            }
        }

        [Fact]
        public void ClearLeavesTheEmptySignalTheEditorChecksFor()
        {
            FullCAN signal = MakeSignal();

            signal.Clear();

            Assert.True(string.IsNullOrEmpty(signal.Name) && signal.Identifier == 0 && signal.Length == 0);
            // Scale does not go to zero like the other numbers; Clear sets it back to 1.0.
            Assert.Equal(1.0, signal.Scale);
            Assert.False(signal.IsEncrypted);
        }
    }

    public class SplitFileTests : TempFolderTest
    {
        [Fact]
        public void ReadsBackTheGatesAndNamesExecuteSaveSplitsWrote()
        {
            Splits saved = new Splits
            {
                // Minutes of arc on the 0.1" grid of the file; longitude west positive, one east.
                new splitPositionInformation(splitType.Start, "Pit straight", 90.75, 3150.44, 90.8, 3150.5),
                new splitPositionInformation(splitType.Finish, string.Empty, -5.5, 3151, -5.45, 3151.1),
                new splitPositionInformation(splitType.Split, "Turn 1", 91.2, 3149.9, 91.25, 3149.95),
                new splitPositionInformation(splitType.Split, "Split", 92, 3149, 92.1, 3149.1)
            };
            // The folder comes from TempFolderTest, so the file is removed with it after the test.
            string file = Path.Combine(folder, "TRACK.SPL");
            WriteAsExecuteSaveSplits(file, saved);

            Splits read = FileRoutines.ReadSplitFile(file);

            Assert.Equal(saved.Count, read.Count);
            // The fourth gate is named "Split", the same as splitType.Split.ToString(), so it is
            // expected back with an empty name.
            for (int i = 0; i < saved.Count; i++)
            {
                Assert.Equal(saved[i].Type, read[i].Type);
                // A name equal to the type's text is not written, so it reads back empty.
                Assert.Equal(saved[i].Name == saved[i].Type.ToString() ? string.Empty : saved[i].Name, read[i].Name);
                // Longitudes are negated when written and must be negated again by ReadSplitFile
                // for these to match to nine places.
                Assert.Equal(saved[i].X_Longitude, read[i].X_Longitude, 9);
                Assert.Equal(saved[i].Y_Latitude, read[i].Y_Latitude, 9);
                Assert.Equal(saved[i].X_LongitudeMinus10, read[i].X_LongitudeMinus10, 9);
                Assert.Equal(saved[i].Y_LatitudeMinus10, read[i].Y_LatitudeMinus10, 9);
            }
        }

        [Fact]
        public void WithoutAStartFinishLineItsSectionHoldsZeros()
        {
            Splits saved = new Splits { new splitPositionInformation(splitType.Finish, "Line", 90.75, 3150.44, 90.8, 3150.5) };
            string file = Path.Combine(folder, "FINISH.SPL");
            WriteAsExecuteSaveSplits(file, saved);

            Splits read = FileRoutines.ReadSplitFile(file);

            string[] lines = File.ReadAllLines(file);
            // The zero line must come straight after the bare section header, which is the exact
            // text written when no Start gate exists.
            Assert.Equal("0.00000 0.00000 0.00000 0.00000", lines[Array.IndexOf(lines, "[Start finish]") + 1]);
            // The finish name follows the " ¬ " separator inside the brackets.
            Assert.Contains("[finish ¬ Line]", lines);
            Assert.Equal(splitType.Finish, Assert.Single(read).Type);
            Assert.Equal("Line", read[0].Name);
        }

        /// <summary>
        /// LapTimingSettings.ExecuteSaveSplits, line for line, but for the dialog; its name check
        /// ResourceEnumConverter.ConvertToString gives the member name without WPF resources.
        /// </summary>
        private static void WriteAsExecuteSaveSplits(string fileName, Splits splits)
        {
            using (TextWriter tw = new StreamWriter(fileName))
            {
                tw.WriteLine("Start finish line and splits data file");
                tw.WriteLine(string.Format("File created on {0} at {1}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString()));
                tw.WriteLine();

                tw.Write("[Start finish");
                bool startCreated = false;
                // Only the first Start gate is written; any further Start entries are dropped, and
                // the same holds for Finish.
                foreach (splitPositionInformation item in splits.Where(item => item.Type == splitType.Start).Take(1))
                {
                    startCreated = true;
                    WriteGate(tw, item);
                }
                // With no gate the header still needs its closing bracket, then an all-zero
                // coordinate line and a blank line, so every section keeps the same three-line
                // shape.
                if (!startCreated)
                {
                    tw.WriteLine("]");
                    tw.WriteLine("0.00000 0.00000 0.00000 0.00000");
                    tw.WriteLine();
                }

                tw.Write("[finish");
                bool finishCreated = false;
                foreach (splitPositionInformation item in splits.Where(item => item.Type == splitType.Finish).Take(1))
                {
                    finishCreated = true;
                    WriteGate(tw, item);
                }
                if (!finishCreated)
                {
                    tw.WriteLine("]");
                    tw.WriteLine("0.00000 0.00000 0.00000 0.00000");
                    tw.WriteLine();
                }

                // Split sections are numbered from 1 in list order and padded with empty sections
                // up to "[split 20]": two splits give sections 1 and 2 with gates, then 3 to 20
                // zeroed.
                int numberOfSplits = 1;
                foreach (splitPositionInformation item in splits.Where(item => item.Type == splitType.Split))
                {
                    tw.Write(string.Format("[split {0}", numberOfSplits));
                    WriteGate(tw, item);
                    numberOfSplits++;
                }
                while (numberOfSplits < 21)
                {
                    tw.WriteLine(string.Format("[split {0}]", numberOfSplits));
                    tw.WriteLine("0.00000 0.00000 0.00000 0.00000");
                    tw.WriteLine();
                    numberOfSplits++;
                }
            }
        }

        private static void WriteGate(TextWriter tw, splitPositionInformation item)
        {
            // The name goes inside the header only when it adds something; an empty name or one
            // equal to the type's text just closes the bracket.
            if ((item.Name != string.Empty) && (item.Name != item.Type.ToString()))
            {
                tw.WriteLine(string.Format(" ¬ {0}]", item.Name));
            }
            else
            {
                tw.WriteLine("]");
            }
            // The file keeps the longitude with the opposite sign to splitPositionInformation, so
            // both longitude corners are negated before formatting, while latitudes are written as
            // they are.
            longitude x = -item.X_Longitude;
            longitude x10 = -item.X_LongitudeMinus10;
            tw.WriteLine(string.Format("{0} {1} {2} {3}", x.ToString(LatLongFormat.deg_min_sec_point), item.Y_Latitude.ToString(LatLongFormat.deg_min_sec_point), x10.ToString(LatLongFormat.deg_min_sec_point), item.Y_LatitudeMinus10.ToString(LatLongFormat.deg_min_sec_point)));
            tw.WriteLine();
        }
    }
}
