// Stand-in for the game's server: diamond purchases (dispense.json checks the store's receipt) and the plain HTML pages the web views open.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static GameServerStub.Store;

namespace GameServerStub
{
    public static class RoutesWeb
    {
        public static void Map(WebApplication app, Store s)
        {
            app.MapPost("/api/in_app_purchase/dispense.json", (HttpContext c) => s.Dispense(Me(c), Form(c)));

            // ---- web views: the token `t` picks the account ----
            app.MapGet("/webview/announcements", (HttpContext c) => s.Page(c, me => {
                var x = s.Data.Row("Announcement", IntField(Form(c), "id") ?? 0);
                if (x == null || Field(Form(c), "type") != "MstAnnouncement") return null;
                var text = new StringBuilder("<p>" + H(x.S("body")) + "</p><p>" + H(x.S("start_at")) + " - " + H(x.S("stop_at") ?? "") + "</p>");
                if (x["reward"] != null) text.Append("<p>Gift: " + H(x["reward"].ToJsonString()) + (me.receivedGifts.Contains(x.I("id")) ? " (received)" : "") + "</p>");
                return (x.S("title"), text.ToString());
            }));
            app.MapGet("/webview/forum_threads", (HttpContext c) => s.Page(c, me => {
                int category = IntField(Form(c), "category_id") ?? 0;
                var threads = s.ForumThreads.Where(t => t.I("category_id") == category).ToList();
                if (category < 1 || category > 3) return null;
                return ("Board " + category, "<ul>" + string.Concat(threads.Select(t => "<li><a href=\"/webview/forum_threads/" + t.I("id") + "/forum_posts?t="
                    + WebUtility.UrlEncode(me.token) + "\">" + H(t.S("title")) + "</a> (" + t["posts"].AsArray().Count + ")</li>")) + "</ul>");
            }));
            app.MapMethods("/webview/forum_threads/{id:int}/forum_posts", new[] { "GET", "POST" }, (HttpContext c) => s.Page(c, me => {
                var thread = s.ForumThreads.FirstOrDefault(t => t.I("id") == RoutesAccount.Id(c));
                if (thread == null) return null;
                string body = Field(Form(c), "body");
                if (c.Request.Method == "POST" && !string.IsNullOrWhiteSpace(body))
                    thread["posts"].AsArray().Add(new JsonObject { ["user_id"] = me.id, ["body"] = body, ["created_at"] = Time(DateTime.UtcNow) });
                var posts = thread["posts"].AsArray().Select(p => p.AsObject()).Select(p => (p, s.User(p.I("user_id")))).Where(p => p.Item2 != null);
                return (thread.S("title"), "<ol>" + string.Concat(posts.Select(p => "<li><a href=\"unity://request/user?code=" + WebUtility.UrlEncode(p.Item2.code)
                    + "&thread_id=" + thread.I("id") + "\">" + H(p.Item2.name) + "</a> " + H(p.p.S("created_at")) + "<br>" + H(p.p.S("body")) + "</li>")) + "</ol>"
                    + "<form method=\"post\"><textarea name=\"body\"></textarea><button>Post</button></form>");
            }));
            foreach (string page in new[] { "help", "credit" }) {
                app.MapGet("/top/" + page, () => {
                    var sections = s.Data.Obj("WebPages")[page].AsArray().Select(x => x.AsObject());
                    return Html(200, page == "help" ? "Help" : "Credits", string.Concat(sections.Select(x =>
                        "<h2 id=\"" + H(x.S("anchor")) + "\">" + H(x.S("title")) + "</h2><p>" + H(x.S("text")) + "</p>")));
                });
            }
        }

        public static string H(string text) { return WebUtility.HtmlEncode(text ?? ""); }

        public static IResult Html(int status, string title, string body)
        {
            return Results.Content("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + H(title) + "</title></head><body><h1>" + H(title) + "</h1>"
                + body + "</body></html>", "text/html; charset=utf-8", Encoding.UTF8, status);
        }
    }

    public sealed partial class Store
    {
        private List<JsonObject> forumThreads;
        private readonly HashSet<string> usedOrders = new HashSet<string>();

        /// <summary>The boards' threads, from data/ForumThread.json; posts made through the page are added in memory.</summary>
        public List<JsonObject> ForumThreads { get { return forumThreads ??= Data.Rows("ForumThread").Select(t => t.DeepClone().AsObject()).ToList(); } }

        /// <summary>A web view page for the account whose token is `t`: 401 (which sends the view back to the game) without one, 404 when make answers null.</summary>
        public IResult Page(HttpContext ctx, Func<Account, (string title, string body)?> make)
        {
            var me = ByToken(Field(Form(ctx), "t"));
            if (me == null) return RoutesWeb.Html(401, "Session timed out", "<p><a id=\"back\" href=\"unity://error/session_timeout\">Back</a></p>"
                + "<script>location.href='unity://error/session_timeout';</script>");
            var page = make(me);
            return page.HasValue ? RoutesWeb.Html(200, page.Value.title, page.Value.body) : RoutesWeb.Html(404, "Not found", "");
        }

        /// <summary>
        /// Credits a store purchase as ServerReceipt: the receipt (the store's purchase JSON) must name
        /// an on-sale product, a completed purchase and an order not dispensed before, and the
        /// signature must be the store's base64 HMAC-SHA256 of the receipt with the key only the
        /// store and this server hold (GAME_STORE_KEY; with none set, no purchase is credited).
        /// </summary>
        public IResult Dispense(Account a, Dictionary<string, Microsoft.Extensions.Primitives.StringValues> form)
        {
            string receipt = Field(form, "receipt") ?? "", signature = Field(form, "signature") ?? "";
            if (Field(form, "platform") != "google_play") return Conflict("Unknown platform.");
            string key = Environment.GetEnvironmentVariable("GAME_STORE_KEY");
            if (string.IsNullOrEmpty(key)) return Conflict("No store key is set.");
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key))) {
                if (signature != Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(receipt)))) return Conflict("The receipt's signature does not verify.");
            }
            JsonObject r;
            try { r = JsonNode.Parse(receipt) as JsonObject; } catch (Exception) { r = null; }
            var product = Data.Active("Product").FirstOrDefault(p => r != null && p.S("product_id") == r.S("productId"));
            if (product == null) return Conflict("No such product.");
            string order = r.S("orderId");
            if (string.IsNullOrEmpty(order) || r.I("purchaseState") != 0) return Conflict("The purchase is not complete.");
            if (!usedOrders.Add(order)) return Conflict("This purchase has already been credited.");
            a.diamond += product.I("amount");
            a.free_diamond += product.I("bonus_amount");
            return Json(new Dictionary<string, object> {
                ["productId"] = product.S("product_id"), ["amount"] = product.I("amount"), ["bonusAmount"] = product.I("bonus_amount"), ["price"] = product.I("price"),
            });
        }
    }
}
