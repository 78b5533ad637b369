// Stand-in for the FoxManager tracking SDK glue: there is no tracking service here, so it sends nothing.
using UnityEngine;

public class FoxManager : MonoBehaviour
{
    static FoxManager instance;

    /// <summary>The scene's FoxManager, looked up on first use; null when there is none.</summary>
    public static FoxManager Instance
    {
        get
        {
            if (instance == null) instance = (FoxManager)FindObjectOfType(typeof(FoxManager));
            return instance;
        }
    }

    public void SendLtv_OnTutorialFinished()
    {
        Debug.Log("FoxManager: tutorial finished (not sent: no tracking service)");
    }
}
