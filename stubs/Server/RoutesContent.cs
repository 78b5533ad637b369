// Stand-in for the game's server: master data, asset versions, gachas, announcements and gifts, banners, missions and the home page.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static GameServerStub.Store;

namespace GameServerStub
{
    public static class RoutesContent
    {
        public static void Map(WebApplication app, Store s)
        {
            // ---- master data (flow: MasterVersions, then one file per table named by the hash of its version) ----
            app.MapGet("/api/master_versions", () => Results.Text(s.Data.Text("MasterVersions"), "application/json"));
            app.MapGet("/api/master_versions/{table}/{file}", (string table, string file) => {
                var versions = s.Data.Obj("MasterVersions");
                string key = table.Length > 0 ? char.ToLowerInvariant(table[0]) + table.Substring(1) : table;
                if (!table.StartsWith("Mst") || !versions.ContainsKey(key)) return Results.NotFound();
                if (file != s.VersionHash(versions.I(key)) + ".mst") return Results.NotFound();
                return Results.Text(s.Data.Text(table), "application/json");
            });
            app.MapGet("/api/mst_constants", () => Results.Text(s.Data.Text("MstConstant"), "application/json"));
            app.MapGet("/api/mst_campaigns/active", () => Json(s.Data.Active("MstCampaign")));
            app.MapGet("/api/mst_tutorials", () => Results.Text(s.Data.Text("MstTutorial"), "application/json"));
            app.MapGet("/api/mst_stage_events/active", () => Json(s.Data.Active("MstStageEvent")));
            app.MapGet("/api/mst_ranking_schedules/active", () => {
                var schedule = s.Data.Active("MstRankingSchedule").FirstOrDefault();
                return schedule == null ? Conflict("No ranking is running.") : Json(schedule);
            });
            app.MapGet("/api/mst_campaign_logins", (HttpContext c) => Json(s.CampaignDays(IntField(Form(c), "mst_campaign_login_id"))));
            app.MapGet("/api/mst_campaign_login_rewards", (HttpContext c) => {
                var days = new HashSet<int>(s.CampaignDays(IntField(Form(c), "mst_campaign_login_id")).Select(d => d.I("id")));
                return Json(s.Data.Rows("MstCampaignLoginReward").Where(r => days.Contains(r.I("mst_campaign_login_id"))));
            });
            app.MapGet("/api/mst_character_enemies/tutorial", () => {
                // The enemies of the first story stage's positions, as CreateMstCharacterEnemyFromFloatArray reads them.
                var first = s.Data.Rows("MstStage").First();
                var groups = new HashSet<int>(s.Data.Rows("MstStagePosition").Where(p => p.I("mst_stage_id") == first.I("id")).Select(p => p.I("position_group_id")));
                var enemyIds = s.Data.Rows("MstStagePositionGroup").Where(g => groups.Contains(g.I("position_group_id")) && g.NI("mst_character_enemy_id").HasValue)
                    .Select(g => g.I("mst_character_enemy_id")).Distinct();
                var rows = enemyIds.Select(id => s.Data.Row("MstCharacterEnemy", id)).Select(EnemyRow);
                return Json(new Dictionary<string, object> { ["id"] = 0, ["mst_character_enemies"] = rows });
            });
            app.MapGet("/api/in_app_purchase", (HttpContext c) => Json(s.Data.Active("Product").Select(p => new Dictionary<string, object> {
                ["product_id"] = p.S("product_id"), ["start_at"] = p.S("start_at"), ["stop_at"] = p.S("stop_at") })));

            // ---- asset bundles: current.txt names the version folder; versions lists every bundle name (0 = not served) ----
            app.MapGet("/assets/assetbundle_versions/android/current.txt", () => Results.Text(s.Data.Obj("AssetVersion").S("current"), "text/plain"));
            app.MapGet("/assets/assetbundle_versions/android/{version}/versions.unity3d", (string version) =>
                version == s.Data.Obj("AssetVersion").S("current") ? Json(new { pairs = s.AssetPairs() }) : Results.NotFound());
            app.MapGet("/assets/assetbundle_versions/android/{version}/{name}.unity3d", (string version, string name) =>
                version == s.Data.Obj("AssetVersion").S("current") && (s.Data.Obj("AssetVersion")["served_pairs"].AsArray().Any(p => p.ToString() == name) || s.ServedBundles().Any(f => f.Value.Any(id => f.Key.Replace("%06d", id.ToString("D6", CultureInfo.InvariantCulture)) == name)))
                    ? Results.Bytes(new byte[0], "application/octet-stream") : Results.NotFound());

            // ---- gachas ----
            app.MapGet("/api/user_gachas/own/active", () => Json(s.ActiveGachas().Select(g => s.GachaJson(g))));
            app.MapGet("/api/mst_gacha_rewards", (HttpContext c) => {
                int id = IntField(Form(c), "mst_gacha_id") ?? 0;
                return Json(s.Data.Rows("MstGachaReward").Where(r => r.I("mst_gacha_id") == id));
            });
            app.MapPost("/api/user_gacha_lots/own", (HttpContext c) => {
                var me = Me(c);
                var gacha = s.ActiveGachas().FirstOrDefault(g => g.I("id") == (IntField(Form(c), "mst_gacha_id") ?? 0));
                if (gacha == null) return Conflict("This gacha is closed.");
                if (me.characters.Count + gacha.I("seq_count", 1) > me.character_max) return Conflict("The character box is full.");
                if (gacha.NI("diamond").HasValue && !s.SpendDiamonds(me, gacha.I("diamond"))) return Conflict("Not enough diamonds.");
                if (gacha.NI("friend_point").HasValue) {
                    if (me.friend_point < gacha.I("friend_point")) return Conflict("Not enough friend points.");
                    me.friend_point -= gacha.I("friend_point");
                }
                if (gacha.NI("mst_item_id").HasValue) {
                    int item = gacha.I("mst_item_id");
                    if (!me.items.TryGetValue(item, out int have) || have < gacha.I("item_count", 1)) return Conflict("Not enough tickets.");
                    me.items[item] = have - gacha.I("item_count", 1);
                }
                me.last_gacha_at = DateTime.UtcNow;
                return Json(new Dictionary<string, object> { ["id"] = 0, ["gacha_results"] = s.Draw(me, gacha), ["gacha_extras"] = new object[0] });
            });

            // ---- announcements and gifts ----
            app.MapGet("/api/user_announcements/own/top", (HttpContext c) => Json(s.Announcements(Me(c)).Select(a => s.AnnouncementJson(Me(c), a))));
            app.MapGet("/api/user_announcements/own/mypage", (HttpContext c) => Json(s.MyPageAnnouncements(Me(c)).Select(a => s.AnnouncementJson(Me(c), a))));
            app.MapGet("/api/user_announcements/own/received", (HttpContext c) => {
                var me = Me(c);
                return Json(s.Data.Rows("Announcement").Where(a => me.receivedGifts.Contains(a.I("id"))).Select(a => s.AnnouncementJson(me, a)));
            });
            app.MapPut("/api/user_announcements/own/receive", (HttpContext c) => {
                var me = Me(c);
                var answer = new List<object>();
                foreach (int id in Ids(Form(c))) {
                    var gift = s.Announcements(me).FirstOrDefault(a => a.I("id") == id && a["reward"] != null);
                    if (gift == null || !me.receivedGifts.Add(id)) return Conflict("This gift cannot be received.");
                    answer.Add(new[] { s.Grant(me, gift["reward"].AsObject()) });
                }
                return Json(answer);
            });
            app.MapGet("/api/users/own/banners", (HttpContext c) => Json(s.Banners(c).Select(b => new Dictionary<string, object> {
                ["id"] = b.I("id"), ["url"] = b["url"], ["mst_gacha_id"] = b["mst_gacha_id"], ["link_id"] = b["link_id"],
                ["display_order"] = b["display_order"], ["switch_millisecond"] = b["switch_millisecond"], ["mst_announcement_id"] = b["mst_announcement_id"],
                ["user_announcementable_type"] = b["user_announcementable_type"], ["user_announcement_id"] = b["user_announcement_id"],
                ["user_announcement_received"] = b["user_announcement_received"] })));

            // ---- missions ----
            foreach (bool daily in new[] { true, false }) {
                string path = daily ? "/api/user_mission_dailies/own" : "/api/user_missions/own";
                app.MapGet(path, (HttpContext c) => Json(s.Missions(Me(c), daily).Select(m => s.MissionJson(Me(c), m))));
                app.MapPut(path + "/{id:int}/receive", (HttpContext c) => {
                    var me = Me(c);
                    var mission = s.Missions(me, daily).FirstOrDefault(m => m.I("id") == RoutesAccount.Id(c));
                    if (mission == null || !s.MissionCleared(me, mission)) return Conflict("This mission is not cleared.");
                    me.receivedMissions.Add(s.MissionKey(mission));
                    return Json(new[] { s.Grant(me, mission["reward"].AsObject()) });
                });
            }

            // ---- event stages ----
            app.MapGet("/api/user_stages/own/event", (HttpContext c) => {
                var me = Me(c);
                return Json(s.OpenStages(me, true).Select(st => { var d = s.StageJson(me, st); d["id"] = st.I("id"); return d; }));
            });

            // ---- the home page: announcements, own prefecture's rank, missions, gachas, banners ----
            app.MapGet("/api/users/own/mypage2", (HttpContext c) => {
                var me = Me(c);
                int pref = me.mst_prefecture_id ?? 1;
                return Json(new Dictionary<string, object> {
                    ["user_announcements_mypage"] = s.MyPageAnnouncements(me).Select(a => s.AnnouncementJson(me, a).Values.ToArray()),
                    ["ranking_prefectures"] = new object[] { s.PrefectureRank(pref), pref, s.PrefectureScore(pref), 0 },
                    ["user_mission_dailies"] = s.Missions(me, true).Select(m => s.MissionRow(me, m)),
                    ["user_missions"] = s.Missions(me, false).Select(m => s.MissionRow(me, m)),
                    ["user_gachas_active"] = s.ActiveGachas().Select(g => s.GachaJson(g).Values.Skip(1).ToArray()),
                    ["users_banners"] = s.Banners(c).Select(b => new object[] { b["url"], b["mst_gacha_id"], b["mst_announcement_id"],
                        b["user_announcementable_type"], b["user_announcement_id"], b["user_announcement_received"], b["link_id"],
                        b["display_order"], b["switch_millisecond"] }),
                });
            });
        }
    }

