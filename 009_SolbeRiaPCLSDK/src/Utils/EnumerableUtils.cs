using System;
using System.Collections.Generic;

namespace SolbeRia.PCL.SDK.Utils
{
    /// <summary>
    /// Some useful utilities for linear collections
    /// </summary>
    public static class EnumerableUtils 
    {
        /// <summary>
        /// Find index of the first occurrence of an item in a given list of objects which satisfies a predicate.
        /// </summary>
        /// <typeparam name="T">Type of the objects contained in the collection.</typeparam>
        /// <param name="items">Collection to scan in.</param>
        /// <param name="predicate">A function to test each element for a condition.</param>
        /// <returns></returns>
        public static int FindIndex<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            if (items == null) throw new ArgumentNullException("items");
            if (predicate == null) throw new ArgumentNullException("predicate");

            // Indexes count elements in enumeration order, and the source is walked once, stopping
            // at the first hit. An empty source or no match gives -1.
            int retVal = 0;
            foreach (var item in items)
            {
                if (predicate(item)) return retVal;
                retVal++;
            }
            return -1;
        }
        /// <summary>
        /// Find index of the first occurrence of a given item in a linear collection.
        /// </summary>
        /// <typeparam name="T">The type of the objects to search.</typeparam>
        /// <param name="items">The collection containing the objects.</param>
        /// <param name="item">Object to look for.</param>
        /// <returns></returns>
        public static int IndexOf<T>(this IEnumerable<T> items, T item)
        {
            // Uses the default comparer, so a null item finds the first null element.
            return items.FindIndex(i => EqualityComparer<T>.Default.Equals(item, i));
        }
    }
}
