using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The HTTP layer against a listener on a loopback port that the test opens: signing, the error
/// pipeline and the parsing of a reply.
/// </summary>
[Collection("Engine")]
public class HttpTests : IDisposable
{
	/// <summary>A request as the listener saw it.</summary>
	class Seen
	{
		public string Method, Path, Query, Body, Authorization, ContentMD5, VendorId, ContentType;
	}

	/// <summary>Answers each request with the status and body the test's handler gives.</summary>
	class Loopback : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly Func<Seen, Tuple<int, string>> handler;
		public readonly List<Seen> Requests = new List<Seen>();
		public readonly string Url;

		public Loopback(Func<Seen, Tuple<int, string>> handler)
		{
			this.handler = handler;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://127.0.0.1:" + port;
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				} catch (Exception) {
					return;
				}
				var req = context.Request;
				var seen = new Seen {
					Method = req.HttpMethod,
					Path = req.Url.AbsolutePath,
					Query = req.Url.Query,
					Body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd(),
					Authorization = req.Headers["Authorization"],
					ContentMD5 = req.Headers["Content-MD5"],
					VendorId = req.Headers["X-Vendor-Id"],
					ContentType = req.ContentType,
				};
				Tuple<int, string> answer;
				lock (Requests) {
					Requests.Add(seen);
					answer = handler(seen);
				}
				var bytes = Encoding.UTF8.GetBytes(answer.Item2);
				context.Response.StatusCode = answer.Item1;
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		public Seen[] Seen_() { lock (Requests) return Requests.ToArray(); }

