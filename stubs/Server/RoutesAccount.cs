// Stand-in for the game's server: sign-in, the user, the tutorial, the daily login, characters, parties and items.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static GameServerStub.Store;

namespace GameServerStub
{
    public static class RoutesAccount
    {
        public static int Id(HttpContext c, string key = "id") { return int.Parse((string)c.Request.RouteValues[key]); }

        public static void Map(WebApplication app, Store s)
        {
            // ---- sign-in ----
            app.MapPost("/api/authentications", (HttpContext c) => {
                string vendor = Field(Form(c), "vendor_id");
                if (string.IsNullOrEmpty(vendor)) vendor = c.Request.Headers["X-Vendor-Id"].ToString();
                if (string.IsNullOrEmpty(vendor)) return Results.Json(new { error = new { message = "vendor_id is missing" } }, statusCode: 401);
                return Json(new { token = s.SignIn(vendor) });
            });

            // ---- the user ----
            app.MapGet("/api/users/own", (HttpContext c) => Json(s.UserJson(Me(c))));
            app.MapPut("/api/users/own", (HttpContext c) => {
                var me = Me(c);
                me.comment = Field(Form(c), "comment") ?? me.comment;
                return Json(s.UserJson(me));
            });
            app.MapMethods("/api/users", new[] { "PATCH" }, (HttpContext c) => {
                string name = Field(Form(c), "name");
                if (string.IsNullOrEmpty(name)) return Conflict("The name is empty.");
                Me(c).name = name;
                return Json(s.UserJson(Me(c)));
            });
            app.MapGet("/api/users", (HttpContext c) => {
                var other = s.ByCode(Field(Form(c), "code") ?? "");
                if (other == null || other.tutorial_status_id < 40) return Conflict("No user has this code.");
                var user = s.UserJson(other);
                var leader = s.Leader(other);
                user["leader_character"] = leader == null ? null : s.CharacterJson(leader);
                return Json(user);
            });
            app.MapPut("/api/users/own/extend_character_max", (HttpContext c) => {
                var me = Me(c);
                var k = s.Constants;
                if (me.character_max + k.I("extend_character_count") > k.I("extend_character_max_limit")) return Conflict("The character box cannot grow any more.");
                if (!s.SpendDiamonds(me, k.I("extend_character_max_need_diamond"))) return Conflict("Not enough diamonds.");
                me.character_max += k.I("extend_character_count");
                return Json(s.UserJson(me));
            });
            app.MapPut("/api/users/own/recover_action_point", (HttpContext c) => {
                var me = Me(c);
                if (s.NowActionPoint(me) >= me.action_point_max) return Conflict("Action points are full.");
                if (!s.SpendDiamonds(me, s.Constants.I("recover_action_point_need_diamond"))) return Conflict("Not enough diamonds.");
                me.action_point = me.action_point_max;
                me.action_point_updated_at = null;
                return Json(s.UserJson(me));
            });
            app.MapPut("/api/users/own/recover_battle_point", (HttpContext c) => {
                var me = Me(c);
                if (s.NowBattlePoint(me) >= me.battle_point_max) return Conflict("Battle points are full.");
                if (!s.SpendDiamonds(me, s.Constants.I("recover_battle_point_need_diamond"))) return Conflict("Not enough diamonds.");
                me.battle_point = me.battle_point_max;
                me.battle_point_updated_at = null;
                return Json(s.UserJson(me));
            });
            app.MapPut("/api/users/own/login", (HttpContext c) => Json(s.LogIn(Me(c))));
            app.MapPut("/api/users/own/update_tutorial_status", (HttpContext c) => s.TutorialStep(Me(c), Form(c)));

            app.MapGet("/api/users/own/mypage1", (HttpContext c) => {
                var me = Me(c);
                return Json(new Dictionary<string, object> {
                    ["user_characters"] = me.characters.Select(s.CharacterRow),
                    ["user_parties"] = me.parties.Select(s.PartyRow),
                    ["user_items"] = s.ItemsJson(me).Select(i => new object[] { i["user_id"], i["mst_item_id"], i["item_count"], i["created_at"], i["updated_at"] }),
                    ["user_friends"] = me.friends.Keys.Select(s.User).Select(f => s.FriendRow(me, f)),
                    ["user_friend_requests_request"] = s.Requests.Where(r => r.from_user_id == me.id).Select(r => s.RequestRow(me, r)),
                    ["user_friend_requests_receive"] = s.Requests.Where(r => r.to_user_id == me.id).Select(r => s.RequestRow(me, r)),
                    ["user_stages_story"] = s.OpenStages(me, false).Select(st => s.StageJson(me, st).Values.ToArray()),
                });
            });

            // ---- characters ----
            app.MapGet("/api/user_characters/own", (HttpContext c) => Json(Me(c).characters.Select(s.CharacterJson)));
            app.MapPut("/api/user_characters/own/{id:int}", (HttpContext c) => {
                var me = Me(c);
                var uc = me.Character(Id(c));
                if (uc == null) return Conflict("No such character.");
                using (var doc = JsonDocument.Parse((byte[])c.Items["body"])) {
                    if (doc.RootElement.TryGetProperty("locked", out var locked)) uc.locked = locked.GetBoolean();
                }
                uc.updated_at = DateTime.UtcNow;
                return Json(s.CharacterJson(uc));
            });
            app.MapPut("/api/user_characters/own/{id:int}/evolve", (HttpContext c) => s.Evolve(Me(c), Id(c), Ids(Form(c))));
            app.MapPut("/api/user_characters/own/{id:int}/strengthen", (HttpContext c) => s.Strengthen(Me(c), Id(c), Ids(Form(c))));
            app.MapDelete("/api/user_characters/own/sale", (HttpContext c) => s.Sell(Me(c), Ids(Form(c))));
            app.MapGet("/api/user_character_books/own", (HttpContext c) => {
                var me = Me(c);
                return Json(me.books.Select(kv => new Dictionary<string, object> {
                    ["id"] = kv.Key, ["user_id"] = me.id, ["mst_character_id"] = kv.Key, ["status_id"] = kv.Value,
                    ["created_at"] = Time(me.created_at), ["updated_at"] = Time(me.created_at),
                }));
            });

            // ---- parties and items ----
            app.MapGet("/api/user_parties/own", (HttpContext c) => Json(Me(c).parties.Select(s.PartyJson)));
            app.MapGet("/api/user_parties/{userId:int}", (HttpContext c) => {
                var other = s.User(Id(c, "userId"));
                return other == null ? Conflict("No such user.") : Json(other.parties.Select(s.PartyJson));
            });
            app.MapPut("/api/user_parties/own/{id:int}", (HttpContext c) => s.UpdateParty(Me(c), Id(c), Form(c)));
            app.MapGet("/api/user_items/own", (HttpContext c) => Json(s.ItemsJson(Me(c))));
        }
    }

