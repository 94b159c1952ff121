using System.ComponentModel.DataAnnotations;

namespace Store.Shops.Dtos;

/// <summary>运营子账户分配请求。</summary>
public class AssignRequest
{
    /// <summary>按 id 解析。</summary>
    public int[]? DbIds { get; set; }

    /// <summary>按店铺登录名解析。</summary>
    public string[]? ShopLoginNames { get; set; }

    /// <summary>
    /// 操作员账户名。空串即清空分配。
    /// </summary>
    [Required(AllowEmptyStrings = true, ErrorMessage = "操作员账号不能为null，解除分配请传空串")]
    public string OperateSubSaName { get; set; } = "";
}
