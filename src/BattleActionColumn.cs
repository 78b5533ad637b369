/*
 * Shows one battle action as a short-lived label. Disp colours the background by side, sets the
 * localized text and connects the animation-end callbacks. StartDispEndTimer then waits in real
 * time before firing the Hide trigger. When the hide animation reports its end through
 * BattleActionColumnAnimEventCaller, the column passes itself to onDispEnd and destroys its own
 * GameObject. Disp must run before StartDispEndTimer. Several methods first test this == null,
 * which in Unity is true once the object is destroyed, so late timers or animation events on a
 * removed column do nothing.
 */
using System.Collections;
using UnityEngine;

public class BattleActionColumn : MonoBehaviour
{
    [SerializeField]
    private UILabel label;
    [SerializeField]
    private UISprite back;
    [SerializeField]
    private Animator animator;

    /// <summary>
    /// Background tint for actions on the battle's own side; enemySideColor is used for every other
    /// side value.
    /// </summary>
    [SerializeField]
    private Color ownSideColor = Color.blue;
    [SerializeField]
    private Color enemySideColor = Color.red;

    /// <summary>
    /// Supplied by Disp and invoked with this column when the hide animation ends, just before the
    /// GameObject is destroyed.
    /// </summary>
    private System.Action<BattleActionColumn> onDispEnd;
    private readonly string hideAnimTrigger = "Hide";
    /// <summary>
    /// The action being shown. Disp sets it and UpdateLabel reads it, so UpdateLabel can only run
    /// after Disp.
    /// </summary>
    private BattleActionData data;
    /// <summary>
    /// Deadline in Time.realtimeSinceStartup units, polled by WaitForDispEnd. For example, a timer
    /// started at 12.0 with dispSec 1 gives 13.0, and a zero timeScale does not delay it.
    /// </summary>
    private float dispEndTime;

    public void Disp(BattleActionData data, System.Action<BattleActionColumn> onDispEnd)
    {
        this.data = data;
        // Side is compared with the battle setting's ownSide; any value that does not match gets
        // enemySideColor, not just one specific enemy value.
        back.color = data.side == SingletonMonoBehaviour<BattleController>.Instance.battle.setting.ownSide ? ownSideColor : enemySideColor;
        this.onDispEnd = onDispEnd;
        // The event relay is looked up on the animator's GameObject, so that object must carry
        // BattleActionColumnAnimEventCaller or the assignments below fail.
        var anim = animator.GetComponent<BattleActionColumnAnimEventCaller>();
        // Plain assignment replaces any earlier handlers, so the relay only ever calls back into
        // the column that ran Disp last.
        anim.OnShowAnimEndAction = OnShowAnimEnd;
        anim.OnHideAnimEndAction = OnHideAnimEnd;
        UpdateLabel();
    }

