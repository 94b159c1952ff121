/*
 * Repository for ShopEntity that also reads shop expiry rows from ShopExpireEntity. One method
 * returns the raw rows for many shop ids. The other returns one shop's expiry as a DateTime,
 * converted from Unix seconds. It is registered as a transient dependency, so each resolution gets
 * a new instance over the shared IFreeSql.
 */
using FreeSql;
using MAX.Core.DependencyInjection;
using Store.Shops.Entities;
using Store.Users.Entities;

namespace Store.Shops.Repositories
{
    /// <summary>
    /// 开通店铺专用数据库，账户有效期在这里维护
    /// </summary>
    internal class ShopRepository(IFreeSql freeSql) : BaseRepository<ShopEntity>(freeSql), IShopRepository, ITransientDependency
    {
        private readonly IFreeSql _freeSql = freeSql;

        /// <summary>
        /// Returns the ShopExpireEntity rows whose ShopId is in the given array; ids with no row
        /// are simply absent from the list.
        /// </summary>
        public Task<List<ShopExpireEntity>> GetExpireTimes(string[] shopIds, CancellationToken cancellationToken = default)
        {
            return _freeSql.Select<ShopExpireEntity>()
                .Where(e => shopIds.Contains(e.ShopId)).ToListAsync(cancellationToken);
        }

        public DateTime GetExpireTime(string ShopId)
        {
            // ForUpdate adds a row lock to the select, and First returns null when no row matches.
            var e = _freeSql.Select<ShopExpireEntity>().Where(a => a.ShopId == ShopId).ForUpdate().First();
            if (e == null)
            {
                // A missing row yields DateTime.MinValue, so callers comparing it with the current
                // time treat the shop as expired.
                return DateTime.MinValue;
            }
            // ExpireTime holds Unix seconds. For example, 86400 converts to one day after the Unix
            // epoch.
            return MAX.Core.Helpers.DateHelper.ConvertFromUnixTimestampInSeconds(e.ExpireTime);
        }
    }
}
