/*
 * A binding converter that yields true only when the bound value is a SkeletonToolBarGroupItem,
 * and false for null or anything else.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Framework
{
	public class IsSkeletonToolbarGroupItemConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is SkeletonToolBarGroupItem;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Converting back throws, so the binding must be one-way.
			throw new NotImplementedException();
		}
	}
}
