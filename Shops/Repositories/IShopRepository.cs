/*
 * Extends the FreeSql base repository for ShopEntity with a synchronous single-shop expiry lookup
 * and an asynchronous batch lookup.
 */
using Store.Users.Entities;
using FreeSql;
using Store.Shops.Entities;

namespace Store.Shops.Repositories;
/// <summary>共享 shop 查询接口。</summary>
public interface IShopRepository : IBaseRepository<ShopEntity>
{
    DateTime GetExpireTime(string ShopId);
    Task<List<ShopExpireEntity>> GetExpireTimes(string[] shopIds, CancellationToken cancellationToken = default);
}
