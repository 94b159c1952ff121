/*
 * FreeSql entity for one Weidian shop row in weidian.shop, keyed by an identity id. It stores
 * login credentials, two cookie columns plus WdToken, the real ShopId and MallId, ownership and
 * grouping data, two login-status columns and the operator sub-account. String properties default
 * to "", while all three timestamps are nullable, so a row may lack its add, modify or
 * operator-assignment time.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities;

/// <summary>
/// 微店商店数据库实体。
/// 映射表 weidian.shop。
/// </summary>
[Table(Name = "weidian.shop")]
public sealed class WeidianShopEntity
{
    /// <summary>
    /// The database generates this value; FreeSql leaves identity columns out of inserts.
    /// </summary>
    [Column(Name = "id", IsPrimary = true, IsIdentity = true)]
    public int Id { get; set; }

    [Column(Name = "login_name")]
    public string LoginName { get; set; } = "";

    [Column(Name = "login_pass")]
    public string LoginPass { get; set; } = "";

    [Column(Name = "cookie")]
    public string Cookie { get; set; } = "";

    [Column(Name = "cookie2")]
    public string Cookie2 { get; set; } = "";

    /// <summary>真实店铺ID。</summary>
    [Column(Name = "shop_id")]
    public string ShopId { get; set; } = "";

    [Column(Name = "mall_id")]
    public string MallId { get; set; } = "";

    /// <summary>微店登录态核心 token。</summary>
    [Column(Name = "wd_token")]
    public string WdToken { get; set; } = "";

    [Column(Name = "shop_account")]
    public string ShopAccount { get; set; } = "";

    [Column(Name = "sub_user_name")]
    public string SubUserName { get; set; } = "";

    [Column(Name = "user_name")]
    public string UserName { get; set; } = "";

    [Column(Name = "group_name")]
    public string GroupName { get; set; } = "";

    [Column(Name = "company_name")]
    public string CompanyName { get; set; } = "";

    [Column(Name = "notes")]
    public string Notes { get; set; } = "";

    [Column(Name = "login_status")]
    public string LoginStatus { get; set; } = "";

    [Column(Name = "login_status2")]
    public string LoginStatus2 { get; set; } = "";

    /// <summary>运营子账户。</summary>
    [Column(Name = "operate_sub_sa_name")]
    public string OperateSubSaName { get; set; } = "";

    /// <summary>
    /// Nullable here, unlike WaybillEntity.AddTime, so code that reads it must handle null.
    /// </summary>
    [Column(Name = "add_time")]
    public DateTime? AddTime { get; set; }

    /// <summary>修改时间。</summary>
    [Column(Name = "mdy_time")]
    public DateTime? MdyTime { get; set; }

    /// <summary>指定操作员时间。</summary>
    [Column(Name = "add_sub_sa_time")]
    public DateTime? AddSubSaTime { get; set; }
}
