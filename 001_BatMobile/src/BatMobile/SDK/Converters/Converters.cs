using System;
using System.Globalization;
using System.Linq;
using SolbeRia.PCL.SDK.Converters;
using Xamarin.Forms;

namespace BatMobile.SDK.Converters
{
    /// <summary>
    /// The app's name for the SDK's boolean negation.
    /// </summary>
    public class NegateBooleanConverter : InverseBooleanConverter
    {
    }

    /// <summary>
    /// An integer resource (e.g. GlobalCornerRadius) as the float a Frame's CornerRadius takes.
    /// </summary>
    public class IntToFloatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => System.Convert.ToSingle(value, CultureInfo.InvariantCulture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// True when the integer value is at least the integer parameter.
    /// </summary>
    public class IntSuperiorOrEqualToConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => System.Convert.ToInt32(value, CultureInfo.InvariantCulture) >= System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// True for a null or empty string.
    /// </summary>
    public class StringNullOrEmptyBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => string.IsNullOrEmpty(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// True when every bound value is true.
    /// </summary>
    public class AllTrueMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) => values != null && values.All(v => v is bool b && b);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// True when at least one bound value is true.
    /// </summary>
    public class AnyTrueMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) => values != null && values.Any(v => v is bool b && b);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// The position, from 1, of the bound element in the items of the layout given as parameter: "2" for the second.
    /// </summary>
    public class ListElementToIndexLiteralConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var items = parameter is BindableObject layout ? BindableLayout.GetItemsSource(layout)?.Cast<object>().ToList() : null;
            return items == null ? string.Empty : (items.IndexOf(value) + 1).ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
