/*
 * Splits a list into consecutive chunks of at most nSize items; with the default, 65 items yield
 * 30, 30 and 5.
 */
using System;
using System.Collections.Generic;

namespace BatMobile.SDK.Utils
{
    public static class ListExtensions
    {
        public static IEnumerable<List<T>> SplitList<T>(this List<T> locations, int nSize = 30)
        {
            for (int i = 0; i < locations.Count; i += nSize)
            {
                yield return locations.GetRange(i, Math.Min(nSize, locations.Count - i));
            }
        }
    }
}
