/*
 * Runs the shop rules end to end through the shared host fixture: what a sub-account sees and may
 * change, duplicate shops, all-or-nothing cookie reads, the monthly upload quota, waybill
 * uniqueness and states, cross-shop overwrites, and page-size bounds. Each test makes its own
 * accounts with host.Admin, host.Main and host.Sub. Ok is used where a call must succeed, and
 * Refused where it must fail; Refused's result is compared with the refusal text. HostFixture.Sql
 * seeds or reads tables directly. HostFixture.Unique supplies values that must not clash across
 * accounts.
 */
namespace Store.Tests;

/// <summary>The rules the shop jobs rest on: scope, uniqueness, quotas, waybill states, paging.</summary>
[Collection(nameof(HostCollection))]
public class ShopRuleTests(HostFixture host)
{
    /// <summary>
    /// Main adds three shops: one for ab, one for a second sub-account, and one with no
    /// sub-account. ab must list only the first.
    /// </summary>
    [Fact]
    public async Task SubAccountCannotAddShopAndSeesOnlyShopsAssignedToIt()
    {
        var main = await host.Main(await host.Admin());
        var ab = await host.Sub(main);
        // The second sub-account's name has ab's name as a prefix, so the test also shows that a
        // shared prefix grants no visibility.
        await main.Ok("/User/AddSubUser", new { userName = ab.UserName + "2", password = "pw" });
        await main.Ok("/v1/shop/AddShop", new { loginName = "mine", shopId = "X1", subUserName = ab.UserName });
        await main.Ok("/v1/shop/AddShop", new { loginName = "theirs", shopId = "X2", subUserName = ab.UserName + "2" });
        await main.Ok("/v1/shop/AddShop", new { loginName = "none", shopId = "X3" });
        // The assertion expects exactly one element, so it also fails if the unassigned X3
        // appears.
        var seen = (await ab.Ok("/v1/shop/GetShops", new { })).GetProperty("items").EnumerateArray().Select(s => s.GetProperty("loginName").GetString());
        Assert.Equal(["mine"], seen);
        // A sub-account may not create shops at all, nor update a shop assigned to another
        // sub-account.
        await ab.Refused("/v1/shop/AddShop", new { loginName = "new" });
        await ab.Refused("/v1/shop/UpdateShop", new { loginName = "theirs", notes = "x" });
    }

