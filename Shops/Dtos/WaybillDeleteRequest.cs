using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>物流运单按 waybillid 批量删除请求。</summary>
public class WaybillDeleteRequest
{
    /// <summary>运单号列表。</summary>
    [Required(ErrorMessage = "运单号数组不能为空")]
    public string[] WaybillIds { get; set; } = Array.Empty<string>();
}
