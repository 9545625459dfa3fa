using Database.Common;
using System.Data;
using System.Data.Common;
using System.Transactions;

namespace Sybase.Client
{
            /// <summary>
            ///	A transaction that should be performed on a data source.
            /// </summary>
            public sealed class SybaseTransaction : DbTransaction
            {
		/// <summary>
		/// Printed by SybaseTrace.DumpFootprints.
		/// </summary>
		internal const string RevisionTag = "$Revision:   1.24.1.0  $";

		/// <summary>
		///	The connection associated with this transaction.
		/// </summary>
		private SybaseConnection connection;

		/// <summary>
		///	The requested isolation level
		/// </summary>
		private System.Data.IsolationLevel isolationLevel;

		/// <summary>
		///	Saved CloseCount for the originating connection
		/// </summary>
		private int closeCount;

	        /// <summary>
	        /// ADO.NET base-class view of the connection; after Commit, Rollback or Abort it
	        /// returns null.
	        /// </summary>
		internal SybaseTransaction(SybaseConnection connection, System.Data.IsolationLevel isolationLevel) {
			this.connection = connection;
			this.isolationLevel = isolationLevel;
			this.closeCount = connection.CloseCount;
		}

	        protected override System.Data.Common.DbConnection DbConnection {
                    get {
                        return connection;
                    }
                }

                public SybaseConnection Connection {
                    get {
                        return connection;
                    }
                }

            /// <summary>
		/// Returns the isolation level.
		///
		/// <p>Because of how the transaction is implemented, the isolation
		/// level is lost after a commit or rollback operation.	To
		/// guard against this, an exception is thrown if the transaction
		/// has been committed or rolled back.
		/// </summary>
		public override System.Data.IsolationLevel IsolationLevel {
			get {
				// Throws once the transaction has ended or its connection has been closed and
				// reopened, since the stored level would no longer apply.
				CheckTransaction(); // will throw exception if comitted/rolled back
				return (isolationLevel);
			}
		}

		/// <summary>
		///	Commits the database transaction.
		///
		///	<p>An exception is thrown if this transaction has already been
		///	committed or rolled back, or if the connection is closed.
		/// </summary>
		public override void Commit()
		{
			int switch_a = 0;
	
			if (SybaseTrace.EnableTrace > 0) {
				// switch_a is needed later to pair the Exit trace with this Enter.
				switch_a = TraceLogger.TraceEnter("Transaction::Commit", this);
			}

			try {

			// Must run before Session is read: once the transaction has been disposed, connection
			// is null and Session would throw a NullReferenceException.
			CheckTransaction();		
				
			// Locks the session so that this commit does not interleave with other requests on the
			// same connection.
			lock (Session) {
				try {
					Session.Commit();
				} catch (SybaseException ex) {
					// The exception is rethrown after the disconnect check, so a failed server
					// commit reaches the caller.
					connection.CheckForTransientDisconnect(ex);
					throw;
				}
			}
			// Disposing detaches the connection, so later calls fail in CheckTransaction.
			Dispose(true);
		    } finally {
		
			if (SybaseTrace.EnableTrace > 0) {
				TraceLogger.TraceExit("Transaction::Commit", 0, switch_a, this, null);
			}
		    }

	    }

		/// <summary>
		/// Used with an explicitly given session and without CheckTransaction; as in Commit, a
		/// failed server commit is rethrown after the disconnect check.
		/// </summary>
		internal void Commit2 (TdsConnection session) {
			int switch_a = 0;
	
			if (SybaseTrace.EnableTrace > 0) {
				switch_a = TraceLogger.TraceEnter("Transaction::Commit", this);
			}

			try {

			lock(session) {
				try {
					session.Commit();
				} catch (SybaseException ex) {
					connection.CheckForTransientDisconnect(ex);
					// Dispose below is skipped on this path, so the transaction remains attached
					// to its connection.
					throw;
				}
			}
			Dispose(true);
		    } finally {

			if (SybaseTrace.EnableTrace > 0) {
				TraceLogger.TraceExit("Transaction::Commit", 0, switch_a, this, null);
			}
		    }
 
		}

		/// <summary>
		///	Rolls back the transaction from a pending state.
		///
		///	<p>An exception is thrown if this transaction has already been
		///	committed or rolled back, or if the connection is closed.
		/// </summary>
		public override void Rollback()
		{
			int switch_a = 0;
	
			if (SybaseTrace.EnableTrace > 0) {
				switch_a = TraceLogger.TraceEnter("Transaction::Rollback", this);
			}

		    try {
			// No rollback request is sent from here; the work is left to
			// connection.CleanupTransaction, called through Dispose.
			CheckTransaction();
			Dispose(true);
		    } finally {
	
			if (SybaseTrace.EnableTrace > 0) {
				TraceLogger.TraceExit("Transaction::Rollback", 0, switch_a, this, null);
			}
		    }
		}

		/// <summary>
		/// Ends the transaction without the validity check, so it also works after the connection
		/// was closed and reopened; it is traced under the Rollback name.
		/// </summary>
		internal void Abort () {
			int switch_a = 0;
	
			if (SybaseTrace.EnableTrace > 0) {
				switch_a = TraceLogger.TraceEnter("Transaction::Rollback", this);
			}

			try {

			Dispose(true);

		    } finally {

			if (SybaseTrace.EnableTrace > 0) {
				TraceLogger.TraceExit("Transaction::Rollback", 0, switch_a, this, null);
			}
		   }
		}

		/// <summary>
		///	Releases the resources associate with this transaction.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing)
			{
				// Safe to call twice: the second call finds connection null and does nothing.
				if (connection != null)
					 connection.CleanupTransaction();

				// Clearing the reference is what marks the transaction as ended for
				// CheckTransaction.
				connection = null;
			}
		}

		internal TdsConnection Session
		{
			get
			{
				// Throws a NullReferenceException once the transaction has been disposed.
				return connection.Session;
			}
		}


		/// <summary>
		///	Verifies that the transaction is still valid.
		/// </summary>
		private void CheckTransaction () {
			// A different CloseCount means the connection was closed since this transaction began,
			// and the server-side transaction is then gone.
			if (connection == null || closeCount != connection.CloseCount)
				throw Database.Common.ExceptionFactory.CreateTransactionNotActive();
		}
	}
}
