// Stand-in for the maker's Melmevo.Comms.LowLevel library, the logger unit's serial link: only the members VideoVBOX Setup calls, written from its callers.
namespace Melmevo.Comms.LowLevel
{
    /// <summary>
    /// The serial port that reaches the logger. Melmevo.Comms.ModuleLowLevel.COMPort finds and opens it.
    /// </summary>
    public class COMPort
    {
        /// <summary>
        /// The port's settings.
        /// </summary>
        public PortSettings Settings { get; } = new PortSettings();

        /// <summary>
        /// The settings of a port.
        /// </summary>
        public class PortSettings
        {
            /// <summary>
            /// The name of the port last opened; null until one is opened.
            /// </summary>
            public string PortName { get; set; }
        }
    }
}
