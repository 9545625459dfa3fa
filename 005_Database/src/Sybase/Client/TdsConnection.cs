using System;
using System.Text;
using System.Transactions;
using MiviTra.Common;
using Transport = JalroNia.Sybase.TdsSecurity.TdsConnection;

namespace Sybase.Client
{
	/// <summary>
	/// One physical session with the server, kept by the shared pool: the transport, the login,
	/// the state the server reports (database, character set, packet size, capabilities,
	/// transaction state) and the local transaction in progress.
	/// </summary>
	internal sealed class TdsConnection : PooledConnection
	{
		private readonly SybaseConnectionStringOptions m_options;
		private Transport m_tds;
		private string m_database;
		private string m_serverVersion;
		private int m_serverVersionNumber;
		private bool m_loginAccepted;
		private byte[] m_capabilities;
		private SybaseEnlistment m_enlistment;
		private bool m_inTransaction;
		private SybaseConnection m_owner;

		/// <summary>
		/// The catalog features the session still uses: a feature the server refuses is cleared,
		/// and the catalog query runs again without it.
		/// </summary>
		internal SybaseFlagOptions CompatibilityOptions = SybaseFlagOptions.Flag0 | SybaseFlagOptions.Flag1 | SybaseFlagOptions.Flag2 | SybaseFlagOptions.Flag3 | SybaseFlagOptions.Flag4;

		/// <summary>
		/// The transaction state of the last DONE token.
		/// </summary>
		internal int TransactionState;

		internal TdsConnection(ConnectionPoolManager manager, SybaseConnectionStringOptions options, int connectionId)
			: base(manager, options, connectionId)
		{
			m_options = options;
		}

		internal Transport GetTds()
		{
			return m_tds;
		}

		internal SybaseConnectionStringOptions Options
		{
			get { return m_options; }
		}

		/// <summary>
		/// The System.Transactions transaction the session is enlisted in, if any.
		/// </summary>
		internal SybaseEnlistment TransactionService
		{
			get { return m_enlistment; }
		}

		internal string Database
		{
			get { return m_database; }
		}

		internal int ServerVersionNumber
		{
			get { return m_serverVersionNumber; }
		}

		internal bool InTransaction
		{
			get { return m_inTransaction; }
		}

		internal SybaseConnection OwnerConnection
		{
			get { return m_owner; }
			set { m_owner = value; }
		}

		/// <summary>
		/// Connects, logs in, selects the database and runs the initialization string.
		/// </summary>
		protected override void OpenCore()
		{
			m_tds = new Transport(this);
			try
			{
				m_tds.Connect(m_options.Host, m_options.Port, m_options.GetConnectionTimeout(), m_options.PacketSize);
			}
			catch (System.Net.Sockets.SocketException e)
			{
				m_tds = null;
				throw SybaseExceptionFactory.CreateBulkCopyConversionFailed(e);
			}
			try
			{
				string host = m_options.GetClientHostName();
				if (string.IsNullOrEmpty(host))
				{
					host = Environment.MachineName;
				}
				JalroNia.Sybase.TdsSecurity.TdsLoginRequest login = new JalroNia.Sybase.TdsSecurity.TdsLoginRequest(m_tds,
					host, m_options.GetUserId(), m_options.GetPassword(), m_options.GetApplicationName(),
					m_options.ServerName, "us_english", "iso_1", m_options.PacketSize);
				login.Run();
				login.Finish();
				if (!m_loginAccepted)
				{
					throw SybaseExceptionFactory.CreateBulkCopyConversionFailed(null);
				}
				if (m_options.DatabaseName.Length > 0)
				{
					UseDatabase(m_options.DatabaseName);
				}
				if (m_options.InitializationString.Length > 0)
				{
					m_tds.ExecuteCommand(m_options.InitializationString);
				}
			}
			catch (Exception)
			{
				m_tds.Disconnect();
				m_tds = null;
				throw;
			}
		}

		protected override void CloseCore()
		{
			if (m_tds == null)
			{
				return;
			}
			try
			{
				JalroNia.Sybase.TdsSecurity.TdsLogoutRequest logout = new JalroNia.Sybase.TdsSecurity.TdsLogoutRequest(m_tds);
				logout.Run();
				logout.Finish();
			}
			catch (Exception e)
			{
				global::Database.Common.TraceLogger.TraceSwallowed(e);
			}
			finally
			{
				m_tds.Disconnect();
				m_tds = null;
			}
		}

