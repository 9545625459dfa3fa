using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Transactions;
using System.Data;
using JalroNia.SQLServer.Tds;
using MiviTra.Common;
using MiviTra.Parser;
using MiviTra.License;

namespace JalroNia.SQLServer {
	/// <summary>
	/// This class is used to mask all database specific operations from
	/// CommonConnection.
	/// </summary>
	internal class SQLServerSession : CommonSession {

		internal const string footprint = "$Revision:   1.32  $";
		
		/// <summary>
		/// Communication object based on SQL Server Tds Protocol
		/// </summary>
		private SQLServerTDSCommunication m_comm;

		/// <summary>
		/// Flag indicating if local transaction has been started.
		/// </summary>
		private bool m_localTransactionStarted;
		
		/// <summary>
		/// Holds the current transaction - if any - against which new work executes. This
		/// can be a local transaction, or one that is automatically enlisted by System.Transactions.
		/// </summary>
		/// <remarks>
		/// m_transaction points to the started transaction or dtc transaction
		/// if transaction wasn't started, m_transaction will be null
		/// if transaction was started but doesn't have any reference,
		/// m_transaction will be still remain alive because of Finalization,
		/// so SqlServerSession checks m_transaction before closing communication
		/// object, to see if it should rollback the transaction.
		/// </remarks>
		private WeakReference m_transaction;

		/// <summary>
		/// CloneCommRef is used to clone communication object when data reader
		/// is opened while another command is in progress
		/// for example: open data reader > execute another command
		/// 
		/// we close Cloned communication objects when SQLServerSession
		/// is disconnecting
		/// </summary>
		private ArrayList m_clonedCommList;

		/// <summary>
		/// Global flag for user to change rowset size.
		/// It will apply to all non-rpc fetch of records using cursor
		/// data reader
		/// </summary>
		private int m_rowsetSize;

		/// <summary>
		/// tds version number returned from the server after login
		/// </summary>
		private int m_tdsVersion;

		/// <summary>
		/// Server version of the SQL server instance from which 'connection' is retrieved.
		/// This version value is made up of three parts: Major version / Minor version / Build number.
		/// 
		/// In case of autonomous connection, server version is a default value.
		/// </summary>
		private string m_serverVersion = null;

		/// <summary>
		/// Normalized server version
		/// </summary>
		private string m_serverVersionNormalized = null;

		/// <summary>
		/// Major portion of the server version
		/// </summary>
		internal SQLServerMajorVersion ServerMajorVersion;

		/// <summary>
		/// caches default schema
		/// </summary>
		private string m_defaultSchema;

		/// <summary>
		/// caches instance name
		/// </summary>
		private string m_instanceName;

		/// <summary>
		/// Index into current alternate server
		/// </summary>
		private int m_altServerIndex;

		/// <summary>
		/// Number of times connection retry is done
		/// </summary>
		private int m_numConnectRetry;

		/// <summary>
		/// Number of alternate servers that were tried for connection
		/// </summary>
		private int m_numTriedConnect = 0;

		/// <summary>
		/// Messages that may be sent during connect process
		/// </summary>
		private List<SQLServerInfoMessageEventArgs> m_connectWarnings;

		/// <summary>
		/// used for alternate servers for load balancing
		/// </summary>
		static private int s_seed = 0;

		/// <summary>
		/// collation info from info packets
		/// </summary>
		private byte[] m_collation;

		/// <summary>
		/// a translator from ODBC Call-Escape to SQL Server
		/// </summary>
		private SQLServerEscapeTranslator m_escapeTranslator;

		/// <summary>
		/// Set to true when any packet is successfully received from the server.
		/// </summary>
		private bool m_successfulReceive;

		/// <summary>
		/// Database name from the login response
		/// </summary>
		private string m_originalDatabaseName;

		/// <summary>
		/// Database name currently in use
		/// </summary>
		private string m_currentDatabaseName;

		/// <summary>
		/// Whether connection is currently using alternate security context
		/// </summary>
		private bool m_impersonating;

		/// <summary>
		/// Whether the activation is the first activation after the current physical connection has been established
		/// </summary>
		private bool m_newConnection = false;

		/// <summary>
		/// User name (obtained from SUSER_NAME) used in last activation
		/// </summary>
		private string m_currentUser = null;

		/// <summary>
		/// Encoding type used when retrieving and sending character data to the server.
		/// Default is the system encoding
		/// </summary>
		private Encoding m_encoding = Encoding.Default;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="options">Connection options object</param>
		internal SQLServerSession (SQLServerConnectionOptions options) : 
				base (SQLServerSessionFactory.SingletonInstance, options) {
		}

		#region Operations from Interface CommonSession
		
