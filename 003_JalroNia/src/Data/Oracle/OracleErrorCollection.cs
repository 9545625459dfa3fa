using System;
using System.Collections;

namespace JalroNia.Oracle
{
	/// <summary>
	/// The errors of an <see cref="OracleException"/> or of an info message.
	/// </summary>
	[Serializable]
	public sealed class OracleErrorCollection : ICollection
	{
		private readonly ArrayList m_errors = new ArrayList();

		internal OracleErrorCollection()
		{
		}

		/// <summary>The number of errors.</summary>
		public int Count
		{
			get { return m_errors.Count; }
		}

		/// <summary>The error at the index.</summary>
		public OracleError this[int index]
		{
			get { return (OracleError)m_errors[index]; }
		}

		internal void Add(OracleError error)
		{
			m_errors.Add(error);
		}

		/// <summary>Copies the errors into an array.</summary>
		public void CopyTo(Array array, int index)
		{
			m_errors.CopyTo(array, index);
		}

		/// <summary>Enumerates the errors.</summary>
		public IEnumerator GetEnumerator()
		{
			return m_errors.GetEnumerator();
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return this; }
		}
	}
}
