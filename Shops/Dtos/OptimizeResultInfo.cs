/*
 * Read-only row for the reissue result of one shop order. It includes the waybill number, the
 * delivery company name, and add and modify times.
 */
namespace Store.Shops.Dtos;

/// <summary>
/// 补发结果响应项（只读查询 DTO，不对应任何实体类）。
/// </summary>
public sealed class OptimizeResultInfo
{
    public int Id { get; set; }
    public DateTime AddTime { get; set; }
    public DateTime MdyTime { get; set; }
    public string ShopId { get; set; } = "";
    public string OrderId { get; set; } = "";
    public string OptimizeRst { get; set; } = "";
    public string WaybillId { get; set; } = "";
    public string DeliveryName { get; set; } = "";
}
