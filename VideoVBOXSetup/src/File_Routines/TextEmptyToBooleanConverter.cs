/*
 * Turns a string into true when it is not the empty string, for one-way bindings only.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace VideoVBOXSetup.File_Routines
{
    public class TextEmptyToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value also gives true, because null is not equal to string.Empty.
            return (((string)value) != string.Empty);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
