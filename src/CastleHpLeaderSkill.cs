/*
 * Raises the maximum HP of castles by a rate while the skill is active. Each castle that the
 * skill's hit filter accepts for its side gets the rate, tagged with the skill's GUID;
 * deactivation removes that tag from both castles.
 */
using UnityEngine;

public class CastleHpLeaderSkill : LeaderSkill
{
    /// <summary>
    /// A multiplier handed unchanged to AddMaxHpRate. It is set only by the constructor.
    /// </summary>
    private float hpRate = 1.0f;

    public CastleHpLeaderSkill(float hpRate)
    {
        this.hpRate = hpRate;
    }

    public override MainBehaviour behaviourKind
    {
        get
        {
            return MainBehaviour.CastleHp;
        }
    }

    public override void ActivateLeaderSkill(LeaderSkillBehaviour self, LeaderSkillSetting.SwitchingTiming timing)
    {
		CastleController formerCastle = SingletonMonoBehaviour<BattleController>.Instance.battle.formerCastle;
        if (SkillHitFilter.CanHitCastle(formerCastle, self.hitFilter, self.ownSide))
        {
			formerCastle.castle.AddMaxHpRate(hpRate, self.guidStr);
        }

        CastleController latterCastle = SingletonMonoBehaviour<BattleController>.Instance.battle.latterCastle;
        if (SkillHitFilter.CanHitCastle(latterCastle, self.hitFilter, self.ownSide))
        {
			latterCastle.castle.AddMaxHpRate(hpRate, self.guidStr);
        }
    }

    /// <summary>
    /// Removal is done by GUID on both castles without checking the filter, so a castle that never
    /// received the rate is still asked to remove it.
    /// </summary>
    public override void DeactivateLeaderSkill(LeaderSkillBehaviour self)
    {
		CastleController castle = SingletonMonoBehaviour<BattleController>.Instance.battle.formerCastle;
		castle.castle.RemoveHpRate(self.guidStr);

		CastleController latterCastle = SingletonMonoBehaviour<BattleController>.Instance.battle.latterCastle;
		latterCastle.castle.RemoveHpRate(self.guidStr);
    }
}
