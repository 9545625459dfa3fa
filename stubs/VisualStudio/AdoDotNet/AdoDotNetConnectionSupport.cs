// Stand-in for Visual Studio's data-designer type Microsoft.VisualStudio.Data.AdoDotNet.AdoDotNetConnectionSupport:
// the provider connection comes from the ADO.NET factory registered under the invariant name.
using System.Data;
using System.Data.Common;

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
	public class AdoDotNetConnectionSupport : DataConnectionSupport
	{
		private readonly string m_invariantName;
		private DbConnection m_connection;

		public AdoDotNetConnectionSupport(string providerInvariantName)
		{
			m_invariantName = providerInvariantName;
		}

		protected DbConnection Connection
		{
			get
			{
				if (m_connection == null)
				{
					m_connection = DbProviderFactories.GetFactory(m_invariantName).CreateConnection();
				}
				return m_connection;
			}
		}

		public override object ProviderObject
		{
			get { return Connection; }
		}

		public override DataConnectionState State
		{
			get
			{
				return m_connection != null && m_connection.State == ConnectionState.Open
					? DataConnectionState.Open : DataConnectionState.Closed;
			}
		}

		/// <summary>Opens the provider connection with the string the subclass has put on it.</summary>
		public override bool Open(bool doPromptCheck)
		{
			if (string.IsNullOrEmpty(Connection.ConnectionString))
			{
				Connection.ConnectionString = ConnectionString;
			}
			Connection.Open();
			return true;
		}

		public override void Close()
		{
			if (m_connection != null)
			{
				m_connection.Close();
			}
		}
	}
}
