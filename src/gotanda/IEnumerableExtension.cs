using System;
using System.Collections.Generic;

namespace gotanda
{
	/// <summary>
	/// Collection helpers: None and Join.
	/// </summary>
	public static class IEnumerableExtension
	{
		/// <summary>True when no item matches.</summary>
		public static bool None<T>(this IEnumerable<T> source, Func<T, bool> predicate)
		{
			foreach (var item in source) {
				if (predicate(item)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>The items' text, with the separator between them.</summary>
		public static string Join<T>(this IEnumerable<T> source, string separator)
		{
			return string.Join(separator, source);
		}
	}
}
