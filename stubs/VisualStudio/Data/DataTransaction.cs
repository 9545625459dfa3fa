// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataTransaction.
using System.Data.Common;

namespace Microsoft.VisualStudio.Data
{
	public class DataTransaction
	{
		private readonly DataConnection m_connection;

		public DataTransaction(DataConnection connection)
		{
			m_connection = connection;
		}

		internal DbTransaction ProviderTransaction { get; private set; }

		public void BeginTransaction()
		{
			DbConnection connection = (DbConnection)m_connection.GetLockedProviderObject(-1);
			try
			{
				ProviderTransaction = connection.BeginTransaction();
			}
			finally
			{
				m_connection.UnlockProviderObject();
			}
		}

		public void CommitTransaction()
		{
			ProviderTransaction.Commit();
			ProviderTransaction = null;
		}

		public void RollbackTransaction()
		{
			ProviderTransaction.Rollback();
			ProviderTransaction = null;
		}
	}
}
