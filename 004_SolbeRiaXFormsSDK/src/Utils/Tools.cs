using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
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
        /// Equal strings, a null string counting as empty.
        /// </summary>
        public static bool CheckStringsEquality(this string first, string second) => (first ?? string.Empty) == (second ?? string.Empty);

        /// <summary>
        /// True for an address of the form name@domain.tld.
        /// </summary>
        public static bool CheckEmailAddress(string email) => email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// The name of the property that the expression reads: () => Photos gives "Photos".
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T>> property) => ((MemberExpression)property.Body).Member.Name;

        /// <summary>
        /// Reads a number written with a point or a comma; a text that is no number (or none) gives
        /// double.MaxValue, so it sorts after every number.
        /// </summary>
        public static double StringToDouble(this string value) => double.TryParse(value?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : double.MaxValue;

        /// <summary>
        /// A new dictionary holding the same entries (null for none).
        /// </summary>
        public static Dictionary<TKey, TValue> CloneDictionnary<TKey, TValue>(this Dictionary<TKey, TValue> dictionary) => dictionary == null ? null : new Dictionary<TKey, TValue>(dictionary);

        /// <summary>
        /// Same keys with equal values; a null dictionary equals an empty one.
        /// </summary>
        public static bool CheckDictionnaryEquality<TKey, TValue>(this Dictionary<TKey, TValue> first, Dictionary<TKey, TValue> second)
            => (first?.Count ?? 0) == (second?.Count ?? 0) && (first == null || first.All(entry => second.TryGetValue(entry.Key, out var value) && Equals(entry.Value, value)));
    }
}
