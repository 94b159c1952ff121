/*
 * FreeSql maps this class to erp.o_shop: a shop id, its app key, and the corporate account and
 * manage user ids.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "erp.o_shop")]
    public sealed class ErpShopEntity
    {
        [Column(Name = "id", IsPrimary = true)]
        public Int64 Id { get; set; }

        /// <summary>
        /// Both user links are nullable, unlike the non-null pair on ErpGroupEntity, so a shop row
        /// can lack either one.
        /// </summary>
        [Column(Name = "corporate_account_user_id")]
        public Int64? CorporateAccountUserId { get; set; }

        [Column(Name = "app_key")]
        public String AppKey { get; set; } = "";

        [Column(Name = "manage_user_id")]
        public Int64? ManageUserId { get; set; }

    }
}
