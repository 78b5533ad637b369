// Stand-in for the game's server: friends and friend requests, helpers, invitations, account takeover and coupons.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static GameServerStub.Store;

namespace GameServerStub
{
    /// <summary>
    /// Registers minimal API routes on the given app. Each route finds the caller with Me(c), reads
    /// or changes the Store passed in, and answers a refused action with Conflict and a message.
    /// Friendships are stored on both accounts with a UTC timestamp, and they are added or removed
    /// on both together. Pending requests sit in one Store list, which is checked in both
    /// directions before a new request is added. Takeover gives the caller's vendor_id to the
    /// account whose code and keyword match, clears both tokens, then removes the caller's account
    /// and its requests. Invitation and coupon rewards go through Grant.
    /// </summary>
    public static class RoutesSocial
    {
        public static void Map(WebApplication app, Store s)
        {
            // ---- friends ----
            app.MapGet("/api/user_friends/own", (HttpContext c) => {
                var me = Me(c);
                return Json(me.friends.Keys.Select(s.User).Select(f => s.FriendJson(me, f)));
            });
            app.MapGet("/api/user_friends/{userId:int}", (HttpContext c) => {
                var me = Me(c);
                var other = s.User(RoutesAccount.Id(c, "userId"));
                return other == null ? Conflict("No such user.") : Json(s.FriendJson(me, other));
            });
            app.MapDelete("/api/user_friends/own/remove", (HttpContext c) => {
                var me = Me(c);
                var other = s.User(IntField(Form(c), "user_id") ?? 0);
                if (other == null || !me.friends.ContainsKey(other.id)) return Conflict("This user is not a friend.");
                me.friends.Remove(other.id);
                other.friends.Remove(me.id);
                return Json(true);
            });

            // ---- friend requests ----
            app.MapPost("/api/user_friend_requests/own", (HttpContext c) => {
                var me = Me(c);
                var other = s.User(IntField(Form(c), "user_id") ?? 0);
                if (other == null || other == me) return Conflict("No such user.");
                if (me.friends.ContainsKey(other.id)) return Conflict("You are already friends.");
                if (s.Requests.Any(r => r.from_user_id == me.id && r.to_user_id == other.id || r.from_user_id == other.id && r.to_user_id == me.id))
                    return Conflict("A friend request is already pending.");
                if (me.friends.Count >= me.friend_max) return Conflict("Your friend list is full.");
                var request = new FriendRequest { id = s.NextRequestId(), from_user_id = me.id, to_user_id = other.id };
                s.Requests.Add(request);
                return Json(s.RequestJson(me, request));
            });
            app.MapGet("/api/user_friend_requests/own/request", (HttpContext c) => {
                var me = Me(c);
                return Json(s.Requests.Where(r => r.from_user_id == me.id).Select(r => s.RequestJson(me, r)));
            });
            app.MapGet("/api/user_friend_requests/own/receive", (HttpContext c) => {
                var me = Me(c);
                return Json(s.Requests.Where(r => r.to_user_id == me.id).Select(r => s.RequestJson(me, r)));
            });
            app.MapPut("/api/user_friend_requests/own/{id:int}/accept", (HttpContext c) => {
                var me = Me(c);
                var request = s.Requests.FirstOrDefault(r => r.id == RoutesAccount.Id(c) && r.to_user_id == me.id);
                if (request == null) return Conflict("The friend request is gone.");
                var other = s.User(request.from_user_id);
                if (me.friends.Count >= me.friend_max) return Conflict("Your friend list is full.");
                if (other.friends.Count >= other.friend_max) return Conflict("The other friend list is full.");
                var answer = s.RequestJson(me, request);
                s.Requests.Remove(request);
                me.friends[other.id] = DateTime.UtcNow;
                other.friends[me.id] = DateTime.UtcNow;
                return Json(answer);
            });
            foreach (string action in new[] { "reject", "cancel" }) {
                bool received = action == "reject";
                app.MapPut("/api/user_friend_requests/own/{id:int}/" + action, (HttpContext c) => {
                    var me = Me(c);
                    var request = s.Requests.FirstOrDefault(r => r.id == RoutesAccount.Id(c) && (received ? r.to_user_id : r.from_user_id) == me.id);
                    if (request == null) return Conflict("The friend request is gone.");
                    var answer = s.RequestJson(me, request);
                    s.Requests.Remove(request);
                    return Json(answer);
                });
            }

            // ---- helpers: friends first, then other players ----
            app.MapGet("/api/users/own/helper", (HttpContext c) => {
                var me = Me(c);
                var others = s.Accounts.Values.Where(a => a != me && a.tutorial_status_id >= 40 && s.Leader(a) != null)
                    .OrderByDescending(a => me.friends.ContainsKey(a.id)).ThenByDescending(a => a.logged_in_at).Take(10);
                return Json(others.Select(a => new Dictionary<string, object> {
                    ["id"] = a.id, ["name"] = a.name, ["level"] = a.level, ["mst_prefecture_id"] = a.mst_prefecture_id ?? 1,
                    ["friend"] = me.friends.ContainsKey(a.id), ["leader_character"] = s.CharacterJson(s.Leader(a)),
                    ["friend_point_display"] = true, ["comment"] = a.comment,
                }));
            });

            // ---- invitations: the invited player enters the inviter's code once ----
            app.MapPost("/api/user_invitations/own", (HttpContext c) => {
                var me = Me(c);
                var inviter = s.ByCode(Field(Form(c), "code") ?? "");
                if (inviter == null || inviter == me) return Conflict("This code is not valid.");
                if (me.invitedBy.HasValue) return Conflict("An invitation code has already been entered.");
                me.invitedBy = inviter.id;
                int invited = s.Accounts.Values.Count(a => a.invitedBy == inviter.id);
                foreach (var inv in s.Data.Rows("MstInvitation")) {
                    bool forMe = inv.B("receive_invitation");
                    if (!forMe && inv.I("invitation_count") != invited) continue;
                    foreach (var r in s.Data.Rows("MstInvitationReward").Where(r => r.I("mst_invitation_id") == inv.I("id"))) s.Grant(forMe ? me : inviter, r);
                }
                return Json(true);
            });

            // ---- takeover: a keyword on the old device, then code + keyword on the new one ----
            app.MapGet("/api/user_takeover_keys/own", (HttpContext c) => {
                var me = Me(c);
                // No keyword yet is a plain null, which the game reads as its create mode.
                if (me.takeoverWord == null) return Json(null);
                return Json(new Dictionary<string, object> { ["id"] = me.id, ["code"] = me.code, ["word"] = me.takeoverWord });
            });
            foreach (string method in new[] { "POST", "PUT" }) {
                app.MapMethods("/api/user_takeover_keys/own", new[] { method }, (HttpContext c) => {
                    var me = Me(c);
                    string word = Field(Form(c), "word");
                    if (string.IsNullOrEmpty(word) || word.Length < 4) return Conflict("The keyword needs at least 4 letters.");
                    me.takeoverWord = word;
                    return Json(new Dictionary<string, object> { ["id"] = me.id, ["code"] = me.code, ["word"] = me.takeoverWord });
                });
            }
            app.MapPost("/api/user_takeovers/own", (HttpContext c) => {
                var me = Me(c);
                var form = Form(c);
                var target = s.ByCode(Field(form, "code") ?? "");
                if (target == null || target == me || target.takeoverWord == null || target.takeoverWord != Field(form, "word"))
                    return Conflict("The code or the keyword is wrong.");
                target.vendor_id = me.vendor_id;
                target.token = null;
                target.takeoverWord = null;
                me.vendor_id = null;
                me.token = null;
                s.Accounts.Remove(me.id);
                s.Requests.RemoveAll(r => r.from_user_id == me.id || r.to_user_id == me.id);
                return Json(true);
            });

            // ---- coupons ----
            app.MapPost("/api/user_coupons/own", (HttpContext c) => {
                var me = Me(c);
                string code = (Field(Form(c), "code") ?? "").Trim();
                var coupon = s.Data.Rows("Coupon").FirstOrDefault(x => string.Equals(x.S("code"), code, StringComparison.OrdinalIgnoreCase));
                if (coupon == null) return Conflict("This coupon code is not valid.");
                if (!me.usedCoupons.Add(coupon.I("id"))) return Conflict("This coupon has already been used.");
                s.Grant(me, coupon["reward"].AsObject());
                return Json(true);
            });
        }
    }

    public sealed partial class Store
    {
        public int NextRequestId() { return nextRequestId++; }
    }
}
