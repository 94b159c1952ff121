namespace Store.Shops.Dtos;

/// <summary>物流运单查询请求。</summary>
public class WaybillSearchRequest : OrderSearchRequest
{
    /// <summary>运单状态过滤。</summary>
    public int[]? Status { get; set; }
}
