namespace Store.Shops.Contracts;

/// <summary>
/// Shop lookups for other modules.
/// </summary>
public interface IShopQueryService
{
    /// <summary>
    /// The shop's expiry in local time; DateTime.MinValue when it has no expiry row.
    /// </summary>
    DateTime GetExpireTime(string shopId);
}
