using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GamePlayer;
using GameServerStub;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The solo battle through the player's scenes and an in-process server.
[Collection("Engine")]
public class BattleTests : IDisposable
{
	readonly Microsoft.AspNetCore.Builder.WebApplication server;
	readonly Store store;
	readonly ITestOutputHelper output;
	readonly string dataDir = Path.Combine(Path.GetTempPath(), "battle-" + Guid.NewGuid().ToString("N"));
	readonly string oldServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
	readonly string oldDataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");

	public BattleTests(ITestOutputHelper output)
	{
		this.output = output;
		server = GameServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
		server.StartAsync().GetAwaiter().GetResult();
		store = server.Services.GetRequiredService<Store>();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Urls.First());
		Net.HTTP.BaseUrl = server.Urls.First();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		EngineHost.Reset();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", oldServerUrl);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", oldDataDir);
		server.StopAsync().GetAwaiter().GetResult();
		try { Directory.Delete(dataDir, true); } catch (IOException) { }
	}

	// This device's account, past the main tutorial, with the welcome characters in its first party.
	Account PlayedAccount()
	{
		store.SignIn(BundleInfo.Udid);
		var a = store.Accounts.Values.First(x => x.vendor_id == BundleInfo.Udid);
		Step(a, "check_point=10&mst_character_id=" + store.Data.Rows("MstCharacter").First(c => c.B("tutorial")).I("id") + "&mst_prefecture_id=1");
		Step(a, "check_point=20");
		Step(a, "check_point=30");
		Step(a, "check_point=40&user_name=Tester");
		return a;
	}

	void Step(Account a, string form)
	{
		var fields = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(form).ToDictionary(kv => kv.Key, kv => kv.Value);
		store.TutorialStep(a, fields);
	}

	[Fact]
	public void Scratch()
	{
		var a = PlayedAccount();
		output.WriteLine("chars " + a.characters.Count + " party " + a.parties[0].user_character1_id + "," + a.parties[0].user_character2_id);
		Player.Start();
		var idle = Player.RunUntilIdle();
		output.WriteLine(idle + " " + Player.Busy() + " " + Player.Screen());
		Player.Tap("TitleMainView.OnClickOnlineStartButton");
		idle = Player.RunUntilIdle();
		output.WriteLine(idle + " " + Player.Busy() + " " + Player.Screen());
		HelperModel[] helpers = null;
		new HelperModelHandler(h => helpers = h, null).GetHelpers();
		Player.RunUntilIdle();
		output.WriteLine("helpers " + helpers.Length);
		UnityEngine.Object.FindObjectOfType<MenuSceneGUIController>().OnWillBattleStart(1, UserPartyModel.FindByIndex(0), helpers[0]);
		for (int i = 0; i < 20; i++)
		{
			idle = Player.RunUntilIdle(900);
			output.WriteLine(idle + " " + Player.Busy() + " " + Player.Screen() + " " + (BattleController.Instance != null ? BattleController.Instance.state.ToString() : ""));
		}
	}
}
