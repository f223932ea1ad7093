/*
 * Declares application-wide enumerations for video quality and format, audio, cameras, logging,
 * GPS, CAN bus, performance tests, display elements, thumbnails, image presets, splash-screen
 * actions, message buttons and input validation. Most types name GlobalizedStringConverter in a
 * TypeConverter attribute, so System.ComponentModel lookups return that converter, and tag members
 * with a GlobalizedDescription holding the enum's name and a key. SerialApplications, ElementType
 * and ElementParameterTypes carry the converter without member descriptions, GPSParameters
 * describes only one member, and several helper enums carry neither. Members take 0-based
 * declaration-order values except where videoQuality, HdVideoStandard, CANBaudRates and the
 * [Flags] type OledChannels assign their own.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;



using System.Xml.Schema;


using Melmevo.DataTypes;
using VideoVBOXSetup.File_Routines;
using VideoVBOXSetup.Select_CAN_Signal;
using VideoVBOXSetup.Data_Linked_Elements;

using Melmevo.Core;
using System.Management;
using Globalized_Enum;

namespace VideoVBOXSetup
{
    /// <summary>
    /// No converter attribute; Null is 0 and therefore the value of an unassigned field.
    /// </summary>
    public enum ConverterParameterType
    {
        Null,
        Parent
    }

    public enum ModuleTypes
    {
        MIM01,
        MicroModule
    }

    /// <summary>
    /// The explicit values 8, 10 and 15 mean a cast to int yields these numbers rather than list
    /// positions, and default(videoQuality), the value of any unassigned field, is 0, which matches
    /// no member, so Enum.IsDefined returns false for it.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum videoQuality
    {
        [GlobalizedDescription("videoQuality", "Low")]
        Low = 8,
        [GlobalizedDescription("videoQuality", "Medium")]
        Medium = 10,
        [GlobalizedDescription("videoQuality", "High")]
        High = 15
    }

    /// <summary>
    /// Enumeration for the Log Rates available for the Wizy.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum logRate
    {
        /// <summary>
        /// Sole member, value 0, so an unassigned logRate field already equals TenHz.
        /// </summary>
        [GlobalizedDescription("logRate", "TenHz")]
        TenHz
    }

    /// <summary>
    /// Enumeration for the Video Formats supported by the Wizy.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum videoFormat
    {
        [GlobalizedDescription("videoFormat", "PAL")]
        PAL,
        [GlobalizedDescription("videoFormat", "NTSC")]
        NTSC,
        [GlobalizedDescription("videoFormat", "HD")]
        HD
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum audioChannels
    {
        [GlobalizedDescription("audioChannels", "Stereo")]
        Stereo,
        [GlobalizedDescription("audioChannels", "Mono")]
        Mono,
        [GlobalizedDescription("audioChannels", "Mixed")]
        Mixed
    }

    /// <summary>
    /// Converter attribute but no member descriptions; None is 0 and so the default.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum SerialApplications
    {
        None,
        DriftBox,
        OLED,
        BarCodeScanner,
        VBoxComms,
        ZephyrBioharness3
    }

    /// <summary>
    /// No converter; Close is 0, and Ignore and SnapShot sit last at 5 and 6, so actions added
    /// before them change their values.
    /// </summary>
    public enum SplashScreenAction
    {
        Close,
        NewScene,
        ImportScene,
        SelectScene,
        DownloadScene,
        Ignore,
        SnapShot
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum CameraModes
    {
        [GlobalizedDescription("CameraModes", "PiP")]
        PiP,
        [GlobalizedDescription("CameraModes", "Quadrant")]
        Quadrant,
        [GlobalizedDescription("CameraModes", "Dual")]
        Dual,
        [GlobalizedDescription("CameraModes", "Floating")]
        Floating
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum CameraLocations
    {
        [GlobalizedDescription("CameraLocations", "TopLeft")]
        TopLeft,
        [GlobalizedDescription("CameraLocations", "TopRight")]
        TopRight,
        [GlobalizedDescription("CameraLocations", "BottomLeft")]
        BottomLeft,
        [GlobalizedDescription("CameraLocations", "BottomRight")]
        BottomRight
    }

    /// <summary>
    /// moving is 0 and so the value of an unassigned field; manual, last, is 3.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum LogModes
    {
        [GlobalizedDescription("LogModes", "moving")]
        moving,
        [GlobalizedDescription("LogModes", "always")]
        always,
        [GlobalizedDescription("LogModes", "user")]
        user,
        [GlobalizedDescription("LogModes", "manual")]
        manual
    }

    public enum dragDataType
    {
        Scene,
        Element
    }

    /// <summary>
    /// Converter attribute with only DgpsStatus described; the other 18 members, Satellites 0
    /// through TotalDistance 17, carry no description, and DgpsStatus itself is 18.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum GPSParameters
    {
        Satellites,
        utcTime,
        Latitude,
        Longitude,
        Speed,
        SpeedKMH,
        SpeedMPH,
        SpeedKnots,
        Heading,
        Height,
        HeightMetres,
        HeightFeet,
        LongAcc,
        LatAcc,
        EngineTime,
        EngineDate,
        Distance,
        TotalDistance,
        [GlobalizedDescription("GPSParameters", "DgpsStatus")]
        DgpsStatus
    }

    /// <summary>
    /// SPEED is 0 and DISTANCE 1, the same numbers as SIUnitTypes.SPEED and SIUnitTypes.DISTANCE,
    /// but the types are distinct and converting between them needs an explicit cast.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum PerformanceTestEndTypes
    {
        [GlobalizedDescription("PerformanceTestEndTypes", "SPEED")]
        SPEED,
        [GlobalizedDescription("PerformanceTestEndTypes", "DISTANCE")]
        DISTANCE
    }
    /// <summary>
    /// Sixteen members valued 0 to 15 in order, from ZeroToSixty = 0 through VMax = 14 and
    /// UserDefined = 15; the four speed-test rollout variants are 6 to 9 and the two mile-fraction
    /// rollout variants 12 and 13.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum PerformanceTestTypes
    {
        [GlobalizedDescription("PerformanceTestTypes", "ZeroToSixty")]
        ZeroToSixty,
        [GlobalizedDescription("PerformanceTestTypes", "ZeroToOneHundred")]
        ZeroToOneHundred,
        [GlobalizedDescription("PerformanceTestTypes", "ZeroToTwoHundred")]
        ZeroToTwoHundred,
        [GlobalizedDescription("PerformanceTestTypes", "ZeroToThreeHundred")]
        ZeroToThreeHundred,
        [GlobalizedDescription("PerformanceTestTypes", "SixtyToZero")]
        SixtyToZero,
        [GlobalizedDescription("PerformanceTestTypes", "OneHundredToZero")]
        OneHundredToZero,
        [GlobalizedDescription("PerformanceTestTypes", "ZeroToSixtyWithOneFootRollout")]
        ZeroToSixtyWithOneFootRollout,
        [GlobalizedDescription("PerformanceTestTypes", "ZeroToOneHundredWithOneFootRollout")]
        ZeroToOneHundredWithOneFootRollout,
        [GlobalizedDescription("PerformanceTestTypes", "ZeroToTwoHundredWithOneFootRollout")]
        ZeroToTwoHundredWithOneFootRollout,
        [GlobalizedDescription("PerformanceTestTypes", "ZeroToThreeHundredWithOneFootRollout")]
        ZeroToThreeHundredWithOneFootRollout,
        [GlobalizedDescription("PerformanceTestTypes", "OneEighthMile")]
        OneEighthMile,
        [GlobalizedDescription("PerformanceTestTypes", "OneQuarterMile")]
        OneQuarterMile,
        [GlobalizedDescription("PerformanceTestTypes", "OneEighthMileWithOneFootRollout")]
        OneEighthMileWithOneFootRollout,
        [GlobalizedDescription("PerformanceTestTypes", "OneQuarterMileWithOneFootRollout")]
        OneQuarterMileWithOneFootRollout,
        [GlobalizedDescription("PerformanceTestTypes", "VMax")]
        VMax,
        [GlobalizedDescription("PerformanceTestTypes", "UserDefined")]
        UserDefined
    }

    /// <summary>
    /// TIMETAKEN is 0 and the default; PASSORFAIL, last, is 6.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum PerformanceTestDisplaySources
    {
        [GlobalizedDescription("PerformanceTestDisplaySources", "TIMETAKEN")]
        TIMETAKEN,
        [GlobalizedDescription("PerformanceTestDisplaySources", "DISTANCE")]
        DISTANCE,
        [GlobalizedDescription("PerformanceTestDisplaySources", "VMAX")]
        VMAX,
        [GlobalizedDescription("PerformanceTestDisplaySources", "PEAKG")]
        PEAKG,
        [GlobalizedDescription("PerformanceTestDisplaySources", "VAVG")]
        VAVG,
        [GlobalizedDescription("PerformanceTestDisplaySources", "BESTTIMETAKEN")]
        BESTTIMETAKEN,
        [GlobalizedDescription("PerformanceTestDisplaySources", "PASSORFAIL")]
        PASSORFAIL
    }

    /// <summary>
    /// Converter attribute with no member descriptions. Its 13 values do not line up with
    /// ThumbnailImageType: GAUGES is 0 while Gauge is 1, and BAR then DBLBAR come in the opposite
    /// order to DoubleBarGraph then SingleBarGraph, so an integer cast between the two would not
    /// give the matching member; map by name or switch instead.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum ElementType
    {
        GAUGES,
        BAR,
        DBLBAR,
        TRACKMAPS,
        TEXT,
        STATICLABELS,
        STATICIMAGES,
        PICTUREINPICTURES,
        GPLOT,
        SIMPLESHAPES,
        DISPRANGE,
        AUTOTRACKMAPS,
        GROUPED
    }
    /// <summary>
    /// Fourteen members, GPS 0 to VBoxHDMathsChannel 13, with a converter attribute and no
    /// descriptions.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum ElementParameterTypes
    {
        GPS,
        CAN,
        LapTiming,
        PredictiveLapTiming,
        PerformanceTests,
        DriftBox,
        MIM01,
        Micro,
        MathsChannel,
        AviMux,
        SysInfo,
        ZephyrBioHarness3,
        User,
        VBoxHDMathsChannel
    }

    /// <summary>
    /// Explicit values start at 6 rather than 0, so default(HdVideoStandard), the value of any
    /// unassigned field, is 0 and matches no member.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum HdVideoStandard
    {
        [GlobalizedDescription("HdVideoStandard", "NTSC")]
        NTSC = 6,
        [GlobalizedDescription("HdVideoStandard", "PAL")]
        PAL = 6,
        /// <summary>
        /// The remaining members run 9 to 12; their names contain an underscore that their
        /// description keys leave out, e.g. SevenTwentyP_60Hz uses key SevenTwentyP60Hz.
        /// </summary>
        [GlobalizedDescription("HdVideoStandard", "SevenTwentyP60Hz")]
        SevenTwentyP_60Hz = 9,
        [GlobalizedDescription("HdVideoStandard", "SevenTwentyP50Hz")]
        SevenTwentyP_50Hz = 10,
        [GlobalizedDescription("HdVideoStandard", "SevenTwentyP30Hz")]
        SevenTwentyP_30Hz = 11,
        [GlobalizedDescription("HdVideoStandard", "SevenTwentyP30HzG")]
        SevenTwentyP_30HzG = 12
    }

    /// <summary>
    /// Holds one member, Default, at 0; VBoxHDCameraType and the white balance, luminance, CCM and
    /// gamma preset enums below have the same single-member shape, so an unassigned field of any of
    /// them equals its only member.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum VBoxHdPreviewerPreset
    {
        [GlobalizedDescription("VBoxHdPreviewerPreset", "Default")]
        Default
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum VBoxHDCameraType
    {
        [GlobalizedDescription("VBoxHDCameraType", "RlHdCam01")]
        RlHdCam01
    }

    /// <summary>
    /// Auto is 0 and so the default mode; Incandescent, last, is 5.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum WhiteBalanceMode
    {
        [GlobalizedDescription("WhiteBalanceMode", "Auto")]
        Auto,
        [GlobalizedDescription("WhiteBalanceMode", "Manual")]
        Manual,
        [GlobalizedDescription("WhiteBalanceMode", "Sunny")]
        Sunny,
        [GlobalizedDescription("WhiteBalanceMode", "Cloudy")]
        Cloudy,
        [GlobalizedDescription("WhiteBalanceMode", "Fluorescent")]
        Fluorescent,
        [GlobalizedDescription("WhiteBalanceMode", "Incandescent")]
        Incandescent
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum WhiteBalancePreset
    {
        [GlobalizedDescription("WhiteBalancePreset", "Default")]
        Default,
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum LuminancePreset
    {
        [GlobalizedDescription("LuminancePreset", "Default")]
        Default,
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum CcmPreset
    {
        [GlobalizedDescription("CcmPreset", "Default")]
        Default,
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum GammaPreset
    {
        [GlobalizedDescription("GammaPreset", "Default")]
        Default,
    }

    /// <summary>
    /// Fourteen members: Scene at 0 has no ElementType counterpart, and Gauge = 1 through Grouped =
    /// 13 follow ElementType's list except that the two bar graphs come in swapped order.
    /// </summary>
    public enum ThumbnailImageType
    {
        Scene,
        Gauge,
        DoubleBarGraph,
        SingleBarGraph,
        TrackMap,
        ValueText,
        StaticLabel,
        StaticImage,
        PictureInPicture,
        GPlot,
        SimpleShape,
        DisplayRange,
        AutoTrackMap,
        Grouped
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum PreferredDriveInformation
    {
        [GlobalizedDescription("PreferredDriveInformation", "SdCard")]
        SdCard,
        [GlobalizedDescription("PreferredDriveInformation", "UsbDrive")]
        UsbDrive,
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum GPSEngineTypes
    {
        [GlobalizedDescription("GPSEngineTypes", "uBlox")]
        uBlox,
        [GlobalizedDescription("GPSEngineTypes", "SX2")]
        SX2

    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum GeoFencingLogRegion
    {
        [GlobalizedDescription("GeoFencingLogRegion", "Internal")]
        Internal,
        [GlobalizedDescription("GeoFencingLogRegion", "External")]
        External,
    }

    /// <summary>
    /// NONE is 0, so an unassigned condition reads as NONE; RANGE, last, is 5.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum AdvancedLogConditions
    {
        [GlobalizedDescription("AdvancedLogConditions", "NONE")]
        NONE,
        [GlobalizedDescription("AdvancedLogConditions", "EXISTS")]
        EXISTS,
        [GlobalizedDescription("AdvancedLogConditions", "EQUALS")]
        EQUALS,
        [GlobalizedDescription("AdvancedLogConditions", "ABOVE")]
        ABOVE,
        [GlobalizedDescription("AdvancedLogConditions", "BELOW")]
        BELOW,
        [GlobalizedDescription("AdvancedLogConditions", "RANGE")]
        RANGE
    }

    /// <summary>
    /// NONE is 0 and the default; STARTLOG is 1 and STOPLOG 2.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum AdvancedLogActions
    {
        [GlobalizedDescription("AdvancedLogActions", "NONE")]
        NONE,
        [GlobalizedDescription("AdvancedLogActions", "STARTLOG")]
        STARTLOG,
        [GlobalizedDescription("AdvancedLogActions", "STOPLOG")]
        STOPLOG
    }

    /// <summary>
    /// Each value is the rate in bits per second that the name spells out, so
    /// (int)CANBaudRates.FiveHundredKBit is 500000; members run from fastest to slowest, and 0, the
    /// default of an unassigned field, matches none of them.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum CANBaudRates
    {
        [GlobalizedDescription("CANBaudRates", "OneMBit")]
        OneMBit = 1000000,
        [GlobalizedDescription("CANBaudRates", "FiveHundredKBit")]
        FiveHundredKBit = 500000,
        [GlobalizedDescription("CANBaudRates", "TwoHundredFiftyKBit")]
        TwoHundredFiftyKBit = 250000,
        [GlobalizedDescription("CANBaudRates", "OneHundredTwentyFiveKBit")]
        OneHundredTwentyFiveKBit = 125000,
        [GlobalizedDescription("CANBaudRates", "OneHundredKBit")]
        OneHundredKBit = 100000,
    }

    /// <summary>
    /// Not a [Flags] type: MelmevoAndVci is its own value 2, not VCI | Melmevo, which would be 0 |
    /// 1 = 1, the value of Melmevo.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum CANModes
    {
        [GlobalizedDescription("CANModes", "VCI")]
        VCI,
        [GlobalizedDescription("CANModes", "Melmevo")]
        Melmevo,
        [GlobalizedDescription("CANModes", "MelmevoAndVci")]
        MelmevoAndVci
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum DigitalIoMode
    {
        [GlobalizedDescription("DigitalIoMode", "LoggingControl")]
        LoggingControl,
        [GlobalizedDescription("DigitalIoMode", "EventMarker")]
        EventMarker
    }

    /// <summary>
    /// Members are distinct powers of two so they combine with |: ReferenceLapTime | DeltaTime is 1
    /// + 4 = 5, and HasFlag(DeltaTime) on it is true. None = 0 means no channel, and HasFlag(None)
    /// is true for every value, so test for None with == instead.
    /// </summary>
    [Flags]
    public enum OledChannels
    {
        None = 0,
        ReferenceLapTime = 1,
        CurrentLapTime = 2,
        DeltaTime = 4
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum TrackMapType
    {
        [GlobalizedDescription("TrackMapType", "All")]
        All,
        [GlobalizedDescription("TrackMapType", "Single")]
        Single,
        [GlobalizedDescription("TrackMapType", "Combo")]
        Combo
    }

    /// <summary>
    /// None is 0, so an unassigned DGPS mode reads as None.
    /// </summary>
    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum DGPSModes
    {
        [GlobalizedDescription("DGPSModes", "None")]
        None,
        [GlobalizedDescription("DGPSModes", "SBAS")]
        SBAS,
        [GlobalizedDescription("DGPSModes", "RTCM")]
        RTCM,
        [GlobalizedDescription("DGPSModes", "RTK")]
        RTK
    }

    [TypeConverter(typeof(GlobalizedStringConverter))]
    public enum AngleUnits
    {
        [GlobalizedDescription("AngleUnits", "Degrees")]
        Degrees,
        [GlobalizedDescription("AngleUnits", "Radians")]
        Radians,
    }

    /// <summary>
    /// None is declared last, at 2, so default(ExtendedExpanderType) is Button, not None.
    /// </summary>
    public enum ExtendedExpanderType
    {
        Button,
        CheckBox,
        None
    }

    /// <summary>
    /// No converter or descriptions, so ToString gives the member names exactly as written, e.g.
    /// GPGSA for value 1.
    /// </summary>
    public enum GPSMessageNames
    {
        GPGST,
        GPGSA,
        GPGSV,
    }

    public enum NumeralSystem
    {
        Decimal,
        Hexadecimal
    }

    /// <summary>
    /// Enumeration used to specify how data validation classes are to treat a series of characters
    /// </summary>
    public enum CharactersAllowed
    {
        /// <summary>
        /// All is 0 and therefore the default treatment; FileName, last, is 6.
        /// </summary>
        All,
        UnsignedInteger,
        SignedInteger,
        RealNumber,
        UnsignedIntegerHex,
        SignedIntegerHex,
        FileName
    }

    /// <summary>
    /// Values differ from WPF's MessageBoxButton, where YesNoCancel is 3 and YesNo is 4; here they
    /// are 2 and 3, so translate by name or switch, not by integer cast.
    /// </summary>
    public enum InformationMessageButton
    {
        OK,
        OKCancel,
        YesNoCancel,
        YesNo
    }
}
