// Stand-in for the game's server: the accounts, kept in memory, and the requests' sign-in and signature checks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;

namespace GameServerStub
{
    public sealed class UserCharacter
    {
        public int id, user_id, mst_character_id, level = 1, level_max_plus, exp, special_skill_level = 1;
        public bool locked;
        public DateTime created_at = DateTime.UtcNow, updated_at = DateTime.UtcNow;
    }

    public sealed class Party
    {
        public int id, user_id, party_number, leader_number = 1;
        public int? user_character1_id, user_character2_id, user_character3_id;
        // Where each member starts within its side's defense area: 0 to 1 across and up, 0.5 the middle.
        public float character1_position_x = 0.2f, character1_position_y = 0.7f, character2_position_x = 0.5f, character2_position_y = 0.7f,
            character3_position_x = 0.8f, character3_position_y = 0.7f, helper_character_position_x = 0.5f, helper_character_position_y = 0.3f;
        public DateTime created_at = DateTime.UtcNow, updated_at = DateTime.UtcNow;

        /// <summary>The three member slots' user character ids, in slot order (null for an empty slot).</summary>
        public int?[] MemberIds { get { return new[] { user_character1_id, user_character2_id, user_character3_id }; } }
    }

    public sealed class FriendRequest
    {
        public int id, from_user_id, to_user_id;
        public DateTime created_at = DateTime.UtcNow;
    }

    public sealed class Account
    {
        public int id;
        public string vendor_id, token, code, name, comment;
        public int level, exp, action_point, action_point_max, battle_point, battle_point_max, friend_max, cost_max, castle_hp_max,
            zeni, diamond, free_diamond, friend_point, character_max, contribution, ring_rank, ring_rank_point, ring_victory_count;
        public DateTime? action_point_updated_at, battle_point_updated_at, logged_in_at, campaign_logged_in_at, last_gacha_at;
        public int? mst_prefecture_id, mst_login_id, mst_campaign_login_id;
        public int tutorial_status_id;
        public bool tutorial_position_status, tutorial_party_status, tutorial_composition_status, tutorial_evolution_status;
        public DateTime created_at = DateTime.UtcNow;
        public readonly List<UserCharacter> characters = new List<UserCharacter>();
        public readonly List<Party> parties = new List<Party>();
        public readonly SortedDictionary<int, int> items = new SortedDictionary<int, int>();
        public readonly SortedDictionary<int, int> books = new SortedDictionary<int, int>();       // mst_character_id -> status_id
        public readonly Dictionary<int, DateTime> friends = new Dictionary<int, DateTime>();       // user id -> since
        public readonly HashSet<int> clearedStages = new HashSet<int>();
        public readonly HashSet<int> receivedGifts = new HashSet<int>();
        public readonly HashSet<string> receivedMissions = new HashSet<string>();
        public readonly HashSet<int> usedCoupons = new HashSet<int>();
        public readonly Dictionary<int, int> famePoints = new Dictionary<int, int>();             // mst_fame_difficulty_id -> best
        public string takeoverWord;
        public int? invitedBy;

        public UserCharacter Character(int id) { return characters.FirstOrDefault(c => c.id == id); }
    }

    /// <summary>
    /// The accounts and everything the routes share: sign-in, the Content-MD5 check, the shapes the
    /// client's model classes read and the rewards that change an account.
    /// </summary>
    public sealed partial class Store
    {
        public readonly Data Data;
        public readonly string Secret;
        public readonly Dictionary<int, Account> Accounts = new Dictionary<int, Account>();
        public readonly List<FriendRequest> Requests = new List<FriendRequest>();
        public readonly Random Random = new Random();
        private int nextUserId = 1, nextCharacterId = 1, nextPartyId = 1, nextRequestId = 1;

        public Store(Data data, string secret)
        {
            Data = data;
            Secret = secret;
            foreach (var seed in data.Rows("Accounts")) SeedAccount(seed);
        }