    public sealed partial class Store
    {
        /// <summary>
        /// The daily login: the first call of a UTC day moves the login sheet on a day and gives its
        /// reward (and the login campaign's, while one runs); later calls that day answer no login_user.
        /// </summary>
        public Dictionary<string, object> LogIn(Account a)
        {
            var answer = new Dictionary<string, object> { ["login_user"] = null, ["last_prefecture_rank"] = null };
            if (IsToday(a.logged_in_at)) return answer;
            DateTime now = DateTime.UtcNow;   // the client tells a campaign day given today by logged_in_at == campaign_logged_in_at
            var logins = Data.Rows("MstLogin").OrderBy(l => l.I("mst_login_sheet_id")).ThenBy(l => l.I("day")).ToList();
            if (logins.Count > 0) {
                int at = a.mst_login_id.HasValue ? logins.FindIndex(l => l.I("id") == a.mst_login_id.Value) : -1;
                var login = logins[(at + 1) % logins.Count];
                a.mst_login_id = login.I("id");
                foreach (var r in Data.Rows("MstLoginReward").Where(r => r.I("mst_login_id") == login.I("id"))) Grant(a, r);
            }
            a.logged_in_at = now;
            var campaign = Data.Active("MstCampaign").FirstOrDefault(x => x.B("login_campaign"));
            if (campaign != null && !IsToday(a.campaign_logged_in_at)) {
                var days = Data.Rows("MstCampaignLogin").Where(l => l.I("mst_campaign_id") == campaign.I("id")).OrderBy(l => l.I("day")).ToList();
                int at = a.mst_campaign_login_id.HasValue ? days.FindIndex(l => l.I("id") == a.mst_campaign_login_id.Value) : -1;
                if (at + 1 < days.Count) {
                    a.mst_campaign_login_id = days[at + 1].I("id");
                    a.campaign_logged_in_at = now;
                    foreach (var r in Data.Rows("MstCampaignLoginReward").Where(r => r.I("mst_campaign_login_id") == a.mst_campaign_login_id)) Grant(a, r);
                }
            }
            answer["login_user"] = UserJson(a);
            answer["last_prefecture_rank"] = a.mst_prefecture_id.HasValue ? PrefectureRank(a.mst_prefecture_id.Value) : (int?)null;
            return answer;
        }

