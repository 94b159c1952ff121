/*
 * Serves the signed-in user's shop operations. It lists the configured PDD app clients and returns
 * PDD tokens and authorisation rows only for shops the caller owns or is shared on. For super
 * admins it pages all shops and resets each shop's monthly product-add quota. It also creates,
 * updates and deletes Weidian shop rows. Every public method resolves the caller through Actor,
 * which throws when nobody is logged in; the read-then-write methods run in a serializable unit of
 * work and commit only at the end.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Text.Json;
using FreeSql;
using MAX.Core.DependencyInjection;
using MAX.Framework.Commons;
using MAX.Framework.Security;
using MAX.Framework.Validation;
using Microsoft.Extensions.Configuration;
using Store.Shops.Dtos;
using Store.Shops.Entities;
using Store.Shops.Mappers;
using Store.Users.Contracts;
using Store.Users.Contracts.Dtos;
using Store.Users.Contracts.Enums;

namespace Store.Shops.Services;

public sealed class ShopManagementService(IFreeSql db, ICurrentUser currentUser, IUserQueryService users, IConfiguration configuration, PddTokenClient tokenClient) : ITransientDependency
{
    public async Task<IReadOnlyList<PddClientInfo>> GetPddClients()
    {
        var actor = await Actor();
        // A missing section binds to null, so the fallback yields an empty list, which then fails
        // the completeness check below.
        var clients = configuration.GetSection("Shops:PddClients").Get<List<PddClientInfo>>() ?? [];
        if (clients.Count == 0 || clients.Any(c => string.IsNullOrWhiteSpace(c.ClientId) || string.IsNullOrWhiteSpace(c.ClientSecret) || string.IsNullOrWhiteSpace(c.RedirectUri)))
            throw new AppException("尚未完整配置拼多多应用信息", 2001);
        // The app secret stays on the server: only an administrator reads it.
        if (actor.SaLevel != UserAdminLevel.SuperAdmin) clients.ForEach(c => c.ClientSecret = "");
        return clients;
    }

    public async Task<JsonElement> GetPddToken(PddTokenRequest request, CancellationToken ct = default)
    {
        RequestValidator.Validate(request);
        var actor = await Actor();
        var name = actor.UserName;
        // Wrapping both the name and SubUserName in commas makes the substring test match whole
        // entries only: for name "ab", ",abc,ab," contains ",ab," but ",abc," does not.
        var member = "," + name + ",";
        // The token is fetched only after at least one shop with this MallId is found that the
        // caller owns or is listed on.
        if (!await db.Select<PddShopEntity>().Where(s => s.MallId == request.MallId && (s.UserName == name || ("," + s.SubUserName + ",").Contains(member))).AnyAsync(ct))
            throw new AppException("店铺不存在或无读取令牌权限", 2001);
        return await tokenClient.GetToken(request.MallId, ct);
    }

    /// <summary>
    /// PDD authorisation rows of the bxx.shop shops the caller owns or is assigned, the same shops
    /// GetPddToken allows, narrowed to ShopIds when given.
    /// </summary>
    public async Task<ShopPage<ShopClientInfo>> GetShopClientInfo(ShopClientSearchRequest request, CancellationToken ct = default)
    {
        RequestValidator.Validate(request);
        ValidatePage(request.Page, request.PageSize);
        var name = (await Actor()).UserName; var member = "," + name + ",";
        // Shop rows with an empty ShopId are skipped. A null ShopIds list means no narrowing,
        // while an empty list matches nothing.
        var shopIds = await db.Select<PddShopEntity>().Where(s => s.ShopId != "" && (s.UserName == name || ("," + s.SubUserName + ",").Contains(member)))
            .WhereIf(request.ShopIds != null, s => request.ShopIds.Contains(s.ShopId))
            .Distinct().ToListAsync(s => s.ShopId, ct);
        var query = db.Select<ShopApiAuthEntity>().Where(a => shopIds.Contains(a.ShopId));
        // Counted before paging, so total is the size of the whole result, not of the page.
        var total = await query.CountAsync(ct);
        var rows = await query.OrderByDescending(a => a.Id).Page(request.Page, request.PageSize).ToListAsync(ct);
        return new ShopPage<ShopClientInfo>(rows.Select(new ShopMapper().ToClientInfo).ToList(), total);
    }

    public async Task<ShopPage<ShopInfo>> GetAdminShops(ShopSearchRequest request, CancellationToken ct = default)
    {
        RequestValidator.Validate(request);
        ValidatePage(request.Page, request.PageSize);
        var actor = await Actor();
        if (actor.SaLevel != UserAdminLevel.SuperAdmin)
            throw new AppException("仅管理员可查询全部店铺", 2001);
        // Commit is reached only at the end of the try block, so any exception or cancellation
        // before it leaves the transaction uncommitted when the unit of work is disposed.
        var work = db.CreateUnitOfWork();
        try
        {
            work.IsolationLevel = IsolationLevel.Serializable;
            work.GetOrBeginTransaction();
            var orm = work.Orm;
            // Rows pass when Cookie is empty or ShopId is set. Each WhereIf adds its filter only
            // when that field is given: text fields match by substring, OperateSubSaName by
            // equality and the lists by membership.
            var query = orm.Select<PddShopEntity>().Where(s => s.Cookie == "" || s.ShopId != "")
                .WhereIf(!string.IsNullOrEmpty(request.SearchId), s => s.ShopId.Contains(request.SearchId))
                .WhereIf(!string.IsNullOrEmpty(request.SearchUserName), s => s.UserName.Contains(request.SearchUserName))
                .WhereIf(!string.IsNullOrEmpty(request.SearchLoginName), s => s.LoginName.Contains(request.SearchLoginName))
                .WhereIf(!string.IsNullOrEmpty(request.SearchName), s => s.ShopAccount.Contains(request.SearchName))
                .WhereIf(!string.IsNullOrEmpty(request.SearchNotes), s => s.Notes.Contains(request.SearchNotes))
                .WhereIf(!string.IsNullOrEmpty(request.OperateSubSaName), s => s.OperateSubSaName == request.OperateSubSaName)
                .WhereIf(request.ShopIds != null, s => request.ShopIds.Contains(s.ShopId))
                .WhereIf(request.ShopNames != null, s => request.ShopNames.Contains(s.ShopAccount))
                .WhereIf(request.ShopNotes != null, s => request.ShopNotes.Contains(s.Notes));
            var total = await query.CountAsync(ct);
            var shopRows = await query.OrderByDescending(s => s.Id).Page(request.Page, request.PageSize).ToListAsync(ct);
            var shops = shopRows.Select(new ShopMapper().ToInfo).ToList();
            // Only the month number is compared, taken from local server time.
            var month = DateTime.Now.Month;
            // Shops on this page are grouped by ShopId, so each quota row is handled once, and the
            // groups are visited in ordinal key order, so the row locks are taken in ascending key
            // order.
            foreach (var group in shops.Where(s => s.ShopId != "").GroupBy(s => s.ShopId).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
            // FOR UPDATE holds the quota row locked inside the serializable transaction until it
            // ends.
            var quota = await orm.Select<ShopProductQuotaEntity>().Where(q => q.ShopId == group.Key).ForUpdate().FirstAsync(ct);
            if (quota == null)
            {
                // A shop with no quota row gets one for the current month with 300 adds left,
                // labelled with the first page row's ShopAccount.
                quota = new ShopProductQuotaEntity { ShopId = group.Key, ShopAccount = group.First().ShopAccount, AddProductMonth = month, AddProductRemaining = 300 };
                await orm.Insert(quota).ExecuteAffrowsAsync(ct);
            }
            else if (quota.AddProductMonth != month)
            {
                quota.AddProductMonth = month;
                quota.AddProductRemaining = 300;
                await orm.Update<ShopProductQuotaEntity>()
                    .Where(q => q.ShopId == group.Key)
                    .Set(q => q.AddProductMonth, month)
                    .Set(q => q.AddProductRemaining, 300)
                    .ExecuteAffrowsAsync(ct);
            }
            // Copies the quota onto every PDD shop row with this ShopId, including rows outside
            // the current page.
            await orm.Update<PddShopEntity>()
                .Where(s => s.ShopId == group.Key)
                .Set(s => s.AddProductMonth, quota.AddProductMonth)
                .Set(s => s.AddProductRemaining, quota.AddProductRemaining)
                .ExecuteAffrowsAsync(ct);
            // Patches the mapped results so the returned page shows the values just written.
            foreach (var item in group) { item.AddProductMonth = quota.AddProductMonth; item.AddProductRemaining = quota.AddProductRemaining; }
            }
            // Checked before Commit so that a cancelled request never commits its quota changes.
            ct.ThrowIfCancellationRequested();
            work.Commit();
            return new ShopPage<ShopInfo>(shops, total);
        }
        finally { work.Dispose(); }
    }

    /// <summary>
    /// With create true, a missing row is inserted; with create false, only an existing row is
    /// updated.
    /// </summary>
    public async Task SaveWeidian(WeidianSaveRequest request, bool create, CancellationToken ct = default)
    {
        RequestValidator.Validate(request);
        if (request.LoginName.Length > 255) throw new ValidationException("店铺登录名不能超过255个字符");
        var actor = (await Actor()).UserName; var member = "," + actor + ",";
        var work = db.CreateUnitOfWork();
        try
        {
            work.IsolationLevel = IsolationLevel.Serializable;
            work.GetOrBeginTransaction();
            var orm = work.Orm;
            // Locks rows with this LoginName. The owner always matches, while users listed in
            // SubUserName match only when updating. An optional ShopId narrows the match when one
            // login name has several shops.
            var matched = await orm.Select<WeidianShopEntity>()
                .Where(s => s.LoginName == request.LoginName)
                .Where(s => s.UserName == actor || (!create && ("," + s.SubUserName + ",").Contains(member)))
                .WhereIf(!string.IsNullOrEmpty(request.ShopId), s => s.ShopId == request.ShopId)
                .ForUpdate()
                .ToListAsync(ct);
            if (matched.Count > 1)
                throw new AppException("登录名对应多个店铺，请指定店铺ID", 2001);
            // At this point there is at most one match, so SingleOrDefault returns either that row
            // or null.
            var shop = matched.SingleOrDefault();
            if (shop == null)
            {
                if (!create) throw new AppException("店铺不存在或无操作权限", 2001);
                // The new row belongs to the caller, and any optional field left null is stored as
                // an empty string.
                await orm.Insert(new WeidianShopEntity { LoginName = request.LoginName, UserName = actor, ShopId = request.ShopId ?? "", LoginPass = request.LoginPass ?? "", Cookie = request.Cookie ?? "", Cookie2 = request.Cookie2 ?? "", WdToken = request.WdToken ?? "", MallId = request.MallId ?? "", ShopAccount = request.ShopAccount ?? "", SubUserName = request.SubUserName ?? "", GroupName = request.GroupName ?? "", Notes = request.Notes ?? "", LoginStatus = request.LoginStatus ?? "", AddTime = DateTime.Now, MdyTime = DateTime.Now }).ExecuteAffrowsAsync(ct);
            }
            else
            {
                // Shared users may edit the other fields, but only the owner may change the
                // SubUserName list.
                if (request.SubUserName != null && shop.UserName != actor) throw new AppException("只有店铺所有者可以修改分配账号", 2001);
                // Only fields sent as non-null are set: null leaves a column unchanged and an
                // empty string clears it. MdyTime is always refreshed, and NewShopId renames
                // ShopId because request.ShopId is used only to find the row.
                var update = orm.Update<WeidianShopEntity>().Where(s => s.Id == shop.Id).Set(s => s.MdyTime, DateTime.Now);
                if (request.LoginPass != null) update.Set(s => s.LoginPass, request.LoginPass);
                if (request.Cookie != null) update.Set(s => s.Cookie, request.Cookie);
                if (request.Cookie2 != null) update.Set(s => s.Cookie2, request.Cookie2);
                if (request.WdToken != null) update.Set(s => s.WdToken, request.WdToken);
                if (request.NewShopId != null) update.Set(s => s.ShopId, request.NewShopId);
                if (request.MallId != null) update.Set(s => s.MallId, request.MallId);
                if (request.ShopAccount != null) update.Set(s => s.ShopAccount, request.ShopAccount);
                if (request.SubUserName != null) update.Set(s => s.SubUserName, request.SubUserName);
                if (request.GroupName != null) update.Set(s => s.GroupName, request.GroupName);
                if (request.Notes != null) update.Set(s => s.Notes, request.Notes);
                if (request.LoginStatus != null) update.Set(s => s.LoginStatus, request.LoginStatus);
                await update.ExecuteAffrowsAsync(ct);
            }
            ct.ThrowIfCancellationRequested();
            work.Commit();
        }
        finally { work.Dispose(); }
    }

    public async Task UpdateWeidianCookie(WeidianCookieRequest request, CancellationToken ct = default)
    {
        RequestValidator.Validate(request);
        // Fails only when both are null or empty; a WdToken alone is not accepted.
        if (string.IsNullOrEmpty(request.Cookie) && string.IsNullOrEmpty(request.LoginStatus)) throw new ValidationException("Cookie和登录状态不能全为空");
        var name = (await Actor()).UserName; var member = "," + name + ",";
        // The check and the update use the same owner-or-shared filter, so the update can touch
        // every reachable row with this ShopId.
        if (!await db.Select<WeidianShopEntity>().Where(s => s.ShopId == request.ShopId && (s.UserName == name || ("," + s.SubUserName + ",").Contains(member))).AnyAsync(ct))
            throw new AppException("店铺不存在或无操作权限", 2001);
        var update = db.Update<WeidianShopEntity>().Where(s => s.ShopId == request.ShopId && (s.UserName == name || ("," + s.SubUserName + ",").Contains(member))).Set(s => s.MdyTime, DateTime.Now);
        if (request.Cookie != null) update.Set(s => s.Cookie, request.Cookie);
        if (request.WdToken != null) update.Set(s => s.WdToken, request.WdToken);
        if (request.LoginStatus != null) update.Set(s => s.LoginStatus, request.LoginStatus);
        await update.ExecuteAffrowsAsync(ct);
    }

    public async Task DeleteWeidian(ShopIdRequest request, CancellationToken ct = default)
    {
        RequestValidator.Validate(request);
        var actor = await Actor();
        // Only owners can delete, and all of their rows with this ShopId are removed. Shared users
        // and missing shops both get the same error because no row is affected.
        if (await db.Delete<WeidianShopEntity>().Where(s => s.ShopId == request.ShopId && s.UserName == actor.UserName).ExecuteAffrowsAsync(ct) == 0)
            throw new AppException("店铺不存在或无删除权限", 2001);
    }

    private async Task<UserInfo> Actor()
    {
        if (!currentUser.IsAuthenticated || string.IsNullOrWhiteSpace(currentUser.UserName))
            throw new UnauthorizedAccessException("请先登录");
        // The returned UserInfo supplies the UserName used in ownership filters and the SaLevel
        // used for admin checks.
        return await users.GetUser(currentUser.UserName);
    }

    private static void ValidatePage(int page, int size)
    {
        // The offset is computed as a long so it cannot overflow: page 5,000,000 with size 500
        // gives 2,499,999,500, which is above int.MaxValue and is rejected.
        if (page < 1 || size < 1 || size > 500 || (long)(page - 1) * size > int.MaxValue)
            throw new ValidationException("页码必须大于0，每页数量必须为1至500，分页偏移不能超限");
    }
}
