/*
 * Orders nullable values with null below any value, and otherwise uses the underlying type's
 * CompareTo.
 */
using System;
using System.Collections.Generic;

namespace SolbeRia.Forms.Core.Values
{
    /// <summary>
    /// Comparer for nullables types.
    /// </summary>
    public class NullableComparer<T>: IComparer<T?> where T : struct, IComparable<T>
    {
        /// <see cref="IComparer{T}.Compare(T, T)" />
        public int Compare(T? x, T? y)
        {
            if (x == null && y == null)
            {
                return 0;
            }

            // Example: comparing a date with null returns 1, so null sorts first in ascending
            // order.
            if (x != null && y == null)
            {
                return 1;
            }

            if (y != null && x == null)
            {
                return -1;
            }

            return x.Value.CompareTo(y.Value);
        }
    }
}
