/*
 * Maps rows of wxxd.user_points_shop_expire through FreeSql, pairing a string shop id with an
 * expiry value and add and modify timestamps.
 */
using System;
using FreeSql.DataAnnotations;

namespace Store.Users.Entities
{
    [Table(Name = "wxxd.user_points_shop_expire")]
    public class ShopExpireEntity
    {
        [Column(Name = "id", IsPrimary = true, IsIdentity = true)]
        public int Id { get; set; }

        [Column(Name = "shop_id")]
        public string ShopId { get; set; }

        /// <summary>
        /// ExpireTime is stored as an int, unlike the DateTime columns beside it.
        /// </summary>
        [Column(Name = "expire_time")]
        public int ExpireTime { get; set; }

        /// <summary>
        /// These timestamps are not nullable, so an unset value is DateTime.MinValue.
        /// </summary>
        [Column(Name = "add_time")]
        public DateTime AddTime { get; set; }

        [Column(Name = "mdy_time")]
        public DateTime MdyTime { get; set; }

    }
}
