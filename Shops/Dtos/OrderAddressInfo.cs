/*
 * Read-only row holding the decrypted address string stored for one shop order, with add and
 * modify times.
 */
namespace Store.Shops.Dtos;

/// <summary>
/// 订单解密地址响应项（只读查询 DTO，不对应任何实体类）。
/// </summary>
public sealed class OrderAddressInfo
{
    public int Id { get; set; }
    public DateTime AddTime { get; set; }
    public DateTime MdyTime { get; set; }
    public string ShopId { get; set; } = "";
    public string OrderId { get; set; } = "";
    public string OrderAddress { get; set; } = "";
}
