// Stand-in for the maker's "Globalised Enums" library: only the members VideoVBOX Setup calls, written from its callers.
using System;

namespace Globalized_Enum
{
    /// <summary>
    /// Names the application resource that holds the display text of an enum member: the key is
    /// "&lt;enumName&gt;_&lt;member&gt;", e.g. [GlobalizedDescription("GPSParameters", "DgpsStatus")]
    /// reads the resource "GPSParameters_DgpsStatus".
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class GlobalizedDescriptionAttribute : Attribute
    {
        /// <summary>
        /// Pairs the enum name with the member name.
        /// </summary>
        public GlobalizedDescriptionAttribute(string enumName, string member)
        {
            Key = enumName + "_" + member;
        }

        /// <summary>
        /// Gets the resource key, "&lt;enumName&gt;_&lt;member&gt;".
        /// </summary>
        public string Key { get; }
    }
}
