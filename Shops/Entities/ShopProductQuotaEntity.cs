/*
 * FreeSql maps this class to bxx.shop_add_prod_count: a shop id, a shop account and two integer
 * product quota counters.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "bxx.shop_add_prod_count")]
    public sealed class ShopProductQuotaEntity
    {
        /// <summary>
        /// shop_id is the primary key and not an identity, so there is at most one row per shop and
        /// the caller supplies the key.
        /// </summary>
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
