/*
 * Mapperly fills in these partial Map overloads, which turn shop-related entities into their DTOs
 * by matching property names. C# picks the overload from the argument's type.
 * RequiredMappingStrategy.Target requires that every DTO property has a source, and
 * AllowNullPropertyAssignment false stops null source values from being assigned.
 */
using Riok.Mapperly.Abstractions;
using Store.Shops.Dtos;
using Store.Shops.Entities;

namespace Store.Shops.Mappers
{
    [Mapper(RequiredMappingStrategy = RequiredMappingStrategy.Target, AllowNullPropertyAssignment = false)]
    internal partial class ShopDetailsMapper
    {
        public partial ShopDetailsInfo Map(ShopEntity value);
        /// <summary>
        /// ShopInfo is also produced from PddShopEntity by ShopMapper, so changes to ShopInfo
        /// affect both mappings.
        /// </summary>
        public partial ShopInfo Map(PddLoginShopEntity value);
        public partial DefaultAddressInfo Map(DefaultAddressEntity value);
        public partial OrderAddressInfo Map(OrderAddressEntity value);
        public partial BuyUrlNoteInfo Map(BuyUrlNoteEntity value);
        public partial WaybillInfo Map(WaybillEntity value);
        public partial OptimizeResultInfo Map(OptimizeResultEntity value);
        public partial OptimizeRemarkInfo Map(OptimizeRemarkEntity value);
        public partial ErpAccountInfo Map(ErpAccountEntity value);
    }
}
