using System;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Custom InformationMessage Window EventArgs
    /// </summary>
    public class InformationMessageCloseEventArgs : EventArgs
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="InformationMessageCloseEventArgs"/> class.
        /// </summary>
        /// <param name="result">The result of the Information Message Window.</param>
        public InformationMessageCloseEventArgs(bool? result)
        {
            // The value is set once here and is read-only afterwards; it stays nullable so it can
            // carry a dialog result unchanged.
            this.Result = result;
        }

        /// <summary>
        /// The Result of the Information Message.
        /// </summary>
        public readonly bool? Result;
    }
}
