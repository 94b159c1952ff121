/*
 * Read-only response row that pairs a user name and SPU code with the purchase note text, plus add
 * and modify times.
 */
namespace Store.Shops.Dtos;

/// <summary>
/// 采购备注响应项（只读查询 DTO，不对应任何实体类）。
/// </summary>
public sealed class BuyUrlNoteInfo
{
    public int Id { get; set; }
    public DateTime AddTime { get; set; }
    public DateTime MdyTime { get; set; }
    public string UserName { get; set; } = "";
    public string SpuCode { get; set; } = "";
    public string BuyUrlNotes { get; set; } = "";
}
