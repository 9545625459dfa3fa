/*
 * Keeps the per-connection state of a SQL Server session: one main TDS connection, a list of
 * cursor connections, and cached server details. Local transactions are driven by plain batches on
 * the main connection and tracked through a weak reference, so a transaction object that was
 * dropped without commit or rollback can be found and rolled back before the session enlists in a
 * System.Transactions transaction. The server version, instance name and current database are
 * cached to save round trips. ReleaseResources closes every TDS connection and drops the
 * references. The factory class creates these sessions and their CommandHolder options.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net.Security;
using JalroNia.SQLServer.Tds;
using System.Security.Authentication;
using System.Collections;
using System.Transactions;
using MiviTra.Common;
using System.Collections.Generic;

namespace JalroNia.SQLServer
{
	//------------------------------------------------------------------------------

	internal partial class SQLServerSession : MiviTra.Common.ConnectionBase
	{
		internal const string Footprint = "$Revision:   1.36.3.1  $";

		internal const int DefaultPacketSize = 512;

		// ------------------------------
		//
		//  ReleaseResources
		//
		// Arguments    : None
		//  Returns     : None
		//  Function    : Free unmanaged and managed objects.
		//
		protected override void ReleaseResources() {
			// The main connection is closed first, then each cursor connection, and the list is
			// emptied. Any exception is traced and not rethrown, and the finally block drops both
			// references either way.
			try {
				tdsConnection.Close();

				if (cursorConnections != null)
				{
					foreach (JalroNia.SQLServer.Tds.TdsConnection it in cursorConnections) {
						it.Close();
					}

					cursorConnections.Clear();
				}
			}
			catch (Exception e) {
				MiviTra.Common.ExceptionTracer.TraceException(e);
			}
			finally {
				tdsConnection = null;
				cursorConnections = null;
			}
		}

		/// <summary>
		/// A local transaction whose object is gone is rolled back first, so it is no longer open
		/// on the server when Enlist runs.
		/// </summary>
		internal void EnlistCurrentTransaction(Transaction transaction) {
            RollbackIfDead();
            Enlist(transaction);
        }

		protected override void OnTransactionChanged(Transaction transaction) {
			// The request goes over the main TDS connection; the transaction is set before
			// ReleaseTransaction and Send, since both act on it.
			Tds.TransactionRequest request = new Tds.TransactionRequest(tdsConnection);
			request.Transaction = transaction;
			request.ReleaseTransaction();
			request.Send();
		}


		// Start an SQLServer transaction
		internal void BeginTransaction(string sIso) {
			// sIso is appended as is, so "read committed" gives "set transaction isolation level
			// read committed"; it must be one of the keywords SQL Server accepts.
			string sBeginTran = "set transaction isolation level " + sIso;

			// The isolation level is set in its own batch before the begin, so it is already in
			// force when the transaction starts.
			tdsConnection.ExecuteBatch(sBeginTran);
			tdsConnection.ExecuteBatch("begin transaction");

			inTransaction = true;
		}

		// Commit an SQLServer transaction
		internal void CommitTransaction() {
			// The @@TRANCOUNT guard makes the batch do nothing when the server has no open
			// transaction, so the commit does not raise the server's no-matching-transaction
			// error.
			tdsConnection.ExecuteBatch("IF @@TRANCOUNT > 0 commit transaction");
			inTransaction = false;
		}

		// Rollback an SQLServer transaction
		internal void RollbackTransaction() {
			tdsConnection.ExecuteBatch("IF @@TRANCOUNT > 0 rollback transaction");
			inTransaction = false;

			// Clearing the target makes LocalTransaction return null and IsAlive report false.
			if (transactionRef != null)
				transactionRef.Target = null;
		}

		// Roll back if the transaction object is no longer alive
		internal void RollbackIfDead() {
			// IsAlive is also false after the target was set to null, so this runs again after an
			// explicit clear; the @@TRANCOUNT guard makes that extra rollback a no-op on the
			// server.
			if (transactionRef != null && !transactionRef.IsAlive)
				RollbackTransaction();
		}

		internal SQLServerTransaction LocalTransaction {
			get {
				if (transactionRef != null && transactionRef.IsAlive) {
					// A transaction that still exists but whose Connection is null has been
					// disposed, so the stale target is cleared and null is returned.
					if (((SQLServerTransaction) transactionRef.Target).Connection != null)
						return (SQLServerTransaction) transactionRef.Target;
					else
						transactionRef.Target = null;
				}

				return null;
			}
			// An existing WeakReference is reused, so only the first assignment allocates one.
			set {
				if (transactionRef != null) {
					transactionRef.Target = value;
				} else {
					// A weak reference does not keep the transaction object alive, which is what
					// lets RollbackIfDead see that it was collected.
					transactionRef = new WeakReference(value);
				}
			}
		}

		internal Encoding Encoding {
			get {
				return encoding;
			}
			set {
				encoding = value;
			}
		}

		internal ConnectionOptions Options {
			get {
				return options;
			}
			set {
				options = value;
			}
		}

		// Return the server version as a string
		internal override string ServerVersion {
			get {
				return serverVersion;
			}
		}

		// Return the server version as a zero-padded string
		internal override string ServerVersionNumber {
			get {
				return serverVersionNumber;
			}
		}

		internal void SetServerVersion(int major, int minor, int build)
		{
			// For major 10, minor 50, build 1600 this gives "10.50.1600" and "10.50.01600"; the
			// padded form compares in the right order as plain text while each part fits its
			// width.
			serverVersion = major + "." + minor + "." + build;
			serverVersionNumber = String.Format("{0:D2}.{1:D2}.{2:D5}", major, minor, build);
		}

		internal string ExtendedName {
			get {
				// Always empty here.
				return "";
			}
		}

		internal CommandHolder CommandHolder {
			get {
				// The as cast yields null when parentConnection is not a CommandHolder.
				return parentConnection as CommandHolder;
			}
		}

		internal string InstanceName {
			get
			{
				// The instance name is fetched once and then cached.
				if (instanceName == null)
				{
					try {
						instanceName = (string) tdsConnection.ExecuteScalar("SELECT SERVERPROPERTY('InstanceName')");
					} catch (Exception) {
						// Any failure, including a failed string cast, caches the empty string, so
						// the query is not run again.
						instanceName = string.Empty;
					}
				}

				return instanceName;
			}
		}


		//------------------------
		// internal/private fields
		//------------------------

		// SQLServer TDS connection
		private Tds.TdsConnection tdsConnection;

		// Is the connection open for a transaction?
		private bool inTransaction;

		// Current transaction (may be null).
		private WeakReference transactionRef;

		// List of cursors possibly still open.
		private ArrayList cursorConnections;

		private int executingCount;

		private ConnectionOptions options;

		// Server version string
		private string serverVersion;
		private string serverVersionNumber;

		private string auxiliaryName;

		// Server instance name
		private string instanceName;

		// Encoding for the connection
		private Encoding encoding;

		private int negotiatedPacketSize;

		private int textSize;

		internal int ExecutingCount {
			get {
				return executingCount;
			}
			set {
				executingCount = value;
			}
		}

		private int counter;

		private List<SQLServerInfoMessageEventArgs> infoMessages;

		private static int sessionCounter;

		// Reusable buffer.
		private byte[] readBuffer;

		private DateTimeEscapeFormatter escapeFormatter;

		private bool optionFlag;

		private string databaseName;

		// Current database
		private string currentDatabase;

		internal string CurrentDatabase {
			get {
				return currentDatabase;
			}
		}

		private bool secondaryFlag;

		private bool tertiaryFlag;

		private string pendingText;

		internal byte[] ReadBuffer {
			get {
				return readBuffer;
			}
			set {
				readBuffer = value;
			}
		}

		//------------------------
		// internal/private methods
		//------------------------

		internal void RemoveRequest(Tds.TdsConnection request)
		{
			// Only connections flagged isEncrypted are closed and taken out of cursorConnections;
			// the rest stay open and listed.
			if (request.isEncrypted)
			{
				request.Close();
				cursorConnections.Remove(request);
			}
		}

		internal void FlushMessages()
		{
			// After ReleaseResources tdsConnection is null, so this does nothing then.
			if (tdsConnection != null && tdsConnection.activeCommand != null)
				tdsConnection.activeCommand.DrainResponse();
		}

		// Reusable per connection
		internal DateTimeEscapeFormatter EscapeFormatter {
			get {
				// One formatter per session: it is created on first use and Reset on each later
				// get, so a caller must not keep using it after another caller fetches it.
				if (escapeFormatter == null)
					escapeFormatter = new DateTimeEscapeFormatter(this);
				else
					escapeFormatter.Reset();
				return escapeFormatter;
			}
		}

		internal bool OptionFlag {
			set { optionFlag = value; }
		}

		private void ChangeDatabase(Tds.TdsConnection connection, string database)
		{
			// A null name or the cached current database skips the round trip.
			if (database == null || database == currentDatabase)
				return;

			// Brackets quote the name and a closing bracket is doubled, so "a]b" becomes "use
			// [a]]b]". currentDatabase changes only after the batch returns.
			connection.ExecuteBatch("use [" + database.Replace("]", "]]") + "]");
			currentDatabase = database;
		}

	}

	//------------------------------------------------------------------------------

	/// <summary>
	/// Description of SQLServer implementation of the Control API
	///
	/// </summary>

	internal sealed class SQLServerSessionFactory : BaseControl
	{
		/// <summary>
		/// Shared single instance of the factory.
		/// </summary>
		internal static SQLServerSessionFactory Instance = new SQLServerSessionFactory();

		internal SQLServerSessionFactory() : base(ProviderIdentity.Current) {
		}

		protected override ConnectionBase CreateSession(ConnectionOptions options, PoolInfo pool, int slot) {
			// options is passed through an as cast, so options of another type give the session a
			// null CommandHolder.
			return new SQLServerSession (options as CommandHolder, slot);
		}

		// ------------------------------
		//
		// CreateOptions
		//
		// Arguments    : none
		//  Returns     : ConnectionOptions object
		//  Function    : Create a ConnectionOptions object to manage
		//                a connection's properties for SQLServer.
		//
		internal override ConnectionOptions CreateOptions()
		{
			// Options made here are CommandHolder objects, so they pass the cast in CreateSession.
			return new CommandHolder();
		}

		// License file type
		protected override MiviTra.License.LicenseType LicenseFileType {
			get { return MiviTra.License.LicenseType.SQLServer; }
		}

		internal override MetaDataSchema CreateTransactionContext(MiviTra.Common.ConnectionBase connection) {
			// A new loader is returned on each call, and the connection argument is not used.
			return new SqlServerMetaDataLoader();
		}
	}
}
