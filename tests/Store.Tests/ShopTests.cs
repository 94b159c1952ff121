/*
 * Exercises the normal path of each shop endpoint, and most tests also check at least one refusal.
 * The areas covered are shops added, updated and deleted by their owner or the admin; listings
 * with quota; cookies and login state; admin quota and operator changes; merchant balances; the
 * waybill lifecycle; optimize results and remarks; addresses; purchase notes; and the Pdd and
 * Weidian shop endpoints. Ok returns the JSON body as a JsonElement, which Items and Field turn
 * into the page's items and one string per item. Rows that come from outside these endpoints, such
 * as erp and bxx tables, are seeded with HostFixture.Sql, which also checks stored values.
 */
using System.Text.Json;

namespace Store.Tests;

/// <summary>The shop jobs: shops, quotas, waybills, order data, PDD and Weidian shops.</summary>
[Collection(nameof(HostCollection))]
public class ShopTests(HostFixture host)
{
    /// <summary>
    /// Throws if the body has no items property, so it only suits paged bodies. Bare-array bodies
    /// such as the cookie list are enumerated directly.
    /// </summary>
    private static IEnumerable<JsonElement> Items(JsonElement page) => page.GetProperty("items").EnumerateArray();

    /// <summary>
    /// Keeps the item order. GetString throws on non-string values, so this is only used for string
    /// fields.
    /// </summary>
    private static IEnumerable<string?> Field(JsonElement page, string name) => Items(page).Select(i => i.GetProperty(name).GetString());