		/// <summary>
		/// Connects to the host using the host, port, and server from connection options.
		/// After TDS communication is established, it sends a login request, and handles
		/// the response. This method will throw an exception if it fails to connect
		/// to all the servers after the specified connection retry count and retry delay.
		/// </summary>
		protected override void Connect() {
			// If any step fails the partly opened communication is closed before the original
			// exception is rethrown, so no socket is left open when Connect throws.
			try {
                m_comm = new SQLServerTDSCommunication(this);
				dbConnect(m_comm);
				// A nonzero index without load balancing means the first listed server failed and
				// a later one took the connection; the caller is told through an info message.
				if (m_altServerIndex > 0 && !Options.LoadBalancing) {
					string msg = SQLServerStrings.CONNECTION_FAILOVER;
					SQLServerErrorCollection errs = new SQLServerErrorCollection();
					SQLServerError err = new SQLServerError(0, msg, 0, 0, "");
					errs.Add(err);
					SQLServerInfoMessageEventArgs evt = new SQLServerInfoMessageEventArgs(errs);
					SendInfoMessageEvent(evt);
				}
				// Marks the next activation as the first on this physical link, so
				// ActivateOperations runs the full reset path once.
				m_newConnection = true;
			}
			catch (Exception) {
				try {
					Disconnect();
				}
				catch (Exception) {
					// ignore any possible exception because we prefer the original exception.
				}
				// rethrow the original exception.
				throw;
			}
		}

		/// <summary>
		/// Prepares the connection for a new user request. Checks if the communication with
		/// the database is still alive, but if not does not attempt to reconnect.
		/// This triggers connection pool cleanup functions to discard the connection
		/// and allocate a new one.
		/// </summary>
		internal override void Activate(Transaction transaction) {
			// Cleared before activation so a later Reconnect can tell whether anything arrived
			// from the server since this point; once data was received, reconnecting is refused.
			m_successfulReceive = false;
			try {
				try {
					ActivateOperations(m_comm);
				} catch (SQLServerException e) {
					// Only a communication-link failure is retried, and only if Reconnect
					// succeeds; any other error, or a failed reconnect, propagates unchanged.
					if (e.Number != SQLServerException.CommLinkFailureNumber || !Reconnect()) {
						throw;
					}
				}
			} finally {
				// Reset even on failure so a later activation does not treat an older link as
				// brand new.
				m_newConnection = false;
			}

			// Whether reconnected or just activated on a still good connection, do one of:
			if (transaction != null && m_options.Enlist) {
				// Enlist in transaction, if not already in that transaction
				if (EnlistedTransaction != null && transaction.Equals(EnlistedTransaction)) {
					// We are already enlisted in the correct transaction, don't bother to enlist again.
					return;
				}
				// Runs after any reconnect, so enlistment always uses the live communication
				// object.
				Enlist(transaction);
			}

			// Handle any connection warnings generated during connect process, but only if
			// not anonymous connect (connection pooling)
			if (m_connectWarnings != null) {
				// Warnings queued while connecting without an owner are delivered only once an
				// owning connection exists.
				SQLServerConnection conn = OwningConnection;
				if (conn != null) {
					foreach (SQLServerInfoMessageEventArgs evt in m_connectWarnings) {
						conn.sendInfoMessageEvent(evt);
					}
				}
			}
		}

		/// <summary>
		/// The common activation work for OPEN and CLOSE requests.
		/// </summary>
		/// <param name="comm">The communication object on which the activation operations should
		/// be performed.</param>
		private void ActivateOperations(SQLServerTDSCommunication comm) {

			// OPEN algorithm:
			//
			// If this is connection reset (new connection from pool, or reset connection option)
			// 	  Switch to alternate user from connection options, if any
			// 	  Set initialization command, if any
			// 	  If alternate user specified, impersonate
			//	  Set impersonating state
			// 	  Set current user
			SQLServerConnection conn = OwningConnection;
			// With no owning connection there is no alternate user to restore, so only the
			// database and base settings are reset, and only on reset or first use.
			if (conn == null) {
				// Never attached to a connection object before, so nothing to restore/rollback
				if (m_options.ConnectionReset || m_newConnection) {
					SwitchDatabase(comm, m_originalDatabaseName);
					CommonActivateOperations(comm);
				}
				return;
			}
			// When reauthentication is off, asking for a user fails rather than silently running
			// as the login user.
			if (!m_options.ReauthenticationEnabled) {
				// Reauthentication is not enabled, so the current user cannot be changed

				if (conn.CurrentUser.Length != 0) {
					throw CEM.CreateCannotChangeCurrentUser();
				}

				if (m_options.ConnectionReset || m_newConnection) {
					SwitchDatabase(comm, m_originalDatabaseName);
					CommonActivateOperations(comm);
				}
				return;
			}
			// Allow reauthentication
			string initUser = conn.CurrentUser;

			// Always restore database to default
			if (m_options.ConnectionReset) {
				// If previous database was not the default, then it should be set back before
				// exiting this activation function (since the connection pool is about to reuse
				// this same connection object for a new database, so need to make sure it is in
				// the default database).
				SwitchDatabase(comm, m_originalDatabaseName);

				// Impersonation is first reverted to the login context before reapplying a user,
				// because the target user can differ from the last one.
				if (m_impersonating) {
					// Previous request used impersonation, and current request resets
					// the database

					// Restore context
					if (initUser.Length == 0) {
						// No user requested: go back to the login identity, then rerun the base
						// settings.
						Revert(comm);
						CommonActivateOperations(comm);
					}
					else if (System.StringComparer.InvariantCulture.Equals(initUser, m_currentUser)) {
						// Same user as before: the context stays as it is and only the base
						// settings are rerun.
						CommonActivateOperations(comm);
					} else {
						Revert(comm);
						CommonActivateOperations(comm);
						Impersonate(comm, initUser);
					}
				}
				else {
					// Previous request connection reset, and current request connection reset
					// and did not use alternate user credentials
					CommonActivateOperations(comm);
					// Compared with the user recorded by CommonActivateOperations, so
					// impersonation is skipped when the login already is that user.
					if (initUser.Length != 0 && !System.StringComparer.InvariantCulture.Equals(initUser, m_currentUser)) {
						Impersonate(comm, initUser);
					}
				}
			}
			else {
				// Current request does not reset the connection
				if (m_impersonating) {
					// Previous request used impersonation, and current request does not
					// connection reset

					// Restore context

					if (initUser.Length == 0) {
						// Restore default context
						string previousDatabase = m_currentDatabaseName;
						// Revert and impersonation run in the original database, then the caller's
						// database is restored, so the database in use survives the identity
						// change.
						SwitchDatabase(comm, m_originalDatabaseName);
						Revert(comm); 
						SwitchDatabase(comm, previousDatabase);
					}
					else if (!System.StringComparer.InvariantCulture.Equals(initUser, m_currentUser)) {
						string previousDatabase = m_currentDatabaseName;
						SwitchDatabase(comm, m_originalDatabaseName);
						Revert(comm); 
						Impersonate(comm, initUser);
						SwitchDatabase(comm, previousDatabase);
					}
					// else if initUser == current user, no impersonation required
				}
				else {
					// Tds security context is not using alternate credentials

					if (m_newConnection) {
						// Brand new tds session, should use default credentials

						CommonActivateOperations(comm); // Sets current user

						// A new link runs as the login identity, so impersonation is needed only
						// when a different user is asked for.
						if (initUser.Length != 0 && !System.StringComparer.InvariantCulture.Equals(initUser, m_currentUser)) {
							Impersonate(comm, initUser);
						}
						// else Initial login credentials are already correct.
					}
					else {
						// To get here, tds context is not using alternate credentials

						if (initUser.Length != 0 && !System.StringComparer.InvariantCulture.Equals(initUser, m_currentUser)) {
							// The database is switched to the original one around Impersonate and
							// then restored, keeping the caller's current database.
							string previousDatabase = m_currentDatabaseName;
							SwitchDatabase(comm, m_originalDatabaseName);
							Impersonate(comm, initUser);
							SwitchDatabase(comm, previousDatabase);
						}
					}
				}
			}
		}

