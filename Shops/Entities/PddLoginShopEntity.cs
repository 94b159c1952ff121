/*
 * FreeSql maps this class to wxxd.pdd_shop. Each row holds a shop's login credentials, two cookie
 * columns and an anti_contents value, together with platform ids, account and staff names,
 * company, notes and two login status strings. The same columns appear in PddShopEntity, which
 * reads bxx.shop instead and adds product quota counters. Both types map to ShopInfo.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "wxxd.pdd_shop")]
    public sealed class PddLoginShopEntity
    {
        [Column(Name = "id", IsPrimary = true, IsIdentity = true)]
        public int Id { get; set; }

        /// <summary>
        /// The timestamps are nullable, so rows that were never stamped load as null instead of a
        /// default date.
        /// </summary>
        [Column(Name = "add_time")]
        public DateTime? AddTime { get; set; }

        [Column(Name = "mdy_time")]
        public DateTime? MdyTime { get; set; }

        [Column(Name = "login_name")]
        public string LoginName { get; set; } = "";

        [Column(Name = "login_pass")]
        public string LoginPass { get; set; } = "";

        /// <summary>
        /// The two cookie columns are stored as independent strings, and this class enforces no
        /// link between them.
        /// </summary>
        [Column(Name = "cookie")]
        public string Cookie { get; set; } = "";

        [Column(Name = "cookie2")]
        public string Cookie2 { get; set; } = "";

        [Column(Name = "anti_contents")]
        public string AntiContents { get; set; } = "";

        [Column(Name = "pddid")]
        public string PddId { get; set; } = "";

        [Column(Name = "mall_id")]
        public string MallId { get; set; } = "";

        [Column(Name = "shop_id")]
        public string ShopId { get; set; } = "";

        [Column(Name = "shop_account")]
        public string ShopAccount { get; set; } = "";

        [Column(Name = "user_name")]
        public string UserName { get; set; } = "";

        [Column(Name = "sub_user_name")]
        public string SubUserName { get; set; } = "";

        [Column(Name = "group_name")]
        public string GroupName { get; set; } = "";

        /// <summary>
        /// Nullable, so a shop without a recorded time for this step loads as null.
        /// </summary>
        [Column(Name = "add_sub_sa_time")]
        public DateTime? AddSubSaTime { get; set; }

        [Column(Name = "operate_sub_sa_name")]
        public string OperateSubSaName { get; set; } = "";

        [Column(Name = "company_name")]
        public string CompanyName { get; set; } = "";

        [Column(Name = "notes")]
        public string Notes { get; set; } = "";

        /// <summary>
        /// Both login status columns are free strings rather than enums, so any value the database
        /// holds loads as it is.
        /// </summary>
        [Column(Name = "login_status")]
        public string LoginStatus { get; set; } = "";

        [Column(Name = "login_status2")]
        public string LoginStatus2 { get; set; } = "";
    }
}
