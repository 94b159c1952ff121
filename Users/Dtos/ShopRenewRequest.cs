using System.ComponentModel.DataAnnotations;

namespace Store.Users.Dtos;

/// <summary>
/// RenewDuration must be 1–120 months. ShopId defaults to empty, which Required still rejects.
/// </summary>
public class ShopRenewRequest
{
    /// <summary>
    /// 用户名（管理员用）
    /// </summary>
    [StringLength(20)]
    public string UserName { get; set; }

    /// <summary>
    /// 店铺ID
    /// </summary>
    [Required(ErrorMessage = "店铺ID不能为空")]
    [StringLength(50)]
    public string ShopId { get; set; } = "";

    /// <summary>
    /// 续费时长（月）
    /// </summary>
    [Range(1, 120, ErrorMessage = "续费时长必须为1-120个月")]
    public int RenewDuration { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [StringLength(255)]
    public string Remark { get; set; }
}
