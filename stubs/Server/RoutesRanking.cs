// Stand-in for the game's server: rankings (ring, prefecture, contribution, fame, character training), their rewards, fame point rewards and the forum topics.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static GameServerStub.Store;

namespace GameServerStub
{
    public static class RoutesRanking
    {
        private const int PageSize = 10;

        /// <summary>One page of rows and, last, the trailer row holding max_rank that GetRankingData drops; with no page asked, the page holding the player.</summary>
        private static IResult Page<T>(HttpContext c, List<T> rows, Func<T, int, Dictionary<string, object>> shape)
        {
            int page = Math.Max(1, IntField(Form(c), "page") ?? rows.FindIndex(r => ReferenceEquals(r, Me(c))) / PageSize + 1);
            var answer = rows.Select((r, i) => shape(r, i + 1)).Skip((page - 1) * PageSize).Take(PageSize).Cast<object>().ToList();
            answer.Add(new Dictionary<string, object> { ["max_rank"] = rows.Count });
            return Json(answer);
        }

        public static void Map(WebApplication app, Store s)
        {
            app.MapGet("/api/ranking_ring_ranks", (HttpContext c) => Page(c, s.Players().OrderByDescending(a => a.ring_rank_point).ToList(), s.RingRow));
            app.MapGet("/api/ranking_ring_ranks/friend", (HttpContext c) => {
                var me = Me(c);
                var rows = s.Players().Where(a => a == me || me.friends.ContainsKey(a.id)).OrderByDescending(a => a.ring_rank_point).ToList();
                return Page(c, rows, s.RingRow);
            });
            app.MapGet("/api/ranking_prefectures", (HttpContext c) => {
                int? pref = IntField(Form(c), "mst_prefecture_id");
                if (pref.HasValue) return Json(s.PrefectureJson(pref.Value));
                var ids = s.Data.Rows("MstPrefecture").Select(p => p.I("id")).ToList();
                var scores = ids.Select(s.PrefectureScore).ToList();
                return Json(ids.Select((id, i) => s.PrefectureJson(id, scores[i], scores)).OrderBy(p => p["rank"]));
            });
            app.MapGet("/api/ranking_contributions", (HttpContext c) => {
                var me = Me(c);
                var rows = s.Players().Where(a => a.mst_prefecture_id == me.mst_prefecture_id).OrderByDescending(a => a.contribution).ToList();
                return Page(c, rows, (a, rank) => new Dictionary<string, object> {
                    ["id"] = a.id, ["rank"] = rank, ["user_id"] = a.id, ["score"] = a.contribution, ["name"] = a.name, ["code"] = a.code,
                    ["mst_character_id"] = s.Leader(a)?.mst_character_id, ["max_rank"] = null });
            });
            app.MapGet("/api/ranking_prefecture_rewards", () => Json(s.Data.Rows("RankingReward").Where(r => r.I("mst_prefecture_id") == 0)));
            app.MapGet("/api/ranking_contribution_rewards", (HttpContext c) => {
                int pref = IntField(Form(c), "mst_prefecture_id") ?? 0;
                return Json(s.Data.Rows("RankingReward").Where(r => pref != 0 && r.I("mst_prefecture_id") == pref));
            });
            app.MapGet("/api/ranking_fames", (HttpContext c) => {
                var rows = s.Players().Where(a => a.famePoints.Count > 0).OrderByDescending(a => a.famePoints.Values.Sum()).ToList();
                return Page(c, rows, (a, rank) => new Dictionary<string, object> {
                    ["id"] = a.id, ["rank"] = rank, ["user_id"] = a.id, ["score"] = a.famePoints.Values.Sum(), ["name"] = a.name, ["code"] = a.code,
                    ["mst_prefecture_id"] = a.mst_prefecture_id ?? 1, ["mst_character_id"] = s.Leader(a)?.mst_character_id ?? 0, ["max_rank"] = null });
            });
            // A page of rows (or, without a page, the top three and the player's own row), then the player's own row
            // with max_rank last; the own row has rank 0 when the player is not ranked.
            app.MapGet("/api/ranking_characters", (HttpContext c) => {
                var me = Me(c);
                int mst = IntField(Form(c), "mst_character_id") ?? 0;
                int? page = IntField(Form(c), "page");
                var rows = s.TrainingRanking(mst);
                var all = rows.Select((r, i) => s.TrainingJson(r, i + 1, rows.Count)).ToList();
                var own = all.FirstOrDefault(r => (int)r["user_id"] == me.id) ?? new Dictionary<string, object> {
                    ["rank"] = 0, ["score"] = 0, ["user_id"] = me.id, ["name"] = me.name, ["code"] = me.code, ["mst_character_id"] = mst, ["max_rank"] = rows.Count };
                var answer = page.HasValue ? all.Skip((Math.Max(1, page.Value) - 1) * PageSize).Take(PageSize).ToList() : all.Take(3).Append(own).ToList();
                answer.Add(own);
                return Json(answer);
            });
            app.MapGet("/api/users/own/fame_point_rewards", (HttpContext c) => {
                var me = Me(c);
                int difficulty = IntField(Form(c), "mst_fame_difficulty_id") ?? 1;
                if (s.Data.Row("MstFameDifficulty", difficulty) == null) return Conflict("No such difficulty.");
                return Json(new Dictionary<string, object> {
                    ["id"] = difficulty, ["max_fame_point"] = me.famePoints.TryGetValue(difficulty, out int best) ? best : 0,
                    ["rewards"] = s.Data.Rows("FamePointReward").Where(r => r.I("mst_fame_difficulty_id") == difficulty).Select(r => {
                        var d = RewardJson(r); d["point"] = r.I("point"); return d; }),
                });
            });
            // The client asks for "/api/users/own/forum_topics//": the best trained character of the player's prefecture, then its most used ones.
            app.MapGet("/api/users/own/forum_topics", (HttpContext c) => {
                int? pref = Me(c).mst_prefecture_id;
                var top = s.Data.Rows("MstCharacter").Select(m => s.TrainingRanking(m.I("id")).FirstOrDefault(t => t.account.mst_prefecture_id == pref)).Where(t => t.account != null)
                    .OrderByDescending(t => t.score).FirstOrDefault();
                var used = s.Players().Where(a => a.mst_prefecture_id == pref).Select(s.Leader).Where(l => l != null).GroupBy(l => l.mst_character_id).OrderByDescending(g => g.Count())
                    .Select((g, i) => new Dictionary<string, object> { ["rank"] = i + 1, ["mst_character_id"] = g.Key });
                var topic = top.account == null ? null : s.TrainingJson(top, 1, 1);
                return Json(new[] { new Dictionary<string, object> { ["id"] = 1, ["character_ranking_topic"] = topic },
                    new Dictionary<string, object> { ["id"] = 2, ["character_active_rate_topic"] = used } });
            });
        }
    }

