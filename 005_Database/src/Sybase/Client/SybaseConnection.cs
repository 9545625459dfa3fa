using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Database.Common;
using MiviTra.Common;

namespace Sybase.Client
{
	/// <summary>
	/// A connection to the server, opened from a connection string. Open takes a session from
	/// the provider's pool (which checks the licence on its first open), Close gives it back.
	/// </summary>
	[DefaultEvent("InfoMessage")]
	public sealed class SybaseConnection : DbConnection, ICloneable
	{
		private string m_connectionString;
		private SybaseConnectionStringOptions m_options;
		private TdsConnection m_session;
		private SybaseTransaction m_transaction;
		private int m_closeCount;

		/// <summary>
		/// Set only by the provider's own callers (and its tests): the pool skips the licence
		/// check for this connection.
		/// </summary>
		internal bool SkipLicenseCheck;

		public event SybaseInfoMessageEventHandler InfoMessage;

		public SybaseConnection()
		{
			m_connectionString = string.Empty;
		}

		public SybaseConnection(string connectionString) : this()
		{
			ConnectionString = connectionString;
		}

		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public override string ConnectionString
		{
			get
			{
				if (m_options == null)
					return m_connectionString;
				return m_options.GetConnectionString(!m_options.GetPersistSecurityInfo() && m_session != null);
			}
			set
			{
				if (m_session != null)
					throw ExceptionFactory.CreateOpenConnectionPropertySet("ConnectionString", State);
				string text = value == null ? string.Empty : value;
				m_options = (SybaseConnectionStringOptions)SybaseConnectionFactory.Instance.GetPoolOptions(text);
				m_connectionString = text;
			}
		}

		public override int ConnectionTimeout
		{
			get { return m_options == null ? 15 : m_options.GetConnectionTimeout(); }
		}

		public override string Database
		{
			get
			{
				if (m_session != null && m_session.Database != null)
					return m_session.Database;
				return m_options == null ? string.Empty : m_options.DatabaseName;
			}
		}

		public override string DataSource
		{
			get { return m_options == null ? string.Empty : m_options.Host; }
		}

		[Browsable(false)]
		public override string ServerVersion
		{
			get
			{
				if (m_session == null)
					throw ExceptionFactory.CreateBadConnection();
				return m_session.GetDataSource();
			}
		}

		[Browsable(false)]
		public override ConnectionState State
		{
			get { return m_session == null ? ConnectionState.Closed : ConnectionState.Open; }
		}

		internal TdsConnection Session
		{
			get
			{
				if (m_session == null)
					throw ExceptionFactory.CreateBadConnection();
				return m_session;
			}
		}

		internal SybaseTransaction Transaction
		{
			get { return m_transaction; }
		}

		internal int CloseCount
		{
			get { return m_closeCount; }
		}

		internal CommonSslMode ParameterMode
		{
			get { return m_options == null ? CommonSslMode.Mode0 : m_options.GetParameterMode(); }
		}

		public override void Open()
		{
			if (m_session != null)
				throw ExceptionFactory.CreateConnectionAlreadyOpen();
			if (m_options == null || m_connectionString.Length == 0)
				throw ExceptionFactory.CreateConnectionStringNotInitialized();
			TdsConnection session = (TdsConnection)SybaseConnectionFactory.Instance.GetConnection(this, m_options, SkipLicenseCheck);
			session.OwnerConnection = this;
			m_session = session;
			OnStateChange(PooledConnection.ClosedToOpenArgs);
		}

