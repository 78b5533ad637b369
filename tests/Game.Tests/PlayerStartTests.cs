using System;
using System.IO;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

// The in-process server on a free loopback port, a fresh data folder and the player: what every job test starts from.
public abstract class PlayerRun : IDisposable
{
	protected readonly Microsoft.AspNetCore.Builder.WebApplication server;
	protected readonly GameServerStub.Store store;
	readonly string dataDir = Path.Combine(Path.GetTempPath(), "player-start-" + Guid.NewGuid().ToString("N"));
	readonly string oldServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
	readonly string oldDataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");

	protected PlayerRun()
	{
		server = GameServerStub.GameServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
		server.StartAsync().GetAwaiter().GetResult();
		store = (GameServerStub.Store)server.Services.GetService(typeof(GameServerStub.Store));
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Urls.First());
		// The HTTP layer reads the setting once per process; another test may have read it first.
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
