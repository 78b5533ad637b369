/*
 * Keeps a GUI view over a moving world object by converting the target's world position plus
 * offset into GUI space on assignment and on every frame.
 */
using UnityEngine;

/// <summary>
/// Target を対象に追従移動するView
/// </summary>
public class FollowView : ViewController
{
    public Transform target
    {
        get
        {
            return mTarget;
        }
        set
        {
            mTarget = value;
            if (mTarget != null)
            {
                // Assigning a target places the view at once instead of waiting for the next
                // Update.
                ApplyPosition();
            }
        }
    }

    public Vector3 offset;

    [SerializeField]
    private Transform mTarget;

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    public virtual void Update()
    {
        if (target == null)
        {
            return;
        }
        ApplyPosition();
    }

    /// <summary>
    /// 座標の反映.
    /// </summary>
    private void ApplyPosition()
    {
        transform.position = ViewportConverter.Instance.WorldToGUIPoint(target.position + offset);
    }
}
