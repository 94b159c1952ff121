/*
 * Saves a purchase note for one SPU code. SpuCode and BuyUrlNotes must both be non-blank;
 * MainUserName is optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>采购备注保存请求。</summary>
public class NoteRequest
{
    [Required(ErrorMessage = "商品编码不能为空")]
    public string SpuCode { get; set; } = "";

    [Required(ErrorMessage = "采购备注不能为空")]
    public string BuyUrlNotes { get; set; } = "";

    /// <summary>用户名。</summary>
    public string? MainUserName { get; set; }
}
