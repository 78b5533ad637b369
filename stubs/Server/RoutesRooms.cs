// Stand-in for the game's server: multiplayer rooms (create, list, join, password, leave, matching), co-op stage battles, ring battles between two matched rooms, friend battles, and the ring limits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static GameServerStub.Store;

namespace GameServerStub
{
    /// <summary>A room: category 1 co-op stage (VsCpu), 2 ring (VsPlayers), 3 friend battle (VsFriend); status 1 open, 2 matching, 3 in battle.</summary>
    public sealed class RoomState
    {
        public int id, user_id, category_id, status_id = 1, lock_version;
        public int? mst_stage_id;
        public string password, channel;
        public JsonObject helper;
        public bool closed;
        public readonly List<(int userId, int partyId)> members = new List<(int, int)>();
        public DateTime created_at = DateTime.UtcNow, updated_at = DateTime.UtcNow;
    }

    /// <summary>The node's ring of two rooms for a ring or friend battle: who belongs, who has joined it, whether its battle has started.</summary>
    public sealed class RingState
    {
        public string id, channel;
        public int[] origin;
        public readonly HashSet<int> joined = new HashSet<int>();
        public bool started;
    }

    /// <summary>A ring or friend battle: the two rooms, their four characters each, and the players' ends.</summary>
    public sealed class RingBattle
    {
        public int id;
        public bool friend;
        public RoomState room1, room2;
        public RingState ring;
        public int[] users1, users2;
        public Dictionary<string, object>[] characters;
        public readonly Dictionary<int, int> results = new Dictionary<int, int>();   // user -> result_type_id
        public readonly HashSet<int> received = new HashSet<int>();
        public DateTime created_at = DateTime.UtcNow, updated_at = DateTime.UtcNow;
    }

    /// <summary>A co-op stage battle: one deal of steps for the room, one run per player for the ends.</summary>
    public sealed class RoomStageBattle
    {
        public int id, room_id, continue_count;
        public int[] users;
        public readonly Dictionary<int, SoloBattle> runs = new Dictionary<int, SoloBattle>();
        public DateTime created_at = DateTime.UtcNow, updated_at = DateTime.UtcNow;
    }

    public static class RoutesRooms
    {
        private static readonly string[] Kinds = { "", "stage", "ring", "friend" };

