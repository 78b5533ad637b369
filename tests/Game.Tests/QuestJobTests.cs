using System;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The quest jobs from the menu's home view, as a player past the tutorial taps them.
[Collection("Engine")]
public class QuestJobTests : IDisposable
{
	readonly PlayerSession session = new PlayerSession();

	public void Dispose() { session.Dispose(); }

	[Fact]
	public void StageStartWithTooLittleActionPointOffersTheRecovery()
	{
		// The account has spent its action points just now.
		var me = Store.Accounts.Values.Single(a => a.vendor_id == "npc-1001");
		me.action_point = 1;
		me.action_point_updated_at = DateTime.UtcNow;
		session.StartAtHome("npc-1001");
		PlayerSession.Tap("FooterView.onClickQuestButton", "QuestModeSelectView.OnClickStoryButton", "AreaNameView.OnClickButton",
			"StageButton.OnClickStageButton");
		var dialog = Object.FindObjectOfType<ConfirmDialog>();
		Assert.Equal(Localization.Format(LocalizationKey.ActionPointLessMessage, Localization.Format(LocalizationKey.Diamond),
			Mst.Instance.mstConstants[0].recover_action_point_need_diamond), dialog.content);
		Assert.Null(Object.FindObjectOfType<HelperSelectView>());
	}

	[Fact]
	public void EventQuestsListTheActiveEventsAndOpenAnEventsStages()
	{
		session.StartAtHome("npc-1001");
		// The key the first event asks is a mission's reward (the third cleared one listed).
		PlayerSession.Tap("MenuHomeView.OnClickMissionButton", "MissionListView.OnClickStationaryButton", "MissionListButton.OnClickReceiveButton#3",
			"ItemConfirmDialog.OnClickOkButton", "MissionListView.OnClickBackButton", "FooterView.onClickQuestButton", "QuestModeSelectView.OnClickEventButton");
		// One button for each event the server has active, the first playable with its key.
		var buttons = Object.FindObjectsOfType<EventQuestButton>();
		Assert.Equal(new[] { 1, 2 }, buttons.Select(b => b.eventID).OrderBy(id => id));
		buttons.Single(b => b.eventID == 1).OnClickEventButton();
		Assert.True(Player.RunUntilIdle(), Player.Busy());
		Assert.Equal(new[] { 4 }, Object.FindObjectOfType<StageSelectView>().stages.Select(st => st.id));
	}

	[Fact]
	public void PartyEditSavesTheLeaderMembersAndPositions()
	{
		var me = Store.Accounts.Values.Single(a => a.vendor_id == "npc-1001");
		bool isNew;
		var added = Store.AddCharacter(me, 200301, out isNew, 4);
		var party = me.parties[0];
		session.StartAtHome("npc-1001");
		PlayerSession.Tap("FooterView.onClickCharacterButton", "CharacterMainView.OnCharacterPartyEditButtonClick",
			"PartyMembersWidget.OnClickLeaderSkillDetailButton");
		Assert.Contains(Object.FindObjectOfType<MenuLeaderSkillDialog>().GetComponentsInChildren<UILabel>(), label => label.text == "Party attack +10%");
		PlayerSession.Tap("MenuLeaderSkillDialog.Remove", "PartyEditView.OnClickLeaderChangeButton");
		Assert.Equal(2, party.leader_number);

		// The first member's slot, then the new character in the list below.
		Object.FindObjectOfType<PartyMembersWidget>().GetComponentsInChildren<PartyMemberController>()[0].characterIconSlot.OnTap();
		Object.FindObjectOfType<CharacterListController>().iconSlotList.Single(slot => slot.character.userCharacterModel.id == added.id).OnTap();
		Assert.True(Player.RunUntilIdle(), Player.Busy());
		Assert.Equal(added.id, party.user_character1_id);

		// The new member dragged to a quarter from the left, three quarters up the field.
		PlayerSession.Tap("PartyEditView.OnClickPositionEditButton");
		var item = Object.FindObjectsOfType<UnitPositionEditItem>().Single(it => it.userCharacter != null && it.userCharacter.id == added.id);
		item.transform.localPosition = UnitPositionEditUtil.ConvertToRealPosition(new Vector3(0.25f, 0.75f), 100, 100);   // a blank widget's size
		PlayerSession.Tap("UnitPositionEditView.OnClickSaveButton");
		Assert.Equal(new[] { 0.25f, 0.75f }, new[] { party.character1_position_x, party.character1_position_y });
	}

