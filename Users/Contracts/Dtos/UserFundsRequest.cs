/*
 * Request and reply for changing an account's points or balance; the request is checked by its
 * DataAnnotations.
 */
using System.ComponentModel.DataAnnotations;

namespace Store.Users.Contracts.Dtos;

public sealed class UserFundsRequest
{
    /// <summary>
    /// 目标用户名
    /// </summary>
    [Required(ErrorMessage = "目标账户不能为空")]
    [StringLength(20)]
    public string UserName { get; set; } = "";

    /// <summary>
    /// 操作类型：积分为 充值/转移，余额为 充值/消费
    /// </summary>
    [Required(ErrorMessage = "操作类型不能为空")]
    public string Operation { get; set; } = "";

    /// <summary>
    /// An omitted Amount stays 0 and fails; 0.01 is the smallest value that passes.
    /// </summary>
    [Range(typeof(decimal), "0.01", "100000000", ErrorMessage = "金额必须大于0")]
    public decimal Amount { get; set; }

    /// <summary>
    /// 请求编号：同一编号只处理一次
    /// </summary>
    [Required(ErrorMessage = "请求编号不能为空")]
    [StringLength(59)]
    public string RequestId { get; set; } = "";

    [StringLength(255)]
    public string? Remark { get; set; }
}

public sealed record UserFundsResponse(string UserName, decimal Result, string RequestId);
