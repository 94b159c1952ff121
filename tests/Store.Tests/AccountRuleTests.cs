/*
 * Checks over HTTP the refusals and limits of the account endpoints: fields and actions a main
 * account may not touch, accounts it may not reach, point and balance limits, repeated request
 * ids, renewal cost, guarded deletion and the old-password check. Each test builds its own admin,
 * main and sub accounts through the shared HostFixture, so names never clash. Results come back
 * through Caller.Ok and Caller.Refused, where Refused expects a 400 by default and returns the
 * error message. A few tests go around the API with HostFixture.Sql, either to reshape a row or to
 * confirm that nothing was written.
 */
namespace Store.Tests;

/// <summary>The rules the account jobs rest on: who may do what, and what is refused.</summary>
[Collection(nameof(HostCollection))]
public class AccountRuleTests(HostFixture host)
{
    [Fact]
    public async Task NonAdminCannotCreateMainAccountOrSetBillingFields()
    {
        var main = await host.Main(await host.Admin());
        await main.Refused("/User/AddUser", new { userName = HostFixture.Unique("m"), password = "pw" });
        // A plain AddSubUser succeeds in AccountTests, so these two refusals rest on the extra
        // shopPointsPerMonth and saLevel fields alone.
        await main.Refused("/User/AddSubUser", new { userName = HostFixture.Unique("s"), password = "pw", shopPointsPerMonth = 1 });
        await main.Refused("/User/AddSubUser", new { userName = HostFixture.Unique("s"), password = "pw", saLevel = 1 });
        var id = (await main.Ok("/User/GetUser")).GetProperty("id").GetInt32();
        // A main account may not set postagePerOrder even on its own id, while AccountTests shows
        // the admin setting shopPointsPerMonth through the same endpoint.
        await main.Refused("/User/UpdateUser", new { id, postagePerOrder = 0 });
    }

