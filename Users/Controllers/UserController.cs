/*
 * Exposes user management, funds and shop renewal as authorized HTTP actions, each a thin
 * pass-through. Account queries and edits go to UserManagementService, and points and balance
 * changes go to UserFundsService. Shop renewal is wrapped in a ShopRenewCommand and sent through
 * MediatR, so the behaviors declared on that command run around it. Service calls that return
 * nothing are awaited before ApiResult.Ok() is returned, so an exception they throw propagates
 * instead of a success result.
 */
using MAX.Framework.Conventions;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Store.Framework;
using Store.Framework.Base;
using MAX.Framework.Dtos;
using Microsoft.AspNetCore.Authorization;
using Store.Users.Commands;
using Store.Users.Contracts.Dtos;
using Store.Users.Dtos;
using Store.Users.Entities;
using Store.Users.Services;

namespace Store.Users.Controllers;

/// <summary>
/// Every action requires an authenticated caller, and the route template makes each public method
/// reachable at User/{method name}.
/// </summary>
[Authorize]
[DefaultHttpPost]
[Route("[controller]/[action]")]
public class UserController : AppControllerBase
{
    private readonly UserManagementService _users;
    private readonly UserFundsService _funds;
    private readonly IMediator _mediator;

    public UserController(UserManagementService users, UserFundsService funds, IMediator mediator)
    {
        _users = users;
        _funds = funds;
        _mediator = mediator;
    }

    [EndpointSummary("获取用户信息")]
    public Task<UserInfo> GetUser(string userName, CancellationToken cancellationToken)
    {
        return _users.GetUser(userName, cancellationToken);
    }

    [EndpointSummary("分页查询所有用户")]
    public Task<UserPage<UserInfo>> GetAllUser(UserSearchRequest request, CancellationToken cancellationToken)
    {
        // GetAllUser and GetSubUser call the same Search method. The boolean is the only
        // difference between the two endpoints: false here and true there.
        return _users.Search(request, false, cancellationToken);
    }

    [EndpointSummary("分页查询子账号")]
    [EndpointDescription("管理员不传 ParentUserName 时查询全部子账号，传入时按指定父账号筛选；普通主账号只能查询自己的子账号。")]
    public Task<UserPage<UserInfo>> GetSubUser(UserSearchRequest request, CancellationToken cancellationToken)
    {
        return _users.Search(request, true, cancellationToken);
    }

    [EndpointSummary("创建主账号")]
    public Task<UserInfo> AddUser(UserCreateRequest request, CancellationToken cancellationToken)
    {
        // Create and Update take the same boolean switch: false for the main-account endpoints and
        // true for their direct sub-account counterparts.
        return _users.Create(request, false, cancellationToken);
    }

    [EndpointSummary("创建直属子账号")]
    public Task<UserInfo> AddSubUser(UserCreateRequest request, CancellationToken cancellationToken)
    {
        return _users.Create(request, true, cancellationToken);
    }

    [EndpointSummary("修改用户资料")]
    public Task<UserInfo> UpdateUser(UserUpdateRequest request, CancellationToken cancellationToken)
    {
        return _users.Update(request, false, cancellationToken);
    }

    [EndpointSummary("修改直属子账号资料")]
    public Task<UserInfo> UpdateSubUser(UserUpdateRequest request, CancellationToken cancellationToken)
    {
        return _users.Update(request, true, cancellationToken);
    }

    [EndpointSummary("删除用户")]
    public async Task<ApiResult> DelUser(int id, CancellationToken cancellationToken)
    {
        await _users.Delete(id, cancellationToken);
        return ApiResult.Ok();
    }

    [EndpointSummary("修改或重置用户密码")]
    public async Task<ApiResult> ChangePassword(ChangePasswordRequest request, CancellationToken cancellationToken)
    {
        await _users.ChangePassword(request, cancellationToken);
        return ApiResult.Ok();
    }

    [EndpointSummary("查询用户积分流水")]
    public Task<UserPage<UserPointsRecordEntity>> GetUserPoints(UserRecordSearchRequest request, CancellationToken cancellationToken)
    {
        // The user to query comes from request.UserName and is passed alongside the whole request
        // object, not taken from the caller's identity.
        return _users.Points(request.UserName, request, cancellationToken);
    }

    [EndpointSummary("查询用户余额流水")]
    public Task<UserPage<UserPaymentRecordEntity>> GetUserBalance(UserRecordSearchRequest request, CancellationToken cancellationToken)
    {
        return _users.Balance(request.UserName, request, cancellationToken);
    }

    [EndpointSummary("充值或转移用户积分")]
    public Task<UserFundsResponse> UpdateUserPoints(UserFundsRequest request, CancellationToken cancellationToken)
    {
        // Points and balance share one funds operation with an identical request shape. Here true
        // selects points, and false in UpdateUserBalance selects balance.
        return _funds.Change(request, true, cancellationToken);
    }

    [EndpointSummary("充值或扣减用户余额")]
    public Task<UserFundsResponse> UpdateUserBalance(UserFundsRequest request, CancellationToken cancellationToken)
    {
        return _funds.Change(request, false, cancellationToken);
    }

    [EndpointSummary("提交充值备注")]
    public Task<long> AddUserTopUpMsg(UserTopUpMessageRequest request, CancellationToken cancellationToken)
    {
        return _users.AddTopUpMessage(request, cancellationToken);
    }

    [EndpointSummary("处理充值备注")]
    public async Task<ApiResult> UpdateUserTopUpMsg(UserTopUpResultRequest request, CancellationToken cancellationToken)
    {
        await _users.UpdateTopUpMessage(request, cancellationToken);
        return ApiResult.Ok();
    }

    [EndpointSummary("分页查询充值备注")]
    public Task<UserPage<UserTopUpMessageEntity>> GetUserTopUpMsg(UserSearchRequest request, CancellationToken cancellationToken)
    {
        return _users.TopUpMessages(request, cancellationToken);
    }

    [EndpointSummary("维护代理充值二维码")]
    public async Task<ApiResult> UpdateTopUpQrcode(UserTopUpQrcodeRequest request, CancellationToken cancellationToken)
    {
        await _users.UpdateTopUpQrcode(request, cancellationToken);
        return ApiResult.Ok();
    }

    [EndpointSummary("获取代理充值二维码")]
    public Task<string> GetTopUpQrcode(string? agentCode, CancellationToken cancellationToken)
    {
        // agentCode may be null, and the service decides what a missing code resolves to.
        return _users.GetTopUpQrcode(agentCode, cancellationToken);
    }

    [EndpointSummary("使用积分为商铺续费")]
    public Task<ShopRenewResponse> ShopRenew(ShopRenewRequest request, CancellationToken cancellationToken)
    {
        // Unlike the other actions, this one goes through MediatR. The validation, transaction,
        // account consumption and shop ownership behaviors attached to ShopRenewCommand wrap its
        // handler, and the command itself only wraps the request.
        return _mediator.Send(new ShopRenewCommand(request), cancellationToken);
    }
}
