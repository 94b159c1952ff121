/*
 * FreeSql maps this class to bxx.product_buy_url_notes: each row holds free-text buy URL notes for
 * a user name and SPU code, with add and modify timestamps. The string columns default to empty
 * text, so a new object never carries nulls.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "bxx.product_buy_url_notes")]
    public sealed class BuyUrlNoteEntity
    {
        /// <summary>
        /// Identity key: leave it at zero on insert and the database assigns the value.
        /// </summary>
        [Column(Name = "id", IsPrimary = true, IsIdentity = true)]
        public int Id { get; set; }

        [Column(Name = "add_time")]
        public DateTime AddTime { get; set; }

        [Column(Name = "mdy_time")]
        public DateTime MdyTime { get; set; }

        [Column(Name = "user_name")]
        public String UserName { get; set; } = "";

        [Column(Name = "spu_code")]
        public String SpuCode { get; set; } = "";

        [Column(Name = "buy_url_notes")]
        public String BuyUrlNotes { get; set; } = "";
    }
}
