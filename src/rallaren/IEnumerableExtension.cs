using System;
using System.Collections.Generic;

namespace rallaren
{
	/// <summary>
	/// Collection helpers named after their Ruby counterparts; the mapping ones give a new list.
	/// </summary>
	public static class IEnumerableExtension
	{
		public static List<R> Map<T, R>(this IEnumerable<T> source, Func<T, R> selector)
		{
			var list = new List<R>();
			foreach (var item in source) {
				list.Add(selector(item));
			}
			return list;
		}

		public static List<R> MapWithIndex<T, R>(this IEnumerable<T> source, Func<T, int, R> selector)
		{
			var list = new List<R>();
			int index = 0;
			foreach (var item in source) {
				list.Add(selector(item, index++));
			}
			return list;
		}

		/// <summary>The items for which the predicate is false.</summary>
		public static List<T> Reject<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			var list = new List<T>();
			foreach (var item in source) {
				if (!predicate(item)) {
					list.Add(item);
				}
			}
			return list;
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
		public static List<T> Distinct<T, K>(this IEnumerable<T> source, Func<T, K> keySelector)
		{
			var seen = new HashSet<K>();
			var list = new List<T>();
			foreach (var item in source) {
				if (seen.Add(keySelector(item))) {
					list.Add(item);
				}
			}
			return list;
		}

		/// <summary>A new list with the same items.</summary>
		public static List<T> ToList<T>(this IList<T> source)
		{
			return new List<T>(source);
		}
	}
}
