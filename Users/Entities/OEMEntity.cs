using FreeSql.DataAnnotations;

namespace Store.Users.Entities;

/// <summary>
/// OEM代理实体
/// </summary>
[FreeSql.DataAnnotations.Table(Name = "wxxd.oem")]
public class OEMEntity
{
    /// <summary>
    /// 主键ID
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "id", IsPrimary = true, IsIdentity = true)]
    public int Id { get; set; }

    /// <summary>
    /// OEM代理Id
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "oem_id")]
    public string OemId { get; set; }

    /// <summary>
    /// OEM代理名称
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "oem_name")]
    public string OemName { get; set; }

    /// <summary>
    /// 拥有者
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "oem_owner")]
    public string OemOwner { get; set; }

    /// <summary>
    /// OEM Icon
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "oem_icon")]
    public string OemIcon { get; set; }

    /// <summary>
    /// OEM 图
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "oem_img")]
    public string OemImg { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "add_time")]
    public DateTime AddTime { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "mdy_time")]
    public DateTime MdyTime { get; set; }

    /// <summary>
    /// 删除状态
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "is_del")]
    public byte IsDel { get; set; }

    /// <summary>
    /// 可提现余额
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "available_balance")]
    public long AvailableBalance { get; set; }

    /// <summary>
    /// 冻结余额
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "frozen_balance")]
    public long FrozenBalance { get; set; }

    /// <summary>
    /// 累计返点金额
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "total_rebate_amount")]
    public long TotalRebateAmount { get; set; }

    /// <summary>
    /// 累计提现金额
    /// </summary>
    [FreeSql.DataAnnotations.Column(Name = "total_withdraw_amount")]
    public long TotalWithdrawAmount { get; set; }
}
