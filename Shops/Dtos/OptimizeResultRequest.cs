/*
 * Saves a reissue result for one order of the inherited ShopId. OrderId and OptimizeRst must be
 * non-blank, while WaybillId and DeliveryName may be null.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>补发结果保存请求。</summary>
public class OptimizeResultRequest : ShopIdRequest
{
    [Required(ErrorMessage = "订单ID不能为空")]
    public string OrderId { get; set; } = "";

    [Required(ErrorMessage = "补发结果不能为空")]
    public string OptimizeRst { get; set; } = "";

    /// <summary>可选。</summary>
    public string? WaybillId { get; set; }
    public string? DeliveryName { get; set; }
}