		/// <summary>
		/// Disables impersonation on the server. Requires SQL Server 2005 or newer.
		/// </summary>
		/// <param name="comm">The communication object to use for operation</param>
		void Revert(SQLServerTDSCommunication comm) {
			// Cannot use OwningConnection.ServerMajorVersion, because this function is
			// called from activate, before OwningConnection is associated with the external
			// connection object
			if (ServerMajorVersion < SQLServerMajorVersion.SQLServer2005) {
				// The REVERT statement is only issued for servers at or above the 2005 level;
				// older or unknown versions throw.
				throw SEM.ImpersonationNotAllowed();
			}

			comm.executeNonQuery("Revert");
			// The user name is read back from the server rather than assumed, so later comparisons
			// use the server's own spelling.
			m_currentUser = (string) m_comm.executeScalar("SELECT SUSER_NAME()");
			m_impersonating = false;
		}

		/// <summary>
		/// Temporarily changes the effective user name for the connection to the
		/// specified user name.
		/// </summary>
		/// <param name="comm">The communication object to use for operation</param>
		/// <param name="user">The user to impersonate</param>
		void Impersonate(SQLServerTDSCommunication comm, string user) {
			// Cannot use OwningConnection.ServerMajorVersion, because this function is
			// called from activate, before OwningConnection is associated with the external
			// connection object
			if (ServerMajorVersion < SQLServerMajorVersion.SQLServer2005) {
				throw SEM.ImpersonationNotAllowed();
			}

			// Single quotes are doubled so the user name stays one string literal, e.g. O'Hara
			// becomes 'O''Hara'.
			comm.executeNonQuery("EXECUTE AS LOGIN = '" + user.Replace("'", "''") + "'");
			m_currentUser = (string) m_comm.executeScalar("SELECT SUSER_NAME()");
			m_impersonating = true;
		}

		/// <summary>
		/// The common activation operations. (These operations are the same for activation
		/// via OPEN and CLOSE requests).
		/// </summary>
		/// <param name="comm">The communication object on which the activation operations
		/// should be performed.</param>
		void CommonActivateOperations(SQLServerTDSCommunication comm) {
			// Rerun on every reset, because a pooled link may carry settings from its previous
			// user.
			comm.executeNonQuery("set textsize " + Options.TextSize);

			if (Options.ReauthenticationEnabled) {
				// Cache current user name, for use during restore to previous alternate context
				// Query must not use CURRENT_USER because if store proc is used,
				// they may be a current user set in the proc
				//
				// This call must come last, since reconnect activate uses the user name
				// returned by this query
				m_currentUser = (string) comm.executeScalar("SELECT SUSER_NAME()");
			}

			// Always execute initialization SQL statements.
			
			string initSQL = Options.InitializationString;
			// A blank or whitespace-only initialization string sends nothing to the server.
			if ((initSQL != string.Empty) && (initSQL.Trim() != string.Empty))
				comm.executeNonQuery(initSQL);

			// reset the default schema
			m_defaultSchema = null;
		}