        public static void Map(WebApplication app, Store s)
        {
            Func<Func<IResult>, IResult> locked = f => { lock (s.Rooms) return f(); };
            Func<HttpContext, RoomState> room = c => s.Room(RoutesAccount.Id(c));

            // ---- rooms ----
            app.MapGet("/api/rooms/{kind}", (HttpContext c) => locked(() => {
                int category = Array.IndexOf(Kinds, (string)c.Request.RouteValues["kind"]);
                if (category < 1) return Results.NotFound();
                var me = Me(c);
                string password = Field(Form(c), "password");
                if (string.IsNullOrEmpty(password)) password = null;
                return Json(s.Rooms.Where(r => !r.closed && r.category_id == category && r.status_id == 1 && r.members.Count > 0 && r.members.Count < 4
                    && r.password == password && !r.members.Any(m => m.userId == me.id)).Select(r => s.RoomItemJson(me, r)));
            }));
            app.MapPost("/api/rooms", (HttpContext c) => locked(() => {
                var body = Body(c);
                int category = body.I("category_id");
                if (category < 1 || category > 3) return Conflict("No such room category.", 400);
                var r = new RoomState { id = s.Rooms.Count + 1, user_id = Me(c).id, category_id = category, mst_stage_id = body.NI("mst_stage_id"),
                    password = string.IsNullOrEmpty(body.S("password")) ? null : body.S("password"), helper = body["helper_character"] as JsonObject };
                if (category == 1 && s.Data.Row("MstStage", r.mst_stage_id ?? 0) == null) return Conflict("No such stage.");
                r.channel = "room" + r.id;
                s.Rooms.Add(r);
                return Json(s.RoomJson(r));
            }));
            app.MapPut("/api/rooms/{id:int}/join", (HttpContext c) => locked(() => {
                var me = Me(c);
                var r = room(c);
                var party = me.parties.FirstOrDefault(p => p.id == (IntField(Form(c), "user_party_id") ?? 0)) ?? me.parties.FirstOrDefault();
                int at = r == null ? -1 : r.members.FindIndex(m => m.userId == me.id);
                if (r == null || r.closed || at < 0 && (r.status_id != 1 || r.members.Count >= 4))
                    return Conflict("The room is gone or full.", 400);
                if (at >= 0) r.members[at] = (me.id, party.id); else r.members.Add((me.id, party.id));
                s.Touch(r);
                return Json(s.MembersJson(r));
            }));
            app.MapPut("/api/rooms/{id:int}/leave", (HttpContext c) => locked(() => {
                var r = room(c);
                if (r == null) return Conflict("No such room.");
                s.RemoveMember(r, Me(c).id, true);
                return Json(s.MembersJson(r));
            }));
            app.MapPut("/api/rooms/{id:int}/missed", (HttpContext c) => locked(() => {
                var r = room(c);
                int userId = IntField(Form(c), "user_id") ?? 0;
                if (r == null || !r.members.Any(m => m.userId == userId)) return Conflict("The user has already left.");
                s.RemoveMember(r, userId);
                return Json(s.MembersJson(r));
            }));
            app.MapPut("/api/rooms/{id:int}/update_party", (HttpContext c) => locked(() => {
                var me = Me(c);
                var r = room(c);
                var party = me.parties.FirstOrDefault(p => p.id == (IntField(Form(c), "user_party_id") ?? 0));
                int at = r == null ? -1 : r.members.FindIndex(m => m.userId == me.id);
                if (at < 0 || party == null) return Conflict("You are not in this room.");
                r.members[at] = (me.id, party.id);
                s.Touch(r);
                return Json(s.MembersJson(r));
            }));
            app.MapGet("/api/rooms/{id:int}/joined_users", (HttpContext c) => locked(() => {
                var r = room(c);
                return r == null || r.closed ? Conflict("No such room.") : Json(s.MembersJson(r));
            }));
            app.MapPut("/api/rooms/{id:int}/close", (HttpContext c) => locked(() => {
                var r = room(c);
                if (r == null || !r.members.Any(m => m.userId == Me(c).id) && r.user_id != Me(c).id) return Conflict("No such room.");
                s.CloseRoom(r, Me(c).id);
                return Json(true);
            }));
            app.MapPut("/api/rooms/{id:int}/cancel_matching", (HttpContext c) => locked(() => {
                var r = room(c);
                if (r == null || r.closed || r.user_id != Me(c).id || r.status_id != 2) return Conflict("The room is not waiting for an opponent.");
                r.status_id = 1;
                s.Touch(r);
                return Json(s.MembersJson(r));
            }));

            // ---- co-op stage battles ----
            app.MapPost("/api/room_stage_battles", (HttpContext c) => locked(() => {
                var me = Me(c);
                var form = Form(c);
                var r = s.Room(IntField(form, "room_id") ?? 0);
                var stage = s.Data.Row("MstStage", IntField(form, "mst_stage_id") ?? 0);
                if (r == null || r.closed || r.user_id != me.id || r.category_id != 1) return Conflict("You are not the host of this room.");
                if (stage == null) return Conflict("No such stage.");
                var b = s.BeginStage(r, stage);
                return Json(s.StageBattleJson(b));
            }));
            // "/api/room_stage_battles/{id}" (the battle) and "/api/room_stage_battles//{id}" (its status) meet here.
            app.MapGet("/api/room_stage_battles/{id:int}", (HttpContext c) => locked(() => {
                var b = s.StageBattles.TryGetValue(RoutesAccount.Id(c), out var x) ? x : null;
                if (b == null || !b.runs.ContainsKey(Me(c).id)) return Conflict("No such battle.");
                var answer = s.StageBattleJson(b);
                answer["status_id"] = b.runs[Me(c).id].status_id;
                return Json(answer);
            }));
            app.MapPut("/api/room_stage_battles/{id:int}/continue", (HttpContext c) => locked(() => {
                var run = s.StageRun(c, out var b);
                if (run == null) return Conflict("This battle is over.");
                if (!s.SpendDiamonds(Me(c), s.Constants.I("continue_need_diamond"))) return Conflict("Not enough diamonds.");
                b.continue_count++;
                b.updated_at = DateTime.UtcNow;
                return Json(s.StageBattleJson(b));
            }));
            app.MapPut("/api/room_stage_battles/{id:int}/end", (HttpContext c) => locked(() => {
                var run = s.StageRun(c, out var b);
                if (run == null) return Conflict("This battle is over.");
                if (!s.KeyMatches(c, "multi", b.id)) return Conflict("The battle key is wrong.");
                var report = Body(c);
                if (report == null) return Conflict("The battle report is missing.");
                return Json(s.EndSolo(Me(c), run, report));
            }));
            app.MapPut("/api/room_stage_battles/{id:int}/retire", (HttpContext c) => locked(() => {
                var run = s.StageRun(c, out var b);
                if (run == null) return Conflict("This battle is over.");
                run.status_id = 3;
                b.updated_at = DateTime.UtcNow;
                return Json(s.StageBattleJson(b));
            }));

            // ---- ring battles: two waiting rooms are matched ----
            app.MapGet("/api/mst_ring_limits/ring", (HttpContext c) => s.NowBattlePoint(Me(c)) < 1 ? Conflict("Not enough battle points.") : Json(true));
            app.MapGet("/api/mst_ring_limits/friend", (HttpContext c) => Json(true));
            app.MapPost("/api/room_ring_battles", (HttpContext c) => locked(() => {
                var me = Me(c);
                var r = s.Room(IntField(Form(c), "room_id") ?? 0);
                if (r == null || r.closed || r.user_id != me.id || r.category_id != 2 || r.status_id == 3) return Conflict("You are not the host of this room.", 400);
                var other = s.Rooms.FirstOrDefault(x => x != r && !x.closed && x.category_id == 2 && x.status_id == 2);
                if (other == null) {
                    r.status_id = 2;
                    s.Touch(r);
                    return Conflict("Waiting for an opponent.");
                }
                return Json(s.RingBattleJson(s.BeginRing(other, r, false)));
            }));
            app.MapPut("/api/room_ring_battles/{id:int}/start", (HttpContext c) => locked(() => s.StartRing(c, false)));
            app.MapPut("/api/room_ring_battles/{id:int}/end", (HttpContext c) => locked(() => {
                var b = s.RingOf(c, false);
                if (b == null) return Conflict("No such battle.");
                if (!s.KeyMatches(c, "ring", b.id)) return Conflict("The battle key is wrong.");
                var report = Body(c);
                if (report == null || b.results.ContainsKey(Me(c).id)) return Conflict("The battle report is missing or already sent.");
                return Json(s.EndRing(Me(c), b, report.I("result_type_id")));
            }));
            app.MapPut("/api/room_ring_battles/{id:int}/receive", (HttpContext c) => locked(() => {
                var b = s.RingOf(c, false);
                if (b == null || !b.results.ContainsKey(Me(c).id)) return Conflict("This battle has not ended.");
                b.received.Add(Me(c).id);
                return Json(s.RingBattleJson(b));
            }));

            // ---- friend battles: a room picks another room ----
            app.MapPost("/api/room_friend_battles", (HttpContext c) => locked(() => {
                var me = Me(c);
                var form = Form(c);
                var r1 = s.Room(IntField(form, "room1_id") ?? 0);
                var r2 = s.Room(IntField(form, "room2_id") ?? 0);
                if (r1 == null || r1.closed || r1.user_id != me.id || r1.category_id != 3) return Conflict("You are not the host of this room.");
                if (r2 == null || r2.closed || r2 == r1 || r2.category_id != 3 || r2.status_id != 1) return Conflict("The other room is gone.");
                return Json(s.RingBattleJson(s.BeginRing(r1, r2, true)));
            }));
            app.MapPut("/api/room_friend_battles/{id:int}/pre_start", (HttpContext c) => locked(() => {
                var b = s.RingOf(c, true);
                return b == null ? Conflict("No such battle.") : Json(s.RingBattleJson(b));
            }));
            app.MapPut("/api/room_friend_battles/{id:int}/start", (HttpContext c) => locked(() => s.StartRing(c, true)));
            app.MapPut("/api/room_friend_battles/{id:int}/end", (HttpContext c) => locked(() => {
                var b = s.RingOf(c, true);
                if (b == null) return Conflict("No such battle.");
                if (!s.KeyMatches(c, "friend", b.id)) return Conflict("The battle key is wrong.");
                var report = Body(c);
                if (report == null) return Conflict("The battle report is missing.");
                b.results[Me(c).id] = report.I("result_type_id");
                b.updated_at = DateTime.UtcNow;
                return Json("ok");
            }));
        }
    }

