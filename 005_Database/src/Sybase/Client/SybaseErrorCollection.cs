using System;
using System.Collections;

namespace Sybase.Client
{
	/// <summary>
	/// The errors or messages of one server response, in the order the server sent them.
	/// </summary>
	[Serializable]
	public sealed class SybaseErrorCollection : ICollection
	{
		private ArrayList m_errorList = new ArrayList();

		public void CopyTo(Array array, int index)
		{
			m_errorList.CopyTo(array, index);
		}

		public int Count
		{
			get { return m_errorList.Count; }
		}

		public bool IsSynchronized
		{
			get { return m_errorList.IsSynchronized; }
		}

		public object SyncRoot
		{
			get { return m_errorList.SyncRoot; }
		}

		public IEnumerator GetEnumerator()
		{
			return m_errorList.GetEnumerator();
		}

		public SybaseError this[int index]
		{
			get { return (SybaseError)m_errorList[index]; }
		}

		internal int Add(SybaseError error)
		{
			return m_errorList.Add(error);
		}
	}
}
