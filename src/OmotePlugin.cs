/*
 * Static bridge from Unity to an Android Java wrapper class. Each public call forwards by name
 * through CallStatic on one cached AndroidJavaClass, which is created and initialized with the
 * current activity on first use. Ad calls return an AdViewPromise around the Java object they get
 * back. Most calls first log through OmoteLog, which is silent in release builds. The debug
 * setters only log and call no Java method.
 */
using UnityEngine;

public class OmotePlugin : MonoBehaviour {
	/// <summary>
	/// Key names for AddParameter, forwarded as plain strings.
	/// </summary>
	public const string LTV_PARAM_SKU = "LTV_PARAM_SKU";
	public const string LTV_PARAM_PRICE = "LTV_PARAM_PRICE";
	public const string LTV_PARAM_QUANTITY = "LTV_PARAM_QUANTITY";
	public const string LTV_PARAM_CURRENCY = "LTV_PARAM_CURRENCY";

	/// <summary>
	/// Cached by getJavaClass; null until the first bridged call.
	/// </summary>
	private static AndroidJavaClass SharedClass;

    public static void setDebugMode(bool isDebuggable) {
		OmoteLog.Info("setDebugMode(isDebuggable: {0}) called.", isDebuggable);
    }

    public static void setDebugLogEnabled(bool isEnabled) {
		OmoteLog.Info("setDebugLogEnabled(isEnabled: {0}) called.", isEnabled);
    }

    /// <summary>
    /// Always true, so isReadyInstallId in OmotenashiManager warns whenever the install id is
    /// missing.
    /// </summary>
    public static bool shouldInstallInPlatform {
        get {
            return true;
        }
    }

    public static void SendConversion(string appViewerId) {
		OmoteLog.Info("SendConversion(appViewerId: {0}) called.", appViewerId);
        getJavaClass().CallStatic ("sendConversion", appViewerId);
	}

	public static void SendSession() {
		OmoteLog.Info("SendSession() called.");
		getJavaClass().CallStatic ("sendSession");
	}

	public static void SendLtv(int cvPoint) {
		OmoteLog.Info("SendLtv(cvPoint: {0}) called.", cvPoint);
		getJavaClass().CallStatic ("sendLtv", cvPoint);
	}

    /// <summary>
    /// Not logged, unlike the send calls.
    /// </summary>
    public static void AddParameter(string key, string value) {
        getJavaClass().CallStatic ("addParameter", key, value);
    }

	public static void SendEvent(int eventId, string action,string label, string order_id, string sku, string item_name, double price, int quantity, string currency) {
		OmoteLog.Info("SendEvent(eventId:{0}, action:{1}, label:{2}, order_id:{3}, sku:{4}, item_name:{5}, price:{6}, quantity:{7}, currency:{8}) called.", eventId, action, label, order_id, sku, item_name, price, quantity, currency);
		getJavaClass().CallStatic ("sendEvent", eventId, action, label, order_id, sku, item_name, price, quantity, currency);
	}

	public static int getAdHeight() {
		int adHeight = getJavaClass().CallStatic<int> ("getAdHeight");
		return adHeight;
	}

    public static AdViewPromise ShowAd(string type, string position, int showId, int sizeType) {
        return showAdImpl("showAd", type, position, showId, sizeType);
    }

    public static AdViewPromise ShowAdAutoSize(string type, string position, int showId, int sizeType) {
        return showAdImpl("showAdAutoSize", type, position, showId, sizeType);
    }

    /// <summary>
    /// Both public ShowAd variants pass literal method names, so the empty check only matters for
    /// new callers; it returns null, not an empty promise.
    /// </summary>
    private static AdViewPromise showAdImpl(string androidCallMethodName, string type, string position, int showId, int sizeType) {
        if(string.IsNullOrEmpty(androidCallMethodName)) {
            OmoteLog.Error("androidCallMethodName に指定される関数名が null または空白です。");
            return null;
        }
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		// The activity is looked up again here for the ad call, while initialize in getJavaClass
		// received it once on first use.
		AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
		AndroidJavaObject promise = getJavaClass().CallStatic<AndroidJavaObject>(androidCallMethodName, obj_Activity, type, position, showId, sizeType);
        // The object is wrapped even if Java returned null; AdViewPromise.remove skips a null
        // handle.
        AdViewPromise adViewPromise = new AdViewPromise(promise);
        return adViewPromise;
    }

	public static string getInstallId() {
		string installId = getJavaClass().CallStatic<string>("getInstallId");
		return installId;
	}

    public static string getInstallIdLocal() {
        string installId = string.Empty;
        // Calls the Java getInstallIdLocal, which OmotenashiManager polls to decide whether the
        // install id is ready.
        installId = getJavaClass().CallStatic<string>("getInstallIdLocal");
        return installId;
    }

	public static void deleteInstallId() {
        getJavaClass().CallStatic ("deleteInstallId");
	}

	public static void DeleteAppViewerId() {
        getJavaClass().CallStatic ("deleteAppViewerId");
	}

	private static AndroidJavaClass getJavaClass() {
		// Lazy setup: the first bridged call creates the class and runs initialize with the
		// current activity; later calls reuse the cached class, so initialize runs only once while
		// SharedClass stays set.
		if (SharedClass == null) {
        	SharedClass = new AndroidJavaClass("jp.cygames.omotenashiunity.wrapper.OmotenashiUnity");
			AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
			SharedClass.CallStatic ("initialize", obj_Activity);
		}
		return SharedClass;
	}

    public static void SetRequestEnabled(bool isEnabled)
    {
        getJavaClass().CallStatic("setRequestEnabled", isEnabled);
    }

    public static bool IsRequestEnabled()
    {
        return getJavaClass().CallStatic<bool>("isRequestEnabled");
    }
}
