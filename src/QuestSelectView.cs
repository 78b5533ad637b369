/*
 * Menu view that hands two button presses to externally assigned callbacks. A third button holds
 * the operation lock for three seconds and then releases it. Unassigned callbacks are skipped.
 */
using UnityEngine;
using System.Collections;

public class QuestSelectView : MenuNavigationView {
    public MenuSceneGUIController guiController;
    public System.Action onClickSomeButton;
    public System.Action onClickStageSelectButton;

    public void OnClickButton()
    {
        if(onClickSomeButton != null) onClickSomeButton();
    }

    public void OnClickStageSelectButton()
    {
        if (onClickStageSelectButton != null) onClickStageSelectButton();
    }

    public void OnClickWaitButton()
    {
        // The lock is released by the callback passed to the coroutine, not by the coroutine
        // itself.
        StartCoroutine(WaitCloseConnection(delegate {
            SingletonMonoBehaviour<OperationLockManager>.Instance.UnrequestOperationLock(this.gameObject);
        }));

    }

    /// <summary>
    /// Requests the operation lock on this GameObject, waits three seconds of scaled time, then
    /// runs onSuccess if one was given.
    /// </summary>
    private IEnumerator WaitCloseConnection(System.Action onSuccess)
    {
        
        SingletonMonoBehaviour<OperationLockManager>.Instance.RequestOperationLock(this.gameObject);
        yield return new WaitForSeconds(3f);

        if (onSuccess != null)
        {
            onSuccess();
        }
        
        

    }
}
