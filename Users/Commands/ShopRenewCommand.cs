/*
 * Wraps a shop renewal request as a MediatR command and exposes its fields through the interfaces
 * used by the attached pipeline behaviors: input validation, a points quote for a user, a
 * consumption context assigned from outside, and a slot for the owned shop.
 */
using MediatR;
using MAX.Core.Mediation;
using MAX.Framework.Mediation;
using MAX.Framework.Repository;
using Store.Shops.Entities;
using Store.Users.Behaviors;
using Store.Users.Contracts.Dtos;
using Store.Users.Dtos;
using Store.Users.Validation;
using System.ComponentModel.DataAnnotations;
using MAX.Framework.Validation;

namespace Store.Users.Commands;

[MediatRBehavior(typeof(ValidationBehavior<,>), 17)]
[MediatRBehavior(typeof(TransactionBehavior<,>), 18)]
[MediatRBehavior(typeof(AccountConsumptionBehavior<,>), 19)]
[MediatRBehavior(typeof(ShopOwnershipBehavior<,>), 20)]
public sealed record ShopRenewCommand(ShopRenewRequest Input)
    : IRequest<ShopRenewResponse>, IValidatableRequest, IAccountConsumptionRequest, IShopOwnershipRequest
{
    private AccountConsumptionContext consumptionContext = null!;

    public string UserName => Input.UserName;
    public string ShopId => Input.ShopId;
    public int RenewDuration => Input.RenewDuration;
    public string Remark => Input.Remark;
    AccountConsumptionContext IAccountConsumptionRequest.ConsumptionContext
    {
        get => consumptionContext;
        set => consumptionContext = value;
    }
    /// <summary>
    /// Reads the consumption context's user rather than Input.UserName, and throws while the
    /// context is still null, so the ConsumptionContext setter must run before this is read.
    /// </summary>
    string IShopOwnershipRequest.UserName => this.consumptionContext.User.UserName;
    ShopEntity? IShopOwnershipRequest.OwnedShop { get; set; }

    void IValidatableRequest.Validate() => RequestValidator.Validate(this.Input);

    ConsumptionQuote IAccountConsumptionRequest.CalculateConsumption(Entities.UserEntity user)
    {
        // The monthly charge is floored at 30. For example, 20 per month over 3 months quotes 90
        // in total and 30 monthly, while 50 per month over 3 months quotes 150.
        var monthlyAmount = Math.Max(30, user.ShopPointsPerMonth);
        return new ConsumptionQuote(
            (decimal)monthlyAmount * RenewDuration,
            monthlyAmount);
    }
}
