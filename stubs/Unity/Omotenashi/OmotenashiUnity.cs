// Stand-in for the ad and conversion SDK's Android class that OmotePlugin reaches through the Java bridge: no ad service here, so it gives this device an install id, keeps the ad it is asked to show until it is removed and draws nothing.
using System.Linq;
using UnityEngine;

public static class OmotenashiUnity
{
	public const string ClassName = "jp.cygames.omotenashiunity.wrapper.OmotenashiUnity";

	/// <summary>The ad shown ("type position showId sizeType"), or null when none is.</summary>
	public static string ShownAd { get; private set; }

	internal static object Call(string method, object[] args)
	{
		switch (method)
		{
			case "getInstallId":
			case "getInstallIdLocal":
				return SystemInfo.deviceUniqueIdentifier;
			case "showAd":
			case "showAdAutoSize":
				// args: the activity, then type, position, showId and sizeType.
				var ad = string.Join(" ", args.Skip(1));
				ShownAd = ad;
				return new AndroidJavaObject((m, a) => { if (m == "remove" && ShownAd == ad) ShownAd = null; return null; });
		}
		return null;
	}
}
