/*
 * Carries one required, non-blank Pinduoduo MallId whose ShopId is to be synced.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>拼多多 ShopId 同步请求。</summary>
public sealed class PddTokenRequest
{
    [Required(ErrorMessage = "拼多多商城ID不能为空")]
    public string MallId { get; set; } = "";
}
