/*
 * Drives the account endpoints of the in-process host over HTTP along their successful paths.
 * Effects are checked by reading profiles, ledgers and, where needed, the database. Every test
 * makes fresh accounts through the shared HostFixture (admin by SQL, main by AddUser, sub by
 * AddSubUser), each signed in on its own HttpClient. Several tests expect that editing, deleting
 * or resetting the password of an account voids that account's existing token, so later calls with
 * it answer 401. The last two tests resolve IShopQueryService and IUserQueryService from the
 * host's container and read the same data the HTTP endpoints wrote.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Store.Shops.Contracts;
using Store.Users.Contracts;

namespace Store.Tests;

/// <summary>The account jobs over HTTP: sign-in, accounts, ledgers, top-ups and shop renewal.</summary>
[Collection(nameof(HostCollection))]
public class AccountTests(HostFixture host)
{
    [Fact]
    public async Task SignInAnswersTokenAndRefusesWrongPassword()
    {
        var admin = await host.Admin();
        Assert.Equal(admin.UserName, (await admin.Ok("/User/GetUser")).GetProperty("userName").GetString());
        // A fresh admin owns no shops yet, so its shop list total is 0.
        Assert.Equal(0, (await admin.Ok("/v1/shop/GetShops", new { })).GetProperty("total").GetInt64());
        // A new client carries no bearer header, and a wrong password answers 401 rather than 400.
        var response = await host.Factory.CreateClient().PostAsync("/auth/login", System.Net.Http.Json.JsonContent.Create(new { userName = admin.UserName, password = "wrong" }));
        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        // Without any token, the account endpoints answer 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await host.Factory.CreateClient().PostAsync("/User/GetUser", null)).StatusCode);
    }

    [Fact]
    public async Task MainAccountViewsOwnAndSubAccountProfile()
    {
        var main = await host.Main(await host.Admin());
        var sub = await host.Sub(main);
        Assert.True((await main.Ok("/User/GetUser")).GetProperty("isMainUser").GetBoolean());
        var profile = await main.Ok("/User/GetUser?userName=" + sub.UserName);
        Assert.Equal(main.UserName, profile.GetProperty("parentUserName").GetString());
        // The profile must not expose a password field.
        Assert.False(profile.TryGetProperty("password", out _));
    }

    [Fact]
    public async Task ListsAccountsAndSubAccounts()
    {
        var main = await host.Main(await host.Admin());
        var sub1 = await host.Sub(main);
        var sub2 = await host.Sub(main);
        var all = await main.Ok("/User/GetAllUser", new { page = 1, pageSize = 10 });
        // For a main account the list counts itself and its two subs, giving 3; the admin that
        // created it is not counted.
        Assert.Equal(3, all.GetProperty("total").GetInt64());
        var subs = await main.Ok("/User/GetSubUser", new { keyword = sub2.UserName });
        Assert.Equal(sub2.UserName, Assert.Single(subs.GetProperty("items").EnumerateArray()).GetProperty("userName").GetString());
        // A sub-account may not list accounts.
        await sub1.Refused("/User/GetAllUser");
    }

    [Fact]
    public async Task AdminCreatesMainAccountAndMainCreatesSubAccount()
    {
        var admin = await host.Admin();
        var name = HostFixture.Unique("main");
        var created = await admin.Ok("/User/AddUser", new { userName = name, password = "pw", nickName = "N" });
        Assert.True(created.GetProperty("isMainUser").GetBoolean());
        var main = await host.SignIn(name, "pw");
        var sub = await main.Ok("/User/AddSubUser", new { userName = HostFixture.Unique("sub"), password = "pw" });
        // A sub-account gets group 4 and its creator as parent.
        Assert.Equal(4, sub.GetProperty("groupId").GetInt32());
        Assert.Equal(name, sub.GetProperty("parentUserName").GetString());
        // A whitespace-only userName is refused.
        await admin.Refused("/User/AddUser", new { userName = " ", password = "pw" });
    }

    [Fact]
    public async Task EditingAnAccountSavesItAndSignsItOut()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        var sub = await host.Sub(main);
        var subId = (await sub.Ok("/User/GetUser")).GetProperty("id").GetInt32();
        Assert.Equal("Renamed", (await main.Ok("/User/UpdateSubUser", new { id = subId, nickName = "Renamed" })).GetProperty("nickName").GetString());
        // After the edit, the sub's old token no longer authenticates.
        await sub.Refused("/User/GetUser", status: HttpStatusCode.Unauthorized);
        var mainId = (await main.Ok("/User/GetUser")).GetProperty("id").GetInt32();
        // Unlike main in AccountRuleTests, the admin may set shopPointsPerMonth, and the answer
        // echoes 50.
        Assert.Equal(50, (await admin.Ok("/User/UpdateUser", new { id = mainId, shopPointsPerMonth = 50 })).GetProperty("shopPointsPerMonth").GetInt32());
        await main.Refused("/User/GetUser", status: HttpStatusCode.Unauthorized);
    }

    [Fact]
    public async Task DeletesAnEmptyAccount()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        var id = (await main.Ok("/User/GetUser")).GetProperty("id").GetInt32();
        await admin.Ok("/User/DelUser?id=" + id);
        // Sql gives null when no row matches, which shows the row is gone.
        Assert.Null(await HostFixture.Sql("SELECT id FROM wxxd.user WHERE id = @p0", id));
        await main.Refused("/User/GetUser", status: HttpStatusCode.Unauthorized);
    }

    [Fact]
    public async Task ChangesOwnPasswordAndResetsAnothersSigningThemOut()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        await main.Ok("/User/ChangePassword", new { oldPassword = "pw", newPassword = "pw2" });
        // Changing its own password signs main out, so a new sign-in with pw2 is needed.
        await main.Refused("/User/GetUser", status: HttpStatusCode.Unauthorized);
        var again = await host.SignIn(main.UserName, "pw2");
        // The admin resets without oldPassword, and this signs out the session opened with pw2;
        // the final SignIn asserts that pw3 works.
        await admin.Ok("/User/ChangePassword", new { userName = main.UserName, newPassword = "pw3" });
        await again.Refused("/User/GetUser", status: HttpStatusCode.Unauthorized);
        await host.SignIn(main.UserName, "pw3");
    }

    [Fact]
    public async Task PointsAndBalanceLedgersList()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin, points: 100);
        await admin.Ok("/User/UpdateUserBalance", new { userName = main.UserName, operation = "充值", amount = 20, requestId = "b" });
        var points = await main.Ok("/User/GetUserPoints", new { });
        // The only points entry is the recharge the fixture made to give the account 100 points.
        Assert.Equal("充值", Assert.Single(points.GetProperty("items").EnumerateArray()).GetProperty("optionType").GetString());
        var balance = await admin.Ok("/User/GetUserBalance", new { userName = main.UserName });
        // The single balance entry shows 20, from the one recharge made.
        Assert.Equal(20m, Assert.Single(balance.GetProperty("items").EnumerateArray()).GetProperty("balance").GetDecimal());
        // No renewal has happened yet, so filtering by the renewal operation finds nothing.
        Assert.Equal(0, (await main.Ok("/User/GetUserPoints", new { operation = "续费" })).GetProperty("total").GetInt64());
    }

    [Fact]
    public async Task RechargesAndTransfersPoints()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin, points: 100);
        var sub = await host.Sub(main);
        var result = await main.Ok("/User/UpdateUserPoints", new { userName = sub.UserName, operation = "转移", amount = 40, requestId = "t1" });
        // result is the recipient's new total, 0 + 40, while the sender drops from 100 to 60.
        Assert.Equal(40m, result.GetProperty("result").GetDecimal());
        Assert.Equal(60m, (await main.Ok("/User/GetUser")).GetProperty("points").GetDecimal());
        Assert.Equal(40m, (await sub.Ok("/User/GetUser")).GetProperty("points").GetDecimal());
    }

    [Fact]
    public async Task RechargesAndSpendsBalance()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        await admin.Ok("/User/UpdateUserBalance", new { userName = main.UserName, operation = "充值", amount = 30, requestId = "b1" });
        var spent = await admin.Ok("/User/UpdateUserBalance", new { userName = main.UserName, operation = "消费", amount = 12.5, requestId = "b2" });
        // 30 − 12.5 leaves 17.5, which is both returned as result and shown in the profile.
        Assert.Equal(17.5m, spent.GetProperty("result").GetDecimal());
        Assert.Equal(17.5m, (await main.Ok("/User/GetUser")).GetProperty("balance").GetDecimal());
    }

    [Fact]
    public async Task TopUpNotesAreSubmittedProcessedAndListed()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        // AddUserTopUpMsg answers with the new note's id as a bare number.
        var id = (await main.Ok("/User/AddUserTopUpMsg", new { message = "paid 100" })).GetInt64();
        await admin.Ok("/User/UpdateUserTopUpMsg", new { id, result = "credited" });
        var note = Assert.Single((await main.Ok("/User/GetUserTopUpMsg", new { })).GetProperty("items").EnumerateArray());
        Assert.Equal("credited", note.GetProperty("result").GetString());
        // An empty message is refused.
        await main.Refused("/User/AddUserTopUpMsg", new { message = "" });
    }

    [Fact]
    public async Task TopUpQrcodeIsStoredAndRead()
    {
        var admin = await host.Admin();
        var code = HostFixture.Unique("ag");
        await admin.Ok("/User/UpdateTopUpQrcode", new { agentCode = code, qrcodeBase64 = "AAAA" });
        // A second update for the same agentCode replaces the stored image, so the main account
        // reads BBBB but may not change it.
        await admin.Ok("/User/UpdateTopUpQrcode", new { agentCode = code, qrcodeBase64 = "BBBB" });
        var main = await host.Main(admin);
        Assert.Equal("BBBB", (await main.Ok("/User/GetTopUpQrcode?agentCode=" + code)).GetString());
        await main.Refused("/User/UpdateTopUpQrcode", new { agentCode = code, qrcodeBase64 = "CCCC" });
    }

    [Fact]
    public async Task RenewsAShopWithPoints()
    {
        var main = await host.Main(await host.Admin(), points: 100);
        var shopId = HostFixture.Unique("R");
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId, shopAccount = "Renewed" });
        var renewed = await main.Ok("/User/ShopRenew", new { shopId, renewDuration = 2, remark = "two months" });
        // 100 points minus 60 for two months leaves 40.
        Assert.Equal(40m, renewed.GetProperty("userPoints").GetDecimal());
        var expire = renewed.GetProperty("expireTime").GetInt32();
        // expireTime is in Unix seconds, and a first two-month renewal should land between 58 and
        // 63 days ahead.
        Assert.InRange(DateTimeOffset.FromUnixTimeSeconds(expire).UtcDateTime, DateTime.UtcNow.AddDays(58), DateTime.UtcNow.AddDays(63));
        var ledger = await main.Ok("/User/GetUserPoints", new { operation = "续费" });
        // A two-month renewal is expected to leave two renewal ledger entries.
        Assert.Equal(2, ledger.GetProperty("total").GetInt64());
        var again = await main.Ok("/User/ShopRenew", new { shopId, renewDuration = 1 });
        // The one-month renewal ends later than the earlier two-month expiry, so it must extend
        // from the old expiry rather than from now.
        Assert.True(again.GetProperty("expireTime").GetInt32() > expire);
    }

    [Fact]
    public async Task OtherModulesReadShopExpiryAndShopListsFlagExpired()
    {
        var main = await host.Main(await host.Admin(), points: 100);
        var (expired, never, live) = (HostFixture.Unique("E"), HostFixture.Unique("E"), HostFixture.Unique("E"));
        await main.Ok("/v1/shop/AddShop", new { loginName = "a", shopId = expired });
        await main.Ok("/v1/shop/AddShop", new { loginName = "b", shopId = never });
        await main.Ok("/v1/shop/AddShop", new { loginName = "c", shopId = live });
        await main.Ok("/User/ShopRenew", new { shopId = live, renewDuration = 1 });
        // Writes a small expire_time straight into the table, which the shop list is expected to
        // flag as expired.
        await HostFixture.Sql("INSERT INTO wxxd.user_points_shop_expire (shop_id, expire_time) VALUES (@p0, 1000)", expired);
        // The services are resolved from a fresh scope, outside any HTTP request.
        using var scope = host.Factory.Services.CreateScope();
        var shops = scope.ServiceProvider.GetRequiredService<IShopQueryService>();
        // The renewed shop's expiry is compared with DateTime.Now, not UtcNow, and should be about
        // one month ahead.
        Assert.InRange(shops.GetExpireTime(live), DateTime.Now.AddDays(27), DateTime.Now.AddDays(32));
        // A shop that was never renewed reads as DateTime.MinValue, yet the shop list does not
        // flag it as expired.
        Assert.Equal(DateTime.MinValue, shops.GetExpireTime(never));
        var flags = (await main.Ok("/v1/shop/GetShops", new { })).GetProperty("items").EnumerateArray()
            .ToDictionary(s => s.GetProperty("shopId").GetString()!, s => s.GetProperty("isPointShopExpire").GetBoolean());
        Assert.True(flags[expired]);
        Assert.False(flags[never]);
        Assert.False(flags[live]);
    }

    [Fact]
    public async Task OtherModulesReadAUserAndItsMainAccount()
    {
        var main = await host.Main(await host.Admin());
        var sub = await host.Sub(main);
        using var scope = host.Factory.Services.CreateScope();
        var users = scope.ServiceProvider.GetRequiredService<IUserQueryService>();
        // GetUser on a sub returns its parent, and GetMainUser resolves the sub to that main
        // account.
        Assert.Equal(main.UserName, (await users.GetUser(sub.UserName)).ParentUserName);
        Assert.Equal(main.UserName, (await users.GetMainUser(sub.UserName)).UserName);
        // An unknown user throws AppException instead of returning null.
        await Assert.ThrowsAsync<MAX.Framework.Commons.AppException>(() => users.GetUser(HostFixture.Unique("none")));
    }
}