    public sealed partial class Store
    {
        /// <summary>The rooms; also the lock that the API and the node share over rooms and rings.</summary>
        public readonly List<RoomState> Rooms = new List<RoomState>();
        public readonly Dictionary<int, RoomStageBattle> StageBattles = new Dictionary<int, RoomStageBattle>();
        public readonly Dictionary<int, RingBattle> RingBattles = new Dictionary<int, RingBattle>();
        private Node node;

        public Node Node { get { lock (Rooms) return node ?? (node = new Node(this)); } }

        public RoomState Room(int id) { return id > 0 && id <= Rooms.Count ? Rooms[id - 1] : null; }

        public RingState Ring(string id) { return RingBattles.Values.Select(b => b.ring).FirstOrDefault(r => r.id == id); }

        /// <summary>The request's JSON body, or null.</summary>
        public static JsonObject Body(HttpContext c)
        {
            try { return JsonNode.Parse((byte[])c.Items["body"])?.AsObject(); } catch (Exception) { return null; }
        }

        public bool KeyMatches(HttpContext c, string kind, int id)
        {
            return string.Equals(c.Request.Headers["X-Battle-Key"].ToString().Trim(), BattleKey(kind, id), StringComparison.OrdinalIgnoreCase);
        }

        public void Touch(RoomState r) { r.lock_version++; r.updated_at = DateTime.UtcNow; }

