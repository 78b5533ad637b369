/*
 * Shows one saved party for quest selection: its number, the user's and the helper's leader
 * skills, and a row of character icon slots whose last slot is kept for the helper. Initialize
 * stores the party, helper, long-press handler and multi mode category, then UpdateLabel fills the
 * texts and UpdateVisual fills the slots. A slot controller that already has a CharacterIconSlot
 * is only reinitialized with the new PartyMember. Otherwise a slot is instantiated from the prefab
 * under it and given the long-press handler. An empty party resets the member slots and shows help
 * texts in place of leader skills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestPartyItemView : ViewController
{
	[SerializeField]
	private UILabel partyNumberLabel;

	[SerializeField]
	private UILabel userLeaderSkillNameLabel;

	[SerializeField]
	private UILabel userLeaderSkillDetailLabel;

	[SerializeField]
	private UILabel helperLeaderSkillNameLabel;

	[SerializeField]
	private UILabel helperLeaderSkillDetailLabel;

	[SerializeField]
	private UIWidget nonFriendHealperModalWidget;

	[SerializeField]
	private Prefab characterIconSlotPrefab;

	/// <summary>
	/// Member i uses index i and the helper uses the last index. A five-member party needs six
	/// entries: 0 to 4 for members and 5 for the helper.
	/// </summary>
	[SerializeField]
	private List<PartyMemberController> iconSlotControllerList = new List<PartyMemberController>();

	private HelperModel helperModel;

	private MultiPlayController.Mode multiModeCategory;

	private Action<PartyMemberController> onIconLongPress;

	public UserPartyModel partyModel { get; private set; }

	public void Initialize(UserPartyModel partyModel, HelperModel helperModel, Action<PartyMemberController> onIconLongPress, MultiPlayController.Mode multiModeCategory)
	{
		this.partyModel = partyModel;
		this.helperModel = helperModel;
		this.onIconLongPress = onIconLongPress;
		this.multiModeCategory = multiModeCategory;
		UpdateLabel();
		UpdateVisual();
	}

	private void UpdateVisual()
	{
		if (partyModel.isEmpty)
		{
			UpdateEmptyVisual();
			return;
		}
		int num = 0;
		foreach (UserCharacterModel partyMember in partyModel.partyMembers)
		{
			// The member equal by == to partyModel.leader is flagged as leader. No user member is
			// marked as a helper.
			bool flag = partyMember == partyModel.leader;
			PartyMember member = new PartyMember(flag, false, partyMember, num);
			// The reuse path passes no long-press handler; only a newly instantiated slot receives
			// onIconLongPress.
			if (iconSlotControllerList[num].characterIconSlot != null)
			{
				iconSlotControllerList[num].Initialize(member);
				num++;
				continue;
			}
			CharacterIconSlot slot = InstantiateView(iconSlotControllerList[num].gameObject, characterIconSlotPrefab.gameObject) as CharacterIconSlot;
			iconSlotControllerList[num].Initialize(slot, member, null, onIconLongPress);
			num++;
		}
		// Without a helper, the last slot is set up as disabled and empty.
		if (helperModel == null)
		{
			iconSlotControllerList[iconSlotControllerList.Count - 1].SetupDisableEmpty();
			return;
		}
		PartyMember member2 = new PartyMember(isLeader: false, isHelper: true, helperModel.leader_character, iconSlotControllerList.Count - 1);
		// The helper slot is activated before it is filled.
		iconSlotControllerList[iconSlotControllerList.Count - 1].gameObject.SetActive(value: true);
		if (iconSlotControllerList[iconSlotControllerList.Count - 1].characterIconSlot != null)
		{
			iconSlotControllerList[iconSlotControllerList.Count - 1].Initialize(member2);
		}
		else
		{
			CharacterIconSlot slot2 = InstantiateView(iconSlotControllerList[iconSlotControllerList.Count - 1].gameObject, characterIconSlotPrefab.gameObject) as CharacterIconSlot;
			iconSlotControllerList[iconSlotControllerList.Count - 1].Initialize(slot2, member2, null, onIconLongPress);
		}
	}

	/// <summary>
	/// Returns the no-helper text for VsCpu or VsPlayers, and null for any other category, in which
	/// case the callers leave the label unchanged.
	/// </summary>
	private string NoHelperLeaderSkillString()
	{
		if (multiModeCategory == MultiPlayController.Mode.VsCpu)
		{
			return Localization.Get(LocalizationKey.LeaderSkillNoHelperQuest);
		}
		if (multiModeCategory == MultiPlayController.Mode.VsPlayers)
		{
			return Localization.Get(LocalizationKey.LeaderSkillNoHelperBattle);
		}
		return null;
	}

	private void UpdateLabel()
	{
		partyNumberLabel.text = partyModel.party_number.ToString();
		if (helperModel != null)
		{
			MstCharacterLeaderSkill mstCharacterLeaderSkill = helperModel.leader_character.mstCharacter.mstCharacterLeaderSkill;
			if (mstCharacterLeaderSkill != null)
			{
				helperLeaderSkillNameLabel.text = mstCharacterLeaderSkill.name;
				helperLeaderSkillDetailLabel.text = mstCharacterLeaderSkill.description;
				// The non-friend modal is shown only for a non-friend helper whose leader
				// character has a leader skill.
				if (!helperModel.friend)
				{
					nonFriendHealperModalWidget.gameObject.SetActive(value: true);
				}
			}
		}
		else
		{
			string text = NoHelperLeaderSkillString();
			if (text != null)
			{
				helperLeaderSkillDetailLabel.text = text;
			}
		}
		// An empty party puts help text in the user's skill labels, and also in the helper's
		// labels when there is no helper, replacing the no-helper text set above.
		if (partyModel.isEmpty)
		{
			userLeaderSkillNameLabel.text = Localization.Format(LocalizationKey.PartySelectLeaderSkillHelpTitle);
			userLeaderSkillDetailLabel.text = Localization.Format(LocalizationKey.PartySelectLeaderSkillHelpDescription);
			if (helperModel == null)
			{
				helperLeaderSkillNameLabel.text = Localization.Format(LocalizationKey.PartySelectHelperLeaderSkillHelpTitle);
				helperLeaderSkillDetailLabel.text = Localization.Format(LocalizationKey.PartySelectHelperLeaderSkillHelpDescription);
			}
			return;
		}
		// If the leader has no leader skill, the user labels keep their previous text.
		MstCharacterLeaderSkill mstCharacterLeaderSkill2 = partyModel.leader.mstCharacter.mstCharacterLeaderSkill;
		if (mstCharacterLeaderSkill2 != null)
		{
			userLeaderSkillNameLabel.text = mstCharacterLeaderSkill2.name;
			userLeaderSkillDetailLabel.text = mstCharacterLeaderSkill2.description;
		}
	}

	private void UpdateEmptyVisual()
	{
		// The loop stops before the last index, leaving the helper slot to the code below.
		for (int i = 0; i < iconSlotControllerList.Count - 1; i++)
		{
			PartyMember member = new PartyMember(isLeader: false, isHelper: false, i);
			PartyMemberController partyMemberController = iconSlotControllerList[i];
			// Every CharacterIconSlot under the controller is destroyed, then the controller is
			// given a member with no character.
			CharacterIconSlot[] componentsInChildren = partyMemberController.gameObject.GetComponentsInChildren<CharacterIconSlot>();
			foreach (CharacterIconSlot characterIconSlot in componentsInChildren)
			{
				if (characterIconSlot != null && characterIconSlot.gameObject != null)
				{
					UnityEngine.Object.Destroy(characterIconSlot.gameObject);
				}
			}
			partyMemberController.Initialize(member);
		}
		// For an empty party with no helper, UpdateLabel has already put help text in the detail
		// label. This runs later and overwrites it for VsCpu or VsPlayers, so only other
		// categories keep the help text.
		if (helperModel == null)
		{
			string text = NoHelperLeaderSkillString();
			if (text != null)
			{
				helperLeaderSkillDetailLabel.text = text;
			}
			iconSlotControllerList[iconSlotControllerList.Count - 1].SetupDisableEmpty();
			return;
		}
		PartyMember member2 = new PartyMember(isLeader: false, isHelper: true, helperModel.leader_character, iconSlotControllerList.Count - 1);
		iconSlotControllerList[iconSlotControllerList.Count - 1].gameObject.SetActive(value: true);
		if (iconSlotControllerList[iconSlotControllerList.Count - 1].characterIconSlot != null)
		{
			iconSlotControllerList[iconSlotControllerList.Count - 1].Initialize(member2);
			return;
		}
		CharacterIconSlot slot = InstantiateView(iconSlotControllerList[iconSlotControllerList.Count - 1].gameObject, characterIconSlotPrefab.gameObject) as CharacterIconSlot;
		iconSlotControllerList[iconSlotControllerList.Count - 1].Initialize(slot, member2, null, onIconLongPress);
	}
}
