using UnityEngine;

/// <summary>
/// What the installed app is: its identifier and version, and the device id the server signs it
/// in with (the device's own identifier).
/// </summary>
public static class BundleInfo
{
	public static string Identifier {
		get { return "com.example.game"; }
	}

	public static string Version {
		get { return "1.0.0"; }
	}

	public static string Udid {
		get { return SystemInfo.deviceUniqueIdentifier; }
	}
}