        /// <summary>
        /// The tutorial's check points: 10 gives the chosen first character and prefecture, 20 the
        /// battle's zeni, 30 draws the welcome gacha, 40 names the user; 50-80 mark the sub-tutorials.
        /// A check point already passed changes nothing.
        /// </summary>
        public IResult TutorialStep(Account a, Dictionary<string, Microsoft.Extensions.Primitives.StringValues> form)
        {
            int? cp = IntField(form, "check_point");
            var answer = new Dictionary<string, object> { ["gacha_results"] = new object[0], ["gacha_extras"] = new object[0] };
            if (!cp.HasValue || cp.Value % 10 != 0 || cp.Value < 10 || cp.Value > 80) return Conflict("Unknown check point.");
            if (cp.Value <= 40 && cp.Value <= a.tutorial_status_id) return Json(answer);
            if (cp.Value <= 40 && cp.Value != a.tutorial_status_id + 10) return Conflict("The tutorial is at check point " + a.tutorial_status_id + ".");
            switch (cp.Value) {
            case 10: {
                var mst = MstCharacter(IntField(form, "mst_character_id") ?? 0);
                int? pref = IntField(form, "mst_prefecture_id");
                if (mst == null || !mst.B("tutorial")) return Conflict("This character cannot be chosen.");
                if (!pref.HasValue || Data.Row("MstPrefecture", pref.Value) == null) return Conflict("No such prefecture.");
                var c = AddCharacter(a, mst.I("id"), out _);
                a.mst_prefecture_id = pref;
                a.parties[0].user_character1_id = c.id;
                a.parties[0].leader_number = 1;
                // The tutorial battle fights with a full first party: two more starters join the chosen leader.
                var starters = Data.Rows("MstCharacter").Where(m => m.B("tutorial") && m.I("id") != mst.I("id")).Take(2).ToList();
                if (starters.Count > 0) a.parties[0].user_character2_id = AddCharacter(a, starters[0].I("id"), out _).id;
                if (starters.Count > 1) a.parties[0].user_character3_id = AddCharacter(a, starters[1].I("id"), out _).id;
                break;
            }
            case 20: {
                var t = Data.Rows("MstTutorial").FirstOrDefault();
                a.zeni = Math.Min(ZeniMax(), a.zeni + t.I("battle_zeni_step_1") + t.I("battle_zeni_step_2") + t.I("battle_zeni_step_3") + t.I("battle_zeni_stage_clear"));
                break;
            }
            case 30: {
                var gacha = Data.Rows("MstGacha").FirstOrDefault(g => g.B("tutorial"));
                if (gacha != null) answer["gacha_results"] = Draw(a, gacha);
                break;
            }
            case 40: {
                string name = Field(form, "user_name");
                if (string.IsNullOrEmpty(name)) return Conflict("The name is empty.");
                a.name = name;
                break;
            }
            case 50: a.tutorial_position_status = true; break;
            case 60: a.tutorial_party_status = true; break;
            case 70: a.tutorial_composition_status = true; break;
            case 80: a.tutorial_evolution_status = true; break;
            }
            if (cp.Value <= 40) a.tutorial_status_id = cp.Value;
            return Json(answer);
        }

        private IResult CheckMaterials(Account a, int baseId, int[] ids, out List<UserCharacter> materials)
        {
            materials = ids.Select(a.Character).ToList();
            if (materials.Any(m => m == null) || ids.Contains(baseId) || ids.Distinct().Count() != ids.Length) return Conflict("No such character.");
            if (materials.Any(m => m.locked)) return Conflict("A locked character cannot be used.");
            if (materials.Any(m => InParty(a, m.id))) return Conflict("A party member cannot be used.");
            return null;
        }

        public IResult Evolve(Account a, int id, int[] ids)
        {
            var c = a.Character(id);
            if (c == null) return Conflict("No such character.");
            var mst = MstCharacter(c.mst_character_id);
            var evolution = Data.Row("MstCharacterEvolution", mst.I("mst_character_evolution_id"));
            if (!mst.NI("mst_character_id").HasValue || evolution == null) return Conflict("This character does not evolve.");
            if (c.level < mst.I("level_max")) return Conflict("The character is below its level limit.");
            var error = CheckMaterials(a, id, ids, out var materials);
            if (error != null) return error;
            var need = Enumerable.Range(1, 5).Select(n => evolution.NI("material_mst_character" + n + "_id")).Where(m => m.HasValue).Select(m => m.Value).OrderBy(m => m);
            if (!need.SequenceEqual(materials.Select(m => m.mst_character_id).OrderBy(m => m))) return Conflict("The materials do not match.");
            int cost = Data.Row("MstCharacterRare", mst.I("mst_character_rare_id")).I("evolution_zeni");
            if (a.zeni < cost) return Conflict("Not enough zeni.");
            a.zeni -= cost;
            a.characters.RemoveAll(materials.Contains);
            c.mst_character_id = mst.I("mst_character_id");
            c.level = 1;
            c.exp = 0;
            c.updated_at = DateTime.UtcNow;
            a.books[c.mst_character_id] = 2;
            return Json(CharacterJson(c));
        }

