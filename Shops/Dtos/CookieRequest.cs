/*
 * Updates a Pinduoduo shop's cookies and login states, with the shop found by LoginName. Only
 * LoginName is validated; the cookie, status and ID fields are nullable and have no checks.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>
/// 拼多多 Cookie 更新请求。
/// </summary>
public class CookieRequest
{
    [Required(ErrorMessage = "店铺登录名不能为空")]
    public string LoginName { get; set; } = "";

    public string? Cookie { get; set; }
    public string? Cookie2 { get; set; }
    public string? LoginStatus { get; set; }
    public string? LoginStatus2 { get; set; }
    public string? Openid { get; set; }
    public string? PddId { get; set; }
}
