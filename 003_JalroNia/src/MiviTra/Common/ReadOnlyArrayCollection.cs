/*
 * Exposes an array as a read-only collection without copying it, so changes the owner makes to the
 * array show through. Add, Clear and Remove throw the factory's NotSupported exception. Contains
 * uses Array.IndexOf and therefore the element type's Equals. The struct enumerator walks the same
 * array starting from index -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MiviTra.Common
{
	internal sealed class ReadOnlyArrayCollection<T> : ICollection, ICollection<T>, IEnumerable<T>, IEnumerable
	{
		[Serializable]
		internal struct Enumerator<K> : IEnumerator<K>, IDisposable, IEnumerator
		{
			private K[] m_items;

			private int m_index;

			object IEnumerator.Current
			{
				get
				{
					return this.m_items[this.m_index];
				}
			}

			public K Current
			{
				get
				{
					return this.m_items[this.m_index];
				}
			}

			internal Enumerator(K[] items)
			{
				this.m_items = items;
				// Starts before the first element; Current is valid only after MoveNext has
				// returned true.
				this.m_index = -1;
			}

			void IEnumerator.Reset()
			{
				this.m_index = -1;
			}

			public bool MoveNext()
			{
				return ++this.m_index < this.m_items.Length;
			}

			public void Dispose()
			{
			}
		}

		private T[] m_items;

		public int Count
		{
			get
			{
				return this.m_items.Length;
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return false;
			}
		}

		object ICollection.SyncRoot
		{
			get
			{
				// The wrapped array itself serves as the lock object.
				return this.m_items;
			}
		}

		bool ICollection<T>.IsReadOnly
		{
			get
			{
				return true;
			}
		}

		internal ReadOnlyArrayCollection(T[] items)
		{
			this.m_items = items;
		}

		void ICollection.CopyTo(Array array, int index)
		{
			// Copies every element; the target needs room from index onward or Array.Copy throws.
			Array.Copy(this.m_items, 0, array, index, this.m_items.Length);
		}

		void ICollection<T>.Add(T item)
		{
			throw ExceptionFactory.CreateNotSupported();
		}

		void ICollection<T>.Clear()
		{
			throw ExceptionFactory.CreateNotSupported();
		}

		bool ICollection<T>.Contains(T item)
		{
			return Array.IndexOf(this.m_items, item) >= 0;
		}

		bool ICollection<T>.Remove(T item)
		{
			throw ExceptionFactory.CreateNotSupported();
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			Array.Copy(this.m_items, 0, array, arrayIndex, this.m_items.Length);
		}

		/// <summary>
		/// The public method returns the non-generic interface, so foreach over a variable of this
		/// class gives object elements and boxes the enumerator; through IEnumerable&lt;T&gt; the
		/// elements are typed T.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return new ReadOnlyArrayCollection<T>.Enumerator<T>(this.m_items);
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return new ReadOnlyArrayCollection<T>.Enumerator<T>(this.m_items);
		}
	}
}
