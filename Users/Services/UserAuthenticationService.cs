/*
 * Checks a login in three steps: it validates the trimmed name and the password as a
 * UserLoginRequest, fetches the row by the trimmed name, and compares the password with
 * UserPassword.Verify. Failed validation, an unknown name or a wrong password return null. On
 * success, the user is reloaded through IUserQueryService so that a sub-account carries its main
 * account's settings. Cancellation is checked first and passed to the query.
 */
using FreeSql;
using MAX.Core.DependencyInjection;
using MAX.Framework.Validation;
using Store.Users.Contracts;
using Store.Users.Contracts.Dtos;
using Store.Users.Entities;

namespace Store.Users.Services;

internal sealed class UserAuthenticationService(IFreeSql orm, IUserQueryService query) : IUserAuthenticationService, ITransientDependency
{
    public async Task<UserInfo> Authenticate(
        string userName,
        string password,
        CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();

        if (!RequestValidator.TryValidate(new UserLoginRequest
        {
            UserName = userName?.Trim(),
            Password = password
        }, out _))
        {
            return null;
        }

        var user = await orm.Select<UserEntity>()
            .Where(u => u.UserName == userName!.Trim())
            .FirstAsync(cancellationToken);

        if (user is null || !UserPassword.Verify(user, password))
        {
            return null;
        }

        return await query.GetUser(user.UserName);
    }
}
