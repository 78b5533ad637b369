using System;
using System.IO;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

// The in-process server on a free loopback port and an emptied data folder, for the tests that run the player.
// The folder is the run's own (DataDir): the game keeps some paths in statics, as a device's never change.
sealed class PlayerSession : IDisposable
{
	internal Microsoft.AspNetCore.Builder.WebApplication server;
	readonly string dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
	readonly string oldServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");

	internal PlayerSession()
	{
		server = GameServerStub.GameServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
		server.StartAsync().GetAwaiter().GetResult();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Urls.First());
		// The HTTP layer reads the setting once per process; another test may have read it first.
		Net.HTTP.BaseUrl = server.Urls.First();
		EngineHost.Reset();
		// A fresh start has no master data yet (a test before may have put its own).
		typeof(Mst).GetField("mst", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		// A new install on the same device: the caches (the stored master data) stay.
		foreach (var file in Directory.GetFiles(dataDir, "*", SearchOption.AllDirectories))
			if (!file.StartsWith(Path.Combine(dataDir, "cache"))) File.Delete(file);
		// A new start has no master data loaded (another test may have put its own set) and no scene-change hooks.
		typeof(Mst).GetField("mst", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		((System.Collections.IDictionary)typeof(SceneLoader).GetField("beforeChange", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
	}

	// Starts the player on the device of a seeded account past the tutorial (stubs/Server/data/Accounts.json)
	// and signs in to the menu's home view, closing the dialogs of the day's first login.
	internal void StartAtHome(string vendorId)
	{
		StartAs(vendorId);
		CloseDayDialogs();
	}

	// Closes the dialogs the menu opens on the day's first login, back to the home view.
	internal static void CloseDayDialogs()
	{
		foreach (var close in new[] { "LoginBonusRewardDialog.OnClickOkButton", "LoginSheetDialog.Remove", "LoginBonusRewardDialog.OnClickOkButton", "CampaignLoginSheetDialog.Remove", "PrefectureRankCutInView.Remove", "AnnouncementsDialog.OnClickCloseButton" })
			if (UnityEngine.Object.FindObjectOfType(Placeholders.GameType(close.Split('.')[0])) != null) Tap(close);
		Assert.Equal("Menu: 0_MenuHomeView(Clone)", Player.Screen());
	}

	// Starts the player on that device and taps the title's start button.
	internal void StartAs(string vendorId)
	{
		StartAtTitle(vendorId);
		Tap("TitleMainView.OnClickOnlineStartButton");
	}

	// Starts the player on that account's device, up to its title screen.
	internal void StartAtTitle(string vendorId)
	{
		Directory.CreateDirectory(dataDir);
		File.WriteAllText(Path.Combine(dataDir, "device-id.txt"), vendorId);
		Player.Start();
		Assert.True(Player.RunUntilIdle(), Player.Busy());
	}

	internal GameServerStub.Store Store { get { return (GameServerStub.Store)server.Services.GetService(typeof(GameServerStub.Store)); } }

	// Taps each handler in turn (or types "Type.field=text"), waiting for the scene to settle after each.
	internal static void Tap(params string[] taps)
	{
		foreach (var tap in taps)
		{
			if (tap.Contains('=')) Keyboard.Type(tap); else Player.Tap(tap);
			Assert.True(Player.RunUntilIdle(), tap + ": " + Player.Busy());
		}
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", oldServerUrl);
		server.StopAsync().GetAwaiter().GetResult();
		// The device id goes with the session: the tests after it sign in as a new device.
		File.Delete(Path.Combine(dataDir, "device-id.txt"));
	}
}
