/*
 * Keeps DrdaBindParameter objects in a CollectionBase list: the typed indexer and Add, IndexOf,
 * Insert, Remove and Contains pass through to the untyped List. OnValidate, which CollectionBase
 * calls before inserting or setting, rejects anything else.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
namespace JalroNia.DB2.DRDA
{
	internal class DrdaBindParameterCollection : CollectionBase
	{
		internal DrdaBindParameterCollection()
		{
		}
		internal DrdaBindParameter this[int index]
		{
			get
			{
				return (DrdaBindParameter)List[index];
			}
			set
			{
				List[index] = value;
			}
		}
		internal int Add(DrdaBindParameter parameter)
		{
			return List.Add(parameter);
		}
		internal int IndexOf(DrdaBindParameter parameter)
		{
			return List.IndexOf(parameter);
		}
		internal void Insert(int index, DrdaBindParameter parameter)
		{
			List.Insert(index, parameter);
		}
		internal void Remove(DrdaBindParameter parameter)
		{
			List.Remove(parameter);
		}
		internal bool Contains(DrdaBindParameter parameter)
		{
			return List.Contains(parameter);
		}
		/// <summary>
		/// The empty hooks add no work, so an accepted value is stored as given.
		/// </summary>
		protected override void OnInsert(int index, object value)
		{
		}
		protected override void OnRemove(int index, object value)
		{
		}
		protected override void OnSet(int index, object oldValue, object newValue)
		{
		}
		/// <summary>
		/// A null value fails the type test too, so null cannot be stored.
		/// </summary>
		protected override void OnValidate(object value)
		{
			if (!(value is DrdaBindParameter))
			{
				throw new ArgumentException("value must be of type DRDABindParameter.", "value");
			}
		}
	}
}
