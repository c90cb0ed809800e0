/// <summary>
/// State of a store item as Purchaser reports it; Initializing until the store is ready.
/// </summary>
public enum ItemPurchaseState
{
    Initializing,
    NotPurchased,
    Purchased,
    Refunded
}
