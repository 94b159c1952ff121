using FreeSql.DataAnnotations;

namespace Store.Users.Entities;

/// <summary>
/// 店铺账目实体
/// </summary>
[FreeSql.DataAnnotations.Table(Name = "wxxd.user_points_record")]
public class UserPointsRecordEntity
{
    /// <summary>
    /// 主键ID
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "id", IsPrimary = true, IsIdentity = true)]
    public long Id { get; set; }

    /// <summary>
    /// 操作用户名
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "user_name")]
    public string UserName { get; set; }

    /// <summary>
    /// 操作用户昵称
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "user_nick")]
    public string UserNick { get; set; }

    /// <summary>
    /// 操作点数
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "delta_points")]
    public decimal DeltaPoints { get; set; }

    /// <summary>
    /// 变动后点数
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "new_points")]
    public decimal? NewPoints { get; set; }

    /// <summary>
    /// 操作类型 (充值/店铺续费/买流量包)
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "option_type")]
    public string OptionType { get; set; }

    /// <summary>
    /// 操作方式 (用户/代理/管理员)
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "operator_type")]
    public string OperatorType { get; set; }

    /// <summary>
    /// 操作人用户名
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "operator_name")]
    public string OperatorName { get; set; }

    /// <summary>
    /// 目标店铺标识
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "shop_id")]
    public string ShopId { get; set; }

    /// <summary>
    /// 目标店铺昵称
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "shop_account")]
    public string ShopAccount { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "remark")]
    public string Remark { get; set; }

    /// <summary>
    /// 交易对方账户名称（如淘宝）
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "counterparty_account_name")]
    public string CounterpartyAccountName { get; set; }

    /// <summary>
    /// 交易号
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "out_trade_no")]
    public string OutTradeNo { get; set; }

    /// <summary>
    /// 操作时间
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "add_time")]
    public DateTime AddTime { get; set; }

    /// <summary>
    /// 结算标识 (false=待结算, true=已结算)
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "settlement")]
    public bool Settlement { get; set; }

    /// <summary>
    /// 结算时间
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "settlement_time")]
    public DateTime? SettlementTime { get; set; }
}
