/*
 * Renews a shop's expiry by a number of months, paid with the points quote that the
 * account-consumption behavior attached to the request and the owned shop that the shop-ownership
 * pipeline attached. The new expiry counts from the later of now and the current expiry. Points
 * are deducted with a conditional update, and one points record is written per renewed month. The
 * shop expiry row is then inserted or conditionally updated. Any failed step throws, and the
 * response returns the new balance and expiry timestamp.
 */
using Store.Users.Behaviors;
using Store.Users.Contracts.Dtos;
using Store.Users.Entities;
using Store.Users.Services;
using FreeSql;
using MAX.Core.Helpers;
using MAX.Framework.Commons;
using MAX.Framework.Mediation;
using MediatR;

namespace Store.Users.Commands;

internal sealed class ShopRenewCommandHandler(UnitOfWorkExecutionContext executionContext) : IRequestHandler<ShopRenewCommand, ShopRenewResponse>
{
    public async Task<ShopRenewResponse> Handle(ShopRenewCommand request, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        var shopId = request.ShopId.Trim();
        var remark = string.IsNullOrWhiteSpace(request.Remark) ? null : request.Remark.Trim();
        // Both pipeline-attached values are required, so running this handler outside those
        // pipelines fails here before any write.
        var consumption = (request as IAccountConsumptionRequest).ConsumptionContext
                          ?? throw new InvalidOperationException("续费命令必须通过账户消费管道执行");
        var orm = executionContext.Orm;
        var user = consumption.User;
        var userName = user.UserName;
        var actor = consumption.Actor;
        var ownedShop = (request as IShopOwnershipRequest).OwnedShop
                        ?? throw new InvalidOperationException("续费命令必须通过商铺归属管道执行");
        var consumptionAmount = consumption.Quote.Amount;
        var unitPrice = consumption.Quote.UnitPrice;
        var remainingPoints = user.Points - consumptionAmount;
        var currentTime = DateTime.Now;
        var currentExpire = await orm.Select<ShopExpireEntity>()
            .Where(a => a.ShopId == shopId)
            .FirstAsync(cancellationToken);

        // Renewal extends from whichever time is later: now, or a still-future expiry. For
        // example, a shop that expires in ten days and is renewed for one month ends one month
        // after that expiry, not one month after today.
        var renewFromTime = currentTime;
        if (currentExpire is not null && currentExpire.ExpireTime > 0)
        {
            var currentExpireTime = DateHelper.ConvertFromUnixTimestampInSeconds(currentExpire.ExpireTime);
            if (currentExpireTime > renewFromTime)
                renewFromTime = currentExpireTime;
        }

        DateTime renewedExpireTime;
        try
        {
            // AddMonths throws ArgumentOutOfRangeException when the month count or the resulting
            // date is out of range. That exception is reported as an application error.
            renewedExpireTime = renewFromTime.AddMonths(request.RenewDuration);
        }
        catch (ArgumentOutOfRangeException)
        {
            throw new AppException("续费时长超出允许范围", 2001);
        }

        var newExpireTimestamp = DateHelper.GetUnixTimestampInSeconds(renewedExpireTime);
        // The expiry is stored as an int, so timestamps outside that range are rejected before the
        // cast.
        if (newExpireTimestamp > int.MaxValue || newExpireTimestamp < 0)
            throw new AppException("续费时间超出系统支持范围", 2001);

        var expireTime = (int)newExpireTimestamp;

        // The update only matches while the balance is still the value read earlier. If the points
        // changed in the meantime, no row is affected and the renewal aborts.
        var affectedUserRows = await orm.Update<UserEntity>()
            .Set(a => a.Points, remainingPoints)
            .Where(a => a.Id == user.Id && a.Points == user.Points)
            .ExecuteAffrowsAsync(cancellationToken);
        if (affectedUserRows != 1)
            throw new AppException("账户已发生改变，请刷新账户后重新操作", 2001);

        for (var month = 0; month < request.RenewDuration; month++)
        {
            var pointsRecord = new UserPointsRecordEntity
            {
                OptionType = "续费",
                OperatorType = UserAccessPolicy.IsAdmin(actor) ? "管理员" : "用户",
                OperatorName = actor.UserName,
                UserName = userName,
                UserNick = user.NickName,
                DeltaPoints = unitPrice,
                NewPoints = user.Points - unitPrice * (month + 1),
                ShopId = ownedShop.ShopId,
                ShopAccount = ownedShop.ShopAccount,
                Remark = remark,
                AddTime = currentTime.AddSeconds(month),
            };
            var affectedPointsRecordRows = await orm.Insert(pointsRecord).ExecuteAffrowsAsync(cancellationToken);
            if (affectedPointsRecordRows != 1)
                throw new AppException("新增操作记录失败，请稍候重试", 2001);
        }

        int affectedRows;
        if (currentExpire is null)
        {
            var shopExpire = new ShopExpireEntity
            {
                ShopId = shopId,
                ExpireTime = expireTime,
                AddTime = currentTime,
                MdyTime = currentTime,
            };

            affectedRows = await orm.Insert(shopExpire).ExecuteAffrowsAsync(cancellationToken);
        }
        else
        {
            // Matching the previously read expiry time means a concurrent renewal of the same shop
            // leaves zero rows affected, which is rejected below.
            affectedRows = await orm.Update<ShopExpireEntity>()
                .Set(a => a.ExpireTime, expireTime)
                .Set(a => a.MdyTime, currentTime)
                .Where(a => a.Id == currentExpire.Id && a.ExpireTime == currentExpire.ExpireTime)
                .ExecuteAffrowsAsync(cancellationToken);
        }

        if (affectedRows != 1)
            throw new AppException("更新商铺过期时间失败，请刷新店铺后重新操作", 2001);

        cancellationToken.ThrowIfCancellationRequested();

        return new ShopRenewResponse
        {
            ShopId = shopId,
            UserPoints = remainingPoints,
            ExpireTime = expireTime,
        };
    }
}
