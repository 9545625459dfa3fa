// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.DataCommand: runs a
// statement on the provider connection, in the connection's transaction when one is open.
using System.Data;
using System.Data.Common;

namespace Microsoft.VisualStudio.Data
{
	public class DataCommand
	{
		private readonly DataConnection m_connection;

		public DataCommand(DataConnection connection)
		{
			m_connection = connection;
		}

		public int ExecuteWithoutResults(string command, CommandType commandType, object[] parameters, int commandTimeout)
		{
			return ExecuteWithoutResults(command, (int)commandType, parameters, commandTimeout);
		}

		/// <summary>commandType takes System.Data.CommandType's values (1 = Text).</summary>
		public int ExecuteWithoutResults(string command, int commandType, object[] parameters, int commandTimeout)
		{
			DbConnection connection = (DbConnection)m_connection.GetLockedProviderObject(-1);
			try
			{
				using (DbCommand dbCommand = connection.CreateCommand())
				{
					dbCommand.CommandText = command;
					dbCommand.CommandType = (CommandType)commandType;
					dbCommand.CommandTimeout = commandTimeout;
					dbCommand.Transaction = m_connection.Transaction.ProviderTransaction;
					return dbCommand.ExecuteNonQuery();
				}
			}
			finally
			{
				m_connection.UnlockProviderObject();
			}
		}
	}
}
