/// <summary>
/// Keys handed to the native plug-ins.
/// </summary>
public static class NativeConfig
{
	public static class GooglePlay
	{
		/// <summary>The store's licence key for purchase checks; this build has none.</summary>
		public static string publicKey = string.Empty;
	}
}