    public sealed partial class Store
    {
        /// <summary>MasterVersions.VersionToSha256: lowercase hex SHA-256 of the decimal version followed by the shared secret.</summary>
        public string VersionHash(int version)
        {
            return Node.Sha256(version.ToString(CultureInfo.InvariantCulture) + Secret);
        }

        public IEnumerable<Dictionary<string, object>> AssetPairs()
        {
            var v = Data.Obj("AssetVersion");
            var pairs = v["pairs"].AsArray().Select(p => new Dictionary<string, object> {
                ["name"] = p.AsObject().S("name"), ["version"] = p.AsObject().I("version"), ["preload"] = p.AsObject().B("preload") }).ToList();
            void Add(string format, IEnumerable<int> ids, int version = 0) {
                foreach (int id in ids.Distinct()) pairs.Add(new Dictionary<string, object> {
                    ["name"] = format.Replace("%06d", id.ToString("D6", CultureInfo.InvariantCulture)), ["version"] = version, ["preload"] = false });
            }
            foreach (var f in v["per_character"].AsArray()) Add(f.ToString(), Data.Rows("MstCharacter").Concat(Data.Rows("MstCharacterEnemy")).Select(r => r.I("image_id")));
            foreach (var f in v["per_item"].AsArray()) Add(f.ToString(), Data.Rows("MstItem").Select(r => r.I("image_id")));
            foreach (var f in ServedBundles()) Add(f.Key, f.Value, 1);
            return pairs;
        }

