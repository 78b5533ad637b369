/*
 * Runs the game's SocketIoManager as the host and a bare socket.io client as the guest against an
 * in-process stub server, after both have signed in and joined one room over the HTTP API. The
 * constructor starts the server and points GAME_SERVER_URL at it, and Dispose restores the earlier
 * value and stops the server. The test reaches the manager's private authentication step and token
 * field by reflection, then connects both players. It checks the join notice, a broadcast's
 * checksum, a battle sync passing the host's check, and the leave notice. Wait pumps engine
 * frames, since pushes arrive on another thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SocketIOClient;
using SocketIOClient.Messages;
using UnityEngine;
using Xunit;

// The game's SocketIoManager and a second player's socket.io client against
// the stand-in server's node, in a room both joined over the API.
[Collection("Engine")]
public class MultiplayTests : IDisposable
{
	readonly WebApplication server;
	/// <summary>
	/// oldServerUrl is read as a field initializer, before the constructor overwrites the variable,
	/// so Dispose can put back whatever was set, or null.
	/// </summary>
	readonly string url, oldServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
	readonly HttpClient http = new HttpClient();

	public MultiplayTests()
	{
		EngineHost.Reset();
		// Port 0 lets the system pick a free port; the actual address is read back from
		// server.Urls once the server has started.
		server = GameServerStub.GameServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
		server.StartAsync().GetAwaiter().GetResult();
		url = server.Urls.First();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", oldServerUrl);
		server.StopAsync().GetAwaiter().GetResult();
		((IDisposable)server).Dispose();
	}

	/// <summary>Frames until done, for at most ten seconds of real time (pushes come from another thread).</summary>
	static bool Wait(Func<bool> done)
	{
		var clock = Stopwatch.StartNew();
		// The condition is checked before each frame, with a 5 ms sleep so other threads can
		// deliver their pushes; the loop gives up after 10 seconds.
		while (!done() && clock.Elapsed.TotalSeconds < 10) {
			EngineHost.Frame();
			System.Threading.Thread.Sleep(5);
		}
		// A last check decides the result, so a condition that turns true on the final pass still
		// counts.
		return done();
	}

	static string Sha256(string text)
	{
		// Gives lowercase hex of the SHA-256 of the UTF-8 text, always 64 characters.
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}

	string Call(string method, string path, string token, string form = null, string json = null)
	{
		var req = new HttpRequestMessage(new HttpMethod(method), url + path);
		if (token != null) req.Headers.TryAddWithoutValidation("Authorization", "Token token=\"" + token + "\"");
		if (form != null) {
			req.Content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
			// Form requests are signed: Content-MD5 holds an HMAC-MD5 keyed by the shared secret
			// over path, then form, then token. For sign-in there is no token, so the signed text
			// is "/api/authenticationsvendor_id=npc-1001".
			using (var h = new HMACMD5(Encoding.UTF8.GetBytes(ServerConfig.sharedSecret)))
				req.Content.Headers.TryAddWithoutValidation("Content-MD5", Convert.ToHexString(h.ComputeHash(Encoding.UTF8.GetBytes(path + form + (token ?? "")))).ToLowerInvariant());
		}
		// JSON bodies go out without the Content-MD5 header.
		if (json != null) req.Content = new StringContent(json, Encoding.UTF8, "application/json");
		var res = http.Send(req);
		// Any non-success status fails the test, naming the path and code.
		Assert.True(res.IsSuccessStatusCode, path + ": " + (int)res.StatusCode);
		return res.Content.ReadAsStringAsync().Result;
	}

	/// <summary>Signs a device in and has it join the room: its user id and token.</summary>
	(int id, string token) Player(string vendor, ref int roomId)
	{
		string token = (string)JObject.Parse(Call("POST", "/api/authentications", null, "vendor_id=" + vendor))["token"];
		int id = (int)JObject.Parse(Call("GET", "/api/users/own", token))["id"];
		// roomId is passed by ref: the first caller finds 0 and creates the room, and the second
		// joins that same room.
		if (roomId == 0) roomId = (int)JObject.Parse(Call("POST", "/api/rooms", token, json: "{\"category_id\":1,\"mst_stage_id\":1}"))["id"];
		// The first party in the list is the one used to join.
		int party = (int)JArray.Parse(Call("GET", "/api/user_parties/own", token))[0]["id"];
		Call("PUT", "/api/rooms/" + roomId + "/join", token, "user_party_id=" + party);
		return (id, token);
	}

	[Fact]
	public void BroadcastsInARoomReachTheOtherPlayerWithTheirChecksums()
	{
		int roomId = 0;
		var host = Player("npc-1001", ref roomId);
		var guest = Player("multiplay-guest", ref roomId);

		// The host: the game's manager, with the challenge over the game's HTTP layer.
		var manager = new GameObject("socket").AddComponent<SocketIoManager>();
		var received = new List<NodeSync>();
		var falsified = new List<string>();
		manager.Initialize(host.id, SocketIoManager.RoomIdToNodeId(roomId), received.Add);
		manager.SetVerifyFailedCallback((text, checksum) => falsified.Add(text));
		// The client id is the SHA-256 of the user id followed by the shared secret. The challenge
		// stays null until Authenticate2's callback sets it.
		string clientId = Sha256(host.id + ServerConfig.sharedSecret), challenge = null;
		typeof(SocketIoManager).GetMethod("Authenticate2", BindingFlags.NonPublic | BindingFlags.Static)
			.Invoke(null, new object[] { ServerConfig.NodeBaseUrl, clientId, host.id, "nrm" + roomId, (Action<string>)(c => challenge = c), null });
		Assert.True(Wait(() => challenge != null));
		// The answer token is the SHA-256 of client id, challenge and secret, written into the
		// private authParameter that Connect then uses.
		typeof(SocketIoManager).GetField("authParameter", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(manager, "?id=" + clientId + "&token=" + Sha256(clientId + challenge + ServerConfig.sharedSecret) + "&node_id=nrm" + roomId);
		manager.Connect();
		Assert.True(Wait(() => manager.IsEstablished));
		SocketIoManager.NodeRoomRes joined = null;
		manager.JoinRoom(roomId, res => joined = res);
		Assert.True(Wait(() => joined != null));

		// The guest: a bare client that answers its own challenge.
		string guestId = Sha256(guest.id + ServerConfig.sharedSecret);
		// The guest asks for its own challenge with a PUT to /li/{clientId}/{userId} and builds a
		// query string of the same form as the host's.
		string guestChallenge = new HttpClient().Send(new HttpRequestMessage(HttpMethod.Put, url + "/li/" + guestId + "/" + guest.id + "?node_id=nrm" + roomId)).Content.ReadAsStringAsync().Result;
		var client = new Client(url, "?id=" + guestId + "&token=" + Sha256(guestId + guestChallenge + ServerConfig.sharedSecret) + "&node_id=nrm" + roomId);
		var guestReceived = new List<IMessage>();
		client.Connect();
		client.On("room", guestReceived.Add);
		Assert.True(Wait(() => client.ReadyState == WebSocketSharp.WebSocketState.Open));
		JsonEncodedEventMessage ack = null;
		// Putting to /pars/j/{roomId} joins the guest. The wait needs both the ack and the host's
		// member-change push.
		client.Emit("put", new Dictionary<string, string> { { "url", "/pars/j/" + roomId }, { "method", "put" } }, string.Empty, o => ack = (JsonEncodedEventMessage)o);
		Assert.True(Wait(() => ack != null && received.OfType<MemberChangeSync>().Any()));
		// Both players must land on the same channel.
		Assert.Equal(joined.body.channel, ack.GetFirstArgAs<SocketIoManager.NodeRoomRes>().body.channel);
		// The member list is host first, then guest.
		Assert.Equal(new[] { host.id, guest.id }, received.OfType<MemberChangeSync>().Single().data.players);

		// The host's broadcast reaches the guest, with the checksum the game checks.
		var prepare = new RoomSwitchPrepareSync();
		prepare.data.isPrepared = true;
		prepare.data.fromPlayer = host.id;
		manager.BroadcastInRoom(joined.body.channel, prepare.data);
		Assert.True(Wait(() => guestReceived.Count == 1));
		string text = guestReceived[0].MessageText;
		// The non-greedy pattern takes the checksum's value out of the raw message text.
		string code = System.Text.RegularExpressions.Regex.Match(text, "\"checksum\":\"(?<code>[a-z0-9]*?)\"").Groups["code"].Value;
		// The checksum is recomputed over the text with its quoted value replaced by null. It must
		// match, as the receiving game checks it.
		Assert.Equal(SyncPayload.GetChecksum(text.Replace("\"" + code + "\"", "null")), code);

		// The guest's battle sync, made as the game makes it, reaches the host's manager and passes its check.
		var getChecksum = typeof(SocketIoManager).GetMethod("GetChecksum", BindingFlags.NonPublic | BindingFlags.Instance);
		var timing = new CommonTimingSync(CommonTimingSync.Kind.GameEnd, guest.id);
		// The manager's private GetChecksum signs the sync with "room" and "played", as the game
		// does for its own posts.
		timing.checksum = (string)getChecksum.Invoke(manager, new object[] { "room", "played", timing });
		// Numbers are encoded after serialization, in the same order as the game's own sending.
		string post = SyncPayload.EncodeNumbers(JsonConvert.SerializeObject(new SocketIoManager.BroadcastContainerRemote { url = "/pars/b/" + joined.body.channel, data = timing }));
		ack = null;
		client.Emit("post", post, string.Empty, o => ack = (JsonEncodedEventMessage)o);
		Assert.True(Wait(() => ack != null && received.OfType<BattleSync>().Any()));
		var battle = (CommonTimingSync)received.OfType<BattleSync>().Single().data;
		Assert.Equal(guest.id, battle.userId);
		// No message failed the host's checksum check.
		Assert.Empty(falsified);

		// The guest leaves; the host is told.
		client.Close();
		// Closing the guest's socket must bring the host a member-change push whose leave field is
		// the guest's id.
		Assert.True(Wait(() => received.OfType<MemberChangeSync>().Any(m => m.data.leave == guest.id)));
		manager.Close();
	}
}