		public void Dispose()
		{
			listener.Close();
		}
	}

	Loopback server;

	void Start(Func<Seen, Tuple<int, string>> handler)
	{
		server = new Loopback(handler);
		Net.HTTP.BaseUrl = server.Url;
		Net.HTTP.OnMaintenanceGlobal = null;
		Net.HTTP.OnForceUpdateGlobal = null;
		Net.HTTP.OnBannedGlobal = null;
	}

	public void Dispose()
	{
		if (server != null) server.Dispose();
		Net.HTTP.OnMaintenanceGlobal = null;
	}

	/// <summary>Runs frames until done, for at most ten seconds of real time (replies come from another thread).</summary>
	static bool Wait(Func<bool> done)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		return EngineHost.RunUntil(() => {
			if (done()) return true;
			Thread.Sleep(1);
			return clock.Elapsed.TotalSeconds > 10;
		}) && done();
	}

	static Tuple<int, string> Answer(int status, string body) { return Tuple.Create(status, body); }

	static string Token(Seen s)
	{
		// Authorization: Token token="<token>"
		var a = s.Authorization ?? "";
		int i = a.IndexOf('"');
		return i < 0 ? "" : a.Substring(i + 1).TrimEnd('"');
	}

	/// <summary>What a server computes to check a signed request.</summary>
	static string Hmac(string path, string body, string token)
	{
		using (var h = new HMACMD5(Encoding.UTF8.GetBytes(ServerConfig.sharedSecret))) {
			var sb = new StringBuilder();
			foreach (byte b in h.ComputeHash(Encoding.UTF8.GetBytes(path + body + token))) sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
	}

	static void SignIn()
	{
		bool done = false;
		Net.HTTP.Authenticate(() => done = true, null, null, null, http => { done = true; return false; });
		Assert.True(Wait(() => done));
	}

	[Fact]
	public void SignedFormRequestCarriesTheHmacTheServerChecks()
	{
		int tokens = 0;
		Start(s => {
			if (s.Path == "/api/authentications") {
				return Answer(Hmac(s.Path, s.Body, "") == s.ContentMD5 ? 200 : 401, "{\"token\":\"tok" + (++tokens) + "\"}");
			}
			bool signed = s.ContentMD5 == Hmac(s.Path, s.Body, Token(s));
			return Answer(signed ? 200 : 401, "{\"result\":true}");
		});
		SignIn();
		var sent = server.Seen_()[0];
		Assert.Equal("POST", sent.Method);
		Assert.Equal("vendor_id=" + BundleInfo.Udid, sent.Body);
		Assert.Equal(BundleInfo.Udid, sent.VendorId);

		var form = new WWWForm();
		form.AddField("name", "abc");
		form.AddField("count", 3);
		bool? result = null;
		Net.HTTP.PostAndParse<BaseModel.Result>("/api/users/own/items", form, r => { result = r.result; return true; }, null,
			http => { result = false; return false; });
		Assert.True(Wait(() => result != null));
		Assert.True(result.Value);

		var post = server.Seen_()[1];
		Assert.Equal("Token token=\"tok1\"", post.Authorization);
		Assert.Equal(Hmac("/api/users/own/items", post.Body, "tok1"), post.ContentMD5);
		Assert.Contains("name=abc", post.Body);
	}

	[Fact]
	public void LockingACharacterSendsItsJsonBodyInsteadOfAForm()
	{
		Start(s => Answer(200, "{\"id\":7,\"locked\":true}"));
		UserCharacterModel locked = null;
		UserCharacterModel.LockCharacter(7, true, m => locked = m, http => { });
		Assert.True(Wait(() => locked != null));
		Assert.True(locked.locked);
		var sent = server.Seen_()[0];
		Assert.Equal("PUT", sent.Method);
		Assert.Equal("/api/user_characters/own/7", sent.Path);
		Assert.Equal("{\"locked\":true}", sent.Body);
		Assert.Equal("application/json", sent.ContentType);
		Assert.Null(sent.ContentMD5);
	}

	[Fact]
	public void ConflictGivesTheErrorMessage()
	{
		Start(s => Answer(409, "{\"error\":{\"message\":\"party is full\"}}"));
		string message = null;
		bool errorCalled = false;
		Net.HTTP.Put("/api/rooms/1/join", new WWWForm(), null, m => message = m, http => { errorCalled = true; return false; });
		Assert.True(Wait(() => message != null));
		Assert.Equal("party is full", message);
		Assert.False(errorCalled);
	}

	[Fact]
	public void UnauthorizedSignsInAgainAndReplaysTheRequest()
	{
		int tokens = 0;
		Start(s => {
			if (s.Path == "/api/authentications") {
				return Answer(200, "{\"token\":\"tok" + (++tokens) + "\"}");
			}
			// Only the newest token is valid.
			return Token(s) == "tok" + tokens && tokens > 1 ? Answer(200, "{\"result\":true}") : Answer(401, "{}");
		});
		SignIn();
		bool ok = false, failed = false;
		Net.HTTP.GetAndParse<BaseModel.Result>("/api/users/own", null, r => { ok = r.result; return true; }, null,
			http => { failed = true; return false; });
		Assert.True(Wait(() => ok || failed));
		Assert.True(ok);
		var paths = Array.ConvertAll(server.Seen_(), s => s.Path + " " + Token(s));
		Assert.Equal(new[] { "/api/authentications ", "/api/users/own tok1", "/api/authentications ", "/api/users/own tok2" }, paths);
	}

	[Fact]
	public void UnauthorizedStopsAfterTheRetriesAndReachesOnError()
	{
		int tokens = 0;
		Start(s => s.Path == "/api/authentications" ? Answer(200, "{\"token\":\"tok" + (++tokens) + "\"}") : Answer(401, "{}"));
		SignIn();
		ZaldeTia.HTTP failed = null;
		Net.HTTP.Get("/api/users/own", null, http => true, null, http => { failed = http; return false; });
		Assert.True(Wait(() => failed != null));
		Assert.Equal(401, failed.response.StatusCode);
		// The first try and three replays, each after a new sign-in.
		Assert.Equal(4, Array.FindAll(server.Seen_(), s => s.Path == "/api/users/own").Length);
		Assert.Equal(4, tokens);
	}

	[Fact]
	public void ServiceUnavailableReachesTheMaintenanceHandler()
	{
		Start(s => Answer(503, "{\"maintenance\":\"until 12:00\"}"));
		string body = null;
		bool errorCalled = false;
		Net.HTTP.OnMaintenanceGlobal = b => body = b;
		Net.HTTP.Get("/api/mst_constants", null, http => true, null, http => { errorCalled = true; return false; });
		Assert.True(Wait(() => body != null));
		Assert.Equal("{\"maintenance\":\"until 12:00\"}", body);
		Assert.False(errorCalled);
	}

	[Fact]
	public void MyPagePositionalRowsBecomeModels()
	{
		Start(s => Answer(200, "{\"user_gachas_active\":[[3,1,\"Premium\",10,300,null,null,null,true,\"2026-01-01T00:00:00\",null]],"
			+ "\"user_announcements_mypage\":[],\"ranking_prefectures\":[],\"user_mission_dailies\":[],\"user_missions\":[],\"users_banners\":[]}"));
		MyPage2Model page = null;
		MyPage2Model.GetMyPage2(m => page = m, http => false);
		Assert.True(Wait(() => page != null));
		Assert.Equal("/api/users/own/mypage2", server.Seen_()[0].Path);

		var gachas = UserGachaModel.ParseMyPageGachaModel(page.user_gachas_active);
		Assert.Single(gachas);
		Assert.Equal(3, gachas[0].mst_gacha_id);
		Assert.Equal("Premium", gachas[0].name);
		Assert.Equal(300, gachas[0].diamond);
		Assert.Null(gachas[0].friend_point);
		Assert.True(gachas[0].display_rare_rate);
	}
}
