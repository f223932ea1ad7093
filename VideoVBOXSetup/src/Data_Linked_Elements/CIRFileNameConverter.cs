/*
 * Strips the .cir extension, matched regardless of case, from a bound file name for display, and
 * removes everything from its first occurrence onwards; the conversion only works one way.
 */
using System;
using System.Windows.Data;
namespace VideoVBOXSetup.Data_Linked_Elements
{
    class CirFileNameConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //Remove the extension and return the file name
            string fileName = (string)value;
            // Example: "Track.CIR" becomes "Track", and a name without the extension comes back
            // unchanged. The value must be a non-null string.
            if (fileName.IndexOf(".cir", StringComparison.OrdinalIgnoreCase) != -1)
            {
                fileName = fileName.Remove(fileName.IndexOf(".cir", StringComparison.OrdinalIgnoreCase));
            }

            return fileName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
