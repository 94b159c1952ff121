namespace Store.Shops.Dtos;

/// <summary>订单查询请求的基类。基于 orderids 批量查询的场景均使用此请求体。</summary>
public class OrderSearchRequest : PageRequest
{
    /// <summary>订单ID列表。</summary>
    public string[]? OrderIds { get; set; }
}
