using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The multiplayer jobs with two players on one server: player A runs in this process, player B is a
// second player process taking its taps on standard input.
[Collection("Engine")]
public class MultiplayJobTests : IDisposable
{
	readonly PlayerSession session = new PlayerSession();
	readonly SecondPlayer b;

	readonly StringWriter log = new StringWriter();
	readonly TextWriter console = Console.Out;

	// Player A's log is kept too (the game logs to standard output).
	public MultiplayJobTests()
	{
		b = new SecondPlayer(session.server.Urls.First(), "npc-1002");
		Console.SetOut(TextWriter.Synchronized(log));
	}

	public void Dispose()
	{
		Console.SetOut(console);
		// A versus result has the next menu open at the matching view (a static); the next test is a new start.
		MenuSceneGUIController.menuInitView = MenuInitView.Default;
		b.Dispose();
		session.Dispose();
	}

	static readonly string[] Closes = { "LoginBonusRewardDialog.OnClickOkButton", "LoginSheetDialog.Remove", "LoginBonusRewardDialog.OnClickOkButton",
		"CampaignLoginSheetDialog.Remove", "LoginBonusRewardDialog.OnClickOkButton", "PrefectureRankCutInView.Remove", "AnnouncementsDialog.OnClickCloseButton" };

	GameServerStub.Store Store { get { return session.Store; } }

	// Both players signed in at the home view, with the auto battle setting on (the computer plays their turns).
	void BothAtHome()
	{
		session.StartAtHome("npc-1001");
		PlayerPrefs.SetInt("BattleAutoEnable", 1);
		b.Tap(new[] { "TitleMainView.OnClickOnlineStartButton" }.Concat(Closes).ToArray());
	}