        /// <summary>A player leaves, or is reported missing; the host gone closes the room.</summary>
        public void RemoveMember(RoomState r, int userId, bool self = false)
        {
            r.members.RemoveAll(m => m.userId == userId);
            Touch(r);
            if (userId == r.user_id || r.members.Count == 0) CloseRoom(r, self ? userId : 0);
        }

        /// <summary>The room's players are told it is gone, but for the one who closes it, who leaves its node room himself.</summary>
        public void CloseRoom(RoomState r, int byUser = 0)
        {
            if (r.closed) return;
            r.closed = true;
            Touch(r);
            Node.PushRoom(r.id, "destroyed", new Dictionary<string, object> { ["id"] = r.id }, null, byUser);
        }

        private Party MemberParty(RoomState r, int userId)
        {
            var a = User(userId);
            var m = r.members.FirstOrDefault(x => x.userId == userId);
            return a.parties.FirstOrDefault(p => p.id == m.partyId) ?? a.parties.First();
        }

        private IEnumerable<UserCharacter> PartyCharacters(Account a, Party p)
        {
            var ids = p.MemberIds;
            int lead = Math.Clamp(p.leader_number, 1, 3) - 1;
            return new[] { ids[lead] }.Concat(ids.Where((x, i) => i != lead)).Select(id => a.Character(id ?? 0)).Where(x => x != null);
        }

        // ---- answers ----

        public Dictionary<string, object> RoomJson(RoomState r)
        {
            var host = User(r.user_id);
            var users = r.members.Select(m => User(m.userId)).ToList();
            var j = new Dictionary<string, object> {
                ["id"] = r.id, ["user_id"] = r.user_id, ["helper_user_id"] = r.helper?.NI("user_id"), ["helper_mst_character_id"] = r.helper?.NI("mst_character_id"),
                ["join_user_count"] = r.members.Count, ["rookie"] = host.ring_rank <= 1, ["mst_prefecture_id"] = host.mst_prefecture_id ?? 1,
                ["ring_rank"] = users.Count == 0 ? host.ring_rank : (int)users.Average(u => u.ring_rank),
                ["latest_victory_count"] = users.Count == 0 ? host.ring_victory_count : (int)users.Average(u => u.ring_victory_count),
                ["mst_stage_id"] = r.mst_stage_id, ["level"] = host.level, ["category_id"] = r.category_id, ["status_id"] = r.status_id,
                ["password"] = r.password, ["channel"] = r.channel, ["lock_version"] = r.lock_version, ["create_at"] = Time(r.created_at), ["update_at"] = Time(r.updated_at),
            };
            for (int n = 0; n < 4; n++) {
                string user = n == 0 ? "user" : "user" + (n + 1);
                if (n > 0) j[user + "_id"] = r.members.Count > n ? r.members[n].userId : (int?)null;
                j[user + "_party_id"] = r.members.Count > n ? r.members[n].partyId : (int?)null;
            }
            return j;
        }

