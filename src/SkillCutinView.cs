/*
 * A cut-in that also shows a special skill's name and description.
 */
using UnityEngine;

public class SkillCutinView : CutinView
{
	public MstCharacterSpecialSkill mstSkill;
	public string skillDescription;
	[SerializeField]
	private UILabel skillNameLabel;
	[SerializeField]
	private UILabel skillDescriptionLabel;
	[SerializeField]
	private AnimationEventCaller eventCaller;

	public void Initialize(Unit unit, MstCharacterSpecialSkill mstSkill)
	{
		// Set before base.Initialize, since that calls the overridden UpdateView, which reads both
		// fields.
		this.mstSkill = mstSkill;
		// The description depends on the unit's special skill level.
		skillDescription = MstCharacterSpecialSkill.GetSpecialSkillDescription (mstSkill.id, unit.character.specialSkillLevel);
		if (eventCaller != null)
		{
			eventCaller.onAnimationEnd = () => { DidDisappear(); };
		}
		base.Initialize(unit);
	}

	protected override void UpdateView()
	{
		base.UpdateView ();
		skillNameLabel.text = mstSkill.name;

		if (skillDescriptionLabel != null)
		{
			skillDescriptionLabel.text = skillDescription;
		}
	}
}
