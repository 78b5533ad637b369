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
		b.Dispose();
		session.Dispose();
	}

	// Player B's taps, each answered by the screen B shows after it settles (player A keeps running meanwhile).
	static string[] Closes = { "LoginBonusRewardDialog.OnClickOkButton", "LoginSheetDialog.Remove", "LoginBonusRewardDialog.OnClickOkButton",
		"CampaignLoginSheetDialog.Remove", "LoginBonusRewardDialog.OnClickOkButton", "PrefectureRankCutInView.Remove", "AnnouncementsDialog.OnClickCloseButton" };

	[Fact]
	public void CoopBattleInARoomOneCreatesAndTheOtherJoinsIsPlayedByBothToTheResult()
	{
		session.StartAtHome("npc-1001");
		PlayerPrefs.SetInt("BattleAutoEnable", 1);
		b.Tap(new[] { "TitleMainView.OnClickOnlineStartButton" }.Concat(Closes).ToArray());
		PlayerSession.Tap("FooterView.onClickQuestButton", "QuestModeSelectView.OnClickMultiButton", "QuestModeSelectView.OnClickPlayerRecruitButton",
			"QuestModeSelectView.OnClickStoryButton", "AreaNameView.OnClickButton", "StageButton.OnClickStageButton", "QuestPartySelectView.OnClickBattleStartButton");
		Assert.NotNull(Object.FindObjectOfType<EntryReceptionView>());
		Assert.EndsWith("EntryReceptionView(Clone)", b.Tap("FooterView.onClickQuestButton", "QuestModeSelectView.OnClickMultiButton", "QuestModeSelectView.OnClickPartyJoinButton",
			"QuestPartySelectView.OnClickBattleStartButton", "FriendButton.OnClickItem"));
		// B is ready; A's start button opens, A begins, both load the battle.
		b.Tap("EntryReceptionView.OnClickOKButton");
		var okButton = (UIButton)typeof(EntryReceptionView).GetField("okButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Object.FindObjectOfType<EntryReceptionView>());
		Assert.True(SecondPlayer.Run(() => okButton.isEnabled, 10), string.Join(",", (List<int>)typeof(EntryReceptionView).GetField("prepareFinishedMembers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Object.FindObjectOfType<EntryReceptionView>())) + b.Log.Substring(b.Log.Length - 1500));
		Player.Tap("EntryReceptionView.OnClickOKButton");
		Assert.True(SecondPlayer.Run(() => Application.loadedLevelName == "Battle", 20), Player.Screen());
		Assert.True(b.Until("- Battle", 20), b.Log);

		// Both play their turns by themselves. A sees B's shots (they reach A only as B's syncs); the battle
		// ends, both reach the result, and both report the same steps (turns, enemies down).
		var shooters = new List<int>();
		Assert.True(SecondPlayer.Run(() => {
			var battle = BattleController.Instance?.battle;
			if (battle != null && battle.state == Battle.State.Shooting && (shooters.Count == 0 || shooters[shooters.Count - 1] != battle.currentPlayer.id))
				shooters.Add(battle.currentPlayer.id);
			return Application.loadedLevelName == "Result";
		}, 180), "A: " + Player.Screen() + " " + BattleController.Instance?.battle?.state);
		Assert.Contains(1001, shooters);
		Assert.Contains(1002, shooters);
		Assert.True(b.Until("- Result", 60), b.Log);
		Assert.Equal(Report(log.ToString()), Report(b.Log));
		var run = ((GameServerStub.Store)session.server.Services.GetService(typeof(GameServerStub.Store))).StageBattles.Values.Single().runs;
		Assert.Equal(new[] { 2, 2 }, new[] { run[1001].status_id, run[1002].status_id });
	}

	// The steps of the battle report the game logs at its end: each step's clear turn and who and what is down
	// (the damage figures are each player's own characters').
	static string Report(string log)
	{
		var line = log.Split('\n').Single(l => l.StartsWith("BattleEnd json "));
		var steps = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JObject.Parse(line.Substring("BattleEnd json ".Length))["steps"];
		foreach (var step in steps.Properties().Select(p => p.Value).OfType<Newtonsoft.Json.Linq.JObject>())
			foreach (var chara in step.Properties().Where(p => p.Name.StartsWith("chara")).ToList()) chara.Remove();
		return steps.ToString();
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
		File.WriteAllText(Path.Combine(dataDir, "udid.txt"), vendorId);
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
		try { process.StandardInput.Close(); if (!process.WaitForExit(5000)) process.Kill(); } catch (InvalidOperationException) { }
		try { Directory.Delete(dataDir, true); } catch (IOException) { }
	}
}