	[Fact]
	public void ScoreAttackEventShowsItsRewardsRankingAndStages()
	{
		// Hanako leads the fame ranking with 250 + 120 points.
		session.StartAtHome("npc-1001");
		PlayerSession.Tap("FooterView.onClickQuestButton", "QuestModeSelectView.OnClickEventButton");
		Object.FindObjectsOfType<EventQuestButton>().Single(b => b.eventID == 2).OnClickEventButton();
		Assert.True(Player.RunUntilIdle(), Player.Busy());
		Assert.Contains("370", Texts<ScoreAttackEventMainView>());

		// The beginner rewards at 100 and 300 points, with her best of 250.
		PlayerSession.Tap("ScoreAttackEventMainView.OnClickEvaluationPointRewardButton");
		Assert.Subset(Texts<ScoreAttackEventEvaluationPointRewardListView>().ToHashSet(), new[] { "100", "300", "250" }.ToHashSet());
		PlayerSession.Tap("ScoreAttackEventEvaluationPointRewardListView.OnClickBackButton", "ScoreAttackEventMainView.OnClickRankingButton");
		Assert.Subset(Texts<ScoreAttackEventRankingView>().ToHashSet(), new[] { "Hanako", "Taro" }.ToHashSet());
		// The reward bands 1, 2-4 and the row for the rest.
		PlayerSession.Tap("ScoreAttackEventRankingView.OnClickBackButton", "ScoreAttackEventMainView.OnClickRankingRewardButton");
		Assert.Equal(3, Object.FindObjectsOfType<ScoreAttackEventRankingRewardListButton>().Length);

		PlayerSession.Tap("ScoreAttackEventRankingRewardListView.OnClickBackButton", "ScoreAttackEventMainView.OnClickChallengeButton");
		Assert.Equal(new[] { 5 }, Object.FindObjectOfType<StageSelectView>().stages.Select(st => st.id));

		// The stage, played by the computer (auto battle), reports its fame points; the result shows them in the score attack's view.
		PlayerPrefs.SetInt("BattleAutoEnable", 1);
		PlayerSession.Tap("StageButton.OnClickStageButton", "FriendButton.OnClickItem", "QuestPartySelectView.OnClickBattleStartButton");
		for (int i = 0; i < 8 && Object.FindObjectOfType<ScoreAttackEventClearView>() == null; i++) PlayerSession.Tap("QuestResultView.OnTapView");
		Assert.NotNull(Object.FindObjectOfType<ScoreAttackEventClearView>());
		Assert.True(Store.Accounts.Values.Single(a => a.vendor_id == "npc-1001").famePoints[1] > 250);

		// Back in the menu, the event list reopens the score attack's own view.
		for (int i = 0; i < 12 && Application.loadedLevelName == "Result"; i++)
			PlayerSession.Tap(Object.FindObjectOfType<HelperFriendRequestView>() == null ? "ScoreAttackEventClearView.OnTapView"
				: Object.FindObjectOfType<ConfirmDialog>() != null ? "ConfirmDialog.OnClickOkButton" : "FriendButton.OnClickFriendRequestButton");
		Assert.NotNull(Object.FindObjectOfType<ScoreAttackEventMainView>());
	}

	static string[] Texts<T>() where T : Component
	{
		return Object.FindObjectOfType<T>().GetComponentsInChildren<UILabel>().Select(label => label.text).ToArray();
	}

	GameServerStub.Store Store { get { return session.Store; } }
}
