/*
 * FreeSql maps this class to wxxd.express_optimize_rst. Each row holds the result text for a
 * shop's order, together with the waybill id and delivery name it concerns.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "wxxd.express_optimize_rst")]
    public sealed class OptimizeResultEntity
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
        /// The result is stored as a plain string, and this class gives it no structure.
        /// </summary>
        [Column(Name = "optimize_rst")]
        public String OptimizeRst { get; set; } = "";

        [Column(Name = "waybill_id")]
        public String WaybillId { get; set; } = "";

        [Column(Name = "delivery_name")]
        public String DeliveryName { get; set; } = "";
    }
}
