using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>采购备注查询请求。</summary>
public class NoteSearchRequest : PageRequest
{
    /// <summary>商品编码列表。</summary>
    [Required(ErrorMessage = "商品编码数组不能为空")]
    public string[] SpuCodes { get; set; } = Array.Empty<string>();

    /// <summary>按谁的采购备注查。</summary>
    public string? MainUserName { get; set; }
}
