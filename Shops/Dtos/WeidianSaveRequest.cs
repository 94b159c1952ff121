/*
 * Weidian shop save request. Unlike ShopSaveRequest, it does not inherit LoginRequest; it declares
 * its own flat set of fields and adds WdToken and MallId. Only LoginName is validated, as required
 * and non-blank; every other field is nullable.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>
/// 微店店铺保存请求。
/// </summary>
public sealed class WeidianSaveRequest
{
    [Required(ErrorMessage = "店铺登录名不能为空")]
    public string LoginName { get; set; } = "";

    public string? ShopId { get; set; }
    public string? NewShopId { get; set; }
    public string? LoginPass { get; set; }
    public string? Cookie { get; set; }
    public string? Cookie2 { get; set; }
    public string? WdToken { get; set; }
    public string? MallId { get; set; }
    public string? ShopAccount { get; set; }
    public string? SubUserName { get; set; }
    public string? GroupName { get; set; }
    public string? Notes { get; set; }
    public string? LoginStatus { get; set; }
}
