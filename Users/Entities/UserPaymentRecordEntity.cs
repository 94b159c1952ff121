using FreeSql.DataAnnotations;

namespace Store.Users.Entities;

/// <summary>
/// 用户账户收支明细（支出/充值等）
/// 表 wxxd.user_payment_record
/// </summary>
[FreeSql.DataAnnotations.Table(Name = "wxxd.user_payment_record")]
public class UserPaymentRecordEntity
{
    /// <summary>
    /// 主键ID
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "id", IsPrimary = true, IsIdentity = true)]
    public long Id { get; set; }

    /// <summary>
    /// 收支类型（1:虚拟币充值 2:支付宝充值 3:平台购买 4:平台续费 5:平台退款 6:OEM划转 7:OEM赠送 8:OEM奖励）
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "type")]
    public int Type { get; set; }

    /// <summary>
    /// 用户金额（本次个人账变金额）
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "amount")]
    public decimal? Amount { get; set; }

    /// <summary>
    /// OEM代理金额（本次代理账变金额）
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "oem_amount")]
    public decimal? OemAmount { get; set; }

    /// <summary>
    /// 当前用户账户余额（快照）
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "balance")]
    public decimal? Balance { get; set; }

    /// <summary>
    /// 主播账号 / 操作人
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "user_name")]
    public string UserName { get; set; }

    /// <summary>
    /// OEM代理ID / 账户ID
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "platform_code")]
    public string PlatformCode { get; set; }

    /// <summary>
    /// 关联订单号（续费/退款等业务追溯）
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "order_id")]
    public string OrderId { get; set; }

    /// <summary>
    /// 关联售后服务ID（退款时记录）
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "after_sale_id")]
    public long? AfterSaleId { get; set; }

    /// <summary>
    /// 创建人（操作人或系统）
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "create_by")]
    public string CreateBy { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "create_time")]
    public DateTime CreateTime { get; set; }

    /// <summary>
    /// 修改人
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "update_by")]
    public string UpdateBy { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "update_time")]
    public DateTime? UpdateTime { get; set; }
 
    /// <summary>
    /// 是否删除（0:正常 1:已删除）
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "is_deleted")]
    public int IsDeleted { get; set; }


    /// <summary>
    /// 备注（展示在账户明细中）
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "remark")]
    public string Remark { get; set; }



    /// <summary>
    /// 交易对方账户名称（如淘宝）
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "counterparty_account_name")]
      public string CounterpartyAccountName { get; set; }

    /// <summary>
    /// 结算标识（0:否 1:是）
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "settlement")]
    public byte Settlement { get; set; }


    /// <summary>
    /// 退款退货流水号
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "refund_flow_no")]
    public string RefundFlowNo { get; set; }

    /// <summary>
    /// 结算时间
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "settlement_time")]
    public DateTime? SettlementTime { get; set; }
}