		/// <summary>
		/// This method is invoked when a connection is returned to the connection pool,
		/// either due to connection close or garbage collection.
		/// </summary>
		internal override void Deactivate() {
			// A failed rollback marks the session doomed so the pool discards it instead of
			// reusing a link with an open transaction.
			try {
				// Rollback any local transaction.
				if (m_localTransactionStarted) {
					RollbackTransaction();
				}
			}
			catch (Exception) {
				// Ignore all exceptions at this time.
				IsDoomed = true;
			}
		}

		/// <summary>
		/// This method is called when a session needs to terminate the connection with
		/// the data source.
		/// </summary>
		protected override void Disconnect() {
			// Clones are closed with the main link; a failure is traced and cleanup still finishes
			// by dropping all references.
			try{
				m_comm.close();
				// Disconnect all cloned connections inside this session
				if (m_clonedCommList != null) {
					foreach(SQLServerTDSCommunication comm in m_clonedCommList) {
						comm.close();
					}
					m_clonedCommList.Clear();
				}
			}
			catch (Exception e) {
				// Ignore all exceptions during session cleanup.
                CommonTrace.TraceExceptionWithoutRethrow(e);
			}
			m_comm = null;
			m_clonedCommList = null;
		}

		/// <summary>
		/// When communication to the server is lost, this function will reconnect
		/// to the same server the connection was originally made to, using the same
		/// login packet as was originally sent.  This operation is only supported
		/// when:
		///  - no transaction is in progress
		///  - reconnect is enabled in the connection string options
		///  This function returns true only if the reconnect was successful.
		/// </summary>
		/// <returns>True if the reconnect was successful</returns>
		internal bool Reconnect() {
			// Reconnect is refused inside a transaction, since its server state would be lost, and
			// after any received data, since replaying the request could repeat work.
			bool success = false;

			// Cannot reconnect if:
			//   - already in a transaction
			//   - any buffers were successfully received from the server since
			//     the connection was restored.
			if (!HasEnlistedTransaction && !m_successfulReceive) {
				try{
					// retry connection in anonymous context, or connection pooling
					m_impersonating = false;
					m_comm = null;
					m_defaultSchema = null;
					string previousDatabase = m_currentDatabaseName;
					// Connect and Activate(null) restore the login identity; the database saved
					// above is switched back afterwards so work continues where it was.
					Connect();
					// Stay in anonymous context, dispose of authenticated context
					// (which is meaningless after a physical reconnect anyway)
					Activate(null);
					SwitchDatabase(m_comm, previousDatabase);
					success = true;
				}
				catch (Exception e){
                    CommonTrace.TraceExceptionWithoutRethrow(e);
				}
			}

			// Any failure dooms the session so the pool discards it.
			if (!success) {
				// Ensure the connection gets thrown away if reconnect fails
				IsDoomed = true;
			}

			return success;
		}

		/// <summary>
		/// Creates a SQLServerTransaction and locally starts the transaction.
		/// </summary>
		/// <param name="connection">Connection object on which to start the transaction</param>
		/// <param name="level">Isolation level to associate with the transaction</param>
		/// <returns>The new transaction object</returns>
		internal SQLServerTransaction BeginTransaction(
						SQLServerConnection connection,
						System.Data.IsolationLevel level) {
			// Only one transaction at a time: a local one cannot start while another local or
			// distributed one is active.
			if (m_localTransactionStarted || HasEnlistedTransaction) {
				// Server doesn't accept nested transactions. Though
				// technically illegal, we get here if user attempts to
				// begin a local transaction after enlisting in a distributed transaction.
				throw CEM.CreateNoParallelTransactions();
			}
			SQLServerTransaction t;
			try {
				t = new SQLServerTransaction(connection, level);
			} catch (SQLServerException e) {
				// Tried a second time only when the link check reports that the link was restored;
				// a second failure is checked again and rethrown.
				if (OwningConnection.CheckCommunicationLinkWithRetry(e)) {
					try {
						t = new SQLServerTransaction(connection, level);
					} catch (SQLServerException e2) {
						OwningConnection.CheckCommunicationLink(e2);
						throw;
					}
				} else {
					throw;
				}
			}
			// Stored through a weak reference so an abandoned transaction object can be collected
			// and later found dead.
			Transaction = t;
			return t;
		}

		/// <summary>
		/// Enlists in the specified transaction. If not already in the connection pool,
		/// the connection is added to the pool.
		/// </summary>
		internal void EnlistTransaction(Transaction transaction) {
			// Must rollback any local transaction *before* enlisting in the distributed
			// transaction or the server will generate an error.
			//
			// Though it might seem like this the responsibility of the user, and not this
			// connection class, it is possible that the local transaction is still present
			// after an enlist request due to connection pooling. The transaction object
			// isn't (re)created immediately, since the physical session doesn't know anything
			// about it. Pooling of the session also offsets the cost of being more careful about
			// caller allocated resources.
			RollbackDeadTransaction();

			Enlist (transaction);
		}

