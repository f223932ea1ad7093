/*
 * Holds, unchanged after construction, the settings for one plot element: its name and group, its
 * location and optional size, background and position-indicator URIs, the x and y ranges, the
 * names of the x and y sources, and the horizontal and vertical fill directions. The constructor
 * copies each argument into a readonly field of the same meaning.
 */
using System;
using System.Windows;
using VideoVBOXSetup.Data_Linked_Elements;

namespace VideoVBOXSetup.File_Routines
{
    public class GPlotExtraData
    {
        public readonly String Name;
        public readonly String Group;
        public readonly Point location;
        public readonly Uri background;
        public readonly double xMinimum;
        public readonly double xMaximum;
        public readonly double yMinimum;
        public readonly double yMaximum;
        public readonly Uri positionIndicator;
        public readonly String XSource;
        public readonly String YSource;
        /// <summary>
        /// Nullable, so a missing size can be stored as null.
        /// </summary>
        public readonly Size? size;
        public readonly FillDirections HorizontalFillDirection;
        public readonly FillDirections VerticalFillDirection;

        /// <summary>
        /// Size comes before background here, unlike the field order, so positional callers must
        /// follow this order. No value is checked; a minimum greater than its maximum is stored as
        /// given.
        /// </summary>
        public GPlotExtraData(String Name, String group, Point location, Size? size, Uri background,
            double xMinimum, double xMaximum, double yMinimum, double yMaximum, Uri positionIndicator,
            String XSource, String YSource, FillDirections horizontalFillDirection, FillDirections verticalFillDirection)
        {
            this.Name = Name;
            this.Group = group;
            this.location = location;
            this.background = background;
            this.xMinimum = xMinimum;
            this.xMaximum = xMaximum;
            this.yMinimum = yMinimum;
            this.yMaximum = yMaximum;
            this.positionIndicator = positionIndicator;
            this.XSource = XSource;
            this.YSource = YSource;
            this.size = size;
            this.HorizontalFillDirection = horizontalFillDirection;
            this.VerticalFillDirection = verticalFillDirection;
        }
    }
}
