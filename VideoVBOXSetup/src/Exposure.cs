namespace VideoVBOXSetup
{
    /// <summary>
    /// The exposure value of a VideoVBOXHD camera, an integer kept within its range.
    /// </summary>
    public class Exposure : Int32WithRange
    {
        /// <summary>
        /// Initializes a new instance with value, minimum and maximum 0.
        /// </summary>
        internal Exposure()
        {
        }

        /// <summary>
        /// Initializes a new instance; the value is clamped to the range.
        /// </summary>
        internal Exposure(int value, int minimum, int maximum, int stepSize)
            : base(value, minimum, maximum, stepSize)
        {
        }
    }
}
