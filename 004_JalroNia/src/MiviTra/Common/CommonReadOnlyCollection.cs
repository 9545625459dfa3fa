/*
 * Presents an array that callers pass in as a read-only collection that satisfies both the generic
 * and non-generic collection interfaces. The constructor keeps the caller's array reference
 * instead of copying it, so later writes to that array show through Count, Contains, CopyTo and
 * enumeration. Add, Clear and Remove throw through CEM.CreateNotSupported, and IsReadOnly reports
 * true. Enumeration uses a nested struct that walks the same array forward by index.
 */
namespace MiviTra.Common
{

using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class CommonReadOnlyCollection <T> :  ICollection, ICollection<T>
{
	// Keep a link to the underlying array.  This class has no need to
    // keep a copy of the array.
	private T[]			m_items;

	// Accept a contiguous array capable of serving as an IList.
    internal CommonReadOnlyCollection (T[] items)
    {
        // The array is stored without copying, so its length fixes Count for the life of this
        // object.
        m_items = items;
	}

    //......................................................................
    // Methods required by ICollection<T>
    //......................................................................
    public void CopyTo(T[] array, int arrayIndex)
    {
        // Copies every element, so the target needs room from arrayIndex onward; for example,
        // three items at arrayIndex 2 fill slots 2 to 4, and Array.Copy throws if the target is
        // shorter than five.
        Array.Copy (m_items, 0, array, arrayIndex, m_items.Length);
    }
    //......................................................................
    public IEnumerator GetEnumerator()
    {
        // The public overload returns the non-generic interface, so the struct enumerator is boxed
        // here; typed foreach over ICollection<T> goes through the explicit overload below
        // instead.
        return new Enumerator<T>(m_items);
    }

	//......................................................................
	// Methods required by ICollection -- throwing exceptions
	//......................................................................
    void ICollection<T>.Add (T value)
    {
        // Mutators are explicit interface members, so they are reachable only through an
        // ICollection<T> reference and always refuse the call.
        throw CEM.CreateNotSupported();
    }

    void ICollection<T>.Clear()
    {
        throw CEM.CreateNotSupported();
    }

    bool ICollection<T>.Contains (T value)
    {
        // Array.IndexOf compares with the element type's default equality and returns -1 when
        // there is no match, so a result of 0 or more means the value is present.
        return Array.IndexOf (m_items, value) >= 0;
    }

    bool ICollection<T>.Remove (T value)
    {
        throw CEM.CreateNotSupported();
    }

    //......................................................................
    // Implementation of IEnumerable<T>, required by ICollection<T>
    //......................................................................
    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        return new Enumerator<T>(m_items);
    }

   //.......................................................................
   // Implementation of ICollection
   //.......................................................................
   void ICollection.CopyTo (Array array, int arrayIndex)
   {
		// Same full-length copy as the generic CopyTo; Array.Copy also throws if the element types
		// of the target array are not compatible.
		Array.Copy (m_items, 0, array, arrayIndex, m_items.Length);
	}
   //......................................................................
   // Properties
   //......................................................................
   //.......................................................................
   public int Count
   //......................................................................
   {
        get
        {
            return m_items.Length;
        }
	}
   //......................................................................
   // Required by ICollection<T>
   bool	ICollection<T>.IsReadOnly
   //......................................................................
   {
       get
       {
            return true;
       }
   }
   //.......................................................................
   // Object services
   //.......................................................................
   // Required by ICollection
   //.......................................................................
   bool ICollection.IsSynchronized
   {
       get
       {
           return false;
       }
   }

   //.......................................................................
   // Required by ICollection
   //.......................................................................
   object ICollection.SyncRoot
   {
       get
       {
           // The wrapped array itself serves as the lock object, so anyone who locks on that array
           // shares this lock.
           return m_items;
       }
}

   //......................................................................
   // Inner Class
   //......................................................................
   // Enumerates the underlying array, moving forward only.
   //......................................................................

  [Serializable]
  internal struct Enumerator<K>
            : IEnumerator<K>
            , System.Collections.IEnumerator
  {
     private K[] m_items;
     /// <summary>
     /// Starts at -1 so that the first MoveNext moves to index 0; Reset returns the enumerator to
     /// this state.
     /// </summary>
     private int       m_index;

     //. . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . .

     internal Enumerator(K[] items)
                        { m_items = items; m_index = -1;}

     //. . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . .

     public void Dispose() {}

     /// <summary>
     /// Pre-increments, then reports whether the new index is still inside the array; for a
     /// two-item array, calls return true, true, then false.
     /// </summary>
     public bool MoveNext()
     { return (++m_index) < m_items.Length; }


    //. . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . .
    // Required by IEnumerator<T>
    public K Current { get { return m_items[m_index]; } }

    //. . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . .
    // Required by IEnumerator
     object System.Collections.IEnumerator.Current
     { get { return m_items[m_index]; } }

    //. . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . .
    // Required by IEnumerator
    void System.Collections.IEnumerator.Reset() { m_index = -1; }
}

}

}
