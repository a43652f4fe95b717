namespace Utilities.DataVirtualization
{
    public interface IAsyncVirtualizingCollection : IVirtualizingCollection
    {
        /// <summary>
        /// True while the list or one of its pages is loading.
        /// </summary>
        bool IsLoading { get; }    // Indicates whether currently loading the Item list (or a chunk of it)
    }
}
