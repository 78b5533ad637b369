using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GamePlayer;
using GameServerStub;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using Xunit;

// The solo battle through the player's scenes and an in-process server: from the menu a stage
// starts, the battle runs by itself (the game's auto battle setting), ends, reports and shows the
// server's answer; continue and retire after a lost battle; a battle resumed
// after the program restarts.
[Collection("Engine")]
public class BattleTests : IDisposable
{
	WebApplication server;
	Store store;
	readonly string dataDir = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));
	readonly string oldServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
	readonly string oldDataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");

	public void Dispose()
	{
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", oldServerUrl);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", oldDataDir);
		if (server != null) server.StopAsync().GetAwaiter().GetResult();
		foreach (var file in SavedBattleFiles) File.Delete(file);
		try { if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true); } catch (IOException) { }
	}

	// Starts the server on its shipped data.
	void Serve()
	{
		server = GameServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
		server.StartAsync().GetAwaiter().GetResult();
		store = server.Services.GetRequiredService<Store>();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Urls.First());
		Net.HTTP.BaseUrl = server.Urls.First();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		NewProcess();
		// A new device has no saved battle.
		foreach (var file in SavedBattleFiles) File.Delete(file);
	}

	// The saved battle's files: their folder was fixed by the first test of this process that touched them.
	static IEnumerable<string> SavedBattleFiles
	{
		get
		{
			foreach (var name in new[] { "SERIALIZE_PATH_PROGRESS", "SERIALIZE_PATH_RESPONSE" })
				yield return (string)typeof(SerializeManager).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		}
	}

	// What a new process of the game starts without: objects, and the game's process-wide master data and scene hooks.
	static void NewProcess()
	{
		EngineHost.Reset();
		SceneLoader.RemoveBeforeChange("AssetBundleManager");
		typeof(Mst).GetField("mst", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		foreach (var file in SavedBattleFiles) Directory.CreateDirectory(Path.GetDirectoryName(file));
	}

	Account Me { get { return store.Accounts.Values.First(x => x.vendor_id == BundleInfo.Udid); } }

	// This device's account at a tutorial check point (10: the leader is chosen; 40: the main tutorial is over).
	Account AccountAt(int checkPoint)
	{
		store.SignIn(BundleInfo.Udid);
		var leader = store.Data.Rows("MstCharacter").First(c => c.B("tutorial")).I("id");
		var steps = new[] { "check_point=10&mst_character_id=" + leader + "&mst_prefecture_id=13", "check_point=20", "check_point=30", "check_point=40&user_name=Tester" };
		foreach (var step in steps.Take(checkPoint / 10))
			store.TutorialStep(Me, Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(step).ToDictionary(kv => kv.Key, kv => kv.Value));
		return Me;
	}

	// The title's start button signs in; the auto battle setting is on, so the computer plays this side's turns too.
	void StartGame()
	{
		Player.Start();
		PlayerPrefs.SetInt("BattleAutoEnable", 1);
		Assert.True(Player.RunUntilIdle(), Player.Busy());
		Player.Tap("TitleMainView.OnClickOnlineStartButton");
		Assert.True(Player.RunUntilIdle(), Player.Busy());
	}

	// From the menu's quest tab: the story, the first area, its first stage (or the given one), the first helper offered, the first party's start button.
	void StartFirstStage(int stage = 1)
	{
		Assert.Equal("Menu", Application.loadedLevelName);
		foreach (var tap in new[] { "FooterView.onClickQuestButton", "QuestModeSelectView.OnClickStoryButton", "AreaNameView.OnClickButton", "StageButton.OnClickStageButton#" + stage, "FriendButton.OnClickItem" })
		{
			Player.Tap(tap);
			Assert.True(Player.RunUntilIdle(), Player.Busy());
		}
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<QuestPartySelectView>());
		Player.Tap("QuestPartySelectView.OnClickBattleStartButton");
		Assert.True(Frames(() => State == Battle.State.Selecting, 3000), "battle: " + State);
		var battle = store.SoloBattles.Values.Single();
		Assert.Equal(stage, battle.mst_stage_id);
		Assert.Equal(GameController.Instance.helpers[0].id, battle.helper_user_id);
		Assert.Equal(Me.parties[0].id, battle.party.id);
	}

	static Battle.State? State
	{
		get { var bc = UnityEngine.Object.FindObjectOfType<BattleController>(); return bc != null && bc.battle != null ? bc.battle.state : (Battle.State?)null; }
	}

	// Runs frames until done; work on other threads (HTTP) runs in real time.
	static bool Frames(Func<bool> done, int maxFrames)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (done()) return true;
			EngineHost.Frame();
			if (!EngineHost.Idle) Thread.Sleep(1);
		}
		return done();
	}

	// Taps the result views until the menu is back, sending the helper who is no friend a friend request.
	static void LeaveResult(Action<QuestResultView> onQuestResult = null)
	{
		for (int i = 0; i < 20 && Application.loadedLevelName == "Result"; i++)
		{
			Assert.True(Player.RunUntilIdle(), Player.Busy());
			var questResult = UnityEngine.Object.FindObjectOfType<QuestResultView>();
			if (questResult != null && onQuestResult != null) { onQuestResult(questResult); onQuestResult = null; }
			if (UnityEngine.Object.FindObjectOfType<FirstClearRewardView>() != null) Player.Tap("FirstClearRewardView.OnTapView");
			else if (UnityEngine.Object.FindObjectOfType<CharacterEventRewardView>() != null) Player.Tap("CharacterEventRewardView.OnClickNextButton");
			else if (UnityEngine.Object.FindObjectOfType<HelperFriendRequestView>() != null)
				Player.Tap(UnityEngine.Object.FindObjectOfType<ConfirmDialog>() != null ? "ConfirmDialog.OnClickOkButton" : "FriendButton.OnClickFriendRequestButton");
			else if (UnityEngine.Object.FindObjectOfType<QuestResultView>() != null) Player.Tap("QuestResultView.OnTapView");
		}
		Assert.True(Player.RunUntilIdle(), Player.Busy());
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	static string Label(Component view, string field)
	{
		return ((UILabel)view.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(view)).text;
	}

	[Fact]
	public void SoloStageFromTheMenuIsPlayedToItsResultAndBackToTheMenu()
	{
		Serve();
		var me = AccountAt(40);
		int zeni = me.zeni, exp = me.exp;
		StartGame();
		StartFirstStage();

		var bc = BattleController.Instance;
		var units = bc.battle.allUnits.ToList();
		var hp = units.ToDictionary(u => u, u => u.unit.status.hp);
		int turns = bc.remainTurn;
		var shot = bc.focusedUnit;
		var from = shot.transform.position;
		Assert.True(Frames(() => State == Battle.State.Shooting, 600));
		Assert.True(Frames(() => State == Battle.State.TurnChanging, 1800));
		// The acting side follows the focus as soon as the turn moves on (the other side's unit is next).
		Assert.Equal(bc.focusedUnit.side, bc.side);
		Assert.NotEqual(from, shot.transform.position);
		Assert.Contains(units, u => u.side != shot.side && u.unit.status.hp < hp[u]);
		Assert.True(bc.remainTurn < turns);
		// A leader skill's turn condition reads the turns played, not the turns left.
		Assert.Equal((float)(turns - bc.remainTurn), BattleAnalyzer.PickupTargetValue(bc, new BattleAnalyzer.BattleCondition { target = BattleAnalyzer.Target.TrunNum }, shot.side));

		bool computerShot = false;
		Assert.True(Frames(() => (computerShot |= State == Battle.State.Shooting && bc.battle.currentPlayer.isComputer) && State == Battle.State.TurnChanging, 6000));

		Assert.True(Frames(() => Application.loadedLevelName == "Result", 40000), "battle: " + State);
		var battle = store.SoloBattles.Values.Single();
		Assert.Equal(2, battle.status_id);
		var result = GameController.Instance.battleResult.userStageResult;
		Assert.NotNull(result);
		Assert.Contains(1, me.clearedStages);
		Assert.True(me.zeni > zeni && me.exp > exp);
		// The quest result shows the server's answer: the stage, the experience and the friend points gained.
		LeaveResult(view =>
		{
			Assert.Equal("Village Outskirts", Label(view, "stageNameLabel"));
			Assert.Equal((me.exp - exp).ToString(), Label(view, "getExpLabel"));
			Assert.Equal(battle.friend_point.ToString(), Label(view, "getFriendPointLabel"));
		});
		Assert.Equal(me.zeni, GameController.Instance.user.zeni);
		Assert.Contains(store.Requests, r => r.from_user_id == me.id && r.to_user_id == battle.helper_user_id);
	}

	[Fact]
	public void LostBattleContinuesForDiamondsThenRetiresToTheMenu()
	{
		// The second stage is lost when its one turn is over; its enemy outlasts that turn.
		Serve();
		var me = AccountAt(40);
		StartGame();
		// Diamonds for one continue (after the login's bonus).
		int need = store.Data.Rows("MstConstant").First().I("continue_need_diamond");
		me.free_diamond = need;
		me.diamond = 0;
		StartFirstStage(2);

		Assert.True(Frames(() => State == Battle.State.Suspend, 6000), "battle: " + State);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<ConfirmDialog>());
		Player.Tap("ConfirmDialog.OnClickYesButton");
		Assert.True(Frames(() => State == Battle.State.Selecting, 3000), "battle: " + State);
		Assert.Equal(0, me.free_diamond + me.diamond);
		Assert.Equal(1, BattleController.Instance.remainTurn);

		// Lost again with no diamonds left: the shop is offered instead of a continue.
		Assert.True(Frames(() => State == Battle.State.Suspend, 6000), "battle: " + State);
		Assert.Equal(Localization.Format(LocalizationKey.QuestContinueDiamondNotEnoughMessage, need), UnityEngine.Object.FindObjectOfType<ConfirmDialog>().content);
		Player.Tap("ConfirmDialog.OnClickNoButton");
		Assert.True(Frames(() => Application.loadedLevelName == "Menu", 6000));
		Assert.True(Player.RunUntilIdle(), Player.Busy());
		Assert.Equal(3, store.SoloBattles.Values.Single().status_id);
		Assert.DoesNotContain(2, me.clearedStages);
	}

	[Fact]
	public void AnAilmentTakesHoldAtItsRateOutOfOneHalvedForEachOfItsKindHeld()
	{
		var poison = new UnitHealth(UnitHealth.AilmentKind.Poison, UnitHealth.BiasType.Rate, 10f, 3) { incidenceRate = 40f };
		Assert.Equal(0.4, UnitHealth.CalcIncidenceRate(poison, null), 5);
		Assert.Equal(0.2, UnitHealth.CalcIncidenceRate(poison, new[] { poison }), 5);
		poison.incidenceRate = 0f;
		Assert.Equal(1.0, UnitHealth.CalcIncidenceRate(poison, new[] { poison }), 5);
	}

	[Fact]
	public void BattleResumesAfterTheProgramRestartsMidBattle()
	{
		Serve();
		AccountAt(40);
		StartGame();
		StartFirstStage();
		Assert.True(Frames(() => State == Battle.State.Selecting && BattleController.Instance.remainTurn <= 18, 6000), "battle: " + State);
		int turns = BattleController.Instance.remainTurn;
		int step = BattleController.Instance.battle.currentStepIndex;

		// The program dies mid-battle and starts again: the menu offers to resume the saved battle.
		NewProcess();
		StartGame();
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<ConfirmDialog>());
		Player.Tap("ConfirmDialog.OnClickYesButton");
		Assert.True(Frames(() => State == Battle.State.Selecting, 3000), "battle: " + State);
		Assert.True(BattleController.Instance.battle.setting.restart);
		Assert.Equal(step, BattleController.Instance.battle.currentStepIndex);
		Assert.Equal(turns, BattleController.Instance.remainTurn);
		Assert.True(Frames(() => Application.loadedLevelName == "Result", 40000), "battle: " + State);
		Assert.Equal(2, store.SoloBattles.Values.Single().status_id);
		LeaveResult();
	}
}
