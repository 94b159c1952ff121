namespace Store.Shops.Domain;

/// <summary>
/// Error codes the shops module passes to AppException.
/// </summary>
public static class ResultStatus
{
    /// <summary>
    /// The shop does not exist or does not belong to the caller.
    /// </summary>
    public const int ShopIdException = 2002;
}
