/*
 * Renames any opening or closing HTML tag matched by oldTagRegex to newTag, keeping the bracket,
 * slash and simple attributes.
 */
using System.Text.RegularExpressions;

namespace SolbeRia.XForms.SDK.Droid.HtmlLabel
{
    internal static class HtmlStringExtensions
    {
        public static string ReplaceTag(this string html, string oldTagRegex, string newTag)
        {
            var regex = new Regex("(<\\s*\\/?\\s*)" + oldTagRegex + "((\\s+[\\w\\-\\,\\.\\(\\)\\=\\\"\\:\\;]*)*>)");
            return regex.Replace(html, "$1" + newTag + "$2");
        }
    }
}
