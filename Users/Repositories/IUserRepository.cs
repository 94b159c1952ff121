using FreeSql;
using Store.Users.Entities;

namespace Store.Users.Repositories;

/// <summary>
/// 用户仓储接口
/// </summary>
public interface IUserRepository : IBaseRepository<UserEntity>
{
    /// <summary>
    /// 根据用户名查询用户
    /// </summary>
    Task<UserEntity?> GetUser(string userName);

    /// <summary>
    /// 查询主账户信息
    /// </summary>
    Task<UserEntity?> GetMainUser(string userName);
}
