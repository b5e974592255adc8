using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SolbeRia.PCL.SDK.Utils
{
    /// <summary>
    /// Some useful string extensions
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Match string an query. Query can contain spaces so a word is separated by space.
        /// If text contains that word (accent and case insensitive) it's a match. Remarks: the match function will start to search a match at
        /// any position on the text and we don't care if any word was already found.
        /// Ex : finding power in Power search power will result with two occurences found.
        /// algorithm used : contains operation with a tolerated Levenshtein distance. 
        /// </summary>
        /// <param name="text">Main string</param>
        /// <param name="query">Query string</param>
        /// <param name="caseSensitive">Is search case sensitive.</param>
        /// <param name="accentSensitive">Is search accent sensitive</param>
        /// <returns>True if text matches query</returns>
        public static bool Match(this string text, string query, int maxLevenshteinDistance = 1, bool caseSensitive = false, bool accentSensitive = false)
        {
            // Every non-blank query word must match some text word. Order is ignored, and one text
            // word can satisfy several query words.
            bool retVal = true;

            // This is checked before the text, so a blank query matches even null or blank text.
            if (string.IsNullOrWhiteSpace(query)) return true;
            if (string.IsNullOrWhiteSpace(text)) return false;

            var a1 = text;
            var a2 = query;

            if (!caseSensitive)
            {
                a1 = a1.ToLower();
                a2 = a2.ToLower();
            }
            if (!accentSensitive)
            {
                a1 = a1.RemoveDiacritics();
                a2 = a2.RemoveDiacritics();
            }

            // Only ' ' separates words. Runs of spaces give empty entries, which are skipped
            // below.
            var refWords = a1.Split(' ');
            var queryWords = a2.Split(' ').Where(word => !string.IsNullOrWhiteSpace(word));
            
            foreach (var queryWord in queryWords)
            {
                bool localRetVal = false;
                foreach (var refWord in refWords.Where(word => !string.IsNullOrWhiteSpace(word)))
                {
                    localRetVal |= refWord.MatchWord(queryWord, maxLevenshteinDistance, caseSensitive, accentSensitive);
                    if (localRetVal) break;
                }
                retVal &= localRetVal;
            }
            return retVal;
        }
        public static double DissimilarityToQuery(this string text, string query, double subwordThreshold = 0.25, bool caseSensitive = false, bool accentSensitive = false)
        {
            if (string.IsNullOrWhiteSpace(query) ^ string.IsNullOrWhiteSpace(text)) return 1; // Only one the two is empty => big dissimilarity. One is empty, not the other => no match
            if (string.IsNullOrWhiteSpace(text)) return 0; // Both are empty => fits perfectly 

            var refPhrase = text;
            var queryPhrase = query;
            if (!caseSensitive)
            {
                refPhrase = refPhrase.ToLower();
                queryPhrase = queryPhrase.ToLower();
            }
            if (!accentSensitive)
            {
                // ToAsciiAlphanum also drops punctuation and non-ASCII letters and collapses
                // spaces, unlike the plain diacritic removal in Match. None of this runs when
                // accentSensitive is set.
                refPhrase = refPhrase.ToAsciiAlphanum();
                queryPhrase = queryPhrase.ToAsciiAlphanum();
            }
            var levDist = LevenshteinDistance(refPhrase, queryPhrase);
            var quadDist = SubstringQuadDistance(refPhrase, queryPhrase, true, subwordThreshold);
            // The result is scaled by the square of the longer length. For example, "paris"
            // against query "pari": Levenshtein 1 plus word distance 1 gives 2 / 25 = 0.08. Lower
            // means closer.
            var maxDissimilarity = Math.Max(queryPhrase.Length, refPhrase.Length);
            maxDissimilarity *= maxDissimilarity; // Square

            // A negative word distance means too many query words had no close text word. The
            // squared Levenshtein distance is then used alone, and it cannot exceed the divisor.
            return 1.0 * (quadDist < 0 ? levDist * levDist : quadDist + levDist) / maxDissimilarity; // Normalization
        }

        public static bool MatchWord(this string wordText, string wordQuery, int maxLevenshteinDistance = 1, bool caseSensitive = false, bool accentSensitive = false)
        {
            bool retVal = false;

            string extract = wordText;
            // When the text word is longer, a window as long as the query slides over it, so
            // "powerful" matches "power" at its first position.
            if (wordText.Length > wordQuery.Length)
            {
                // search for a string of the same size
                for (int i = 0; i <= wordText.Length - wordQuery.Length; i++)
                {
                    extract = wordText.Substring(i, wordQuery.Length);
                    retVal |= extract?.MatchString(wordQuery, maxLevenshteinDistance) == true;
                    if (retVal) break;
                }
                // The whole word is also tried when it is at most maxLevenshteinDistance longer.
                // This catches inserted letters that no window finds: "powwer" is one edit from
                // "power".
                if (wordText.Length <= wordQuery.Length + maxLevenshteinDistance) // Search for word with the same size with an acceptable distance
                {
                    retVal |= wordText.MatchString(wordQuery, maxLevenshteinDistance);
                }
            }
            else
            {
                // A text word no longer than the query is compared whole, so a shorter word can
                // still match within the tolerance.
                retVal |= extract?.MatchString(wordQuery, maxLevenshteinDistance) == true;
            }

            return retVal;
        }

        /// <summary>
        /// Has to be lower and normalized to match complex strings.
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <returns></returns>
        private static bool MatchString(this string str1, string str2, int maxLevenshteinDistance)
        {
            // Zero tolerance if text contains number.
            if (str1.ContainsDigits()) maxLevenshteinDistance = 0;

            // Because of the length cap, pieces of 1 or 2 characters must equal the query, and 3
            // characters allow 1 edit by default. Only str1 is checked for digits.
            if (maxLevenshteinDistance == 0) return string.Equals(str1, str2);
            else return LevenshteinDistance(str1, str2) <= Math.Max(0, Math.Min(str1.Length - 2, maxLevenshteinDistance));
        }

        public static bool ContainsDigits(this string str)
        {
            foreach(var c in str)
            {
                if (c >= '0' && c <= '9') return true;
            }
            return false;
        }

        public static double SubstringQuadDistance(string referencePhrase, string queryPhrase, bool dontNeedNormalization = false, double dissimilarityThreshold = 0.25)
        {
            string referencePhraseNormalized;
            string queryPhraseNormalized;
            if (!dontNeedNormalization)
            {
                queryPhraseNormalized = queryPhrase.ToAsciiAlphanum();
                referencePhraseNormalized = referencePhrase.ToAsciiAlphanum();
            }
            else
            {
                queryPhraseNormalized = queryPhrase;
                referencePhraseNormalized = referencePhrase;
            }

            var queryWords = queryPhraseNormalized.Split(' ');
            var refWords = referencePhraseNormalized.Split(' ');

            // This is the number of query words allowed to find no close text word, truncated.
            // With 0.25, one to three words allow none and eight allow two.
            int maxLevenshteinIndicentOccurences = (int)(queryWords.Count() * dissimilarityThreshold);
            int levenshteinIndicentOccurences = 0;
            double distCumul = 0;
            foreach (var queryWord in queryWords)
            {
                int smallestWordDist = -1;
                int position = -1;
                foreach (var item in refWords.Select((str, i) => new KeyValuePair<string, int>(str, i)))
                {
                    int idx = item.Value;
                    var refWord = item.Key;

                    var currDist = LevenshteinDistance(refWord, queryWord);
                    // A text word qualifies within threshold × query word length edits, e.g. 1
                    // edit for 4 letters. The strict < keeps the earliest of equally close words.
                    if (currDist <= queryWord.Length * dissimilarityThreshold && (smallestWordDist < 0 || currDist < smallestWordDist))
                    {
                        smallestWordDist = currDist;
                        position = idx;
                    }
                }

                if (smallestWordDist < 0)
                {
                    // -1 tells callers to fall back to plain Levenshtein distance.
                    if (levenshteinIndicentOccurences >= maxLevenshteinIndicentOccurences)
                        return -1;

                    // An unmatched word costs as if all but one letter differed, placed first.
                    smallestWordDist = queryWord.Length - 1;
                    position = 0;
                    levenshteinIndicentOccurences++;
                }

                // We take the square of smallestWordDist, it increase exponentialy the similarity required. 
                // We also add a position factor, the nearest the word is to the begining of a phrase the more it's significant. The more other occurences the less it's important.
                distCumul += smallestWordDist * smallestWordDist + 1.0 * position / refWords.Length;
            }
            // Each word adds its squared distance plus position / word count, which is below 1, so
            // distance outweighs position.
            return distCumul;
        }

        public static double SubwordDistance(string referencePhrase, string query)
        {
            // This is not lowercased here, so the score is case sensitive.
            var queryNormalized = query.ToAsciiAlphanum();
            var refPhraseNormalized = referencePhrase.ToAsciiAlphanum();

            var levDist = LevenshteinDistance(queryNormalized, refPhraseNormalized);
            var quadDist = SubstringQuadDistance(refPhraseNormalized, queryNormalized, true);
            if (quadDist >= 0) return quadDist + levDist;
            else return levDist * levDist;
        }

        #region Levenstein Distance

        /// <summary>
        /// https://fr.wikipedia.org/wiki/Distance_de_Levenshtein
        /// </summary>
        /// <param name="str1">A matrix of character representing the first string and which y-axes will be the first item inside the result matrix.</param>
        /// <param name="str2">A matrix of character representing the second string and which x-axes will be the second item inside the result matrix.</param>
        /// <returns>The minimal count of character addition, deletion and substitution to get the second string from the first one.</returns>
        public static int LevenshteinDistance(string str1, string str2)
        {
            int n = str1.Length;
            int m = str2.Length;
            // The matrix is (n+1) × (m+1), so time and memory grow with the product of the
            // lengths.
            int[,] d = new int[n + 1, m + 1];

            if (n == 0)
            {
                return m;
            }
            if (m == 0)
            {
                return n;
            }

            // Row and column zero hold the cost of building a prefix from an empty string.
            for (int i = 0; i <= n; d[i, 0] = i++) ;
            for (int j = 0; j <= m; d[0, j] = j++) ;

            for (int j = 1; j <= m; j++)
            {
                for (int i = 1; i <= n; i++)
                {
                    int cost = ((str2[j - 1] == str1[i - 1]) ? 0 : 1);

                    // Takes the cheapest of deletion, insertion or substitution; "chat" to "chats"
                    // costs 1.
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
                }
            }

            return d[n, m];
        }
        #endregion

        /// <summary>
        /// Concert diacritics characters to simple one.
        /// eg. Crève-Cœur to Creve-Coeur
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string RemoveDiacritics(this string str)
        {
            var normalizedString = str.Normalize(NormalizationForm.FormD); // Convert "é" in "e" + Combining acute accent
            var stringBuilder = new StringBuilder();

            for (int i = 0; i < normalizedString.Length; i++)
            {
                // Characters with no canonical decomposition keep their form.
                if (CharUnicodeInfo.GetUnicodeCategory(normalizedString[i]) != UnicodeCategory.NonSpacingMark) // When you are at Combining acute accent you are at NonSpacingMark
                {
                    stringBuilder.Append(normalizedString[i]);
                }
            }

            return stringBuilder.ToString().Normalize(NormalizationForm.FormC); // Remove the NonSpacingMark after the "e"
        }

        /// <summary>
        /// Detect if a string contains diacritics.
        /// </summary>
        /// <param name="str">the string to test</param>
        /// <returns>True if there is at least one diacritics.</returns>
        public static bool ContainsDiacritics(this string str)
        {
            var normalizedString = str.Normalize(NormalizationForm.FormD); // Convert "é" in "e" + Combining acute accent

            for (int i = 0; i < normalizedString.Length; i++)
                if (CharUnicodeInfo.GetUnicodeCategory(normalizedString[i]) == UnicodeCategory.NonSpacingMark) // When you are at Combining acute accent you are at NonSpacingMark
                    return true;

            return false;
        }

        /// <summary>
        /// Convert string to alphanumeric characters, removing spaces and unecessary spaces, remove diacritics.
        /// eg. "Crève-Cœur Crève-Cœur" => "CreveCoeur CreveCoeur"
        /// </summary>
        /// <param name="str">String to convert.</param>
        /// <returns></returns>
        public static string ToAsciiAlphanum(this string str)
        {
            var stringBuilder = new StringBuilder(str.Length);
            // Dropped characters do not reset the flag, so "a - b" becomes "a b".
            bool alreadyFoundSpace = false;
            var refStr = str.RemoveDiacritics();

            foreach (var c in refStr)
            {
                // Tabs and other whitespace are dropped, and a single leading or trailing space
                // survives.
                if (c == ' ') // Concatenate multiple space to one
                {
                    if (!alreadyFoundSpace)
                    {
                        alreadyFoundSpace = true;
                        stringBuilder.Append(c);
                    }
                }
                else if (c >= '0' && c <= 'z' && (c <= '9' || c >= 'A') && (c <= 'Z' || c >= 'a')) // Only keep the regular alphanumeric from the original alphabet
                {
                    alreadyFoundSpace = false;
                    stringBuilder.Append(c);
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Convert first letter of the input string to Upper case.
        /// </summary>
        /// <param name="str">String to convert</param>
        /// <returns></returns>
        public static string ToUpperFirstLetter(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }

            // Only the first character is uppercased, with the current culture. Null gives an
            // empty string.
            return char.ToUpper(str[0]) + str.Substring(1);
        }
    }
}
