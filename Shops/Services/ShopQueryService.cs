/*
 * Implements IShopQueryService by passing a shop id straight to the shop repository and returning
 * the expiry time it reports.
 */
using MAX.Core.DependencyInjection;
using Store.Shops.Contracts;
using Store.Shops.Repositories;

namespace Store.Shops.Services;

internal class ShopQueryService : IShopQueryService, ITransientDependency
{
    private readonly IShopRepository _shopRepository;

    public ShopQueryService(IShopRepository shopRepository) => _shopRepository = shopRepository;

    public DateTime GetExpireTime(string shopId)
    {
        return _shopRepository.GetExpireTime(shopId);
    }
}
