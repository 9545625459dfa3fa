// Stand-in for Visual Studio's data-designer type DataExplorerConnectionManager: the connections
// of the host's Data (Server) Explorer.
using System;
using System.Collections.Generic;

namespace Microsoft.VisualStudio.Data
{
	public class DataExplorerConnectionManager
	{
		private readonly List<DataExplorerConnection> m_connections = new List<DataExplorerConnection>();

		public int Count
		{
			get { return m_connections.Count; }
		}

		public DataExplorerConnection SelectedConnection { get; private set; }

		/// <summary>Adds a connection with the given string; name, provider and encryption are the shell's to show.</summary>
		public DataExplorerConnection AddConnection(string connectionName, Guid provider, string connectionString, bool encryptedString)
		{
			DataExplorerConnection connection = new DataExplorerConnection(connectionString);
			m_connections.Add(connection);
			return connection;
		}

		public void SelectConnection(DataExplorerConnection connection)
		{
			SelectedConnection = connection;
		}
	}
}
