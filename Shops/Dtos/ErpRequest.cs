namespace Store.Shops.Dtos;

/// <summary>
/// ERP 账户列表查询请求。
/// </summary>
public class ErpRequest : PageRequest
{
    /// <summary>
    /// All three filters are optional; null means that filter is not applied.
    /// </summary>
    public string? ShopId { get; set; }

    /// <summary>企业账户维度。</summary>
    public long? CorporateAccountUserId { get; set; }

    /// <summary>经营账号维度。</summary>
    public long? ManageUserId { get; set; }
}
