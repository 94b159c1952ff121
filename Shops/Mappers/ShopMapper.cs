/*
 * Mapperly generates these two conversions: PddShopEntity to ShopInfo, and ShopApiAuthEntity to
 * ShopClientInfo. The same strategy as ShopDetailsMapper requires every target property to be
 * mapped.
 */
using Riok.Mapperly.Abstractions;
using Store.Shops.Dtos;
using Store.Shops.Entities;

namespace Store.Shops.Mappers
{
    [Mapper(RequiredMappingStrategy = RequiredMappingStrategy.Target, AllowNullPropertyAssignment = false)]
    internal partial class ShopMapper
    {
        public partial ShopInfo ToInfo(PddShopEntity shop);
        public partial ShopClientInfo ToClientInfo(ShopApiAuthEntity auth);
    }
}
