/*
 * Returns false for an empty string or "RubberBandSelectionGroup" and true otherwise, including
 * null. A value that is not a string throws on the cast, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace VideoVBOXSetup.Data_Linked_Elements
{
  public class UngroupConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return (String)value != String.Empty && (String)value != "RubberBandSelectionGroup";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new System.NotImplementedException();
    }
  }
}
