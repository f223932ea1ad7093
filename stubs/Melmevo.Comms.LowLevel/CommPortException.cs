// Stand-in for the maker's Melmevo.Comms.LowLevel library, the logger unit's serial link: only the members VideoVBOX Setup calls, written from its callers.
using System;

namespace Melmevo.Comms.LowLevel
{
    /// <summary>
    /// Raised when the logger's port cannot be opened, or when a request needs the unit while its port is not open.
    /// </summary>
    public class CommPortException : Exception
    {
        /// <summary>
        /// Creates the exception with the message that says which port failed.
        /// </summary>
        /// <param name="message">The message.</param>
        public CommPortException(string message)
            : base(message)
        {
        }
    }
}
