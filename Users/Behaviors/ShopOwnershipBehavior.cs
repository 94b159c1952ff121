/*
 * Runs before a shop request's handler to check that the shop belongs to the user. It looks up the
 * shop by the trimmed ShopId and UserName and throws an AppException when no row matches. Inside
 * an active unit of work, the query goes through that context's ORM with a row lock; otherwise it
 * uses the shared IFreeSql. The found shop is set on the request for the handler and cleared once
 * the handler finishes.
 */
using FreeSql;
using MediatR;
using MAX.Framework.Commons;
using MAX.Framework.Mediation;
using Store.Shops.Domain;
using Store.Shops.Entities;

namespace Store.Users.Behaviors;

public sealed class ShopOwnershipBehavior<TRequest, TResponse>
    : IPipelineBehavior<TRequest, TResponse>
    where TRequest : class, IRequest<TResponse>, IShopOwnershipRequest
{
    private readonly IFreeSql freeSql;
    private readonly UnitOfWorkExecutionContext executionContext;

    public ShopOwnershipBehavior(
        IFreeSql freeSql,
        UnitOfWorkExecutionContext executionContext)
    {
        this.freeSql = freeSql;
        this.executionContext = executionContext;
    }

    public async Task<TResponse> Handle(
        TRequest request,
        CancellationToken cancellationToken,
        RequestHandlerDelegate<TResponse> next)
    {
        cancellationToken.ThrowIfCancellationRequested();

        var userName = request.UserName.Trim();
        var shopId = request.ShopId.Trim();
        var shopQuery = (executionContext.IsActive ? executionContext.Orm : freeSql)
            .Select<ShopEntity>()
            .Where(x => x.ShopId == shopId && x.UserName == userName);
        if (executionContext.IsActive)
        {
            shopQuery = shopQuery.ForUpdate(false, false);
        }

        var ownedShop = await shopQuery.FirstAsync(cancellationToken)
            ?? throw new AppException("不存在的商铺或该商铺不属于当前用户", ResultStatus.ShopIdException);
        lock (request)
        {
            // A non-null OwnedShop means this same request instance is already being handled, so a
            // second concurrent run is rejected.
            if (request.OwnedShop != null)
            {
                throw new InvalidOperationException("同一个商铺操作命令不能同时执行");
            }
            request.OwnedShop = ownedShop;
        }

        try
        {
            return await next();
        }
        finally
        {
            // Clearing in finally lets the request be sent again even after the handler throws.
            request.OwnedShop = null;
        }
    }
}
