/*
 * Heals, once per activation, castles and units that the hit filter accepts by a percentage of
 * their maximum HP. Nothing is tracked, so deactivation has nothing to undo.
 */
using UnityEngine;

public class HpCureLeaderSkill : LeaderSkill
{
    [SerializeField]
    private LeaderSkillSetting.LeaderSkillCure _leaderSkillCure;
    public LeaderSkillSetting.LeaderSkillCure leaderSkillCure { get { return _leaderSkillCure; } private set { _leaderSkillCure = value; } }

    public HpCureLeaderSkill(LeaderSkillSetting.LeaderSkillCure leaderSkillCure)
    {
        this.leaderSkillCure = leaderSkillCure;
    }

    public override MainBehaviour behaviourKind
    {
        get
        {
            return LeaderSkill.MainBehaviour.HpCure;
        }
    }

    public override void ActivateLeaderSkill(LeaderSkillBehaviour self, LeaderSkillSetting.SwitchingTiming timing)
    {
        // A missing filter or a stage-start activation means no heal.
        if (self.hitFilter == null || timing == LeaderSkillSetting.SwitchingTiming.OnStartStage)
        {
            return;
        }

        CastleController formerCastle = SingletonMonoBehaviour<BattleController>.Instance.battle.formerCastle;
        if (SkillHitFilter.CanHitCastle(formerCastle, self.hitFilter, self.ownSide))
        {
            // The setting's value is a percentage. A value of 30 becomes 0.3 here.
            formerCastle.HealCastleByLeaderSkill(leaderSkillCure.value * 0.01f, timing);
        }

        CastleController latterCastle = SingletonMonoBehaviour<BattleController>.Instance.battle.latterCastle;
        if (SkillHitFilter.CanHitCastle(latterCastle, self.hitFilter, self.ownSide))
        {
            latterCastle.HealCastleByLeaderSkill(leaderSkillCure.value * 0.01f, timing);
        }

        UnitController[] units = SkillHitFilter.GetHittableUnits(SingletonMonoBehaviour<BattleController>.Instance.battle.allUnits, self.hitFilter, self.ownSide);
        foreach (UnitController unit in units)
        {
            // Stunned or retreated units are skipped.
            if (unit.unit.status.isStun || unit.unit.status.isRetreat)
            {
                continue;
            }

            // With value 30 and a bufferedMaxHp of 1000, the unit heals (int)(1000 * 0.3) = 300.
            // Fractions are truncated.
            unit.HealByLeaderSkill((int)(unit.unit.bufferedMaxHp * (leaderSkillCure.value * 0.01f)));
        }
    }

    /// <summary>
    /// Empty on purpose: a heal is not reverted.
    /// </summary>
    public override void DeactivateLeaderSkill(LeaderSkillBehaviour self)
    {

    }

}
