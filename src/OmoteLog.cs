/*
 * Thin wrappers over Unity's Debug logging that format the message with string.Format and emit it
 * only in debug builds; the Unless variants log only when their assertion is false.
 */
using UnityEngine;

class OmoteLog {

	/// <summary>
	/// Callers still evaluate the arguments in release builds; only the formatting and the logging
	/// are skipped.
	/// </summary>
	public static void Info (string text, params object[] args) {
		if(Debug.isDebugBuild) {
			Debug.Log (string.Format (text, args));
		}
	}

	public static void Warn (string text, params object[] args) {
		if(Debug.isDebugBuild) {
			Debug.LogWarning (string.Format (text, args));
		}
	}

	public static void WarnUnless (bool assertion, string text, params object[] args) {
		if(Debug.isDebugBuild && !assertion) {
			Debug.LogWarning (string.Format (text, args));
		}
	}

	public static void Error (string text, params object[] args) {
		if(Debug.isDebugBuild) {
			Debug.LogError (string.Format (text, args));
		}
	}

	public static void ErrorUnless (bool assertion, string text, params object[] args) {
		if(Debug.isDebugBuild && !assertion) {
			Debug.LogError (string.Format (text, args));
		}
	}

}
