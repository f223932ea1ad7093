using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using System.Globalization;

namespace VideoVBOXSetup
{
    /// <summary>
    /// Converts a Boolean value to a Visibility value
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Conversion from boolean to Visibility - if false then the visibility is set to Collapsed
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A Visibility, or a boolean if the target type is boolean.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Hidden is never returned: false maps to Collapsed, or true does when the parameter
            // is "invert".
            Visibility visibility = Visibility.Visible;

            string settings = parameter as string;
            // Only the exact, case-sensitive string "invert" reverses the mapping; any other
            // parameter, or none, uses the normal one.
            if ((settings != null) && (settings == "invert"))
            {
                // value must be a boxed bool: null throws NullReferenceException and any other
                // type throws InvalidCastException.
                if (((bool)value) == true)
                {
                    visibility = Visibility.Collapsed;
                }
            }
            else if (((bool)value) == false)
            {
                visibility = Visibility.Collapsed;
            }

            // Lets the converter feed a bool target, such as the next step in a
            // ValueConverterGroup; true means visible.
            if (targetType == typeof(bool))
            {
                return (visibility == Visibility.Visible);
            }

            return visibility;
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Always throws a not supported exception</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// This markup extension takes a list of IValueConverter objects, and chains them when
    ///  the ProvideValue() method is called.  Can be used in databinding to invoke more than
    ///  one converter.
    /// </summary>
    [ValueConversion(typeof(IValueConverter), typeof(IValueConverter))]
    [ContentProperty("Converters")]
    [ValueConversion(typeof(IMultiValueConverter), typeof(IMultiValueConverter))]
    public class ValueConverterGroup : DependencyObject, IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Constructor for the class
        /// </summary>
        public ValueConverterGroup()
        {
            // Subscribed in the constructor so converters added as XAML content through the
            // Converters content property are cached as they arrive.
            this.converters.CollectionChanged += OnConvertersCollectionChanged;
        }

        /// <summary>
        /// An observable collection of value converters
        /// </summary>
        private readonly ObservableCollection<object> converters = new ObservableCollection<object>();
        /// <summary>
        /// Return a list of value converters
        /// </summary>
        /// <returns>Returns a list of value converters</returns>
        public ObservableCollection<object> Converters
        {
            get
            {
                return this.converters;
            }
        }
 
        private readonly ObservableCollection<object> converterParameters = new ObservableCollection<object>();
        /// <summary>
        /// Return a list of converter parameters
        /// </summary>
        /// <returns>Returns a list of converter paraeters</returns>
        public ObservableCollection<object> ConverterParameters
        {
            get
            {
                return this.converterParameters;
            }
        }

        /// <summary>
        /// A dictionary of attribute values
        /// </summary>
        private readonly Dictionary<object, ValueConversionAttribute> cachedAttributes = new Dictionary<object, ValueConversionAttribute>();
        /// <summary>
        /// A list of multi value atrribute values
        /// </summary>
        private readonly List<ValueConversionAttribute> cachedMultivalueAttributes = new List<ValueConversionAttribute>();