    public sealed partial class Store
    {
        /// <summary>Players who have finished the main tutorial (the seeded ones and those who signed up).</summary>
        public IEnumerable<Account> Players() { return Accounts.Values.Where(a => a.tutorial_status_id >= 40); }

        public Dictionary<string, object> RingRow(Account a, int rank)
        {
            var leader = Leader(a);
            return new Dictionary<string, object> {
                ["id"] = a.id, ["rank"] = rank, ["user_id"] = a.id, ["score"] = a.ring_rank_point, ["name"] = a.name, ["code"] = a.code,
                ["level"] = a.level, ["ring_rank"] = a.ring_rank, ["mst_prefecture_id"] = a.mst_prefecture_id ?? 1,
                ["mst_character_id"] = leader?.mst_character_id ?? 0, ["character_level"] = leader?.level ?? 0, ["max_rank"] = null,
            };
        }

        /// <summary>A prefecture's score is the contribution of its players.</summary>
        public int PrefectureScore(int pref) { return Players().Where(a => a.mst_prefecture_id == pref).Sum(a => a.contribution); }

        public int PrefectureRank(int pref) { return PrefectureRank(PrefectureScore(pref), PrefectureScores()); }

        /// <summary>Every MstPrefecture row's score, in table order.</summary>
        private List<int> PrefectureScores() { return Data.Rows("MstPrefecture").Select(p => PrefectureScore(p.I("id"))).ToList(); }

        /// <summary>1 + the number of prefectures scoring more.</summary>
        private static int PrefectureRank(int score, List<int> scores) { return 1 + scores.Count(x => x > score); }

        public Dictionary<string, object> PrefectureJson(int pref) { return PrefectureJson(pref, PrefectureScore(pref), PrefectureScores()); }

        /// <summary>A prefecture's ranking row from its score and every prefecture's (PrefectureScores).</summary>
        public Dictionary<string, object> PrefectureJson(int pref, int score, List<int> scores)
        {
            return new Dictionary<string, object> { ["id"] = pref, ["rank"] = PrefectureRank(score, scores), ["mst_prefecture_id"] = pref, ["score"] = score, ["change"] = 0 };
        }

        public int? ContributionRank(Account a)
        {
            if (!a.mst_prefecture_id.HasValue || a.tutorial_status_id < 40) return null;
            return 1 + Players().Count(o => o.mst_prefecture_id == a.mst_prefecture_id && o.contribution > a.contribution);
        }

        /// <summary>Character training: each player's best copy of the character, scored by its stats.</summary>
        public List<(Account account, UserCharacter character, int score)> TrainingRanking(int mstCharacterId)
        {
            var k = Constants;
            return Players().Select(a => a.characters.Where(c => c.mst_character_id == mstCharacterId).Select(c => {
                    var j = CharacterJson(c);
                    double score = (int)j["hp"] * k.F("ranking_character_hp_rate") + (int)j["attack"] * k.F("ranking_character_attack_rate")
                        + (int)j["castle_attack"] * k.F("ranking_character_castle_attack_rate") + (int)j["defense"] * k.F("ranking_character_defense_rate")
                        + (int)j["move"] * k.F("ranking_character_move_rate");
                    return (account: a, character: c, score: (int)score);
                }).OrderByDescending(t => t.score).FirstOrDefault())
                .Where(t => t.account != null).OrderByDescending(t => t.score).ToList();
        }

        public Dictionary<string, object> TrainingJson((Account account, UserCharacter character, int score) t, int rank, int maxRank)
        {
            return new Dictionary<string, object> {
                ["id"] = t.character.id, ["rank"] = rank, ["score"] = t.score, ["user_id"] = t.account.id, ["name"] = t.account.name,
                ["mst_prefecture_id"] = (t.account.mst_prefecture_id ?? 1).ToString(), ["mst_character_id"] = t.character.mst_character_id,
                ["user_character"] = CharacterJson(t.character), ["max_rank"] = maxRank, ["code"] = t.account.code,
            };
        }
    }
}
