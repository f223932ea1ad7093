/*
 * Turns a tree node into a bool that is true only when the node's Header is a FileInfo for a file
 * that exists on disk, so folder nodes, other objects and null all give false.
 */
using System;
using System.IO;
using System.Windows.Data;
using System.Windows.Controls;
namespace VideoVBOXSetup.Data_Linked_Elements
{
    class CircuitSelectedConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;

            //Check we have got a valid treeviewitem and it is a file
            if ((value != null) && (value is TreeViewItem) &&
                (((TreeViewItem)value).Header is FileInfo) && (((FileInfo)((TreeViewItem)value).Header).Exists))
            {
                result = true;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported, so only one-way bindings can use this converter.
            throw new NotImplementedException();
        }

        #endregion
    }
}