    private void UpdateLabel()
    {
        // Maps each action to its localized text. An action with no case here leaves the label
        // showing whatever text it already had.
        switch (data.action)
        {
            case BattleActionData.BattleAction.OwnAreaHeal:
                label.text = Localization.Get(LocalizationKey.BattleActionOwnAreaHeal);
                break;
            case BattleActionData.BattleAction.HPChangeDamage:
                label.text = Localization.Get(LocalizationKey.BattleActionHPChangeDamage);
                break;
            case BattleActionData.BattleAction.HPChangeHeal:
                label.text = Localization.Get(LocalizationKey.BattleActionHPChangeHeal);
                break;
            case BattleActionData.BattleAction.HPChangeVitality:
                label.text = Localization.Get(LocalizationKey.BattleActionHPChangeVitality);
                break;
            case BattleActionData.BattleAction.NoOpTaunt:
                label.text = Localization.Get(LocalizationKey.BattleActionNoOpTaunt);
                break;
            case BattleActionData.BattleAction.EveryTurnDamage:
                label.text = Localization.Get(LocalizationKey.BattleActionEveryTurnDamage);
                break;
            case BattleActionData.BattleAction.BuffAttack:
                label.text = Localization.Get(LocalizationKey.BattleActionBuffAttack);
                break;
            case BattleActionData.BattleAction.BuffCastleAttack:
                label.text = Localization.Get(LocalizationKey.BattleActionBuffCastleAttack);
                break;
            case BattleActionData.BattleAction.BuffDefence:
                label.text = Localization.Get(LocalizationKey.BattleActionBuffDefence);
                break;
            case BattleActionData.BattleAction.BuffMove:
                label.text = Localization.Get(LocalizationKey.BattleActionBuffMove);
                break;
            case BattleActionData.BattleAction.BuffDamageUp:
                label.text = Localization.Get(LocalizationKey.BattleActionBuffDamageUp);
                break;
            case BattleActionData.BattleAction.BuffDamageDown:
                label.text = Localization.Get(LocalizationKey.BattleActionBuffDamageDown);
                break;
            case BattleActionData.BattleAction.DebuffAttack:
                label.text = Localization.Get(LocalizationKey.BattleActionDebuffAttack);
                break;
            case BattleActionData.BattleAction.DebuffCastleAttack:
                label.text = Localization.Get(LocalizationKey.BattleActionDebuffCastleAttack);
                break;
            case BattleActionData.BattleAction.DebuffDefence:
                label.text = Localization.Get(LocalizationKey.BattleActionDebuffDefence);
                break;
            case BattleActionData.BattleAction.DebuffMove:
                label.text = Localization.Get(LocalizationKey.BattleActionDebuffMove);
                break;
            case BattleActionData.BattleAction.DebuffDamageUp:
                label.text = Localization.Get(LocalizationKey.BattleActionDebuffDamageUp);
                break;
            case BattleActionData.BattleAction.DebuffDamageDown:
                label.text = Localization.Get(LocalizationKey.BattleActionDebuffDamageDown);
                break;
            case BattleActionData.BattleAction.AilmentPoison:
                label.text = Localization.Get(LocalizationKey.BattleActionAilmentPoison);
                break;
            case BattleActionData.BattleAction.AilmentCurse:
                label.text = Localization.Get(LocalizationKey.BattleActionAilmentCurse);
                break;
            case BattleActionData.BattleAction.AilmentBlessing:
                label.text = Localization.Get(LocalizationKey.BattleActionAilmentBlessing);
                break;
            case BattleActionData.BattleAction.AilmentCounter:
                label.text = Localization.Get(LocalizationKey.BattleActionAilmentCounter);
                break;
            case BattleActionData.BattleAction.AilmentSealing:
                label.text = Localization.Get(LocalizationKey.BattleActionAilmentSealing);
                break;
            case BattleActionData.BattleAction.AilmentIceFreezing:
                label.text = Localization.Get(LocalizationKey.BattleActionAilmentIceFreezing);
                break;
            case BattleActionData.BattleAction.AilmentInvincible:
                label.text = Localization.Get(LocalizationKey.BattleActionAilmentInvincible);
                break;
            case BattleActionData.BattleAction.AilmentVitality:
                label.text = Localization.Get(LocalizationKey.BattleActionAilmentVitality);
                break;
            case BattleActionData.BattleAction.AilmentTaunt:
                label.text = Localization.Get(LocalizationKey.BattleActionAilmentTaunt);
                break;
            case BattleActionData.BattleAction.AilmentMetalized:
                label.text = Localization.Get(LocalizationKey.BattleActionAilmentMetalized);
                break;
            case BattleActionData.BattleAction.AilmentMetalizedSpecialEnemy:
                label.text = Localization.Get(LocalizationKey.BattleActionAilmentMetalizedSpecialEnemy);
                break;
            case BattleActionData.BattleAction.AilmentPenetrate:
                label.text = Localization.Get(LocalizationKey.BattleActionAilmentPenetrate);
                break;
            case BattleActionData.BattleAction.AilmentPenetratePermanence:
                label.text = Localization.Get(LocalizationKey.BattleActionAilmentPenetratePermanence);
                break;
            case BattleActionData.BattleAction.Combo3Hit:
                label.text = Localization.Get(LocalizationKey.BattleActionCombo3Hit);
                break;
            case BattleActionData.BattleAction.Combo5Hit:
                label.text = Localization.Get(LocalizationKey.BattleActionCombo5Hit);
                break;
            case BattleActionData.BattleAction.Combo10Hit:
                label.text = Localization.Get(LocalizationKey.BattleActionCombo10Hit);
                break;
            case BattleActionData.BattleAction.SkillAllEffect:
                label.text = Localization.Get(LocalizationKey.BattleActionSkillAllEffect);
                break;
            case BattleActionData.BattleAction.SkillAllDamage:
                label.text = Localization.Get(LocalizationKey.BattleActionSkillAllDamage);
                break;
            case BattleActionData.BattleAction.SkillAllHeal:
                label.text = Localization.Get(LocalizationKey.BattleActionSkillAllHeal);
                break;
            case BattleActionData.BattleAction.GimmickBreakGrass:
                label.text = Localization.Get(LocalizationKey.BattleActionGimmickBreakGrass);
                break;
            case BattleActionData.BattleAction.GimmickBreakFence:
                label.text = Localization.Get(LocalizationKey.BattleActionGimmickBreakFence);
                break;
            case BattleActionData.BattleAction.GimmickBreakFireFence:
                label.text = Localization.Get(LocalizationKey.BattleActionGimmickBreakFireFence);
                break;
            case BattleActionData.BattleAction.GimmickBreakWoodBox:
                label.text = Localization.Get(LocalizationKey.BattleActionGimmickBreakWoodBox);
                break;
            case BattleActionData.BattleAction.GimmickBreakMine:
                label.text = Localization.Get(LocalizationKey.BattleActionGimmickBreakMine);
                break;
            case BattleActionData.BattleAction.Smash:
                label.text = Localization.Get(LocalizationKey.BattleActionSmash);
                break;
            case BattleActionData.BattleAction.ReviveBlessing:
                label.text = Localization.Get(LocalizationKey.BattleActionReviveBlessing);
                break;
            case BattleActionData.BattleAction.CommonAction:
                label.text = Localization.Get(LocalizationKey.BattleActionAilmentCommonAction);
                break;
        }
    }

