namespace Store.Users.Contracts.Enums;

/// <summary>
/// 用户类型标识（wxxd.user.sa_level）。Only the administrator level is named.
/// </summary>
public enum UserAdminLevel : short
{
    /// <summary>
    /// 超级管理员：passes every administrator check of both modules.
    /// </summary>
    SuperAdmin = 1,
}
