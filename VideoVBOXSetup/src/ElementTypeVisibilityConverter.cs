/*
 * Converts an element type and a string converter parameter into either a bool or a Visibility for
 * one-way WPF bindings. With the parameter "ImageEnabled" it returns a bool saying whether image
 * settings apply to that type. Any other parameter gives a Visibility: Collapsed for the six map,
 * label, image, picture-in-picture and shape types, and otherwise Visible, except that
 * "DoubleBarOnly" also collapses every type but DBLBAR.
 */
namespace VideoVBOXSetup
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using Data_Linked_Elements;

    class ElementTypeVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object ReturnValue;

            // The value must be an ElementType, and the result type depends on the parameter, so
            // the bound property must expect a bool for "ImageEnabled" and a Visibility otherwise.
            switch ((ElementType)value)
            {
                case ElementType.TRACKMAPS:
                case ElementType.STATICLABELS:
                case ElementType.STATICIMAGES:
                case ElementType.PICTUREINPICTURES:
                case ElementType.SIMPLESHAPES:
                case ElementType.AUTOTRACKMAPS:
                    // Within this group only images and both kinds of track map take an image:
                    // STATICLABELS with "ImageEnabled" gives false, and with any other parameter
                    // gives Collapsed.
                    if ((string)parameter == "ImageEnabled")
                    {
                        if ((ElementType)value == ElementType.STATICIMAGES || (ElementType)value == ElementType.TRACKMAPS || (ElementType)value == ElementType.AUTOTRACKMAPS)
                        {
                            ReturnValue = true;
                        }
                        else
                        {
                            ReturnValue = false;
                        }
                    }
                    else
                    {
                        ReturnValue = Visibility.Collapsed;
                    }
                    break;
                default:
                    if ((string)parameter == "ImageEnabled")
                    {
                        if ((ElementType)value == ElementType.TEXT)
                        {
                            ReturnValue = false;
                        }
                        else
                        {
                            ReturnValue = true;
                        }
                    }
                    else
                    {
                        ReturnValue = Visibility.Visible;
                    }
                    // This runs after the Visible assignment, so with "DoubleBarOnly" only DBLBAR
                    // stays Visible; TEXT, for example, ends up Collapsed.
                    if ((string)parameter == "DoubleBarOnly")
                    {
                        if ((ElementType)value != ElementType.DBLBAR)
                        {
                            ReturnValue = Visibility.Collapsed;
                        }
                    }
                    break;
            }
            return ReturnValue;
        }

        /// <summary>
        /// Bindings using this converter must be one-way, since converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
