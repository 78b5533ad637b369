using System;

/// <summary>
/// Where the game's servers are and the secret shared with them, read from the settings
/// (environment variables GAME_SERVER_URL, GAME_REVIEW_SERVER_URL and GAME_SHARED_SECRET), which
/// point at this machine by default. Assets are under "/assets" of the server and the socket.io
/// node is the server itself.
/// </summary>
public static class ServerConfig
{
	private const string DefaultServerUrl = "http://127.0.0.1:5080";

	/// <summary>Set when the server answers 303: this build is under store review.</summary>
	public static bool ReviewMode = false;
	/// <summary>A closed beta build hides the code input and sells nothing.</summary>
	public static bool ClosedBetaMode = false;

	public static string sharedSecret {
		get { return Setting("GAME_SHARED_SECRET", "local-shared-secret"); }
	}

	public static string ServerBaseUrl {
		get {
			string server = Setting("GAME_SERVER_URL", DefaultServerUrl);
			return (ReviewMode ? Setting("GAME_REVIEW_SERVER_URL", server) : server).TrimEnd('/');
		}
	}

	public static string AssetBaseUrl {
		get { return ServerBaseUrl + "/assets"; }
	}

	public static string NodeBaseUrl {
		get { return ServerBaseUrl; }
	}

	/// <summary>Null: requests go straight to the server.</summary>
	public static string ProxyUrl {
		get { return null; }
	}

	public static string LogString()
	{
		return "ServerBaseUrl: " + ServerBaseUrl + "\nAssetBaseUrl: " + AssetBaseUrl + "\nNodeBaseUrl: " + NodeBaseUrl + "\nReviewMode: " + ReviewMode;
	}

	private static string Setting(string name, string defaultValue)
	{
		string value = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? defaultValue : value;
	}
}
