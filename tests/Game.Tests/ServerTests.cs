using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

// Issue "The stand-in game server": the game's own sign-in, request and model code against the
// stand-in server, started in this process on a free loopback port.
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

	static void SignIn()
	{
		bool done = false, failed = false;
		Net.HTTP.Authenticate(() => done = true, null, null, null, http => { failed = true; return false; });
		Wait(() => done || failed);
		Assert.False(failed);
	}

	static UserModel Show()
	{
		UserModel user = null;
		UserModel.Show(u => user = u, null);
		Wait(() => user != null);
		return user;
	}

	static UserCharacterModel[] Characters()
	{
		MyPage1Model page = null;
		MyPage1Model.GetMyPage1(p => page = p, http => false);
		Wait(() => page != null);
		return UserCharacterModel.ParseMyPageUserCharacterModel(page.user_characters);
	}

	[Fact]
	public void DrawAddsItsCharacterAndSpendsItsDiamonds()
	{
		SignIn();
		int diamonds = Show().totalDiamond;

		UserGachaLotsModel lots = null;
		ZaldeTia.HTTP failed = null;
		UserGachaLotsModel.PostUserGachaLots(2, 1, m => lots = m, http => failed = http);
		Wait(() => lots != null || failed != null);
		Assert.NotNull(lots);

		var drawn = lots.gacha_results.SelectMany(r => r).ToArray();
		Assert.Single(drawn);
		var owned = Characters();
		Assert.Single(owned);
		Assert.Equal(drawn[0].mst_character_id, owned[0].mst_character_id);
		Assert.Equal(drawn[0].user_character_id, owned[0].id);
		Assert.Equal(diamonds - 5, Show().totalDiamond);
	}

	[Fact]
	public void SignedRequestWithAWrongSignatureIsRefused()
	{
		SignIn();
		int diamonds = Show().totalDiamond;
		using (var client = new HttpClient()) {
			var request = new HttpRequestMessage(HttpMethod.Post, Net.HTTP.BaseUrl + "/api/user_gacha_lots/own") {
				Content = new StringContent("mst_gacha_id=2", System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"),
			};
			request.Headers.TryAddWithoutValidation("Authorization", "Token token=\"" + Net.HTTP.GetAuthToken() + "\"");
			request.Headers.TryAddWithoutValidation("Content-MD5", new string('0', 32));
			Assert.Equal(401, (int)client.Send(request).StatusCode);
		}
		Assert.Empty(Characters());
		Assert.Equal(diamonds, Show().totalDiamond);
	}

	// Issues "The stand-in game server" and "GameController and the flow types": a new device signs in
	// through the game's own sign-in, as the title starts it.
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
