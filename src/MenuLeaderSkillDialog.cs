/*
 * Shows the name and description of a character's leader skill in two labels, then destroys its
 * own game object after the base DidDisappear runs, so each showing needs a new instance.
 */
using DG.Tweening;
using UnityEngine;
using shared.Data;

public class MenuLeaderSkillDialog : NavigationView
{
    [SerializeField]
    private UILabel leaderSkillTitleLabel;
    [SerializeField]
    private UILabel leaderSkillDetailLabel;

    public void Initalize(UserCharacterModel userCharacter)
    {
        this.leaderSkillTitleLabel.text = userCharacter.mstCharacter.mstCharacterLeaderSkill.name;
        this.leaderSkillDetailLabel.text = userCharacter.mstCharacter.mstCharacterLeaderSkill.description;
    }

    public override void DidDisappear()
    {
        base.DidDisappear();
        Destroy(this.gameObject);
    }
}
