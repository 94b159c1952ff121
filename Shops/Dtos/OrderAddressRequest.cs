/*
 * Saves a decrypted address for one order. ShopId, OrderId and OrderAddress must each be non-null
 * and non-blank to pass validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>订单解密地址保存请求。key 为 (ShopId, OrderId)。</summary>
public class OrderAddressRequest : ShopIdRequest
{
    [Required(ErrorMessage = "订单ID不能为空")]
    public string OrderId { get; set; } = "";

    /// <summary>解密后的地址字符串。</summary>
    [Required(ErrorMessage = "解密地址内容不能为空")]
    public string OrderAddress { get; set; } = "";
}
