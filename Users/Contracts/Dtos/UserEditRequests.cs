/*
 * Request shapes for creating and updating accounts, changing a password and proving the old one.
 * RequestValidator checks every property of the runtime type, so the create and update classes
 * also run the checks they inherit from UserEditRequest, and the first failing message becomes the
 * ValidationException text.
 */
using System.ComponentModel.DataAnnotations;
using Store.Users.Contracts.Enums;

namespace Store.Users.Contracts.Dtos;

/// <summary>
/// Editable account fields; null keeps the current value. Billing, OEM and level fields are for
/// administrators only.
/// </summary>
public class UserEditRequest
{
    /// <summary>
    /// StringLength and Range skip null, so any field left null passes and only a supplied value is
    /// measured; for example, a 51-character NickName fails here.
    /// </summary>
    [StringLength(50)]
    public string? NickName { get; set; }

    [StringLength(20)]
    public string? Mobile { get; set; }

    [StringLength(100)]
    public string? CompanyName { get; set; }

    [StringLength(255)]
    public string? Notes { get; set; }

    [StringLength(50)]
    public string? CardId { get; set; }

    public UserGroup? GroupId { get; set; }

    public UserAdminLevel? SaLevel { get; set; }

    /// <summary>
    /// 逗号分隔的权限菜单
    /// </summary>
    [StringLength(1000)]
    public string? Authority { get; set; }

    [StringLength(1000)]
    public string? ForbiddenPage { get; set; }

    [StringLength(50)]
    public string? OemId { get; set; }

    /// <summary>
    /// Zero is allowed and negatives fail.
    /// </summary>
    [Range(0, int.MaxValue)]
    public int? ShopPointsPerMonth { get; set; }

    /// <summary>
    /// Both ends are inclusive: 0 and 100000 pass, and 100000.01 fails.
    /// </summary>
    [Range(typeof(decimal), "0", "100000")]
    public decimal? PostagePerOrder { get; set; }

    [Range(typeof(decimal), "0", "100000")]
    public decimal? RefundPostagePerOrder { get; set; }

    [Range(typeof(decimal), "0", "100000")]
    public decimal? GiftOemAmountPerOrder { get; set; }

    [Range(typeof(decimal), "0", "100000")]
    public decimal? SyncLogisticsPerOrder { get; set; }
}

public sealed class UserCreateRequest : UserEditRequest
{
    /// <summary>
    /// Required rejects null, empty and whitespace-only text, so the "" default fails when the
    /// field is omitted.
    /// </summary>
    [Required(ErrorMessage = "用户名不能为空")]
    [StringLength(20, ErrorMessage = "用户名不能超过20个字符")]
    public string UserName { get; set; } = "";

    [Required(ErrorMessage = "密码不能为空")]
    [StringLength(64)]
    public string Password { get; set; } = "";

    /// <summary>
    /// 子账号的主账号；空为操作者本人
    /// </summary>
    [StringLength(20)]
    public string? ParentUserName { get; set; }
}

public sealed class UserUpdateRequest : UserEditRequest
{
    /// <summary>
    /// An omitted Id stays 0 and fails this range.
    /// </summary>
    [Range(1, int.MaxValue, ErrorMessage = "用户ID必须大于0")]
    public int Id { get; set; }
}

public sealed class ChangePasswordRequest
{
    /// <summary>
    /// 空为修改本人密码
    /// </summary>
    [StringLength(20)]
    public string? UserName { get; set; }

    /// <summary>
    /// Carries no annotation, so validation accepts any value here, null included.
    /// </summary>
    public string? OldPassword { get; set; }

    [Required(ErrorMessage = "新密码不能为空")]
    [StringLength(64)]
    public string NewPassword { get; set; } = "";
}

public sealed class UserPasswordProofRequest
{
    [Required(ErrorMessage = "原密码不能为空")]
    public string? OldPassword { get; set; }
}
