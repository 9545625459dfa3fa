using System;
using System.Data;

namespace MiviTra.Common
{
	internal abstract class CommonTransactionImpl
	{
		#region CONSTANTS

		internal const string footprint = "$Revision:   1.4  $";

		#endregion CONSTANTS

		#region TYPES

		#endregion TYPES
   
		#region PRIVATE AND PROTECTED MEMBERS

		protected CommonConnectionImpl m_connectionImpl = null;
		protected System.Data.IsolationLevel m_level;
		protected bool m_fActive                        = true;
		protected bool m_disposed;

		// must be overridden in the derived class.
		abstract protected void doCommit();

		// must be overridden in the derived class.
		abstract protected void doRollback();

		// the provider's transaction object, which a command of the connection is given.
		abstract internal IDbTransaction DbTransaction { get; }

		#endregion PRIVATE AND PROTECTED MEMBERS

		#region CONSTRUCTION

		// construction
		internal CommonTransactionImpl(
			CommonConnectionImpl connectionImpl,
			System.Data.IsolationLevel level)
		{
			m_connectionImpl = connectionImpl;
			m_level          = level;
		}

		#endregion CONSTRUCTION

		#region CONVERTORS

		#endregion CONVERTORS

		#region INDEXERS

		#endregion INDEXERS

		#region ACCESSORS

		internal CommonConnectionImpl ConnectionImpl
		{get{checkDisposed(); return m_connectionImpl;}}

		internal IsolationLevel IsolationLevel
		{
			get
			{
				// A null connection with m_disposed still false means Commit or Rollback already
				// ran; that case reports a zombied transaction rather than a disposed one.
				if(m_connectionImpl == null)
					throw CEM.create(CEMR.TRANSACTION_ZOMBIED);

				checkDisposed();
				return m_level;
			}
		}


		#endregion ACCESSORS

		#region PUBLIC METHODS

		internal void Commit()
		{
			int index = 0;
			if (CommonTrace.EnableTrace > 0) index = CommonTrace.writeEnter
				("Transaction::Commit", this);

			// Disposed is checked before active, so a disposed transaction reports disposal, not
			// inactivity.
			checkState();

			// Commit and the unlink from the connection happen as one step under the connection
			// lock, so the connection never points at a finished transaction.
			lock(m_connectionImpl)
			{
				doCommit();
				// unlink from connection
				m_connectionImpl.TransactionImpl = null;
			}
			// Cleared outside the lock: a throwing doCommit leaves the transaction active and
			// still linked, so Rollback or Dispose can follow.
			m_fActive = false;
			m_connectionImpl = null;
			if (CommonTrace.EnableTrace > 0)
				CommonTrace.writeExit("Transaction::Commit", this, null,
				index);
		}
    
		internal void Rollback()
		{
			int index = 0;
			if (CommonTrace.EnableTrace > 0) index = CommonTrace.writeEnter
				("Transaction::Rollback", this);

			checkState();

			lock(m_connectionImpl)
			{
				doRollback();
				// unlink from connection
				m_connectionImpl.TransactionImpl = null;
			}
			m_fActive = false;
			m_connectionImpl = null;
			if (CommonTrace.EnableTrace > 0)
				CommonTrace.writeExit("Transaction::Rollback", this, null,
				index);
		}

		internal void Dispose()
		{
			int index = 0;
			if (CommonTrace.EnableTrace > 0) index = CommonTrace.writeEnter
				("Transaction::Dispose", this);

			// Dispose locks on the connection when one is still linked; after Commit, Rollback or
			// an earlier Dispose (which null it) it runs without the lock.
			CommonConnectionImpl connectionImpl = m_connectionImpl;
			if (connectionImpl == null)
				Dispose(true);
			else
				lock(connectionImpl)
				{
					Dispose(true);
				}
			GC.SuppressFinalize(this);
			if (CommonTrace.EnableTrace > 0)
				CommonTrace.writeExit("Transaction::Dispose", this, null,
				index);
		}

		// sub-class can override.
		virtual protected void Dispose(bool disposing)
		{
			// The flag makes repeated calls do nothing once the first has run.
			if (!m_disposed)
			{
				if (disposing)
				{   
					// An active transaction is rolled back on dispose.
					if (m_fActive)
					{
						// Like Rollback, this path clears the connection's TransactionImpl link.
						doRollback();
						m_connectionImpl.TransactionImpl = null;
						m_fActive = false;
					}

					// unlink from connection now
					m_connectionImpl = null;
				}
				m_disposed = true;
			}
		}

		#endregion PUBLIC METHODS

		#region STATIC METHODS

		#endregion STATIC METHODS

		#region FILE PRIVATE AND PROTECTED METHODS

		protected void checkState()
		{
			checkDisposed();
			checkActive();
		}

		protected void checkDisposed()
		{
			if (m_disposed)
				throw CEM.createDisposedException(ToString());
		}

		protected void checkActive()
		{
			// if txn is not active, throw an exception
			if (!m_fActive)
				throw CEM.create(CEMR.TXN_NOT_ACTIVE);
		}

		#endregion FILE PRIVATE AND PROTECTED METHODS
	}
}
