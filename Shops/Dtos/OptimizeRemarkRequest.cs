using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>补发备注保存请求。key 为 (ShopId, OrderId)。</summary>
public class OptimizeRemarkRequest : ShopIdRequest
{
    /// <summary>
    /// Must be non-blank, together with ShopId from the base class.
    /// </summary>
    [Required(ErrorMessage = "订单ID不能为空")]
    public string OrderId { get; set; } = "";

    /// <summary>允许空串，清空备注时可提交空串覆盖。Required 拒 null 但接受 ""。</summary>
    [Required(AllowEmptyStrings = true, ErrorMessage = "备注不能为null，清空请传空串")]
    public string? Remark { get; set; }
}
