namespace Store.Shops.Dtos;

/// <summary>
/// 店铺客户端查询请求。
/// PageSize 默认 500。
/// </summary>
public sealed class ShopClientSearchRequest
{
    /// <summary>
    /// Does not inherit PageRequest, so it has no NotCount flag and uses 500 per page instead of
    /// 50.
    /// </summary>
    public string[]? ShopIds { get; set; }
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 500;
}
