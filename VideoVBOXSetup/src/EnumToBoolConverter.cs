using System;
using System.Windows.Data;
using System.Globalization;
using System.Linq;

namespace VideoVBOXSetup
{
    /// <summary>
    /// A type converter that converts between a <see cref="System.Boolean"/> and an enumeration value
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(bool))]
    public class EnumToBoolConverter : IValueConverter
    {
        #region Fields

        /// <summary>
        /// Set to combine two integer values together
        /// </summary>
        private Int32 intValue;

        #endregion

        #region IValueConverter Members

        /// <summary>
        /// Convert two Boolean and enumeration values
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Type checking
            //------------------

            // Real type
            if (!(value is Enum))
            {
                throw new ArgumentException("The value argument is not an enum");
            }

            // Enumeration type
            if (!(parameter is Enum))
            {
                throw new ArgumentException("The parameter is not an enum");
            }

            // Determine the underlying type in case we are dealing with nullable enumerations
            Type type1 = value.GetType();

            // A boxed nullable enum arrives as its plain enum type, so this and the IsEnum check
            // mostly guard against odd callers.
            Type enumType1 = Nullable.GetUnderlyingType(type1) ?? type1;

            // type1 must actually be an enum
            if (!enumType1.IsEnum)
            {
                throw new ArgumentException("The value argument is not an enum");
            }

            // Determine the underlying type in case we are dealing with nullable enumerations
            Type type2 = parameter.GetType();

            Type enumType2 = Nullable.GetUnderlyingType(type2) ?? type2;

            // type2 must actually be an enum
            if (!enumType2.IsEnum)
            {
                throw new ArgumentException("The value argument is not an enum");
            }

            // A flags value is kept, so that ConvertBack changes only the parameter's bits of it.
            if (enumType1.GetCustomAttributes(typeof(FlagsAttribute), false).Any())
            {
                intValue = System.Convert.ToInt32(value);
            }

            // Conversion
            // Convert the enum instance to the same enum type as the parameter provided so that the comparison
            // can take place.
            Enum convertedValue = (Enum.ToObject(type2, value)) as Enum;
            // The value is recast to the parameter's enum type by its number, so two different
            // enum types with the same number compare equal.
            return  convertedValue.Equals(parameter);
        }

        /// <summary>
        /// Convert a Boolean back to an equivalent enumeration value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-enum parameter is rejected before any conversion.
            Enum paraType = parameter as Enum;

            // The parameter must be an enumeration value
            if (paraType == null)
			        {
				        throw new ArgumentException("The type of the parameter is not an enum");
			        }
                
            // For a flags target a checked box sets the parameter's bits and an unchecked one clears
            // them, in the value Convert last saw; the converter therefore holds state across
            // bindings that share it.
            if (targetType.GetCustomAttributes(typeof(FlagsAttribute), false).Any())
                  {
                      intValue = value.Equals(true) ? intValue | (Int32)parameter : intValue & ~(Int32)parameter;
                      // The combined number is parsed back into the target enum, e.g. bits 1 then
                      // 4 give 5.
                      return Enum.Parse(targetType,intValue.ToString());
                  }
            else
            if(value.Equals(true))
              {
                  // Only a checked button sets the source; unchecking returns Binding.DoNothing so
                  // the source is left alone when another button takes over.
                  return parameter;
              }
            else
                return Binding.DoNothing;
          }

        #endregion
    }
}
