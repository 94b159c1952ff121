/*
 * FreeSql maps two Int64 columns of erp.o_shop_group, a corporate account user id and a manage
 * user id. This class declares no primary key.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "erp.o_shop_group")]
    public sealed class ErpGroupEntity
    {
        [Column(Name = "corporate_account_user_id")]
        public Int64 CorporateAccountUserId { get; set; }

        [Column(Name = "manage_user_id")]
        public Int64 ManageUserId { get; set; }

    }
}
