/*
 * Manages shop login records and the data hung off them: monthly add-product quotas, ERP account
 * lookups, per-order optimize results and remarks, a second table of Pdd login shops, cached token
 * lists, a pool of waybill numbers, default and per-order addresses, and buy-URL notes. Most
 * public methods validate the request, resolve the caller with Actor, and limit rows with Scope or
 * VisibleIds. Scope maps a sub-account to its main account and tests membership in a
 * comma-separated SubUserName column. Admin variants skip that scope but first require a super
 * admin. Read-then-write operations run in a serializable unit of work, lock rows with ForUpdate,
 * check cancellation and only then commit.
 */
namespace Store.Shops.Services;

using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq.Expressions;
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
using Store.Shops.Repositories;
using Store.Users.Contracts;
using Store.Users.Contracts.Dtos;
using Store.Users.Contracts.Enums;
using Store.Users.Entities;

/// <summary>
/// Keeps no state of its own beyond the constructor parameters. Each call resolves the caller
/// afresh through Actor, and every query goes through the injected IFreeSql or a unit of work
/// created from it.
/// </summary>
public sealed class ShopService(IFreeSql db,ICurrentUser currentUser,IUserQueryService users,
PddTokenClient tokens,IConfiguration configuration,IShopRepository shops):ITransientDependency
{
    /// <summary>
    /// Anonymous callers, and callers with a blank name, fail with UnauthorizedAccessException
    /// before any user lookup. Every method that starts with Actor is therefore closed to
    /// unauthenticated use.
    /// </summary>
    private async Task<UserInfo> Actor(){if(!currentUser.IsAuthenticated||string.IsNullOrWhiteSpace(currentUser.UserName))throw new UnauthorizedAccessException("请先登录");return await users.GetUser(currentUser.UserName);}
    /// <summary>
    /// Only SaLevel SuperAdmin passes. Every admin flag and admin-only method in this class goes
    /// through this check.
    /// </summary>
    private static void RequireAdmin(UserInfo actor){if(actor.SaLevel!=UserAdminLevel.SuperAdmin)throw new AppException("仅管理员可执行此操作");}
    /// <summary>
    /// Returns the account that owns shops for this caller. Main users and super admins act under
    /// their own name, and any other account acts under its ParentUserName. A sub-account with no
    /// parent throws rather than falling back to its own name.
    /// </summary>
    private static string MainName(UserInfo actor){return actor.GroupId==UserGroup.MainUser||actor.SaLevel==UserAdminLevel.SuperAdmin?actor.UserName:string.IsNullOrWhiteSpace(actor.ParentUserName)?throw new AppException("子账号缺少所属主账号"):actor.ParentUserName!;}
    /// <summary>
    /// The caller sees rows owned by its main account. A main account (main is true) sees all of
    /// them, while a sub-account also needs its name inside SubUserName. Both sides are wrapped in
    /// commas so only whole names match: SubUserName "a1,b2" becomes ",a1,b2,", which contains
    /// ",b2," but not ",b,".
    /// </summary>
    private static Expression<Func<ShopEntity,bool>> Scope(UserInfo actor){var owner=MainName(actor);var main=owner==actor.UserName;var member=","+actor.UserName+",";return s=>s.UserName==owner&&(main||("," +s.SubUserName+",").Contains(member));}
    /// <summary>
    /// Returns the distinct, non-empty ShopIds in the caller's scope. ERP shops, optimize results,
    /// remarks and addresses are filtered against this list instead of being joined to shops. A
    /// shop row with an empty ShopId therefore grants access to nothing.
    /// </summary>
    private Task<List<string>> VisibleIds(UserInfo actor,CancellationToken ct)=>db.Select<ShopEntity>().Where(Scope(actor)).Where(s=>s.ShopId!="").Distinct().ToListAsync(s=>s.ShopId,ct);
    /// <summary>
    /// Takes the ORM as a parameter so that callers inside a unit of work run the check on the
    /// transaction's connection. It throws when no shop row in scope carries this ShopId.
    /// </summary>
    private static async Task RequireShop(IFreeSql orm,UserInfo actor,string shopId,CancellationToken ct){if(!await orm.Select<ShopEntity>().Where(Scope(actor)).Where(s=>s.ShopId==shopId).AnyAsync(ct))throw new AppException("店铺不存在或无操作权限");}
    /// <summary>
    /// Page size must be 1 to 500, and the row offset (page-1)*size is computed in long so it can
    /// be checked against int.MaxValue. With size 500, page 4294968 gives offset 2147483500 and
    /// passes, while page 4294969 gives 2147484000 and is rejected.
    /// </summary>
    private static void Page(int page,int size){if(page<1||size<1||size>500||(long)(page-1)*size>int.MaxValue)throw new ValidationException("分页参数无效，每页数量必须为1至500");}
    /// <summary>
    /// Rejects an empty array or any null, empty or whitespace entry. A null array is not accepted
    /// here, so methods with an optional array check for null before calling.
    /// </summary>
    private static void Ids(string[] ids){if(ids.Length==0||ids.Any(string.IsNullOrWhiteSpace))throw new ValidationException("编号数组不能为空且不能包含空编号");}
    /// <summary>
    /// Checks a comma-separated assignment list against the owning main account. Each named user
    /// must have ParentUserName equal to owner and must not be a super admin.
    /// </summary>
    private async Task ValidateAssignments(string? names,string owner)
    {
        // Null and empty both mean no assignment. Save and SavePdd store an empty SubUserName for
        // unassigned shops.
        if(names is null||names=="")return;
        // Entries are split on commas with no trimming, so "u1,u2" passes the format check while
        // "u1, u2" (leading space) and "u1,,u2" (empty item) both throw. Each name is then looked
        // up one at a time.
        foreach(var name in names.Split(',')){if(string.IsNullOrWhiteSpace(name)||name!=name.Trim())throw new ValidationException("分配账号须使用逗号分隔，不能包含空项或首尾空格");var user=await users.GetUser(name);if(user.ParentUserName!=owner||user.SaLevel==UserAdminLevel.SuperAdmin)throw new AppException("只能分配所属主账号的直属子账号");}
    }
    /// <summary>
    /// admin drops the caller scope and requires a super admin. selection skips the quota refresh,
    /// which writes to the database.
    /// </summary>
    public async Task<ShopPage<ShopDetailsInfo>> Search(ShopQueryRequest request,bool admin=false,bool selection=false,CancellationToken ct=default)
    {
        // The scope filter is added only for non-admin calls. The admin check runs before the
        // query executes, so a non-admin passing admin=true fails without reading shops.
        RequestValidator.Validate(request);Page(request.Page,request.PageSize);var actor=await Actor();var query=db.Select<ShopEntity>().WhereIf(!admin,Scope(actor));
        // FreeSql select builders are mutable, so Where here adds to query without reassignment.
        // UserNames, when given, must be non-empty with no blank entries.
        if(admin){RequireAdmin(actor);if(request.UserNames!=null){Ids(request.UserNames);query.Where(s=>request.UserNames.Contains(s.UserName));}}
        // Each optional filter applies only when its request field is non-null, and list fields
        // become IN conditions. Assigned=true keeps shops with a non-empty SubUserName, and
        // Assigned=false keeps those with an empty one.
        query=query.WhereIf(request.MainName!=null,s=>s.UserName==request.MainName).WhereIf(request.LoginNames!=null,s=>request.LoginNames.Contains(s.LoginName))
        .WhereIf(request.LoginStatus!=null,s=>s.LoginStatus==request.LoginStatus).WhereIf(request.CookieStatus!=null,s=>s.Cookie2==request.CookieStatus).WhereIf(request.DataCompleteness!=null,s=>s.ShopId==request.DataCompleteness).WhereIf(request.ShopId!=null,s=>s.ShopId==request.ShopId)
        .WhereIf(request.ShopIds!=null,s=>request.ShopIds.Contains(s.ShopId)).WhereIf(request.ShopAccounts!=null,s=>request.ShopAccounts.Contains(s.ShopAccount))
        .WhereIf(request.ShopNotes!=null,s=>request.ShopNotes.Contains(s.Notes)).WhereIf(request.UsedStatus!=null,s=>s.Used==request.UsedStatus)
        .WhereIf(request.Assigned!=null,s=>request.Assigned==true&&s.SubUserName!=""||request.Assigned==false&&s.SubUserName=="");
        // NotCount skips the COUNT query and reports -1 as the total. Rows are paged newest Id
        // first.
        long count=request.NotCount?-1:await query.CountAsync(ct);var list=await query.OrderByDescending(s=>s.Id).Page(request.Page,request.PageSize).ToListAsync(ct);
        var items=list.Select(new ShopDetailsMapper().Map).ToList();
        // RefreshQuotas updates the mapped items in place, so the quota values returned match what
        // it has just stored.
        if(!selection)await RefreshQuotas(items,ct);
        // Expiry lookups use the page's non-empty ShopIds with duplicates removed. When none
        // remain, the repository is not called and every item stays unflagged.
        var expireSet=list.Select(s=>s.ShopId).Where(s=>!string.IsNullOrEmpty(s)).ToHashSet();
        var expires=expireSet.Count==0?[]:await shops.GetExpireTimes(expireSet.ToArray(),ct);
        // A shop is flagged expired only when an expire record exists and its Unix-second
        // ExpireTime is at or before now. An ExpireTime equal to the current second already counts
        // as expired, and shops with no record are never flagged.
        foreach(var item in items){var expire=expires.FirstOrDefault(e=>e.ShopId==item.ShopId);item.IsPointShopExpire=expire!=null&&expire.ExpireTime<=MAX.Core.Helpers.DateHelper.GetUnixTimestampInSeconds(DateTime.Now);}
        return new ShopPage<ShopDetailsInfo>(items,count);
    }
    /// <summary>
    /// Returns every shop row in scope with this LoginName, oldest Id first. An empty list means no
    /// match and is not an error.
    /// </summary>
    public async Task<IReadOnlyList<ShopDetailsInfo>> ByLogin(LoginRequest request,CancellationToken ct){RequestValidator.Validate(request);var actor=await Actor();var list=await db.Select<ShopEntity>().Where(Scope(actor)).Where(s=>s.LoginName==request.LoginName).OrderBy(s=>s.Id).ToListAsync(ct);return list.Select(new ShopDetailsMapper().Map).ToList();}
    public async Task<IReadOnlyList<ShopCookieInfo>> Cookies(ShopIdsRequest request,CancellationToken ct)
    {
        // Rows are ordered newest Id first so that DistinctBy below keeps the latest row for each
        // ShopId.
        RequestValidator.Validate(request);Ids(request.ShopIds);var actor=await Actor();var rows=await db.Select<ShopEntity>().Where(Scope(actor)).Where(s=>request.ShopIds.Contains(s.ShopId)).OrderByDescending(s=>s.Id).ToListAsync(ct);
        // If any requested ShopId has no row in scope, the whole call fails rather than returning
        // a partial list. Duplicate ids in the request are harmless because Except compares sets.
        if(request.ShopIds.Except(rows.Select(s=>s.ShopId)).Any())throw new AppException("包含无权访问的店铺");return rows.DistinctBy(s=>s.ShopId).Select(s=>new ShopCookieInfo(s.ShopId,s.Cookie)).ToList();
    }
    /// <summary>
    /// create=true inserts a new shop and fails if it exists; create=false updates existing rows
    /// and fails if none match. admin lets a super admin act for any owner named in ShopUserName.
    /// </summary>
    public async Task Save(ShopSaveRequest request,bool create,bool admin,CancellationToken ct)
    {
        // Admin saves must name the owning account. That account is looked up, and its stored
        // UserName becomes the owner.
        RequestValidator.Validate(request);var actor=await Actor();if(admin)RequireAdmin(actor);if(admin&&string.IsNullOrWhiteSpace(request.ShopUserName))throw new ValidationException("管理员操作必须指定店铺所属账号");
        // A non-admin owner comes from MainName, so a sub-account edits its main account's shops.
        // Only the main account itself, where owner equals the caller, may create one.
        var owner=admin?(await users.GetUser(request.ShopUserName!)).UserName:MainName(actor);if(create&&!admin&&owner!=actor.UserName)throw new AppException("只有主账号可新增店铺");
        // A non-null SubUserName counts as an assignment change, even when it is empty.
        // Sub-accounts are refused such changes.
        if(request.SubUserName!=null&&!admin&&owner!=actor.UserName)throw new AppException("子账号不能修改店铺分配关系");
        // Runs before the transaction opens, so user lookups do not hold any shop row locks.
        await ValidateAssignments(request.SubUserName,owner);
        // The serializable unit of work plus the ForUpdate read below lock the matched rows, so
        // the existence check and the insert or update happen inside one transaction.
        using var work=db.CreateUnitOfWork();work.IsolationLevel=IsolationLevel.Serializable;work.GetOrBeginTransaction();var orm=work.Orm;
        // Rows match on owner and LoginName, narrowed to ShopId when one is given. Non-admins also
        // get the Scope filter, so a sub-account reaches only shops that list it.
        var query=orm.Select<ShopEntity>().Where(s=>s.UserName==owner&&s.LoginName==request.LoginName).WhereIf(!string.IsNullOrEmpty(request.ShopId),s=>s.ShopId==request.ShopId);if(!admin)query.Where(Scope(actor));
        // On update, every matched row is changed, and only non-null request fields are written.
        // NewShopId renames the ShopId, while an empty string clears a field. Example: with Notes
        // null and Cookie "", Notes is kept and Cookie is emptied.
        var rows=await query.ForUpdate().ToListAsync(ct);
        // Any matching row blocks creation. Nulls become empty strings, and columns the request
        // does not carry start empty.
        if(create){if(rows.Count>0)throw new AppException("店铺已存在");await orm.Insert(new ShopEntity{UserName=owner,LoginName=request.LoginName,LoginPass=request.LoginPass??"",ShopId=request.ShopId??"",ShopAccount=request.ShopAccount??"",Cookie=request.Cookie??"",Cookie2=request.Cookie2??"",AntiContents=request.AntiContents??"",SubUserName=request.SubUserName??"",GroupName=request.GroupName??"",Notes=request.Notes??"",Openid="",CompanyName="",LoginStatus=request.LoginStatus??"",LoginStatus2="",OperateSubSaName="",AddTime=DateTime.Now,MdyTime=DateTime.Now}).ExecuteAffrowsAsync(ct);}
        else{if(rows.Count==0)throw new AppException("店铺不存在或无操作权限");var ids=rows.Select(s=>s.Id).ToArray();var u=orm.Update<ShopEntity>().Where(s=>ids.Contains(s.Id)).Set(s=>s.MdyTime,DateTime.Now);if(request.LoginPass!=null)u.Set(s=>s.LoginPass,request.LoginPass);if(request.Cookie!=null)u.Set(s=>s.Cookie,request.Cookie);if(request.Cookie2!=null)u.Set(s=>s.Cookie2,request.Cookie2);if(request.AntiContents!=null)u.Set(s=>s.AntiContents,request.AntiContents);if(request.NewShopId!=null)u.Set(s=>s.ShopId,request.NewShopId);if(request.ShopAccount!=null)u.Set(s=>s.ShopAccount,request.ShopAccount);if(request.SubUserName!=null)u.Set(s=>s.SubUserName,request.SubUserName);if(request.GroupName!=null)u.Set(s=>s.GroupName,request.GroupName);if(request.Notes!=null)u.Set(s=>s.Notes,request.Notes);if(request.LoginStatus!=null)u.Set(s=>s.LoginStatus,request.LoginStatus);await u.ExecuteAffrowsAsync(ct);}
        // Cancellation is checked before commit. A cancelled call leaves the unit of work
        // uncommitted when it is disposed.
        ct.ThrowIfCancellationRequested();work.Commit();
    }
    public async Task UpdateCookies(CookieRequest request,CancellationToken ct)
    {
        // At least one of the five login-state fields must be present. Otherwise the update would
        // only touch MdyTime.
        RequestValidator.Validate(request);if(request.Cookie==null&&request.Cookie2==null&&request.LoginStatus==null&&request.LoginStatus2==null&&request.Openid==null)throw new ValidationException("至少提供一个登录状态字段");
        // Updates every scoped row with this LoginName, across all ShopIds, and always stamps
        // MdyTime.
        var actor=await Actor();var u=db.Update<ShopEntity>().Where(Scope(actor)).Where(s=>s.LoginName==request.LoginName).Set(s=>s.MdyTime,DateTime.Now);
        if(request.Cookie!=null)u.Set(s=>s.Cookie,request.Cookie);if(request.Cookie2!=null)u.Set(s=>s.Cookie2,request.Cookie2);if(request.LoginStatus!=null)u.Set(s=>s.LoginStatus,request.LoginStatus);if(request.LoginStatus2!=null)u.Set(s=>s.LoginStatus2,request.LoginStatus2);if(request.Openid!=null)u.Set(s=>s.Openid,request.Openid);
        // A zero affected-row count is checked against an existence query. The error is raised
        // only when no scoped row with this LoginName exists, not when rows matched but the
        // database reported no change.
        if(await u.ExecuteAffrowsAsync(ct)==0&&!await db.Select<ShopEntity>().Where(Scope(actor)).Where(s=>s.LoginName==request.LoginName).AnyAsync(ct))throw new AppException("店铺不存在或无操作权限");
    }
    /// <summary>
    /// An admin must name the owner explicitly. A non-admin deletes only rows whose UserName is its
    /// own name, narrowed to ShopId when given. Zero deleted rows raises an error.
    /// </summary>
    public async Task Delete(LoginRequest request,bool admin,CancellationToken ct){RequestValidator.Validate(request);var actor=await Actor();if(admin){RequireAdmin(actor);if(string.IsNullOrWhiteSpace(request.ShopUserName))throw new ValidationException("必须指定店铺所属账号");}var owner=admin?request.ShopUserName!:actor.UserName;var q=db.Delete<ShopEntity>().Where(s=>s.UserName==owner&&s.LoginName==request.LoginName).WhereIf(!string.IsNullOrEmpty(request.ShopId),s=>s.ShopId==request.ShopId);if(await q.ExecuteAffrowsAsync(ct)==0)throw new AppException("店铺不存在或无删除权限");}
    /// <summary>
    /// Makes sure each listed shop has a quota row for the current month and copies its values into
    /// the shop rows and the given items.
    /// </summary>
    private async Task RefreshQuotas(List<ShopDetailsInfo> shops,CancellationToken ct)
    {
        // Month is DateTime.Now.Month, a value from 1 to 12.
        using var work=db.CreateUnitOfWork();work.IsolationLevel=IsolationLevel.Serializable;work.GetOrBeginTransaction();var orm=work.Orm;var month=DateTime.Now.Month;
        // Shops are grouped so that each ShopId is locked once. Groups are visited in ordinal key
        // order, so concurrent refreshes take quota locks in the same order.
        foreach(var group in shops.Where(s=>!string.IsNullOrEmpty(s.ShopId)).GroupBy(s=>s.ShopId!).OrderBy(g=>g.Key,StringComparer.Ordinal))
        {
            // Locks the quota row so that a concurrent refresh or UpdateQuota waits until this
            // transaction commits.
            var q=await orm.Select<ShopQuotaEntity>().Where(x=>x.ShopId==group.Key).ForUpdate().FirstAsync(ct);
            // A missing quota row is created with 300 remaining, taking ShopAccount from the first
            // item in the group. A row from a different month is reset to 300. A row from the
            // current month is left unchanged.
            if(q==null){q=new ShopQuotaEntity{ShopId=group.Key,ShopAccount=group.First().ShopAccount,AddProductMonth=month,AddProductRemaining=300};await orm.Insert(q).ExecuteAffrowsAsync(ct);}
            else if(q.AddProductMonth!=month){q.AddProductMonth=month;q.AddProductRemaining=300;await orm.Update<ShopQuotaEntity>().Where(x=>x.ShopId==group.Key).Set(x=>x.AddProductMonth,month).Set(x=>x.AddProductRemaining,300).ExecuteAffrowsAsync(ct);}
            // The quota row is the source. Every shop row with this ShopId gets a copy, and the loop
            // below mirrors it into the returned items.
            await orm.Update<ShopEntity>().Where(s=>s.ShopId==group.Key).Set(s=>s.AddProductMonth,(byte)q.AddProductMonth).Set(s=>s.AddProductRemaining,q.AddProductRemaining).ExecuteAffrowsAsync(ct);
            foreach(var item in group){item.AddProductMonth=(byte)q.AddProductMonth;item.AddProductRemaining=q.AddProductRemaining;}
        }
        // The inserts, resets and shop-row copies commit together, or not at all if cancelled.
        ct.ThrowIfCancellationRequested();work.Commit();
    }
    public async Task UpdateQuota(QuotaRequest request,CancellationToken ct)
    {
        // The remaining count must be zero or more, and only a super admin may set it.
        RequestValidator.Validate(request);Ids(request.ShopIds);if(request.RemainCount<0)throw new ValidationException("剩余额度不能小于0");RequireAdmin(await Actor());
        using var work=db.CreateUnitOfWork();work.IsolationLevel=IsolationLevel.Serializable;work.GetOrBeginTransaction();var orm=work.Orm;
        // Locks the quota rows first, so the check below and both updates see the same rows.
        var quotas=await orm.Select<ShopQuotaEntity>().Where(q=>request.ShopIds.Contains(q.ShopId)).ForUpdate().ToListAsync(ct);
        // Every requested ShopId must already have a quota row, which RefreshQuotas creates.
        // Otherwise nothing is written.
        if(request.ShopIds.Except(quotas.Select(q=>q.ShopId)).Any())throw new AppException("部分店铺尚未建立额度记录");
        await orm.Update<ShopQuotaEntity>().Where(q=>request.ShopIds.Contains(q.ShopId)).Set(q=>q.AddProductRemaining,request.RemainCount).ExecuteAffrowsAsync(ct);
        // The shop rows get the same value so that lists read from shops match the quota table.
        await orm.Update<ShopEntity>().Where(s=>request.ShopIds.Contains(s.ShopId)).Set(s=>s.AddProductRemaining,request.RemainCount).ExecuteAffrowsAsync(ct);
        ct.ThrowIfCancellationRequested();work.Commit();
    }
    public async Task Assign(AssignRequest request,CancellationToken ct)
    {
        // Needs DbIds or ShopLoginNames, with ids above zero and no blank names, and the caller
        // must be a super admin.
        RequestValidator.Validate(request);if(((request.DbIds==null||request.DbIds.Length<=0)&&(request.ShopLoginNames==null||request.ShopLoginNames.Length<=0)))throw new ValidationException("请选择店铺记录或登录名");if(request.DbIds?.Any(id=>id<=0)==true)throw new ValidationException("记录ID必须大于0");if(request.ShopLoginNames!=null)Ids(request.ShopLoginNames);RequireAdmin(await Actor());
        // A non-empty operator name is looked up first. An empty string clears the operator
        // without a lookup.
        if (request.OperateSubSaName!="")await users.GetUser(request.OperateSubSaName);
        var q=db.Update<ShopEntity>();
        // When both lists are given, DbIds wins and ShopLoginNames is ignored.
        if(request.DbIds is { Length:>0 })q.Where(s=>request.DbIds.Contains(s.Id));else q.Where(s=>request.ShopLoginNames!.Contains(s.LoginName));
        // Stamps AddSubSaTime on every matched row. Zero matched rows raises an error.
        if(await q.Set(s=>s.OperateSubSaName,request.OperateSubSaName).Set(s=>s.AddSubSaTime,DateTime.Now).ExecuteAffrowsAsync(ct)==0)throw new AppException("未找到指定店铺");
    }
    /// <summary>
    /// Lists ERP accounts by a manage user id, by a corporate account id that expands to every
    /// manage user in its group, or by both combined.
    /// </summary>
    public async Task<ShopPage<ErpAccountInfo>> ErpMerchants(ErpRequest request,CancellationToken ct)
    {
        // At least one id is required, and any id given must be positive. A null id passes the
        // `<=0` test because comparisons with null are false.
        RequestValidator.Validate(request);Page(request.Page,request.PageSize);if(request.CorporateAccountUserId==null&&request.ManageUserId==null)throw new ValidationException("必须指定公司账号或管理账号");if(request.CorporateAccountUserId<=0||request.ManageUserId<=0)throw new ValidationException("ERP账号ID必须大于0");
        // ERP shop rows are keyed by AppKey, which holds a ShopId. Only shops from VisibleIds are
        // loaded, optionally narrowed to one.
        var actor=await Actor();var ids=await VisibleIds(actor,ct);var rows=await db.Select<ErpShopEntity>().Where(s=>ids.Contains(s.AppKey)).WhereIf(!string.IsNullOrEmpty(request.ShopId),s=>s.AppKey==request.ShopId).ToListAsync(ct);
        // The manage id is allowed only if one of the caller's visible ERP shops carries it.
        var managers=new List<long>();if(request.ManageUserId!=null){if(!rows.Any(s=>s.ManageUserId==request.ManageUserId))throw new AppException("无权查询该ERP管理账号");managers.Add(request.ManageUserId.Value);}
        // The corporate id must likewise appear on a visible ERP shop. All manage user ids of that
        // corporate group are then added, so managers can hold duplicates, which IN tolerates.
        if(request.CorporateAccountUserId!=null){if(!rows.Any(s=>s.CorporateAccountUserId==request.CorporateAccountUserId))throw new AppException("无权查询该ERP公司账号");managers.AddRange(await db.Select<ErpGroupEntity>().Where(g=>g.CorporateAccountUserId==request.CorporateAccountUserId).ToListAsync(g=>g.ManageUserId,ct));}
        var query=db.Select<ErpAccountEntity>().Where(a=>managers.Contains(a.UserId));long count=request.NotCount?-1:await query.CountAsync(ct);
        // Sorted by Balance, highest first, with Id as the tie-breaker.
        var accounts=await query.OrderByDescending(a=>a.Balance).OrderBy(a=>a.Id).Page(request.Page,request.PageSize).ToListAsync(ct);
        return new ShopPage<ErpAccountInfo>(accounts.Select(new ShopDetailsMapper().Map).ToList(),count);
    }
    public async Task SaveOptimizeResult(OptimizeResultRequest request,CancellationToken ct)
    {
        // The shop check runs inside the transaction, on its connection.
        RequestValidator.Validate(request);var actor=await Actor();using var work=db.CreateUnitOfWork();work.IsolationLevel=IsolationLevel.Serializable;work.GetOrBeginTransaction();var orm=work.Orm;await RequireShop(orm,actor,request.ShopId,ct);
        // OrderId is looked up without a shop filter. An order already recorded under another shop
        // is rejected rather than overwritten.
        var row=await orm.Select<OptimizeResultEntity>().Where(r=>r.OrderId==request.OrderId).ForUpdate().FirstAsync(ct);if(row!=null&&row.ShopId!=request.ShopId)throw new AppException("订单属于其他店铺，不能覆盖记录");
        // Inserts store empty strings for a null WaybillId or DeliveryName. The update branch
        // below keeps the stored values when they are null, while OptimizeRst is always replaced.
        if(row==null)await orm.Insert(new OptimizeResultEntity{ShopId=request.ShopId,OrderId=request.OrderId,OptimizeRst=request.OptimizeRst,WaybillId=request.WaybillId??"",DeliveryName=request.DeliveryName??"",AddTime=DateTime.Now,MdyTime=DateTime.Now}).ExecuteAffrowsAsync(ct);
        else{var u=orm.Update<OptimizeResultEntity>().Where(r=>r.Id==row.Id).Set(r=>r.OptimizeRst,request.OptimizeRst).Set(r=>r.MdyTime,DateTime.Now);if(request.WaybillId!=null)u.Set(r=>r.WaybillId,request.WaybillId);if(request.DeliveryName!=null)u.Set(r=>r.DeliveryName,request.DeliveryName);await u.ExecuteAffrowsAsync(ct);}
        ct.ThrowIfCancellationRequested();work.Commit();
    }
    public async Task<ShopPage<OptimizeResultInfo>> OptimizeResults(OrderSearchRequest request,CancellationToken ct)
    {
        // Results are limited to the caller's visible shops, optionally narrowed to given
        // OrderIds.
        RequestValidator.Validate(request);Page(request.Page,request.PageSize);var actor=await Actor();var ids=await VisibleIds(actor,ct);var query=db.Select<OptimizeResultEntity>().Where(r=>ids.Contains(r.ShopId)).WhereIf(request.OrderIds!=null,r=>request.OrderIds!.Contains(r.OrderId));
        long count=request.NotCount?-1:await query.CountAsync(ct);var rows=await query.OrderByDescending(r=>r.Id).Page(request.Page,request.PageSize).ToListAsync(ct);return new ShopPage<OptimizeResultInfo>(rows.Select(new ShopDetailsMapper().Map).ToList(),count);
    }
    public async Task SaveOptimizeRemark(OptimizeRemarkRequest request,CancellationToken ct)
    {
        RequestValidator.Validate(request);var actor=await Actor();using var work=db.CreateUnitOfWork();work.IsolationLevel=IsolationLevel.Serializable;work.GetOrBeginTransaction();var orm=work.Orm;await RequireShop(orm,actor,request.ShopId,ct);
        // Same ownership rule as optimize results: one remark row per OrderId, and it must belong
        // to the requested shop. The remark text is always replaced.
        var row=await orm.Select<OptimizeRemarkEntity>().Where(r=>r.OrderId==request.OrderId).ForUpdate().FirstAsync(ct);if(row!=null&&row.ShopId!=request.ShopId)throw new AppException("订单属于其他店铺，不能覆盖记录");
        if(row==null)await orm.Insert(new OptimizeRemarkEntity{ShopId=request.ShopId,OrderId=request.OrderId,Remark=request.Remark,AddTime=DateTime.Now,MdyTime=DateTime.Now}).ExecuteAffrowsAsync(ct);
        else await orm.Update<OptimizeRemarkEntity>().Where(r=>r.Id==row.Id).Set(r=>r.Remark,request.Remark).Set(r=>r.MdyTime,DateTime.Now).ExecuteAffrowsAsync(ct);
        ct.ThrowIfCancellationRequested();work.Commit();
    }
    public async Task<ShopPage<OptimizeRemarkInfo>> OptimizeRemarks(OrderSearchRequest request,CancellationToken ct)
    {
        // Remarks are visible only for the caller's visible shops.
        RequestValidator.Validate(request);Page(request.Page,request.PageSize);var actor=await Actor();var ids=await VisibleIds(actor,ct);var query=db.Select<OptimizeRemarkEntity>().Where(r=>ids.Contains(r.ShopId)).WhereIf(request.OrderIds!=null,r=>request.OrderIds!.Contains(r.OrderId));
        long count=request.NotCount?-1:await query.CountAsync(ct);var rows=await query.OrderByDescending(r=>r.Id).Page(request.Page,request.PageSize).ToListAsync(ct);return new ShopPage<OptimizeRemarkInfo>(rows.Select(new ShopDetailsMapper().Map).ToList(),count);
    }
    public async Task<ShopPage<ShopInfo>> PddShops(ShopSearchRequest request,CancellationToken ct)
    {
        // These Pdd login shops are scoped by the caller's own name, not by MainName: rows it
        // owns, plus rows that list it in SubUserName.
        RequestValidator.Validate(request);Page(request.Page,request.PageSize);var actor=await Actor();var name=actor.UserName;var member=","+name+",";
        // The Search* fields are substring matches (SQL LIKE), while the array fields are exact IN
        // matches.
        var q=db.Select<PddLoginShopEntity>().Where(s=>s.UserName==name||("," +s.SubUserName+",").Contains(member))
        .WhereIf(!string.IsNullOrEmpty(request.SearchId),s=>s.ShopId.Contains(request.SearchId!)).WhereIf(!string.IsNullOrEmpty(request.SearchUserName),s=>s.UserName.Contains(request.SearchUserName!))
        .WhereIf(!string.IsNullOrEmpty(request.SearchLoginName),s=>s.LoginName.Contains(request.SearchLoginName!)).WhereIf(!string.IsNullOrEmpty(request.SearchName),s=>s.ShopAccount.Contains(request.SearchName!))
        .WhereIf(!string.IsNullOrEmpty(request.SearchNotes),s=>s.Notes.Contains(request.SearchNotes!)).WhereIf(!string.IsNullOrEmpty(request.OperateSubSaName),s=>s.OperateSubSaName==request.OperateSubSaName)
        .WhereIf(request.ShopIds!=null,s=>request.ShopIds!.Contains(s.ShopId)).WhereIf(request.ShopNames!=null,s=>request.ShopNames!.Contains(s.ShopAccount))
        .WhereIf(request.ShopNotes!=null,s=>request.ShopNotes!.Contains(s.Notes));
        // This listing always runs the COUNT query; it has no NotCount option.
        var count=await q.CountAsync(ct);var rows=await q.OrderByDescending(s=>s.Id).Page(request.Page,request.PageSize).ToListAsync(ct);
        return new ShopPage<ShopInfo>(rows.Select(new ShopDetailsMapper().Map).ToList(),count);
    }
    public async Task SavePdd(PddSaveRequest request,CancellationToken ct)
    {
        // Assignments are checked against the caller's own name as owner, so only its direct
        // sub-accounts can be assigned.
        RequestValidator.Validate(request);var actor=await Actor();var name=actor.UserName;await ValidateAssignments(request.SubUserName,name);
        using var work=db.CreateUnitOfWork();work.IsolationLevel=IsolationLevel.Serializable;work.GetOrBeginTransaction();var orm=work.Orm;
        // Locks the caller's rows with this LoginName, narrowed to ShopId when given. No rows
        // means insert, and any rows mean update.
        var rows=await orm.Select<PddLoginShopEntity>().Where(s=>s.UserName==name&&s.LoginName==request.LoginName).WhereIf(!string.IsNullOrEmpty(request.ShopId),s=>s.ShopId==request.ShopId).ForUpdate().ToListAsync(ct);
        // Unlike Save, a duplicate is not an error: a missing row is simply created. Note that the
        // update branch does not write Cookie or Cookie2; those change through UpdatePddCookies.
        if(rows.Count==0)await orm.Insert(new PddLoginShopEntity{UserName=name,LoginName=request.LoginName,LoginPass=request.LoginPass??"",Cookie=request.Cookie??"",Cookie2=request.Cookie2??"",AntiContents=request.AntiContents??"",ShopId=request.ShopId??"",MallId=request.MallId??"",ShopAccount=request.ShopAccount??"",SubUserName=request.SubUserName??"",GroupName=request.GroupName??"",Notes=request.Notes??"",LoginStatus=request.LoginStatus??"",AddTime=DateTime.Now,MdyTime=DateTime.Now}).ExecuteAffrowsAsync(ct);
        else{var ids=rows.Select(s=>s.Id).ToArray();var u=orm.Update<PddLoginShopEntity>().Where(s=>ids.Contains(s.Id)).Set(s=>s.MdyTime,DateTime.Now);if(request.LoginPass!=null)u.Set(s=>s.LoginPass,request.LoginPass);if(request.AntiContents!=null)u.Set(s=>s.AntiContents,request.AntiContents);if(request.NewShopId!=null)u.Set(s=>s.ShopId,request.NewShopId);if(request.MallId!=null)u.Set(s=>s.MallId,request.MallId);if(request.ShopAccount!=null)u.Set(s=>s.ShopAccount,request.ShopAccount);if(request.SubUserName!=null)u.Set(s=>s.SubUserName,request.SubUserName);if(request.GroupName!=null)u.Set(s=>s.GroupName,request.GroupName);if(request.Notes!=null)u.Set(s=>s.Notes,request.Notes);if(request.LoginStatus!=null)u.Set(s=>s.LoginStatus,request.LoginStatus);await u.ExecuteAffrowsAsync(ct);}
        ct.ThrowIfCancellationRequested();work.Commit();
    }
    public async Task UpdatePddCookies(CookieRequest request,CancellationToken ct)
    {
        RequestValidator.Validate(request);if(request.Cookie==null&&request.Cookie2==null&&request.LoginStatus==null&&request.LoginStatus2==null&&request.PddId==null)throw new ValidationException("至少提供一个登录状态字段");
        var actor=await Actor();var name=actor.UserName;var member=","+name+",";
        // Updates every row with this LoginName that the caller owns or is assigned to, always
        // stamping MdyTime.
        var u=db.Update<PddLoginShopEntity>().Where(s=>s.LoginName==request.LoginName&&(s.UserName==name||("," +s.SubUserName+",").Contains(member))).Set(s=>s.MdyTime,DateTime.Now);
        if(request.Cookie!=null)u.Set(s=>s.Cookie,request.Cookie);if(request.Cookie2!=null)u.Set(s=>s.Cookie2,request.Cookie2);if(request.LoginStatus!=null)u.Set(s=>s.LoginStatus,request.LoginStatus);if(request.LoginStatus2!=null)u.Set(s=>s.LoginStatus2,request.LoginStatus2);if(request.PddId!=null)u.Set(s=>s.PddId,request.PddId);
        // As in UpdateCookies, zero affected rows is an error only when no such row exists.
        if(await u.ExecuteAffrowsAsync(ct)==0&&!await db.Select<PddLoginShopEntity>().Where(s=>s.LoginName==request.LoginName&&(s.UserName==name||("," +s.SubUserName+",").Contains(member))).AnyAsync(ct))throw new AppException("店铺不存在或无操作权限");
    }
    public async Task DeletePdd(LoginRequest request,CancellationToken ct)
    {
        RequestValidator.Validate(request);var actor=await Actor();
        // Only rows the caller owns by name are deleted; assigned sub-accounts cannot delete.
        var q=db.Delete<PddLoginShopEntity>().Where(s=>s.UserName==actor.UserName&&s.LoginName==request.LoginName).WhereIf(!string.IsNullOrEmpty(request.ShopId),s=>s.ShopId==request.ShopId);
        if(await q.ExecuteAffrowsAsync(ct)==0)throw new AppException("店铺不存在或无删除权限");
    }
    /// <summary>
    /// The caller must see the shop before the token client is asked for its token.
    /// </summary>
    public async Task<JsonElement> ShopToken(ShopIdRequest request,CancellationToken ct){RequestValidator.Validate(request);var actor=await Actor();await RequireShop(db,actor,request.ShopId,ct);return await tokens.GetShopToken(request.ShopId,ct);}
    public async Task<TokensInfo> TokenList(TokenRequest request,CancellationToken ct)
    {
        // Only a super admin may read token lists, and DbId must be positive.
        RequestValidator.Validate(request);if(request.DbId<=0)throw new ValidationException("缓存记录ID必须大于0");RequireAdmin(await Actor());
        var row=await db.Select<TokenEntity>().Where(t=>t.Id==request.DbId).FirstAsync(ct);
        // A cached row is reused for 60 minutes from MdyTime. Stored at 10:00, it is served until
        // just before 11:00 and refetched from 11:00 on.
        if(row!=null&&row.MdyTime.AddMinutes(60)>DateTime.Now)
        {
            try
            {
                // Cached text that is not valid JSON, or not an array, falls through to a fresh
                // fetch instead of failing.
                using var cached=JsonDocument.Parse(row.Tokens);
                // Clone is needed because the JsonDocument is disposed when this block ends, and
                // the returned element must outlive it.
                if(cached.RootElement.ValueKind==JsonValueKind.Array)return new TokensInfo(cached.RootElement.Clone(),row.MdyTime);
            }
            catch(JsonException){}
        }
        // Each DbId has its own configured account, read from the key Shops:E57WxAccounts:{DbId}.
        var accountKey=$"Shops:E57WxAccounts:{request.DbId}";
        var account=configuration[accountKey];
        if(string.IsNullOrWhiteSpace(account))throw new AppException("尚未配置该缓存分组的e57微信账号");
        // The fetch happens before the transaction opens, so no lock is held while the remote call
        // runs. A non-array reply is rejected before anything is stored.
        var list=await tokens.GetTokens(account,ct);if(list.ValueKind!=JsonValueKind.Array)throw new AppException("e57返回的令牌列表格式无效");
        var now=DateTime.Now;using var work=db.CreateUnitOfWork();work.IsolationLevel=IsolationLevel.Serializable;work.GetOrBeginTransaction();var orm=work.Orm;
        // Re-reads the row under lock and then inserts or overwrites it, so two concurrent
        // refreshes leave one row carrying the later list.
        if(await orm.Select<TokenEntity>().Where(t=>t.Id==request.DbId).ForUpdate().FirstAsync(ct)==null)await orm.Insert(new TokenEntity{Id=request.DbId,Tokens=list.GetRawText(),MdyTime=now}).ExecuteAffrowsAsync(ct);else await orm.Update<TokenEntity>().Where(t=>t.Id==request.DbId).Set(t=>t.Tokens,list.GetRawText()).Set(t=>t.MdyTime,now).ExecuteAffrowsAsync(ct);
        // Returns the freshly fetched list with the same timestamp that was stored.
        ct.ThrowIfCancellationRequested();work.Commit();return new TokensInfo(list,now);
    }
    public async Task<ShopPage<WaybillInfo>> Waybills(WaybillSearchRequest request,bool allUsers,CancellationToken ct)
    {
        // Status values are limited to 0, 1 and 2, which the methods below use as free, reserved
        // and used.
        RequestValidator.Validate(request);Page(request.Page,request.PageSize);if(request.Status?.Any(s=>s<0||s>2)==true)throw new ValidationException("运单状态只能为0、1、2");var actor=await Actor();
        // allUsers drops the owner filter, so it needs a super admin and a non-empty OrderIds
        // list.
        if(allUsers){RequireAdmin(actor);if(request.OrderIds==null)throw new ValidationException("订单编号不能为空");Ids(request.OrderIds);}
        // Non-admin callers see only waybills recorded under their own name.
        var q=db.Select<WaybillEntity>().WhereIf(!allUsers,w=>w.UserName==actor.UserName).WhereIf(request.Status!=null,w=>request.Status!.Contains(w.Status)).WhereIf(request.OrderIds!=null,w=>request.OrderIds!.Contains(w.OrderId));
        long count=request.NotCount?-1:await q.CountAsync(ct);var rows=await q.OrderByDescending(w=>w.Id).Page(request.Page,request.PageSize).ToListAsync(ct);
        return new ShopPage<WaybillInfo>(rows.Select(new ShopDetailsMapper().Map).ToList(),count);
    }
    public async Task AddWaybill(WaybillAddRequest request,CancellationToken ct)
    {
        // A waybill needs either a pickup time or an order it is bound to, so SelectWaybill can
        // match it by one of the two.
        RequestValidator.Validate(request);if(!request.WaybillPickupTime.HasValue&&string.IsNullOrWhiteSpace(request.BindOrderId))throw new ValidationException("揽收时间和绑定订单不能同时为空");
        var actor=await Actor();using var work=db.CreateUnitOfWork();work.IsolationLevel=IsolationLevel.Serializable;work.GetOrBeginTransaction();var orm=work.Orm;
        // WaybillId must be unique across all users; the check runs under lock in the same
        // transaction as the insert.
        var exists=await orm.Select<WaybillEntity>().Where(w=>w.WaybillId==request.WaybillId).ForUpdate().AnyAsync(ct);if(exists)throw new AppException("运单号已存在");
        // New waybills start free (Status 0) with no OrderId or ShopId.
        await orm.Insert(new WaybillEntity{UserName=actor.UserName,DeliveryId=request.DeliveryId,DeliveryName=request.DeliveryName,WaybillId=request.WaybillId,BindOrderId=request.BindOrderId??"",WaybillPickupTime=request.WaybillPickupTime,Status=0,AddTime=DateTime.Now}).ExecuteAffrowsAsync(ct);
        ct.ThrowIfCancellationRequested();work.Commit();
    }
    public async Task DeleteWaybills(WaybillDeleteRequest request,CancellationToken ct)
    {
        RequestValidator.Validate(request);Ids(request.WaybillIds);var actor=await Actor();
        // Removes only the caller's own free waybills. Reserved, used, missing or other users' ids
        // are skipped silently, with no count check.
        await db.Delete<WaybillEntity>().Where(w=>w.UserName==actor.UserName&&w.Status==0&&request.WaybillIds.Contains(w.WaybillId)).ExecuteAffrowsAsync(ct);
    }
    /// <summary>
    /// Finds or assigns a waybill for an order. useImmediately marks it used (2) at once; otherwise
    /// it is reserved (1) for a later UseWaybill call.
    /// </summary>
    public async Task<WaybillInfo> SelectWaybill(WaybillSelectRequest request,bool useImmediately,CancellationToken ct)
    {
        // The window below adds two days to the order date. Dates within two days of
        // DateTime.MaxValue are rejected so that AddDays cannot overflow.
        RequestValidator.Validate(request);var dayValue = request.OrderTime?.Date;if(dayValue!=null&&dayValue.Value>=DateTime.MaxValue.Date.AddDays(-2))throw new ValidationException("订单时间超出可匹配范围");
        var actor=await Actor();using var work=db.CreateUnitOfWork();work.IsolationLevel=IsolationLevel.Serializable;work.GetOrBeginTransaction();var orm=work.Orm;
        await RequireShop(orm,actor,request.ShopId,ct);
        // First reuses a waybill already reserved or used for this order, taking the lowest Id, so
        // repeated calls return the same waybill.
        var other=await orm.Select<WaybillEntity>().Where(w=>w.UserName==actor.UserName&&w.OrderId==request.OrderId&&(w.Status==1||w.Status==2)).OrderBy(w=>w.Id).ForUpdate().FirstAsync(ct);
        // An existing waybill recorded under a different, non-empty ShopId is refused rather than
        // moved to another shop.
        if(other!=null&&!string.IsNullOrEmpty(other.ShopId)&&other.ShopId!=request.ShopId)throw new AppException("订单已绑定其他店铺的运单");
        WaybillEntity? row=other;
        // Next, it takes a free waybill bound in advance to this order (BindOrderId) that has no
        // order yet, chosen in random order.
        if(row==null)row=await orm.Select<WaybillEntity>().Where(w=>w.UserName==actor.UserName&&w.Status==0&&w.BindOrderId==request.OrderId&&(w.OrderId==""||w.OrderId==null)).OrderBy("RAND()").ForUpdate().FirstAsync(ct);
        if(row==null&&(request.OrderTime!=null||useImmediately))
        {
            var select=orm.Select<WaybillEntity>().Where(w=>w.UserName==actor.UserName&&w.Status==0&&(w.OrderId==""||w.OrderId==null)&&(w.BindOrderId==""||w.BindOrderId==null));
            // Without useImmediately, only waybills picked up on the calendar day after the order
            // date qualify. Example: an order at 15:30 on day D gives the window from D+1 00:00 up
            // to, but not including, D+2 00:00.
            if(!useImmediately){var start=request.OrderTime!.Value.Date.AddDays(1);var end=start.AddDays(1);select.Where(w=>w.WaybillPickupTime>=start&&w.WaybillPickupTime<end);}
            // Random ordering with a lock takes one unbound free waybill, spreading concurrent
            // picks across the pool.
            row=await select.OrderBy("RAND()").ForUpdate().FirstAsync(ct);
        }
        if(row==null)throw new AppException("没有可用的运单号");
        // A used waybill (status 2) is returned as it is. A free or reserved one is (re)assigned
        // to this order and shop.
        if(row.Status!=2)
        {
            var status=useImmediately?2:1;var useTime=useImmediately?DateTime.Now:(DateTime?)null;
            // The update is guarded by the status just read, so it fails if another transaction
            // moved the row. A free row that lost that race asks the caller to retry. For an
            // already reserved row, a zero count is not treated as failure.
            if(await orm.Update<WaybillEntity>().Where(w=>w.Id==row.Id&&w.Status==row.Status).Set(w=>w.OrderId,request.OrderId).Set(w=>w.ShopId,request.ShopId).Set(w=>w.Status,status).Set(w=>w.UseTime,useTime).ExecuteAffrowsAsync(ct)==0&&row.Status==0)throw new AppException("运单已被占用，请重试");
            // Mirrors the written values onto the entity so the returned info reflects the new
            // state without another query.
            row.OrderId=request.OrderId;row.ShopId=request.ShopId;row.Status=status;row.UseTime=useTime;
        }
        ct.ThrowIfCancellationRequested();work.Commit();return new ShopDetailsMapper().Map(row);
    }
    public async Task UseWaybill(WaybillUseRequest request,CancellationToken ct)
    {
        // This transaction uses the default isolation level. The status-guarded update below
        // protects the transition instead.
        RequestValidator.Validate(request);var actor=await Actor();using var work=db.CreateUnitOfWork();work.GetOrBeginTransaction();var orm=work.Orm;await RequireShop(orm,actor,request.ShopId,ct);
        // Finds the caller's waybill by both OrderId and WaybillId, locking it for the transition.
        var row=await orm.Select<WaybillEntity>().Where(w=>w.UserName==actor.UserName&&w.OrderId==request.OrderId&&w.WaybillId==request.WaybillId).ForUpdate().FirstAsync(ct);
        // The waybill's ShopId must be empty, null or equal to the requested shop.
        if(row==null||row.ShopId!="" &&row.ShopId!=null&&row.ShopId!=request.ShopId)throw new AppException("运单不存在或不属于指定店铺订单");
        // Confirming an already used waybill returns without change, so confirmation can be
        // repeated. Rolling back a used waybill, or acting on a free one, fails here.
        if(!request.IsRollback&&row.Status==2)return;if(row.Status!=1)throw new AppException("只有预占运单可以确认或释放");
        // Confirm moves 1 to 2 and stamps UseTime; rollback moves 1 to 0 and clears shop, order
        // and UseTime. Exactly one row must change, or the state has moved underneath.
        if(await orm.Update<WaybillEntity>().Where(w=>w.Id==row.Id&&w.Status==1).Set(w=>w.ShopId,request.IsRollback?"":request.ShopId).Set(w=>w.OrderId,request.IsRollback?"":request.OrderId).Set(w=>w.Status,request.IsRollback?0:2).Set(w=>w.UseTime,request.IsRollback?null:DateTime.Now).ExecuteAffrowsAsync(ct)!=1)throw new AppException("运单状态已变化，请重新查询");
        ct.ThrowIfCancellationRequested();work.Commit();
    }
    public async Task SaveDefaultAddress(AddressRequest request,CancellationToken ct)
    {
        RequestValidator.Validate(request);var actor=await Actor();using var work=db.CreateUnitOfWork();work.IsolationLevel=IsolationLevel.Serializable;work.GetOrBeginTransaction();var orm=work.Orm;await RequireShop(orm,actor,request.ShopId,ct);
        // One default address per caller name and shop; an existing row is overwritten field by
        // field.
        var row=await orm.Select<DefaultAddressEntity>().Where(a=>a.UserId==actor.UserName&&a.ShopId==request.ShopId).ForUpdate().FirstAsync(ct);
        if(row==null)await orm.Insert(new DefaultAddressEntity{UserId=actor.UserName,ShopId=request.ShopId,ProvinceName=request.ProvinceName,CityName=request.CityName,CountyName=request.CountyName,DetailInfo=request.DetailInfo,Receiver=request.Receiver,TelNumber=request.TelNumber,AddTime=DateTime.Now,MdyTime=DateTime.Now}).ExecuteAffrowsAsync(ct);
        else await orm.Update<DefaultAddressEntity>().Where(a=>a.Id==row.Id).Set(a=>a.ProvinceName,request.ProvinceName).Set(a=>a.CityName,request.CityName).Set(a=>a.CountyName,request.CountyName).Set(a=>a.DetailInfo,request.DetailInfo).Set(a=>a.Receiver,request.Receiver).Set(a=>a.TelNumber,request.TelNumber).Set(a=>a.MdyTime,DateTime.Now).ExecuteAffrowsAsync(ct);
        ct.ThrowIfCancellationRequested();work.Commit();
    }
    public async Task<ShopPage<DefaultAddressInfo>> DefaultAddresses(AddressSearchRequest request,CancellationToken ct)
    {
        // Lists only the caller's own addresses for shops it can still see, optionally narrowed to
        // given ShopIds.
        RequestValidator.Validate(request);Page(request.Page,request.PageSize);var actor=await Actor();var ids=await VisibleIds(actor,ct);var query=db.Select<DefaultAddressEntity>().Where(a=>a.UserId==actor.UserName&&ids.Contains(a.ShopId)).WhereIf(request.ShopIds!=null,a=>request.ShopIds!.Contains(a.ShopId));
        long count=request.NotCount?-1:await query.CountAsync(ct);var rows=await query.OrderByDescending(a=>a.Id).Page(request.Page,request.PageSize).ToListAsync(ct);return new ShopPage<DefaultAddressInfo>(rows.Select(new ShopDetailsMapper().Map).ToList(),count);
    }
    public async Task DeleteDefaultAddresses(ShopIdsRequest request,CancellationToken ct)
    {
        RequestValidator.Validate(request);Ids(request.ShopIds);var actor=await Actor();var ids=await VisibleIds(actor,ct);
        // Every requested shop must be visible; otherwise nothing is deleted.
        if(request.ShopIds.Except(ids).Any())throw new AppException("包含无权访问的店铺");
        // Deletes only the caller's own address rows, so other users' defaults for the same shops
        // are kept.
        await db.Delete<DefaultAddressEntity>().Where(a=>a.UserId==actor.UserName&&request.ShopIds.Contains(a.ShopId)).ExecuteAffrowsAsync(ct);
    }
    public async Task SaveOrderAddress(OrderAddressRequest request,CancellationToken ct)
    {
        RequestValidator.Validate(request);var actor=await Actor();using var work=db.CreateUnitOfWork();work.IsolationLevel=IsolationLevel.Serializable;work.GetOrBeginTransaction();var orm=work.Orm;await RequireShop(orm,actor,request.ShopId,ct);
        // One order address per ShopId and OrderId pair, replaced when it already exists.
        var row=await orm.Select<OrderAddressEntity>().Where(a=>a.ShopId==request.ShopId&&a.OrderId==request.OrderId).ForUpdate().FirstAsync(ct);
        if(row==null)await orm.Insert(new OrderAddressEntity{ShopId=request.ShopId,OrderId=request.OrderId,OrderAddress=request.OrderAddress,AddTime=DateTime.Now,MdyTime=DateTime.Now}).ExecuteAffrowsAsync(ct);
        else await orm.Update<OrderAddressEntity>().Where(a=>a.Id==row.Id).Set(a=>a.OrderAddress,request.OrderAddress).Set(a=>a.MdyTime,DateTime.Now).ExecuteAffrowsAsync(ct);
        ct.ThrowIfCancellationRequested();work.Commit();
    }
    public async Task<ShopPage<OrderAddressInfo>> OrderAddresses(OrderSearchRequest request,CancellationToken ct)
    {
        // OrderIds is required and must have no blank entries, so this never lists all of a shop's
        // addresses at once.
        RequestValidator.Validate(request);Page(request.Page,request.PageSize);if(request.OrderIds==null)throw new ValidationException("订单编号不能为空");Ids(request.OrderIds);var actor=await Actor();var ids=await VisibleIds(actor,ct);
        var query=db.Select<OrderAddressEntity>().Where(a=>ids.Contains(a.ShopId)&&request.OrderIds.Contains(a.OrderId));
        long count=request.NotCount?-1:await query.CountAsync(ct);var rows=await query.OrderByDescending(a=>a.Id).Page(request.Page,request.PageSize).ToListAsync(ct);return new ShopPage<OrderAddressInfo>(rows.Select(new ShopDetailsMapper().Map).ToList(),count);
    }
    public async Task SaveBuyNote(NoteRequest request,CancellationToken ct)
    {
        // Notes belong to the main account from MainName, so a sub-account reads and writes its
        // main account's notes. A MainUserName naming another account is refused.
        RequestValidator.Validate(request);var actor=await Actor();var owner=MainName(actor);if(request.MainUserName!=null&&request.MainUserName!=owner)throw new AppException("无权修改其他主账号备注");
        using var work=db.CreateUnitOfWork();work.IsolationLevel=IsolationLevel.Serializable;work.GetOrBeginTransaction();var orm=work.Orm;
        // One note per owner and SpuCode, inserted or replaced under lock.
        var row=await orm.Select<BuyUrlNoteEntity>().Where(n=>n.UserName==owner&&n.SpuCode==request.SpuCode).ForUpdate().FirstAsync(ct);
        if(row==null)await orm.Insert(new BuyUrlNoteEntity{UserName=owner,SpuCode=request.SpuCode,BuyUrlNotes=request.BuyUrlNotes,AddTime=DateTime.Now,MdyTime=DateTime.Now}).ExecuteAffrowsAsync(ct);
        else await orm.Update<BuyUrlNoteEntity>().Where(n=>n.Id==row.Id).Set(n=>n.BuyUrlNotes,request.BuyUrlNotes).Set(n=>n.MdyTime,DateTime.Now).ExecuteAffrowsAsync(ct);
        ct.ThrowIfCancellationRequested();work.Commit();
    }
    public async Task<ShopPage<BuyUrlNoteInfo>> BuyNotes(NoteSearchRequest request,CancellationToken ct)
    {
        // SpuCodes must be a non-empty list with no blank entries, and results are limited to the
        // owner's notes for those codes.
        RequestValidator.Validate(request);Page(request.Page,request.PageSize);Ids(request.SpuCodes);var actor=await Actor();var owner=MainName(actor);if(request.MainUserName!=null&&request.MainUserName!=owner)throw new AppException("无权查询其他主账号备注");
        var query=db.Select<BuyUrlNoteEntity>().Where(n=>n.UserName==owner&&request.SpuCodes.Contains(n.SpuCode));
        long count=request.NotCount?-1:await query.CountAsync(ct);var rows=await query.OrderByDescending(n=>n.Id).Page(request.Page,request.PageSize).ToListAsync(ct);return new ShopPage<BuyUrlNoteInfo>(rows.Select(new ShopDetailsMapper().Map).ToList(),count);
    }
}
