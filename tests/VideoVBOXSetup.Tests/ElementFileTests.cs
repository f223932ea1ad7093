/*
 * Tests the WPF-free parts that the element loaders share: writing and reading the element list of
 * a scene file, and splitCommaText, which takes a "KEY=value,value" line apart. Scene entries go
 * out through WriteSceneElement after a name and version header and come back through
 * ReadSceneElements, so field order, number formatting and names containing commas are checked
 * both ways.
 */
using System.Collections.Generic;
using System.IO;
using VideoVBOXSetup.File_Routines;
using Xunit;

namespace VideoVBOXSetup.Tests
{
    // The element savers and loaders need WPF; these tests run the WPF-free part they share:
    // the "KEY=value" rule of every .CFG reader and the element list of a scene file.
    public class ElementFileTests
    {
        [Fact]
        public void SceneFileElementsReadBackAsWritten()
        {
            // A random file name in the system temp folder; the finally block deletes it even when
            // an assert fails.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            List<SceneElementEntry> written = new List<SceneElementEntry>
            {
                new SceneElementEntry { Type = "GAUGES", Name = "Speedo, big", X = 12.5, Y = 0.1, Group = "Dash", Source = "GPS SPEED" },
                new SceneElementEntry { Type = "STATICIMAGES", Name = "Logo", X = -3, Y = 1e-7 },
                new SceneElementEntry { Type = "PICTUREINPICTURES", Name = "Rear", X = 40, Y = 30, Camera = 2, Width = 200, Height = 150, FlipVertical = true, Crop = new double[] { 8, 4, 319, 239 } }
            };
            try
            {
                using (StreamWriter writer = new StreamWriter(file))
                {
                    // Header lines before the first element must be skipped by the reader.
                    writer.WriteLine("name=Track");
                    writer.WriteLine("version=3.1.1.1");
                    foreach (SceneElementEntry entry in written)
                    {
                        ElementFileRoutines.WriteSceneElement(writer, entry);
                    }
                }
                List<SceneElementEntry> read;
                using (StreamReader reader = new StreamReader(file))
                {
                    read = ElementFileRoutines.ReadSceneElements(reader);
                }

                Assert.Equal(written.Count, read.Count);
                for (int i = 0; i < written.Count; i++)
                {
                    Assert.Equal(written[i].Type, read[i].Type);
                    Assert.Equal(written[i].Name, read[i].Name);
                    Assert.Equal(written[i].X, read[i].X);
                    Assert.Equal(written[i].Y, read[i].Y);
                    Assert.Equal(written[i].Group, read[i].Group);
                    Assert.Equal(written[i].Source, read[i].Source);
                    Assert.Equal(written[i].Camera, read[i].Camera);
                    Assert.Equal(written[i].Width, read[i].Width);
                    Assert.Equal(written[i].Height, read[i].Height);
                    Assert.Equal(written[i].FlipHorizontal, read[i].FlipHorizontal);
                    Assert.Equal(written[i].FlipVertical, read[i].FlipVertical);
                    Assert.Equal(written[i].Crop, read[i].Crop);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SceneFileDropsAnElementWithoutItsEndLine()
        {
            // The second element has no "[\element]" end line, so it is never completed and is
            // left out of the list.
            StringReader reader = new StringReader("[element]\ntype=BAR\nname=A\n[\\element]\n[element]\ntype=TEXT\nname=B\n");

            List<SceneElementEntry> read = ElementFileRoutines.ReadSceneElements(reader);

            Assert.Single(read);
            Assert.Equal("A", read[0].Name);
        }

        [Fact]
        public void SeveralValuesMustMatchTheCountExactly()
        {
            string[] values = new[] { "unchanged" };

            // The key is stripped and the remainder split on commas; the result is accepted only
            // when it holds exactly the count asked for.
            Assert.True(ElementFileRoutines.splitCommaText("#COLOUR=255,0,0,128", "#COLOUR=", ref values, 4));
            Assert.Equal(new[] { "255", "0", "0", "128" }, values);

            values = new[] { "unchanged" };
            Assert.False(ElementFileRoutines.splitCommaText("#COLOUR=255,0,0", "#COLOUR=", ref values, 4));
            Assert.False(ElementFileRoutines.splitCommaText("#COLOUR=255,0,0,128,1", "#COLOUR=", ref values, 4));
            // A failed split leaves the caller's array as it was, so a value loaded earlier
            // survives a bad line.
            Assert.Equal(new[] { "unchanged" }, values);
        }

        [Fact]
        public void KeyMustStartTheLine()
        {
            string[] values = new string[0];

            // "COLOUR=" appears inside the line, but only a match at the start counts, so this key
            // cannot pick up OUTLINECOLOUR.
            Assert.False(ElementFileRoutines.splitCommaText("OUTLINECOLOUR=1,2,3,4", "COLOUR=", ref values, 4));
        }
    }
}
