/*
 * Turns a boolean into a visibility, hiding the bound element when the value is true and showing
 * it otherwise.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
namespace VideoVBOXSetup.CANSignalConverters
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]
    class isEncryptedVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {            
            // Hidden keeps the element's layout space, and a null or non-boolean value makes the
            // cast throw.
            return (bool)value ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();            
        }
    }
}
