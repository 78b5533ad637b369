/*
 * Anchors the UIPanel cached in Awake to the parent UIRoot with zero offsets in Start.
 */
using UnityEngine;

public class AdjustBackgroundPanel : ViewController
{
    UIPanel uiPanel;

    void Awake()
    {
        uiPanel = GetComponent<UIPanel>();
    }

    private void Start()
    {
        UIRoot uiRoot = GetComponentInParent<UIRoot>();

        uiPanel.SetAnchor(uiRoot.gameObject, 0, 0, 0, 0);
    }
}
