/*
 * Defines the values a consumption step passes around: a quote of an amount and a unit price, and
 * a context tying together the user, the actor and that quote. It also defines the contract a
 * request implements to give a user name, compute a quote for a user and hold the resulting
 * context.
 */
using System.Diagnostics.CodeAnalysis;
using FreeSql;
using MediatR;
using MAX.Framework.Commons;
using MAX.Framework.Mediation;
using Store.Users.Entities;

namespace Store.Users.Behaviors;

public sealed record ConsumptionQuote(decimal Amount, decimal UnitPrice);

public sealed record AccountConsumptionContext(
    UserEntity User,
    UserEntity Actor,
    ConsumptionQuote Quote);

public interface IAccountConsumptionRequest
{
    string UserName { get; }

    /// <summary>
    /// Nullable and settable, so the context can be attached after the request has been built.
    /// </summary>
    AccountConsumptionContext? ConsumptionContext { get; set; }

    ConsumptionQuote CalculateConsumption(UserEntity user);
}
