/*
 * FreeSql maps two string columns of wxxd.third_product_select, a shop id and an operator name. It
 * has the same shape as SelectionEntity, with no primary key declared.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "wxxd.third_product_select")]
    public sealed class ThirdSelectionEntity
    {
        [Column(Name = "shop_id")]
        public string ShopId { get; set; } = "";

        [Column(Name = "operate_sub_sa_name")]
        public string OperateSubSaName { get; set; } = "";
    }
}
