using System;
using System.Collections;

namespace JalroNia.DB2
{
	/// <summary>
	/// The warnings or errors that DB2 returned, in the order they came. DB2Exception serializes it
	/// with its errors.
	/// </summary>
	/// <since>2.00</since>
	[Serializable]
	public sealed class DB2ErrorCollection : ICollection
	{
		private ArrayList m_errorList = new ArrayList();

		/// <summary>Copies the errors to an array, starting at index.</summary>
		public void CopyTo(Array array, int index)
		{
			m_errorList.CopyTo(array, index);
		}

		/// <summary>The number of errors.</summary>
		public int Count
		{
			get { return m_errorList.Count; }
		}

		/// <summary>Basic implementation of the property IsSynchronized in the ICollection interface.</summary>
		public bool IsSynchronized
		{
			get { return m_errorList.IsSynchronized; }
		}

		/// <summary>Basic implementation of the property SyncRoot in the ICollection interface.</summary>
		public object SyncRoot
		{
			get { return m_errorList.SyncRoot; }
		}

		/// <summary>Enumerates the errors.</summary>
		public IEnumerator GetEnumerator()
		{
			return m_errorList.GetEnumerator();
		}

		/// <summary>Gets the error at the specified index.</summary>
		public DB2Error this[int index]
		{
			get { return (DB2Error)m_errorList[index]; }
		}

		/// <summary>Adds an error to the end of the collection.</summary>
		internal int Add(DB2Error error)
		{
			return m_errorList.Add(error);
		}
	}
}
