// Stand-in for the game's server: single-player stage battles (start, continue, end with its rewards, retire, the resume check).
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
    /// <summary>One solo run: the steps the client was dealt, the drops they hold and how the run stands (1 in battle, 2 cleared, 3 retired).</summary>
    public sealed class SoloBattle
    {
        public int id, user_id, mst_stage_id, status_id = 1;
        public int? helper_user_id;
        public int friend_point;
        public Party party;
        public readonly int?[] events = new int?[3];
        public readonly List<Dictionary<string, object>> steps = new List<Dictionary<string, object>>();
        public readonly List<JsonObject[]> drops = new List<JsonObject[]>();     // per step: the box behind position1..4
        public DateTime created_at = DateTime.UtcNow, updated_at = DateTime.UtcNow;
    }

    public static class RoutesBattle
    {
        public static void Map(WebApplication app, Store s)
        {
            app.MapPost("/api/user_stage_battles/own", (HttpContext c) => s.StartSolo(Me(c), Form(c)));
            app.MapPut("/api/user_stage_battles/own/{id:int}/continue", (HttpContext c) => {
                var b = s.OpenSolo(Me(c), RoutesAccount.Id(c));
                if (b == null) return Conflict("This battle is over.");
                if (!s.SpendDiamonds(Me(c), s.Constants.I("continue_need_diamond"))) return Conflict("Not enough diamonds.");
                b.updated_at = DateTime.UtcNow;
                return Json(s.SoloJson(Me(c), b));
            });
            app.MapPut("/api/user_stage_battles/own/{id:int}/end", (HttpContext c) => {
                var me = Me(c);
                var b = s.OpenSolo(me, RoutesAccount.Id(c));
                if (b == null) return Conflict("This battle is over.");
                if (!s.KeyMatches(c, "solo", b.id)) return Conflict("The battle key is wrong.");
                var report = Body(c);
                if (report == null) return Conflict("The battle report is missing.");
                return Json(s.EndSolo(me, b, report));
            });
            app.MapPut("/api/user_stage_battles/own/{id:int}/retire", (HttpContext c) => {
                var b = s.OpenSolo(Me(c), RoutesAccount.Id(c));
                if (b == null) return Conflict("This battle is over.");
                b.status_id = 3;
                b.updated_at = DateTime.UtcNow;
                return Json(new Dictionary<string, object> { ["id"] = b.id, ["contribution"] = 0 });
            });
            // The client asks for "/api/user_stage_battles/own//{id}"; the middleware collapses the slashes.
            app.MapGet("/api/user_stage_battles/own/{id:int}", (HttpContext c) => {
                var b = s.SoloBattles.TryGetValue(RoutesAccount.Id(c), out var x) && x.user_id == Me(c).id ? x : null;
                return b == null ? Conflict("No such battle.") : Json(new Dictionary<string, object> { ["id"] = b.id, ["status_id"] = b.status_id });
            });
        }
    }

    public sealed partial class Store
    {
        public readonly Dictionary<int, SoloBattle> SoloBattles = new Dictionary<int, SoloBattle>();
        public readonly Dictionary<(int, int), int> BondExp = new Dictionary<(int, int), int>();          // (user, friend) -> bond exp
        public readonly HashSet<(int, int)> ClearedCharacterEvents = new HashSet<(int, int)>();         // (user, mst_stage_character_event_id)
        private int nextBattleId = 1;

        /// <summary>The X-Battle-Key: lowercase hex SHA-256 of the shared secret, the battle kind and the battle id.</summary>
        public string BattleKey(string kind, int id)
        {
            return Node.Sha256(Secret + kind + id.ToString(CultureInfo.InvariantCulture));
        }

        public SoloBattle OpenSolo(Account a, int id)
        {
            return SoloBattles.TryGetValue(id, out var b) && b.user_id == a.id && b.status_id == 1 ? b : null;
        }

        public int BondLevel(int userId, int friendId)
        {
            int exp = BondExp.TryGetValue((userId, friendId), out int e) ? e : 0;
            return Data.Rows("MstBondLevelUp").Where(r => r.I("need_exp") <= exp).Select(r => r.I("level")).DefaultIfEmpty(1).Max();
        }

        public bool CharacterEventCleared(Account a, JsonObject stage, int n)
        {
            int? id = stage.NI("mst_stage_character_event" + n + "_id");
            return id.HasValue && ClearedCharacterEvents.Contains((a.id, id.Value));
        }

        /// <summary>
        /// Starts a run of an open stage: checks the party, the helper and the event's key item,
        /// spends the stage's action points and deals each step a position group by its rate.
        /// </summary>
        public IResult StartSolo(Account a, Dictionary<string, Microsoft.Extensions.Primitives.StringValues> form)
        {
            int stageId = IntField(form, "mst_stage_id") ?? 0;
            var stage = OpenStages(a, false).Concat(OpenStages(a, true)).FirstOrDefault(x => x.I("id") == stageId);
            if (stage == null) return Conflict("This stage is not open.");
            int? partyId = IntField(form, "user_party_id");
            var party = partyId.HasValue ? a.parties.FirstOrDefault(p => p.id == partyId.Value) : a.parties.FirstOrDefault();
            if (party == null) return Conflict("No such party.");
            Account helper = null;
            if (IntField(form, "helper_user_id").HasValue) {
                helper = User(IntField(form, "helper_user_id").Value);
                if (helper == null || helper == a || Leader(helper)?.mst_character_id != IntField(form, "helper_mst_character_id")) return Conflict("The helper has changed.");
            }
            var ev = Data.Row("MstStageEvent", stage.I("mst_stage_event_id"));
            int keyItem = ev?.NI("mst_item_id") ?? 0, keys = ev?.I("item_count", 1) ?? 0;
            if (keyItem > 0 && (!a.items.TryGetValue(keyItem, out int have) || have < keys)) return Conflict("Not enough keys.");
            int ap = NowActionPoint(a), cost = stage.I("action_point");
            if (ap < cost) return Conflict("Not enough action points.");

            if (keyItem > 0) a.items[keyItem] -= keys;
            int minutes = Math.Max(1, Constants.I("action_point_recover_minute", 5));
            a.action_point_updated_at = SpentPointUpdatedAt(ap, a.action_point, a.action_point_updated_at, a.action_point_max, minutes);
            a.action_point = ap - cost;
            if (a.action_point >= a.action_point_max) a.action_point_updated_at = null;
            foreach (var old in SoloBattles.Values.Where(x => x.user_id == a.id && x.status_id == 1)) old.status_id = 3;

            var b = new SoloBattle { id = nextBattleId++, user_id = a.id, mst_stage_id = stageId, party = party, helper_user_id = helper?.id };
            if (helper != null) {
                var fp = Data.Rows("MstFriendPoint").FirstOrDefault(r => r.I("type_id") == 1);
                string key = (helper.mst_prefecture_id == a.mst_prefecture_id ? "same" : "diff") + "_prefecture_" + (a.friends.ContainsKey(helper.id) ? "" : "not_") + "friend_point";
                b.friend_point = fp.I(key);
            }
            var members = party.MemberIds.Select(id => a.Character(id ?? 0))
                .Where(m => m != null).Select(m => m.mst_character_id).ToList();
            if (helper != null) members.Add(Leader(helper).mst_character_id);
            var groups = new HashSet<int>(members.Select(m => MstCharacter(m).I("mst_character_group_id")));
            for (int n = 1; n <= 3; n++) {
                var ce = Data.Row("MstStageCharacterEvent", stage.I("mst_stage_character_event" + n + "_id"));
                if (ce != null && groups.Contains(ce.I("mst_character_group_id"))) b.events[n - 1] = ce.I("id");
            }
            DealSteps(stage, b);
            SoloBattles[b.id] = b;
            return Json(SoloJson(a, b));
        }

        private void DealSteps(JsonObject stage, SoloBattle b)
        {
            var box = Data.Obj("TreasureBox");
            var stepIds = Enumerable.Range(1, 10).Select(n => stage.NI("mst_stage_step" + n + "_id")).Where(x => x.HasValue).Select(x => x.Value).ToList();
            for (int n = 0; n < stepIds.Count; n++) {
                var choices = Data.Rows("MstStagePosition").Where(p => p.I("mst_stage_id") == stage.I("id") && p.I("mst_stage_step_id") == stepIds[n]).ToList();
                int total = choices.Sum(p => p.I("position_group_rate", 1)), pick = total > 0 ? Random.Next(total) : 0;
                var chosen = choices.FirstOrDefault(p => (pick -= p.I("position_group_rate", 1)) < 0);
                var rows = Data.Rows("MstStagePositionGroup").Where(g => chosen != null && g.I("position_group_id") == chosen.I("position_group_id"))
                    .OrderBy(g => g.I("position_seq")).ToList();
                int zeni = stage.I("zeni") / stepIds.Count + (n == stepIds.Count - 1 ? stage.I("zeni") % stepIds.Count : 0);
                var step = new Dictionary<string, object> { ["mst_treasure_box"] = null, ["zeni"] = zeni };
                var drops = new JsonObject[4];
                var enemies = rows.Where(g => g.NI("mst_character_enemy_id").HasValue).Take(4).ToList();
                for (int k = 0; k < 4; k++) {
                    var g = enemies.ElementAtOrDefault(k);
                    if (g != null && Random.NextDouble() < box.F(g.B("boss") ? "boss_drop_rate" : "drop_rate")) drops[k] = PickBox(box);
                    step["position" + (k + 1)] = g == null ? null : PositionJson(g, drops[k]);
                }
                step["gimmicks"] = rows.Where(g => g.NI("mst_gimmick_id").HasValue).Select(g => new Dictionary<string, object> {
                    ["mst_stage_position_group"] = new double[] { g.I("position_group_id"), g.I("mst_gimmick_id"), g.F("position_x"), g.F("position_y") },
                    ["mst_character_enemy"] = null, ["user1"] = null, ["user2"] = null, ["user3"] = null, ["user4"] = null,
                }).ToArray();
                b.steps.Add(step);
                b.drops.Add(drops);
            }
        }

        private JsonObject PickBox(JsonObject table)
        {
            var boxes = table["boxes"].AsArray().Select(x => x.AsObject()).ToList();
            int pick = Random.Next(Math.Max(1, boxes.Sum(x => x.I("weight", 1))));
            return boxes.FirstOrDefault(x => (pick -= x.I("weight", 1)) < 0);
        }

        /// <summary>The 19 columns of an MstCharacterEnemy row as the client unpacks it (PositionModelForEnemy, CreateMstCharacterEnemyFromFloatArray).</summary>
        public static object[] EnemyRow(JsonObject e)
        {
            return new object[] { e.I("id"), e.I("mst_prefecture_id"), e.I("mst_character_type_id"), e.I("mst_character_subtype_id"),
                e.I("part_id"), e.I("person_id"), e.S("name"), e.S("furigana"), e.I("image_id"), e.I("respawn_turn"), e.I("hp"), e.I("attack"),
                e.I("castle_attack"), e.I("defense"), e.I("move"), e.I("mst_character_leader_skill_id"), e.I("mst_character_special_skill_id"),
                e.I("mst_character_combo_skill_id"), e.F("move_coefficient") };
        }

        /// <summary>PositionModelForEnemy: the position group and the enemy as the number rows the client unpacks, and the drop for the player (user1).</summary>
        private Dictionary<string, object> PositionJson(JsonObject g, JsonObject drop)
        {
            var e = Data.Row("MstCharacterEnemy", g.I("mst_character_enemy_id"));
            return new Dictionary<string, object> {
                ["mst_stage_position_group"] = new double[] { g.I("position_group_id"), g.F("position_x"), g.F("position_y"), g.B("boss") ? 1 : 0,
                    g.B("leader") ? 1 : 0, g.B("ace") ? 1 : 0, g.I("part_id"), g.I("person_id"), g.I("buff_id"), g.I("debuff_id"), g.F("enemy_stun_castle_damage_hp_rate") },
                ["mst_character_enemy"] = EnemyRow(e),
                ["user1"] = drop == null ? null : new Dictionary<string, object> {
                    ["mst_treasure_box"] = new Dictionary<string, object> { ["id"] = drop.I("id"), ["image_id"] = drop.I("image_id") }, ["zeni"] = null },
                ["user2"] = null, ["user3"] = null, ["user4"] = null,
            };
        }

        /// <summary>UserStageBattlesModel.</summary>
        public Dictionary<string, object> SoloJson(Account a, SoloBattle b)
        {
            var steps = new Dictionary<string, object>();
            for (int n = 0; n < b.steps.Count; n++) steps["step" + (n + 1)] = b.steps[n];
            return new Dictionary<string, object> {
                ["id"] = b.id, ["user_stage_id"] = b.mst_stage_id, ["mst_stage_id"] = b.mst_stage_id, ["steps"] = steps,
                ["cleared"] = a.clearedStages.Contains(b.mst_stage_id), ["friend_point"] = b.helper_user_id.HasValue ? b.friend_point : (int?)null,
                ["mst_stage_character_event1_id"] = b.events[0], ["mst_stage_character_event2_id"] = b.events[1], ["mst_stage_character_event3_id"] = b.events[2],
                ["created_at"] = Time(b.created_at), ["updated_at"] = Time(b.updated_at),
            };
        }

        /// <summary>UserStatus, the before and after of a result.</summary>
        private Dictionary<string, object> StatusJson(Account a, int? fameDifficulty)
        {
            return new Dictionary<string, object> {
                ["zeni"] = a.zeni, ["exp"] = a.exp, ["level"] = a.level, ["action_point_max"] = a.action_point_max, ["cost_max"] = a.cost_max,
                ["friend_max"] = a.friend_max, ["contribution_point"] = a.contribution,
                ["max_fame_point"] = fameDifficulty.HasValue && a.famePoints.TryGetValue(fameDifficulty.Value, out int best) ? best : 0,
                ["total_fame_degree"] = a.famePoints.Values.Sum(),
            };
        }

        /// <summary>Adds user experience; each level reached by MstUserLevelUp raises the maxima by its row and refills the action points.</summary>
        public void GainUserExp(Account a, int exp)
        {
            var table = Data.Rows("MstUserLevelUp").OrderBy(r => r.I("level")).ToList();
            a.exp = Math.Min(a.exp + exp, table.Count == 0 ? int.MaxValue : table.Last().I("need_exp"));
            foreach (var r in table.Where(r => r.I("level") > a.level && r.I("need_exp") <= a.exp)) {
                a.level = r.I("level");
                a.action_point_max += r.I("action_point_up"); a.cost_max += r.I("cost_up"); a.friend_max += r.I("friend_up"); a.castle_hp_max += r.I("castle_hp_up");
                a.action_point = Math.Max(NowActionPoint(a), a.action_point_max);
                a.action_point_updated_at = null;
            }
        }

        /// <summary>
        /// A cleared run: the steps' zeni and the boxes the report says dropped, experience for the
        /// user and the party, special skill level ups, contribution, the helper's friend points and
        /// bond, first-clear, area-complete and character event rewards, and the fame points.
        /// </summary>
        public Dictionary<string, object> EndSolo(Account a, SoloBattle b, JsonObject report)
        {
            var stage = Data.Row("MstStage", b.mst_stage_id);
            int? fame = stage.NI("mst_fame_difficulty_id");
            var before = StatusJson(a, fame);
            b.status_id = 2;
            b.updated_at = DateTime.UtcNow;

            var steps = new Dictionary<string, object>();
            int zeni = 0;
            for (int n = 0; n < b.steps.Count; n++) {
                var stepReport = report["steps"]?[("step" + (n + 1))] as JsonObject;
                var step = new Dictionary<string, object> { ["treasure_box_reward"] = null, ["zeni"] = (int)b.steps[n]["zeni"], ["gimmicks"] = null };
                zeni += (int)b.steps[n]["zeni"];
                for (int k = 0; k < 4; k++) {
                    var box = b.drops[n][k];
                    bool dropped = stepReport != null && stepReport.B("position" + (k + 1));
                    step["position" + (k + 1)] = box == null || !dropped ? null : new Dictionary<string, object> { ["zeni"] = 0, ["treasure_box_reward"] = OpenBox(a, box) };
                }
                steps["step" + (n + 1)] = step;
            }
            a.zeni = Math.Min(ZeniMax(), a.zeni + zeni);

            GainUserExp(a, stage.I("exp"));
            var levelUps = new List<Dictionary<string, object>>();
            foreach (var c in b.party.MemberIds.Select(id => a.Character(id ?? 0)).Where(c => c != null)) {
                GainExp(c, stage.I("exp"));
                int skill = MstCharacter(c.mst_character_id).I("mst_character_special_skill_id");
                int max = Data.Rows("MstCharacterSpecialSkillLevel").Where(r => r.I("mst_character_special_skill_id") == skill).Select(r => r.I("level")).DefaultIfEmpty(1).Max();
                if (c.special_skill_level < max && Random.NextDouble() < stage.F("special_skill_level_up_rate")) {
                    levelUps.Add(new Dictionary<string, object> { ["user_character_id"] = c.id, ["before_special_skill_level"] = c.special_skill_level, ["after_special_skill_level"] = c.special_skill_level + 1 });
                    c.special_skill_level++;
                }
            }
            a.contribution += stage.I("contribution");
            a.friend_point = Math.Min(FriendPointMax(), a.friend_point + b.friend_point);

            var beforeBonds = new List<Dictionary<string, object>>();
            var afterBonds = new List<Dictionary<string, object>>();
            if (b.helper_user_id.HasValue && a.friends.ContainsKey(b.helper_user_id.Value)) {
                var key = (a.id, b.helper_user_id.Value);
                Func<Dictionary<string, object>> bond = () => new Dictionary<string, object> {
                    ["friend_user_id"] = key.Item2, ["bond_exp"] = BondExp.TryGetValue(key, out int e) ? e : 0, ["bond_level"] = BondLevel(a.id, key.Item2) };
                beforeBonds.Add(bond());
                BondExp[key] = (BondExp.TryGetValue(key, out int old) ? old : 0) + stage.I("bond_exp");
                afterBonds.Add(bond());
            }

            object firstClear = null, areaComplete = null;
            if (a.clearedStages.Add(stage.I("id"))) {
                firstClear = GrantAll(a, Data.Rows("MstStageFirstClearReward").Where(r => r.I("mst_stage_id") == stage.I("id")));
                int? area = stage.NI("mst_stage_area_id");
                if (area.HasValue && Data.Rows("MstStage").Where(x => x.NI("mst_stage_area_id") == area).All(x => a.clearedStages.Contains(x.I("id"))))
                    areaComplete = GrantAll(a, Data.Rows("MstStageAreaCompleteReward").Where(r => r.I("mst_stage_area_id") == area.Value));
            }
            var eventRewards = new object[3];
            for (int n = 0; n < 3; n++) {
                if (!b.events[n].HasValue || !ClearedCharacterEvents.Add((a.id, b.events[n].Value))) continue;
                eventRewards[n] = GrantAll(a, Data.Rows("MstStageCharacterEventReward").Where(r => r.I("mst_stage_character_event_id") == b.events[n].Value)
                    .Select(r => { var x = r.DeepClone().AsObject(); x["mst_stage_id"] = stage.I("id"); return x; }));
            }

            int? fameReward = null;
            if (fame.HasValue) {
                int old = a.famePoints.TryGetValue(fame.Value, out int best) ? best : 0, now = Math.Max(old, report.I("fame_point"));
                a.famePoints[fame.Value] = now;
                var reached = Data.Rows("FamePointReward").Where(r => r.I("mst_fame_difficulty_id") == fame.Value && r.I("point") > old && r.I("point") <= now).ToList();
                foreach (var r in reached) Grant(a, r);
                if (reached.Count > 0) fameReward = reached.Max(r => r.I("point"));
            }

            return new Dictionary<string, object> {
                ["id"] = b.id, ["steps"] = steps, ["stage_first_clear_rewards"] = firstClear, ["area_complete_rewards"] = areaComplete,
                ["character_event1_rewards"] = eventRewards[0], ["character_event2_rewards"] = eventRewards[1], ["character_event3_rewards"] = eventRewards[2],
                ["character_event_complete_rewards"] = null, ["friend_point"] = b.friend_point,
                ["before_user_status"] = before, ["after_user_status"] = StatusJson(a, fame),
                ["before_bonds_status"] = beforeBonds, ["after_bonds_status"] = afterBonds,
                ["fame_point_reward_point"] = fameReward, ["special_skill_level_ups"] = levelUps,
            };
        }

        /// <summary>Gives every reward row and answers the rows as they are (MstStageFirstClearReward / MstStageAreaCompleteReward).</summary>
        private JsonObject[] GrantAll(Account a, IEnumerable<JsonObject> rows)
        {
            var list = rows.ToArray();
            foreach (var r in list) Grant(a, r);
            return list;
        }

        /// <summary>TreasureBoxRewardModel: gives what the box holds.</summary>
        private Dictionary<string, object> OpenBox(Account a, JsonObject box)
        {
            var got = Grant(a, box);
            var character = (got["user_characters"] as Dictionary<string, object>[])?.FirstOrDefault();
            return new Dictionary<string, object> {
                ["image_id"] = box.I("image_id"), ["mst_item_id"] = box.I("mst_item_id"), ["item_count"] = (int?)got["item_count"] ?? 0,
                ["zeni"] = (int?)got["zeni"] ?? 0, ["user_character_id"] = character?["user_character_id"], ["mst_character_id"] = box.I("mst_character_id"),
                ["new_character"] = character != null && (bool)character["new_character"], ["soul_resonance"] = character?["soul_resonance"],
            };
        }
    }
}