        // ---- accounts ----

        public Account NewAccount(string vendorId)
        {
            var d = Data.Obj("NewAccount");
            var a = new Account {
                id = nextUserId++, vendor_id = vendorId, name = "", comment = d.S("comment") ?? "",
                level = d.I("level", 1), exp = d.I("exp"), action_point = d.I("action_point"), action_point_max = d.I("action_point_max"),
                battle_point = d.I("battle_point"), battle_point_max = d.I("battle_point_max"), friend_max = d.I("friend_max"),
                cost_max = d.I("cost_max"), castle_hp_max = d.I("castle_hp_max"), zeni = d.I("zeni"), diamond = d.I("diamond"),
                free_diamond = d.I("free_diamond"), friend_point = d.I("friend_point"), character_max = d.I("character_max"),
                contribution = d.I("contribution"), ring_rank = d.I("ring_rank", 1), ring_rank_point = d.I("ring_rank_point"),
                ring_victory_count = d.I("ring_victory_count"), tutorial_status_id = d.I("tutorial_status_id"),
            };
            a.code = (100000000 + a.id * 7919 % 900000000).ToString(CultureInfo.InvariantCulture);
            for (int n = 1; n <= d.I("party_count", 3); n++) a.parties.Add(new Party { id = nextPartyId++, user_id = a.id, party_number = n });
            Accounts[a.id] = a;
            return a;
        }

        private void SeedAccount(JsonObject s)
        {
            var a = NewAccount(s.S("vendor_id"));
            Accounts.Remove(a.id);
            a.id = s.I("id");
            foreach (var p in a.parties) p.user_id = a.id;
            nextUserId = Math.Max(nextUserId, a.id + 1);
            a.code = s.S("code"); a.name = s.S("name"); a.comment = s.S("comment") ?? "";
            a.mst_prefecture_id = s.NI("mst_prefecture_id"); a.level = s.I("level", 1);
            a.ring_rank = s.I("ring_rank", 1); a.ring_rank_point = s.I("ring_rank_point"); a.ring_victory_count = s.I("ring_victory_count");
            a.contribution = s.I("contribution"); a.exp = s.I("exp", a.exp); a.friend_point = s.I("friend_point", a.friend_point);
            a.tutorial_status_id = 40;
            a.tutorial_position_status = a.tutorial_party_status = a.tutorial_composition_status = a.tutorial_evolution_status = true;
            a.logged_in_at = DateTime.UtcNow.AddDays(-1);
            // A player who has logged in stands on a day of the login sheet (the first).
            a.mst_login_id = Data.Rows("MstLogin").OrderBy(l => l.I("mst_login_sheet_id")).ThenBy(l => l.I("day")).Select(l => (int?)l.I("id")).FirstOrDefault();
            foreach (var kv in s["fame_points"].AsObject()) a.famePoints[int.Parse(kv.Key)] = (int)kv.Value.GetValue<double>();
            foreach (var c in s["characters"].AsArray()) {
                AddCharacter(a, (int)c[0].GetValue<double>(), out _, (int)c[1].GetValue<double>());
            }
            var party = a.parties[0];
            party.user_character1_id = a.characters.ElementAtOrDefault(0)?.id;
            party.user_character2_id = a.characters.ElementAtOrDefault(1)?.id;
            party.user_character3_id = a.characters.ElementAtOrDefault(2)?.id;
            Accounts[a.id] = a;
        }

        public Account ByToken(string token) { return token == null ? null : Accounts.Values.FirstOrDefault(a => a.token == token); }
        public Account ByCode(string code) { return Accounts.Values.FirstOrDefault(a => a.code == code); }
        public Account User(int id) { return Accounts.TryGetValue(id, out var a) ? a : null; }

        public static Account Me(HttpContext ctx) { return (Account)ctx.Items["account"]; }

        // ---- sign-in and signature ----

