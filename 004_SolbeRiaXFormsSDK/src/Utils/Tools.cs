using System;
using System.Collections.Generic;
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
    }
}
