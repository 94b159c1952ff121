/*
 * Request shapes for sign-in, account lookup, paged searches, top-up notes and QR codes, each
 * checked through its DataAnnotations. The caller sees the first failing attribute's message, or
 * the library's default text where none is given.
 */
using System.ComponentModel.DataAnnotations;
using Store.Users.Contracts.Enums;

namespace Store.Users.Contracts.Dtos;

public sealed class UserLoginRequest
{
    /// <summary>
    /// Nullable yet Required: a null, empty or whitespace-only name fails with the message below.
    /// </summary>
    [Required(ErrorMessage = "用户名不能为空")]
    [StringLength(20)]
    public string? UserName { get; set; }

    [Required(ErrorMessage = "密码不能为空")]
    [StringLength(64)]
    public string? Password { get; set; }
}

public sealed class UserNameRequest
{
    [Required(ErrorMessage = "用户名不能为空")]
    [StringLength(20, ErrorMessage = "用户名不能超过20个字符")]
    public string? UserName { get; set; }
}

public sealed class UserIdRequest
{
    /// <summary>
    /// An omitted Id stays 0 and fails.
    /// </summary>
    [Range(1, int.MaxValue, ErrorMessage = "用户ID必须大于0")]
    public int Id { get; set; }
}

/// <summary>
/// Omitted paging keeps page 1 with 20 rows; Page 0 or PageSize 501 fail. Both search requests
/// inherit these checks.
/// </summary>
public class UserPageRequest
{
    [Range(1, int.MaxValue, ErrorMessage = "页码必须大于0")]
    public int Page { get; set; } = 1;

    [Range(1, 500, ErrorMessage = "每页数量必须为1至500")]
    public int PageSize { get; set; } = 20;
}

public sealed class UserSearchRequest : UserPageRequest
{
    [StringLength(20)]
    public string? ParentUserName { get; set; }

    public UserGroup? GroupId { get; set; }

    /// <summary>
    /// 匹配用户名、昵称、手机号或备注
    /// </summary>
    [StringLength(50)]
    public string? Keyword { get; set; }
}

/// <summary>
/// 积分或余额流水查询；空用户名查询本人
/// </summary>
public sealed class UserRecordSearchRequest : UserPageRequest
{
    [StringLength(20)]
    public string? UserName { get; set; }

    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    /// <summary>
    /// 积分操作类型，如 充值、转入、续费
    /// </summary>
    [StringLength(20)]
    public string? Operation { get; set; }

    [StringLength(50)]
    public string? ShopId { get; set; }

    /// <summary>
    /// 余额收支类型
    /// </summary>
    public int? PaymentType { get; set; }

    [StringLength(64)]
    public string? OrderId { get; set; }
}

public sealed class UserTopUpMessageRequest
{
    /// <summary>
    /// 空用户名为本人提交
    /// </summary>
    [StringLength(20)]
    public string? UserName { get; set; }

    [Required(ErrorMessage = "充值备注不能为空")]
    [StringLength(500)]
    public string Message { get; set; } = "";
}

public sealed class UserTopUpResultRequest
{
    /// <summary>
    /// An omitted Id stays 0 and fails the range.
    /// </summary>
    [Range(1, long.MaxValue, ErrorMessage = "充值备注ID必须大于0")]
    public long Id { get; set; }

    [Required(ErrorMessage = "处理结果不能为空")]
    [StringLength(255)]
    public string Result { get; set; } = "";
}

public sealed class UserTopUpQrcodeRequest
{
    [Required(ErrorMessage = "代理编码不能为空")]
    [StringLength(50)]
    public string AgentCode { get; set; } = "";

    [Required(ErrorMessage = "二维码不能为空")]
    public string QrcodeBase64 { get; set; } = "";
}

/// <summary>
/// Nullable yet Required, so a missing AgentCode fails rather than binding null.
/// </summary>
public sealed class UserTopUpQrcodeQuery
{
    [Required(ErrorMessage = "代理编码不能为空")]
    [StringLength(50)]
    public string? AgentCode { get; set; }
}