		private void Enlist(Transaction transaction) {
			// Enlisting fails while any local or distributed transaction is still present.
			if (HasTransaction) {
				throw CEM.CreateTransactionPresent();
			}
			SQLServerTDSDTCRequest dtcReq = new SQLServerTDSDTCRequest(m_comm);
			dtcReq.Transaction = transaction;
			dtcReq.execute(null);
			int status = dtcReq.Status;
			// Status -1 and -2 are turned into distinct errors; any other status is taken as
			// success.
			if (status == -1) {
				throw CEM.CreateNoDtcInstallation();
			}
			else if (status == -2) {
				throw CEM.CreateEnlistFailed();
			}

			// Set flag to indicate success, and store the transaction
			// so status changes can be communicated to the associated connection
			// object, which may or may not have already been created
			EnlistedTransaction = transaction;
		}

		protected override void TransactionCompleted(Transaction transaction) {
            // Uses the session's main link, because the enlistment was made on it.
            SQLServerTDSDTCRequest dtcReq = new SQLServerTDSDTCRequest(m_comm);
			dtcReq.Transaction = transaction;
			dtcReq.complete();
			dtcReq.close();
		}

		/// <summary>
		/// Issues the begin transaction sql to the server.
		/// </summary>
		internal void StartTransaction(string isolationLevelClause) {
			//Always issue the set transaction level, since the connection may have reset/pooled.
			string isoLevel = "set transaction isolation level " + isolationLevelClause;
			// The isolation level is sent on every begin since a pooled link may keep a different
			// level from an earlier user.
			m_comm.executeNonQuery(isoLevel);
			m_comm.executeNonQuery("begin transaction");
			m_localTransactionStarted = true;
		}

		/// <summary>
		/// Issues the commit transaction sql to the server.
		/// </summary>
		internal void CommitTransaction() {
			// The @@TRANCOUNT guard avoids a server error when the transaction already ended on
			// the server, for example after a rollback there.
			m_comm.executeNonQuery("IF @@TRANCOUNT > 0 commit transaction");
			m_localTransactionStarted = false;
		}

		/// <summary>
		/// Issues the rollback transaction sql to the server.
		/// </summary>
		internal void RollbackTransaction() {
			m_comm.executeNonQuery("IF @@TRANCOUNT > 0 rollback transaction");

			// Remove the 'owner' of the transaction object to make it
			// inactive, but don't garbage collect it, because this call sequence
			// may be resulting from a call to transaction.rollback.  Nullifying
			// the object reference would cause the transaction to be 'unrolled'
			// again.
			m_localTransactionStarted = false;
			// Only the target is cleared, not the reference, so a transaction rolling itself back
			// is not seen as still alive.
			if (m_transaction != null) {
				m_transaction.Target = null;
			}
		}

		/// <summary>
		/// After a deactivate, this method is used to force any orphan transaction
		/// to be rolled back.
		/// </summary>
		internal void RollbackDeadTransaction () {
			// A collected transaction object means its owner vanished without ending the work, so
			// it is rolled back here.
			if (m_transaction != null && m_transaction.IsAlive == false) {
				RollbackTransaction();
			}
		}

		/// <summary>
		/// Whether this connection is present in a local or distributed transaction.
		/// </summary>
		internal bool HasTransaction {
			get{
				return m_localTransactionStarted || HasEnlistedTransaction;
			}
		}

		/// <summary>
		/// Stores the active transaction, if any.
		/// This is really an object of type SQLServerTransaction, which has a many to one relation to SQLServerConnection.
		///	There can be more than one transaction over time. The transaction is removed from its owner under
		/// these conditions:
		///		- commit or rollback is explicitly called on the SqlServerTransaction
		///		- the owning connection is disposed or finalized
		///	</summary>
		internal SQLServerTransaction Transaction {
			get{
				if (m_transaction != null && m_transaction.IsAlive) {
					// A transaction detached from its connection is treated as finished and its
					// target cleared, so later reads return null.
					if (((SQLServerTransaction) m_transaction.Target).Connection != null) {
						return (SQLServerTransaction) m_transaction.Target;
					}
					else {
						// The transaction is considered dead when there's no connection referencing it.
						// In that case the transaction must be rolled back and considered dead itself.
						m_transaction.Target = null;
					}
				}
				return null;
			}
			set{
				// The existing weak reference is reused so RollbackDeadTransaction keeps tracking
				// the same slot.
				if (m_transaction != null) {
					m_transaction.Target = value;
				} else {
					m_transaction = new WeakReference(value);
				}
			}
		}

