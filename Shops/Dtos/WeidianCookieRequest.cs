/*
 * Updates a Weidian shop found by ShopId; the cookie, WdToken and login status are optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>
/// 微店 Cookie 更新请求。
/// </summary>
public sealed class WeidianCookieRequest : ShopIdRequest
{
    public string? Cookie { get; set; }
    public string? WdToken { get; set; }
    public string? LoginStatus { get; set; }
}
