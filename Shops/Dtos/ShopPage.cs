namespace Store.Shops.Dtos;

/// <summary>分页结果包装。</summary>
public sealed record ShopPage<T>(IReadOnlyList<T> Items, long Total);
