using System;
using System.Linq;

namespace Melmevo.Global
{
    /// <summary>
    /// Constants and conversion factors
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Common velocity constants and conversion functions
        /// </summary>
        public struct Velocity
        {
            /// <summary>
            /// Converion factor from Kilometers per hour to miles per hour
            /// <para>You can utilise the following by dividing by this factor to convert back to Kilometers per hour</para>
            /// <example>For example:
            /// <code>
            /// Speed in kmh = Speed in mph / Constants.Velocity.KMH_MPH
            /// </code>
            /// </example>
            /// </summary>
            public const double KMH_MPH = 0.621371192237334;
            /// <summary>
            /// Converion factor from Kilometers per hour to Knots
            /// </summary>
            public const double KMH_KNOTS = 0.5399568034557235;
            /// <summary>
            /// Converion factor from Kilometers per hour to Metres per second
            /// </summary>
            public const double KMH_MS = 0.2777777777777778;
            /// <summary>
            /// Converion factor from Kilometers per hour to Feet per second
            /// </summary>
            public const double KMH_FtS = 0.9113444152814232;
            /// <summary>
            /// Not referenced by any conversion here and carries no unit of its own, so its meaning
            /// depends on the callers that read it.
            /// </summary>
            public const double MINIMUM = 0.8;

            /// <summary>
            /// Calculates velocity in miles per hour from a velocity in kilometers per hour
            /// </summary>
            /// <param name="velocity">Velocity in kilometers per hour</param>
            /// <returns>Velocity in miles per hour</returns>
            public static double KMHtoMPH(double velocity)
            {
                // Multiplies by about 0.6214, so 100 km/h gives about 62.14 mph; divide a mph
                // value by KMH_MPH to go back.
                return velocity * KMH_MPH;
            }

            /// <summary>
            /// Returns the conversion factor from kilometers per hour to miles per hour
            /// </summary>
            /// <returns>Conversion factor</returns>
            public static double KMHtoMPH()
            {
                // Returns the bare factor so callers can scale whole series or apply the inverse
                // themselves.
                return KMH_MPH;
            }

            /// <summary>
            /// Calculates velocity in knots from a velocity in kilometers per hour
            /// </summary>
            /// <param name="velocity">Velocity in kilometers per hour</param>
            /// <returns>Velocity in knots</returns>
            public static double KMHtoKnots(double velocity)
            {
                // One knot is 1.852 km/h, so the factor is 1/1.852 and 100 km/h gives about 54.0
                // knots.
                return velocity * KMH_KNOTS;
            }

            /// <summary>
            /// Returns the conversion factor from kilometers per hour to Knots
            /// </summary>
            /// <returns>Conversion factor</returns>
            public static double KMHtoKnots()
            {
                // Same factor as KMHtoKnots(double) applies; kept as a method so callers can fetch
                // it without a speed.
                return KMH_KNOTS;
            }

            /// <summary>
            /// Calculates velocity in metres per second from a velocity in kilometers per hour
            /// </summary>
            /// <param name="velocity">Velocity in kilometers per hour</param>
            /// <returns>Velocity in metres per second</returns>
            public static double KMHtoMetresPerSecond(double velocity)
            {
                // The factor is 1000/3600, so 36 km/h gives exactly 10 m/s apart from floating
                // rounding.
                return velocity * KMH_MS;
            }

            /// <summary>
            /// Returns the conversion factor from kilometers per hour to metres per second
            /// </summary>
            /// <returns>Conversion factor</returns>
            public static double KMHtoMetresPerSecond()
            {
                // Dividing a metres per second value by this factor returns km/h, for example 10 /
                // 0.27778 is about 36.
                return KMH_MS;
            }

            /// <summary>
            /// Calculates velocity in feet per second from a velocity in kilometers per hour
            /// </summary>
            /// <param name="velocity">Velocity in kilometers per hour</param>
            /// <returns>Velocity in feet per second</returns>
            public static double KMHtoFeetPerSecond(double velocity)
            {
                // Equals 1000 / (0.3048 * 3600), so 100 km/h gives about 91.13 ft/s.
                return velocity * KMH_FtS;
            }

            /// <summary>
            /// Returns the conversion factor from kilometers per hour to feet per second
            /// </summary>
            /// <returns>Conversion factor</returns>
            public static double KMHtoFeetPerSecond()
            {
                // Must stay consistent with the KMH_FtS constant, which this returns unchanged.
                return KMH_FtS;
            }
        }

