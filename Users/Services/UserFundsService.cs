/*
 * Applies one points or balance change to a named target user inside a single unit of work. It
 * validates the request and operation, reloads the signed-in actor and the target, row-locks both
 * in ascending id order and checks permission on the locked rows. It then rejects a reused request
 * id, writes the new value with a conditional update and inserts a ledger row before committing.
 * AddPointsRecord writes the points ledger rows, one for each side of a transfer; any exception
 * before the commit skips it.
 */
using System.ComponentModel.DataAnnotations;
using FreeSql;
using MAX.Core.DependencyInjection;
using MAX.Framework.Commons;
using MAX.Framework.Security;
using MAX.Framework.Validation;
using Store.Users.Contracts.Dtos;
using Store.Users.Entities;

namespace Store.Users.Services;

public sealed class UserFundsService : ITransientDependency
{
    private IFreeSql db;
    private ICurrentUser currentUser;

    public UserFundsService(IFreeSql orm, ICurrentUser currentUser)
    {
        db = orm;
        this.currentUser = currentUser;
    }

    /// <summary>
    /// points picks the points path, which allows "充值" or "转移", or the balance path, which allows
    /// "充值" or "消费"; the response echoes the target name, the new value and RequestId.
    /// </summary>
    public async Task<UserFundsResponse> Change(UserFundsRequest request, bool points, CancellationToken ct)
    {
        RequestValidator.Validate(request);
        // && binds tighter than ||, so each half tests one mode; points=false with "转移" is
        // rejected.
        if (points && request.Operation is not ("充值" or "转移") || !points && request.Operation is not ("充值" or "消费"))
            throw new ValidationException("不支持的资金操作类型");
        ct.ThrowIfCancellationRequested();
        if (!currentUser.IsAuthenticated || string.IsNullOrWhiteSpace(currentUser.UserName))
            throw new UnauthorizedAccessException();

        using IRepositoryUnitOfWork unit = db.CreateUnitOfWork();
        unit.GetOrBeginTransaction();
        IFreeSql freeSql = unit.Orm;
        // The actor is re-read by user name; a missing row is treated as unauthenticated.
        UserEntity actor = await freeSql.Select<UserEntity>().Where(u => u.UserName == currentUser.UserName).FirstAsync(ct) ?? throw new UnauthorizedAccessException();
        bool transfer = points && request.Operation == "转移";
        string name = request.UserName.Trim();
        UserEntity target = await freeSql.Select<UserEntity>().Where(u => u.UserName == name).FirstAsync(ct) ?? throw new AppException("目标账户不存在");
        // Only transfers forbid actor equal to target; a recharge may target the actor's own
        // account.
        if (transfer && actor.Id == target.Id) throw new AppException("不能向自己转移积分");

        // Locking in ascending id order gives opposite transfers between the same pair the same
        // lock order; Distinct avoids locking one row twice. Actor 7 and target 3 lock 3, then 7.
        int[] ids = new[] { actor.Id, target.Id }.Distinct().OrderBy(id => id).ToArray();
        foreach (int id in ids)
        {
            UserEntity lockedUser = await freeSql.Select<UserEntity>().Where(u => u.Id == id).ForUpdate().FirstAsync(ct) ?? throw new AppException("账户已被删除");
            // Locked rows replace the earlier reads, so the checks and update conditions below use
            // current values; when ids match, both variables share one object.
            if (id == target.Id) target = lockedUser;
            if (id == actor.Id) actor = lockedUser;
        }

        if (transfer && !UserAccessPolicy.CanManage(actor, target)) throw new AppException("只能向管理范围内的账户转移积分", 403);
        if (!transfer && !UserAccessPolicy.IsAdmin(actor)) throw new AppException("充值和余额调整仅允许管理员操作", 403);

        // The duplicate check looks only at the target's records: OutTradeNo for points,
        // RefundFlowNo for balance, both holding this key.
        string key = "user:" + request.RequestId.Trim();
        bool duplicate = points
            ? await freeSql.Select<UserPointsRecordEntity>().Where(r => r.UserName == target.UserName && r.OutTradeNo == key).AnyAsync(ct)
            : await freeSql.Select<UserPaymentRecordEntity>().Where(r => r.UserName == target.UserName && r.RefundFlowNo == key).AnyAsync(ct);
        if (duplicate) throw new AppException("该请求已处理，请查询流水确认结果，勿重复提交");

        decimal result;
        if (points)
        {
            // Computed from the locked target value: 40 points plus 15 gives 55.
            result = target.Points + request.Amount;
            if (transfer)
            {
                if (actor.Points < request.Amount) throw new AppException("积分不足");
                // The Where on the read Points makes this a compare-and-set; any affected count
                // other than 1 aborts.
                if (await freeSql.Update<UserEntity>().Set(u => u.Points, actor.Points - request.Amount).Where(u => u.Id == actor.Id && u.Points == actor.Points).ExecuteAffrowsAsync(ct) != 1) throw new AppException("转出账户状态已改变");
                await AddPointsRecord(freeSql, actor, actor, request.Amount, actor.Points - request.Amount, "转出", target.UserName, key, request.Remark, ct);
            }
            // RechargePointsTotal rises for both recharges and incoming transfers, with null
            // counted as 0.
            if (await freeSql.Update<UserEntity>().Set(u => u.Points, result).Set(u => u.RechargePointsTotal, (target.RechargePointsTotal ?? 0) + request.Amount).Where(u => u.Id == target.Id && u.Points == target.Points).ExecuteAffrowsAsync(ct) != 1) throw new AppException("账户状态已改变");
            await AddPointsRecord(freeSql, target, actor, request.Amount, result, transfer ? "转入" : "充值", transfer ? actor.UserName : null, key, request.Remark, ct);
        }
        else
        {
            bool recharge = request.Operation == "充值";
            // A null balance counts as 0: null with "消费" 5 gives -5 and is rejected; 20 minus 5
            // gives 15.
            result = (target.Balance ?? 0M) + (recharge ? request.Amount : -request.Amount);
            if (result < 0M) throw new AppException("余额不足");
            // Matching Balance against the locked value makes the write fail if the row changed.
            IUpdate<UserEntity> update = freeSql.Update<UserEntity>().Set(u => u.Balance, result).Where(u => u.Id == target.Id && u.Balance == target.Balance);
            if (recharge) update = update.Set(u => u.RechargeAmountTotal, (target.RechargeAmountTotal ?? 0M) + request.Amount);
            if (await update.ExecuteAffrowsAsync(ct) != 1) throw new AppException("账户状态已改变");
            // Type is 1 for a recharge and 0 otherwise; RefundFlowNo stores the key that later
            // duplicate checks search.
            if (await freeSql.Insert(new UserPaymentRecordEntity
            {
                UserName = target.UserName,
                Type = recharge ? 1 : 0,
                Amount = request.Amount,
                Balance = result,
                CreateBy = actor.UserName,
                CreateTime = DateTime.Now,
                Remark = request.Remark ?? "",
                PlatformCode = "",
                OrderId = "",
                UpdateBy = "",
                CounterpartyAccountName = "",
                RefundFlowNo = key
            }).ExecuteAffrowsAsync(ct) != 1) throw new AppException("写入余额流水失败");
        }

        // A cancellation arriving after the writes still stops the commit.
        ct.ThrowIfCancellationRequested();
        unit.Commit();
        return new UserFundsResponse(target.UserName, result, request.RequestId);
    }

    /// <summary>
    /// user owns the ledger row; actor decides OperatorType and OperatorName; value is the new
    /// total after amount is applied.
    /// </summary>
    private static async Task AddPointsRecord(IFreeSql db, UserEntity user, UserEntity actor, decimal amount, decimal value, string operation, string? counterparty, string key, string? remark, CancellationToken ct)
    {
        if (await db.Insert(new UserPointsRecordEntity
        {
            UserName = user.UserName,
            UserNick = user.NickName,
            DeltaPoints = amount,
            NewPoints = value,
            OptionType = operation,
            OperatorType = UserAccessPolicy.IsAdmin(actor) ? "管理员" : "用户",
            OperatorName = actor.UserName,
            CounterpartyAccountName = counterparty,
            OutTradeNo = key,
            Remark = remark,
            AddTime = DateTime.Now
        }).ExecuteAffrowsAsync(ct) != 1) throw new AppException("写入积分流水失败");
    }
}
