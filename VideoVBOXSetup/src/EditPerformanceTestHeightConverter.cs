/*
 * Maps a PerformanceTestTypes value to a height: 330 for UserDefined and 130 for every preset
 * type. It works one way only; ConvertBack throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace VideoVBOXSetup
{
    class EditPerformanceTestHeightConverter : System.Windows.Data.IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a PerformanceTestTypes fails the unboxing cast.
            return ((PerformanceTestTypes)value) == PerformanceTestTypes.UserDefined ? 330 : 130;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
