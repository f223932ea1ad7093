/*
 * Carries the function text chosen in the maths function help list to MathsFunctionSelected
 * handlers.
 */
using System;

namespace VideoVBOXSetup
{
    public class MathsFunctionSelectedEventArgs : EventArgs
    {
        public readonly string MathsFunction;

        public MathsFunctionSelectedEventArgs(string MathsFunction)
        {
            this.MathsFunction = MathsFunction;
        }
    }
}