        public Dictionary<string, object> RoomItemJson(Account me, RoomState r)
        {
            var host = User(r.user_id);
            var leader = Leader(host);
            return new Dictionary<string, object> {
                ["id"] = r.id, ["room_id"] = r.id, ["name"] = host.name, ["user_level"] = host.level, ["ring_rank"] = host.ring_rank,
                ["mst_prefecture_id"] = host.mst_prefecture_id ?? 1, ["mst_stage_id"] = r.mst_stage_id, ["mst_character_id"] = leader?.mst_character_id ?? 0,
                ["character_level"] = leader?.level ?? 0, ["bond_level"] = me.friends.ContainsKey(host.id) ? BondLevel(me.id, host.id) : (int?)null,
                ["isfriend"] = me.friends.ContainsKey(host.id),
            };
        }

        /// <summary>RoomMembers: the room's slots in join order, the host first.</summary>
        public Dictionary<string, object> MembersJson(RoomState r)
        {
            return new Dictionary<string, object> {
                ["id"] = r.id,
                ["joined_users"] = r.members.Select((m, n) => {
                    var a = User(m.userId);
                    var party = MemberParty(r, m.userId);
                    var chars = PartyCharacters(a, party).ToList();
                    var leader = chars.FirstOrDefault();
                    return new Dictionary<string, object> {
                        ["slot_no"] = n + 1, ["leader_number"] = party.leader_number,
                        ["user"] = new Dictionary<string, object> {
                            ["id"] = a.id, ["level"] = a.level, ["mst_prefecture_id"] = a.mst_prefecture_id ?? 1, ["name"] = a.name, ["ring_rank"] = a.ring_rank,
                            ["mst_character_id"] = leader?.mst_character_id ?? 0, ["character_level"] = leader?.level ?? 0, ["comment"] = a.comment,
                        },
                        ["party_characters"] = chars.Select(CharacterJson).ToArray(),
                    };
                }).ToArray(),
            };
        }

        // ---- co-op stage battles ----

        /// <summary>Deals the stage's steps once for the room; each player gets a run with them and their own party.</summary>
        public RoomStageBattle BeginStage(RoomState r, JsonObject stage)
        {
            var deal = new SoloBattle { id = nextBattleId++, user_id = r.user_id, mst_stage_id = stage.I("id"), party = MemberParty(r, r.user_id) };
            DealSteps(stage, deal);
            var b = new RoomStageBattle { id = deal.id, room_id = r.id, users = r.members.Select(m => m.userId).ToArray() };
            foreach (int u in b.users) {
                var run = u == r.user_id ? deal : new SoloBattle { id = deal.id, user_id = u, mst_stage_id = deal.mst_stage_id, party = MemberParty(r, u) };
                if (run != deal) { run.steps.AddRange(deal.steps); run.drops.AddRange(deal.drops); }
                b.runs[u] = run;
            }
            r.status_id = 3;
            Touch(r);
            StageBattles[b.id] = b;
            return b;
        }

        public SoloBattle StageRun(HttpContext c, out RoomStageBattle b)
        {
            b = StageBattles.TryGetValue(RoutesAccount.Id(c), out var x) ? x : null;
            return b != null && b.runs.TryGetValue(Me(c).id, out var run) && run.status_id == 1 ? run : null;
        }

        public Dictionary<string, object> StageBattleJson(RoomStageBattle b)
        {
            var host = User(b.users[0]);
            var deal = b.runs[b.users[0]];
            var j = new Dictionary<string, object> {
                ["id"] = b.id, ["user_stage_id"] = deal.mst_stage_id, ["mst_stage_id"] = deal.mst_stage_id, ["room_id"] = b.room_id,
                ["steps"] = SoloJson(host, deal)["steps"], ["continue_count"] = b.continue_count, ["cleared"] = host.clearedStages.Contains(deal.mst_stage_id),
                ["bond_levels"] = null, ["create_at"] = Time(b.created_at), ["update_at"] = Time(b.updated_at),
            };
            for (int n = 0; n < 4; n++) {
                int? u = n < b.users.Length ? b.users[n] : (int?)null;
                j["user" + (n + 1) + "_received"] = u.HasValue && b.runs[u.Value].status_id != 1;
                j["user" + (n + 1) + "_friend_point"] = null;
                j["mst_character" + (n + 1) + "_id"] = u.HasValue ? PartyCharacters(User(u.Value), b.runs[u.Value].party).FirstOrDefault()?.mst_character_id ?? 0 : 0;
            }
            return j;
        }

        // ---- ring and friend battles ----

