/*
 * Response shape for one waybill, with the same fields as WaybillEntity. Status is a raw integer
 * code. UseTime and WaybillPickupTime are nullable, but AddTime is not.
 */
namespace Store.Shops.Dtos;

/// <summary>物流运单响应 DTO。</summary>
public sealed class WaybillInfo
{
    public int Id { get; set; }
    public int Status { get; set; }
    public DateTime AddTime { get; set; }
    public DateTime? UseTime { get; set; }
    public DateTime? WaybillPickupTime { get; set; }
    public string UserName { get; set; } = "";
    public string DeliveryId { get; set; } = "";
    public string DeliveryName { get; set; } = "";
    public string WaybillId { get; set; } = "";
    public string BindOrderId { get; set; } = "";
    public string OrderId { get; set; } = "";
    public string ShopId { get; set; } = "";
}
