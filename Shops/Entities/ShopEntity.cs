/*
 * Maps one row of the wxxd.shop table through FreeSql attributes, each property bound to the named
 * column. The class holds only data: login name and password, session cookies, shop and user
 * identifiers, status strings, product-addition counters and sub-account maintenance details. It
 * has no behaviour of its own.
 */
using System;
using FreeSql.DataAnnotations;


namespace Store.Shops.Entities
{
    [Table(Name = "wxxd.shop")]
    public class ShopEntity
    {
        /// <summary>
        /// 用于判断授权是否永久有效
        /// </summary>
        [Column(Name = "never_expires")]
        public bool NeverExpires { get; set; }

        /// <summary>
        /// Id is both the primary key and an identity column, so the database assigns it when the
        /// row is inserted.
        /// </summary>
        [Column(Name = "id", IsPrimary = true, IsIdentity = true)]
        public int Id { get; set; }

        [Column(Name = "login_name")]
        public string LoginName { get; set; }

        [Column(Name = "login_pass")]
        public string LoginPass { get; set; }

        [Column(Name = "cookie")]
        public string Cookie { get; set; }

        [Column(Name = "cookie2")]
        public string Cookie2 { get; set; }

        [Column(Name = "anti_contents")]
        public string AntiContents { get; set; }

        [Column(Name = "openid")]
        public string Openid { get; set; }

        [Column(Name = "shop_id")]
        public string ShopId { get; set; }

        [Column(Name = "shop_account")]
        public string ShopAccount { get; set; }

        [Column(Name = "sub_user_name")]
        public string SubUserName { get; set; }

        [Column(Name = "user_name")]
        public string UserName { get; set; }

        [Column(Name = "group_name")]
        public string GroupName { get; set; }

        /// <summary>
        /// AddTime and MdyTime are nullable, so a row with no value reads back as null rather than
        /// DateTime.MinValue.
        /// </summary>
        [Column(Name = "add_time")]
        public DateTime? AddTime { get; set; }

        [Column(Name = "mdy_time")]
        public DateTime? MdyTime { get; set; }

        [Column(Name = "company_name")]
        public string CompanyName { get; set; }

        [Column(Name = "notes")]
        public string Notes { get; set; }

        [Column(Name = "login_status")]
        public string LoginStatus { get; set; }

        /// <summary>
        /// AddProductRemaining is a plain int, so it can hold negative values; nothing in this
        /// class enforces a lower bound.
        /// </summary>
        [Column(Name = "add_product_remaining")]
        public int AddProductRemaining { get; set; }

        /// <summary>
        /// Because this is a byte, it only holds 0 to 255, and a wider value must be narrowed
        /// before it is assigned.
        /// </summary>
        [Column(Name = "add_product_month")]
        public byte AddProductMonth { get; set; }

        /// <summary>
        /// 维护子账户的操作人姓名
        /// </summary>
        [Column(Name = "operate_sub_sa_name")]
        public string OperateSubSaName { get; set; }

        /// <summary>
        /// 子账户添加时间
        /// </summary>
        [Column(Name = "add_sub_sa_time")]
        public DateTime? AddSubSaTime { get; set; }

        /// <summary>
        /// LoginStatus2 is a separate string column beside LoginStatus, and nothing here keeps the
        /// two values in step.
        /// </summary>
        [Column(Name = "login_status2")]
        public string LoginStatus2 { get; set; }

        /// <summary>
        /// 使用状态
        /// </summary>
        [Column(Name = "used")]
        public int Used { get; set; }

    }
}
