/*
 * Drives the aiming arrow's Animator from the current drag length and keeps the arrow's scale
 * matched to the battle camera. Each UpdateVisual call maps the drag to a charge stage from 0 to
 * frameSplitCount. Below the minimum drag it also clears canSkillAreaShow and cancels a special
 * skill on standby.
 */
using UnityEngine;

public class ShooterArrow : MonoBehaviour
{
    const float BASE_CAMERA_SIZE = 5.7f;
    const string INT_TRIGGER_NAME = "currentState";

    Animator animator;
    ShooterController shooterController;
    bool _canSkillAreaShow;

    public bool canSkillAreaShow
    {
        get { return _canSkillAreaShow; }
        private set { _canSkillAreaShow = value; }
    }

    [SerializeField]
    int frameSplitCount = 4;

    /// <summary>
    /// Both components are required, and a missing one throws at startup.
    /// </summary>
    void Awake()
    {
        animator = GetComponent<Animator>();
        if (animator == null) 
        {
            throw new UnityException("ShooterArrow Animator is Null"); 
        }

        shooterController = GetComponentInParent<ShooterController>();
        if (shooterController  == null) 
        {
            throw new UnityException("ShooterController is Null"); 
        }
    }

    void OnEnable()
    {
        // Scale follows camera size relative to 5.7: a base size of 11.4 gives a scale of 2 on x
        // and y, with z unchanged.
        float sizeRatio = SingletonMonoBehaviour<BattleController>.Instance.GetBattleCamera().baseSize / BASE_CAMERA_SIZE;
        transform.localScale = new Vector3(sizeRatio, sizeRatio, transform.localScale.z);
    }

    public void UpdateVisual(float dragMagnitude, float maxDragLimitByViewport)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (shooterController.isBellowMinDragging)
        {
            animator.SetInteger(INT_TRIGGER_NAME, 0);

            if (shooterController.focusUnit != null && shooterController.focusUnit.isSkillStandby)
            {
                canSkillAreaShow = false;
                shooterController.SpecialSkillCancel();
            }
        }
        else
        {
            int chargeStage = currentChargeStage(dragMagnitude, maxDragLimitByViewport);

            if (shooterController.focusUnit != null && shooterController.focusUnit.isSkillStandby)
            {
                canSkillAreaShow = true;
            }

            animator.SetInteger(INT_TRIGGER_NAME, chargeStage);
        }
    }

    /// <summary>
    /// With frameSplitCount 4 and a limit of 2, a drag of 0.6 gives ratio 0.3, and 0.3 / 0.25 = 1.2
    /// rounds up to stage 2; any drag at or past the limit gives 4.
    /// </summary>
    int currentChargeStage(float dragMagnitude, float maxDragLimitByViewport)
    {
        if (dragMagnitude >= maxDragLimitByViewport)
        {
            return frameSplitCount;
        }

        float stageRatio = dragMagnitude / maxDragLimitByViewport;
        float splitStep = 1f / frameSplitCount;
        return (int)Mathf.Ceil(stageRatio / splitStep);
    }
}
