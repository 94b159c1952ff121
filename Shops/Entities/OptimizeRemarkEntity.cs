/*
 * FreeSql maps this class to wxxd.express_optimize_remark. Each row holds a free-text remark
 * linked to a shop id and an order id, with an identity key and add and modify timestamps.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "wxxd.express_optimize_remark")]
    public sealed class OptimizeRemarkEntity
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

        [Column(Name = "remark")]
        public String Remark { get; set; } = "";
    }
}
