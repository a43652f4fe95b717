/*
 * Declares a collection contract exposing an item provider, page size, loading flags and refresh.
 */
namespace Utilities.DataVirtualization
{        
    public interface IVirtualizingCollection
    {
        IBasicItemsProvider ItemsProvider { get; }
        int PageSize { get; }
        bool DisableLoading { get; set; }
        bool NeedsRefresh { get; set; }
        void Refresh();
    }
}
