/*
 * Enumerates a virtualizing collection by index, reading each item through the collection's
 * indexer rather than copying items up front. The cursor starts at -1, before the first item, and
 * Reset returns it there. MoveNext re-reads Count on every call, so it sees the collection's
 * current size. Dispose drops the collection reference, and the enumerator cannot be used after
 * that.
 */
using System.Collections;
using System.Collections.Generic;

namespace Utilities.DataVirtualization
{
    internal class VirtualizingEnumerator<TEntity, TWrapper> : IEnumerator<TWrapper>
        where TEntity : class
        where TWrapper : class, IDataWrapper, new()
    {
        #region Fields

        private VirtualizingCollectionBase<TEntity, TWrapper> collection;
        private int currentIndex = -1;

        #endregion

        #region Init

        public VirtualizingEnumerator(VirtualizingCollectionBase<TEntity, TWrapper> collection)
        {
            this.collection = collection;
        }

        #endregion

        #region public TWrapper Current

        public TWrapper Current
        {
            get
            {
                // Before the first MoveNext, Current returns null instead of indexing at -1.
                if (currentIndex < 0)
                    return null;

                return collection[currentIndex];
            }
        }

        #endregion

        #region object IEnumerator.Current

        object IEnumerator.Current
        {
            get { return Current; }
        }
        #endregion

        #region public bool MoveNext()

        public bool MoveNext()
        {
            // Example: with Count 3 the index goes -1→0→1→2, each step returning true, and the
            // next call returns false at 2. An empty collection returns false at once.
            if (currentIndex < collection.Count - 1)
            {
                currentIndex++;
                return true;
            }

            return false;
        }
        #endregion

        #region public void Reset()

        public void Reset()
        {
            currentIndex = -1;
        }
        #endregion

        #region public void Dispose()

        public void Dispose()
        {
            collection = null;
        }
        #endregion
    }
}
