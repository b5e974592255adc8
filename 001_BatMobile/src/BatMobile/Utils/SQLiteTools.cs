/*
 * Doubles each single quote so text can sit inside a SQL string literal; a null string throws.
 */
using System;

namespace BatMobile.Utils
{
    public static class SQLiteTools
    {
        #region Methods

        public static string EscapeCharactersForSQL(this string request)
        {
            return request.Replace("'", "''");
        }

        #endregion
    }
}
