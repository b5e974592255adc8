/*
 * LINQ helpers that turn a sequence into an observable collection and compare two sequences
 * element by element, in order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BatMobile.SDK.Utils
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerableList)
        {
            if (enumerableList != null)
            {
                return new ObservableCollection<T>(enumerableList);
            }

            // A null input gives null, not an empty collection.
            return null;
        }

        public static bool CheckEquality<T>(this IEnumerable<T> source, IEnumerable<T> list)
        {
            // Comparing the counts first can end the check early. Both Count and SequenceEqual
            // enumerate each sequence.
            return source.Count() == list.Count() && Enumerable.SequenceEqual(first: source, second: list);
        }
    }
}