        /// <summary>
        /// Common distance constants and conversion functions
        /// </summary>
        public struct Distance
        {
            /// <summary>
            /// Calculates a distance in feet from a distance in metres
            /// </summary>
            /// <param name="distance">Distance in metres</param>
            /// <returns>Distance in feet</returns>
            public static double MetresToFeet(double distance)
            {
                // The literal is 1/0.3048 rounded to nine decimals, so 100 m gives about 328.08
                // ft.
                return distance * 3.280839895;
            }

            /// <summary>
            /// Returns the conversion factor from metres to feet
            /// </summary>
            /// <returns>Conversion factor</returns>
            public static double MetresToFeet()
            {
                // Repeats the literal used in MetresToFeet(double); both must be edited together
                // if it ever changes.
                return 3.280839895;
            }
        }

        /// <summary>
        /// Common acceleration constants and conversion functions
        /// </summary>
        public struct Acceleration
        {
            /// <summary>
            /// Calculates an acceleration in metres per second squared from a G force value
            /// </summary>
            /// <param name="acceleration">G force value</param>
            /// <returns>Acceleration in metres per second squared</returns>
            public static double GtoMetresPerSecondSquared(double acceleration)
            {
                // 9.80665 is standard gravity in m/s², so 0.5 G gives about 4.903 m/s².
                return acceleration * 9.80665;
            }

            /// <summary>
            /// Calculates an acceleration in feet per second squared from a G force value
            /// </summary>
            /// <param name="acceleration">G force value</param>
            /// <returns>Acceleration in feet per second squared</returns>
            public static double GtoFeetPerSecondSquared(double acceleration)
            {
                // 32.17404856 is 9.80665 / 0.3048, standard gravity in ft/s², so 1 G gives about
                // 32.17 ft/s².
                return acceleration * 32.17404856;
            }

            /// <summary>
            /// Calculates a G force value from an acceleration in metres per second squared
            /// </summary>
            /// <param name="acceleration">Acceleration in metres per second squared</param>
            /// <returns>G force value</returns>
            public static double MetresPerSecondSquaredtoG(double acceleration)
            {
                // Inverse of GtoMetresPerSecondSquared, so the divisor must stay the same literal
                // for round trips to return the input.
                return acceleration / 9.80665;
            }

            /// <summary>
            /// Calculates a G force value from an acceleration in feet per second squared
            /// </summary>
            /// <param name="acceleration">Acceleration in feet per second squared</param>
            /// <returns>G force value</returns>
            public static double FeetPerSecondSquaredtoG(double acceleration)
            {
                // Inverse of GtoFeetPerSecondSquared; a value of 32.174 ft/s² gives about 1.0 G.
                return acceleration / 32.17404856;
            }
        }

        /// <summary>
        /// Standard latency values of our equipment
        /// </summary>
        public struct Latency
        {
            /// <summary>
            /// VBOX 3 latency in seconds
            /// </summary>
            public const double VBOX3 = 0.0125;
            /// <summary>
            /// VBOX II latency in seconds
            /// </summary>
            public const double VBOXII = 0.025;
            /// <summary>
            /// VBOX II Speed latency in seconds
            /// </summary>
            public const double VBOXIIS = 0.054;
            /// <summary>
            /// VBOX II Lap latency in seconds
            /// </summary>
            public const double VBIISL = 0.030516;
            /// <summary>
            /// VBOX II Lap RTK Lock latency in seconds
            /// </summary>
            public const double VBIISLRTKLock = 0.031516;
            /// <summary>
            /// VBOX II Sport 5Hz latency in seconds
            /// </summary>
            public const double VBIISX = 0.0475;
            /// <summary>
            /// VBOX II Sport 10Hz latency in seconds
            /// </summary>
            public const double VBIISX_33 = 0.0422;
            /// <summary>
            /// VBOX II Sport 10Hz latency in seconds
            /// </summary>
            public const double VBIISX10 = 0.041502;
        }

        /// <summary>
        /// Common polynomial values used to calculate CRCs
        /// </summary>
        public struct Polynomial
        {
            /// <summary>
            /// Polynomial used by 'standard' VBOX products
            /// </summary>
            public const UInt16 VBOX = 4129;
            /// <summary>
            /// Polynomial used by DriftBox
            /// </summary>
            public const UInt16 DriftBox = 4132;
        }
    }
}
