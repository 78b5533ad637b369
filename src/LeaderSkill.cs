/*
 * Base for leader skill effects. Each subclass applies its effect on activation, undoes it on
 * deactivation, and reports its kind through behaviourKind.
 */
using UnityEngine;

public abstract class LeaderSkill
{
    public enum MainBehaviour
    {
        AddUnitHealth,
        HitResult,
        HpCure,
        ShowGuide,
        GimmickValueChange,
        CastleHp,
    }

    public abstract void ActivateLeaderSkill(LeaderSkillBehaviour self, LeaderSkillSetting.SwitchingTiming timing);

    public abstract void DeactivateLeaderSkill(LeaderSkillBehaviour self);

	/// <summary>
	/// A no-op by default. HitResultLeaderSkill overrides it to react to collisions.
	/// </summary>
	public virtual void ExecuteHit(LeaderSkillBehaviour self, UnitController moveUnit, UnitController otherUnit)
    {

    }

    public abstract MainBehaviour behaviourKind
    {
        get;
    }
}
