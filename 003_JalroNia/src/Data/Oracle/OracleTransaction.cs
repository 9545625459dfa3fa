using System;
using System.Data;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	/// <summary>
	/// A local transaction of an <see cref="OracleConnection"/>, begun by BeginTransaction.
	/// The session is put in manual commit mode for it; Commit and Rollback end it, after which
	/// Connection is null. Read committed (the default) and serializable are the levels the
	/// server offers.
	/// </summary>
	public sealed class OracleTransaction : DbTransaction
	{
		private OracleConnection m_connection;
		private readonly IsolationLevel m_isolationLevel;

		internal OracleTransaction(OracleConnection connection, IsolationLevel isolationLevel)
		{
			switch (isolationLevel)
			{
				case IsolationLevel.Unspecified:
				case IsolationLevel.ReadCommitted:
					m_isolationLevel = IsolationLevel.ReadCommitted;
					break;
				case IsolationLevel.Serializable:
					m_isolationLevel = IsolationLevel.Serializable;
					break;
				default:
					throw OEM.BadIsolationLevel();
			}
			m_connection = connection;
			Session.StartManualTransactionMode(m_isolationLevel == IsolationLevel.Serializable);
		}

		/// <summary>The connection, or null once the transaction has ended.</summary>
		public new OracleConnection Connection
		{
			get { return m_connection; }
		}

		protected override DbConnection DbConnection
		{
			get { return m_connection; }
		}

		/// <summary>The isolation level.</summary>
		public override IsolationLevel IsolationLevel
		{
			get { return m_isolationLevel; }
		}

		private OracleSession Session
		{
			get
			{
				if (m_connection == null)
					throw CEM.CreateTransactionNotActive();
				return m_connection.Session;
			}
		}

		/// <summary>
		/// Makes the transaction's changes permanent; the session goes back to committing each
		/// statement.
		/// </summary>
		public override void Commit()
		{
			OracleSession session = Session;
			session.CommitTransaction();
			m_connection = null;
			session.StopManualTransactionMode();
		}

		/// <summary>Undoes the transaction's changes; the session goes back to committing each statement.</summary>
		public override void Rollback()
		{
			OracleSession session = Session;
			session.RollbackTransaction();
			m_connection = null;
			session.StopManualTransactionMode();
		}

		/// <summary>Rolls back a transaction that is still open.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && m_connection != null && m_connection.State == ConnectionState.Open)
				Rollback();
			base.Dispose(disposing);
		}
	}
}
