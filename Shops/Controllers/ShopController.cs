/*
 * Exposes the shop API as an authorized controller whose routes take each method name through the
 * [action] token, under the DefaultHttpPost convention. Every action passes its request and
 * cancellation token straight to ShopService or ShopManagementService, which hold the actual
 * logic. Query actions return the service task unchanged, so its result becomes the response body.
 * Command actions await the service and then return ApiResult.Ok(), so any failure has to come out
 * of the service as an exception. Boolean arguments let one service method serve both the
 * own-account variant and the administrator variant of an endpoint.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Text.Json;
using MAX.Framework.Conventions;
using Store.Shops.Dtos;
namespace Store.Shops.Controllers;
/// <summary>
/// Authorize sits on the class, so every action below requires an authenticated caller; with the
/// route template a call looks like v1/shop/GetShops.
/// </summary>
[ApiController, Authorize, Route("v{version:apiVersion}/shop/[action]"), DefaultHttpPost]
public sealed class ShopController(Services.ShopService shops, Services.ShopManagementService pddShops) : ControllerBase
{
    /// <summary>
    /// Copies the primary constructor parameters into readonly fields, and nothing in the
    /// controller reassigns them.
    /// </summary>
    readonly Services.ShopService shopService = shops; readonly Services.ShopManagementService managementService = pddShops;
    /// <summary>
    /// Search takes two flags: this call passes false, false, GetAllShops passes true as the
    /// second, and GetSelectionShops passes true as the third.
    /// </summary>
    [EndpointSummary("查询本人或直属主账号分配的微信店铺")] public Task<ShopPage<ShopDetailsInfo>> GetShops(ShopQueryRequest request, CancellationToken ct) =>
        shopService.Search(request, false, false, ct);
    [EndpointSummary("查询授权店铺的ERP商户余额")] public Task<ShopPage<ErpAccountInfo>> GetErpMerchants(ErpRequest request, CancellationToken ct) =>
        shopService.ErpMerchants(request, ct);
    [EndpointSummary("查询登录名下的授权店铺")] public Task<IReadOnlyList<ShopDetailsInfo>> GetShopsByLoginName(LoginRequest request, CancellationToken ct) =>
        shopService.ByLogin(request, ct);
    [EndpointSummary("批量读取授权店铺Cookie")] public Task<IReadOnlyList<ShopCookieInfo>> GetShopCookies(ShopIdsRequest request, CancellationToken ct) =>
        shopService.Cookies(request, ct);
    /// <summary>
    /// Save's first flag is true for both add endpoints and false for both update endpoints, and
    /// its second flag is true only in AdminUpdateShop and AdminAddShop. A duplicate has to be
    /// rejected by Save throwing, because this action returns Ok whenever the await completes.
    /// </summary>
    [EndpointSummary("主账号新增微信店铺，重复记录拒绝创建")] public async Task<MAX.Framework.Dtos.ApiResult> AddShop(ShopSaveRequest request, CancellationToken ct)
    { await shopService.Save(request, true, false, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    /// <summary>
    /// Delete gets false here and true in AdminDeleteShop, with the same LoginRequest type in both.
    /// </summary>
    [EndpointSummary("删除本人所属的店铺记录")] public async Task<MAX.Framework.Dtos.ApiResult> DeleteShop(LoginRequest request, CancellationToken ct)
    { await shopService.Delete(request, false, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("部分更新授权微信店铺")] public async Task<MAX.Framework.Dtos.ApiResult> UpdateShop(ShopSaveRequest request, CancellationToken ct)
    { await shopService.Save(request, false, false, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("按登录名刷新授权店铺Cookie与状态")] public async Task<MAX.Framework.Dtos.ApiResult> UpdateShopLogin(CookieRequest request, CancellationToken ct)
    { await shopService.UpdateCookies(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    /// <summary>
    /// The only action that passes true as Search's second argument.
    /// </summary>
    [EndpointSummary("管理员分页查询全部店铺")] public Task<ShopPage<ShopDetailsInfo>> GetAllShops(ShopQueryRequest request, CancellationToken ct) =>
        shopService.Search(request, true, false, ct);
    /// <summary>
    /// The only action that passes true as Search's third argument.
    /// </summary>
    [EndpointSummary("管理员按选品操作员查询店铺并刷新月度额度")] public Task<ShopPage<ShopDetailsInfo>> GetSelectionShops(ShopQueryRequest request, CancellationToken ct) =>
        shopService.Search(request, false, true, ct);
    [EndpointSummary("管理员批量设置店铺上传剩余额度")] public async Task<MAX.Framework.Dtos.ApiResult> UpdateShopQuota(QuotaRequest request, CancellationToken ct)
    { await shopService.UpdateQuota(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("管理员修改指定账号的店铺")] public async Task<MAX.Framework.Dtos.ApiResult> AdminUpdateShop(ShopSaveRequest request, CancellationToken ct)
    { await shopService.Save(request, false, true, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    /// <summary>
    /// Both Save flags are true here: the add path combined with the administrator variant.
    /// </summary>
    [EndpointSummary("管理员为指定账号新增店铺")] public async Task<MAX.Framework.Dtos.ApiResult> AdminAddShop(ShopSaveRequest request, CancellationToken ct)
    { await shopService.Save(request, true, true, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("管理员删除指定账号店铺")] public async Task<MAX.Framework.Dtos.ApiResult> AdminDeleteShop(LoginRequest request, CancellationToken ct)
    { await shopService.Delete(request, true, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("管理员批量分配或解除选品操作员")] public async Task<MAX.Framework.Dtos.ApiResult> AssignShopOperator(AssignRequest request, CancellationToken ct)
    { await shopService.Assign(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    /// <summary>
    /// AddWaybill and DeleteWaybills return only Ok, so a caller sees the changed waybills only
    /// through a later GetWaybills or GetAllWaybills call.
    /// </summary>
    [EndpointSummary("向当前账号导入未使用运单")] public async Task<MAX.Framework.Dtos.ApiResult> AddWaybill(WaybillAddRequest request, CancellationToken ct)
    { await shopService.AddWaybill(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("删除本人尚未预占的运单")] public async Task<MAX.Framework.Dtos.ApiResult> DeleteWaybills(WaybillDeleteRequest request, CancellationToken ct)
    { await shopService.DeleteWaybills(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("分页查询本人运单")] public Task<ShopPage<WaybillInfo>> GetWaybills(WaybillSearchRequest request, CancellationToken ct) =>
        shopService.Waybills(request, false, ct);
    /// <summary>
    /// Waybills gets true here and false in GetWaybills, so one request type serves both the
    /// own-account and the cross-account query.
    /// </summary>
    [EndpointSummary("管理员按订单跨账号查询运单")] public Task<ShopPage<WaybillInfo>> GetAllWaybills(WaybillSearchRequest request, CancellationToken ct) =>
        shopService.Waybills(request, true, ct);
    /// <summary>
    /// Passes true to SelectWaybill and discards the WaybillInfo it returns; ReserveWaybill calls
    /// the same method with false and returns that record.
    /// </summary>
    [EndpointSummary("在同一事务中选择并确认使用运单")] public async Task<MAX.Framework.Dtos.ApiResult> SelectAndUseWaybill(WaybillSelectRequest request, CancellationToken ct)
    { await shopService.SelectWaybill(request, true, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("为授权订单预占运单，优先匹配绑定订单")] public Task<WaybillInfo> ReserveWaybill(WaybillSelectRequest request, CancellationToken ct) =>
        shopService.SelectWaybill(request, false, ct);
    [EndpointSummary("确认使用或释放本人预占运单")] public async Task<MAX.Framework.Dtos.ApiResult> UpdateWaybillUsage(WaybillUseRequest request, CancellationToken ct)
    { await shopService.UseWaybill(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    /// <summary>
    /// The optimize result, remark, order address and buy note endpoints come in save and query
    /// pairs, and each query returns a ShopPage of its own info type.
    /// </summary>
    [EndpointSummary("保存授权订单物流优化结果")] public async Task<MAX.Framework.Dtos.ApiResult> SaveExpressOptimizeResult(OptimizeResultRequest request, CancellationToken ct)
    { await shopService.SaveOptimizeResult(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("查询授权店铺物流优化结果")] public Task<ShopPage<OptimizeResultInfo>> GetExpressOptimizeResults(OrderSearchRequest request, CancellationToken ct) =>
        shopService.OptimizeResults(request, ct);
    /// <summary>
    /// One endpoint both saves and clears a remark, so any clearing rule lives inside
    /// SaveOptimizeRemark rather than in a separate delete action.
    /// </summary>
    [EndpointSummary("保存或清空授权订单物流备注")] public async Task<MAX.Framework.Dtos.ApiResult> SaveExpressOptimizeRemark(OptimizeRemarkRequest request, CancellationToken ct)
    { await shopService.SaveOptimizeRemark(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("查询授权店铺物流备注")] public Task<ShopPage<OptimizeRemarkInfo>> GetExpressOptimizeRemarks(OrderSearchRequest request, CancellationToken ct) =>
        shopService.OptimizeRemarks(request, ct);
    [EndpointSummary("维护本人的店铺默认售后地址")] public async Task<MAX.Framework.Dtos.ApiResult> SaveShopDefaultAddress(AddressRequest request, CancellationToken ct)
    { await shopService.SaveDefaultAddress(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("查询本人的店铺默认地址")] public Task<ShopPage<DefaultAddressInfo>> GetShopDefaultAddresses(AddressSearchRequest request, CancellationToken ct) =>
        shopService.DefaultAddresses(request, ct);
    /// <summary>
    /// Takes a ShopIdsRequest, the same request type that GetShopCookies takes, instead of an
    /// address-specific type.
    /// </summary>
    [EndpointSummary("批量删除本人的默认地址")] public async Task<MAX.Framework.Dtos.ApiResult> DeleteShopDefaultAddresses(ShopIdsRequest request, CancellationToken ct)
    { await shopService.DeleteDefaultAddresses(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("保存授权店铺订单解密地址")] public async Task<MAX.Framework.Dtos.ApiResult> SaveOrderAddress(OrderAddressRequest request, CancellationToken ct)
    {
        await shopService.SaveOrderAddress(request, ct); return MAX.Framework.Dtos.ApiResult.Ok();
    }
    [EndpointSummary("查询授权店铺订单解密地址")] public Task<ShopPage<OrderAddressInfo>> GetOrderAddresses(OrderSearchRequest request, CancellationToken ct) =>
        shopService.OrderAddresses(request, ct);
    [EndpointSummary("维护当前主账号共享采购备注")] public async Task<MAX.Framework.Dtos.ApiResult> SaveBuyUrlNote(NoteRequest request, CancellationToken ct)
    { await shopService.SaveBuyNote(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("查询当前主账号共享采购备注")] public Task<ShopPage<BuyUrlNoteInfo>> GetBuyUrlNotes(NoteSearchRequest request, CancellationToken ct) =>
        shopService.BuyNotes(request, ct);
    /// <summary>
    /// PDD save, cookie refresh, delete and query go through ShopService, while the PDD client,
    /// shop client and token endpoints further down go through ShopManagementService.
    /// </summary>
    [EndpointSummary("导入或更新微信业务下的拼多多店铺资料")] public async Task<MAX.Framework.Dtos.ApiResult> SavePddShop(PddSaveRequest request, CancellationToken ct)
    { await shopService.SavePdd(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    /// <summary>
    /// Shares CookieRequest with UpdateShopLogin but calls UpdatePddCookies instead of
    /// UpdateCookies.
    /// </summary>
    [EndpointSummary("刷新微信侧拼多多店铺Cookie与状态")] public async Task<MAX.Framework.Dtos.ApiResult> UpdatePddShopLogin(CookieRequest request, CancellationToken ct)
    { await shopService.UpdatePddCookies(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("删除本人微信侧拼多多店铺")] public async Task<MAX.Framework.Dtos.ApiResult> DeletePddShop(LoginRequest request, CancellationToken ct)
    { await shopService.DeletePdd(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("查询授权微信侧拼多多店铺")] public Task<ShopPage<ShopInfo>> GetPddShops(ShopSearchRequest request, CancellationToken ct) =>
        shopService.PddShops(request, ct);
    [EndpointSummary("管理员读取共享微信令牌列表缓存")] public Task<TokensInfo> GetTokens(TokenRequest request, CancellationToken ct) =>
        shopService.TokenList(request, ct);
    /// <summary>
    /// Returns a raw JsonElement, so the token payload passes through without a typed DTO;
    /// GetPddShopToken does the same.
    /// </summary>
    [EndpointSummary("获取授权微信店铺的e57令牌")] public Task<JsonElement> GetShopToken(ShopIdRequest request, CancellationToken ct) =>
        shopService.ShopToken(request, ct);
    /// <summary>
    /// The only action that takes neither a request nor a CancellationToken.
    /// </summary>
    [EndpointSummary("获取部署配置中的拼多多应用信息")] public Task<IReadOnlyList<PddClientInfo>> GetPddClients() => managementService.GetPddClients();
    [EndpointSummary("查询本人或分配店铺的拼多多授权资料，读取bxx.shop_api_auth")] public Task<ShopPage<ShopClientInfo>> GetPddShopClients(ShopClientSearchRequest request, CancellationToken ct) =>
        managementService.GetShopClientInfo(request, ct);
    [EndpointSummary("检查bxx.shop归属后获取拼多多商城令牌")] public Task<JsonElement> GetPddShopToken(PddTokenRequest request, CancellationToken ct) =>
        managementService.GetPddToken(request, ct);
    /// <summary>
    /// Same ShopSearchRequest as GetPddShops, but served by ShopManagementService.GetAdminShops
    /// instead of ShopService.PddShops.
    /// </summary>
    [EndpointSummary("管理员查询bxx.shop店铺并维护共享月度额度")] public Task<ShopPage<ShopInfo>> GetAllPddShops(ShopSearchRequest request, CancellationToken ct) =>
        managementService.GetAdminShops(request, ct);
    /// <summary>
    /// SaveWeidian gets true here and false in UpdateWeidianShop.
    /// </summary>
    [EndpointSummary("新增微店店铺，重复导入时更新资料")] public async Task<MAX.Framework.Dtos.ApiResult> AddWeidianShop(WeidianSaveRequest request, CancellationToken ct)
    { await managementService.SaveWeidian(request, true, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("部分更新本人或已分配微店店铺")] public async Task<MAX.Framework.Dtos.ApiResult> UpdateWeidianShop(WeidianSaveRequest request, CancellationToken ct)
    { await managementService.SaveWeidian(request, false, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    [EndpointSummary("更新授权微店店铺的Cookie与登录状态")] public async Task<MAX.Framework.Dtos.ApiResult> UpdateWeidianShopLogin(WeidianCookieRequest request, CancellationToken ct)
    { await managementService.UpdateWeidianCookie(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
    /// <summary>
    /// Takes a ShopIdRequest like GetShopToken, whereas DeleteShop and DeletePddShop take a
    /// LoginRequest.
    /// </summary>
    [EndpointSummary("删除当前账号拥有的微店店铺")] public async Task<MAX.Framework.Dtos.ApiResult> DeleteWeidianShop(ShopIdRequest request, CancellationToken ct)
    { await managementService.DeleteWeidian(request, ct); return MAX.Framework.Dtos.ApiResult.Ok(); }
}
