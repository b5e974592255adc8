using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using SolbeRia.PCL.SDK.Utils;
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
        /// Reads the number that starts the string ("2", "10 bis", "3,5"), so "2" ranks before "10";
        /// a string that starts with no number gives double.MaxValue and ranks last.
        /// </summary>
        public static double StringToDouble(this string s)
        {
            var match = Regex.Match(s?.Trim() ?? string.Empty, @"^-?\d+([.,]\d+)?");
            return match.Success ? double.Parse(match.Value.Replace(',', '.'), CultureInfo.InvariantCulture) : double.MaxValue;
        }

        public static string RemoveDiacritics(this string s) => StringUtils.RemoveDiacritics(s);

        /// <summary>
        /// The classes of the assembly, the ones it can't load left out.
        /// </summary>
        public static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        public static Dictionary<TKey, TValue> CloneDictionnary<TKey, TValue>(this Dictionary<TKey, TValue> source)
            => source == null ? null : new Dictionary<TKey, TValue>(source);

        public static bool CheckDictionnaryEquality<TKey, TValue>(this IDictionary<TKey, TValue> d1, IDictionary<TKey, TValue> d2)
            => (d1?.Count ?? 0) == (d2?.Count ?? 0) && (d1 == null || d1.All(p => d2.TryGetValue(p.Key, out var v) && Equals(p.Value, v)));

        /// <summary>
        /// Adds the ids to the key's list of <paramref name="addTo"/> and takes them out of its list of <paramref name="removeFrom"/>.
        /// </summary>
        public static void UpdateDictionaries(string key, IEnumerable<string> ids, Dictionary<string, List<string>> addTo, Dictionary<string, List<string>> removeFrom)
        {
            if (!addTo.TryGetValue(key, out var added))
                addTo[key] = added = new List<string>();
            foreach (var id in ids)
            {
                if (!added.Contains(id))
                    added.Add(id);
                if (removeFrom.TryGetValue(key, out var removed))
                    removed.Remove(id);
            }
        }

        public static void ExecuteIfCan(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }

        /// <summary>
        /// "99+" above the highest count shown.
        /// </summary>
        public static string GetCountToStringWithMaxValue(int count, int maxValue) => count > maxValue ? maxValue + "+" : count.ToString();

        public static string Truncate(string value, int maxLength) => value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);
    }
}
