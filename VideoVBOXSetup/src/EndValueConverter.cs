/*
 * Turns a whole PerformanceTest into its EndValue text with two decimals, for example 1320 to
 * "1320.00"; formatting uses the current culture, not the culture argument, and ConvertBack
 * throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace VideoVBOXSetup
{
    class EndValueConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((PerformanceTest)value).EndValue.ToString("0.00");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