		/// <summary>
		/// Issues the change database sql to the server.
		/// </summary>
		/// <param name="dbName">Database name to change to.</param>
		internal void ChangeDatabase(string dbName) {
			// Null, empty or whitespace-only names throw instead of sending an empty USE.
			if ((dbName != null) && (dbName.Trim().Length > 0)) {
				// In certain situations we may be executing a request already which will have taken
				// the comm's lock. While the lock for the session is supposed to have been already taken,
				// short commands executed during receive (such as what SqlServerDataReader does) will not,
				// to avoid locking overhead after running each command. They should be taking the comm's lock
				// already. To prevent shared code from needing to know when or whether it must take 
				// separate locks on either m_comm or the session, so taking both here.
				Monitor.Enter(this);
				try {
					// Closing brackets are doubled so the name stays one bracketed identifier,
					// e.g. a]b becomes [a]]b].
					m_comm.executeNonQuery("use [" + dbName.Replace("]", "]]") + "]");
				} catch (SQLServerException e) {
					if (OwningConnection.CheckCommunicationLinkWithRetry(e)) {
						try {
							m_comm.executeNonQuery("use [" + dbName.Replace("]", "]]") + "]");
						} catch (SQLServerException e2) {
							OwningConnection.CheckCommunicationLink(e2);
							throw;
						}
					} else {
						throw;
					}
				} finally {
					Monitor.Exit(this);
				}
				m_currentDatabaseName = dbName;
				// Cleared because the default schema can differ between databases.
				m_defaultSchema = null;
			} 
			else {
				throw CEM.CreateEmptyDatabaseName();
			}		
		}

		/// <summary>
		/// Send an info message event notification.
		/// </summary>
		/// <param name="message">The message.</param>
		internal  override void SendEventInfoMessage(string message) {
			SQLServerConnection conn = OwningConnection;
			if (conn != null) {
				SQLServerInfoMessageEventArgs evt = new SQLServerInfoMessageEventArgs(message);
				conn.sendInfoMessageEvent(evt);
			}
		}

		/// <summary>
		/// Sends connection info message to warning event handler associated with session.
		/// If warning occurs during process of connecting, then the event is deferred until connection is
		/// opened, since warning event handlers are only called after connection open.
		/// </summary>
		/// <param name="e">The message event.</param>
		internal  void SendInfoMessageEvent(SQLServerInfoMessageEventArgs e) {
			SQLServerConnection conn = OwningConnection;
			if (conn != null) {
				conn.sendInfoMessageEvent(e);
			}
			else if (IsConnecting) {
				if (m_connectWarnings == null) {
					m_connectWarnings = new List<SQLServerInfoMessageEventArgs>();
				}
				m_connectWarnings.Add(e);
			}
		}
	
		/// <summary>
		/// The owning connection, or null if no owner.
		/// </summary>
		internal SQLServerConnection OwningConnection {
			get{
				SQLServerConnection conn = Owner as SQLServerConnection;
				return conn;
			}
		}

		/// <summary>
		/// Encoding type used when retrieving and sending character data to the
		/// server.  
		/// The defalut is the system encoding
		/// </summary>
		internal Encoding Encoding {
			get { return m_encoding; }
			set { m_encoding = value; }
		}

		/// <summary>
		/// tds version number returned from the server
		/// </summary>
		internal int TdsVersion {
			get { return m_tdsVersion; }
			set { m_tdsVersion = value; }
		}

		/// <summary>
		/// Gets the server version
		/// </summary>
		/// <value>The server version</value>
		internal override string ServerVersion {
			get { return m_serverVersion; }
		}

		/// <summary>
		/// Gets the normalized server version
		/// </summary>
		/// <value>The normalized server version</value>
		internal override string ServerVersionNormalized {
			get { return m_serverVersionNormalized; }
		}

		/// <summary>
		/// Sets server version values
		/// </summary>
		/// <param name="majorServerVersion">Major server version number</param>
		/// <param name="minorServerVersion">Minor server version number</param>
		/// <param name="patchServerVersion">Patch server version number</param>
		internal void SetServerVersionValues(int majorServerVersion, int minorServerVersion, int patchServerVersion) {
			switch (majorServerVersion) {
			case 9:
				ServerMajorVersion = SQLServerMajorVersion.SQLServer2005;
				break;
			case 8:
				ServerMajorVersion = SQLServerMajorVersion.SQLServer2000;
				break;
			case 7:
				ServerMajorVersion = SQLServerMajorVersion.SQLServer7;
				break;
			default:
				ServerMajorVersion = SQLServerMajorVersion.SQLServerUnknown;
				break;
			}
			// Example: 9, 0, 1399 gives "9.0.1399" and normalized "09.00.01399", so normalized
			// strings compare in version order.
			m_serverVersion = majorServerVersion + "." + minorServerVersion + "." + patchServerVersion;
			m_serverVersionNormalized = String.Format("{0:D2}.{1:D2}.{2:D5}",
								majorServerVersion, minorServerVersion, patchServerVersion);
		}

		/// <summary>
		/// Gets the database or character set name for MS Sql.
		/// </summary>
		/// <value>Blank string in this case, because database is charset in MS Sql</value>
		internal string DatabaseCharacterSetName {
			get{
				return "";
			}
		}

		/// <summary>
		/// Gets the connection options object
		/// </summary>
		/// <value>Connection options object</value>
		internal SQLServerConnectionOptions Options {
			get {
				return m_options as SQLServerConnectionOptions;
			}
		}

		/// <summary>
		/// Getter for current host to connect to
		/// </summary>
		/// <value>The host connection</value>
		internal string Host {
			get {
				return Options.AlternateServers[m_altServerIndex].Host;
			}
		}

		/// <summary>
		/// Getter for current port number to connect to
		/// </summary>
		/// <value>The host connection</value>
		internal int Port {
			get {
				return Options.AlternateServers[m_altServerIndex].Port;
			}
		}

