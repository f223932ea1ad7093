/*
 * Exposes the alpha channel of a bound Color as a byte, from 0 (fully transparent) to 255
 * (opaque), for one-way display. The value must be a Color, because unboxing anything else throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
namespace VideoVBOXSetup.Data_Linked_Elements
{
    class TransparencyConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((Color)value).A;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
