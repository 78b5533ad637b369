using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// The game's own sign-in and request code against the stand-in server, started in this process on a
// free loopback port.
[Collection("Engine")]
public class ServerTests : IDisposable
{
	readonly WebApplication server;

	public ServerTests()
	{
		EngineHost.Reset();
		server = GameServerStub.GameServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
		server.StartAsync().GetAwaiter().GetResult();
		Net.HTTP.BaseUrl = server.Urls.First();
		Net.HTTP.OnMaintenanceGlobal = null;
		Net.HTTP.OnForceUpdateGlobal = null;
		Net.HTTP.OnBannedGlobal = null;
	}

	public void Dispose()
	{
		server.StopAsync().GetAwaiter().GetResult();
		((IDisposable)server).Dispose();
	}

	/// <summary>Runs frames until done, for at most ten seconds of real time (replies come from another thread).</summary>
	static void Wait(Func<bool> done)
	{
		var clock = Stopwatch.StartNew();
		EngineHost.RunUntil(() => done() || clock.Elapsed.TotalSeconds > 10);
		Assert.True(done());
	}

	// A new device signs in through the game's own sign-in, as the title starts it.
	[Fact]
	public void SignInEndsAtTheFirstCheckPointWithMasterDataAndTellsAChangedMasterVersion()
	{
		var game = new GameObject("GameController").AddComponent<GameController>();
		game.SignIn();
		Wait(() => game.isSignIn);
		Assert.Equal(TutorialManager.TutorialState.CHECK_POINT_0, game.user.tutorialState);
		Assert.Equal(1, Mst.Instance.GetMasterVersion());
		Assert.NotEmpty(Mst.Instance.mstStages);

		BestHTTP.HTTPResponse response = null;
		Net.HTTP.Get("/api/users/own", onSuccess: http => { response = http.response; return true; });
		Wait(() => response != null);
		Assert.False(GameController.IsUpdateMasterVersion(response, "/api/users/own"));
		response.Headers["X-Master-Version"] = new System.Collections.Generic.List<string> { "2" };
		Assert.True(GameController.IsUpdateMasterVersion(response, "/api/users/own"));
		Assert.False(GameController.IsUpdateMasterVersion(response, "/api/mst_constants"));
	}
}
