/*
 * Returns repository lookups as UserInfo DTOs. Each method validates the trimmed name through
 * UserNameRequest, queries by the trimmed name, and turns a null result into AppException 2001, so
 * callers never receive null. AppException 2001 from the repository's sub-account resolution
 * passes through unchanged. A new UserMapper is created for each call.
 */
using MAX.Core.DependencyInjection;
using MAX.Framework.Commons;
using MAX.Framework.Validation;
using Store.Users.Contracts;
using Store.Users.Contracts.Dtos;
using Store.Users.Dtos;
using Store.Users.Mappers;
using Store.Users.Repositories;

namespace Store.Users.Services;

internal sealed class UserQueryService(IUserRepository repository) : IUserQueryService, ITransientDependency
{
    public async Task<UserInfo> GetUser(string userName)
    {
        RequestValidator.Validate(new UserNameRequest { UserName = userName?.Trim() });

        var entity = await repository.GetUser(userName!.Trim())
            ?? throw new AppException("用户不存在", 2001);

        return new UserMapper().ToInfo(entity);
    }

    public async Task<UserInfo> GetMainUser(string userName)
    {
        RequestValidator.Validate(new UserNameRequest { UserName = userName?.Trim() });

        var entity = await repository.GetMainUser(userName!.Trim())
            ?? throw new AppException("用户不存在", 2001);

        return new UserMapper().ToInfo(entity);
    }
}
