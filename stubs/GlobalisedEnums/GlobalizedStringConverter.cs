// Stand-in for the maker's "Globalised Enums" library: only the members VideoVBOX Setup calls, written from its callers.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;

namespace Globalized_Enum
{
    /// <summary>
    /// Shows an enum member as the application resource text its GlobalizedDescription names, and
    /// reads that text back. A member without the attribute, or whose resource is missing, is shown
    /// by its name.
    /// </summary>
    public class GlobalizedStringConverter : EnumConverter
    {
        /// <summary>
        /// Makes a converter for the enum type (TypeConverterAttribute calls this).
        /// </summary>
        public GlobalizedStringConverter(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// Turns an enum value into its display text.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Enum)
            {
                return EnumText.ToText((Enum)value, EnumText.ApplicationResources);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Turns a display text, or a member name, back into the enum value.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                Enum member = EnumText.FindValue(EnumType, (string)value, EnumText.ApplicationResources);
                if (member != null)
                {
                    return member;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// The display-text rule shared by GlobalizedStringConverter and ResourceEnumConverter, apart
    /// from where the resources come from.
    /// </summary>
    internal static class EnumText
    {
        /// <summary>
        /// Gets the running WPF application's resources (App.xaml merges the string dictionary
        /// there), or null outside one.
        /// </summary>
        internal static IDictionary ApplicationResources
        {
            get { return Application.Current?.Resources; }
        }

        /// <summary>
        /// Gives the resource text that the member's GlobalizedDescription names, else the member name.
        /// </summary>
        internal static string ToText(Enum value, IDictionary resources)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            GlobalizedDescriptionAttribute description = field?.GetCustomAttribute<GlobalizedDescriptionAttribute>();
            string text = (description != null && resources != null) ? resources[description.Key] as string : null;
            return text ?? value.ToString();
        }

        /// <summary>
        /// Gives the member whose display text is text, or null when none has it.
        /// </summary>
        internal static Enum FindValue(Type enumType, string text, IDictionary resources)
        {
            foreach (Enum value in Enum.GetValues(enumType))
            {
                if (ToText(value, resources) == text)
                {
                    return value;
                }
            }
            return null;
        }
    }
}
