using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SolbeRia.XForms.SDK.Utils
{
    public static class Tools
    {
        /// <summary>
        /// Opens the address in the system's browser.
        /// </summary>
        public static async Task OpenInBrowser(string url)
        {
            await Browser.OpenAsync(url);
        }

        public static bool IndexInRange<T>(this IList<T> list, int index) => index >= 0 && index < list.Count;

        /// <summary>
        /// Name of the property read by the expression, e.g. "Photos" for () => this.Photos.
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T>> property) => ((MemberExpression)property.Body).Member.Name;

        /// <summary>
        /// Compares two texts, a null text being equal to an empty one.
        /// </summary>
        /// <summary>
        /// Reads a number written with a point or a comma; a text that is no number (or none) gives
        /// double.MaxValue, so it sorts after every number.
        /// </summary>
        public static double StringToDouble(this string value) => double.TryParse(value?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : double.MaxValue;

        public static bool CheckStringsEquality(string first, string second) => string.Equals(first ?? string.Empty, second ?? string.Empty);
    }
}
