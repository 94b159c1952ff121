/*
 * Lets the signed-in caller read, search, create, edit and delete main accounts and sub accounts,
 * change passwords, list points and payment records, and manage top-up notes and QR codes. Each
 * public method resolves the caller through Actor, which reads the account fresh from the
 * database, and most gate their work on UserAccessPolicy. Create, Update and Delete run in one
 * unit of work, lock the rows they rely on with ForUpdate, and commit only after every check and
 * write succeeds. Create and Update share Apply and CheckOem to merge and vet request fields.
 * Edits, deletes and password changes then sign the target out, and single-account results come
 * from IUserQueryService.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using FreeSql;
using MAX.Core.DependencyInjection;
using Store.Framework.Common;
using Store.Users.Contracts.Dtos;
using Store.Users.Entities;
using Store.Users.Mappers;
using Store.Users.Contracts;

namespace Store.Users.Services;

/// <summary>
/// The orm passed in is the root instance; write paths swap to the unit of work's Orm so that
/// reads, locks and writes share one transaction.
/// </summary>
public sealed class UserManagementService(
    IFreeSql orm,
    MAX.Framework.Security.ICurrentUser currentUser,
    IUserQueryService query,
    MAX.Framework.Security.IOnlineUserStore onlineUsers) : ITransientDependency
{
    public async Task<UserInfo> GetUser(string? userName, CancellationToken ct)
    {
        // A blank or null userName falls back to the caller's own name; otherwise the name is
        // trimmed before validation and lookup.
        var actor = await Actor(orm, ct);
        var name = string.IsNullOrWhiteSpace(userName) ? actor.UserName : userName.Trim();
        new UserNameRequest { UserName = name }.Validate();
        var record = await orm.Select<UserEntity>().Where(u => u.UserName == name).FirstAsync(ct)
            ?? throw new MAX.Framework.Commons.AppException("用户不存在", 2001);
        if (!UserAccessPolicy.CanUseSelfService(actor, record)) throw new MAX.Framework.Commons.AppException("无权访问该账户", 403);
        // The returned view is fetched by the stored UserName of the found record, not by the text
        // the caller sent.
        return await query.GetUser(record.UserName);
    }

    public async Task<UserPage<UserInfo>> Search(UserSearchRequest request, bool subUsersOnly, CancellationToken ct)
    {
        request.Validate();
        var actor = await Actor(orm, ct);

        // Only admins and main accounts get past this point, so a sub account can never list users
        // here.
        if (!UserAccessPolicy.IsAdmin(actor) && !actor.IsMainUser)
            throw new MAX.Framework.Commons.AppException("子账号不能管理账户列表", 403);

        var select = orm.Select<UserEntity>();

        // 子账号列表使用明确的层级筛选；普通账户列表必须保留操作者范围限制。
        if (subUsersOnly)
        {
            var parentUserName = request.ParentUserName?.Trim();
            if (UserAccessPolicy.IsAdmin(actor))
            {
                // For admins the sub-account list means every row whose parent name is non-blank;
                // a supplied parent name narrows it to one parent.
                select = select.Where(u => u.ParentUserName != null && u.ParentUserName.Trim() != "");
                if (!string.IsNullOrWhiteSpace(parentUserName)) select = select.Where(u => u.ParentUserName == parentUserName);
            }
            else
            {
                // The parent name compares case-insensitively here, so a main user asking for
                // "ALICE" while signed in as "alice" passes. The query filter below still uses the
                // caller's own stored name.
                if (!string.IsNullOrWhiteSpace(parentUserName) && !string.Equals(parentUserName, actor.UserName, StringComparison.OrdinalIgnoreCase))
                    throw new MAX.Framework.Commons.AppException("只能查询自己的子账号", 403);
                // Main users see only their own children. Children with the administrator level
                // are hidden from them.
                select = select.Where(u => u.ParentUserName == actor.UserName && (u.SaLevel == null || u.SaLevel != Contracts.Enums.UserAdminLevel.SuperAdmin));
            }
        }
        else if (!UserAccessPolicy.IsAdmin(actor))
        {
            // Non-admins without the sub-account flag see their own row plus their own children,
            // still leaving out children at the SuperAdmin level.
            select = select.Where(u => u.Id == actor.Id || (u.ParentUserName == actor.UserName && (u.SaLevel == null || u.SaLevel != Contracts.Enums.UserAdminLevel.SuperAdmin)));
        }

        // This parent filter is added on top of the caller's scope above. A non-admin naming
        // another parent therefore gets an empty page, not an error.
        if (!subUsersOnly && !string.IsNullOrWhiteSpace(request.ParentUserName))
        {
            var parentName = request.ParentUserName.Trim();
            select = select.Where(u => u.ParentUserName == parentName);
        }
        if (request.GroupId.HasValue)
            select = select.Where(u => u.GroupId == request.GroupId.Value);

        if (!string.IsNullOrWhiteSpace(request.Keyword))
        {
            var keyword = request.Keyword.Trim();
            select = select.Where(u => u.UserName.Contains(keyword) || u.NickName.Contains(keyword) || u.Mobile.Contains(keyword) || u.Notes.Contains(keyword));
        }

        // The total is counted on the filtered query before ordering and paging, so it reports
        // every match, not just the page size.
        var total = await select.CountAsync(ct);
        var list = await select.OrderByDescending(u => u.Id).Page(request.Page, request.PageSize).ToListAsync(ct);
        var mapper = new UserMapper();
        return new UserPage<UserInfo>(total, list.Select(mapper.ToInfo).ToList());
    }

    public async Task<UserInfo> Create(UserCreateRequest request, bool subUser, CancellationToken ct)
    {
        request.Validate();
        using var work = orm.CreateUnitOfWork();
        work.GetOrBeginTransaction();
        var db = work.Orm;
        // The caller is read once to learn its Id and then read again with ForUpdate, which holds
        // the caller's row locked until the transaction ends.
        var actor = await Actor(db, ct);
        actor = await db.Select<UserEntity>().Where(u => u.Id == actor.Id).ForUpdate().FirstAsync(ct)
            ?? throw new MAX.Framework.Commons.AppException("操作者账户不存在", 2001);
        // Sub accounts may be created by admins or main accounts; main accounts only by admins.
        if (!(subUser ? UserAccessPolicy.IsAdmin(actor) || actor.IsMainUser : UserAccessPolicy.IsAdmin(actor)))
            throw new MAX.Framework.Commons.AppException("无权创建该账户", 403);
        var parentName = "";
        if (subUser)
        {
            parentName = string.IsNullOrWhiteSpace(request.ParentUserName) ? actor.UserName : request.ParentUserName.Trim();
            if (!UserAccessPolicy.IsAdmin(actor) && !string.Equals(parentName, actor.UserName, StringComparison.OrdinalIgnoreCase))
                throw new MAX.Framework.Commons.AppException("只能在自己的账户下创建子账号", 403);
            // The parent row is locked and must itself be a main account, so sub accounts never
            // nest more than one level deep. The parent's stored name replaces the typed one.
            var parent = await db.Select<UserEntity>().Where(u => u.UserName == parentName).ForUpdate().FirstAsync(ct)
                ?? throw new MAX.Framework.Commons.AppException("父账号不存在", 2001);
            if (!parent.IsMainUser) throw new MAX.Framework.Commons.AppException("父账号必须是主账号");
            parentName = parent.UserName;
        }
        var name = request.UserName.Trim();
        // The duplicate-name check runs inside the transaction after the locks above.
        if (await db.Select<UserEntity>().Where(u => u.UserName == name).AnyAsync(ct)) throw new MAX.Framework.Commons.AppException("用户名已存在");
        // Billing fields start from these defaults; Apply overrides them only when an admin's
        // request supplies values, because a non-admin sending any of them is rejected.
        var user = new UserEntity
        {
            UserName = name, ParentUserName = parentName,
            GroupId = subUser ? Contracts.Enums.UserGroup.SubUser : Contracts.Enums.UserGroup.MainUser,
            NickName = name, Mobile = "", CompanyName = "", Notes = "", CardId = "", Authority = "",
            ForbiddenPage = "", OemId = "", SaLevel = 0, ShopPointsPerMonth = 30,
            PostagePerOrder = 2.2m, RefundPostagePerOrder = 2.5m,
            GiftOemAmountPerOrder = 0m, SyncLogisticsPerOrder = 0m, Points = 0m, Balance = 0m,
            RechargePointsTotal = 0m, RechargeAmountTotal = 0m, AddTime = DateTime.Now, MdyTime = DateTime.Now
        };
        Apply(user, request, actor, subUser);
        await CheckOem(db, user, ct);
        // The hash is computed after Apply, so UserPassword.Hash sees the fully populated entity.
        user.Password = UserPassword.Hash(user, request.Password);
        // The identity comes back as a long; checked throws OverflowException above int.MaxValue.
        // That happens before Commit, so the insert is never committed.
        user.Id = checked((int)await db.Insert(user).ExecuteIdentityAsync(ct));
        ct.ThrowIfCancellationRequested();
        work.Commit();
        return await query.GetUser(user.UserName);
    }

    public async Task<UserInfo> Update(UserUpdateRequest request, bool subUser, CancellationToken ct)
    {
        request.Validate();
        var id = request.Id;
        using var work = orm.CreateUnitOfWork();
        work.GetOrBeginTransaction();
        var db = work.Orm;
        var actor = await Actor(db, ct);
        var target = await db.Select<UserEntity>().Where(u => u.Id == id).ForUpdate().FirstAsync(ct)
            ?? throw new MAX.Framework.Commons.AppException("用户不存在", 2001);
        // UserAccessPolicy.CanManage decides against the locked row, so the decision and the write
        // see the same state.
        if (!UserAccessPolicy.CanManage(actor, target)) throw new MAX.Framework.Commons.AppException("无权修改该账户", 403);
        if (subUser && target.IsMainUser) throw new MAX.Framework.Commons.AppException("目标账户不是子账号");
        // The group rule inside Apply is driven by what the target already is, not by the subUser
        // flag; that flag only rejects main-account targets.
        Apply(target, request, actor, !target.IsMainUser);
        await CheckOem(db, target, ct);
        target.MdyTime = DateTime.Now;
        // Only the listed columns are written. Password, Balance, Points, UserName and
        // ParentUserName are never changed by an update, even though Apply runs on the whole
        // entity.
        await db.Update<UserEntity>().SetSource(target).UpdateColumns(u => new
        {
            u.NickName, u.Mobile, u.CompanyName, u.Notes, u.CardId, u.GroupId, u.SaLevel, u.Authority, u.ForbiddenPage,
            u.OemId, u.ShopPointsPerMonth, u.PostagePerOrder, u.RefundPostagePerOrder, u.GiftOemAmountPerOrder,
            u.SyncLogisticsPerOrder, u.MdyTime
        }).ExecuteAffrowsAsync(ct);
        ct.ThrowIfCancellationRequested();
        work.Commit();
        // Sign-out runs only after Commit, so a failed update leaves the target's sessions
        // untouched.
        onlineUsers.SignOut(target.UserName);
        return await query.GetUser(target.UserName);
    }

    public async Task Delete(int id, CancellationToken ct)
    {
        new UserIdRequest { Id = id }.Validate();
        using var work = orm.CreateUnitOfWork();
        work.GetOrBeginTransaction();
        var db = work.Orm;
        var actor = await Actor(db, ct);
        var target = await db.Select<UserEntity>().Where(u => u.Id == id).ForUpdate().FirstAsync(ct)
            ?? throw new MAX.Framework.Commons.AppException("用户不存在", 2001);
        if (!UserAccessPolicy.CanManage(actor, target)) throw new MAX.Framework.Commons.AppException("无权删除该账户", 403);
        // A null Balance counts as zero, which matches the null-or-zero test in the delete filter
        // below.
        if (target.Balance.GetValueOrDefault() != 0 || target.Points != 0) throw new MAX.Framework.Commons.AppException("账户仍有余额或积分，不能删除");
        // Children and linked shops are checked by the target's name, because that is the key
        // ParentUserName and ShopEntity.UserName refer to.
        var hasChild = await db.Select<UserEntity>().Where(u => u.ParentUserName == target.UserName).AnyAsync(ct);
        if (hasChild) throw new MAX.Framework.Commons.AppException("请先处理该账户的子账号");
        var hasShop = await db.Select<Store.Shops.Entities.ShopEntity>().Where(s => s.UserName == target.UserName).AnyAsync(ct);
        if (hasShop) throw new MAX.Framework.Commons.AppException("账户仍有关联店铺，不能删除");
        // The delete repeats the zero points and balance test in its WHERE clause. If those values
        // changed after the read, no row matches and the count is 0.
        var deleted = await db.Delete<UserEntity>()
            .Where(u => u.Id == id && u.Points == 0 && (u.Balance == null || u.Balance == 0))
            .ExecuteAffrowsAsync(ct);
        if (deleted != 1) throw new MAX.Framework.Commons.AppException("账户状态已改变，请刷新后重试");
        ct.ThrowIfCancellationRequested();
        work.Commit();
        onlineUsers.SignOut(target.UserName);
    }

    public async Task ChangePassword(ChangePasswordRequest request, CancellationToken ct)
    {
        request.Validate();
        var actor = await Actor(orm, ct);
        var name = string.IsNullOrWhiteSpace(request.UserName) ? actor.UserName : request.UserName.Trim();
        var target = await orm.Select<UserEntity>().Where(u => u.UserName == name).FirstAsync(ct)
            ?? throw new MAX.Framework.Commons.AppException("用户不存在", 2001);
        // A non-admin changing its own password must prove the old one. An admin changing its own
        // skips the proof, and any other target needs CanManage.
        if (target.Id == actor.Id && !UserAccessPolicy.IsAdmin(actor))
        {
            new UserPasswordProofRequest { OldPassword = request.OldPassword }.Validate();
            if (!UserPassword.Verify(target, request.OldPassword)) throw new MAX.Framework.Commons.AppException("原密码错误");
        }
        else if (!UserAccessPolicy.CanManage(actor, target)) throw new MAX.Framework.Commons.AppException("无权修改该账户密码", 403);
        // The new hash is computed against the target entity as read, before the conditional
        // write.
        var hash = UserPassword.Hash(target, request.NewPassword);
        // The write matches on the old stored hash as a compare-and-swap. For example, if the
        // password changes between the read and this write, zero rows match and the caller is told
        // to sign in again.
        if (await orm.Update<UserEntity>().Set(u => u.Password, hash).Set(u => u.MdyTime, DateTime.Now)
            .Where(u => u.Id == target.Id && u.Password == target.Password).ExecuteAffrowsAsync(ct) != 1)
            throw new MAX.Framework.Commons.AppException("密码已发生变化，请重新登录");
        onlineUsers.SignOut(target.UserName);
    }

    public async Task<UserPage<UserPointsRecordEntity>> Points(string? userName, UserRecordSearchRequest request, CancellationToken ct)
    {
        request.Validate();
        // Going through GetUser applies the same name fallback and self-service check that a
        // direct account read uses.
        var user = await GetUser(userName, ct);
        var select = orm.Select<UserPointsRecordEntity>().Where(r => r.UserName == user.UserName);
        // Both time bounds are inclusive, and the same holds for the payment record filters below.
        if (request.StartTime.HasValue) select = select.Where(r => r.AddTime >= request.StartTime.Value);
        if (request.EndTime.HasValue) select = select.Where(r => r.AddTime <= request.EndTime.Value);
        if (!string.IsNullOrWhiteSpace(request.Operation)) select = select.Where(r => r.OptionType == request.Operation);
        if (!string.IsNullOrWhiteSpace(request.ShopId)) select = select.Where(r => r.ShopId == request.ShopId);
        var total = await select.CountAsync(ct);
        var list = await select.OrderByDescending(r => r.Id).Page(request.Page, request.PageSize).ToListAsync(ct);
        return new UserPage<UserPointsRecordEntity>(total, list);
    }

    public async Task<UserPage<UserPaymentRecordEntity>> Balance(string? userName, UserRecordSearchRequest request, CancellationToken ct)
    {
        request.Validate();
        var user = await GetUser(userName, ct);
        // Payment records flagged as deleted (IsDeleted not 0) are always left out.
        var select = orm.Select<UserPaymentRecordEntity>().Where(r => r.UserName == user.UserName && r.IsDeleted == 0);
        if (request.StartTime.HasValue) select = select.Where(r => r.CreateTime >= request.StartTime.Value);
        if (request.EndTime.HasValue) select = select.Where(r => r.CreateTime <= request.EndTime.Value);
        if (request.PaymentType.HasValue) select = select.Where(r => r.Type == request.PaymentType.Value);
        if (!string.IsNullOrWhiteSpace(request.OrderId)) select = select.Where(r => r.OrderId == request.OrderId);
        var total = await select.CountAsync(ct);
        var list = await select.OrderByDescending(r => r.Id).Page(request.Page, request.PageSize).ToListAsync(ct);
        return new UserPage<UserPaymentRecordEntity>(total, list);
    }

    /// <summary>
    /// A blank OemId passes. Otherwise the value merged by Apply, whether new or unchanged, must
    /// match an existing OEMEntity.
    /// </summary>
    private static async Task CheckOem(IFreeSql db, UserEntity user, CancellationToken ct)
    {
        if (!string.IsNullOrWhiteSpace(user.OemId) && !await db.Select<OEMEntity>().Where(o => o.OemId == user.OemId).AnyAsync(ct))
            throw new MAX.Framework.Commons.AppException("OEM编号不存在", 2001);
    }

    /// <summary>
    /// Checks run before any field is written, so a rejected request leaves the entity unmodified.
    /// A null request field means keep the current value.
    /// </summary>
    private static void Apply(UserEntity user, UserEditRequest request, UserEntity actor, bool subUser)
    {
        // For example, a main account given GroupId SubUser fails, and so does a sub account given
        // GroupId MainUser.
        if (request.GroupId is not null &&
            (!subUser && request.GroupId != Contracts.Enums.UserGroup.MainUser ||
             subUser && request.GroupId == Contracts.Enums.UserGroup.MainUser))
        {
            throw new MAX.Framework.Commons.AppException("主账号必须使用主号分组，子账号不能使用主号分组");
        }
        // A non-admin may only grant entries from its own Authority. For example, an actor holding
        // "a,b" may send "b, a" but not "a,c". Matching is exact and case-sensitive.
        if (!UserAccessPolicy.IsAdmin(actor) && request.Authority is not null)
        {
            var allowed = Split(actor.Authority);
            if (Split(request.Authority).Any(a => !allowed.Contains(a)))
                throw new MAX.Framework.Commons.AppException("不能授予超出自身范围的权限", 403);
        }
        if (!UserAccessPolicy.IsAdmin(actor) &&
            (request.OemId is not null || request.ShopPointsPerMonth.HasValue || request.PostagePerOrder.HasValue ||
             request.RefundPostagePerOrder.HasValue || request.GiftOemAmountPerOrder.HasValue ||
             request.SyncLogisticsPerOrder.HasValue))
        {
            throw new MAX.Framework.Commons.AppException("仅管理员可以修改计费配置", 403);
        }
        if (request.SaLevel.HasValue)
        {
            if (!UserAccessPolicy.IsAdmin(actor)) throw new MAX.Framework.Commons.AppException("无权设置管理员级别", 403);
            user.SaLevel = request.SaLevel;
        }
        user.NickName = request.NickName?.Trim() ?? user.NickName;
        user.Mobile = request.Mobile?.Trim() ?? user.Mobile;
        user.CompanyName = request.CompanyName?.Trim() ?? user.CompanyName;
        user.Notes = request.Notes ?? user.Notes;
        user.CardId = request.CardId ?? user.CardId;
        user.GroupId = request.GroupId ?? user.GroupId;
        // Stored authority is rebuilt from the split set, so spaces, empty entries and duplicates
        // are dropped. For example, "a, ,a,b" is saved as two entries.
        user.Authority = request.Authority is null ? user.Authority : string.Join(",", Split(request.Authority));
        user.ForbiddenPage = request.ForbiddenPage ?? user.ForbiddenPage;
        user.OemId = request.OemId?.Trim() ?? user.OemId;
        user.ShopPointsPerMonth = request.ShopPointsPerMonth ?? user.ShopPointsPerMonth;
        user.PostagePerOrder = request.PostagePerOrder ?? user.PostagePerOrder;
        user.RefundPostagePerOrder = request.RefundPostagePerOrder ?? user.RefundPostagePerOrder;
        user.GiftOemAmountPerOrder = request.GiftOemAmountPerOrder ?? user.GiftOemAmountPerOrder;
        user.SyncLogisticsPerOrder = request.SyncLogisticsPerOrder ?? user.SyncLogisticsPerOrder;
    }

    /// <summary>
    /// A null value yields an empty set, so an actor with no Authority can grant nothing.
    /// </summary>
    private static HashSet<string> Split(string? value) => (value ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToHashSet(StringComparer.Ordinal);

    private async Task<UserEntity> Actor(IFreeSql db, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        // An unauthenticated caller, or one without a name, gets UnauthorizedAccessException
        // rather than an AppException.
        if (!currentUser.IsAuthenticated || string.IsNullOrWhiteSpace(currentUser.UserName))
            throw new UnauthorizedAccessException();

        // 操作者信息必须实时读取。
        var actor = await db.Select<UserEntity>().Where(u => u.UserName == currentUser.UserName).FirstAsync(ct);
        return actor ?? throw new UnauthorizedAccessException("登录账户不存在");
    }

    public async Task<long> AddTopUpMessage(UserTopUpMessageRequest request, CancellationToken ct)
    {
        request.Validate();
        var actor = await Actor(orm, ct);
        // The same blank-means-self rule as GetUser; the note stores the account's NickName at the
        // time of insert.
        var name = string.IsNullOrWhiteSpace(request.UserName) ? actor.UserName : request.UserName.Trim();
        var user = await orm.Select<UserEntity>().Where(u => u.UserName == name).FirstAsync(ct)
            ?? throw new MAX.Framework.Commons.AppException("用户不存在", 2001);
        if (!UserAccessPolicy.CanUseSelfService(actor, user)) throw new MAX.Framework.Commons.AppException("无权为该账户提交充值备注", 403);
        return await orm.Insert(new UserTopUpMessageEntity { UserName = user.UserName, NickName = user.NickName, Message = request.Message.Trim() }).ExecuteIdentityAsync(ct);
    }

    public async Task UpdateTopUpMessage(UserTopUpResultRequest request, CancellationToken ct)
    {
        request.Validate();
        var actor = await Actor(orm, ct);
        var message = await orm.Select<UserTopUpMessageEntity>().Where(m => m.Id == request.Id).FirstAsync(ct)
            ?? throw new MAX.Framework.Commons.AppException("充值备注不存在", 2001);
        // Admins may set a result on any note. Others need CanManage over the note's owner, and a
        // missing owner is refused with 403.
        if (!UserAccessPolicy.IsAdmin(actor))
        {
            var owner = await orm.Select<UserEntity>().Where(u => u.UserName == message.UserName).FirstAsync(ct);
            if (owner is null || !UserAccessPolicy.CanManage(actor, owner)) throw new MAX.Framework.Commons.AppException("无权处理该账户的充值备注", 403);
        }
        await orm.Update<UserTopUpMessageEntity>().Set(m => m.Result, request.Result.Trim()).Where(m => m.Id == request.Id).ExecuteAffrowsAsync(ct);
    }

    public async Task<UserPage<UserTopUpMessageEntity>> TopUpMessages(UserSearchRequest request, CancellationToken ct)
    {
        request.Validate();
        var actor = await Actor(orm, ct);
        var select = orm.Select<UserTopUpMessageEntity>();
        // Non-admins see only their own notes, not those of their sub accounts.
        select = UserAccessPolicy.IsAdmin(actor) ? select : select.Where(m => m.UserName == actor.UserName);
        var total = await select.CountAsync(ct);
        var list = await select.OrderByDescending(m => m.Id).Page(request.Page, request.PageSize).ToListAsync(ct);
        return new UserPage<UserTopUpMessageEntity>(total, list);
    }

    public async Task UpdateTopUpQrcode(UserTopUpQrcodeRequest request, CancellationToken ct)
    {
        request.Validate();
        // The record is inserted or updated by the entity's key in a single call.
        if (!UserAccessPolicy.IsAdmin(await Actor(orm, ct))) throw new MAX.Framework.Commons.AppException("仅管理员可以维护充值二维码", 403);
        await orm.InsertOrUpdate<UserTopUpQrcodeEntity>().SetSource(new UserTopUpQrcodeEntity { AgentCode = request.AgentCode.Trim(), QrcodeBase64 = request.QrcodeBase64 }).ExecuteAffrowsAsync(ct);
    }

    public async Task<string?> GetTopUpQrcode(string agentCode, CancellationToken ct)
    {
        new UserTopUpQrcodeQuery { AgentCode = agentCode?.Trim() }.Validate();
        // Any signed-in user may read a QR code; Actor is called only to require authentication.
        await Actor(orm, ct);
        var code = agentCode.Trim();
        // The method returns null when no record matches the code.
        return (await orm.Select<UserTopUpQrcodeEntity>().Where(q => q.AgentCode == code).FirstAsync(ct))?.QrcodeBase64;
    }
}
