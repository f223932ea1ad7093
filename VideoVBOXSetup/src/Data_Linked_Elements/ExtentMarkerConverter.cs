#region Using Directives

using System;
using System.Windows.Data;
using System.Globalization;

#endregion

namespace VideoVBOXSetup.Data_Linked_Elements
{
    /// <summary>
    /// If a marker exists, return true, otherwise return false.
    /// </summary>
    class ExtentMarkerConverter : IValueConverter
    {
        /// <summary>
        /// Returns whether there is a valid extent marker present
        /// </summary>
        /// <param name="value">the current value</param>
        /// <param name="targetType">the target type</param>
        /// <param name="parameter">the parameter</param>
        /// <param name="culture">the culture info</param>
        /// <returns>whether there is a valid extent marker present</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-null value counts as a marker present; the value itself is not inspected.
            return value != null;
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
            // Binding is one-way only; a two-way binding would throw here.
            throw new NotImplementedException();
        }
    }
}
