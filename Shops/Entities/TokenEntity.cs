/*
 * FreeSql maps this class to wxxd.wx_token: one stored token string per id, with the time it was
 * last modified.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    /// <summary>
    /// 微信商城Token
    /// </summary>
    [Table(Name = "wxxd.wx_token")]
    public sealed class TokenEntity
    {
        /// <summary>
        /// The key is not an identity, so the caller chooses the Id.
        /// </summary>
        [Column(Name = "id", IsPrimary = true)]
        public int Id { get; set; }

        [Column(Name = "tokens")]
        public string Tokens { get; set; } = "";

        [Column(Name = "mdy_time")]
        public DateTime MdyTime { get; set; }
    }
}
