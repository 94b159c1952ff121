/*
 * Identifies a shop for login by its required LoginName; ShopId and ShopUserName are optional.
 * ShopSaveRequest inherits from it.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>店铺登录请求。</summary>
public class LoginRequest
{
    [Required(ErrorMessage = "店铺登录名不能为空")]
    public string LoginName { get; set; } = "";

    public string? ShopId { get; set; }

    public string? ShopUserName { get; set; }
}
