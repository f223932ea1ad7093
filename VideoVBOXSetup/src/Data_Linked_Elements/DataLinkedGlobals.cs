/*
 * Declares the enumerations of the Data_Linked_Elements namespace: context-menu commands,
 * distance, speed and acceleration units, coordinate, time and date formats, lap-timing triggers,
 * display-range kinds, zoom, rotation, padding, shape, fill direction and selection state. Fifteen
 * of its nineteen enums name GlobalizedStringConverter in a TypeConverter attribute, so
 * TypeDescriptor returns that converter for them, and those fifteen tag every member with a
 * GlobalizedDescription whose arguments are the enum's name and the member's name as key. Every
 * member takes an implicit value counting from 0 in declaration order, so each enum's first member
 * is also its default value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Melmevo.DataTypes;
using System.ComponentModel;
using VideoVBOXSetup.File_Routines;
using System.Windows.Media.Effects;
using Globalized_Enum;

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Values run from BringToFront = 0 to ExportGroup = 10 in declaration order; if these are ever
    /// stored or compared as integers, inserting a member mid-list shifts every later value.
    /// </summary>
    public enum ContextMenuItem
    {
        BringToFront,
        SendToBack,
        Delete,
        Save,
        Copy,
        Export,
        Paste,
        AddToGroup,
        RemoveFromGroup,
        SaveGroup,
        ExportGroup
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum DistanceUnits
    {
        [GlobalizedDescription("DistanceUnits", "kilometres")]
        kilometres,
        [GlobalizedDescription("DistanceUnits", "metres")]
        metres,
        [GlobalizedDescription("DistanceUnits", "miles")]
        miles,
        [GlobalizedDescription("DistanceUnits", "feet")]
        feet,
        [GlobalizedDescription("DistanceUnits", "nauticalmiles")]
        nauticalmiles
    }
    /// <summary>
    /// No converter or descriptions; SPEED is 0, DISTANCE 1, ACCELERATION 2 and NONE, listed last,
    /// is 3, so default(SIUnitTypes) and any unassigned field of this type is SPEED rather than
    /// NONE.
    /// </summary>
    public enum SIUnitTypes
    {
        SPEED,
        DISTANCE,
        ACCELERATION,
        NONE
    }

    /// <summary>
    /// Nine members; the four HEMI forms follow the five plain ones at values 5 to 8, and the comma
    /// after the last member is legal C#.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum LatLongFormats
    {
        [GlobalizedDescription("LatLongFormats", "DEG")]
        DEG,
        [GlobalizedDescription("LatLongFormats", "DEGMIN")]
        DEGMIN,
        [GlobalizedDescription("LatLongFormats", "DEGMINSEC")]
        DEGMINSEC,
        [GlobalizedDescription("LatLongFormats", "MIN")]
        MIN,
        [GlobalizedDescription("LatLongFormats", "MINSEC")]
        MINSEC,
        [GlobalizedDescription("LatLongFormats", "DEGHEMI")]
        DEGHEMI,
        [GlobalizedDescription("LatLongFormats", "DEGMINHEMI")]
        DEGMINHEMI,
        [GlobalizedDescription("LatLongFormats", "DEGMINSECHEMI")]
        DEGMINSECHEMI,
        [GlobalizedDescription("LatLongFormats", "MINSECHEMI")]
        MINSECHEMI,
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum GPSTimeFormats
    {
        [GlobalizedDescription("GPSTimeFormats", "hhmmss")]
        hhmmss
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum GPSDateFormats
    {
        [GlobalizedDescription("GPSDateFormats", "ddmmyy")]
        ddmmyy,
        [GlobalizedDescription("GPSDateFormats", "mmddyy")]
        mmddyy,
        [GlobalizedDescription("GPSDateFormats", "ddmmyyyy")]
        ddmmyyyy,
        [GlobalizedDescription("GPSDateFormats", "mmddyyyy")]
        mmddyyyy
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum LapTimingTriggerEvents
    {
        [GlobalizedDescription("LapTimingTriggerEvents", "finishlap")]
        finishlap,
        [GlobalizedDescription("LapTimingTriggerEvents", "finishsplit")]
        finishsplit
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum DispRangeTypes
    {
        [GlobalizedDescription("DispRangeTypes", "Image")]
        Image,
        [GlobalizedDescription("DispRangeTypes", "Text")]
        Text,
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum SpeedUnits
    {
        [GlobalizedDescription("SpeedUnits", "kmh")]
        kmh,
        [GlobalizedDescription("SpeedUnits", "mph")]
        mph,
        [GlobalizedDescription("SpeedUnits", "knots")]
        knots,
        [GlobalizedDescription("SpeedUnits", "mps")]
        mps,
        [GlobalizedDescription("SpeedUnits", "fps")]
        fps,
    }
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum AccelerationUnits
    {
        [GlobalizedDescription("AccelerationUnits", "G")]
        G,
        [GlobalizedDescription("AccelerationUnits", "ms2")]
        ms2,
        [GlobalizedDescription("AccelerationUnits", "fts2")]
        fts2
    }
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum TimeFormats
    {
        [GlobalizedDescription("TimeFormats", "HOURMINSEC")]
        HOURMINSEC,
        [GlobalizedDescription("TimeFormats", "MINSEC")]
        MINSEC,
        [GlobalizedDescription("TimeFormats", "SEC")]
        SEC,
    }
    /// <summary>
    /// Has member descriptions but, unlike its neighbours, no TypeConverter attribute, so
    /// TypeDescriptor gives it the default EnumConverter. Values are 0, 1 and 2, so 2 raised to the
    /// value gives the factor in the name: x4 is 2, and 2^2 = 4.
    /// </summary>
    public enum ZoomLevel
    {
        [GlobalizedDescription("ZoomLevel", "x1")]
        x1,
        [GlobalizedDescription("ZoomLevel", "x2")]
        x2,
        [GlobalizedDescription("ZoomLevel", "x4")]
        x4
    }

    /// <summary>
    /// Values count quarter turns, Zero 0 through TwoHundredAndSeventy 3, so value times 90 gives
    /// the angle in the name: 3 × 90 = 270.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum RotationAngle
    {
        [GlobalizedDescription("RotationAngle", "Zero")]
        Zero,
        [GlobalizedDescription("RotationAngle", "Ninety")]
        Ninety,
        [GlobalizedDescription("RotationAngle", "OneHundredAndEighty")]
        OneHundredAndEighty,
        [GlobalizedDescription("RotationAngle", "TwoHundredAndSeventy")]
        TwoHundredAndSeventy
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum PadSides
    {
        [GlobalizedDescription("PadSides", "Left")]
        Left,
        [GlobalizedDescription("PadSides", "Right")]
        Right
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum PadCharacters
    {
        [GlobalizedDescription("PadCharacters", "Zero")]
        Zero,
        [GlobalizedDescription("PadCharacters", "Space")]
        Space
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum Shapes
    {
        [GlobalizedDescription("Shapes", "Rectangle")]
        Rectangle,
        [GlobalizedDescription("Shapes", "Ellipse")]
        Ellipse,
        [GlobalizedDescription("Shapes", "SemiCircle")]
        SemiCircle,
        [GlobalizedDescription("Shapes", "Line")]
        Line
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum FillDirections
    {
        [GlobalizedDescription("FillDirections", "LeftToRight")]
        LeftToRight,
        [GlobalizedDescription("FillDirections", "RightToLeft")]
        RightToLeft,
        [GlobalizedDescription("FillDirections", "TopToBottom")]
        TopToBottom,
        [GlobalizedDescription("FillDirections", "BottomToTop")]
        BottomToTop
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum RotationDirections
    {
        [GlobalizedDescription("RotationDirections", "Clockwise")]
        Clockwise,
        [GlobalizedDescription("RotationDirections", "AntiClockwise")]
        AntiClockwise
    }

    /// <summary>
    /// No converter or descriptions; selected is 0 and so is the value of an unassigned field.
    /// </summary>
    public enum SelectionType
    {
        selected,
        deselected
    }
}
