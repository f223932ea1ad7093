using System;

namespace Melmevo.Global
{
    /// <summary>
    /// Variables to store runtime values
    /// </summary>
    public static class Variables
    {
        /// <summary>
        /// Get or set the polynomial used for CRC calculations
        /// </summary>
        public static UInt16 Polynomial
        {
            // Shared process-wide with no locking, so a change here affects every CRC computed
            // afterwards on any thread.
            get { return polynomial; }
            set { polynomial = value; }
        }
        /// <summary>
        /// Starts at the VBOX polynomial, so CRCs match standard VBOX products until a caller
        /// assigns another value such as DriftBox.
        /// </summary>
        private static UInt16 polynomial = Constants.Polynomial.VBOX;
    }
}
