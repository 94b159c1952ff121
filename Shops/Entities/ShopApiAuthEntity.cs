/*
 * FreeSql maps this class to bxx.shop_api_auth. Each row holds a shop's API app key and secret,
 * its access and refresh tokens, an auth status string, and nullable expiry and update times.
 * ShopMapper turns it into ShopClientInfo.
 */
using FreeSql.DataAnnotations;

namespace Store.Shops.Entities
{
    [Table(Name = "bxx.shop_api_auth")]
    public sealed class ShopApiAuthEntity
    {
        [Column(Name = "id", IsPrimary = true, IsIdentity = true)]
        public int Id { get; set; }

        /// <summary>
        /// Unlike the other tables, these column names are PascalCase, so hand-written SQL must use
        /// that exact spelling.
        /// </summary>
        [Column(Name = "ShopId")]
        public string ShopId { get; set; } = "";

        [Column(Name = "AppKey")]
        public string AppKey { get; set; } = "";

        [Column(Name = "AppSecret")]
        public string AppSecret { get; set; } = "";

        [Column(Name = "AccessToken")]
        public string AccessToken { get; set; } = "";

        [Column(Name = "RefreshToken")]
        public string RefreshToken { get; set; } = "";

        [Column(Name = "ApiAuthStatus")]
        public string ApiAuthStatus { get; set; } = "";

        /// <summary>
        /// Nullable: a row that has no recorded expiry loads as null, not as a default date.
        /// </summary>
        [Column(Name = "ExpiresTime")]
        public DateTime? ExpiresTime { get; set; }

        [Column(Name = "UpdateTime")]
        public DateTime? UpdateTime { get; set; }
    }
}
