/*
 * Maps one row of the wxxd.user table through FreeSql, storing the GroupId and SaLevel enums as
 * byte and short columns. The account hierarchy comes from GroupId together with ParentUserName: a
 * row counts as a main account only when its group is MainUser and it has no parent name. OEM
 * membership is decided by a non-blank OemId. For sub-accounts, the repository replaces the
 * pricing fields (ShopPointsPerMonth and the per-order postage and sync values) and OemId with the
 * main account's values when the row is loaded.
 */
using FreeSql.DataAnnotations;
using Store.Users.Contracts.Enums;

namespace Store.Users.Entities;

[FreeSql.DataAnnotations.Table(Name = "wxxd.user")]
public class UserEntity
{
    /// <summary>
    /// The database generates this identity key, so new rows are inserted without setting it.
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "id", IsPrimary = true, IsIdentity = true)]
    public int Id { get; set; }

    /// <summary>
    /// 昵称
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "nick_name")]
    public string NickName { get; set; }

    /// <summary>
    /// 用户名
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "user_name")]
    public string UserName { get; set; }

    /// <summary>
    /// 密码
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "password")]
    public string Password { get; set; }

    [FreeSql.DataAnnotations.Column(Name = "card_id")]
    public string CardId { get; set; }

    /// <summary>
    /// 用户组身份标识（0:旧版本未知 1:平台管理员 2:独立平台客户 3:主账号 4:子账号）
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "group_id", MapType = typeof(byte))]
    public UserGroup GroupId { get; set; }

    /// <summary>
    /// Holds the owning main account's user name; a main account must leave it blank, or IsMainUser
    /// turns false and the row is resolved through this parent instead.
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "parent_user_name")]
    public string ParentUserName { get; set; }

    /// <summary>
    /// Null, empty or whitespace means the user is not an OEM tenant; for a sub-account the
    /// repository overwrites this with the main account's value on load.
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "oem_id")]
    public string OemId { get; set; }

    [FreeSql.DataAnnotations.Column(Name = "mobile")]
    public string Mobile { get; set; }

    [FreeSql.DataAnnotations.Column(Name = "add_time")]
    public DateTime? AddTime { get; set; }

    [FreeSql.DataAnnotations.Column(Name = "mdy_time")]
    public DateTime? MdyTime { get; set; }

    [FreeSql.DataAnnotations.Column(Name = "company_name")]
    public string CompanyName { get; set; }

    [FreeSql.DataAnnotations.Column(Name = "notes")]
    public string Notes { get; set; }

    /// <summary>
    /// 用户类型标识（0:无管理员权限 1:超级管理员 2:管理员 3:财务 4:订单对账员 5:仓储管理员 6:平台客服）
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "sa_level", MapType = typeof(short))]
    public UserAdminLevel? SaLevel { get; set; }

    /// <summary>
    /// 权限菜单
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "authority")]
    public string Authority { get; set; }

    /// <summary>
    /// 禁用菜单/功能
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "forbidden_page")]
    public string ForbiddenPage { get; set; }


    /// <summary>
    /// 当前积分
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "points")]
    public decimal Points { get; set; }

    /// <summary>
    /// 累计充值积分
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "recharge_points_total")]
    public decimal? RechargePointsTotal { get; set; }

    /// <summary>
    /// 店铺续费积分计费
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "shop_points_per_month")]
    public int ShopPointsPerMonth { get; set; }

    /// <summary>
    /// 账户余额
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "balance")]
    public decimal? Balance { get; set; }

    /// <summary>
    /// 累计充值金额
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "recharge_amount_total")]
    public decimal? RechargeAmountTotal { get; set; }

    /// <summary>
    /// 订单邮费
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "postage_per_order")] 
    public decimal? PostagePerOrder { get; set; }

    /// <summary>
    /// 退款邮费
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "refund_postage_per_order")]
    public decimal? RefundPostagePerOrder { get; set; }


    /// <summary>
    /// 赠送OEM邮费
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "gift_oem_amount_per_order")]
    public decimal? GiftOemAmountPerOrder { get; set; }

    /// <summary>
    /// 同步物流计费
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "sync_logistics_per_order")]
    public decimal? SyncLogisticsPerOrder { get; set; }

    /// <summary>
    /// Both conditions must hold, so a MainUser row that still names a parent is treated as a
    /// sub-account, and a whitespace-only parent name counts as no parent.
    /// </summary>
    public bool IsMainUser => GroupId == UserGroup.MainUser && string.IsNullOrWhiteSpace(ParentUserName);
    /// <summary>
    /// Any OemId with at least one non-whitespace character makes this true; null, empty or
    /// whitespace-only values make it false.
    /// </summary>
    public bool IsOEMTenant => !string.IsNullOrWhiteSpace(OemId);
}
