/*
 * Checks the token endpoints: a mall token and a shop token for shops the caller owns, and the
 * admin's shared token list, cached in wxxd.wx_token for sixty minutes. It also checks the
 * refusals for a shop the caller does not own, an unconfigured cache group and a failing subsystem
 * call. Expected tokens follow the fixed patterns the subsystem behind the host returns.
 */
namespace Store.Tests;

/// <summary>The token jobs, served by the shop subsystem stand-in (stubs/ShopApi/data.json).</summary>
[Collection(nameof(HostCollection))]
public class TokenTests(HostFixture host)
{
    [Fact]
    public async Task ReadsPddMallTokenOfOwnShop()
    {
        var main = await host.Main(await host.Admin());
        await HostFixture.Sql("INSERT INTO bxx.shop (shop_id, mall_id, user_name) VALUES (@p0, 'M10', @p1)", HostFixture.Unique("P"), main.UserName);
        Assert.Equal("pdd-token-M10", (await main.Ok("/v1/shop/GetPddShopToken", new { mallId = "M10" })).GetProperty("accessToken").GetString());
    }

    [Fact]
    public async Task ReadsWeChatShopToken()
    {
        var main = await host.Main(await host.Admin());
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId = "S100" });
        Assert.Equal("wx-token-S100", (await main.Ok("/v1/shop/GetShopToken", new { shopId = "S100" })).GetProperty("accessToken").GetString());
    }

    /// <summary>
    /// With no row, the first read fetches two tokens and stores them. A row stamped 59 minutes ago
    /// is served as stored, as the planted "cached" value shows. At 61 minutes the list is fetched
    /// again and written back over it.
    /// </summary>
    [Fact]
    public async Task SharedTokenListIsCachedForSixtyMinutes()
    {
        var admin = await host.Admin();
        await HostFixture.Sql("DELETE FROM wxxd.wx_token WHERE id = 1");
        var fetched = await admin.Ok("/v1/shop/GetTokens", new { dbId = 1 });
        Assert.Equal(["e57-token-1", "e57-token-2"], fetched.GetProperty("tokens").EnumerateArray().Select(t => t.GetProperty("accessToken").GetString()));
        await HostFixture.Sql("UPDATE wxxd.wx_token SET tokens = '[\"cached\"]', mdy_time = NOW() - INTERVAL 59 MINUTE WHERE id = 1");
        Assert.Equal("cached", (await admin.Ok("/v1/shop/GetTokens", new { dbId = 1 })).GetProperty("tokens")[0].GetString());
        await HostFixture.Sql("UPDATE wxxd.wx_token SET mdy_time = NOW() - INTERVAL 61 MINUTE WHERE id = 1");
        Assert.Equal(2, (await admin.Ok("/v1/shop/GetTokens", new { dbId = 1 })).GetProperty("tokens").GetArrayLength());
        Assert.Contains("e57-token-1", (string?)await HostFixture.Sql("SELECT tokens FROM wxxd.wx_token WHERE id = 1"));
        // A non-admin caller is refused.
        await (await host.Main(admin)).Refused("/v1/shop/GetTokens", new { dbId = 1 });
    }

    /// <summary>
    /// The mall's sub_user_name only has main's name as a prefix, which grants no access. An
    /// unregistered shop id is refused for the shop token too.
    /// </summary>
    [Fact]
    public async Task TokenOfAMallTheCallerDoesNotOwnIsRefusedBeforeAnyCall()
    {
        var main = await host.Main(await host.Admin());
        await HostFixture.Sql("INSERT INTO bxx.shop (shop_id, mall_id, user_name, sub_user_name) VALUES (@p0, 'M11', 'someone', CONCAT(@p1, '2'))", HostFixture.Unique("P"), main.UserName);
        Assert.Equal("店铺不存在或无读取令牌权限", await main.Refused("/v1/shop/GetPddShopToken", new { mallId = "M11" }));
        await main.Refused("/v1/shop/GetShopToken", new { shopId = "S101" });
    }

    /// <summary>
    /// Removing row 999 first rules out a cached answer, and the row must still be absent after the
    /// refusal.
    /// </summary>
    [Fact]
    public async Task DbIdWithoutConfiguredAccountIsRefusedAndWritesNothing()
    {
        var admin = await host.Admin();
        await HostFixture.Sql("DELETE FROM wxxd.wx_token WHERE id = 999");
        Assert.Equal("尚未配置该缓存分组的e57微信账号", await admin.Refused("/v1/shop/GetTokens", new { dbId = 999 }));
        Assert.Null(await HostFixture.Sql("SELECT id FROM wxxd.wx_token WHERE id = 999"));
    }

    /// <summary>
    /// Main owns this Unique shop id, yet the token call fails, and the subsystem's failure reaches
    /// the caller as one fixed message.
    /// </summary>
    [Fact]
    public async Task SubsystemsNonzeroCodeEndsInTheClientsError()
    {
        var main = await host.Main(await host.Admin());
        var shopId = HostFixture.Unique("S");
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId });
        Assert.Equal("获取店铺令牌失败，请稍后重试", await main.Refused("/v1/shop/GetShopToken", new { shopId }));
    }
}
