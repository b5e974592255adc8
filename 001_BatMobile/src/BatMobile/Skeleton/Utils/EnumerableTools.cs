/*
 * Collection helpers. The two parallel loops run on a thread-pool task with a degree of
 * parallelism of about three quarters of the processor count. The async extensions instead await
 * their delegate one element at a time, in enumeration order. The remaining helpers are small
 * dictionary and single-item conveniences.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;

namespace BatMobile.Skeleton.Utils
{
    public static class EnumerableTools
    {
        public static ParallelOptions GetParallelOptions(CancellationToken ct = default(CancellationToken))
        {
            // The ceiling keeps at least one worker: 8 processors give 6, 3 give ceil(2.25)=3, and
            // 1 gives ceil(0.75)=1.
            return new ParallelOptions { CancellationToken = ct, MaxDegreeOfParallelism = Convert.ToInt32(Math.Ceiling(Environment.ProcessorCount * .75)) };
        }

        public async static Task<IEnumerable<V>> ParallelForEachAsync<T, V>(IEnumerable<T> ids, Func<T, V> del, CancellationToken ct = default(CancellationToken))
        {
            // Results come back in completion order, not input order, and null results are
            // dropped.
            var result = new ConcurrentQueue<V>();
            var po = GetParallelOptions(ct);
            await Task.Run(() =>
            {
                Parallel.ForEach(ids, po, (id) =>
                {
                    var subresult = del(id);
                    if (subresult != null)
                        result.Enqueue(subresult);
                    // Once ct is cancelled, no new items start and awaiting the method throws.
                    po.CancellationToken.ThrowIfCancellationRequested();
                });
            });
            return result;
        }

        /// <summary>
        /// Uses the same scheduling as the overload that returns results, for side-effect
        /// delegates, which must tolerate concurrent calls.
        /// </summary>
        public async static Task ParallelForEachAsync<T>(IEnumerable<T> ids, Action<T> del, CancellationToken ct = default(CancellationToken))
        {
            var po = GetParallelOptions(ct);

            await Task.Run(() =>
            {
                Parallel.ForEach(ids, po, (id) =>
                {
                    del(id);
                    po.CancellationToken.ThrowIfCancellationRequested();
                });
            });
        }

		/// <summary>
		/// Try to Get value from an IDictionary with the given key, returns default value if nothing found.
		/// </summary>
		/// <param name="dictionary">Dictionary.</param>
		/// <param name="key">Key to search.</param>
		/// <param name="defaultValue">Default value if key not found.</param>
		/// <typeparam name="K">Type of Key.</typeparam>
		/// <typeparam name="P">Type of Value.</typeparam>
		public static P TryGetValue<K, P>(this IDictionary<K, P> dictionary, K key, P defaultValue = default(P))
		{
			P result;
			// When defaultValue is omitted, a key that holds default(P) cannot be told apart from
			// a missing one.
			return dictionary.TryGetValue(key, out result) ? result : defaultValue;

		}

        public static IEnumerable<T> AsEnumerable<T>(this T obj)
        {
            // Wraps any object, null included, in a one-element list.
            return new List<T> { obj };
        }

		public static async Task ForEachAsync<T>(this IEnumerable<T> elements, Func<T, Task> doSomething)
		{
			// Each task is awaited before the next element is read, so nothing runs concurrently,
			// and an exception stops the loop.
			foreach (var element in elements)
			{
				await doSomething(element);
			}
		}

	    public static async Task<IEnumerable<T2>> SelectAsync<T1, T2>(this IEnumerable<T1> elements, Func<T1, Task<T2>> @select)
	    {
	        var newElements = new List<T2>();
            foreach (var element in elements)
            {
                // Runs sequentially like ForEachAsync, and the output keeps the input order.
                newElements.Add(await select(element));
            }

	        return newElements;
	    }

		public static async Task<IEnumerable<T>> WhereAsync<T>(this IEnumerable<T> elements, Func<T, Task<bool>> @where)
		{
			var validElements = new List<T>();
			foreach (var element in elements)
			{
				if (await where(element))
				{
					validElements.Add(element);
				}
			}

			return validElements;
		}

		public static async Task<bool> AllAsync<T>(this IEnumerable<T> elements, Func<T, Task<bool>> isTrue)
		{
			// Stops at the first false; an empty sequence yields true.
			bool result = true;
			foreach (var element in elements)
			{
				if (!await isTrue(element))
				{
					result = false;
					break;
				}
			}

			return result;
		}

		public static async Task<bool> AnyAsync<T>(this IEnumerable<T> elements, Func<T, Task<bool>> isTrue)
		{
			// Stops at the first true; an empty sequence yields false.
			bool result = false;
			foreach (var element in elements)
			{
				if (await isTrue(element))
				{
					result = true;
					break;
				}
			}

			return result;
		}
   
		public static void AddToSet<K, V>(this IDictionary<K , HashSet<V>> dictionary, K key, V value)
		{
			HashSet<V> set;
			// The first use of a key creates its set; adding a value that is already present
			// changes nothing.
			if (dictionary.TryGetValue(key, out set))
			{
				set.Add(value);
			}
			else
			{
				dictionary[key] = new HashSet<V>() { value };
			}
		}
    }
}
