/*
 * Hooks the user module into host startup at priority 0; its only registration maps the shop-renew
 * MediatR request to its handler as transient, so each resolution gets a new instance.
 */
using MAX.Core.DependencyInjection;
using MAX.Core.Interfaces;
using MediatR;
using Store.Users.Commands;
using Store.Users.Contracts.Dtos;

namespace Store.Users;

public class Startup : IStartup
{
    public int Priority => 0;

    public void Initialize()
    {
    }

    public void Register(IServiceRegistrar registrar)
    {
        registrar.RegisterTransient<IRequestHandler<ShopRenewCommand, ShopRenewResponse>, ShopRenewCommandHandler>();
    }

    public void Start(IServiceProvider serviceProvider)
    {
    }
}
