/*
 * Wraps a local SQL Server transaction in an ADO.NET DbTransaction. The constructor maps the
 * requested IsolationLevel to SQL Server's keyword and starts the transaction through the session,
 * noting the connection's CloseCount at that time. Commit and Rollback first check that the
 * connection is still set and its CloseCount matches, then end by disposing, which detaches the
 * object from its connection; once disposed, any later call throws through VerifyActive.
 */
using System;
using System.Data;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	// ------------------------------------------------------------

	public sealed class SQLServerTransaction : DbTransaction
	{
		internal const string Footprint = "$Revision:   1.8.5.0  $";

		//---------------------------------
		// private fields
		//---------------------------------
		private SQLServerConnection connection;
		private IsolationLevel isolationLevel;
		private int closeCount;

		//---------------------------------
		// internal methods
		//---------------------------------

		internal SQLServerTransaction(SQLServerConnection connection, IsolationLevel level)
		{
			this.connection = connection;
			// This snapshot lets VerifyActive reject the transaction if CloseCount has changed
			// since it began.
			closeCount = connection.CloseCount;

			string iso;

			switch(level)
			{
				case IsolationLevel.Serializable:
					iso = "serializable";
					break;

				case IsolationLevel.RepeatableRead:
					iso = "repeatable read";
					break;

				case IsolationLevel.Snapshot:
					iso = "snapshot";
					break;

				// Unspecified is treated like ReadCommitted; Chaos and any other level fall to the
				// default case and throw.
				case IsolationLevel.Unspecified:
				case IsolationLevel.ReadCommitted:
					iso = "read committed";
					break;

				case IsolationLevel.ReadUncommitted:
					iso = "read uncommitted";
					break;

				default:
					throw SEM.BadIsolationLevel();
			}

			isolationLevel = level;
			Session.StartTransaction(iso);
		}

		protected override DbConnection DbConnection
		{
			get { return connection; }
		}

		//--------------------------
		// public properties
		//--------------------------

		public SQLServerConnection Connection
		{
			get { return connection; }
		}

		public override IsolationLevel IsolationLevel
		{
			get
			{
				VerifyActive();
				return isolationLevel;
			}
		}

		//--------------------------
		// public methods
		//--------------------------

		/// <summary>
		/// Commit a SQLServer transaction
		///
		/// </summary>

		public override void Commit()
		{
			int traceIndent = 0;

			if (CommonTrace.EnableTrace > 0)
				traceIndent = CommonTrace.writeEnter("Transaction::Commit", this);

			try
			{
				VerifyActive();

				var session = Session;
				// Locking the session keeps other calls locked on the same session from
				// interleaving their batches with the commit.
				lock (session)
				{
					try {
						session.CommitTransaction();
					} catch(SQLServerException e) {
						// Server errors go to the connection's error handling rather than leaving
						// this method straight away.
						connection.OnError(e);
					}
				}

				Dispose(true);
			}
			finally
			{
				if (CommonTrace.EnableTrace > 0)
					CommonTrace.writeExit("Transaction::Commit", this, null, traceIndent);
			}
		}

		/// <summary>
		/// Rollback a SQLServer transaction and end it.
		///
		/// </summary>

		public override void Rollback()
		{
			int traceIndent = 0;

			if (CommonTrace.EnableTrace > 0)
				traceIndent = CommonTrace.writeEnter("Transaction::Rollback", this);

			try
			{
				// No rollback is sent here; after the check the transaction is only disposed,
				// which detaches it through ClearTransaction.
				VerifyActive();
				Dispose(true);
			}
			finally
			{
				if (CommonTrace.EnableTrace > 0)
					CommonTrace.writeExit("Transaction::Rollback", this, null, traceIndent);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (connection != null)
					connection.ClearTransaction();

				// With connection null, VerifyActive throws for every later call, and
				// LocalTransaction on the session treats this object as gone.
				connection = null;
			}
		}

		internal SQLServerSession Session
		{
			get { return connection.Session; }
		}

		//--------------------------
		// private methods
		//--------------------------

		/// <summary>
		/// Test that the connection is valid
		///
		/// </summary>

		private void VerifyActive()
		{
			if (connection == null || closeCount != connection.CloseCount)
				throw CEM.CreateTransactionNotActive();
		}
	}

	//------------------------------------------------------------------------------
}
