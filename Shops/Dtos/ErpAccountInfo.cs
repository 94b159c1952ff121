/*
 * Read-only ERP account row with long IDs, integer status and type codes, and decimal money fields
 * for balance, frozen amount, total recharged and amount withdrawn. The creator, updater and their
 * times are nullable, so a row may lack them.
 */
namespace Store.Shops.Dtos;

/// <summary>
/// ERP 账户响应项（只读查询 DTO，不对应实体类）。
/// </summary>
public sealed class ErpAccountInfo
{
    public long Id { get; set; }
    public long UserId { get; set; }
    public string AccountName { get; set; } = "";
    public int AccountStatus { get; set; }
    public int AccountType { get; set; }
    public string WithdrawAccountImageUrl { get; set; } = "";
    public decimal Balance { get; set; }
    public decimal FrozenAmount { get; set; }
    public decimal RechargeAmountTotal { get; set; }
    public decimal WithdrawnAmount { get; set; }
    public long? CreateBy { get; set; }
    public long? UpdateBy { get; set; }
    public DateTime? CreateTime { get; set; }
    public DateTime? UpdateTime { get; set; }
}
