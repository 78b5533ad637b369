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
	private static string udid;
	private static string udidPath;

	public static string Identifier {
		get { return "com.example.game"; }
	}

	public static string Version {
		get { return "1.0.0"; }
	}

	public static string Udid {
		get {
			// Read again when the data folder changes (another device's data, as in tests).
			string path = Path.Combine(EngineHost.DataPath, UdidFile);
			if (udid == null || path != udidPath) {
				udidPath = path;
				udid = null;
				if (File.Exists(path)) {
					udid = File.ReadAllText(path).Trim();
				}
				if (string.IsNullOrEmpty(udid)) {
					udid = Guid.NewGuid().ToString();
					Directory.CreateDirectory(EngineHost.DataPath);
					File.WriteAllText(path, udid);
				}
			}
			return udid;
		}
	}
}