        private static readonly Regex TokenHeader = new Regex("^Token token=\"?([^\"]*)\"?$");

        /// <summary>
        /// Lets a request through or not: every /api call but the sign-in needs a known token, and a
        /// form sent with POST/PUT/PATCH/DELETE needs Content-MD5 = HMAC-MD5(secret, raw path + form + token).
        /// </summary>
        public bool Admit(HttpContext ctx)
        {
            string path = ctx.Request.Path.Value ?? "";
            if (!path.StartsWith("/api/")) return true;
            string token = null;
            var m = TokenHeader.Match(ctx.Request.Headers["Authorization"].ToString().Trim());
            if (m.Success) token = m.Groups[1].Value;
            if (path != "/api/authentications") {
                var account = ByToken(token);
                if (account == null) return false;
                ctx.Items["account"] = account;
            } else {
                token = null;
            }
            byte[] body = (byte[])ctx.Items["body"];
            string method = ctx.Request.Method;
            bool signed = method == "POST" || method == "PUT" || method == "PATCH" || method == "DELETE";
            bool json = (ctx.Request.ContentType ?? "").Contains("json");
            if (!signed || json || body.Length == 0) return true;
            var message = new List<byte>(Encoding.UTF8.GetBytes((string)ctx.Items["rawPath"]));
            message.AddRange(body);
            message.AddRange(Encoding.UTF8.GetBytes(token ?? ""));
            using (var hmac = new HMACMD5(Encoding.UTF8.GetBytes(Secret))) {
                string expected = Convert.ToHexString(hmac.ComputeHash(message.ToArray())).ToLowerInvariant();
                return string.Equals(expected, ctx.Request.Headers["Content-MD5"].ToString().Trim(), StringComparison.OrdinalIgnoreCase);
            }
        }

        public string SignIn(string vendorId)
        {
            var account = Accounts.Values.FirstOrDefault(a => a.vendor_id == vendorId) ?? NewAccount(vendorId);
            account.token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            return account.token;
        }

        // ---- forms ----

        /// <summary>The form fields, from the query string and a form body alike (GET sends its form as a query).</summary>
        public static Dictionary<string, StringValues> Form(HttpContext ctx)
        {
            var form = new Dictionary<string, StringValues>(QueryHelpers.ParseQuery(ctx.Request.QueryString.Value));
            byte[] body = (byte[])ctx.Items["body"];
            if (body.Length > 0 && !(ctx.Request.ContentType ?? "").Contains("json")) {
                foreach (var kv in QueryHelpers.ParseQuery(Encoding.UTF8.GetString(body))) form[kv.Key] = kv.Value;
            }
            return form;
        }

        public static string Field(Dictionary<string, StringValues> form, string key)
        {
            return form.TryGetValue(key, out var v) && v.Count > 0 ? v[0] : null;
        }

        public static int? IntField(Dictionary<string, StringValues> form, string key)
        {
            string s = Field(form, key);
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : (int?)null;
        }

        public static float FloatField(Dictionary<string, StringValues> form, string key, float def)
        {
            string s = Field(form, key);
            if (s == null) return def;
            s = s.Replace(',', '.');
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : def;
        }

        public static int[] Ids(Dictionary<string, StringValues> form)
        {
            if (!form.TryGetValue("ids[]", out var v) && !form.TryGetValue("ids", out v)) return new int[0];
            return v.Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }

        // ---- answers ----

        public static IResult Json(object value) { return Results.Json(value, GameServer.JsonOptions); }

        public static IResult Conflict(string message, int status = 409)
        {
            return Results.Json(new { error = new { message } }, GameServer.JsonOptions, null, status);
        }

        public static string Time(DateTime? t)
        {
            return t?.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'+00:00'", CultureInfo.InvariantCulture);
        }

        public static bool IsToday(DateTime? t) { return t.HasValue && t.Value.ToUniversalTime().Date == DateTime.UtcNow.Date; }
    }
}
