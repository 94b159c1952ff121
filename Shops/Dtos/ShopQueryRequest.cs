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

    /// <summary>管理员查询：店铺所属账号。</summary>
    public string[]? UserNames { get; set; }

    /// <summary>店铺所属主账号。</summary>
    public string? MainName { get; set; }

    public string[]? LoginNames { get; set; }

    public string? LoginStatus { get; set; }

    /// <summary>按 cookie2 匹配。</summary>
    public string? CookieStatus { get; set; }

    /// <summary>按 shop_id 匹配，空串查询资料未补全的店铺。</summary>
    public string? DataCompleteness { get; set; }

    public string? ShopId { get; set; }

    public string[]? ShopAccounts { get; set; }

    /// <summary>按 used 匹配。</summary>
    public int? UsedStatus { get; set; }

    /// <summary>true 只查已分配子账号的店铺，false 只查未分配的。</summary>
    public bool? Assigned { get; set; }

    /// <summary>是否不查总数。</summary>
    public bool NotCount { get; set; } = false;
}
