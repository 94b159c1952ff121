/*
 * WaybillSelectRequest identifies an order by the inherited ShopId, a required OrderId and an
 * optional OrderTime. WaybillUseRequest adds a required waybill number and an IsRollback flag that
 * defaults to false.
 */
namespace Store.Shops.Dtos;

/// <summary>运单使用/回滚请求的通用身份字段。</summary>
public class WaybillSelectRequest : ShopIdRequest
{
    [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "订单ID不能为空")]
    public string OrderId { get; set; } = "";

    /// <summary>订单下单时间。</summary>
    public DateTime? OrderTime { get; set; }
}

public class WaybillUseRequest : WaybillSelectRequest
{
    [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "运单号不能为空")]
    public string WaybillId { get; set; } = "";
    public bool IsRollback { get; set; } = false;
}
