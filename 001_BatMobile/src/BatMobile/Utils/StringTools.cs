using System.Text.RegularExpressions;

namespace BatMobile.Utils
{
    public static class StringTools
    {
        #region Fields

        /// <summary>
        /// Rejects any string containing one of the listed symbols, brackets, slashes, ASCII
        /// control characters or DEL, and requires at least one character.
        /// </summary>
        private const string Regex_Identity = "^[^<>&\"\\v$%!#?§;*~\\/\\\\|^=\\[\\]{}()\\x00-\\x1F\\x7F]+$";

        #endregion

        #region Methods

        /// <summary>
        /// Check if the passed-in string is a valid identity. That is, it contains only allowed characters.
        /// </summary>
        /// <param name="value">Passed-in string</param>
        /// <returns>Return true if identity is valid, false otherwise</returns>
        public static bool IsStringNameValid(this string value)
        {
            // Null, empty or whitespace-only values return true without reaching the pattern.
            return
                string.IsNullOrWhiteSpace(value) ||
                Regex.IsMatch(
                    value,
                    Regex_Identity);
        }

        #endregion
    }
}
