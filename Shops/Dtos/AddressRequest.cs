/*
 * Carries the fields for saving a customer's default address for the inherited ShopId. Every field
 * is Required, so null, empty or whitespace-only values fail validation, and the "" defaults fail
 * too when a field is left out.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>客户默认地址保存请求。</summary>
public class AddressRequest : ShopIdRequest
{
    [Required(ErrorMessage = "省份不能为空")]
    public string ProvinceName { get; set; } = "";

    [Required(ErrorMessage = "城市不能为空")]
    public string CityName { get; set; } = "";

    [Required(ErrorMessage = "区县不能为空")]
    public string CountyName { get; set; } = "";

    [Required(ErrorMessage = "详细地址不能为空")]
    public string DetailInfo { get; set; } = "";

    [Required(ErrorMessage = "收件人电话不能为空")]
    public string TelNumber { get; set; } = "";

    [Required(ErrorMessage = "收件人姓名不能为空")]
    public string Receiver { get; set; } = "";
}
