/*
 * Paged default-address query with an optional array of shop IDs.
 */
namespace Store.Shops.Dtos;

/// <summary>客户默认地址查询请求。</summary>
public class AddressSearchRequest : PageRequest
{
    public string[]? ShopIds { get; set; }
}