    [Fact]
    public async Task MainAccountManagesOnlyItsOwnSubAccountsAndNeverAnAdmin()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        var other = await host.Main(admin);
        var otherSub = await host.Sub(other);
        var otherSubId = (await otherSub.Ok("/User/GetUser")).GetProperty("id").GetInt32();
        // Each of these refusals targets a sub-account of a different main account, reached by id,
        // by userName and by parent name.
        await main.Refused("/User/UpdateSubUser", new { id = otherSubId, nickName = "x" });
        await main.Refused("/User/GetUser?userName=" + otherSub.UserName);
        await main.Refused("/User/GetSubUser", new { parentUserName = other.UserName });
        // Turns the admin row into a sub-account of main (group 4 is what AddSubUser assigns, per
        // AccountTests) but leaves its admin level in place, to show that parentage alone does not
        // let main reach an admin.
        await HostFixture.Sql("UPDATE wxxd.user SET parent_user_name = @p0, group_id = 4 WHERE user_name = @p1", main.UserName, admin.UserName);
        var adminId = (await admin.Ok("/User/GetUser")).GetProperty("id").GetInt32();
        await main.Refused("/User/UpdateSubUser", new { id = adminId, nickName = "x" });
        await main.Refused("/User/ChangePassword", new { userName = admin.UserName, newPassword = "x" });
        // The reparented admin also stays out of main's sub-account list, which is therefore
        // empty.
        Assert.Equal(0, (await main.Ok("/User/GetSubUser", new { })).GetProperty("total").GetInt64());
    }

    [Fact]
    public async Task TransferBeyondPointsAndRepeatedRequestIdAreRefused()
    {
        // Worked case: the account starts with 10 points. Transferring 11 fails with the
        // insufficient-points message and transferring 4 succeeds. Resending requestId x2 is
        // refused, so the balance ends at 10 − 4 = 6 rather than 2.
        var main = await host.Main(await host.Admin(), points: 10);
        var sub = await host.Sub(main);
        Assert.Equal("积分不足", await main.Refused("/User/UpdateUserPoints", new { userName = sub.UserName, operation = "转移", amount = 11, requestId = "x1" }));
        await main.Ok("/User/UpdateUserPoints", new { userName = sub.UserName, operation = "转移", amount = 4, requestId = "x2" });
        await main.Refused("/User/UpdateUserPoints", new { userName = sub.UserName, operation = "转移", amount = 4, requestId = "x2" });
        Assert.Equal(6m, (await main.Ok("/User/GetUser")).GetProperty("points").GetDecimal());
        // A main account may transfer points to its sub but may not recharge it.
        await main.Refused("/User/UpdateUserPoints", new { userName = sub.UserName, operation = "充值", amount = 1, requestId = "x3" });
    }

    [Fact]
    public async Task BalanceSpendBelowZeroIsRefused()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        await admin.Ok("/User/UpdateUserBalance", new { userName = main.UserName, operation = "充值", amount = 30, requestId = "c1" });
        // A balance of 30 cannot cover a spend of 50, and the refused spend leaves the balance at
        // 30.
        Assert.Equal("余额不足", await admin.Refused("/User/UpdateUserBalance", new { userName = main.UserName, operation = "消费", amount = 50, requestId = "c2" }));
        Assert.Equal(30m, (await main.Ok("/User/GetUser")).GetProperty("balance").GetDecimal());
    }

    [Fact]
    public async Task RenewalWithoutPointsOrOfAnotherAccountsShopIsRefusedAndWritesNothing()
    {
        var admin = await host.Admin();
        var poor = await host.Main(admin, points: 29);
        var shopId = HostFixture.Unique("N");
        await poor.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId });
        // In RenewsAShopWithPoints a month costs 30 points, so 29 points falls one short.
        Assert.Equal("积分不足", await poor.Refused("/User/ShopRenew", new { shopId, renewDuration = 1 }));
        var rich = await host.Main(admin, points: 100);
        // rich has points to spare but the shop belongs to poor. The three checks after this line
        // confirm that no refusal charged points, stored an expiry or wrote a renewal ledger
        // entry.
        await rich.Refused("/User/ShopRenew", new { shopId, renewDuration = 1 });
        Assert.Equal(100m, (await rich.Ok("/User/GetUser")).GetProperty("points").GetDecimal());
        Assert.Equal(0L, await HostFixture.Sql("SELECT COUNT(*) FROM wxxd.user_points_shop_expire WHERE shop_id = @p0", shopId));
        Assert.Equal(0, (await rich.Ok("/User/GetUserPoints", new { operation = "续费" })).GetProperty("total").GetInt64());
        await rich.Refused("/User/ShopRenew", new { shopId, renewDuration = 121 });
    }

    [Fact]
    public async Task AccountWithPointsChildrenOrShopsIsNotDeleted()
    {
        var admin = await host.Admin();
        // Local helper that reads a caller's own id from its profile.
        async Task<int> Id(Caller c) => (await c.Ok("/User/GetUser")).GetProperty("id").GetInt32();
        var withPoints = await host.Main(admin, points: 1);
        // Each of the three accounts holds one blocker: points, a sub-account or a shop.
        await admin.Refused("/User/DelUser?id=" + await Id(withPoints));
        var withChild = await host.Main(admin);
        await host.Sub(withChild);
        await admin.Refused("/User/DelUser?id=" + await Id(withChild));
        var withShop = await host.Main(admin);
        await withShop.Ok("/v1/shop/AddShop", new { loginName = "wx" });
        await admin.Refused("/User/DelUser?id=" + await Id(withShop));
        // DeletesAnEmptyAccount shows that deletion signs the account out, so a successful call
        // here shows that the shop owner survived.
        await withShop.Ok("/User/GetUser");
    }

    [Fact]
    public async Task WrongOldPasswordIsRefused()
    {
        var main = await host.Main(await host.Admin());
        Assert.Equal("原密码错误", await main.Refused("/User/ChangePassword", new { oldPassword = "bad", newPassword = "new" }));
        // Changing one's own password without oldPassword is refused as well.
        await main.Refused("/User/ChangePassword", new { newPassword = "new" });
        // SignIn asserts 200, so this proves the password is still pw.
        await host.SignIn(main.UserName, "pw");
    }
}
