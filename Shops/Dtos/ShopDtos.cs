/*
 * Declares plain data carriers for shop account records, per-shop API authorization and PDD
 * application settings. Every string property starts as an empty string, so a new object holds no
 * null strings. In this file only ShopClientInfo's two timestamps can be null.
 */
using FreeSql.DataAnnotations;
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;
/// <summary>店铺账号资料。</summary>
public sealed class ShopInfo
{
    public int Id { get; set; }
    public string LoginName { get; set; } = "";
    public string ShopId { get; set; } = ""; public string MallId { get; set; } = ""; public string PddId { get; set; } = "";
    public string ShopAccount { get; set; } = ""; public string UserName { get; set; } = "";
    public string SubUserName { get; set; } = ""; public string CompanyName { get; set; } = "";
    public string Notes { get; set; } = ""; public string LoginStatus { get; set; } = "";
    public string LoginStatus2 { get; set; } = ""; public string OperateSubSaName { get; set; } = "";
    /// <summary>
    /// Both counters have no initializer, so an unset value reads as 0.
    /// </summary>
    public int AddProductRemaining { get; set; }
    public int AddProductMonth { get; set; }
}

/// <summary>店铺授权和请求配置。</summary>
public sealed class ShopClientInfo
{
    public string ShopId { get; set; } = "";
    public string AppKey { get; set; } = "";
    public string AppSecret { get; set; } = "";
    public string AccessToken { get; set; } = "";
    public string RefreshToken { get; set; } = "";
    public string ApiAuthStatus { get; set; } = "";
    /// <summary>
    /// Nullable, so a missing time is null rather than DateTime.MinValue.
    /// </summary>
    public DateTime? ExpiresTime { get; set; }
    public DateTime? UpdateTime { get; set; }
}
/// <summary>拼多多应用配置。</summary>
public sealed class PddClientInfo
{
    public int MarketId { get; set; }
    public string ClientId { get; set; } = ""; public string ClientSecret { get; set; } = "";
    public string RedirectUri { get; set; } = ""; public string Describe { get; set; } = "";
    /// <summary>
    /// Defaults to false when not set.
    /// </summary>
    public bool IsCurrent { get; set; }
}
