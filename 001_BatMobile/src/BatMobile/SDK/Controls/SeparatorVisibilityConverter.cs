/*
 * Binding converter that shows a separator under every action sheet item except the one whose Id
 * matches the last item of the ItemsControl passed as the converter parameter.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public class SeparatorVisibilityConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value is ActionSheetItem label
                && parameter is ItemsControl list)
            {
                var items = list.ItemsSource
                    .Cast<ActionSheetItem>()
                    .ToList();

                // Example: for items with ids a, b and c, a and b give true and c gives false; an
                // empty source gives true, and a value or parameter of another type gives false.
                return !items.Any()
                    || !string.Equals(items.Last().Id, label.Id);
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
