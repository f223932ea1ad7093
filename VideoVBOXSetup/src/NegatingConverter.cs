using System;
using System.Globalization;
using System.Windows.Data;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Designed to reverse true to false and vice versa
    /// </summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    public class NegatingConverter : IValueConverter
    {
        /// <summary>
        /// negates the value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return NegateValue(value, parameter);
        }

        /// <summary>
        /// converts the value back
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            return NegateValue(value, parameter);
        }

        /// <summary>
        /// Both directions negate, so a two-way binding round-trips. If the value is null or cannot
        /// be read as a bool, the parameter is returned, or true when it is absent too. For
        /// example, "False" gives true, and null with parameter "false" gives false.
        /// </summary>
        private static object NegateValue(object value, object param)
        {
            bool ret = ConvertToBool(param) ?? true;
            bool? val = ConvertToBool(value);

            return val.HasValue ? (!val.Value) : ret;
        }
        /// <summary>
        /// converts the specified value to boolean
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static bool? ConvertToBool(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is bool)
            {
                return (bool)value;
            }
            bool bguess;
            if (Boolean.TryParse(value.ToString(), out bguess))
            {
                return bguess;
            }
            return null;
        }
    }
}