        private List<KeyValuePair<string, IEnumerable<int>>> servedBundles;

        /// <summary>
        /// The battle's bundles (maps, units, skills) that are served, as blank bundles the player fills with placeholders: format -> ids ("Table.column").
        /// Built on first use: the data does not change.
        /// </summary>
        public IEnumerable<KeyValuePair<string, IEnumerable<int>>> ServedBundles()
        {
            return servedBundles ??= Data.Obj("AssetVersion")["served"].AsArray().Select(f =>
                new KeyValuePair<string, IEnumerable<int>>(f["format"].ToString(), f["ids"].AsArray().SelectMany(c => {
                    var parts = c.ToString().Split('.');
                    return Data.Rows(parts[0]).Select(r => r.I(parts[1])).Where(id => id != 0);
                }).Distinct().ToList())).ToList();
        }

        public IEnumerable<JsonObject> CampaignDays(int? campaignLoginId)
        {
            var day = Data.Row("MstCampaignLogin", campaignLoginId ?? 0);
            int campaign = day?.I("mst_campaign_id") ?? Data.Active("MstCampaign").Select(x => x.I("id")).FirstOrDefault();
            return Data.Rows("MstCampaignLogin").Where(d => d.I("mst_campaign_id") == campaign).Select(d => new JsonObject {
                ["id"] = d.I("id"), ["mst_campaign_id"] = d.I("mst_campaign_id"), ["day"] = d.I("day") });
        }

