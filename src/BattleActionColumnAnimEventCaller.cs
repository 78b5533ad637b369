/*
 * Relays animator events to the show and hide callbacks that BattleActionColumn.Disp assigns,
 * skipping any callback left unassigned.
 */
using System;
using UnityEngine;

public class BattleActionColumnAnimEventCaller : MonoBehaviour
{
    public Action OnShowAnimEndAction;
    public Action OnHideAnimEndAction;

    public void OnShowAnimEnd()
    {
        if (OnShowAnimEndAction != null) {
            OnShowAnimEndAction();
        }
    }

    public void OnHideAnimEnd()
    {
        if (OnHideAnimEndAction != null) {
            OnHideAnimEndAction();
        }
    }
}
