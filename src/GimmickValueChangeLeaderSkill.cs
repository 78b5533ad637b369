/*
 * Switches the skill owner's gimmickActive flag on when the skill activates and off when it
 * deactivates, whatever the timing.
 */
using UnityEngine;

public class GimmickValueChangeLeaderSkill : LeaderSkill
{
    public GimmickValueChangeLeaderSkill()
    {
    }

    public override void ActivateLeaderSkill(LeaderSkillBehaviour self, LeaderSkillSetting.SwitchingTiming timing)
    {
       self.gimmickActive = true;
    }

    public override void DeactivateLeaderSkill(LeaderSkillBehaviour self)
    {
        self.gimmickActive = false;
    }

    public override MainBehaviour behaviourKind
    {
        get
        {
            return LeaderSkill.MainBehaviour.GimmickValueChange;
        }
    }
}