    /// <summary>
    /// Called by BattleActionDispView once the whole batch this column belongs to has been shown.
    /// The destroyed-object check matters because that view may already have destroyed this column
    /// to stay within its display cap.
    /// </summary>
    public void StartDispEndTimer(float dispSec)
    {
        if (this == null) {
            return;
        }
        // Both this call and any running waiter read the shared dispEndTime, so calling again
        // before the hide pushes the deadline back for every waiter.
        dispEndTime = Time.realtimeSinceStartup + dispSec;
        StartCoroutine(WaitForDispEnd());
    }

    private IEnumerator WaitForDispEnd()
    {
        // The field is polled each frame, so a deadline moved by a later StartDispEndTimer call is
        // honoured. realtimeSinceStartup also keeps counting while timeScale is zero.
        while (dispEndTime > Time.realtimeSinceStartup) {
            yield return null;
        }
        // The column can be destroyed during the wait; this check keeps the trigger from being set
        // on it.
        if (this == null) {
            yield break;
        }
        // The hide animation's end event, relayed by BattleActionColumnAnimEventCaller, is what
        // later calls OnHideAnimEnd.
        animator.SetTrigger(hideAnimTrigger);
    }

    /// <summary>
    /// Bound to the show animation's end event in Disp; apart from the destroyed-object check it
    /// takes no action.
    /// </summary>
    private void OnShowAnimEnd()
    {
        if (this == null) {
            return;
        }
    }

    /// <summary>
    /// The callback runs before Destroy, so BattleActionDispView can still find this column in its
    /// side lists, prune it and reset the container when the list empties. Destroy takes effect at
    /// the end of the frame, so the column stays usable during the callback.
    /// </summary>
    private void OnHideAnimEnd()
    {
        if (this == null) {
            return;
        }
        if (onDispEnd != null) {
            onDispEnd(this);
        }
        Destroy(gameObject);
    }
}
