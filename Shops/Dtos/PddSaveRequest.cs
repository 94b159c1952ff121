/*
 * Pinduoduo shop save request: the shared shop-save fields plus an optional MallId.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>拼多多店铺保存请求。</summary>
public class PddSaveRequest : ShopSaveRequest
{
    public string? MallId { get; set; }
}
