// Replaces Xamarin.CommunityToolkit's converters (package Xamarin.CommunityToolkit).
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Converters
{
    public class InvertedBoolConverter : IValueConverter
    {
        /// <summary>
        /// A value that is not a bool, null included, throws from the cast, unlike the toolkit's
        /// converter, which throws ArgumentException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;
    }

    /// <summary>True when the value differs from the parameter.</summary>
    public class NotEqualConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !Equals(value, parameter);
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    /// <summary>Compares the value with ComparingValue and gives TrueObject or FalseObject (the result itself when they are not set).</summary>
    public class CompareConverter : IValueConverter
    {
        public enum OperatorType { NotEqual, Smaller, SmallerOrEqual, Equal, Greater, GreaterOrEqual }

        public IComparable ComparingValue { get; set; }
        public OperatorType ComparisonOperator { get; set; }
        public object TrueObject { get; set; }
        public object FalseObject { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var comparison = ((IComparable)value).CompareTo(ComparingValue);
            bool result;
            switch (ComparisonOperator)
            {
                case OperatorType.Smaller: result = comparison < 0; break;
                case OperatorType.SmallerOrEqual: result = comparison <= 0; break;
                case OperatorType.Equal: result = comparison == 0; break;
                case OperatorType.Greater: result = comparison > 0; break;
                case OperatorType.GreaterOrEqual: result = comparison >= 0; break;
                default: result = comparison != 0; break;
            }
            // When only one of TrueObject and FalseObject is set, this gives null for the other
            // outcome, unlike the toolkit's converter, which throws.
            return TrueObject == null && FalseObject == null ? result : result ? TrueObject : FalseObject;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
