using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>
/// 分页请求基类。
/// </summary>
public class PageRequest
{
    /// <summary>页码，从 1 开始。</summary>
    public int Page { get; set; } = 1;

    /// <summary>每页条数。</summary>
    public int PageSize { get; set; } = 50;

    /// <summary>是否不查总数。</summary>
    public bool NotCount { get; set; } = false;
}