        /// <summary>
        /// Makes the ring of two rooms and tells both rooms' players over the node ("room" "updated" with
        /// ring_id: RingBeginSync), so that they move from their room to the ring. A ring battle spends a
        /// battle point of each player.
        /// </summary>
        public RingBattle BeginRing(RoomState room1, RoomState room2, bool friend)
        {
            var b = new RingBattle { id = nextBattleId++, friend = friend, room1 = room1, room2 = room2,
                users1 = room1.members.Select(m => m.userId).ToArray(), users2 = room2.members.Select(m => m.userId).ToArray() };
            string ringId = (friend ? "fb" : "rb") + b.id;
            b.ring = new RingState { id = ringId, channel = ringId, origin = b.users1.Concat(b.users2).ToArray() };
            b.characters = RoomCharacters(room1).Concat(RoomCharacters(room2)).ToArray();
            foreach (var r in new[] { room1, room2 }) { r.status_id = 3; Touch(r); }
            if (!friend) {
                int minutes = Math.Max(1, Constants.I("battle_point_recover_minute", 20));
                foreach (var a in b.ring.origin.Select(User)) {
                    int bp = NowBattlePoint(a);
                    a.battle_point_updated_at = SpentPointUpdatedAt(bp, a.battle_point, a.battle_point_updated_at, a.battle_point_max, minutes);
                    a.battle_point = Math.Max(0, bp - 1);
                }
            }
            RingBattles[b.id] = b;
            var data = new Dictionary<string, object> {
                ["channel"] = b.ring.channel, ["ring_id"] = ringId, ["node_id"] = "nrg" + ringId,
                ["room_ring_battle"] = friend ? null : RingBattleJson(b), ["room_friend_battle"] = friend ? RingBattleJson(b) : null,
            };
            foreach (var kv in RingExtras(b)) data[kv.Key == "room_characters" ? "joined_user_characters" : kv.Key == "mstRing" ? "mst_ring" : kv.Key == "mstRingGimmickIds" ? "mst_ring_gimmick_ids" : kv.Key == "user" ? "friend_requests" : kv.Key] = kv.Value;
            Node.PushRoom(room1.id, "updated", data);
            Node.PushRoom(room2.id, "updated", data);
            return b;
        }

        /// <summary>A room's four fighters: each player's leader, then the host's other party characters and the room's helper, then the others' characters; short of four, the first ones again.</summary>
        private IEnumerable<Dictionary<string, object>> RoomCharacters(RoomState r)
        {
            var lists = r.members.Select(m => PartyCharacters(User(m.userId), MemberParty(r, m.userId)).Select(CharacterJson).ToList()).ToList();
            var list = lists.Select(l => l.FirstOrDefault()).Where(x => x != null).ToList();
            if (lists.Count > 0) list.AddRange(lists[0].Skip(1));
            var helper = r.helper == null ? null : User(r.helper.I("user_id"));
            var helperCharacter = helper?.characters.FirstOrDefault(x => x.mst_character_id == r.helper.I("mst_character_id"));
            if (helperCharacter != null) list.Add(CharacterJson(helperCharacter));
            foreach (var l in lists.Skip(1)) list.AddRange(l.Skip(1));
            for (int n = 0; list.Count < 4; n++) list.Add(list.Count == 0 ? null : list[n]);
            return list.Take(4);
        }

        private Dictionary<string, object> RingExtras(RingBattle b)
        {
            var rooms = new[] { b.room1, b.room2 };
            var users = new[] { b.users1, b.users2 };
            Func<Func<int, object>, Dictionary<string, object>> pair = f => new Dictionary<string, object> { ["room1"] = f(0), ["room2"] = f(1) };
            var mstRing = Data.Rows("MstRing").FirstOrDefault();
            return new Dictionary<string, object> {
                ["host"] = pair(n => { var h = User(rooms[n].user_id); return new Dictionary<string, object> { ["id"] = h.id, ["name"] = h.name, ["ring_rank"] = h.ring_rank, ["castle_hp_max"] = h.castle_hp_max }; }),
                ["user"] = pair(n => users[n].Select(User).Select(a => new Dictionary<string, object> { ["id"] = a.id, ["name"] = a.name, ["level"] = a.level, ["mst_prefecture_id"] = a.mst_prefecture_id ?? 1 }).ToArray()),
                ["party"] = pair(n => { var p = PartyJson(MemberParty(rooms[n], rooms[n].user_id)); p.Remove("user_id"); return p; }),
                ["ranking"] = pair(n => PrefectureJson(User(rooms[n].user_id).mst_prefecture_id ?? 1)),
                ["room_characters"] = b.characters,
                ["mstRing"] = mstRing,
                ["mstRingGimmickIds"] = Data.Rows("MstRingGimmick").Where(g => g.I("mst_ring_id") == mstRing.I("id")).Select(g => g.I("id")).ToArray(),
            };
        }