		public override void Close()
		{
			TdsConnection session = m_session;
			if (session == null)
				return;
			try
			{
				CleanupTransaction();
			}
			finally
			{
				m_session = null;
				m_closeCount++;
				SybaseConnectionFactory.Instance.ReturnConnection(session);
				OnStateChange(PooledConnection.OpenToClosedArgs);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Close();
			base.Dispose(disposing);
		}

		public override void ChangeDatabase(string databaseName)
		{
			if (databaseName == null || databaseName.Trim().Length == 0)
				throw ExceptionFactory.CreateEmptyDatabaseName();
			Session.UseDatabase(databaseName);
		}

		public new SybaseTransaction BeginTransaction()
		{
			return BeginTransaction(IsolationLevel.ReadCommitted);
		}

		public new SybaseTransaction BeginTransaction(IsolationLevel isolationLevel)
		{
			TdsConnection session = Session;
			if (m_transaction != null || session.InTransaction)
				throw SybaseExceptionFactory.CreateNoParallelTransactions();
			string level = GetIsolationLevelNumber(isolationLevel);
			lock (session)
			{
				session.GetTds().ExecuteCommand("set transaction isolation level " + level);
				session.BeginTransaction();
			}
			m_transaction = new SybaseTransaction(this, isolationLevel);
			return m_transaction;
		}

		/// <summary>
		/// The server's isolation levels 0 to 3; Unspecified keeps read committed.
		/// </summary>
		private static string GetIsolationLevelNumber(IsolationLevel isolationLevel)
		{
			switch (isolationLevel)
			{
				case IsolationLevel.ReadUncommitted:
					return "0";
				case IsolationLevel.Unspecified:
				case IsolationLevel.ReadCommitted:
					return "1";
				case IsolationLevel.RepeatableRead:
					return "2";
				case IsolationLevel.Serializable:
					return "3";
				default:
					throw SybaseExceptionFactory.CreateEmptyDatabaseName();
			}
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return BeginTransaction(isolationLevel);
		}

		/// <summary>
		/// Ends the provider transaction: a server transaction still open (not committed) is rolled
		/// back.
		/// </summary>
		internal void CleanupTransaction()
		{
			SybaseTransaction transaction = m_transaction;
			m_transaction = null;
			TdsConnection session = m_session;
			if (transaction != null && session != null && session.InTransaction && session.TransactionService == null)
			{
				lock (session)
				{
					session.Rollback();
				}
			}
		}

		/// <summary>
		/// A broken link dooms the session, so the pool closes it instead of reusing it.
		/// </summary>
		internal void CheckForTransientDisconnect(SybaseException e)
		{
			if (e.Number == SybaseException.CommLinkFailureNumber && m_session != null)
			{
				m_session.SetPendingRemoval(true);
			}
		}

		/// <summary>
		/// After a broken link, a connection with no transaction takes a new session, and the
		/// failed work may be tried once more on it.
		/// </summary>
		internal bool recheckConnection(SybaseException e)
		{
			if (e.Number != SybaseException.CommLinkFailureNumber || m_session == null || m_transaction != null || m_session.HasTransaction())
				return false;
			TdsConnection broken = m_session;
			broken.SetPendingRemoval(true);
			m_session = null;
			SybaseConnectionFactory.Instance.ReturnConnection(broken);
			TdsConnection session = (TdsConnection)SybaseConnectionFactory.Instance.GetConnection(this, m_options, SkipLicenseCheck);
			session.OwnerConnection = this;
			m_session = session;
			return true;
		}

		internal void HandleConnectionFailure(SybaseException e)
		{
			CheckForTransientDisconnect(e);
		}

		public new SybaseCommand CreateCommand()
		{
			return new SybaseCommand(string.Empty, this);
		}

		protected override DbCommand CreateDbCommand()
		{
			return CreateCommand();
		}

		public override void EnlistTransaction(System.Transactions.Transaction transaction)
		{
			Session.EnlistTransaction(transaction);
		}

		public override DataTable GetSchema()
		{
			return GetSchema(DbMetaDataCollectionNames.MetaDataCollections, null);
		}

		public override DataTable GetSchema(string collectionName)
		{
			return GetSchema(collectionName, null);
		}

		public override DataTable GetSchema(string collectionName, string[] restrictionValues)
		{
			return Session.GetSchema(this, collectionName, restrictionValues);
		}

		protected override DbProviderFactory DbProviderFactory
		{
			get { return SybaseFactory.Instance; }
		}

		internal void OnInfoMessage(SybaseInfoMessageEventArgs e)
		{
			SybaseInfoMessageEventHandler handler = InfoMessage;
			if (handler != null)
				handler(this, e);
		}

		object ICloneable.Clone()
		{
			SybaseConnection clone = new SybaseConnection(m_connectionString);
			clone.SkipLicenseCheck = SkipLicenseCheck;
			return clone;
		}

		public static void ClearPool(SybaseConnection connection)
		{
			if (connection.m_options != null)
				SybaseConnectionFactory.Instance.ClearPool(connection.m_options);
		}

		public static void ClearAllPools()
		{
			SybaseConnectionFactory.Instance.ClearAllPools();
		}
	}
}
