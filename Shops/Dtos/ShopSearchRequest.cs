using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>
/// 店铺列表分页搜索请求。
/// </summary>
public class ShopSearchRequest
{
    /// <summary>分页页码，从1开始。</summary>
    public int Page { get; set; } = 1;

    /// <summary>每页条数。</summary>
    public int PageSize { get; set; } = 50;

    /// <summary>店铺ID搜索关键词。</summary>
    public string? SearchId { get; set; }

    /// <summary>店铺真实名称搜索关键词。</summary>
    public string? SearchUserName { get; set; }

    /// <summary>店铺登录名搜索关键词。</summary>
    public string? SearchLoginName { get; set; }

    /// <summary>备注搜索关键词。</summary>
    public string? SearchNotes { get; set; }

    /// <summary>综合搜索。</summary>
    public string? SearchName { get; set; }

    /// <summary>运营子账户名过滤。</summary>
    public string? OperateSubSaName { get; set; }

    /// <summary>按 shop_id 列表查询。</summary>
    public string[]? ShopIds { get; set; }

    /// <summary>按登录名过滤。</summary>
    public string[]? ShopNames { get; set; }

    /// <summary>备注多词匹配。</summary>
    public string[]? ShopNotes { get; set; }
}