        // ---- gachas ----

        public IEnumerable<JsonObject> ActiveGachas() { return Data.Active("MstGacha").Where(g => !g.B("tutorial")); }

        /// <summary>UserGachaModel; its values after "id" are the 11 columns of ParseMyPageGachaModel.</summary>
        public Dictionary<string, object> GachaJson(JsonObject g)
        {
            return new Dictionary<string, object> {
                ["id"] = g.I("id"), ["mst_gacha_id"] = g.I("id"), ["category_id"] = g.I("category_id"), ["name"] = g.S("name"),
                ["seq_count"] = g.I("seq_count", 1), ["diamond"] = g.NI("diamond"), ["friend_point"] = g.NI("friend_point"),
                ["mst_item_id"] = g.NI("mst_item_id"), ["item_count"] = g.NI("item_count"), ["display_rare_rate"] = g.B("display_rare_rate"),
                ["start_at"] = g.S("start_at"), ["stop_at"] = g.S("stop_at"),
            };
        }

        /// <summary>Draws seq_count lots, each weighted by the gacha's reward table, and adds the characters (or resonates them, see below).</summary>
        public object[] Draw(Account a, JsonObject gacha)
        {
            var table = Data.Rows("MstGachaReward").Where(r => r.I("mst_gacha_id") == gacha.I("id")).ToList();
            var results = new List<object>();
            int total = table.Sum(r => r.I("weight", 1));
            for (int n = 0; n < gacha.I("seq_count", 1) && total > 0; n++) {
                int pick = Random.Next(total);
                var lot = table.First(r => (pick -= r.I("weight", 1)) < 0);
                // A soul resonance gacha's character that the account holds already resonates into it: its level cap rises by one.
                var held = gacha.B("soul_resonance") ? a.characters.Where(x => x.mst_character_id == lot.I("mst_character_id")).OrderByDescending(x => x.level).FirstOrDefault() : null;
                if (held != null) {
                    var before = CharacterJson(held);
                    held.level_max_plus++;
                    results.Add(new[] { new Dictionary<string, object> {
                        ["id"] = lot.I("id"), ["direction_id"] = lot.I("direction_id", 3), ["user_character_id"] = null, ["mst_character_id"] = held.mst_character_id,
                        ["new_character"] = false, ["soul_resonance"] = new Dictionary<string, object> { ["user_character_id"] = held.id,
                            ["mst_character_id"] = held.mst_character_id, ["before_status"] = before, ["after_status"] = CharacterJson(held), ["bonus_rewards"] = null } } });
                    continue;
                }
                var c = AddCharacter(a, lot.I("mst_character_id"), out bool isNew);
                results.Add(new[] { new Dictionary<string, object> {
                    ["id"] = lot.I("id"), ["direction_id"] = lot.I("direction_id", 3), ["user_character_id"] = c.id,
                    ["mst_character_id"] = c.mst_character_id, ["new_character"] = isNew, ["soul_resonance"] = null } });
            }
            return results.ToArray();
        }

        // ---- announcements, gifts and banners ----

        public IEnumerable<JsonObject> Announcements(Account a) { return Data.Active("Announcement"); }

        public IEnumerable<JsonObject> MyPageAnnouncements(Account a)
        {
            return Announcements(a).Where(x => !a.receivedGifts.Contains(x.I("id")));
        }

