using Store.Users.Contracts.Dtos;

namespace Store.Users.Contracts;

public interface IUserAuthenticationService
{
    /// <summary>
    /// The account when the password verifies, otherwise null.
    /// </summary>
    Task<UserInfo?> Authenticate(string userName, string password, CancellationToken cancellationToken = default);
}
