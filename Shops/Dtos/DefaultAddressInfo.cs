/*
 * Read-only response row for a saved default address. It holds the owning user and shop IDs as
 * strings, the province, city, county and detail parts, the receiver's name and phone, and add and
 * modify times.
 */
namespace Store.Shops.Dtos;

/// <summary>
/// 客户默认地址响应项（只读查询 DTO，不对应任何实体类）。
/// </summary>
public sealed class DefaultAddressInfo
{
    public int Id { get; set; }
    public DateTime AddTime { get; set; }
    public DateTime MdyTime { get; set; }
    public string UserId { get; set; } = "";
    public string ShopId { get; set; } = "";
    public string ProvinceName { get; set; } = "";
    public string CityName { get; set; } = "";
    public string CountyName { get; set; } = "";
    public string DetailInfo { get; set; } = "";
    public string TelNumber { get; set; } = "";
    public string Receiver { get; set; } = "";
}
