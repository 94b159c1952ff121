/*
 * Read-only row holding the reissue remark for one shop order, with its add and modify times.
 */
namespace Store.Shops.Dtos;

/// <summary>
/// 补发备注响应项（只读查询 DTO，不对应任何实体类）。
/// </summary>
public sealed class OptimizeRemarkInfo
{
    public int Id { get; set; }
    public DateTime AddTime { get; set; }
    public DateTime MdyTime { get; set; }
    public string ShopId { get; set; } = "";
    public string OrderId { get; set; } = "";
    public string Remark { get; set; } = "";
}
