using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace SolbeRia.PCL.SDK.Converters
{
    /// <summary>
    /// A converter that maps boolean values into any type.
    /// </summary>
    /// <typeparam name="T">The target type of the conversion.</typeparam>
    public class BooleanConverter<T> : IValueConverter
    {
        /// <summary>
        /// Creates a new instance of BooleanConverter.
        /// </summary>
        /// <param name="trueValue">The mapped value of true.</param>
        /// <param name="falseValue">The mapped value of false.</param>
        public BooleanConverter(T trueValue, T falseValue)
        {
            True = trueValue;
            False = falseValue;
        }

        /// <summary>
        /// Gets or sets the mapped value of true.
        /// </summary>
        public T True { get; set; }

        /// <summary>
        /// Gets or sets the mapped value of false.
        /// </summary>
        public T False { get; set; }

        /// <summary>
        /// Converts from a boolean to the target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The conversion type. Does not have to be T, can be anything.</param>
        /// <param name="parameter">Parameter does not need to be used, or be of any type.</param>
        /// <param name="culture">The culture does not need to be used.</param>
        /// <returns>The converted result.</returns>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything but a boxed true maps to False, including null or the string "true". True
            // and False are read on each call, so changing them affects later conversions.
            return (value is bool && (bool)value) ? True : False;
        }

        /// <summary>
        /// Converts from the target type back into a boolean.
        /// </summary>
        /// <param name="value">he value to convert.</param>
        /// <param name="targetType">The conversion type. Does not have to be T, can be anything.</param>
        /// <param name="parameter">Parameter does not need to be used, or be of any type.</param>
        /// <param name="culture">The culture does not need to be used.</param>
        /// <returns>The converted result.</returns>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is true only for a value of type T equal to True; null, other types and False
            // values give false. Null never converts back to true, even when True is null. If True
            // and False are equal, both convert back to true.
            return value is T && EqualityComparer<T>.Default.Equals((T)value, True);
        }
    }

    /// <summary>
    /// A converter that can map the supplied boolean value to its opposite value.
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Converts a boolean to its opposite value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The conversion type.</param>
        /// <param name="parameter">Parameter does not need to be used, or be of any type.</param>
        /// <param name="culture">The culture does not need to be used.</param>
        /// <returns>The converted result.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-boolean values, including null, pass through unchanged rather than becoming a
            // boolean.
            if (value is bool)
            {
                return !(bool)value;
            }

            return value;
        }

        /// <summary>
        /// Converts a value back into its opposite boolean value.
        /// </summary>
        /// <param name="value">he value to convert.</param>
        /// <param name="targetType">The conversion type.</param>
        /// <param name="parameter">Parameter does not need to be used, or be of any type.</param>
        /// <param name="culture">The culture does not need to be used.</param>
        /// <returns>The converted result.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Negation is its own inverse, so this mirrors Convert.
            if (value is bool)
            {
                return !(bool)value;
            }

            return value;
        }
    }
}
