/// <summary>
/// An <see cref="ItemData"/> and quantity pair used by <see cref="TruckStop"/> to track available items.
/// </summary>
public class ItemQuantityPair
{
    /// <summary>
    /// The <see cref="ItemData"/>.
    /// </summary>
    public ItemData ItemData;

    /// <summary>
    /// The quantity available.
    /// </summary>
    public int Quantity;
}
