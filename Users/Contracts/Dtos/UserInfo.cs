/*
 * Plain data carrier for one account: nothing here computes or checks a value, so whoever fills it
 * decides each field.
 */
using Store.Users.Contracts.Enums;

namespace Store.Users.Contracts.Dtos;

/// <summary>
/// An account as other modules and callers see it; the password is never carried.
/// </summary>
public sealed class UserInfo
{
    public int Id { get; set; }
    public string UserName { get; set; } = "";
    public string NickName { get; set; } = "";
    public string? ParentUserName { get; set; }
    public UserGroup GroupId { get; set; }
    public UserAdminLevel? SaLevel { get; set; }
    public string? Mobile { get; set; }
    public string? CompanyName { get; set; }
    public string? Notes { get; set; }
    public string? CardId { get; set; }
    public string? OemId { get; set; }
    public string? Authority { get; set; }
    public string? ForbiddenPage { get; set; }
    /// <summary>
    /// Points and ShopPointsPerMonth are non-nullable and read 0 when unset, while the nullable
    /// money fields below read null, so only for those can a reader tell an unset value from zero.
    /// </summary>
    public decimal Points { get; set; }
    public decimal? RechargePointsTotal { get; set; }
    public int ShopPointsPerMonth { get; set; }
    public decimal? Balance { get; set; }
    public decimal? RechargeAmountTotal { get; set; }
    public decimal? PostagePerOrder { get; set; }
    public decimal? RefundPostagePerOrder { get; set; }
    public decimal? GiftOemAmountPerOrder { get; set; }
    public decimal? SyncLogisticsPerOrder { get; set; }
    public DateTime? AddTime { get; set; }
    public DateTime? MdyTime { get; set; }
    /// <summary>
    /// Defaults to false; nothing here derives it from GroupId or ParentUserName.
    /// </summary>
    public bool IsMainUser { get; set; }
}
