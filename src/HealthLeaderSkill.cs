/*
 * Gives a health effect built from a prefab to every unit the hit filter accepts. The prefab is
 * instantiated once, in the constructor, as a child of the skill owner, and its UnitHealth is
 * shared by every activation. On each activation the effect's value is chosen from a
 * condition-dependent value or a fixed one. Any earlier health owned by this skill's GUID is
 * removed before the effect is applied again, so repeated activations replace the effect rather
 * than stack it. Deactivation strips that GUID's health from all units.
 */
using UnityEngine;

public class HealthLeaderSkill : LeaderSkill
{
    private LeaderSkillSetting.LeaderSkillAddHealth leaderSkillAddHealth;
    private UnitHealth addUnitHealth;

    public HealthLeaderSkill(LeaderSkillBehaviour self, LeaderSkillSetting.LeaderSkillAddHealth leaderSkillAddHealth)
    {
        this.leaderSkillAddHealth = leaderSkillAddHealth;
        // addUnitHealth is assigned only when a prefab is configured.
        if (leaderSkillAddHealth.healthPrefab != null)
        {
            GameObject healthObject = Util.InstantiateTo(self.transform, leaderSkillAddHealth.healthPrefab);
            LeaderSkillHealth hit = healthObject.GetComponent<LeaderSkillHealth>();
            addUnitHealth = hit.health;
            // The effect starts with its full turn count, and it carries the skill's GUID so it
            // can be removed by owner later.
            addUnitHealth.currentTurn = addUnitHealth.maxTurn;
            addUnitHealth.ownerGUID = self.guidStr;
        }
    }

    public override void ActivateLeaderSkill(LeaderSkillBehaviour self, LeaderSkillSetting.SwitchingTiming timing)
    {
        // Without a hit filter no unit can be chosen, so activation does nothing.
        if (self.hitFilter == null)
        {
            return;
        }

        // When the active condition yields a value, that value overrides the fixed one.
        if (leaderSkillAddHealth.conditionValue.IsConditionValue(self.activeCondition, SingletonMonoBehaviour<BattleController>.Instance, self.ownSide))
        {
            addUnitHealth.valueChange = leaderSkillAddHealth.conditionValue.GetConditionValue(self.activeCondition, SingletonMonoBehaviour<BattleController>.Instance, self.ownSide);
        }
        else
        {
            addUnitHealth.valueChange = leaderSkillAddHealth.value;
        }

        UnitController[] units = SingletonMonoBehaviour<BattleController>.Instance.battle.allUnits;
        units = SkillHitFilter.GetHittableUnits(units, self.hitFilter, self.ownSide);
        foreach (UnitController unit in units)
        {
            // Removing first keeps each unit holding at most one instance of this skill's health.
            unit.healthController.RemoveHealthByOwner(self.guidStr);
            SetUnitHealth(unit, timing);
        }
    }

    private void SetUnitHealth(UnitController unit, LeaderSkillSetting.SwitchingTiming timing)
    {
        // None, OnStartStage and OnStartStep go through the start-step path. Every other timing
        // applies the health immediately through the other-timing path.
        switch (timing)
        {
            case LeaderSkillSetting.SwitchingTiming.None:
            case LeaderSkillSetting.SwitchingTiming.OnStartStage:
            case LeaderSkillSetting.SwitchingTiming.OnStartStep:
                unit.healthController.SetUnitHealthOnStartStep(addUnitHealth);
                break;
            default:
                unit.healthController.SetUnitHealthFromOtherTiming(addUnitHealth, null);
                break;
        }
    }

    public override void DeactivateLeaderSkill(LeaderSkillBehaviour self)
    {
        // All units are cleared, not just the ones the filter accepts now, so units that stopped
        // matching also lose the effect.
        UnitController[] units = SingletonMonoBehaviour<BattleController>.Instance.battle.allUnits;
        foreach (UnitController unit in units)
        {
            unit.healthController.RemoveHealthByOwner(self.guidStr);
        }
    }

    public override MainBehaviour behaviourKind
    {
        get
        {
            return LeaderSkill.MainBehaviour.AddUnitHealth;
        }
    }
}