    /// <summary>
    /// The admin adds a shop for main by naming main's user. Main's listing holds exactly these two
    /// shops, with "given" before "own" even though "own" was added first.
    /// </summary>
    [Fact]
    public async Task AddsOwnShopAndAdminAddsForAnAccount()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        await main.Ok("/v1/shop/AddShop", new { loginName = "own", shopId = "A1", cookie = "c" });
        await admin.Ok("/v1/shop/AdminAddShop", new { shopUserName = main.UserName, loginName = "given", shopId = "A2" });
        Assert.Equal(["given", "own"], Field(await main.Ok("/v1/shop/GetShops", new { }), "loginName"));
    }

    /// <summary>
    /// UpdateShop finds the shop by login name and can change its shop id through newShopId; the
    /// admin variant picks the account by shopUserName. The one shop must show all three changes,
    /// so neither update overwrote the other's fields.
    /// </summary>
    [Fact]
    public async Task UpdatesShopAndAdminUpdatesAnAccountsShop()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId = "U1" });
        await main.Ok("/v1/shop/UpdateShop", new { loginName = "wx", notes = "mine", newShopId = "U2" });
        await admin.Ok("/v1/shop/AdminUpdateShop", new { shopUserName = main.UserName, loginName = "wx", shopAccount = "Acc" });
        var shop = Items(await main.Ok("/v1/shop/GetShops", new { })).Single();
        Assert.Equal(("mine", "U2", "Acc"), (shop.GetProperty("notes").GetString(), shop.GetProperty("shopId").GetString(), shop.GetProperty("shopAccount").GetString()));
        // An unknown login name is refused.
        await main.Refused("/v1/shop/UpdateShop", new { loginName = "none", notes = "x" });
    }

    /// <summary>
    /// After one owner delete and one admin delete the listing is empty, and deleting the same
    /// login name again is refused.
    /// </summary>
    [Fact]
    public async Task DeletesShopAndAdminDeletesAnAccountsShop()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        await main.Ok("/v1/shop/AddShop", new { loginName = "a" });
        await main.Ok("/v1/shop/AddShop", new { loginName = "b" });
        await main.Ok("/v1/shop/DeleteShop", new { loginName = "a" });
        await admin.Ok("/v1/shop/AdminDeleteShop", new { shopUserName = main.UserName, loginName = "b" });
        Assert.Empty(Items(await main.Ok("/v1/shop/GetShops", new { })));
        await main.Refused("/v1/shop/DeleteShop", new { loginName = "a" });
    }

    /// <summary>
    /// A new shop reports 300 remaining for the current local month. GetAllShops is admin-only,
    /// filters by userNames and reports a total that counts both accounts' shops. GetSelectionShops
    /// lists main's shop id, but not the other shop, which has no id.
    /// </summary>
    [Fact]
    public async Task ListsShopsWithQuotaAndAdminListsOtherAccountsShops()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        var other = await host.Main(admin);
        var shopId = HostFixture.Unique("Q");
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId });
        await other.Ok("/v1/shop/AddShop", new { loginName = "other" });
        var shop = Items(await main.Ok("/v1/shop/GetShops", new { })).Single();
        Assert.Equal(300, shop.GetProperty("addProductRemaining").GetInt32());
        Assert.Equal(DateTime.Now.Month, shop.GetProperty("addProductMonth").GetInt32());
        var all = await admin.Ok("/v1/shop/GetAllShops", new { userNames = new[] { main.UserName, other.UserName } });
        Assert.Equal(2, all.GetProperty("total").GetInt64());
        Assert.Equal([main.UserName], Field(await admin.Ok("/v1/shop/GetAllShops", new { userNames = new[] { main.UserName } }), "userName"));
        Assert.Equal([shopId], Field(await main.Ok("/v1/shop/GetSelectionShops", new { }), "shopId"));
        await main.Refused("/v1/shop/GetAllShops", new { });
    }

    [Fact]
    public async Task ListsShopsByLoginName()
    {
        var main = await host.Main(await host.Admin());
        await main.Ok("/v1/shop/AddShop", new { loginName = "same", shopId = "L1" });
        await main.Ok("/v1/shop/AddShop", new { loginName = "same", shopId = "L2" });
        await main.Ok("/v1/shop/AddShop", new { loginName = "else", shopId = "L3" });
        // The second part of Post's pair is the body, which here is a bare array rather than a
        // page.
        var (_, list) = await main.Post("/v1/shop/GetShopsByLoginName", new { loginName = "same" });
        // Both "same" shops come back in order L1 then L2, and "else" is left out.
        Assert.Equal(["L1", "L2"], list.EnumerateArray().Select(s => s.GetProperty("shopId").GetString()));
    }

    /// <summary>
    /// UpdateShopLogin replaces the cookie and login status of the shop with that login name. The
    /// cookie read returns one entry per requested shop id.
    /// </summary>
    [Fact]
    public async Task ReadsCookiesAndRefreshesLoginState()
    {
        var main = await host.Main(await host.Admin());
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId = "C1", cookie = "old" });
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx2", shopId = "C2", cookie = "two" });
        await main.Ok("/v1/shop/UpdateShopLogin", new { loginName = "wx", cookie = "new", loginStatus = "online" });
        var cookies = await main.Ok("/v1/shop/GetShopCookies", new { shopIds = new[] { "C1", "C2" } });
        // Sorting before the comparison makes the check independent of response order.
        Assert.Equal(["new", "two"], cookies.EnumerateArray().Select(c => c.GetProperty("cookies").GetString()).Order());
        Assert.Equal("online", Items(await main.Ok("/v1/shop/GetShops", new { loginNames = new[] { "wx" } })).Single().GetProperty("loginStatus").GetString());
        // An update that gives only a login name is refused.
        await main.Refused("/v1/shop/UpdateShopLogin", new { loginName = "wx" });
    }

    /// <summary>
    /// Listing shops first creates the quota row. The admin's new count then lands in both the
    /// quota table and the shop row. A shop id that was never added is refused, and so is a caller
    /// who is not the admin.
    /// </summary>
    [Fact]
    public async Task AdminSetsRemainingUploadQuota()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        var shopId = HostFixture.Unique("Q");
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId });
        await main.Ok("/v1/shop/GetShops", new { });
        await admin.Ok("/v1/shop/UpdateShopQuota", new { shopIds = new[] { shopId }, remainCount = 120 });
        Assert.Equal(120, await HostFixture.Sql("SELECT add_product_remaining FROM wxxd.shop_add_prod_count WHERE shop_id = @p0", shopId));
        Assert.Equal(120, await HostFixture.Sql("SELECT add_product_remaining FROM wxxd.shop WHERE shop_id = @p0", shopId));
        await admin.Refused("/v1/shop/UpdateShopQuota", new { shopIds = new[] { HostFixture.Unique("Q") }, remainCount = 1 });
        await main.Refused("/v1/shop/UpdateShopQuota", new { shopIds = new[] { shopId }, remainCount = 1 });
    }

    /// <summary>
    /// Assigning sets operateSubSaName on the shop, and an empty name clears it back to an empty
    /// string. A sub-account name that does not exist is refused.
    /// </summary>
    [Fact]
    public async Task AdminAssignsAndClearsSelectionOperator()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        var sub = await host.Sub(main);
        var loginName = HostFixture.Unique("op");
        await main.Ok("/v1/shop/AddShop", new { loginName });
        await admin.Ok("/v1/shop/AssignShopOperator", new { shopLoginNames = new[] { loginName }, operateSubSaName = sub.UserName });
        Assert.Equal(sub.UserName, Items(await main.Ok("/v1/shop/GetShops", new { })).Single().GetProperty("operateSubSaName").GetString());
        await admin.Ok("/v1/shop/AssignShopOperator", new { shopLoginNames = new[] { loginName }, operateSubSaName = "" });
        Assert.Equal("", Items(await main.Ok("/v1/shop/GetShops", new { })).Single().GetProperty("operateSubSaName").GetString());
        await admin.Refused("/v1/shop/AssignShopOperator", new { shopLoginNames = new[] { loginName }, operateSubSaName = HostFixture.Unique("none") });
    }

    /// <summary>
    /// Seeds a company shop whose app_key is main's shop id and whose manager is company+1. A group
    /// links the company to the user accounts company+1 (balance 5) and company+2 (balance 50). By
    /// company both accounts list as "high" then "low". By manager only "low" lists, and company+2,
    /// which is in the group but manages no shop, is refused.
    /// </summary>
    [Fact]
    public async Task ListsErpMerchantBalancesOfVisibleShops()
    {
        var main = await host.Main(await host.Admin());
        var shopId = HostFixture.Unique("P");
        // Capping at a quarter of long.MaxValue leaves room for the +1 and +2 offsets without
        // overflow.
        var company = Random.Shared.NextInt64(1, long.MaxValue / 4);
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId });
        await HostFixture.Sql("INSERT INTO erp.o_shop (id, corporate_account_user_id, app_key, manage_user_id) VALUES (@p0, @p0, @p1, @p2)", company, shopId, company + 1);
        await HostFixture.Sql("INSERT INTO erp.o_shop_group VALUES (@p0, @p1), (@p0, @p2)", company, company + 1, company + 2);
        await HostFixture.Sql("INSERT INTO erp.o_user_account (id, user_id, account_name, balance) VALUES (@p0, @p0, 'low', 5), (@p1, @p1, 'high', 50)", company + 1, company + 2);
        Assert.Equal(["high", "low"], Field(await main.Ok("/v1/shop/GetErpMerchants", new { corporateAccountUserId = company }), "accountName"));
        Assert.Equal(["low"], Field(await main.Ok("/v1/shop/GetErpMerchants", new { manageUserId = company + 1 }), "accountName"));
        await main.Refused("/v1/shop/GetErpMerchants", new { manageUserId = company + 2 });
    }

    /// <summary>
    /// Both imported waybills count under status 0. After w1 is deleted only w2 lists. Once w2 is
    /// reserved for O1, the admin's order-id search finds it, while main is refused that admin
    /// list.
    /// </summary>
    [Fact]
    public async Task ImportsDeletesAndListsWaybills()
    {
        var admin = await host.Admin();
        var main = await host.Main(admin);
        var (w1, w2) = (HostFixture.Unique("W"), HostFixture.Unique("W"));
        await main.Ok("/v1/shop/AddWaybill", new { deliveryId = "YT", deliveryName = "YTO", waybillId = w1, waybillPickupTime = DateTime.Today });
        await main.Ok("/v1/shop/AddWaybill", new { deliveryId = "YT", deliveryName = "YTO", waybillId = w2, bindOrderId = "O1" });
        Assert.Equal(2, (await main.Ok("/v1/shop/GetWaybills", new { status = new[] { 0 } })).GetProperty("total").GetInt64());
        await main.Ok("/v1/shop/DeleteWaybills", new { waybillIds = new[] { w1 } });
        Assert.Equal([w2], Field(await main.Ok("/v1/shop/GetWaybills", new { }), "waybillId"));
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId = "S1" });
        await main.Ok("/v1/shop/ReserveWaybill", new { shopId = "S1", orderId = "O1" });
        var all = await admin.Ok("/v1/shop/GetAllWaybills", new { orderIds = new[] { "O1" } });
        Assert.Contains(w2, Field(all, "waybillId"));
        await main.Refused("/v1/shop/GetAllWaybills", new { orderIds = new[] { "O1" } });
    }

    /// <summary>
    /// Reserving returns the dated waybill with status 1, and confirming use moves it to 2.
    /// SelectAndUseWaybill then takes the only free waybill for O2 and leaves it at 2 in one call.
    /// With none left, a further reservation is refused.
    /// </summary>
    [Fact]
    public async Task ReservesSelectsAndUsesConfirmsAndReleasesWaybills()
    {
        var main = await host.Main(await host.Admin());
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId = "S1" });
        var (dated, free) = (HostFixture.Unique("W"), HostFixture.Unique("W"));
        // The pickup time is the morning after the order time given below, and the reservation
        // must choose this waybill.
        await main.Ok("/v1/shop/AddWaybill", new { deliveryId = "YT", deliveryName = "YTO", waybillId = dated, waybillPickupTime = new DateTime(2026, 3, 4, 9, 0, 0) });
        var reserved = await main.Ok("/v1/shop/ReserveWaybill", new { shopId = "S1", orderId = "O1", orderTime = new DateTime(2026, 3, 3, 20, 0, 0) });
        Assert.Equal((dated, 1), (reserved.GetProperty("waybillId").GetString(), reserved.GetProperty("status").GetInt32()));
        await main.Ok("/v1/shop/UpdateWaybillUsage", new { shopId = "S1", orderId = "O1", waybillId = dated });
        await main.Ok("/v1/shop/AddWaybill", new { deliveryId = "YT", deliveryName = "YTO", waybillId = free, waybillPickupTime = DateTime.Today });
        await main.Ok("/v1/shop/SelectAndUseWaybill", new { shopId = "S1", orderId = "O2" });
        var states = Items(await main.Ok("/v1/shop/GetWaybills", new { })).ToDictionary(w => w.GetProperty("waybillId").GetString()!, w => w.GetProperty("status").GetInt32());
        Assert.Equal(2, states[dated]);
        Assert.Equal(2, states[free]);
        await main.Refused("/v1/shop/ReserveWaybill", new { shopId = "S1", orderId = "O3" });
    }

    /// <summary>
    /// The second save for the same shop and order replaces the first. The single record has the
    /// newer result and the waybill id that only the second call sent.
    /// </summary>
    [Fact]
    public async Task SavesAndListsOptimizeResults()
    {
        var main = await host.Main(await host.Admin());
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId = "S1" });
        var orderId = HostFixture.Unique("O");
        await main.Ok("/v1/shop/SaveExpressOptimizeResult", new { shopId = "S1", orderId, optimizeRst = "first" });
        await main.Ok("/v1/shop/SaveExpressOptimizeResult", new { shopId = "S1", orderId, optimizeRst = "second", waybillId = "W" });
        var result = Items(await main.Ok("/v1/shop/GetExpressOptimizeResults", new { orderIds = new[] { orderId } })).Single();
        Assert.Equal(("second", "W"), (result.GetProperty("optimizeRst").GetString(), result.GetProperty("waybillId").GetString()));
    }

    /// <summary>
    /// Saving an empty remark keeps the record, with an empty string, rather than removing it.
    /// </summary>
    [Fact]
    public async Task SavesClearsAndListsOptimizeRemarks()
    {
        var main = await host.Main(await host.Admin());
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId = "S1" });
        var orderId = HostFixture.Unique("O");
        await main.Ok("/v1/shop/SaveExpressOptimizeRemark", new { shopId = "S1", orderId, remark = "call first" });
        Assert.Equal(["call first"], Field(await main.Ok("/v1/shop/GetExpressOptimizeRemarks", new { orderIds = new[] { orderId } }), "remark"));
        await main.Ok("/v1/shop/SaveExpressOptimizeRemark", new { shopId = "S1", orderId, remark = "" });
        Assert.Equal([""], Field(await main.Ok("/v1/shop/GetExpressOptimizeRemarks", new { orderIds = new[] { orderId } }), "remark"));
    }

    /// <summary>
    /// S1 is saved twice but counts once, so the total is 2. Deleting S1 leaves S2, and an empty
    /// receiver is refused.
    /// </summary>
    [Fact]
    public async Task SavesListsAndDeletesDefaultAddresses()
    {
        var main = await host.Main(await host.Admin());
        await main.Ok("/v1/shop/AddShop", new { loginName = "a", shopId = "S1" });
        await main.Ok("/v1/shop/AddShop", new { loginName = "b", shopId = "S2" });
        foreach (var shopId in new[] { "S1", "S2", "S1" })
            await main.Ok("/v1/shop/SaveShopDefaultAddress", new { shopId, provinceName = "P", cityName = "C", countyName = "D", detailInfo = "street " + shopId, telNumber = "1", receiver = "R" });
        Assert.Equal(2, (await main.Ok("/v1/shop/GetShopDefaultAddresses", new { })).GetProperty("total").GetInt64());
        await main.Ok("/v1/shop/DeleteShopDefaultAddresses", new { shopIds = new[] { "S1" } });
        Assert.Equal(["S2"], Field(await main.Ok("/v1/shop/GetShopDefaultAddresses", new { }), "shopId"));
        await main.Refused("/v1/shop/SaveShopDefaultAddress", new { shopId = "S1", provinceName = "P", cityName = "C", countyName = "D", detailInfo = "x", telNumber = "1", receiver = "" });
    }

    /// <summary>
    /// The second save for the same order replaces the address, and a read without order ids is
    /// refused.
    /// </summary>
    [Fact]
    public async Task SavesAndReadsDecryptedOrderAddresses()
    {
        var main = await host.Main(await host.Admin());
        await main.Ok("/v1/shop/AddShop", new { loginName = "wx", shopId = "S1" });
        await main.Ok("/v1/shop/SaveOrderAddress", new { shopId = "S1", orderId = "O1", orderAddress = "first" });
        await main.Ok("/v1/shop/SaveOrderAddress", new { shopId = "S1", orderId = "O1", orderAddress = "second" });
        Assert.Equal(["second"], Field(await main.Ok("/v1/shop/GetOrderAddresses", new { orderIds = new[] { "O1" } }), "orderAddress"));
        await main.Refused("/v1/shop/GetOrderAddresses", new { });
    }

    /// <summary>
    /// Notes are stored under the main account's name even when the sub-account saves them. The
    /// sub's later save replaces main's note for the same spuCode. A sub-account naming another
    /// main account is refused.
    /// </summary>
    [Fact]
    public async Task PurchaseNotesAreSharedByTheMainAccount()
    {
        var main = await host.Main(await host.Admin());
        var sub = await host.Sub(main);
        await main.Ok("/v1/shop/SaveBuyUrlNote", new { spuCode = "SPU", buyUrlNotes = "from main" });
        await sub.Ok("/v1/shop/SaveBuyUrlNote", new { spuCode = "SPU", buyUrlNotes = "from sub" });
        var note = Items(await main.Ok("/v1/shop/GetBuyUrlNotes", new { spuCodes = new[] { "SPU" } })).Single();
        Assert.Equal((main.UserName, "from sub"), (note.GetProperty("userName").GetString(), note.GetProperty("buyUrlNotes").GetString()));
        await sub.Refused("/v1/shop/GetBuyUrlNotes", new { spuCodes = new[] { "SPU" }, mainUserName = "someone" });
    }

    /// <summary>
    /// The second save of p1 with the same login name and shop id updates that shop. It adds notes
    /// and keeps the mallId from the first save. UpdatePddShopLogin sets cookie and pddId by login
    /// name, and refreshing the deleted p2 is refused.
    /// </summary>
    [Fact]
    public async Task SavesRefreshesDeletesAndListsPddShops()
    {
        var main = await host.Main(await host.Admin());
        await main.Ok("/v1/shop/SavePddShop", new { loginName = "p1", shopId = "PS1", mallId = "M1" });
        await main.Ok("/v1/shop/SavePddShop", new { loginName = "p1", shopId = "PS1", notes = "again" });
        await main.Ok("/v1/shop/SavePddShop", new { loginName = "p2", shopId = "PS2" });
        await main.Ok("/v1/shop/UpdatePddShopLogin", new { loginName = "p1", cookie = "pc", pddId = "77" });
        await main.Ok("/v1/shop/DeletePddShop", new { loginName = "p2" });
        var shop = Items(await main.Ok("/v1/shop/GetPddShops", new { })).Single();
        Assert.Equal(("M1", "again", "77"), (shop.GetProperty("mallId").GetString(), shop.GetProperty("notes").GetString(), shop.GetProperty("pddId").GetString()));
        await main.Refused("/v1/shop/UpdatePddShopLogin", new { loginName = "p2", cookie = "x" });
    }

    /// <summary>
    /// Two bxx shop rows share one shop id and have no quota set. The admin listing filtered by
    /// owner creates one quota row at 300 and copies it onto both rows. A non-admin caller is
    /// refused.
    /// </summary>
    [Fact]
    public async Task AdminListsAllPddShopsWithSharedMonthlyQuota()
    {
        var admin = await host.Admin();
        var owner = HostFixture.Unique("own");
        var shopId = HostFixture.Unique("B");
        await HostFixture.Sql("INSERT INTO bxx.shop (login_name, shop_id, shop_account, user_name) VALUES ('b1', @p0, 'One', @p1), ('b2', @p0, 'Two', @p1)", shopId, owner);
        var page = await admin.Ok("/v1/shop/GetAllPddShops", new { searchUserName = owner });
        Assert.Equal([300, 300], Items(page).Select(s => s.GetProperty("addProductRemaining").GetInt32()));
        Assert.Equal(300, await HostFixture.Sql("SELECT add_product_remaining FROM bxx.shop_add_prod_count WHERE shop_id = @p0", shopId));
        Assert.Equal(2L, await HostFixture.Sql("SELECT COUNT(*) FROM bxx.shop WHERE shop_id = @p0 AND add_product_remaining = 300", shopId));
        await (await host.Main(admin)).Refused("/v1/shop/GetAllPddShops", new { });
    }

    /// <summary>
    /// "own" names main directly. "assigned" lists main's name after a comma in sub_user_name.
    /// "foreign" only has a name starting with main's name. Only "assigned" and "own" come back, in
    /// that order, and a shopIds filter cannot bring "foreign" in.
    /// </summary>
    [Fact]
    public async Task ListsPddAuthorisationOfOwnOrAssignedShops()
    {
        var main = await host.Main(await host.Admin());
        var (own, assigned, foreign) = (HostFixture.Unique("A"), HostFixture.Unique("A"), HostFixture.Unique("A"));
        await HostFixture.Sql("INSERT INTO bxx.shop (shop_id, user_name, sub_user_name) VALUES (@p0, @p3, ''), (@p1, 'someone', CONCAT('x,', @p3)), (@p2, 'someone', CONCAT(@p3, '2'))", own, assigned, foreign, main.UserName);
        await HostFixture.Sql("INSERT INTO bxx.shop_api_auth (ShopId, AppKey) VALUES (@p0, 'k0'), (@p1, 'k1'), (@p2, 'k2')", own, assigned, foreign);
        Assert.Equal(["k1", "k0"], Field(await main.Ok("/v1/shop/GetPddShopClients", new { }), "appKey"));
        Assert.Equal(["k1"], Field(await main.Ok("/v1/shop/GetPddShopClients", new { shopIds = new[] { assigned, foreign } }), "appKey"));
    }

    /// <summary>
    /// The single configured app is returned with its client id and an empty clientSecret.
    /// </summary>
    [Fact]
    public async Task ListsPddAppsFromConfiguration()
    {
        var main = await host.Main(await host.Admin());
        var (_, apps) = await main.Post("/v1/shop/GetPddClients");
        Assert.Equal("client-1", apps.EnumerateArray().Single().GetProperty("clientId").GetString());
        Assert.Equal("", apps.EnumerateArray().Single().GetProperty("clientSecret").GetString());
    }

    /// <summary>
    /// A second add with the same login name and shop id updates the notes instead of failing. Once
    /// main assigns the shop to sub, sub may refresh the cookie and token but may not delete the
    /// shop, while main may.
    /// </summary>
    [Fact]
    public async Task AddsUpdatesRefreshesAndDeletesWeidianShops()
    {
        var main = await host.Main(await host.Admin());
        var sub = await host.Sub(main);
        var shopId = HostFixture.Unique("D");
        await main.Ok("/v1/shop/AddWeidianShop", new { loginName = "wd", shopId });
        await main.Ok("/v1/shop/AddWeidianShop", new { loginName = "wd", shopId, notes = "imported again" });
        await main.Ok("/v1/shop/UpdateWeidianShop", new { loginName = "wd", subUserName = sub.UserName });
        await sub.Ok("/v1/shop/UpdateWeidianShopLogin", new { shopId, cookie = "wc", wdToken = "wt" });
        Assert.Equal("imported again|wc|wt", await HostFixture.Sql("SELECT CONCAT_WS('|', notes, cookie, wd_token) FROM weidian.shop WHERE shop_id = @p0", shopId));
        await sub.Refused("/v1/shop/DeleteWeidianShop", new { shopId });
        await main.Ok("/v1/shop/DeleteWeidianShop", new { shopId });
        // A null result means no row matched, so the shop row is gone.
        Assert.Null(await HostFixture.Sql("SELECT id FROM weidian.shop WHERE shop_id = @p0", shopId));
    }
}
