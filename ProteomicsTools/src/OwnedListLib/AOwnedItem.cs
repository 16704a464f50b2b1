namespace OwnedListLib
{
    /// <summary>
    /// Base of items that belong to an owning list.
    /// </summary>
    public abstract class AOwnedItem
    {
    }
}
