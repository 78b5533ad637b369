/*
 * Writes messages to the Unity console wrapped in a yellow rich-text color tag.
 */
using UnityEngine;

public class ColoredLogger 
{
	public static void Log(string message) {
		var content = string.Format("<color=yellow>{0}</color>", message);
		Debug.Log(content);
	}
}
