/*
 * Relays press and release of this UI object to two optional callbacks: OnPress(true) calls
 * onPressStart and OnPress(false) calls onPressEnd, each skipped when unset.
 */
using System;
using UnityEngine;

public class UIPressEvent : MonoBehaviour {
	public Action onPressStart;
	public Action onPressEnd;

    void OnPress(bool isPressed)
    {
        Debug.LogWarning("UIButtonPress.OnPress:"+isPressed);
        if (isPressed)
        {
            if (onPressStart != null)
            {
                onPressStart();
            }
        }
        if (!isPressed)
        {
            if (onPressEnd != null)
            {
                onPressEnd();
            }
        }
        

    }
}
