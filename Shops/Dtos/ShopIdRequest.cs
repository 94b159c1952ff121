/*
 * Base request carrying one ShopId, which validation rejects when it is null, empty or whitespace.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>ShopId-only 请求体。</summary>
public class ShopIdRequest
{
    [Required(ErrorMessage = "店铺ID不能为空")]
    public string ShopId { get; set; } = "";
}
