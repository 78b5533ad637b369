/*
 * Shows the aiming guide while active. The guide is kept for a number of deactivations before it
 * is hidden, and that count is stored on the behaviour.
 */
using UnityEngine;

public class GuideLeaderSkill : LeaderSkill
{
    private int deactiveCount;

    public GuideLeaderSkill(int deactiveCount)
    {
        this.deactiveCount = deactiveCount;
    }

    public override MainBehaviour behaviourKind
    {
        get
        {
            return MainBehaviour.ShowGuide;
        }
    }

    public override void ActivateLeaderSkill(LeaderSkillBehaviour self, LeaderSkillSetting.SwitchingTiming timing)
    {
        // A stage-start activation leaves the stored countdown as it is. Any other timing resets
        // it to the configured value.
        if (timing != LeaderSkillSetting.SwitchingTiming.OnStartStage)
        {
            self.deactiveCount = this.deactiveCount;
        }
        self.guideActive = true;
    }

    public override void DeactivateLeaderSkill(LeaderSkillBehaviour self)
    {
        if (self.deactiveCount > 0)
        {
            self.deactiveCount--;
        }

        // With a count of 2, the first deactivation leaves 1 and the guide stays, and the second
        // leaves 0 and hides it. A count that is already 0 hides it at once.
        if (self.deactiveCount == 0)
        {
            self.guideActive = false;
        }
    }
}
