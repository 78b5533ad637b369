using System;
using System.Collections.Generic;

namespace rallaren
{
	/// <summary>
	/// Collection helpers named after their Ruby counterparts.
	/// </summary>
	public static class IEnumerableExtension
	{
		public static IEnumerable<R> Map<T, R>(this IEnumerable<T> source, Func<T, R> selector)
		{
			foreach (var item in source) {
				yield return selector(item);
			}
		}

		public static IEnumerable<R> MapWithIndex<T, R>(this IEnumerable<T> source, Func<T, int, R> selector)
		{
			int index = 0;
			foreach (var item in source) {
				yield return selector(item, index++);
			}
		}

		/// <summary>The items for which the predicate is false.</summary>
		public static IEnumerable<T> Reject<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			foreach (var item in source) {
				if (!predicate(item)) {
					yield return item;
				}
			}
		}

		/// <summary>The first item that matches, or default.</summary>
		public static T Find<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			foreach (var item in source) {
				if (predicate(item)) {
					return item;
				}
			}
			return default(T);
		}

		/// <summary>The first item of each key, in order.</summary>
		public static IEnumerable<T> Distinct<T, K>(this IEnumerable<T> source, Func<T, K> keySelector)
		{
			var seen = new HashSet<K>();
			foreach (var item in source) {
				if (seen.Add(keySelector(item))) {
					yield return item;
				}
			}
		}

		public static List<T> ToList<T>(IEnumerable<T> source)
		{
			return new List<T>(source);
		}
	}
}
