/*
 * FreeSql maps this class to wxxd.wx_shop_default_address. Each row holds a saved address linked
 * to a user id and a shop id, split into province, city, county and detail text, plus a phone
 * number and receiver name. The user and shop ids are strings here, while the ERP entities use
 * Int64 ids.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "wxxd.wx_shop_default_address")]
    public sealed class DefaultAddressEntity
    {
        [Column(Name = "id", IsPrimary = true, IsIdentity = true)]
        public int Id { get; set; }

        [Column(Name = "add_time")]
        public DateTime AddTime { get; set; }

        [Column(Name = "mdy_time")]
        public DateTime MdyTime { get; set; }

        [Column(Name = "user_id")]
        public String UserId { get; set; } = "";

        [Column(Name = "shop_id")]
        public String ShopId { get; set; } = "";

        [Column(Name = "province_name")]
        public String ProvinceName { get; set; } = "";

        [Column(Name = "city_name")]
        public String CityName { get; set; } = "";

        [Column(Name = "county_name")]
        public String CountyName { get; set; } = "";

        [Column(Name = "detail_info")]
        public String DetailInfo { get; set; } = "";

        [Column(Name = "tel_number")]
        public String TelNumber { get; set; } = "";

        /// <summary>
        /// The property is called Receiver, but it reads and writes the user_name column, so
        /// hand-written SQL must use user_name.
        /// </summary>
        [Column(Name = "user_name")]
        public String Receiver { get; set; } = "";
    }
}
