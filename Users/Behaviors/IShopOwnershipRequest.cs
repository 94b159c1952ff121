/*
 * Contract for requests naming a user and a shop, with a slot for the verified shop.
 */
using Store.Shops.Entities;

namespace Store.Users.Behaviors;

public interface IShopOwnershipRequest
{
    string UserName { get; }

    string ShopId { get; }

    ShopEntity? OwnedShop { get; set; }
}
