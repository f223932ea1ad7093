/*
 * Chooses Visible or Collapsed for a PerformanceTestTypes value: with parameter "VMaxAllowed" only
 * VMax shows, otherwise only UserDefined shows. Conversion is one way.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace VideoVBOXSetup
{
    class AdvancedSetupVisibleConverter : System.Windows.Data.IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other parameter, null included, takes the UserDefined branch; a non-string
            // parameter fails the cast.
            if ((string)parameter == "VMaxAllowed")
            {
                return ((PerformanceTestTypes)value) == PerformanceTestTypes.VMax ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return ((PerformanceTestTypes)value) == PerformanceTestTypes.UserDefined ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
