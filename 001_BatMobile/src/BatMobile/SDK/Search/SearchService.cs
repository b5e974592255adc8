using System;
using System.Collections.Generic;
using System.Linq;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.SDK.Search
{
    public static class SearchService
    {
        /// <summary>
        /// Search a word in a list an return all the element of this list containing this word
        /// </summary>
        /// <typeparam name="T">Type of the element of the list</typeparam>
        /// <param name="searchingWord">Searching word</param>
        /// <param name="elements">Where elements will be searching from</param>
        /// <param name="convert">How elements of the list has to be interpreted as string</param>
        /// <returns></returns>
        public static List<T> FilterList<T>(string searchingWord, List<T> elements, Func<T, string> convert)
        {
            // Accents are removed from the search word here and from each element in
            // ConfirmSearch.
            string word = searchingWord.RemoveDiacritics().Trim();
            if (string.IsNullOrEmpty(searchingWord) || string.IsNullOrWhiteSpace(searchingWord))
                return elements;
            else
                return elements.Where(e => ConfirmSearch(convert(e), word)).ToList();
        }

        /// <summary>
        /// Case-insensitive ordinal substring test after accents are removed; a blank reference or
        /// word never matches.
        /// </summary>
        public static bool ConfirmSearch(string reference, string searchingWord)
        {
            if (!string.IsNullOrWhiteSpace(reference) && !string.IsNullOrEmpty(reference) && !string.IsNullOrEmpty(searchingWord) && !string.IsNullOrWhiteSpace(searchingWord))
            {
                string word = searchingWord.RemoveDiacritics().Trim();
                return reference.RemoveDiacritics().IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0;
            }
            else
                return false;
        }

        /// <summary>
        /// A blank word matches everything; blank entries are skipped.
        /// </summary>
        public static bool ConfirmSearchOnMultiple(IEnumerable<string> analysingData, string searchingWord) => string.IsNullOrWhiteSpace(searchingWord) || analysingData.Any(ad => !string.IsNullOrWhiteSpace(ad) && ConfirmSearch(ad, searchingWord));
    }
}
