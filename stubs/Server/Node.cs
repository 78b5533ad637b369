// Stand-in for the game's socket.io node: the challenge, one WebSocket per player, room and ring channels, and emits relayed to the other players.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServerStub
{
    /// <summary>A player's connection: the room and ring it has joined, and its frames out, one at a time in order.</summary>
    public sealed class NodeConnection
    {
        public int UserId, RoomId;
        public string RingId;
        public WebSocket Socket;
        public readonly Channel<string> Outbox = Channel.CreateUnbounded<string>();

        public void Send(string frame) { Outbox.Writer.TryWrite(frame); }
    }

    /// <summary>
    /// The wire (socket.io 0.9 frames "type:id:endpoint:data"): the client first gets a challenge with
    /// PUT /li/{client_id}/{user_id}?node_id= (answer 401, body = challenge; client_id = sha256(user id +
    /// secret)), then opens /socket.io/1/websocket/?id={client_id}&amp;token={sha256(client_id + challenge +
    /// secret)}&amp;node_id=. The node says "1::", answers heartbeats "2::", takes events "5:{n}+::{name,args}"
    /// and acks them "6:::{n}+[answer]", and pushes its own events "5:::{"name":"room"|"ring","args":[{model,verb,data}]}".
    /// Events: put {url:"/pars/j/{room}"|"/pars/l/{room}"|"/ring/j/{ring}"}, post {url:"/pars/b/{channel}"|"/ring/b/{channel}", data}.
    /// </summary>
    public sealed class Node
    {
        private const string Salt = "YOUR_SALT_HERE";
        private static readonly Regex ChecksumField = new Regex(@"""checksum"":""(?<code>[a-z0-9]*?)""");
        private static readonly Regex Number = new Regex(":\\s*(\\-?[0-9]+)(\\.[0-9]+)?([Ee][\\+\\-][0-9]+)?([}\\]\\)/,\\ ])");

        private readonly Store store;
        private readonly Dictionary<string, (int userId, string challenge)> challenges = new Dictionary<string, (int, string)>();
        private readonly List<NodeConnection> connections = new List<NodeConnection>();

        public Node(Store store) { this.store = store; }

        /// <summary>Registers the node ahead of the API's one-at-a-time gate: a socket stays open for long.</summary>
        public static void Use(WebApplication app, Store store)
        {
            app.UseWebSockets();
            app.Use(async (ctx, next) => {
                string path = ctx.Request.Path.Value ?? "";
                if (path.StartsWith("/socket.io/")) await store.Node.Accept(ctx);
                else if (path.StartsWith("/li/") && ctx.Request.Method == "PUT") await store.Node.Challenge(ctx);
                else await next();
            });
        }

        public static string Sha256(string text)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        private async Task Challenge(HttpContext ctx)
        {
            string[] parts = ctx.Request.Path.Value.Split('/');
            bool known;
            lock (store.Rooms) known = parts.Length == 4 && int.TryParse(parts[3], out int id) && store.User(id) != null && parts[2] == Sha256(parts[3] + store.Secret);
            if (!known) {
                ctx.Response.StatusCode = 403;
                return;
            }
            string challenge = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            lock (challenges) challenges[parts[2]] = (int.Parse(parts[3], CultureInfo.InvariantCulture), challenge);
            ctx.Response.StatusCode = 401;
            await ctx.Response.WriteAsync(challenge);
        }

        private async Task Accept(HttpContext ctx)
        {
            string id = ctx.Request.Query["id"], token = ctx.Request.Query["token"];
            (int userId, string challenge) entry = default;
            bool valid;
            lock (challenges) valid = id != null && challenges.Remove(id, out entry);
            if (!valid || token != Sha256(id + entry.challenge + store.Secret) || !ctx.WebSockets.IsWebSocketRequest) {
                ctx.Response.StatusCode = 401;
                return;
            }
            var conn = new NodeConnection { UserId = entry.userId, Socket = await ctx.WebSockets.AcceptWebSocketAsync() };
            lock (store.Rooms) connections.Add(conn);
            var pump = Pump(conn);
            conn.Send("1::");
            try {
                string frame;
                while ((frame = await Read(conn.Socket)) != null) {
                    string reply = Receive(conn, frame);
                    if (reply != null) conn.Send(reply);
                    // Any disconnect frame ends the whole connection here, even one that names an
                    // endpoint. In socket.io 0.9, "0::/endpoint" leaves only that endpoint and
                    // keeps the socket open.
                    if (frame.StartsWith("0:")) break;
                }
            } catch (WebSocketException) {
            } finally {
                lock (store.Rooms) {
                    connections.Remove(conn);
                    LeaveRoom(conn);
                    LeaveRing(conn);
                }
                conn.Outbox.Writer.TryComplete();
                await pump;
                if (conn.Socket.State == WebSocketState.Open || conn.Socket.State == WebSocketState.CloseReceived) {
                    try { await conn.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); } catch (WebSocketException) { }
                }
            }
        }

        private static async Task Pump(NodeConnection conn)
        {
            try {
                await foreach (string frame in conn.Outbox.Reader.ReadAllAsync()) {
                    if (conn.Socket.State != WebSocketState.Open) continue;
                    await conn.Socket.SendAsync(Encoding.UTF8.GetBytes(frame), WebSocketMessageType.Text, true, CancellationToken.None);
                }
            } catch (WebSocketException) {
            }
        }

        private static async Task<string> Read(WebSocket socket)
        {
            var buffer = new byte[8192];
            using (var text = new System.IO.MemoryStream()) {
                while (true) {
                    var r = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close) return null;
                    text.Write(buffer, 0, r.Count);
                    if (r.EndOfMessage) return Encoding.UTF8.GetString(text.ToArray());
                }
            }
        }

        /// <summary>One frame in; the frame to answer with, if any.</summary>
        private string Receive(NodeConnection conn, string frame)
        {
            string[] parts = frame.Split(':', 4);
            // Only a heartbeat the client sends gets a reply here. The node never sends one on its
            // own and never drops a client that stays silent. A socket.io 0.9 server instead sends
            // heartbeats on an interval and closes the connection when no answer comes in time.
            if (parts[0] == "2") return "2::";
            if (parts[0] != "5" || parts.Length < 4) return null;
            object answer;
            JsonDocument doc;
            try { doc = JsonDocument.Parse(parts[3]); } catch (JsonException e) { return "7:::" + e.Message; }
            using (doc) {
                var root = doc.RootElement;
                string name = root.GetProperty("name").GetString();
                var args = root.GetProperty("args");
                var arg = args.GetArrayLength() > 0 ? args[0] : default;
                string url = arg.ValueKind == JsonValueKind.Object && arg.TryGetProperty("url", out var u) ? u.GetString() : "";
                lock (store.Rooms) answer = name == "put" ? Put(conn, url) : name == "post" ? Post(conn, url, arg) : Status(404);
            }
            string ack = parts[1].TrimEnd('+');
            return ack.Length == 0 ? null : "6:::" + ack + "+[" + JsonSerializer.Serialize(answer, GameServer.JsonOptions) + "]";
        }

        private static Dictionary<string, object> Status(int code) { return new Dictionary<string, object> { ["statusCode"] = code }; }

        // ---- rooms and rings (callers hold the lock on store.Rooms) ----

        private object Put(NodeConnection conn, string url)
        {
            var m = Regex.Match(url, "^/(pars|ring)/([jl])/(.+)$");
            if (!m.Success) return Status(404);
            if (m.Groups[1].Value == "ring") return m.Groups[2].Value == "j" ? JoinRing(conn, m.Groups[3].Value) : Status(404);
            if (!int.TryParse(m.Groups[3].Value, out int roomId)) return Status(400);
            var room = store.Room(roomId);
            if (m.Groups[2].Value == "l") {
                if (conn.RoomId == roomId) LeaveRoom(conn);
                return new Dictionary<string, object> { ["statusCode"] = 200, ["roomId"] = roomId, ["body"] = new Dictionary<string, object> { ["channel"] = room?.channel } };
            }
            if (room == null || room.closed || !room.members.Any(x => x.userId == conn.UserId)) return Status(400);
            if (conn.RoomId != 0 && conn.RoomId != roomId) LeaveRoom(conn);
            conn.RoomId = roomId;
            PushRoom(roomId, "updated", new Dictionary<string, object> { ["join"] = conn.UserId, ["leave"] = 0, ["players"] = RoomPlayers(roomId) }, conn);
            return new Dictionary<string, object> { ["statusCode"] = 200, ["roomId"] = roomId, ["body"] = new Dictionary<string, object> { ["channel"] = room.channel } };
        }

        private object JoinRing(NodeConnection conn, string ringId)
        {
            var ring = store.Ring(ringId);
            if (ring == null || !ring.origin.Contains(conn.UserId)) return Status(400);
            LeaveRing(conn);
            conn.RingId = ringId;
            ring.joined.Add(conn.UserId);
            PushRing(ring, "updated", new Dictionary<string, object> { ["join"] = conn.UserId, ["leave"] = 0, ["players"] = RingOnline(ring) }, conn);
            return new Dictionary<string, object> {
                ["statusCode"] = 200, ["roomId"] = 0,
                ["body"] = new Dictionary<string, object> { ["channel"] = ring.channel, ["players"] = RingPlayers(ring) },
            };
        }

        private void LeaveRoom(NodeConnection conn)
        {
            int roomId = conn.RoomId;
            if (roomId == 0) return;
            conn.RoomId = 0;
            PushRoom(roomId, "updated", new Dictionary<string, object> { ["join"] = 0, ["leave"] = conn.UserId, ["players"] = RoomPlayers(roomId) }, conn);
        }

        /// <summary>A player gone from a ring before its battle starts breaks the ring up; during the battle the others are told who left.</summary>
        private void LeaveRing(NodeConnection conn)
        {
            var ring = conn.RingId == null ? null : store.Ring(conn.RingId);
            conn.RingId = null;
            if (ring == null) return;
            if (ring.started) PushRing(ring, "updated", new Dictionary<string, object> { ["join"] = 0, ["leave"] = conn.UserId, ["players"] = RingOnline(ring) }, conn);
            else PushRing(ring, "destroyed", new Dictionary<string, object> { ["id"] = ring.id, ["leave"] = conn.UserId }, conn);
        }

        /// <summary>A broadcast: relayed to the others in the sender's room or ring channel when its checksum is the one the client makes.</summary>
        private object Post(NodeConnection conn, string url, JsonElement arg)
        {
            var m = Regex.Match(url, "^/(pars|ring)/b/(.+)$");
            if (!m.Success || !arg.TryGetProperty("data", out var dataElement)) return Status(404);
            string model = m.Groups[1].Value == "pars" ? "room" : "ring";
            var room = store.Room(conn.RoomId);
            var ring = conn.RingId == null ? null : store.Ring(conn.RingId);
            string channel = model == "room" ? room?.channel : ring?.channel;
            if (channel == null || channel != m.Groups[2].Value) return Status(403);
            string data = dataElement.GetRawText();
            if (!Verified(model, data)) return Status(400);
            string frame = Event(model, "{\"model\":\"" + model + "\",\"verb\":\"played\",\"data\":" + data + "}");
            foreach (var c in connections) {
                if (c != conn && (model == "room" ? c.RoomId == conn.RoomId : c.RingId == conn.RingId)) c.Send(frame);
            }
            return Status(200);
        }

        /// <summary>
        /// The sender's checksum: HMAC-MD5(secret) over the event text {"name":model,"args":[{model,verb:"played",data}]}
        /// with numbers encoded, or for the payloads sent with plain numbers over {model,verb,data} alone; the checksum's
        /// own value reads null in the hashed text, and the salt follows it.
        /// </summary>
        public bool Verified(string model, string data)
        {
            var m = ChecksumField.Match(data);
            if (!m.Success) return false;
            string code = m.Groups["code"].Value;
            string local = "{\"model\":\"" + model + "\",\"verb\":\"played\",\"data\":" + data.Replace("\"" + code + "\"", "null") + "}";
            string wrapped = Number.Replace("{\"name\":\"" + model + "\",\"args\":[" + local + "]}", ":\"@num$1$2$3\"$4");
            return code == Checksum(wrapped) || code == Checksum(local);
        }

        private string Checksum(string text)
        {
            using (var hmac = new HMACMD5(Encoding.UTF8.GetBytes(store.Secret))) {
                return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(text + Salt))).ToLowerInvariant();
            }
        }

        private static string Event(string name, string argJson) { return "5:::{\"name\":\"" + name + "\",\"args\":[" + argJson + "]}"; }

        private int[] RoomPlayers(int roomId)
        {
            var online = connections.Where(c => c.RoomId == roomId).Select(c => c.UserId).ToList();
            var room = store.Room(roomId);
            var order = room == null ? new List<int>() : room.members.Select(x => x.userId).ToList();
            return online.OrderBy(u => order.Contains(u) ? order.IndexOf(u) : int.MaxValue).Distinct().ToArray();
        }

        private int[] RingOnline(RingState ring)
        {
            return ring.origin.Where(u => connections.Any(c => c.RingId == ring.id && c.UserId == u)).ToArray();
        }

        /// <summary>SocketIoManager.PlayersInRingModel: who of the ring is online, who has left it, who belongs to it.</summary>
        public Dictionary<string, object> RingPlayers(RingState ring)
        {
            var online = RingOnline(ring);
            return new Dictionary<string, object> {
                ["online"] = online, ["left"] = ring.joined.Where(u => !online.Contains(u)).ToArray(), ["origin"] = ring.origin,
            };
        }

        // ---- pushes from the node and from the API (callers hold the lock on store.Rooms) ----

        public void PushRoom(int roomId, string verb, object data, NodeConnection except = null, int exceptUser = 0)
        {
            string frame = ModelFrame("room", verb, data);
            foreach (var c in connections) if (c != except && c.UserId != exceptUser && c.RoomId == roomId) c.Send(frame);
        }

        public void PushRing(RingState ring, string verb, object data, NodeConnection except = null)
        {
            string frame = ModelFrame("ring", verb, data);
            foreach (var c in connections) if (c != except && c.RingId == ring.id) c.Send(frame);
        }

        /// <summary>The model's event carrying {model, verb, data}.</summary>
        private static string ModelFrame(string model, string verb, object data)
        {
            return Event(model, JsonSerializer.Serialize(new Dictionary<string, object> { ["model"] = model, ["verb"] = verb, ["data"] = data }, GameServer.JsonOptions));
        }
    }
}
