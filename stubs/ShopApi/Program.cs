// Stand-in for the shop subsystem's open API (the tokens PddTokenClient fetches). It answers from
// data.json, loaded at start: forPdd by mallId, info by appId, list by userName. An unknown key
// answers a nonzero code, as the subsystem does.
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ShopApi;

public static class ShopApiStandIn
{
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>The app on the given arguments (--urls, DataFile); not started.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var app = builder.Build();
        var file = builder.Configuration["DataFile"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
        using var data = JsonDocument.Parse(File.ReadAllText(file));
        var root = data.RootElement.Clone();

        app.MapGet("/open/api/shop/info/forPdd", (string? mallId) => Answer(root, "forPdd", mallId, "data"));
        app.MapGet("/open/api/shop/info", (string? appId) => Answer(root, "info", appId, "data"));
        app.MapGet("/open/api/shop/list", (string? userName) => Answer(root, "list", userName, "list"));
        return app;
    }

    private static IResult Answer(JsonElement root, string section, string? key, string property) =>
        key is not null && root.GetProperty(section).TryGetProperty(key, out var value)
            ? Results.Json(new Dictionary<string, object> { ["code"] = 0, [property] = value })
            : Results.Json(new { code = 500, msg = "未找到店铺令牌" });
}
