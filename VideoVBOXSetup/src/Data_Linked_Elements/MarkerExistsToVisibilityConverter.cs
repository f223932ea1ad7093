#region Using Directives

using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

#endregion

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// Converts true/false to visibile/collapsed if a marker is present
    /// </summary>
    class MarkerExistsToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Convert the marker present parameter to a visibility flag.
        /// </summary>
        /// <param name="value">the current value</param>
        /// <param name="targetType">the target type</param>
        /// <param name="parameter">the parameter</param>
        /// <param name="culture">the culture info</param>
        /// <returns>the equivalent visibility</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-null value that is not a Marker throws InvalidCastException here, and null
            // gives Collapsed.
            return ((Marker)value != null)
                            ? Visibility.Visible
                            : Visibility.Collapsed;
        }

        /// <summary>
        /// Convert back implemenetation
        /// </summary>
        /// <param name="value">the value</param>
        /// <param name="targetType">the target type</param>
        /// <param name="parameter">the parameter</param>
        /// <param name="culture">the culture info</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new NotImplementedException();
        }
    }
}
