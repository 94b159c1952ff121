/*
 * FreeSql maps two string columns of wxxd.product_select, a shop id and an operator name. This
 * class declares no primary key.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "wxxd.product_select")]
    public sealed class SelectionEntity
    {
        [Column(Name = "shop_id")]
        public string ShopId { get; set; } = "";

        [Column(Name = "operate_sub_sa_name")]
        public string OperateSubSaName { get; set; } = "";
    }
}
