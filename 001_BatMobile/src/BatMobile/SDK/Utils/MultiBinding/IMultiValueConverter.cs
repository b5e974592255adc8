/*
 * Combines several bound values into one target value, given a parameter and a culture.
 */
using System;
using System.Globalization;

namespace BatMobile.SDK.Utils.MultiBinding
{
    public interface IMultiValueConverter
    {
        object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
    }
}
