/*
 * Runs before an account-consumption request reaches its handler. It resolves the logged-in actor,
 * reads and locks the target user row, checks access and the priced quote, and then attaches a
 * consumption context to the request for the handler to read. The context is cleared in a finally
 * block whether the downstream handler returns or throws, so the request carries it only during
 * that one pass.
 */
using System.Linq.Expressions;
using FreeSql;
using MAX.Framework.Commons;
using MAX.Framework.Mediation;
using MAX.Framework.Security;
using MediatR;
using Store.Users.Entities;
using Store.Users.Services;

namespace Store.Users.Behaviors;

public sealed class AccountConsumptionBehavior<TRequest, TResponse>(
    UnitOfWorkExecutionContext executionContext,
    ICurrentUser currentUser) : IPipelineBehavior<TRequest, TResponse>
    where TRequest : class, IRequest<TResponse>, IAccountConsumptionRequest
{
    public async Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken, RequestHandlerDelegate<TResponse> next)
    {
        cancellationToken.ThrowIfCancellationRequested();

        if (!currentUser.IsAuthenticated || string.IsNullOrWhiteSpace(currentUser.UserName))
            throw new UnauthorizedAccessException();

        var orm = executionContext.Orm;
        var actor = await orm.Select<UserEntity>()
            .Where(u => u.UserName == currentUser.UserName)
            .FirstAsync(cancellationToken)
            ?? throw new UnauthorizedAccessException("登录账户不存在");
        // A blank requested user name means the actor pays from their own account. Otherwise the
        // trimmed name selects the target account.
        var userName = string.IsNullOrWhiteSpace(request.UserName) ? actor.UserName : request.UserName.Trim();

        // ForUpdate requests a row lock on the target user, so the points balance checked below is
        // read under that lock.
        var user = await orm.Select<UserEntity>()
            .Where(u => u.UserName == userName)
            .ForUpdate()
            .FirstAsync(cancellationToken)
            ?? throw new AppException("用户不存在", 2001);
        if (!UserAccessPolicy.CanUseSelfService(actor, user))
            throw new AppException("无权为该账户续费", 403);

        var quote = request.CalculateConsumption(user);
        if (quote.Amount <= decimal.Zero || quote.UnitPrice <= decimal.Zero)
            throw new AppException("消费金额必须大于0", 2001);
        if (user.Points < quote.Amount)
            throw new AppException("积分不足", 2001);

        // Locking on the request instance and checking for an existing context rejects a second
        // concurrent run of the same request object.
        lock (request)
        {
            if (request.ConsumptionContext is not null)
                throw new InvalidOperationException("同一个消费命令不能同时执行");

            request.ConsumptionContext = new AccountConsumptionContext(user, actor, quote);
        }

        try
        {
            return await next();
        }
        finally
        {
            request.ConsumptionContext = null;
        }
    }
}
