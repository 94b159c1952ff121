/*
 * Pairs the inherited, required ShopIds array with one RemainCount value.
 */
namespace Store.Shops.Dtos;

public class QuotaRequest : ShopIdsRequest
{
    /// <summary>剩余次数。</summary>
    public int RemainCount { get; set; }
}
