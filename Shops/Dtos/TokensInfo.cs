using System.Text.Json;

namespace Store.Shops.Dtos;

/// <summary>Token 查询结果。</summary>
public sealed record TokensInfo(JsonElement Tokens, DateTime MdyTime)
{
}
