namespace Store.Users.Contracts.Enums;

/// <summary>
/// 用户类型标识（wxxd.user.sa_level）。Only the administrator level is named; the other names
/// stand for that same level.
/// </summary>
public enum UserAdminLevel : short
{
    /// <summary>
    /// 超级管理员：passes every administrator check of both modules.
    /// </summary>
    SuperAdmin = 1,

    Admin = SuperAdmin,

    主账号ID = SuperAdmin,

    /// <summary>
    /// Sub-accounts at this level are hidden from their main account's lists.
    /// </summary>
    VisibleMainAccount = SuperAdmin,
}
