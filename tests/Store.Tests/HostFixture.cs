using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using MySqlConnector;
using ShopApi;

namespace Store.Tests;

/// <summary>
/// The host in-process against MariaDB (ConnectionStrings__Store or host/appsettings.json), with the
/// shop subsystem stand-in on a loopback port. Tests make their own accounts with unique names.
/// </summary>
public sealed class HostFixture : IAsyncLifetime
{
    private WebApplication shopApi = null!;

    public WebApplicationFactory<Program> Factory { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        // Port 0 lets the system pick a free port, and the real address can only be read from Urls
        // after StartAsync.
        shopApi = ShopApiStandIn.Build(["--urls", "http://127.0.0.1:0"]);
        await shopApi.StartAsync();
        var root = shopApi.Urls.First() + "/open/api/shop/";
        // Only the shop settings are overridden, so the host keeps its own
        // ConnectionStrings:Store.
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.ConfigureAppConfiguration((_, c) =>
            c.AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["Shops:ShopApiRoot"] = root,
                ["Shops:PddClients:0:ClientId"] = "client-1",
                ["Shops:PddClients:0:ClientSecret"] = "secret-1",
                ["Shops:PddClients:0:RedirectUri"] = "http://127.0.0.1/callback",
            })));
    }

    public async Task DisposeAsync()
    {
        await Factory.DisposeAsync();
        await shopApi.DisposeAsync();
    }

    /// <summary>
    /// Ten hex digits from a new Guid keep names distinct across tests and across reruns on the
    /// same database.
    /// </summary>
    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..10];

    /// <summary>Runs SQL with @p0, @p1... and returns the first column of the first row.</summary>
    public static async Task<object?> Sql(string sql, params object?[] values)
    {
        // The connection comes from the environment variable or a local default, not from the
        // host's configuration, so both must reach the same database.
        var connectionString = Environment.GetEnvironmentVariable("ConnectionStrings__Store") ?? "Server=127.0.0.1;Port=3306;User ID=store;Password=store";
        await using var connection = new MySqlConnection(connectionString);
        await connection.OpenAsync();
        await using var command = new MySqlCommand(sql, connection);
        for (var i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
        // ExecuteScalarAsync gives null when no row comes back and the column's own type
        // otherwise, such as long for COUNT(*).
        return await command.ExecuteScalarAsync();
    }

    /// <summary>An administrator account with a legacy MD5 password, signed in.</summary>
    public async Task<Caller> Admin()
    {
        var name = Unique("adm");
        // Writes the admin row directly, with group 3, sa_level 1, an empty parent and a password
        // hashed by the database's MD5.
        await Sql("INSERT INTO wxxd.user (user_name, nick_name, password, group_id, sa_level, parent_user_name) VALUES (@p0, @p0, MD5('pw'), 3, 1, '')", name);
        return await SignIn(name, "pw");
    }

    /// <summary>A main account made by the admin through AddUser, signed in.</summary>
    public async Task<Caller> Main(Caller admin, decimal points = 0)
    {
        var name = Unique("main");
        await admin.Ok("/User/AddUser", new { userName = name, password = "pw" });
        // Each recharge uses a fresh requestId, because a repeated one is refused.
        if (points > 0) await admin.Ok("/User/UpdateUserPoints", new { userName = name, operation = "充值", amount = points, requestId = Unique("r") });
        return await SignIn(name, "pw");
    }

    public async Task<Caller> Sub(Caller main)
    {
        var name = Unique("sub");
        await main.Ok("/User/AddSubUser", new { userName = name, password = "pw" });
        return await SignIn(name, "pw");
    }

    public async Task<Caller> SignIn(string userName, string password)
    {
        var http = Factory.CreateClient();
        var response = await http.PostAsJsonAsync("/auth/login", new { userName, password });
        // A failed sign-in fails the calling test right here.
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var token = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("token").GetString();
        // The token is set on this client only, so each Caller acts as its own user.
        http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return new Caller(http, userName);
    }
}

/// <summary>A signed-in caller posting JSON.</summary>
public sealed class Caller(HttpClient http, string userName)
{
    public string UserName { get; } = userName;

    public async Task<(HttpStatusCode Status, JsonElement Body)> Post(string path, object? body = null)
    {
        // A null body still posts {}, so the endpoints always receive a JSON object.
        var response = await http.PostAsJsonAsync(path, body ?? new { });
        var text = await response.Content.ReadAsStringAsync();
        try
        {
            // Clone keeps the element valid apart from the parsed document.
            return (response.StatusCode, JsonDocument.Parse(text).RootElement.Clone());
        }
        catch (JsonException)
        {
            // A body that is not JSON, such as an empty one, comes back as a JSON string holding
            // the raw text.
            return (response.StatusCode, JsonSerializer.SerializeToElement(text));
        }
    }

    /// <summary>Posts and requires 200.</summary>
    public async Task<JsonElement> Ok(string path, object? body = null)
    {
        var (status, json) = await Post(path, body);
        // The failure message carries the path, the status and the body.
        Assert.True(status == HttpStatusCode.OK, $"{path}: {(int)status} {json}");
        return json;
    }

    /// <summary>Posts and requires a refusal, returning its message.</summary>
    public async Task<string> Refused(string path, object? body = null, HttpStatusCode status = HttpStatusCode.BadRequest)
    {
        var (actual, json) = await Post(path, body);
        Assert.True(actual == status, $"{path}: {(int)actual} {json}");
        // Returns the message field of an error object, or else the raw body text.
        return json.ValueKind == JsonValueKind.Object && json.TryGetProperty("message", out var message) ? message.GetString()! : json.ToString();
    }
}

/// <summary>
/// xUnit creates one HostFixture for all classes in this collection and runs those classes one
/// after another.
/// </summary>
[CollectionDefinition(nameof(HostCollection))]
public sealed class HostCollection : ICollectionFixture<HostFixture>;
