// Stand-in for the maker's Melmevo.Maths library: only the members VideoVBOX Setup calls, written from its callers.
namespace Melmevo.Maths
{
    /// <summary>
    /// How the first value of <see cref="MathsFunctions.Compare"/> stands against the second.
    /// </summary>
    public enum ValueIs
    {
        Equal,
        IsGreaterThan,
        IsLessThan
    }

    /// <summary>
    /// Comparison and scaling of doubles.
    /// </summary>
    public static class MathsFunctions
    {
        /// <summary>
        /// Values closer than this count as equal. The callers compare converted distances (660 ft,
        /// 1320 ft), scale factors between 0 and 1, positions in minutes of arc and double.MaxValue;
        /// 1e-9 absorbs the rounding of a unit conversion and still parts any two distinct values they hold.
        /// </summary>
        private const double Tolerance = 1e-9;

        /// <summary>
        /// Compares a with b within the tolerance: Equal when they differ by no more than it,
        /// otherwise IsGreaterThan or IsLessThan.
        /// </summary>
        public static ValueIs Compare(double a, double b)
        {
            double difference = a - b;
            if (difference > Tolerance)
            {
                return ValueIs.IsGreaterThan;
            }
            if (difference < -Tolerance)
            {
                return ValueIs.IsLessThan;
            }
            return ValueIs.Equal;
        }

        /// <summary>
        /// Maps value from the range minimum..maximum linearly onto the range lowest..highest, for
        /// example a value of 1 on -2..2 onto 0..200 gives 150.
        /// </summary>
        public static double FindExactValue(double minimum, double maximum, double value, double lowest, double highest)
        {
            return lowest + (value - minimum) / (maximum - minimum) * (highest - lowest);
        }
    }
}
