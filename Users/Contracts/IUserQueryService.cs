using Store.Users.Contracts.Dtos;

namespace Store.Users.Contracts;

/// <summary>
/// Account lookups for other modules; an unknown name throws AppException 2001.
/// </summary>
public interface IUserQueryService
{
    /// <summary>
    /// The account, with a sub-account's billing settings taken from its main account.
    /// </summary>
    Task<UserInfo> GetUser(string userName);

    /// <summary>
    /// The main account of the account; a main account is its own.
    /// </summary>
    Task<UserInfo> GetMainUser(string userName);
}
