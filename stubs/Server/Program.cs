// Stand-in for the game's server: an ASP.NET Core minimal API on 127.0.0.1 that signs devices in, keeps accounts in memory and answers the menu's API from the JSON files in data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;

GameServerStub.GameServer.Build(args).Run();

namespace GameServerStub
{
    /// <summary>
    /// Builds the server: `--urls http://127.0.0.1:PORT` picks the port (0 for a free one in tests).
    /// The shared secret comes from GAME_SHARED_SECRET, the setting the game reads too.
    /// </summary>
    public static class GameServer
    {
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions {
            IncludeFields = true, PropertyNamingPolicy = null, DefaultIgnoreCondition = JsonIgnoreCondition.Never,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions {
                Args = args, ContentRootPath = AppContext.BaseDirectory,
            });
            string secret = Environment.GetEnvironmentVariable("GAME_SHARED_SECRET");
            if (string.IsNullOrEmpty(secret)) secret = "local-shared-secret";
            string dataDir = Environment.GetEnvironmentVariable("GAME_SERVER_DATA_DIR");
            if (string.IsNullOrEmpty(dataDir)) dataDir = Path.Combine(AppContext.BaseDirectory, "data");
            var store = new Store(new Data(dataDir), secret);
            builder.Services.AddSingleton(store);

            var app = builder.Build();
            var gate = new SemaphoreSlim(1, 1);
            // Every answer names the master data's version, which the game compares with the one it loaded.
            string masterVersion = JsonDocument.Parse(store.Data.Text("MasterVersions")).RootElement.GetProperty("master_version").ToString();

            // The client sends some paths with a double slash ("/own//{id}"), and some with a trailing
            // one: routing sees them collapsed, the signature check the path as it was sent.
            app.Use(async (ctx, next) => {
                string raw = ctx.Features.Get<IHttpRequestFeature>()?.RawTarget ?? ctx.Request.Path.Value;
                int q = raw.IndexOf('?');
                ctx.Items["rawPath"] = q < 0 ? raw : raw.Substring(0, q);
                string path = Regex.Replace(ctx.Request.Path.Value ?? "/", "/{2,}", "/");
                if (path.Length > 1 && path.EndsWith("/")) path = path.TrimEnd('/');
                ctx.Request.Path = path;
                await next();
            });
            Node.Use(app, store);
            app.UseRouting();
            app.Use(async (ctx, next) => {
                await gate.WaitAsync();
                try {
                    ctx.Request.EnableBuffering();
                    using (var ms = new MemoryStream()) {
                        await ctx.Request.Body.CopyToAsync(ms);
                        ctx.Items["body"] = ms.ToArray();
                    }
                    ctx.Request.Body.Position = 0;
                    ctx.Response.Headers["X-Master-Version"] = masterVersion;
                    if (!store.Admit(ctx)) {
                        ctx.Response.StatusCode = 401;
                        await ctx.Response.WriteAsync("{\"error\":{\"message\":\"unauthorized\"}}");
                        return;
                    }
                    await next();
                } finally {
                    gate.Release();
                }
            });

            RoutesAccount.Map(app, store);
            RoutesSocial.Map(app, store);
            RoutesContent.Map(app, store);
            RoutesRanking.Map(app, store);
            RoutesBattle.Map(app, store);
            RoutesWeb.Map(app, store);
            RoutesRooms.Map(app, store);
            return app;
        }
    }
}
