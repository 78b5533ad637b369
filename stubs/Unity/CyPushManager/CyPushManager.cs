// Stand-in for the CyPushManager push-notification glue: no push service here, so it reports ready on Start, keeps the settings it is given and sends nothing.
using System;
using UnityEngine;

public class CyPushManager : MonoBehaviour
{
    static CyPushManager instance;

    /// <summary>The scene's CyPushManager, looked up on first use; null when there is none.</summary>
    public static CyPushManager Instance
    {
        get
        {
            if (instance == null) instance = (CyPushManager)FindObjectOfType(typeof(CyPushManager));
            return instance;
        }
    }

    /// <summary>Called once the manager is ready (on Start).</summary>
    public Action onInitialized;

    public bool isEnableNotifications { get; private set; }
    public bool isEnableNotificationDialog { get; private set; }

    void Awake()
    {
        // A plug-in's manager lives on past scene loads.
        DontDestroyOnLoad(gameObject);
        isEnableNotifications = true;
        isEnableNotificationDialog = true;
    }

    void Start()
    {
        if (onInitialized != null) onInitialized();
    }

    public void SetEnableNotifications(bool enable)
    {
        isEnableNotifications = enable;
    }

    public void SetEnableNotificationDialog(bool enable)
    {
        isEnableNotificationDialog = enable;
    }
}