		/// <summary>
		/// Enlists in the caller's System.Transactions transaction: a server transaction is
		/// begun now and ended by the transaction's outcome.
		/// </summary>
		internal override void EnlistTransaction(System.Transactions.Transaction transaction)
		{
			if (transaction == null || transaction.Equals(GetTransaction()))
			{
				return;
			}
			if (m_inTransaction)
			{
				throw SybaseExceptionFactory.CreateNoParallelTransactions();
			}
			BeginTransaction();
			m_enlistment = new SybaseEnlistment(this);
			transaction.EnlistVolatile(m_enlistment, EnlistmentOptions.None);
			SetTransaction(transaction);
		}

		protected override void OnTransactionEnded(System.Transactions.Transaction transaction)
		{
			m_enlistment = null;
		}

		/// <summary>
		/// A session given back to the pool leaves no local transaction open.
		/// </summary>
		internal override void ResetForReuse()
		{
			m_owner = null;
			if (m_inTransaction && m_enlistment == null && m_tds != null)
			{
				Rollback();
			}
		}

		// The shared slots: GetDataSource is the server's version, GetServerName its normalized
		// form, GetServerVersion the current schema (SchemaReader reads them so), and
		// SwitchDatabase hands the pool's message to the owner.
		internal override string GetDataSource()
		{
			return m_serverVersion;
		}

		internal override string GetServerName()
		{
			return string.Join(".", Array.ConvertAll(m_serverVersion.Split('.'), part => part.PadLeft(2, '0')));
		}

		internal override void SwitchDatabase(string message)
		{
			FireInfoMessage(new SybaseInfoMessageEventArgs(message));
		}

		internal void UseDatabase(string database)
		{
			m_tds.ExecuteCommand("use " + database);
		}

		internal override string GetServerVersion()
		{
			return m_tds.ExecuteScalar("select user_name()") as string;
		}

		internal void BeginTransaction()
		{
			m_tds.ExecuteCommand("begin transaction");
			m_inTransaction = true;
		}

		internal void Commit()
		{
			m_tds.ExecuteCommand("commit transaction");
			m_inTransaction = false;
		}

		internal void Rollback()
		{
			m_inTransaction = false;
			m_tds.ExecuteCommand("rollback transaction");
		}

		internal bool SupportsCapability(byte capability)
		{
			if (m_capabilities == null)
			{
				return false;
			}
			// The request bitmap follows its type and length bytes; bit 0 is the low bit of its
			// last byte.
			int length = m_capabilities.Length > 1 ? m_capabilities[1] : 0;
			int index = 2 + length - 1 - capability / 8;
			if (index < 2 || index >= m_capabilities.Length)
			{
				return false;
			}
			return (m_capabilities[index] & (1 << (capability % 8))) != 0;
		}

		internal void SetCapabilities(byte[] capabilities)
		{
			m_capabilities = capabilities;
		}

		internal void OnLoginAck(int status, string program, int versionNumber, string version)
		{
			m_loginAccepted = status == 5;
			m_serverVersionNumber = versionNumber;
			m_serverVersion = version;
		}

		/// <summary>
		/// ENVCHANGE: 1 database, 3 character set, 4 packet size.
		/// </summary>
		internal void OnEnvironmentChange(int type, string value)
		{
			switch (type)
			{
				case 1:
					m_database = value;
					break;
				case 3:
					Encoding encoding = GetEncoding(value);
					if (encoding != null)
					{
						m_tds.Writer.Encoding = encoding;
						m_tds.CharacterSet = encoding;
					}
					break;
				case 4:
					int size;
					if (int.TryParse(value, out size) && size >= 512)
					{
						m_tds.SetPacketSize(size);
					}
					break;
			}
		}

		private static Encoding GetEncoding(string charset)
		{
			switch (charset.ToLowerInvariant())
			{
				case "utf8":
					return new UTF8Encoding(false);
				case "iso_1":
					return Encoding.GetEncoding(28591);
				case "cp1252":
					return Encoding.GetEncoding(1252);
				case "cp850":
					return Encoding.GetEncoding(850);
				default:
					return null;
			}
		}

		internal void FireInfoMessage(SybaseInfoMessageEventArgs e)
		{
			SybaseConnection owner = GetOwner() as SybaseConnection;
			if (owner != null)
			{
				owner.OnInfoMessage(e);
			}
		}
	}
}
