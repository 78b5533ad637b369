/*
 * Applies a hit result when two units collide, for as long as the skill is enabled. ExecuteHit
 * receives the moving unit and the unit it hit. An optional trigger filter decides whether the
 * collision counts, using either the attacker or the defender as configured. hitAttacker then
 * picks which of the two receives the result, provided it passes the main hit filter. Only Health
 * results are applied here. Deactivation disables hits, resets the once-only flag and removes this
 * GUID's health from all units.
 */
using UnityEngine;

public class HitResultLeaderSkill : LeaderSkill
{
    [SerializeField]
    private LeaderSkillSetting.LeaderSkillHitResult _leaderSkillHitResult;
    public LeaderSkillSetting.LeaderSkillHitResult leaderSkillHitResult { get { return _leaderSkillHitResult; } private set { _leaderSkillHitResult = value; } }

    private SkillHitFilter triggerFilter;

    /// <summary>
    /// Set by Activate and cleared by Deactivate; ExecuteHit ignores collisions while it is false.
    /// </summary>
    private bool hitResultEnable = false;

    /// <summary>
    /// Used only when the condition targets ComboNum. It limits the health to one application
    /// between deactivations.
    /// </summary>
    private bool isExecuted = false;

    public HitResultLeaderSkill(LeaderSkillBehaviour self, LeaderSkillSetting.LeaderSkillHitResult leaderSkillHitResult)
    {
        // The health is primed with its full turn count and this skill's GUID before the setting
        // is stored, so every unit receiving it gets that state.
        leaderSkillHitResult.hitResult.health.currentTurn = leaderSkillHitResult.hitResult.health.maxTurn;
        leaderSkillHitResult.hitResult.health.ownerGUID = self.guidStr;

        //条件filterの生成
        if (leaderSkillHitResult.triggerFilter != null)
        {
            triggerFilter = self.InstantiateHitFilter(leaderSkillHitResult.triggerFilter);
        }

        this.leaderSkillHitResult = leaderSkillHitResult;
    }

    public override MainBehaviour behaviourKind
    {
        get
        {
            return MainBehaviour.HitResult;
        }
    }

    public override void ActivateLeaderSkill(LeaderSkillBehaviour self, LeaderSkillSetting.SwitchingTiming timing)
    {
        // Activation at stage start leaves hits disabled; any other timing enables them.
        if (timing != LeaderSkillSetting.SwitchingTiming.OnStartStage)
        {
            hitResultEnable = true;
        }
    }

    public override void DeactivateLeaderSkill(LeaderSkillBehaviour self)
    {
        hitResultEnable = false;
        isExecuted = false;

        // Only Health results leave anything to clean up on units.
        switch (leaderSkillHitResult.hitResult.valueTarget)
        {
            case SkillHitResult.ValueTarget.Health:
                UnitController[] units = SingletonMonoBehaviour<BattleController>.Instance.battle.allUnits;
                foreach (UnitController unit in units)
                {
                    unit.healthController.RemoveHealthByOwner(self.guidStr);
                }
                break;
        }
    }

    public override void ExecuteHit(LeaderSkillBehaviour self, UnitController moveUnit, UnitController otherUnit)
    {
        if (!hitResultEnable)
        {
            return;
        }

        // With no trigger filter, every enabled collision qualifies and goes straight to the
        // receiver choice.
        if (triggerFilter == null)
        {
            //条件filterがなければ、どっちでもいいので、攻撃側に設定
            if (leaderSkillHitResult.hitAttacker)
            {
                //攻撃側に設定
                ApplyHitResultIfCanHit(moveUnit, self.hitFilter, self.ownSide);
            }
            else
            {
                //防御側に設定
                ApplyHitResultIfCanHit(otherUnit, self.hitFilter, self.ownSide);
            }
            return;
        }

        //条件filterあり
        if (leaderSkillHitResult.triggerAttacker && SkillHitFilter.CanHitUnit(moveUnit, triggerFilter, self.ownSide))
        {
            // The moving unit passed the trigger filter; now choose the receiver.
            if (leaderSkillHitResult.hitAttacker)
            {
                //攻撃側に設定
                ApplyHitResultIfCanHit(moveUnit, self.hitFilter, self.ownSide);
            }
            else
            {
                //防御側に設定
                ApplyHitResultIfCanHit(otherUnit, self.hitFilter, self.ownSide);
            }
        }
        else if (!leaderSkillHitResult.triggerAttacker && SkillHitFilter.CanHitUnit(otherUnit, triggerFilter, self.ownSide))
        {
            // The defending unit passed the trigger filter. When triggerAttacker is true and the
            // mover fails, neither branch runs and nothing is applied.
            if (leaderSkillHitResult.hitAttacker)
            {
                //攻撃側に設定
                ApplyHitResultIfCanHit(moveUnit, self.hitFilter, self.ownSide);
            }
            else
            {
                //防御側に設定
                ApplyHitResultIfCanHit(otherUnit, self.hitFilter, self.ownSide);
            }
        }
    }

    private void ApplyHitResultIfCanHit(UnitController target, SkillHitFilter hitFilter, Battle.Side ownSide)
    {
        // Once hits are enabled a main hit filter is required; reaching here without one throws.
        if (hitFilter == null)
        {
            throw new UnityException("効果対象のPrefabがセットされていません");
        }

        // The receiver must also match the main hit filter for the skill's side, otherwise the hit
        // is dropped silently.
        if (!SkillHitFilter.CanHitUnit(target, hitFilter, ownSide))
        {
            return;
        }

        if (this.leaderSkillHitResult.hitResult.valueTarget == SkillHitResult.ValueTarget.Health)
        {
            // With a ComboNum condition, only the first qualifying unit gets the health until the
            // next deactivation resets isExecuted.
            if (this.leaderSkillHitResult.leaderSkillCondition.activeCondition.target == BattleAnalyzer.Target.ComboNum)
            {
                if (!isExecuted)
                {
                    isExecuted = true;
                }
                else
                {
                    return;
                }
            }
            // Non-Health value targets fall through this method without effect.
            target.healthController.SetUnitHealthFromOtherTiming(this.leaderSkillHitResult.hitResult.health, null);
        }
    }
}