        /// <summary>UserAnnouncementsModel; its values are the 7 columns of ParseMyPageAnnouncementModel. Gifts carry a user_announcement_id.</summary>
        public Dictionary<string, object> AnnouncementJson(Account a, JsonObject x)
        {
            return new Dictionary<string, object> {
                ["user_announcement_id"] = x["reward"] != null ? x.I("id") : (int?)null, ["user_announcementable_type"] = "MstAnnouncement",
                ["user_announcementable_id"] = x.I("id"), ["type_id"] = x.I("type_id"), ["title"] = x.S("title"),
                ["start_at"] = x.S("start_at"), ["stop_at"] = x.S("stop_at"),
            };
        }

        public IEnumerable<JsonObject> Banners(HttpContext ctx)
        {
            var a = Me(ctx);
            string assets = ctx.Request.Scheme + "://" + ctx.Request.Host + "/assets/banners/";
            return Data.Rows("Banner").OrderBy(b => b.I("display_order")).Select(b => {
                var gift = b.NI("mst_announcement_id").HasValue ? Data.Row("Announcement", b.I("mst_announcement_id")) : null;
                return new JsonObject {
                    ["id"] = b.I("id"), ["url"] = assets + b.S("image"), ["mst_gacha_id"] = b.NI("mst_gacha_id"),
                    ["mst_announcement_id"] = b.NI("mst_announcement_id"), ["user_announcementable_type"] = gift == null ? "" : "MstAnnouncement",
                    ["user_announcement_id"] = gift?["reward"] != null ? gift.I("id") : (int?)null,
                    ["user_announcement_received"] = gift != null && a.receivedGifts.Contains(gift.I("id")),
                    ["link_id"] = b.NI("link_id"), ["display_order"] = b.I("display_order"), ["switch_millisecond"] = b.I("switch_millisecond"),
                };
            });
        }

        // ---- missions ----

        public string MissionKey(JsonObject m)
        {
            return m.B("daily") ? "d" + m.I("id") + ":" + DateTime.UtcNow.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : "s" + m.I("id");
        }

        public IEnumerable<JsonObject> Missions(Account a, bool daily)
        {
            return Data.Rows("Mission").Where(m => m.B("daily") == daily && !a.receivedMissions.Contains(MissionKey(m)));
        }

        /// <summary>A mission's condition: "login" and "gacha" today, or "characters:N", "friends:N", "level:N".</summary>
        public bool MissionCleared(Account a, JsonObject m)
        {
            string[] cond = (m.S("condition") ?? "").Split(':');
            int n = cond.Length > 1 ? int.Parse(cond[1], CultureInfo.InvariantCulture) : 0;
            switch (cond[0]) {
            case "login": return IsToday(a.logged_in_at);
            case "gacha": return IsToday(a.last_gacha_at);
            case "characters": return a.characters.Count >= n;
            case "friends": return a.friends.Count >= n;
            case "level": return a.level >= n;
            }
            return false;
        }

        /// <summary>ParseMyPageMissionModel: the user mission id (set once cleared), the mission id, body, cleared, reward rows.</summary>
        public object[] MissionRow(Account a, JsonObject m)
        {
            bool cleared = MissionCleared(a, m);
            return new object[] { cleared ? m.I("id") : (int?)null, m.I("id"), m.S("body"), cleared, new[] { RewardRow(m["reward"].AsObject()) } };
        }

        public Dictionary<string, object> MissionJson(Account a, JsonObject m)
        {
            bool cleared = MissionCleared(a, m);
            bool daily = m.B("daily");
            return new Dictionary<string, object> {
                ["id"] = m.I("id"), ["user_mission_id"] = !daily && cleared ? m.I("id") : (int?)null,
                ["user_mission_daily_id"] = daily && cleared ? m.I("id") : (int?)null,
                ["mst_mission_id"] = daily ? 0 : m.I("id"), ["mst_mission_daily_id"] = daily ? m.I("id") : 0,
                ["body"] = m.S("body"), ["cleared"] = cleared, ["rewards"] = new[] { RewardJson(m["reward"].AsObject()) },
            };
        }
    }
}
