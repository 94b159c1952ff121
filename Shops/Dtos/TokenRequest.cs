using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>User-Token 查询请求。</summary>
public class TokenRequest
{
    /// <summary>用户数据库 ID。</summary>
    public int DbId { get; set; } = 1;
}
