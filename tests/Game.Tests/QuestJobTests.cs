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
	public void StoryQuestHandsTheBattleItsStagePartyAndHelper()
	{
		session.StartAtHome("npc-1001");
		PlayerSession.Tap("FooterView.onClickQuestButton", "QuestModeSelectView.OnClickStoryButton", "AreaNameView.OnClickButton",
			"StageButton.OnClickStageButton");
		// The server's helper list: the other seeded players.
		Assert.Equal(new[] { 1002, 1003 }, GameController.Instance.helpers.Select(h => h.id).OrderBy(id => id));
		PlayerSession.Tap("FriendButton.OnClickItem");
		Assert.NotNull(Object.FindObjectOfType<QuestPartySelectView>());

		Player.Tap("QuestPartySelectView.OnClickBattleStartButton");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Load", 3000), Player.Screen());
		var setting = GameController.Instance.battleSetting;
		Assert.Equal(1, setting.userStageBattle.mst_stage_id);
		Assert.Equal(GameController.Instance.user.parties[0].id, setting.formerPartyModel.id);
		Assert.Equal(GameController.Instance.helpers[0].id, setting.formerHelper.id);
	}
}
