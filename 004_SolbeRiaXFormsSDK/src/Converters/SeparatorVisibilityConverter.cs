using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Converters
{
    /// <summary>
    /// Shows the separator of each item but the last one of the list given as parameter.
    /// </summary>
    public class SeparatorVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => parameter is ISeparatable list && !Equals(list.GetSeparatableItems()?.Cast<object>().LastOrDefault(), value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
