namespace Store.Users.Contracts.Dtos;

/// <summary>
/// One page of a listing; Total counts every matching row.
/// </summary>
public sealed record UserPage<T>(long Total, IReadOnlyList<T> Items);