        public Dictionary<string, object> RingBattleJson(RingBattle b)
        {
            var j = new Dictionary<string, object> {
                ["id"] = b.id, ["room1_id"] = b.room1.id, ["room2_id"] = b.room2.id, ["cleared"] = b.results.Count > 0,
                ["result_type_id"] = null, ["node_ring_id"] = b.ring.id, ["channel"] = b.ring.channel,
                ["created_at"] = Time(b.created_at), ["updated_at"] = Time(b.updated_at), ["create_at"] = Time(b.created_at), ["update_at"] = Time(b.updated_at),
            };
            for (int room = 1; room <= 2; room++) {
                var users = room == 1 ? b.users1 : b.users2;
                for (int n = 1; n <= 4; n++) {
                    int? u = users.Length >= n ? users[n - 1] : (int?)null;
                    if (!b.friend) {
                        j["room" + room + "_user" + n + "_received"] = u.HasValue && b.received.Contains(u.Value);
                        j["room" + room + "_user" + n + "_friend_point"] = null;
                    }
                    var character = b.characters[(room - 1) * 4 + n - 1];
                    j["room" + room + "_mst_character" + n + "_id"] = character == null ? 0 : character["mst_character_id"];
                }
            }
            foreach (var kv in RingExtras(b)) j[kv.Key] = kv.Value;
            return j;
        }

        public RingBattle RingOf(HttpContext c, bool friend)
        {
            var b = RingBattles.TryGetValue(RoutesAccount.Id(c), out var x) ? x : null;
            return b != null && b.friend == friend && b.ring.origin.Contains(Me(c).id) ? b : null;
        }

        /// <summary>SocketIoManager.StartRingRes: the battle starts with whoever is in the ring.</summary>
        public IResult StartRing(HttpContext c, bool friend)
        {
            var b = RingOf(c, friend);
            if (b == null) return Conflict("No such battle.");
            b.ring.started = true;
            b.updated_at = DateTime.UtcNow;
            return Json(new Dictionary<string, object> { ["status"] = 200, ["channel"] = b.ring.channel, ["players"] = Node.RingPlayers(b.ring) });
        }

        /// <summary>
        /// RoomRingResultModel: a win (result 1) gives 100 ring rank points and 10 contribution, a loss 20
        /// and 2; each rank reached by MstRingRankUp gives its MstRingRankUpReward rows.
        /// </summary>
        public Dictionary<string, object> EndRing(Account a, RingBattle b, int result)
        {
            Func<Dictionary<string, object>> status = () => new Dictionary<string, object> {
                ["ring_rank"] = a.ring_rank, ["ring_rank_point"] = a.ring_rank_point, ["contribution_point"] = a.contribution };
            var before = status();
            b.results[a.id] = result;
            b.updated_at = DateTime.UtcNow;
            bool win = result == 1;
            a.ring_rank_point += win ? 100 : 20;
            a.contribution += win ? 10 : 2;
            a.ring_victory_count = win ? a.ring_victory_count + 1 : 0;
            var rewards = new List<Dictionary<string, object>>();
            foreach (var up in Data.Rows("MstRingRankUp").OrderBy(r => r.I("rank"))) {
                int need = Data.Rows("MstRingRankUp").Where(r => r.I("rank") <= up.I("rank")).Sum(r => r.I("need_rank_point"));
                if (up.I("rank") <= a.ring_rank || need > a.ring_rank_point) continue;
                a.ring_rank = up.I("rank");
                foreach (var reward in Data.Rows("MstRingRankUpReward").Where(r => r.I("mst_ring_rank_up_id") == up.I("id"))) {
                    Grant(a, reward);
                    var rj = RewardJson(reward);
                    rj["id"] = reward.I("id");
                    rj["mst_ring_rank_up_id"] = up.I("id");
                    rewards.Add(rj);
                }
            }
            return new Dictionary<string, object> { ["id"] = b.id, ["before_user_status"] = before, ["after_user_status"] = status(), ["rank_up_rewards"] = rewards };
        }
    }
}
