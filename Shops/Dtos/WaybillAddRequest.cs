/*
 * Adds one logistics waybill. The delivery company code, delivery company name and waybill number
 * must be non-blank; the bound order ID and pickup time are optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>物流运单保存请求。</summary>
public class WaybillAddRequest
{
    [Required(ErrorMessage = "物流公司编码不能为空")]
    public string DeliveryId { get; set; } = "";

    [Required(ErrorMessage = "物流公司名称不能为空")]
    public string DeliveryName { get; set; } = "";

    [Required(ErrorMessage = "运单号不能为空")]
    public string WaybillId { get; set; } = "";

    public string? BindOrderId { get; set; }

    public DateTime? WaybillPickupTime { get; set; }
}
