using System;
using System.IO;
using UnityEngine;

/// <summary>
/// What the installed app is: its identifier and version, and the device id the server signs it
/// in with (a GUID made on first start and kept in the data folder).
/// </summary>
public static class BundleInfo
{
	private const string UdidFile = "udid.txt";

	public static string Identifier {
		get { return "com.example.game"; }
	}

	public static string Version {
		get { return "1.0.0"; }
	}

	public static string Udid {
		get {
			// Read each time: the id is the one the data folder holds (another device's data, as in tests).
			string path = Path.Combine(EngineHost.DataPath, UdidFile);
			string udid = File.Exists(path) ? File.ReadAllText(path).Trim() : null;
			if (string.IsNullOrEmpty(udid)) {
				udid = Guid.NewGuid().ToString();
				Directory.CreateDirectory(EngineHost.DataPath);
				File.WriteAllText(path, udid);
			}
			return udid;
		}
	}
}