		/// <summary>
		/// Getter for current server name to connect to
		/// </summary>
		/// <value>The server name</value>
		internal string Server {
			get {
				return Options.AlternateServers[m_altServerIndex].Server;
			}
		}

		/// <summary>
		/// Getter for default schema.
		/// </summary>
		/// <value>The default schema</value>
		internal string DefaultSchema {
			get {
				if (m_defaultSchema == null) {
					try {
						m_defaultSchema = GetDefaultSchema();
					}
					catch (SQLServerException e) {
						if (OwningConnection.CheckCommunicationLinkWithRetry(e)) {
							try {
								m_defaultSchema = GetDefaultSchema();
							} catch (SQLServerException e2) {
								OwningConnection.CheckCommunicationLink(e2);
								throw;
							}
						} else {
							throw;
						}
					}
				}
				return m_defaultSchema;
			}
		}

		/// <summary>
		/// Gets the default schema.
		/// </summary>
		/// <returns>default schema</returns>
		private string GetDefaultSchema() {
			// Any normalized version below 09.00 is an older server without SCHEMA_NAME, so the
			// user name stands in for the schema.
			if (System.StringComparer.InvariantCulture.Compare(ServerVersionNormalized, "08.99.99999") < 0) {
				// pre 09
				return (string)m_comm.executeScalar("SELECT USER_NAME()");
			}
			else {
				return (string)m_comm.executeScalar("SELECT SCHEMA_NAME()");
			}
		}

		/// <summary>
		/// Gets the instance name.
		/// </summary>
		/// <value>The instance name</value>
		internal string InstanceName {
			get {
				if (m_instanceName == null) {
					try {
						m_instanceName = (string)m_comm.executeScalar("SELECT SERVERPROPERTY('InstanceName')");
					}
					catch (Exception) {
						m_instanceName = string.Empty;
					}
				}
				return m_instanceName;
			}
		}

		/// <summary>
		/// Get an XA-compatible connection string (for non-load-balancing mode only).
		/// Builds the connection string using current connection host/port/database.
		/// </summary>
		/// <returns>The XA connection string</returns>
		internal string XAConnectionString {
			get {
				string cs = string.Format("host={0};;port={1};database={2};user id={3};password={4}",
					Host, Port, Options.DatabaseName, m_options.UserID, m_options.Password);
				return cs;
			}
		}

		/// <summary>
		/// Whethter we need to use cursor based statements or rpc based
		/// statements for data reader
		/// </summary>
		internal bool UseCursor {
			get { return System.StringComparer.InvariantCultureIgnoreCase.Equals(Options.SelectMethod, "cursor"); }
		}

		/// <summary>
		/// Global rowset size for all cursor based data reader
		/// </summary>
		internal int RowsetSize {
			get {
				return m_rowsetSize;
			}
			set {
				m_rowsetSize = value;
			}
		}

		/// <summary>
		/// Gets the current database
		/// </summary>
		internal string Database {
			get{
				return m_currentDatabaseName;
			}
		}
		
		/// <summary>
		/// Gets and sets the collation value from login ack
		/// </summary>
		internal byte[] Collation {
			get {
				return m_collation;
			}
			set {
				m_collation = value;
			}
		}

		/// <summary>
		/// Gets a communication object to communicate with the server. Normally
		/// this is the connection's own communication object. When it is busy
		/// (CurrentlyRegisteredReader is not null) and the CloneConnectionIfNeeded
		/// configuration option is set, this will create a copy of the connection's 
		/// communication object for use only by this caller. 
		/// </summary>
		/// <returns>The communication object</returns>
		internal SQLServerTDSCommunication GetCommunication() {
			
			// Check if the TDS communications object
			// is already "taken" by a data reader
			if (m_comm.CurrentlyRegisteredReader != null && Options.CloneConnectionIfNeeded) {
				// A clone has its own server session and would run outside the local transaction,
				// so cloning is refused while a transaction is active.
				if (HasTransaction) {
					// Don't allow just any caller to create a private connection when we still have a local transaction
					// that isn't even being shared. Only the data reader should be allowed this purpose; else we could be
					// running SQL that is not tracked by the data transaction object (to be rolled back or committed).
					throw SEM.CantCloneWithActiveTransaction();
				}
				SQLServerTDSCommunication newTDSComm = new SQLServerTDSCommunication(this);
				newTDSComm.isClone = true;
				if (m_clonedCommList == null)
					m_clonedCommList = new ArrayList();
				// Registered before connecting so Disconnect also closes a clone whose login
				// failed partway.
				m_clonedCommList.Add(newTDSComm);
				string currentDatabase = m_currentDatabaseName;
				dbConnect(newTDSComm);
				// The clone starts in the login database with default settings, so it gets the
				// same base setup and the current database.
				CommonActivateOperations(newTDSComm);
				SwitchDatabase(newTDSComm, currentDatabase);
				return newTDSComm;
			}
			else {
				return m_comm;
			}
		}

		/// <summary>
		/// If communication object is for a clone connection, then close and 
		/// release from the clone connecion list inside TDSCommunication object.
		/// </summary>
		/// <param name="comm">The clone communication object</param>
		internal void ReleaseCommunication(SQLServerTDSCommunication comm) {
			if (comm.isClone) {
				comm.close();
				// Only clones are closed here; the main link is left open for the session.
				m_clonedCommList.Remove(comm);
			}
		}