	// A creates a co-op room for the first stage, B joins it from the list and is ready, A begins: both load the battle.
	void CoopBattleBegins()
	{
		BothAtHome();
		PlayerSession.Tap("FooterView.onClickQuestButton", "QuestModeSelectView.OnClickMultiButton", "QuestModeSelectView.OnClickPlayerRecruitButton",
			"QuestModeSelectView.OnClickStoryButton", "AreaNameView.OnClickButton", "StageButton.OnClickStageButton", "QuestPartySelectView.OnClickBattleStartButton");
		Assert.NotNull(Object.FindObjectOfType<EntryReceptionView>());
		Assert.EndsWith("EntryReceptionView(Clone)", b.Tap("FooterView.onClickQuestButton", "QuestModeSelectView.OnClickMultiButton", "QuestModeSelectView.OnClickPartyJoinButton",
			"QuestPartySelectView.OnClickBattleStartButton", "FriendButton.OnClickItem"));
		b.Tap("EntryReceptionView.OnClickOKButton");
		var okButton = (UIButton)typeof(EntryReceptionView).GetField("okButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Object.FindObjectOfType<EntryReceptionView>());
		Assert.True(SecondPlayer.Run(() => okButton.isEnabled, 10), "A's start button stays off");
		Player.Tap("EntryReceptionView.OnClickOKButton");
		BothInBattle();
	}

	void BothInBattle()
	{
		Assert.True(SecondPlayer.Run(() => Application.loadedLevelName == "Battle", 30), Player.Screen());
		Assert.True(b.Until("- Battle", 30), b.Log);
	}

	// A's frames until the result scene, noting who shoots on A's screen (B's shots reach A only as B's
	// syncs): both players shoot, then B reaches its result too.
	void BothShootUntilResult(double seconds)
	{
		var shooters = new List<int>();
		Assert.True(SecondPlayer.Run(() => {
			var battle = BattleController.Instance?.battle;
			if (battle != null && battle.state == Battle.State.Shooting && (shooters.Count == 0 || shooters[shooters.Count - 1] != battle.currentPlayer.id))
				shooters.Add(battle.currentPlayer.id);
			return Application.loadedLevelName == "Result";
		}, seconds), "A: " + Player.Screen() + " " + BattleController.Instance?.battle?.state);
		Assert.Contains(1001, shooters);
		Assert.Contains(1002, shooters);
		Assert.True(b.Until("- Result", 60), b.Log);
	}

	// One wins what the other loses, after the same number of turns.
	void OneWinsWhatTheOtherLoses()
	{
		// The host's start call reached the server.
		Assert.True(Store.RingBattles.Values.Single().ring.started);
		var results = Store.RingBattles.Values.Single().results;
		Assert.Equal(new[] { 1, 2 }, new[] { results[1001], results[1002] }.OrderBy(r => r));
		Assert.Equal((int)Report(log.ToString())["clear_turn"], (int)Report(b.Log)["clear_turn"]);
	}

	[Fact]
	public void CoopBattleInARoomOneCreatesAndTheOtherJoinsIsPlayedByBothToTheResult()
	{
		CoopBattleBegins();
		// Both see both players' shots; the battle ends, both reach the result and report the same steps (turns, enemies down).
		BothShootUntilResult(180);
		Assert.Equal(Report(log.ToString())["steps"].ToString(), Report(b.Log)["steps"].ToString());
		var runs = Store.StageBattles.Values.Single().runs;
		Assert.Equal(new[] { 2, 2 }, new[] { runs[1001].status_id, runs[1002].status_id });
	}

	[Fact]
	public void VersusBattleMatchesTheTwoPlayersRoomsAndEachReachesItsResult()
	{
		BothAtHome();
		var recruit = new[] { "FooterView.onClickOtherButton", "OtherMenuDialog.OnClickColosseumButton", "MatchingMainView.OnClickMultiBattleButton",
			"MatchModeSelectView.OnClickMemberRecruitingButton", "FriendButton.OnClickItem", "QuestPartySelectView.OnClickBattleStartButton" };
		PlayerSession.Tap(recruit);
		Assert.EndsWith("EntryReceptionView(Clone)", b.Tap(recruit));
		// A's room waits to be matched; B's start meets it.
		Player.Tap("EntryReceptionView.OnClickOKButton");
		Assert.True(SecondPlayer.Run(() => { lock (Store.Rooms) return Store.Rooms.Any(r => r.user_id == 1001 && r.status_id == 2); }, 10));
		b.Tap("EntryReceptionView.OnClickOKButton");
		BothInBattle();
		BothShootUntilResult(240);
		Assert.True(SecondPlayer.Run(() => Object.FindObjectOfType<MatchBattleResultView>() != null, 10));
		OneWinsWhatTheOtherLoses();
	}

	[Fact]
	public void FriendBattleBetweenTheTwoPlayersRoomsIsStartedByTheHostAndPlayedToBothResults()
	{
		BothAtHome();
		var friend = new[] { "FooterView.onClickOtherButton", "OtherMenuDialog.OnClickColosseumButton", "MatchingMainView.OnClickFriendBattleButton" };
		PlayerSession.Tap(friend.Concat(new[] { "MatchModeSelectView.OnClickMemberRecruitingButton", "FriendButton.OnClickItem", "QuestPartySelectView.OnClickBattleStartButton" }).ToArray());
		// B's own room picks A's from the list: both lobbies hold the two rooms; A starts.
		Assert.EndsWith("EntryReceptionView(Clone)", b.Tap(friend.Concat(new[] { "MatchModeSelectView.OnClickPartyJoiningButton", "FriendButton.OnClickItem",
			"QuestPartySelectView.OnClickBattleStartButton", "FriendButton.OnClickItem", "ConfirmDialog.OnClickYesButton" }).ToArray()));
		Assert.True(SecondPlayer.Run(() => Store.RingBattles.Values.Any(r => r.friend), 10));
		Assert.Equal("Menu", Application.loadedLevelName);
		Player.Tap("EntryReceptionView.OnClickOKButton");
		BothInBattle();
		BothShootUntilResult(240);
		OneWinsWhatTheOtherLoses();
	}

	[Fact]
	public void CoopPartnerDroppingMidBattleIsToldAndTheOtherPlaysOnToTheResult()
	{
		CoopBattleBegins();
		Assert.True(SecondPlayer.Run(() => BattleController.Instance?.battle?.state == Battle.State.Selecting, 30));
		b.Kill();
		Assert.True(SecondPlayer.Run(() => Object.FindObjectOfType<UserDisconnectMessageView>() != null, 30), "no notice");
		Player.Tap("UserDisconnectMessageView.OnClickOKButton");
		Assert.True(SecondPlayer.Run(() => Application.loadedLevelName == "Result", 180), "A: " + BattleController.Instance?.battle?.state);
		var runs = Store.StageBattles.Values.Single().runs;
		Assert.Equal(new[] { 2, 1 }, new[] { runs[1001].status_id, runs[1002].status_id });
	}

	// The battle report the game logs at its end, less the damage figures (each player's own characters').
	static Newtonsoft.Json.Linq.JObject Report(string log)
	{
		var line = log.Split('\n').Single(l => l.StartsWith("BattleEnd json "));
		var report = Newtonsoft.Json.Linq.JObject.Parse(line.Substring("BattleEnd json ".Length));
		foreach (var chara in report.Descendants().OfType<Newtonsoft.Json.Linq.JProperty>().Where(p => p.Name.StartsWith("chara")).ToList()) chara.Remove();
		return report;
	}
}

// A second player process (the built stubs/Player) on the same server, its taps written to its standard input.
sealed class SecondPlayer : IDisposable
{
	readonly Process process;
	readonly string dataDir = Path.Combine(Path.GetTempPath(), "player-b-" + Guid.NewGuid().ToString("N"));
	readonly List<string> lines = new List<string>();

