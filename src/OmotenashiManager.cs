/*
 * Singleton that drives the ad and tracking plugin over the app's life. Once CyPushManager reports
 * initialization, it configures debug logging and sends a single conversion. Each resume sends a
 * session. It shows at most one bottom banner at a time through a single stored AdViewPromise.
 * Banner display and sessions wait until the plugin reports a local install id.
 */
using UnityEngine;

public class OmotenashiManager : SingletonMonoBehaviour<OmotenashiManager>
{
    enum ShowId
    {
        Popup = 1,
        Icon = 2,
        Banner = 3,
    }

    bool isShow = false;
    bool sendedConversion = false;
    private int _currentShowId = (int)ShowId.Popup;

    AdViewPromise[] promise = new AdViewPromise[1];

    public int currentShowId
    {
        get
        {
            return this._currentShowId;
        }
        set
        {
            // Values below 1 are clamped to 1, so 0 or -5 become 1, while 7 stays 7.
            if (value < 1)
                this._currentShowId = 1;
            else
                this._currentShowId = value;
        }
    }

    public bool isReadyInstallId
    {
        get
        {
            // Queries the plugin on every read, so each banner or session call makes a fresh Java
            // call.
            var isReady = !string.IsNullOrEmpty(OmotePlugin.getInstallIdLocal());
            if (!isReady && OmotePlugin.shouldInstallInPlatform)
                Debug.LogWarning("Omotenashi InstallId not registed.");
            return isReady;
        }
    }

    protected override void Awake() {
        base.Awake();
        // Initialization waits for CyPushManager's callback, so nothing is sent before that
        // callback fires.
        CyPushManager.Instance.onInitialized = OnCyPushInitialized;
    }

    void OnCyPushInitialized() {
        Initialize();
    }

    void Initialize() {
        var isDebugBuild = Debug.isDebugBuild;
        if (isDebugBuild)
        {
            // Both setters receive true inside this branch.
            OmotePlugin.setDebugMode(Debug.isDebugBuild);
            OmotePlugin.setDebugLogEnabled(Debug.isDebugBuild);
            Debug.Log("Omotenashi debug mode.");
        }
        else
        {
            Debug.Log("Omotenashi production mode.");
        }

        SendConversion();
        Debug.Log("Omotenashi Initialized.");
    }

    void OnDisable() {
        RemoveAd();
    }

    void OnApplicationPause(bool pause) {
        if (!pause)
        {
            Debug.Log("Omotenashi will sendSession. application resume. ");
            SendSession();
        }
    }

    public int GetAdHeight() {
        return OmotePlugin.getAdHeight();
    }

    public void ShowAdBannerSize1()
    {
        if(!isReadyInstallId)
            return;
        if(isShow)
            return;
        // The isShow guard keeps one banner up; showing a new one needs RemoveAd first, which
        // clears isShow.
        promise[0] = OmotePlugin.ShowAdAutoSize("BANNER", "BOTTOM", currentShowId, 1);
        isShow = true;
    }

    public void ShowAdBannerSize2()
    {
        if(!isReadyInstallId)
            return;
        if(isShow)
            return;
        promise[0] = OmotePlugin.ShowAdAutoSize("BANNER", "BOTTOM", currentShowId, 2);
        isShow = true;
    }

    public void ShowAdBannerSize3()
    {
        if(!isReadyInstallId)
            return;
        if(isShow)
            return;
        promise[0] = OmotePlugin.ShowAdAutoSize("BANNER", "BOTTOM", currentShowId, 3);
        isShow = true;
    }

    public void SendConversion()
    {
        // Guarded per instance, so a repeated Initialize sends only one conversion.
        if (sendedConversion)
            return;
        OmotePlugin.SendConversion("1");
        sendedConversion = true;
    }

    public void SendSession()
    {
        if (!isReadyInstallId)
            return;
        OmotePlugin.SendSession();
    }

	public void DeleteAppViewerId()
	{
		OmotePlugin.DeleteAppViewerId();
	}

	public void deleteInstallId()
	{
		OmotePlugin.deleteInstallId();
	}

    public void RemoveAd()
    {
        // With no stored handle, isShow is left as it is.
        if (promise[0] == null)
            return;

        promise[0].remove();
        isShow = false;
    }
}
