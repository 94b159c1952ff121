/*
 * Base request with a ShopIds array; Required rejects null but accepts an empty array.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

public class ShopIdsRequest
{
    [Required(ErrorMessage = "店铺ID数组不能为空")]
    public string[] ShopIds { get; set; } = Array.Empty<string>();
}
