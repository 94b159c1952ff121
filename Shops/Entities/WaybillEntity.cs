/*
 * FreeSql entity for one logistics waybill row in wxxd.express_optimize, keyed by an
 * auto-increment id. String properties default to "" instead of null, so a newly built entity
 * writes empty strings for any column left unset. AddTime is non-nullable, while UseTime and
 * WaybillPickupTime are nullable properties.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities;

/// <summary>
/// 物流运单数据库实体。
/// 映射 wxxd 库中名为 express_optimize 的表。
/// </summary>
[Table(Name = "wxxd.express_optimize")]
public sealed class WaybillEntity
{
    /// <summary>
    /// The database generates this value, and FreeSql leaves identity columns out of inserts, so
    /// its value before an insert is not written.
    /// </summary>
    [Column(Name = "id", IsPrimary = true, IsIdentity = true)]
    public int Id { get; set; }

    /// <summary>运单状态。</summary>
    [Column(Name = "status")]
    public int Status { get; set; }

    [Column(Name = "user_name")]
    public string UserName { get; set; } = "";

    /// <summary>物流公司编码。对应 delivery_id。</summary>
    [Column(Name = "delivery_id")]
    public string DeliveryId { get; set; } = "";

    /// <summary>物流公司名称。对应 delivery_name。</summary>
    [Column(Name = "delivery_name")]
    public string DeliveryName { get; set; } = "";

    /// <summary>运单号。对应 waybill_id。</summary>
    [Column(Name = "waybill_id")]
    public string WaybillId { get; set; } = "";

    /// <summary>绑定订单 ID。对应 bind_order_id。</summary>
    [Column(Name = "bind_order_id")]
    public string BindOrderId { get; set; } = "";

    /// <summary>已使用运单的订单 ID。对应 order_id。</summary>
    [Column(Name = "order_id")]
    public string OrderId { get; set; } = "";

    [Column(Name = "shop_id")]
    public string ShopId { get; set; } = "";

    /// <summary>添加时间。</summary>
    [Column(Name = "add_time")]
    public DateTime AddTime { get; set; }

    /// <summary>使用时间。</summary>
    [Column(Name = "use_time")]
    public DateTime? UseTime { get; set; }

    /// <summary>揽件时间。</summary>
    [Column(Name = "waybill_pickup_time")]
    public DateTime? WaybillPickupTime { get; set; }
}
