namespace Utilities.DataVirtualization
{
    /// <summary>
    /// Source from which a virtualizing collection loads its pages.
    /// </summary>
    public interface IBasicItemsProvider
    {
    }
}
