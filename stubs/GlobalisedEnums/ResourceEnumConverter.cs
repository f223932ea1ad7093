// Stand-in for the maker's "Globalised Enums" library: only the members VideoVBOX Setup calls, written from its callers.
using System;
using System.Collections.Generic;
using Globalized_Enum;

namespace Enumeration.Localization
{
    /// <summary>
    /// Display texts of enum members for code that writes or matches them (VBoxHD camera type,
    /// time formats, speed and distance units, split names), by the same rule as GlobalizedStringConverter.
    /// </summary>
    public static class ResourceEnumConverter
    {
        /// <summary>
        /// Gives every member of the enum type with its display text, in declaration order.
        /// </summary>
        public static List<KeyValuePair<Enum, string>> GetValues(Type enumType)
        {
            List<KeyValuePair<Enum, string>> values = new List<KeyValuePair<Enum, string>>();
            foreach (Enum value in Enum.GetValues(enumType))
            {
                values.Add(new KeyValuePair<Enum, string>(value, EnumText.ToText(value, EnumText.ApplicationResources)));
            }
            return values;
        }

        /// <summary>
        /// Gives the display text of an enum value.
        /// </summary>
        public static string ConvertToString(object value)
        {
            return EnumText.ToText((Enum)value, EnumText.ApplicationResources);
        }
    }
}
