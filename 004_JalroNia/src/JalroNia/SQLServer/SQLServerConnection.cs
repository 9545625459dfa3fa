using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Threading;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	/// <summary>
	/// The connection: a session of SQLServerSessionFactory (pooled or not, behind the licence
	/// check of CommonSessionFactory.GetSession) owned by this object while it is open.
	/// </summary>
	[DefaultEvent("InfoMessage")]
	public sealed class SQLServerConnection : DbConnection, ICloneable
	{
		internal const string Footprint = "$Revision:   1.34.1.0  $";

		private string m_connectionString = string.Empty;
		private SQLServerConnectionOptions m_options;
		private SQLServerSession m_session;
		private ConnectionState m_state = ConnectionState.Closed;
		private int m_closeCount;
		private string m_currentUser = string.Empty;

		/// <summary>
		/// Set from inside the assembly (and its test assembly) for connections that skip the
		/// licence check of CommonSessionFactory.GetSession.
		/// </summary>
		internal bool SkipLicCheck;

		public event SQLServerInfoMessageEventHandler InfoMessage;

		public SQLServerConnection()
		{
		}

		public SQLServerConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public override string ConnectionString
		{
			get
			{
				if (m_options == null)
				{
					return m_connectionString;
				}
				return m_options.UsersConnectionString(m_state == ConnectionState.Open && !m_options.PersistSecurityInfo);
			}
			set
			{
				if (m_state != ConnectionState.Closed)
				{
					throw CEM.CreateOpenConnectionPropertySet("ConnectionString", m_state);
				}
				m_connectionString = value == null ? string.Empty : value;
				m_options = m_connectionString.Length == 0 ? null :
					(SQLServerConnectionOptions)SQLServerSessionFactory.SingletonInstance.GetConnectionOptions(m_connectionString);
			}
		}

		public override int ConnectionTimeout
		{
			get { return m_options == null ? 15 : m_options.ConnectionTimeout; }
		}

		public override string Database
		{
			get
			{
				if (m_session != null)
				{
					return m_session.Database;
				}
				return m_options == null ? string.Empty : m_options.DatabaseName;
			}
		}

		public override string DataSource
		{
			get
			{
				if (m_session != null)
				{
					return m_session.Host;
				}
				return (m_options == null || m_options.AlternateServers.Length == 0) ? string.Empty : m_options.AlternateServers[0].Host;
			}
		}

		public override string ServerVersion
		{
			get
			{
				CheckOpen();
				return m_session.ServerVersionNormalized;
			}
		}

		public override ConnectionState State
		{
			get { return m_state; }
		}

		/// <summary>
		/// The user that the next Open impersonates (Reauthentication Enabled); empty for the login
		/// user.
		/// </summary>
		public string CurrentUser
		{
			get { return m_currentUser; }
			set { m_currentUser = value == null ? string.Empty : value; }
		}

		public override void Open()
		{
			int traceId = 0;
			if (CommonTrace.EnableTrace > 0)
			{
				traceId = CommonTrace.writeEnter("Connection::Open", this);
			}
			try
			{
				if (m_state != ConnectionState.Closed)
				{
					throw CEM.CreateConnectionAlreadyOpen();
				}
				if (m_options == null)
				{
					throw CEM.CreateConnectionStringNotInitialized();
				}
				CommonTrace.checkTracing(m_options);
				m_session = (SQLServerSession)SQLServerSessionFactory.SingletonInstance.GetSession(this, m_options, SkipLicCheck);
				m_state = ConnectionState.Open;
				OnStateChange(CommonSession.StateChangeOpen);
			}
			finally
			{
				if (CommonTrace.EnableTrace > 0)
				{
					CommonTrace.writeExit("Connection::Open", this, null, traceId);
				}
			}
		}

		public override void Close()
		{
			if (m_state == ConnectionState.Closed)
			{
				return;
			}
			SQLServerSession session = m_session;
			m_session = null;
			m_state = ConnectionState.Closed;
			m_closeCount++;
			try
			{
				SQLServerSessionFactory.SingletonInstance.ReleaseSession(session);
			}
			finally
			{
				OnStateChange(CommonSession.StateChangeClosed);
			}
		}

		/// <summary>
		/// Closes the connection and takes its session out of the pool.
		/// </summary>
		public void Close(SQLServerCloseBehavior behavior)
		{
			if (behavior == SQLServerCloseBehavior.DoNotPool && m_session != null)
			{
				m_session.IsDoomed = true;
			}
			Close();
		}

		public new SQLServerTransaction BeginTransaction()
		{
			return BeginTransaction(IsolationLevel.Unspecified);
		}

		public new SQLServerTransaction BeginTransaction(IsolationLevel isolationLevel)
		{
			CheckOpen();
			lock (m_session)
			{
				return m_session.BeginTransaction(this, isolationLevel);
			}
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return BeginTransaction(isolationLevel);
		}

		public override void ChangeDatabase(string databaseName)
		{
			CheckOpen();
			m_session.ChangeDatabase(databaseName);
		}

		public new SQLServerCommand CreateCommand()
		{
			return new SQLServerCommand(string.Empty, this);
		}

		protected override DbCommand CreateDbCommand()
		{
			return CreateCommand();
		}

		public override void EnlistTransaction(System.Transactions.Transaction transaction)
		{
			CheckOpen();
			m_session.EnlistTransaction(transaction);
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
			CheckOpen();
			return m_session.GetSchema(this, collectionName, restrictionValues);
		}

		public static void ClearAllPools()
		{
			SQLServerSessionFactory.SingletonInstance.ClearAllPools();
		}

		public static void ClearPool(SQLServerConnection connection)
		{
			if (connection.m_options != null)
			{
				SQLServerSessionFactory.SingletonInstance.ClearPool(connection.m_options);
			}
		}

		object ICloneable.Clone()
		{
			SQLServerConnection clone = new SQLServerConnection(m_connectionString);
			clone.SkipLicCheck = SkipLicCheck;
			clone.m_currentUser = m_currentUser;
			return clone;
		}

		protected override DbProviderFactory DbProviderFactory
		{
			get { return SQLServerFactory.Instance; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Close();
			}
			base.Dispose(disposing);
		}

		internal SQLServerSession Session
		{
			get
			{
				CheckOpen();
				return m_session;
			}
		}

		/// <summary>
		/// Counts the closes, so that a transaction can tell a reopened connection from the one it
		/// began on.
		/// </summary>
		internal int CloseCount
		{
			get { return m_closeCount; }
		}

		internal SQLServerTransaction Transaction
		{
			get { return m_session == null ? null : m_session.Transaction; }
		}

		internal SQLServerMajorVersion ServerMajorVersion
		{
			get { return Session.ServerMajorVersion; }
		}

		internal CommonParameterMode ParameterMode
		{
			get { return m_options == null ? CommonParameterMode.ANSI : m_options.ParameterMode; }
		}

		/// <summary>
		/// Ends the local transaction of this connection: one still running on the server is
		/// rolled back.
		/// </summary>
		internal void ClearTransaction()
		{
			SQLServerSession session = m_session;
			if (session == null)
			{
				return;
			}
			lock (session)
			{
				if (session.HasTransaction && !session.HasEnlistedTransaction)
				{
					session.RollbackTransaction();
				}
				session.Transaction = null;
			}
		}

		/// <summary>
		/// A server error met while ending a transaction: a lost link closes the connection, and
		/// the error goes on to the caller.
		/// </summary>
		internal void OnError(SQLServerException e)
		{
			CheckCommunicationLink(e);
			throw e;
		}

		/// <summary>
		/// After a lost link the session is doomed and the connection closed.
		/// </summary>
		internal void CheckCommunicationLink(SQLServerException e)
		{
			if (e.Number == SQLServerException.CommLinkFailureNumber && m_session != null)
			{
				m_session.IsDoomed = true;
				Close();
			}
		}

		/// <summary>
		/// True when the error is a lost link and the session could connect again, so the caller
		/// may run its request once more.
		/// </summary>
		internal bool CheckCommunicationLinkWithRetry(SQLServerException e)
		{
			if (e.Number != SQLServerException.CommLinkFailureNumber || m_session == null)
			{
				return false;
			}
			if (m_session.Reconnect())
			{
				return true;
			}
			Close();
			return false;
		}

		internal void sendInfoMessageEvent(SQLServerInfoMessageEventArgs e)
		{
			SQLServerInfoMessageEventHandler handler = InfoMessage;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void CheckOpen()
		{
			if (m_state != ConnectionState.Open || m_session == null)
			{
				throw CEM.CreateBadConnection();
			}
		}
	}
}
