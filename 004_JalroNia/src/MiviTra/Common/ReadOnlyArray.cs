/*
 * Exposes an array through the generic and non-generic collection interfaces while refusing
 * changes. Add, Clear and Remove throw, and IsReadOnly is true. Reads go straight to the wrapped
 * array, and enumeration uses a struct enumerator over it.
 */
namespace MiviTra.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    internal sealed class ReadOnlyArray<T> : ICollection, ICollection<T>, IEnumerable<T>, IEnumerable
    {
        private T[] items;

        /// <summary>
        /// Keeps the caller's array reference without copying, so later writes to that array show
        /// through this view. A null array makes Count and enumeration throw.
        /// </summary>
        internal ReadOnlyArray(T[] items)
        {
            this.items = items;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copies every element, so the destination needs room for Count items starting at
            // arrayIndex.
            Array.Copy(items, 0, array, arrayIndex, items.Length);
        }

        public IEnumerator GetEnumerator()
        {
            return new Enumerator<T>(items);
        }

        void ICollection<T>.Add(T item)
        {
            throw ExceptionFactory.CreateNotSupportedException();
        }

        void ICollection<T>.Clear()
        {
            throw ExceptionFactory.CreateNotSupportedException();
        }

        bool ICollection<T>.Contains(T item)
        {
            // Uses Array.IndexOf, so matching follows the default equality of T.
            return Array.IndexOf<T>(items, item) >= 0;
        }

        bool ICollection<T>.Remove(T item)
        {
            throw ExceptionFactory.CreateNotSupportedException();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new Enumerator<T>(items);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            Array.Copy(items, 0, array, index, items.Length);
        }

        public int Count
        {
            get { return items.Length; }
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return true; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            // The wrapped array itself serves as the lock object.
            get { return items; }
        }

        [Serializable]
        internal struct Enumerator<TItem> : IEnumerator<TItem>, IDisposable, IEnumerator
        {
            private TItem[] items;
            private int index;

            internal Enumerator(TItem[] items)
            {
                this.items = items;
                // Starts before the first element; Current is valid only after MoveNext has
                // returned true.
                this.index = -1;
            }

            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                // Pre-increments from -1: with two items, successive calls return true, true,
                // false.
                return ++index < items.Length;
            }

            public TItem Current
            {
                get { return items[index]; }
            }

            object IEnumerator.Current
            {
                get { return items[index]; }
            }

            void IEnumerator.Reset()
            {
                index = -1;
            }
        }
    }
}
