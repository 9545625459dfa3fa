namespace JalroNia.DB2
{
	/// <summary>
	/// Helper class for XA transactions.  Contains the Connection
	/// and XARequest objects being used for the transaction.
	/// </summary>
    internal sealed class DB2XAInfo
    {
	/// <summary>
	/// Both references are set once by the constructor and are only exposed read-only afterwards.
	/// </summary>
	private DB2Connection m_connection;
        private DB2XARequest m_xaRequest;

		/// <summary>
		/// Constructs a new XAInfo object
		/// </summary>
		/// <param name="connection">The connection used in the transaction</param>
		/// <param name="xaRequest">The XARequest object for the transaction</param>
        internal DB2XAInfo(DB2Connection connection, DB2XARequest xaRequest)
		{
			m_connection = connection;
			m_xaRequest = xaRequest;
        }
		
		/// <summary>
		/// The connection used in the transaction.
		/// </summary>
		internal DB2Connection Connection
		{
			get
			{
				return m_connection;
			}
		}

		/// <summary>
		/// The XARequest object for the transaction
		/// </summary>
		internal DB2XARequest Request
		{
			get
			{
				return m_xaRequest;
			}
		}
	}
}