        public IResult Strengthen(Account a, int id, int[] ids)
        {
            var c = a.Character(id);
            if (c == null || ids.Length == 0) return Conflict("No such character.");
            var error = CheckMaterials(a, id, ids, out var materials);
            if (error != null) return error;
            var k = Constants;
            int cost = k.I("strengthing_zeni_constant") * c.level * materials.Count;
            if (a.zeni < cost) return Conflict("Not enough zeni.");
            int pref = MstCharacter(c.mst_character_id).I("mst_prefecture_id");
            double exp = 0;
            foreach (var m in materials) {
                var mm = MstCharacter(m.mst_character_id);
                var rare = Data.Row("MstCharacterRare", mm.I("mst_character_rare_id"));
                // As the game previews it: a percentage bonus for the same prefecture, cut to a whole number per material.
                float e = (mm.NI("strengthening_exp") ?? rare.I("strengthening_exp")) + rare.I("strengthening_exp_level_coefficient") * m.level_max_plus;
                if (mm.I("mst_prefecture_id") == pref) e *= 1 + k.F("strengthing_same_prefecture_exp_rate") / 100;
                exp += (int)e;
            }
            var campaign = Data.Active("MstCampaign").FirstOrDefault(x => x.NI("strengthing_great_success_rate").HasValue || x.F("strengthing_great_success_rate") > 0);
            bool great = campaign != null && Random.NextDouble() < campaign.F("strengthing_great_success_rate");
            if (great) exp *= 1.5;
            a.zeni -= cost;
            a.characters.RemoveAll(materials.Contains);
            GainExp(c, (int)exp);
            var answer = CharacterJson(c);
            answer["strengthening_great_success"] = great;
            return Json(answer);
        }

        public IResult Sell(Account a, int[] ids)
        {
            var error = CheckMaterials(a, 0, ids, out var sold);
            if (error != null) return error;
            if (sold.Count == 0) return Conflict("No character chosen.");
            int zeni = 0;
            foreach (var m in sold) {
                var mm = MstCharacter(m.mst_character_id);
                var rare = Data.Row("MstCharacterRare", mm.I("mst_character_rare_id"));
                zeni += (mm.NI("sale_zeni") ?? rare.I("sale_zeni")) + rare.I("sale_zeni_level_coefficient") * m.level_max_plus;
            }
            a.characters.RemoveAll(sold.Contains);
            a.zeni = Math.Min(ZeniMax(), a.zeni + zeni);
            return Json(new Dictionary<string, object> { ["id"] = 0, ["sale_zeni"] = zeni });
        }

        public IResult UpdateParty(Account a, int id, Dictionary<string, Microsoft.Extensions.Primitives.StringValues> form)
        {
            var p = a.parties.FirstOrDefault(x => x.id == id);
            if (p == null) return Conflict("No such party.");
            var members = new[] { IntField(form, "user_character1_id"), IntField(form, "user_character2_id"), IntField(form, "user_character3_id") };
            if (members.Any(m => m.HasValue && a.Character(m.Value) == null)) return Conflict("No such character.");
            if (members.Where(m => m.HasValue).Distinct().Count() != members.Count(m => m.HasValue)) return Conflict("A character is in the party twice.");
            p.user_character1_id = members[0]; p.user_character2_id = members[1]; p.user_character3_id = members[2];
            p.leader_number = IntField(form, "leader_number") ?? p.leader_number;
            p.character1_position_x = FloatField(form, "character1_position_x", p.character1_position_x);
            p.character1_position_y = FloatField(form, "character1_position_y", p.character1_position_y);
            p.character2_position_x = FloatField(form, "character2_position_x", p.character2_position_x);
            p.character2_position_y = FloatField(form, "character2_position_y", p.character2_position_y);
            p.character3_position_x = FloatField(form, "character3_position_x", p.character3_position_x);
            p.character3_position_y = FloatField(form, "character3_position_y", p.character3_position_y);
            p.helper_character_position_x = FloatField(form, "helper_character_position_x", p.helper_character_position_x);
            p.helper_character_position_y = FloatField(form, "helper_character_position_y", p.helper_character_position_y);
            p.updated_at = DateTime.UtcNow;
            return Json(PartyJson(p));
        }
    }
}
