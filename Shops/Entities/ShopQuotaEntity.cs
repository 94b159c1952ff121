/*
 * Same shape as ShopProductQuotaEntity, but it maps the wxxd.shop_add_prod_count table, so the two
 * keep separate counters for the same shop id.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "wxxd.shop_add_prod_count")]
    public sealed class ShopQuotaEntity
    {
        [Column(Name = "shop_id", IsPrimary = true)]
        public string ShopId { get; set; } = "";

        [Column(Name = "shop_account")]
        public string ShopAccount { get; set; } = "";

        [Column(Name = "add_product_remaining")]
        public int AddProductRemaining { get; set; }

        [Column(Name = "add_product_month")]
        public int AddProductMonth { get; set; }
    }
}
