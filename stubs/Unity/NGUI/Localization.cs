// Stand-in for NGUI's Localization: texts by key from a table that is empty unless filled, so a key with no text answers itself.
using System.Collections.Generic;

public static class Localization
{
	public static Dictionary<string, string> dictionary = new Dictionary<string, string>();

	public static string Get(string key)
	{
		string text;
		return key != null && dictionary.TryGetValue(key, out text) ? text : key;
	}

	public static string Format(string key, params object[] parameters)
	{
		return string.Format(Get(key), parameters);
	}
}
