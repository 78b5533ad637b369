// Stand-in for the game's server: the answers in the shapes the client's model classes read, and the rules that change an account.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStub
{
    public sealed partial class Store
    {
        // ---- user ----

        /// <summary>The MstConstant row.</summary>
        public JsonObject Constants { get { return Data.Rows("MstConstant").First(); } }

        public int NowActionPoint(Account a) { return NowPoint(a.action_point, a.action_point_updated_at, a.action_point_max, "action_point_recover_minute", 5); }

        public int NowBattlePoint(Account a) { return NowPoint(a.battle_point, a.battle_point_updated_at, a.battle_point_max, "battle_point_recover_minute", 20); }

        /// <summary>A recovering point now: the stored point plus one per recovery interval since it was last spent, up to its maximum.</summary>
        private int NowPoint(int point, DateTime? updatedAt, int max, string minuteKey, int defaultMinutes)
        {
            if (!updatedAt.HasValue) return point;
            int minutes = Math.Max(1, Constants.I(minuteKey, defaultMinutes));
            int recovered = (int)((DateTime.UtcNow - updatedAt.Value).TotalMinutes / minutes);
            return Math.Min(point + recovered, max);
        }

        /// <summary>
        /// The updated_at of a recovering point about to be spent (current: its value now, stored: the stored one): recovery starts
        /// now when it was full or not recovering, otherwise it moves on by the points recovered so far (the interval under way is kept).
        /// </summary>
        private static DateTime SpentPointUpdatedAt(int current, int stored, DateTime? updatedAt, int max, int minutes)
        {
            return current >= max || !updatedAt.HasValue ? DateTime.UtcNow : updatedAt.Value.AddMinutes((current - stored) * minutes);
        }

        public string RankName(int rank) { return "Rank " + rank; }

        /// <summary>UserModel: its plain fields (the client fills characters, parties and items from their own calls).</summary>
        public Dictionary<string, object> UserJson(Account a)
        {
            return new Dictionary<string, object> {
                ["id"] = a.id, ["code"] = a.code, ["name"] = a.name, ["level"] = a.level, ["exp"] = a.exp,
                ["action_point"] = a.action_point, ["action_point_updated_at"] = Time(a.action_point_updated_at), ["action_point_max"] = a.action_point_max,
                ["battle_point"] = a.battle_point, ["battle_point_updated_at"] = Time(a.battle_point_updated_at), ["battle_point_max"] = a.battle_point_max,
                ["friend_max"] = a.friend_max, ["cost_max"] = a.cost_max, ["castle_hp_max"] = a.castle_hp_max, ["zeni"] = a.zeni,
                ["diamond"] = a.diamond, ["free_diamond"] = a.free_diamond, ["friend_point"] = a.friend_point, ["character_max"] = a.character_max,
                ["contribution"] = a.contribution, ["contribution_ranking"] = ContributionRank(a), ["comment"] = a.comment,
                ["mst_prefecture_id"] = a.mst_prefecture_id, ["ring_rank"] = a.ring_rank, ["ring_rank_point"] = a.ring_rank_point,
                ["rankName"] = RankName(a.ring_rank), ["ring_victory_count"] = a.ring_victory_count, ["logged_in_at"] = Time(a.logged_in_at),
                ["mst_login_id"] = a.mst_login_id, ["campaign_logged_in_at"] = Time(a.campaign_logged_in_at), ["mst_campaign_login_id"] = a.mst_campaign_login_id,
                ["tutorial_status_id"] = a.tutorial_status_id, ["tutorial_position_status"] = a.tutorial_position_status,
                ["tutorial_party_status"] = a.tutorial_party_status, ["tutorial_composition_status"] = a.tutorial_composition_status,
                ["tutorial_evolution_status"] = a.tutorial_evolution_status,
            };
        }

        // ---- characters ----

        public JsonObject MstCharacter(int id) { return Data.Row("MstCharacter", id); }

        private int Stat(JsonObject mst, string key, int level) { int b = mst.I(key); return b + b * (level - 1) / 10; }

        public Dictionary<string, object> CharacterJson(UserCharacter c)
        {
            var mst = MstCharacter(c.mst_character_id);
            return new Dictionary<string, object> {
                ["id"] = c.id, ["user_id"] = c.user_id, ["mst_character_id"] = c.mst_character_id, ["level"] = c.level,
                ["level_max_plus"] = c.level_max_plus, ["exp"] = c.exp, ["hp"] = Stat(mst, "hp_base", c.level), ["hp_plus"] = 0,
                ["attack"] = Stat(mst, "attack_base", c.level), ["attack_plus"] = 0, ["castle_attack"] = Stat(mst, "castle_attack_base", c.level),
                ["castle_attack_plus"] = 0, ["defense"] = Stat(mst, "defense_base", c.level), ["defense_plus"] = 0,
                ["move"] = mst.I("move_base"), ["move_plus"] = 0, ["special_skill_level"] = c.special_skill_level, ["locked"] = c.locked,
                ["created_at"] = Time(c.created_at), ["updated_at"] = Time(c.updated_at),
            };
        }

        /// <summary>The 20 columns of UserCharacterModel.ParseMyPageUserCharacterModel / ParseMyPageFriendLeaderModel.</summary>
        public object[] CharacterRow(UserCharacter c) { return CharacterJson(c).Values.ToArray(); }

        public UserCharacter Leader(Account a)
        {
            var party = a.parties.FirstOrDefault();
            if (party == null) return a.characters.FirstOrDefault();
            int? id = party.leader_number == 2 ? party.user_character2_id : party.leader_number == 3 ? party.user_character3_id : party.user_character1_id;
            return a.Character(id ?? 0) ?? a.Character(party.user_character1_id ?? 0) ?? a.characters.FirstOrDefault();
        }

        public UserCharacter AddCharacter(Account a, int mstCharacterId, out bool isNew, int level = 1)
        {
            var c = new UserCharacter { id = nextCharacterId++, user_id = a.id, mst_character_id = mstCharacterId, level = Math.Max(1, level) };
            c.exp = LevelTable(mstCharacterId).Where(r => r.I("level") == c.level).Select(r => r.I("need_exp")).FirstOrDefault();
            a.characters.Add(c);
            isNew = !a.books.TryGetValue(mstCharacterId, out int status) || status != 2;
            a.books[mstCharacterId] = 2;
            return c;
        }

        public IEnumerable<JsonObject> LevelTable(int mstCharacterId)
        {
            var group = Data.Row("MstCharacterGroup", MstCharacter(mstCharacterId).I("mst_character_group_id"));
            int levelGroup = group.I("level_up_group_id");
            return Data.Rows("MstCharacterLevelUp").Where(r => r.I("group_id") == levelGroup).OrderBy(r => r.I("level"));
        }

        /// <summary>Adds experience and raises the level by the character's level table, up to its maximum.</summary>
        public void GainExp(UserCharacter c, int exp)
        {
            int max = MstCharacter(c.mst_character_id).I("level_max", 1) + c.level_max_plus;
            var table = LevelTable(c.mst_character_id).Where(r => r.I("level") <= max).ToList();
            int cap = table.Count == 0 ? c.exp : table.Last().I("need_exp");
            c.exp = Math.Min(c.exp + exp, cap);
            foreach (var r in table) if (r.I("need_exp") <= c.exp) c.level = Math.Max(c.level, r.I("level"));
            c.updated_at = DateTime.UtcNow;
        }

        public bool InParty(Account a, int userCharacterId)
        {
            return a.parties.Any(p => p.MemberIds.Contains(userCharacterId));
        }

        // ---- parties, items, stages ----

        public Dictionary<string, object> PartyJson(Party p)
        {
            return new Dictionary<string, object> {
                ["id"] = p.id, ["user_id"] = p.user_id, ["party_number"] = p.party_number, ["leader_number"] = p.leader_number,
                ["user_character1_id"] = p.user_character1_id, ["user_character2_id"] = p.user_character2_id, ["user_character3_id"] = p.user_character3_id,
                ["character1_position_x"] = p.character1_position_x, ["character1_position_y"] = p.character1_position_y,
                ["character2_position_x"] = p.character2_position_x, ["character2_position_y"] = p.character2_position_y,
                ["character3_position_x"] = p.character3_position_x, ["character3_position_y"] = p.character3_position_y,
                ["helper_character_position_x"] = p.helper_character_position_x, ["helper_character_position_y"] = p.helper_character_position_y,
                ["created_at"] = Time(p.created_at), ["updated_at"] = Time(p.updated_at),
            };
        }

        public object[] PartyRow(Party p) { return PartyJson(p).Values.ToArray(); }

        public IEnumerable<Dictionary<string, object>> ItemsJson(Account a)
        {
            return a.items.Where(kv => kv.Value > 0).Select(kv => new Dictionary<string, object> {
                ["id"] = kv.Key, ["user_id"] = a.id, ["mst_item_id"] = kv.Key, ["item_count"] = kv.Value,
                ["created_at"] = Time(a.created_at), ["updated_at"] = Time(DateTime.UtcNow),
            });
        }

        /// <summary>Story stages open to the account: those without a previous stage, or whose previous stage is cleared.</summary>
        public IEnumerable<JsonObject> OpenStages(Account a, bool events)
        {
            var activeEvents = new HashSet<int>(Data.Active("MstStageEvent").Select(e => e.I("id")));
            return Data.Rows("MstStage").Where(s => events
                ? s.NI("mst_stage_event_id").HasValue && activeEvents.Contains(s.I("mst_stage_event_id"))
                : s.NI("mst_stage_area_id").HasValue && (!s.NI("mst_stage_id").HasValue || a.clearedStages.Contains(s.I("mst_stage_id"))));
        }

        public Dictionary<string, object> StageJson(Account a, JsonObject s)
        {
            bool cleared = a.clearedStages.Contains(s.I("id"));
            return new Dictionary<string, object> {
                ["mst_stage_id"] = s.I("id"), ["new"] = !cleared, ["cleared"] = cleared, ["character_event1_cleared"] = CharacterEventCleared(a, s, 1),
                ["character_event2_cleared"] = CharacterEventCleared(a, s, 2), ["character_event3_cleared"] = CharacterEventCleared(a, s, 3), ["campaign_action_point"] = null,
                ["special_skill_campaign"] = false, ["day_of_week_campaign"] = false,
            };
        }

        // ---- other users as the client shows them ----

        public Dictionary<string, object> FriendJson(Account me, Account other, int? requestId = null)
        {
            var leader = Leader(other);
            var d = new Dictionary<string, object>();
            if (requestId.HasValue) d["id"] = requestId.Value;
            d["user_id"] = other.id; d["code"] = other.code; d["mst_prefecture_id"] = other.mst_prefecture_id ?? 1; d["level"] = other.level;
            d["name"] = other.name; d["ring_rank"] = other.ring_rank;
            d["leader_character"] = leader == null ? null : CharacterJson(leader);
            d["logined_at"] = Time(other.logged_in_at ?? other.created_at);
            d["created_at"] = Time(me.friends.TryGetValue(other.id, out var since) ? since : other.created_at);
            if (!requestId.HasValue) d["bond_level"] = BondLevel(me.id, other.id);
            return d;
        }

        /// <summary>ParseMyPageFriendModel: user id, code, prefecture, level, name, ring rank, leader row, login, created, bond level.</summary>
        public object[] FriendRow(Account me, Account other) { return FriendValues(FriendJson(me, other)); }

        /// <summary>ParseMyPageFriendRequestModel: the request id, then the other user's friend row without the bond level.</summary>
        public object[] RequestRow(Account me, FriendRequest r) { return FriendValues(RequestJson(me, r)); }

        /// <summary>A FriendJson/RequestJson answer's values in order, the leader's as its CharacterRow.</summary>
        private static object[] FriendValues(Dictionary<string, object> d)
        {
            if (d["leader_character"] is Dictionary<string, object> leader) d["leader_character"] = leader.Values.ToArray();
            return d.Values.ToArray();
        }

        public Dictionary<string, object> RequestJson(Account me, FriendRequest r)
        {
            var d = FriendJson(me, User(r.from_user_id == me.id ? r.to_user_id : r.from_user_id), r.id);
            d["created_at"] = Time(r.created_at);
            return d;
        }

        // ---- spending and rewards ----

        /// <summary>Takes diamonds, the free ones first; false when there are not enough.</summary>
        public bool SpendDiamonds(Account a, int count)
        {
            if (a.free_diamond + a.diamond < count) return false;
            int free = Math.Min(a.free_diamond, count);
            a.free_diamond -= free;
            a.diamond -= count - free;
            return true;
        }

        public int ZeniMax() { return Constants.I("zeni_max", int.MaxValue); }
        public int FriendPointMax() { return Constants.I("friend_point_max", int.MaxValue); }

        /// <summary>
        /// Gives a reward row (mst_character_id + character_level, mst_item_id + count, zeni, diamond,
        /// friend_point) and answers it as UserRewardReceiveModel.
        /// </summary>
        public Dictionary<string, object> Grant(Account a, JsonObject reward)
        {
            var result = new Dictionary<string, object> {
                ["mst_item_id"] = null, ["item_count"] = null, ["free_diamond"] = null, ["zeni"] = null, ["friend_point"] = null, ["user_characters"] = null,
            };
            if (reward == null) return result;
            int? mstCharacterId = reward.NI("mst_character_id");
            if (mstCharacterId.HasValue) {
                bool isNew = false;
                var resonance = Resonate(a, mstCharacterId.Value);
                var c = resonance == null ? AddCharacter(a, mstCharacterId.Value, out isNew, reward.I("character_level", 1)) : a.Character((int)resonance["user_character_id"]);
                result["user_characters"] = new[] { new Dictionary<string, object> {
                    ["user_character_id"] = c.id, ["mst_character_id"] = mstCharacterId.Value, ["new_character"] = isNew, ["soul_resonance"] = resonance } };
            }
            int? mstItemId = reward.NI("mst_item_id");
            if (mstItemId.HasValue) {
                int count = reward.I("count", 1);
                int max = Data.Row("MstItem", mstItemId.Value).I("count_max", int.MaxValue);
                a.items[mstItemId.Value] = Math.Min(max, (a.items.TryGetValue(mstItemId.Value, out int have) ? have : 0) + count);
                result["mst_item_id"] = mstItemId; result["item_count"] = count;
            }
            if (reward.NI("zeni").HasValue) { a.zeni = Math.Min(ZeniMax(), a.zeni + reward.I("zeni")); result["zeni"] = reward.I("zeni"); }
            if (reward.NI("diamond").HasValue) { a.free_diamond += reward.I("diamond"); result["free_diamond"] = reward.I("diamond"); }
            if (reward.NI("friend_point").HasValue) {
                a.friend_point = Math.Min(FriendPointMax(), a.friend_point + reward.I("friend_point"));
                result["friend_point"] = reward.I("friend_point");
            }
            return result;
        }

        /// <summary>The seven reward columns of MissionReward.ParseMyPageMissionRewardModel.</summary>
        public static object[] RewardRow(JsonObject r)
        {
            return new object[] { r.NI("mst_character_id"), r.NI("mst_item_id"), r.NI("character_level"), r.NI("count"), r.NI("zeni"), r.NI("diamond"), r.NI("friend_point") };
        }

        public static Dictionary<string, object> RewardJson(JsonObject r)
        {
            return new Dictionary<string, object> {
                ["mst_character_id"] = r.NI("mst_character_id"), ["mst_item_id"] = r.NI("mst_item_id"), ["character_level"] = r.NI("character_level"),
                ["count"] = r.NI("count"), ["zeni"] = r.NI("zeni"), ["diamond"] = r.NI("diamond"), ["friend_point"] = r.NI("friend_point"),
            };
        }
    }
}