		/// <summary>
		/// Get first server to connect based on configured alternate
		/// server option and load balancing option.
		/// </summary>
		/// <returns>true if successful, false if failure</returns>
		private bool getFirstServer() {
			//select a server from alternate
			//server list in turn
			if (Options.AlternateServers.Length > 1 && Options.LoadBalancing) {
                // The shared counter rotates the start server across sessions; e.g. with 3 servers
                // successive connects start at 0, 1, 2, 0. It is incremented without
                // synchronization.
                m_altServerIndex = s_seed % Options.AlternateServers.Length;
                s_seed++;
			}
			else{
				//use first server in server list
				m_altServerIndex = 0;
			}
			m_numTriedConnect = 0;
			return true;
		}

		/// <summary>
		/// Get next server to connect from server list for failover.
		/// </summary>
		/// <returns>true if next server exists, false if there is no more server to retry</returns>
		private bool getNextServer() {
			m_altServerIndex++;
			m_numTriedConnect++;
			//increase altServerIndex
			if (m_altServerIndex == Options.AlternateServers.Length) {
				// Wraps around so the list is walked from the start server through all servers
				// once per round.
				m_altServerIndex = 0;
			}
			//we have tried all servers available
			if (m_numTriedConnect == Options.AlternateServers.Length) {
				//if m_numConnectRetry < maxConnectionRetry, reset and retry
				if (m_numConnectRetry < m_options.ConnectionRetryCount) {
					// After a full round, it waits the retry delay in seconds and starts a new
					// round until the retry count is used up.
					m_numConnectRetry++;
					m_numTriedConnect = 0;
					//sleep configured seconds
					System.Threading.Thread.Sleep(m_options.ConnectionRetryDelay * 1000);
				}
				else {
					//no more server is available to retry
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// This method is used by server to connect to different server
		/// instance. If the session fails to connect to database cannot continue connection
		/// process
		/// </summary>
		private void dbConnect(SQLServerTDSCommunication comm) {
			SQLServerTDSLoginRequest loginReq = null;

			getFirstServer();
			while (true) {
				try {
					comm.open(Host, Port);
					loginReq = new SQLServerTDSLoginRequest(comm);
					loginReq.timeout = m_options.ConnectionTimeout;
					loginReq.execute(null);
					// Save the database connected to by default
					m_originalDatabaseName = m_currentDatabaseName = loginReq.database;
					break;
				}
				catch (SQLServerException) {
					// Server errors are rethrown unchanged after the last attempt; other
					// exceptions are wrapped as a connection failure.
					if (getNextServer()) {
						comm.close();
						continue;
					}
					else {
						throw;
					}
				}
				catch (Exception e) {
					if (getNextServer()) {
						comm.close();
						continue;
					}
					else {
						throw SEM.CannotEstablishConnection(e);
					}
				}
				finally {
					// properly dispose loginrequest that might have AccessToken containing unmanaged
					// resource.
					if (loginReq != null) {
						loginReq.close();
					}
				}
			}
		}
		
		/// <summary>
		/// Clears a pending cancel request sent to the server.
		/// </summary>
		internal void ClearCancelReply() {
            if (m_comm != null && m_comm.CancelPendingCommand != null) {
                m_comm.CancelPendingCommand.ClearCancelReply();
            }
		}

		/// <summary>
		/// Determines the dialect to use for the end-user, since the value is configurable.
		/// </summary>
		/// <value>The SQL dialect</value>
		internal SQLDialect ParserDialect {
			get {
				return m_options.ParameterMode == CommonParameterMode.NativeByName ? 
					SQLDialect.SQLServer : SQLDialect.Ansi;
			}
		}

		/// <summary>
		/// The escape translator
		/// </summary>
		/// <value>The SQLServerEscapeTranslator object</value>
		internal SQLServerEscapeTranslator EscapeTranslator {
			get {
				if (m_escapeTranslator == null) {
					m_escapeTranslator = new SQLServerEscapeTranslator(this);
				}
				else {
					// The cached translator is reset before reuse so no state leaks from the
					// previous translation.
					m_escapeTranslator.Reset();
				}
				return m_escapeTranslator;
			}
		}

		/// <summary>
		/// Sets the flag indicating any packet is successfully received
		/// </summary>
		internal bool SuccessfulReceive {
			set {
				m_successfulReceive = value;
			}
		}

		/// <summary>
		/// Switch to a different database.
		/// If databaseName is null, no operation is performed.
		/// If session is already using the specified databaseName, no operation is performed.
		/// </summary>
		/// <param name="comm">The communication object to use to execute the switch database</param>
		/// <param name="databaseName">Database to switch to</param>
		private void SwitchDatabase(SQLServerTDSCommunication comm, string databaseName) {
			// Skips the round trip when the name is null or already current; the comparison is
			// case-sensitive.
			if (databaseName == null || databaseName == m_currentDatabaseName) {
				return;
			}

			comm.executeNonQuery("use [" + databaseName.Replace("]", "]]") + "]");
			m_currentDatabaseName = databaseName;
		}
		#endregion //Operations from Interface CommonSession
	}
}
