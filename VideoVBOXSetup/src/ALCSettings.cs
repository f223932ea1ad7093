/*
 * Gain and setting choices for the ALC, each shown through a globalized string converter.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Melmevo.Information;

namespace VideoVBOXSetup
{
    /// <summary>
    /// ALC gain enum.
    /// </summary>
    [TypeConverter(typeof(Globalized_Enum.GlobalizedStringConverter))]
    public enum ALCGains
    {
        /// <summary>
        /// Each unit is one 3 dB step with 0 dB at 32, so 36 is +12 dB and 28 is -12 dB.
        /// </summary>
        TwelvedB = 36,
        NinedB = 35,
        SixdB = 34,
        ThreedB = 33,
        ZerodB = 32,
        MinusThreedB = 31,
        MinusSixdB = 30,
        MinusNinedB = 29,
        MinusTwelvedB = 28,
    }

    /// <summary>
    /// ALC setting enum.
    /// </summary>
    [TypeConverter(typeof(Globalized_Enum.GlobalizedStringConverter))]
    public enum ALCSettings
    {
        High = 0x00,
        Medium = 0x01,
        Low = 0x02,
        Mute = 0x03,
        Off = 0x04
    }
}