        /// <summary>
        /// Returns a value type conversion
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>An object that is suitable for the target type.</returns>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object current = value;
            // Converters run in list order, and entries that are not IValueConverter are skipped.
            // Binding.DoNothing stops the chain and is returned as the result.
            for (int i = 0; i < this.Converters.Count; i++)
            {
                var converter = this.Converters[i] as IValueConverter;
                if (converter != null)
                {
                    var converterParameter = this.GetConverterParameter(i, parameter);
                    // Each step is asked for the SourceType declared by the next converter's
                    // ValueConversion attribute; only the last step receives the binding's
                    // targetType. In a chain ending in BoolToVisibilityConverter, the converter
                    // before it is asked for bool.
                    var serviceTargetType = this.GetTargetType(i, targetType, true);

                    current = converter.Convert(current, serviceTargetType, converterParameter, culture);

                    if (current == Binding.DoNothing)
                    {
                        break;
                    }
                }
            }
            return current;
        }

        /// <summary>
        /// Convert a value back from a type
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert back</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>An object that is suitable for the target type.</returns>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object current = value;
            // Runs in reverse order; each step is asked for the TargetType declared by the
            // converter before it.
            for (int i = this.Converters.Count - 1; i > -1; i--)
            {
                var converter = this.Converters[i] as IValueConverter;
                if (converter != null)
                {
                    var converterParameter = this.GetConverterParameter(i, parameter);
                    var serviceTargetType = this.GetTargetType(i, targetType, false);

                    current = converter.ConvertBack(current, serviceTargetType, converterParameter, culture);

                    if (current == Binding.DoNothing)
                    {
                        break;
                    }
                }
            }
            return current;
        }

        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Index 0 must be an IMultiValueConverter, or the cast throws InvalidCastException.
            // Its result then passes through the whole single-value chain, which includes index 0
            // again if it also implements IValueConverter.
            var multiConverter = (IMultiValueConverter)this.Converters[0];
            var serviceTargetType = this.GetTargetType(0, targetType, true);
            var converterParameter = this.GetConverterParameter(0, parameter);

            var result = multiConverter.Convert(values, serviceTargetType, converterParameter, culture);
            return ((IValueConverter)this).Convert(result, targetType, parameter, culture);
        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The single-value chain is undone first with a null target type, so the converter at
            // index 0, if it implements IValueConverter, receives null as targetType.
            var getFirstConverterResult = ((IValueConverter)this).ConvertBack(value, null, parameter, culture);
            var multiConverter = (IMultiValueConverter)this.Converters[0];
            var serviceTargetTypes = this.GetTargetTypes(0);
            var converterParameter = this.GetConverterParameter(0, parameter);

            return multiConverter.ConvertBack(getFirstConverterResult, serviceTargetTypes, converterParameter, culture);
        }

        /// <summary>
        /// Retrieves the parameter for the converter at an index, or the default parameter
        /// </summary>
        /// <param name="index">Index of the converter</param>
        /// <param name="defaultParameter">Default paramater</param>
        /// <returns>The converter parameter</returns>
        private object GetConverterParameter(int index, object defaultParameter)
        {
            var parameters = this.ConverterParameters;
            // ConverterParameters is matched to Converters by index, and where it is shorter the
            // binding's own parameter is used. None gives null, and Parent gives the binding's
            // parameter.
            if (parameters != null && parameters.Count() > index)
            {
                var parameter = parameters.ElementAt(index);

                if (parameter is ConverterParameterType)
                {
                    ConverterParameterType type = (ConverterParameterType)parameter;
                    if (type == ConverterParameterType.Null)
                    {
                        return null;
                    }
                    if (type == ConverterParameterType.Parent)
                    {
                        return defaultParameter;
                    }
                }
                return parameter;
            }
            return defaultParameter;
        }

        /// <summary>
        /// Retrieves the target type of a converter
        /// </summary>
        /// <param name="converterIndex">The index of the converter</param>
        /// <param name="finalTargetType">The final target type</param>
        /// <param name="convert">A Boolean value</param>
        /// <returns>Returns the type</returns>
        protected virtual Type GetTargetType(int converterIndex, Type finalTargetType, bool convert)
        {
            // The neighbour is the next converter when converting and the previous one when
            // converting back. The last step when converting, and the first when converting back,
            // fall back to finalTargetType.
            object value = null;
            if (convert)
            {
                if (converterIndex < (this.Converters.Count - 1))
                {
                    value = this.Converters[converterIndex + 1];
                    if (value == null)
                    {
                        throw new InvalidOperationException("The Converters collection of the ValueConverterGroup contains a null reference at index: " + (converterIndex + 1));
                    }
                }
            }
            else if (converterIndex > 0)
            {
                value = this.Converters[converterIndex - 1];
                if (value == null)
                {
                    throw new InvalidOperationException("The Converters collection of the ValueConverterGroup contains a null reference at index: " + (converterIndex - 1));
                }
            }

            if (value != null)
            {
                // Throws KeyNotFoundException if the neighbour was never cached by
                // OnConvertersCollectionChanged.
                var nextValueConverterAttribute = cachedAttributes[value];
                if (!convert)
                {
                    return nextValueConverterAttribute.TargetType;
                }
                return nextValueConverterAttribute.SourceType;
            }
            return finalTargetType;
        }

        /// <summary>
        /// Retrieves the target types of a converter
        /// </summary>
        /// <param name="converterIndex">The index of the converter</param>
        /// <returns>The target types</returns>
        protected virtual Type[] GetTargetTypes(int converterIndex)
        {

            if ((converterIndex > (this.Converters.Count - 1)) || (converterIndex < 0))
            {
                throw new IndexOutOfRangeException("There is no multivalue converter at index " + converterIndex + ".");
            }

            var multiConverter = this.Converters[converterIndex] as IMultiValueConverter;
            if (multiConverter == null)
            {
                throw new InvalidOperationException("Converter at index " + converterIndex + " is not a IMultiValueConverter.");
            }

            // Returns one type per ValueConversion attribute on the cached multivalue converter,
            // regardless of converterIndex.
            return (from c in cachedMultivalueAttributes
                    select c.TargetType).ToArray();
        }

        /// <summary>
        /// A method to handle changes in the Converters collection object
        /// </summary>
        /// <param name="sender">Sender that caused the changes</param>
        /// <param name="e">Event arguments</param>
        private void OnConvertersCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // determine which converters are added
            System.Collections.IList converterList = null;
            // Attributes are cached by converter instance, so a Move needs no work. Reset clears
            // the cache and re-reads every converter.
            if ((e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add) || (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace))
            {
                converterList = e.NewItems;
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (object converter in e.OldItems)
                {
                    this.cachedAttributes.Remove(converter);
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                this.cachedAttributes.Clear();
                converterList = this.converters;
            }

            if ((converterList != null) && (converterList.Count > 0))
            {
                foreach (Object converterObject in converterList)
                {
                    Object[] attributesArray = converterObject.GetType().GetCustomAttributes(typeof(ValueConversionAttribute), false);

                    // A multivalue converter needs at least one attribute, one per input type; its
                    // list replaces that of any earlier multivalue converter.
                    if (converterObject is IMultiValueConverter)
                    {
                        if (attributesArray.Length == 0)
                        {
                            throw new InvalidOperationException("The multivalue converter added to a ValueConverterGroup must be decorated with exactly one ValueConversionAttribute for each of the input types.");
                        }
                        this.cachedMultivalueAttributes.Clear();
                        this.cachedMultivalueAttributes.AddRange(attributesArray.Cast<ValueConversionAttribute>());
                    }
                    else if (attributesArray.Length != 1)
                    {
                        // Single-value converters need exactly one attribute, since their
                        // neighbours read its SourceType and TargetType.
                        throw new InvalidOperationException("All value converters added to a ValueConverterGroup must be decorated with the ValueConversionAttribute attribute exactly once.");
                    }
                    // The first attribute is cached for every converter, once for an instance that
                    // is added twice.
                    this.cachedAttributes[converterObject] = attributesArray[0] as ValueConversionAttribute;
                }
            }
        }
    }
}
