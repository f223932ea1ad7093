// Stand-in for the maker's Melmevo.DataTypes library: only the members VideoVBOX Setup calls, written from its callers.
using System;
using System.Globalization;

namespace Melmevo.DataTypes
{
    /// <summary>
    /// Text forms of a latitude or longitude.
    /// </summary>
    public enum LatLongFormat
    {
        /// <summary>Signed decimal degrees, e.g. -1.5125000 (LAPTIMING.CFG).</summary>
        D_DecimalDegrees,
        /// <summary>Signed degrees, a point, then two digits of minutes and three of tenths of
        /// seconds, e.g. -1.30450 for -1°30'45.0" (.SPL files, whose empty rows read 0.00000).</summary>
        deg_min_sec_point
    }

    /// <summary>
    /// A latitude in minutes of arc, north positive, as the callers hold it (a .VBO column, 1853 m a minute).
    /// </summary>
    public struct latitude
    {
        private readonly double minutes;

        private latitude(double minutes)
        {
            this.minutes = minutes;
        }

        /// <summary>
        /// Takes a value in minutes of arc.
        /// </summary>
        public static implicit operator latitude(double minutes)
        {
            return new latitude(minutes);
        }

        /// <summary>
        /// Gives the value in minutes of arc.
        /// </summary>
        public static implicit operator double(latitude value)
        {
            return value.minutes;
        }

        /// <summary>
        /// Writes the value in degrees in the given form.
        /// </summary>
        public string ToString(LatLongFormat format)
        {
            return LatLongText.Write(minutes, format);
        }

        /// <summary>
        /// Reads text that <see cref="ToString(LatLongFormat)"/> wrote in the given form.
        /// </summary>
        public static latitude Parse(string text, LatLongFormat format)
        {
            return LatLongText.Read(text, format);
        }
    }

    /// <summary>
    /// A longitude in minutes of arc east positive (a .VBO file holds it west positive), as the callers hold it.
    /// </summary>
    public struct longitude
    {
        private readonly double minutes;

        private longitude(double minutes)
        {
            this.minutes = minutes;
        }

        /// <summary>
        /// Takes a value in minutes of arc.
        /// </summary>
        public static implicit operator longitude(double minutes)
        {
            return new longitude(minutes);
        }

        /// <summary>
        /// Gives the value in minutes of arc.
        /// </summary>
        public static implicit operator double(longitude value)
        {
            return value.minutes;
        }

        /// <summary>
        /// Writes the value in degrees in the given form; the sign is written as held.
        /// </summary>
        public string ToString(LatLongFormat format)
        {
            return LatLongText.Write(minutes, format);
        }

        /// <summary>
        /// Reads text that <see cref="ToString(LatLongFormat)"/> wrote in the given form.
        /// </summary>
        public static longitude Parse(string text, LatLongFormat format)
        {
            return LatLongText.Read(text, format);
        }
    }

    /// <summary>
    /// The text forms shared by latitude and longitude, always with a '.' whatever the culture.
    /// </summary>
    internal static class LatLongText
    {
        internal static string Write(double minutes, LatLongFormat format)
        {
            if (format == LatLongFormat.D_DecimalDegrees)
            {
                return (minutes / 60).ToString("0.0000000", CultureInfo.InvariantCulture);
            }
            // Rounded to tenths of a second of arc first, so 59.96" carries into the next minute.
            long tenths = (long)Math.Round(Math.Abs(minutes) * 600);
            string sign = (minutes < 0 && tenths > 0) ? "-" : string.Empty;
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}.{2:00}{3:000}", sign, tenths / 36000, tenths / 600 % 60, tenths % 600);
        }

        internal static double Read(string text, LatLongFormat format)
        {
            if (format == LatLongFormat.D_DecimalDegrees)
            {
                return double.Parse(text, CultureInfo.InvariantCulture) * 60;
            }
            // decimal keeps the digits exact, so 1.30000 splits into 1°, 30' and 0" without drift.
            decimal value = decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            decimal degrees = Math.Truncate(Math.Abs(value));
            decimal minutesAndSeconds = (Math.Abs(value) - degrees) * 100;
            decimal wholeMinutes = Math.Truncate(minutesAndSeconds);
            decimal seconds = (minutesAndSeconds - wholeMinutes) * 100;
            return Math.Sign(value) * (double)(degrees * 60 + wholeMinutes + seconds / 60);
        }
    }
}
