/*
 * Maps wxxd.user_top_up_qrcode rows keyed by AgentCode rather than an identity column, each
 * holding one Base64 text; both strings start empty.
 */
using FreeSql.DataAnnotations;

namespace Store.Users.Entities;

[FreeSql.DataAnnotations.Table(Name = "wxxd.user_top_up_qrcode")]
public sealed class UserTopUpQrcodeEntity
{
    [Column(Name = "agent_code", IsPrimary = true)]
    public string AgentCode { get; set; } = "";

    [Column(Name = "qrcode_base64")]
    public string QrcodeBase64 { get; set; } = "";
}
