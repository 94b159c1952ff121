namespace Store.Users.Contracts.Dtos;

/// <summary>
/// Result of a shop renewal; ExpireTime holds the expiry from before the renewal, as a timestamp.
/// </summary>
public class ShopRenewResponse
{
    /// <summary>
    /// 店铺ID
    /// </summary>
    public string ShopId { get; set; }

    /// <summary>
    /// 原到期时间（时间戳）
    /// </summary>
    public int ExpireTime { get; set; }

    /// <summary>
    /// 用户点数
    /// </summary>
    public decimal UserPoints { get; set; }
}