    /// <summary>
    /// Uniqueness is on login name plus shop id: repeating both is refused with the exact message,
    /// while the same login name with a new shop id is accepted.
    /// </summary>
    [Fact]
    public async Task DuplicateShopIsRefused()
    {
        var main = await host.Main(await host.Admin());
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId = "D1" });
        Assert.Equal("店铺已存在", await main.Refused("/v1/shop/AddShop", new { loginName = "wx", shopId = "D1" }));
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId = "D2" });
    }

    /// <summary>
    /// Each shop belongs to a different account. Asking for both cookies fails as a whole, rather
    /// than returning K1's cookie alone.
    /// </summary>
    [Fact]
    public async Task CookieReadIncludingAnInvisibleShopFailsWhole()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        var other = await host.Main(admin);
        await main.Ok("/v1/shop/AddShop", new { loginName = "a", shopId = "K1", cookie = "mine" });
        await other.Ok("/v1/shop/AddShop", new { loginName = "b", shopId = "K2", cookie = "theirs" });
        Assert.Equal("包含无权访问的店铺", await main.Refused("/v1/shop/GetShopCookies", new { shopIds = new[] { "K1", "K2" } }));
    }

    /// <summary>
    /// One Unique shop id is registered under two accounts. Listing shops creates the quota row at
    /// 300 and copies 300 and the current month onto both shop rows, even the one main never
    /// listed.
    /// </summary>
    [Fact]
    public async Task MonthlyQuotaRowIsCreatedAt300AndCopiedToShopRows()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        var other = await host.Main(admin);
        var shopId = HostFixture.Unique("Q");
        await main.Ok("/v1/shop/AddShop", new { loginName = "a", shopId });
        await other.Ok("/v1/shop/AddShop", new { loginName = "b", shopId });
        // A distinct value, so the later count shows the shop rows were overwritten from the quota
        // row.
        await HostFixture.Sql("UPDATE wxxd.shop SET add_product_remaining = 7 WHERE shop_id = @p0", shopId);
        await main.Ok("/v1/shop/GetShops", new { });
        Assert.Equal(300, await HostFixture.Sql("SELECT add_product_remaining FROM wxxd.shop_add_prod_count WHERE shop_id = @p0", shopId));
        Assert.Equal(2L, await HostFixture.Sql("SELECT COUNT(*) FROM wxxd.shop WHERE shop_id = @p0 AND add_product_remaining = 300 AND add_product_month = MONTH(NOW())", shopId));
    }

    /// <summary>
    /// Two separate accounts add the same number, and the second is refused.
    /// </summary>
    [Fact]
    public async Task WaybillNumberIsUniqueAcrossAccounts()
    {
        var admin = await host.Admin();
        var waybillId = HostFixture.Unique("W");
        await (await host.Main(admin)).Ok("/v1/shop/AddWaybill", new { deliveryId = "YT", deliveryName = "YTO", waybillId, bindOrderId = "O" });
        Assert.Equal("运单号已存在", await (await host.Main(admin)).Refused("/v1/shop/AddWaybill", new { deliveryId = "YT", deliveryName = "YTO", waybillId, bindOrderId = "O" }));
    }

    /// <summary>
    /// Repeating the reservation for S1 and O1 returns the same waybill rather than taking the
    /// second free one. O1 cannot then take a waybill for S2, and the unregistered shop S9 is
    /// refused.
    /// </summary>
    [Fact]
    public async Task ReservedWaybillIsReturnedAgainAndOrderCannotHoldAnotherShopsWaybill()
    {
        var main = await host.Main(await host.Admin());
        await main.Ok("/v1/shop/AddShop", new { loginName = "a", shopId = "S1" });
        await main.Ok("/v1/shop/AddShop", new { loginName = "b", shopId = "S2" });
        foreach (var waybillId in new[] { HostFixture.Unique("W"), HostFixture.Unique("W") })
            await main.Ok("/v1/shop/AddWaybill", new { deliveryId = "YT", deliveryName = "YTO", waybillId, bindOrderId = "O1" });
        var first = (await main.Ok("/v1/shop/ReserveWaybill", new { shopId = "S1", orderId = "O1" })).GetProperty("waybillId").GetString();
        Assert.Equal(first, (await main.Ok("/v1/shop/ReserveWaybill", new { shopId = "S1", orderId = "O1" })).GetProperty("waybillId").GetString());
        Assert.Equal("订单已绑定其他店铺的运单", await main.Refused("/v1/shop/ReserveWaybill", new { shopId = "S2", orderId = "O1" }));
        await main.Refused("/v1/shop/ReserveWaybill", new { shopId = "S9", orderId = "O1" });
    }

    /// <summary>
    /// One waybill is reserved, rolled back, reserved again and confirmed. A repeat confirm changes
    /// nothing, and a rollback after confirmation is refused.
    /// </summary>
    [Fact]
    public async Task ReleaseFreesTheWaybillAndConfirmingAUsedOneChangesNothing()
    {
        var main = await host.Main(await host.Admin());
        await main.Ok("/v1/shop/AddShop", new { loginName = "a", shopId = "S1" });
        var waybillId = HostFixture.Unique("W");
        await main.Ok("/v1/shop/AddWaybill", new { deliveryId = "YT", deliveryName = "YTO", waybillId, bindOrderId = "O1" });
        await main.Ok("/v1/shop/ReserveWaybill", new { shopId = "S1", orderId = "O1" });
        await main.Ok("/v1/shop/UpdateWaybillUsage", new { shopId = "S1", orderId = "O1", waybillId, isRollback = true });
        // CONCAT_WS skips NULLs but keeps empty strings, so "0||" means status 0 with empty order
        // and shop columns; NULLs would give just "0".
        Assert.Equal("0||", await HostFixture.Sql("SELECT CONCAT_WS('|', status, order_id, shop_id) FROM wxxd.express_optimize WHERE waybill_id = @p0", waybillId));
        await main.Ok("/v1/shop/ReserveWaybill", new { shopId = "S1", orderId = "O1" });
        await main.Ok("/v1/shop/UpdateWaybillUsage", new { shopId = "S1", orderId = "O1", waybillId });
        var used = await HostFixture.Sql("SELECT CONCAT_WS('|', status, use_time) FROM wxxd.express_optimize WHERE waybill_id = @p0", waybillId);
        await main.Ok("/v1/shop/UpdateWaybillUsage", new { shopId = "S1", orderId = "O1", waybillId });
        Assert.Equal(used, await HostFixture.Sql("SELECT CONCAT_WS('|', status, use_time) FROM wxxd.express_optimize WHERE waybill_id = @p0", waybillId));
        await main.Refused("/v1/shop/UpdateWaybillUsage", new { shopId = "S1", orderId = "O1", waybillId, isRollback = true });
    }

    /// <summary>
    /// After S1 saves both records for a Unique order, S2 is refused for each with the same
    /// message, and the stored result stays "one".
    /// </summary>
    [Fact]
    public async Task ResultOrRemarkOfOneShopCannotBeOverwrittenFromAnother()
    {
        var main = await host.Main(await host.Admin());
        await main.Ok("/v1/shop/AddShop", new { loginName = "a", shopId = "S1" });
        await main.Ok("/v1/shop/AddShop", new { loginName = "b", shopId = "S2" });
        var orderId = HostFixture.Unique("O");
        await main.Ok("/v1/shop/SaveExpressOptimizeResult", new { shopId = "S1", orderId, optimizeRst = "one" });
        await main.Ok("/v1/shop/SaveExpressOptimizeRemark", new { shopId = "S1", orderId, remark = "one" });
        Assert.Equal("订单属于其他店铺，不能覆盖记录", await main.Refused("/v1/shop/SaveExpressOptimizeResult", new { shopId = "S2", orderId, optimizeRst = "two" }));
        Assert.Equal("订单属于其他店铺，不能覆盖记录", await main.Refused("/v1/shop/SaveExpressOptimizeRemark", new { shopId = "S2", orderId, remark = "two" }));
        Assert.Equal("one", await HostFixture.Sql("SELECT optimize_rst FROM wxxd.express_optimize_rst WHERE order_id = @p0", orderId));
    }

    /// <summary>
    /// Valid sizes run from 1 to 500 inclusive. 0 and 501 are refused on three list endpoints, and
    /// 500 is accepted.
    /// </summary>
    [Fact]
    public async Task PageSizeOutsideOneTo500IsRefused()
    {
        var main = await host.Main(await host.Admin());
        await main.Refused("/v1/shop/GetShops", new { pageSize = 501 });
        await main.Refused("/v1/shop/GetWaybills", new { pageSize = 0 });
        await main.Refused("/v1/shop/GetPddShopClients", new { pageSize = 501 });
        await main.Ok("/v1/shop/GetShops", new { pageSize = 500 });
    }
}
