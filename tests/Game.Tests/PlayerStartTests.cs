using System;
using System.IO;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

// The in-process server on a free loopback port, an emptied data folder and the player: what every job test starts from.
// The folder stays the process's one: the game keeps paths it has read once (the saved battle progress).
public abstract class PlayerRun : IDisposable
{
	protected readonly Microsoft.AspNetCore.Builder.WebApplication server;
	protected readonly GameServerStub.Store store;
	readonly string oldServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");

	protected PlayerRun()
	{
		server = GameServerStub.GameServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
		server.StartAsync().GetAwaiter().GetResult();
		store = (GameServerStub.Store)server.Services.GetService(typeof(GameServerStub.Store));
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Urls.First());
		// The HTTP layer reads the setting once per process; another test may have read it first.
		Net.HTTP.BaseUrl = server.Urls.First();
		EngineHost.Reset();
		Empty();
		// A fresh process has no master data yet (another test may have put its own).
		typeof(Mst).GetField("mst", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	static void Empty()
	{
		foreach (var file in Directory.GetFiles(EngineHost.DataPath, "*", SearchOption.AllDirectories)) File.Delete(file);
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", oldServerUrl);
		server.StopAsync().GetAwaiter().GetResult();
		Empty();
	}

	// Each tap as the player makes it, then frames until the scene is idle again.
	protected static void Tap(params string[] taps)
	{
		foreach (var tap in taps)
		{
			Player.Tap(tap);
			Assert.True(Player.RunUntilIdle(), tap + ": " + Player.Busy());
		}
	}
}

// The start job through the player's scene table: a new install shows the title, its start button
// signs in, and the new account lands on the tutorial's first checkpoint, the agreement dialog.
[Collection("Engine")]
public class PlayerStartTests : PlayerRun
{
	[Fact]
	public void NewInstallSignsInFromTheTitleAndMeetsTheAgreementDialog()
	{
		Player.Start();
		Assert.True(Player.RunUntilIdle(), Player.Busy());
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<TitleMainView>());
		Assert.Null(UnityEngine.Object.FindObjectOfType<AgreementDialog>());

		Player.Tap("TitleMainView.OnClickOnlineStartButton");
		Assert.True(Player.RunUntilIdle(), Player.Busy());

		Assert.True(GameController.Instance.isSignIn);
		Assert.Equal(TutorialManager.TutorialState.CHECK_POINT_0, GameController.Instance.user.tutorialState);
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<AgreementDialog>());
	}
}
