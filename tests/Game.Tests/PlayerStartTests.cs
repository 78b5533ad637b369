using System;
using System.IO;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

// A run of the player against the in-process server, from a fresh install; the job tests share it.
public abstract class PlayerTest : IDisposable
{
	protected readonly Microsoft.AspNetCore.Builder.WebApplication server;
	readonly string oldServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");

	protected PlayerTest()
	{
		server = GameServerStub.GameServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
		server.StartAsync().GetAwaiter().GetResult();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Urls.First());
		// The HTTP layer reads the setting once per process; another test may have read it first.
		Net.HTTP.BaseUrl = server.Urls.First();
		Device(null);
	}

	// The device the game now runs on: the id it keeps in the data folder (a new one when null), read again.
	// The folder stays the run's own, as the paths the game keeps for the process point into it.
	protected static void Device(string udid)
	{
		var file = Path.Combine(EngineHost.DataPath, "udid.txt");
		if (udid == null) File.Delete(file);
		else { Directory.CreateDirectory(EngineHost.DataPath); File.WriteAllText(file, udid); }
		typeof(BundleInfo).GetField("udid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		EngineHost.Reset();
	}

	public void Dispose()
	{
		Device(null);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", oldServerUrl);
		server.StopAsync().GetAwaiter().GetResult();
	}
}

// The start job through the player's scene table: a new install shows the title, its start button
// signs in, and the new account lands on the tutorial's first checkpoint, the agreement dialog.
[Collection("Engine")]
public class PlayerStartTests : PlayerTest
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
