/*
 * FreeSql maps this class to wxxd.order_decrypt_address. Each row holds the address text for one
 * shop id and order id pair, with timestamps.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "wxxd.order_decrypt_address")]
    public sealed class OrderAddressEntity
    {
        [Column(Name = "id", IsPrimary = true, IsIdentity = true)]
        public int Id { get; set; }

        [Column(Name = "add_time")]
        public DateTime AddTime { get; set; }

        [Column(Name = "mdy_time")]
        public DateTime MdyTime { get; set; }

        [Column(Name = "shop_id")]
        public String ShopId { get; set; } = "";

        [Column(Name = "order_id")]
        public String OrderId { get; set; } = "";

        /// <summary>
        /// The whole address sits in a single string column, unlike the separate province, city and
        /// county fields of DefaultAddressEntity.
        /// </summary>
        [Column(Name = "order_address")]
        public String OrderAddress { get; set; } = "";
    }
}
