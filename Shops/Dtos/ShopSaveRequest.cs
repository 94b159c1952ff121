/*
 * Shop save request that extends LoginRequest, so it inherits the required LoginName and the
 * optional ShopId and ShopUserName. Every field it adds, such as the password, both cookies,
 * NewShopId and the account and grouping data, is nullable and has no validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>店铺保存请求。</summary>
public class ShopSaveRequest : LoginRequest
{
    /// <summary>店铺登录密码。</summary>
    public string? LoginPass { get; set; }

    public string? Cookie { get; set; }
    public string? Cookie2 { get; set; }

    public string? AntiContents { get; set; }

    /// <summary>真实店铺ID。</summary>
    public string? NewShopId { get; set; }

    public string? ShopAccount { get; set; }
    public string? SubUserName { get; set; }
    public string? GroupName { get; set; }
    public string? Notes { get; set; }
    public string? LoginStatus { get; set; }
}
