namespace Store.Shops.Dtos;

/// <summary>
/// 店铺列表查询请求（继承 ShopSearchRequest，加两个控制字段）。
/// </summary>
public class ShopQueryRequest : ShopSearchRequest
{
    /// <summary>是否补全 erp_shop_id。</summary>
    public bool IsGetErpShopId { get; set; } = false;

    /// <summary>是否查询即将过期的店铺。</summary>
    public bool IsShowExpire { get; set; } = false;
}
