using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.ObjectModel;
using VideoVBOXSetup.Data_Linked_Elements;

namespace VideoVBOXSetup.File_Routines
{
    //Class used to hold the extra information that is collected from the static properties in the loadElementFile.
    //This class is for labels
    public class StaticLabelExtraData
    {
        //Declare public properties
        public readonly string Name;
        /// <summary>
        /// Every field is readonly and set once in the constructor, so an instance is a fixed
        /// record of what was read.
        /// </summary>
        public readonly string Group;
        public readonly Point location;
        public readonly Uri background;
        public readonly string text;
        public readonly FontFamily fontfamily;
        public readonly double fontsize;
        public readonly bool isBold;
        public readonly bool isItalic;
        public readonly Color colour;

        //When the classes are setup set the data
        public StaticLabelExtraData(string Name, string group, Point location, Uri background, string text,
                                      FontFamily fontfamily,
                                      double fontsize, bool isBold, bool isItalic, Color colour)
        {
            this.Name = Name;
            Group = group;
            this.location = location;
            this.background = background;
            this.text = text;
            this.fontfamily = fontfamily;
            this.fontsize = fontsize;
            this.isBold = isBold;
            this.isItalic = isItalic;
            this.colour = colour;
        }
    }

    //Class used to hold the extra information that is collected from the static properties in the loadElementFile.
    //This class is for display ranges, it is descended from Static Label Extra Data so it contains everything
    //plus some extras
    public class DisplayRangeExtraData : StaticLabelExtraData
    {
        //Declare public properties
        public readonly DispRange defaultRange;
        /// <summary>
        /// Only the reference is readonly. The collection itself is the caller's instance and is
        /// not copied, so later changes to it show through here.
        /// </summary>
        public readonly ObservableCollection<DispRange> ranges;
        public readonly string source;

        public DisplayRangeExtraData(string Name, string group, Point location, Uri background, string text, FontFamily fontfamily,
                        double fontsize, bool isBold, bool isItalic, Color colour,
                        DispRange defaultRange, ObservableCollection<DispRange> ranges, string source)
            : base(Name, group, location, background, text, fontfamily, fontsize, isBold, isItalic, colour)
        {
            this.defaultRange = defaultRange;
            this.ranges = ranges;
            this.source = source;
        }
    }

    //Class used to hold the extra information that is collected from the static properties in the loadElementFile.
    //This class is for simple shapes
    public class SimpleShapeExtraData
    {
        //Declare public properties
        public readonly string Name;
        public readonly string Group;
        public readonly Point location;
        /// <summary>
        /// Includes alpha, which the shape's transparency slider edits.
        /// </summary>
        public readonly Color Colour;
        public readonly Size size;
        public readonly Shapes Shape;
        public readonly RotationAngle Rotation;
        public readonly FillDirections LineDirection;
        /// <summary>
        /// Stored exactly as read. The minimum of 1 is applied only once this value is assigned to
        /// SimpleShape.LineThickness.
        /// </summary>
        public readonly double LineThickness;

        public SimpleShapeExtraData(string Name, string group, Point location, Color Colour, Size size,
                                    Shapes Shape, RotationAngle rotation, double lineThickness,
                                    FillDirections lineDirection)
        {
            // The constructor takes rotation, lineThickness and then lineDirection, which is not
            // the field order, so callers must pass the thickness before the direction.
            this.Name = Name;
            Group = group;
            this.location = location;
            this.Colour = Colour;
            this.Shape = Shape;
            this.size = size;
            Rotation = rotation;
            LineThickness = lineThickness;
            LineDirection = lineDirection;
        }
    }
}
