/*
 * Maps a row of wxxd.user_points_top_up_msg, where Result reads column op_rst and Message reads
 * msg. Every string member except Result starts as empty rather than null.
 */
using FreeSql.DataAnnotations;

namespace Store.Users.Entities;

/// <summary>
/// 用户充值系统消息
/// </summary>
[FreeSql.DataAnnotations.Table(Name = "wxxd.user_points_top_up_msg")]
public sealed class UserTopUpMessageEntity
{
    [Column(Name = "id", IsPrimary = true, IsIdentity = true)]
    public long Id { get; set; }

    [Column(Name = "op_rst")]
    public string Result { get; set; }

    [Column(Name = "user_name")]
    public string UserName { get; set; } = "";

    [Column(Name = "nick_name")]
    public string NickName { get; set; } = "";

    [Column(Name = "msg")]
    public string Message { get; set; } = "";
}
