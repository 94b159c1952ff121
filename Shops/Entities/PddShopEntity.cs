/*
 * FreeSql maps this class to bxx.shop. It holds the same login, cookie, id, staff, company and
 * status columns as PddLoginShopEntity, plus two integer product quota counters. ShopMapper
 * converts it to ShopInfo, which ShopDetailsMapper also builds from PddLoginShopEntity. Any
 * ShopInfo property must therefore be fillable from both types.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "bxx.shop")]
    public sealed class PddShopEntity
    {
        /// <summary>
        /// Identity key: the database assigns it on insert.
        /// </summary>
        [Column(Name = "id", IsPrimary = true, IsIdentity = true)]
        public int Id { get; set; }

        [Column(Name = "add_time")]
        public DateTime? AddTime { get; set; }

        [Column(Name = "mdy_time")]
        public DateTime? MdyTime { get; set; }

        [Column(Name = "login_name")]
        public string LoginName { get; set; } = "";

        [Column(Name = "login_pass")]
        public string LoginPass { get; set; } = "";

        [Column(Name = "cookie")]
        public string Cookie { get; set; } = "";

        [Column(Name = "cookie2")]
        public string Cookie2 { get; set; } = "";

        [Column(Name = "shop_id")]
        public string ShopId { get; set; } = "";

        [Column(Name = "mall_id")]
        public string MallId { get; set; } = "";

        [Column(Name = "shop_account")]
        public string ShopAccount { get; set; } = "";

        [Column(Name = "sub_user_name")]
        public string SubUserName { get; set; } = "";

        [Column(Name = "user_name")]
        public string UserName { get; set; } = "";

        [Column(Name = "group_name")]
        public string GroupName { get; set; } = "";

        [Column(Name = "add_sub_sa_time")]
        public DateTime? AddSubSaTime { get; set; }

        [Column(Name = "operate_sub_sa_name")]
        public string OperateSubSaName { get; set; } = "";

        [Column(Name = "company_name")]
        public string CompanyName { get; set; } = "";

        [Column(Name = "notes")]
        public string Notes { get; set; } = "";

        [Column(Name = "login_status")]
        public string LoginStatus { get; set; } = "";

        [Column(Name = "login_status2")]
        public string LoginStatus2 { get; set; } = "";

        /// <summary>
        /// Quota counters are non-nullable ints, so a database null cannot load into them. The same
        /// pair of columns also exists per shop in the shop_add_prod_count tables.
        /// </summary>
        [Column(Name = "add_product_remaining")]
        public int AddProductRemaining { get; set; }

        [Column(Name = "add_product_month")]
        public int AddProductMonth { get; set; }

        /// <summary>
        /// The pddid and anti_contents columns come last here, but FreeSql matches columns by name,
        /// so the order does not matter.
        /// </summary>
        [Column(Name = "pddid")]
        public string PddId { get; set; } = "";

        [Column(Name = "anti_contents")]
        public string AntiContents { get; set; } = "";
    }
}
