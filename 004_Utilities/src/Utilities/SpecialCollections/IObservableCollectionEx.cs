/*
 * Declares a non-generic list carrying an arbitrary Tag object and two change events,
 * CollectionChanged and CollectionChangedDone.
 */
using System.Collections;
using System.Collections.Specialized;

namespace Utilities.SpecialCollections
{
    public interface IObservableCollectionEx : IList
    {
        object Tag { get; set; }        
        event NotifyCollectionChangedEventHandler CollectionChangedDone;
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
