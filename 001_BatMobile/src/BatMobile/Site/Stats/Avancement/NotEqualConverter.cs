using System;
using System.Globalization;
using Xamarin.Forms;

namespace BatMobile.Site.Stats.Avancement
{
	/// <summary>
	/// True when the bound value differs from the converter parameter.
	/// </summary>
	public class NotEqualConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !Equals(value, parameter);

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
	}
}
