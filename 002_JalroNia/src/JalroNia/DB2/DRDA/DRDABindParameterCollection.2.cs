/*
 * Keeps an ordered, index-addressable list of DRDABindParameter objects on top of CollectionBase,
 * whose List view runs each added, inserted, set or removed item through OnValidate before
 * changing the stored list.
 */
using System;
using System.Collections;

namespace JalroNia.DB2.DRDA
{
  internal class DRDABindParameterCollection : CollectionBase
  {
    internal DRDABindParameterCollection()
    {
    }

    internal DRDABindParameter this[int index]
    {
      get
      {
        // The cast cannot fail for stored items, because OnValidate admits only exact
        // DRDABindParameter instances.
        return (DRDABindParameter) List[index];
      }
      set
      {
        List[index] = value;
      }
    }

    internal int Add(DRDABindParameter value)
    {
      // Returns the zero-based position of the new item, for example 0 for the first Add.
      return List.Add((object) value);
    }

    internal int IndexOf(DRDABindParameter value)
    {
      return List.IndexOf((object) value);
    }

    internal void Insert(int index, DRDABindParameter value)
    {
      List.Insert(index, (object) value);
    }

    internal void Remove(DRDABindParameter value)
    {
      List.Remove((object) value);
    }

    internal bool Contains(DRDABindParameter value)
    {
      return List.Contains((object) value);
    }

    /// <summary>
    /// These hooks do nothing, so each change needs no work beyond OnValidate.
    /// </summary>
    protected override void OnInsert(int index, Object value)
    {
    }

    protected override void OnRemove(int index, Object value)
    {
    }

    protected override void OnSet(int index, Object oldValue, Object newValue)
    {
    }

    protected override void OnValidate(Object value)
    {
      // The types must match exactly, so subclasses of DRDABindParameter are rejected too. A null
      // value throws NullReferenceException here, not ArgumentException.
      if (value.GetType() != Type.GetType("JalroNia.DB2.DRDA.DRDABindParameter"))
        throw new ArgumentException("value must be of type DRDABindParameter.", "value");
    }
  }
}
