namespace Store.Shops.Dtos;

/// <summary>
/// 店铺 Cookie 信息。
/// </summary>
public sealed record ShopCookieInfo(string? ShopId, string? Cookies)
{
}