	internal SecondPlayer(string serverUrl, string vendorId)
	{
		Directory.CreateDirectory(dataDir);
		File.WriteAllText(Path.Combine(dataDir, "device-id.txt"), vendorId);
		// The auto battle setting is on: the computer plays this player's turns.
		File.WriteAllText(Path.Combine(dataDir, "PlayerPrefs.json"), "{\"ints\":{\"BattleAutoEnable\":1}}");
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll") + " -")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
		};
		start.Environment["GAME_SERVER_URL"] = serverUrl;
		start.Environment["GAME_DATA_DIR"] = dataDir;
		process = Process.Start(start);
		process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
		process.BeginOutputReadLine();
		Assert.True(Run(() => Screen(0) != null, 30), "player B did not start");
	}

	// The screen of the last "[player] idle" line after line index from, or null.
	string Screen(int from)
	{
		lock (lines)
			for (int i = lines.Count - 1; i >= from; i--)
				if (lines[i].StartsWith("[player] idle") || lines[i].StartsWith("[player] still busy")) return lines[i].Substring(lines[i].IndexOf(" - ") + 3);
		return null;
	}

	// Taps in turn, each waited for until B has settled; the screen B shows at the end.
	internal string Tap(params string[] taps)
	{
		string screen = null;
		foreach (var tap in taps)
		{
			int from;
			lock (lines) from = lines.Count;
			process.StandardInput.WriteLine(tap);
			process.StandardInput.Flush();
			bool missing = false;
			Assert.True(Run(() => (screen = Screen(from)) != null || (missing = Seen(from, "[player] no active")), 60), "player B: " + tap);
			if (missing) continue;
		}
		return screen;
	}

	bool Seen(int from, string text)
	{
		lock (lines) return lines.Skip(from).Any(l => l.StartsWith(text));
	}

	// The device drops off: the process ends at once.
	internal void Kill() { process.Kill(); process.WaitForExit(); }

	internal bool Until(string text, double seconds)
	{
		return Run(() => { lock (lines) return lines.Any(l => l.Contains(text)); }, seconds);
	}

	internal string Log { get { lock (lines) return string.Join("\n", lines); } }

	// Runs player A's frames in real time until done, for at most the seconds given.
	internal static bool Run(Func<bool> done, double seconds)
	{
		var clock = Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < seconds)
		{
			EngineHost.Frame();
			System.Threading.Thread.Sleep(4);
		}
		return done();
	}

	public void Dispose()
	{
		try { process.StandardInput.Close(); } catch (IOException) { }
		if (!process.WaitForExit(5000)) process.Kill();
		try { Directory.Delete(dataDir, true); } catch (IOException) { }
	}
}
