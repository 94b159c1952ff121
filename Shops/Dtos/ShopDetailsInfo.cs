/*
 * Read-only shop detail row that combines login identity, ownership, grouping, login status and
 * operator assignment with quota and expiry fields. Expiry is carried three ways: NeverExpires, an
 * integer ExpireTime and IsPointShopExpire. AddProductRemaining and AddProductMonth hold the
 * product-adding quota; AddProductMonth is a byte, so its range is 0–255. The three ERP IDs and
 * all timestamps are nullable.
 */
namespace Store.Shops.Dtos;

/// <summary>
/// 店铺详情（含配额/过期相关字段）。
/// </summary>
public sealed class ShopDetailsInfo
{
    public int Id { get; set; }
    public DateTime? AddTime { get; set; }
    public DateTime? MdyTime { get; set; }
    public DateTime? AddSubSaTime { get; set; }
    public bool NeverExpires { get; set; }
    public int AddProductRemaining { get; set; }
    public byte AddProductMonth { get; set; }
    public int ExpireTime { get; set; }
    public bool IsPointShopExpire { get; set; }
    public long? ErpShopId { get; set; }
    public long? ErpCorporateAccountUserId { get; set; }
    public long? ErpManageUserId { get; set; }
    public string LoginName { get; set; } = "";
    public string ShopId { get; set; } = "";
    public string ShopAccount { get; set; } = "";
    public string UserName { get; set; } = "";
    public string SubUserName { get; set; } = "";
    public string GroupName { get; set; } = "";
    public string CompanyName { get; set; } = "";
    public string Notes { get; set; } = "";
    public string LoginStatus { get; set; } = "";
    public string LoginStatus2 { get; set; } = "";
    public string OperateSubSaName { get; set; } = "";
    public string Openid { get; set; } = "";
}
