namespace Store.Users.Contracts.Enums;

/// <summary>
/// 用户组身份标识（wxxd.user.group_id）。
/// </summary>
public enum UserGroup : byte
{
    /// <summary>
    /// 主账号
    /// </summary>
    MainUser = 3,

    /// <summary>
    /// 子账号
    /// </summary>
    SubUser = 4,
}
