using System;
using System.Collections;
using Database.Common;

namespace Sybase.Client
{
	/// <summary>
	/// The XA side of one registered connection. A branch runs as the session's server
	/// transaction: Start begins it, End detaches it (TMFAIL marks it for rollback), Prepare
	/// records it as prepared, Commit and Rollback end the server transaction. The server is told
	/// nothing of the xid, so a prepared branch is known only to this controller (Recover lists it
	/// until it is completed), and no branch is ever completed heuristically.
	/// </summary>
	internal sealed class SybaseXaController
	{
		private const int TMJOIN = 0x00200000;
		private const int TMRESUME = 0x08000000;
		private const int TMFAIL = 0x20000000;
		private const int TMONEPHASE = 0x40000000;

		private readonly SybaseConnection m_connection;
		private SybaseXid m_branch;
		private bool m_associated;
		private bool m_failed;
		private bool m_prepared;

		internal SybaseXaController(SybaseConnection connection)
		{
			m_connection = connection;
		}

		/// <summary>
		/// TMJOIN and TMRESUME attach again to the branch in progress; otherwise a new branch
		/// begins, and only one at a time.
		/// </summary>
		internal void Start(SybaseXid xid, int flags)
		{
			if ((flags & (TMJOIN | TMRESUME)) != 0)
			{
				CheckBranch(xid);
				if (m_prepared)
					throw ExceptionFactory.CreateNoParallelTransactions();
			}
			else
			{
				if (m_branch != null)
					throw ExceptionFactory.CreateNoParallelTransactions();
				TdsConnection session = m_connection.Session;
				lock (session)
				{
					session.BeginTransaction();
				}
				m_branch = xid;
				m_failed = false;
				m_prepared = false;
			}
			m_associated = true;
		}

		internal void End(SybaseXid xid, int flags)
		{
			CheckBranch(xid);
			if ((flags & TMFAIL) != 0)
				m_failed = true;
			m_associated = false;
		}

		/// <summary>
		/// A branch marked failed is rolled back instead, and the caller hears of it.
		/// </summary>
		internal void Prepare(SybaseXid xid, int flags)
		{
			CheckIdle(xid);
			if (m_failed)
			{
				Rollback(xid, flags);
				throw ExceptionFactory.CreateTransactionNotActive();
			}
			m_prepared = true;
		}

		/// <summary>
		/// Commits a prepared branch, or an unprepared one with TMONEPHASE.
		/// </summary>
		internal void Commit(SybaseXid xid, int flags)
		{
			CheckIdle(xid);
			if (m_failed)
			{
				Rollback(xid, flags);
				throw ExceptionFactory.CreateTransactionNotActive();
			}
			if (!m_prepared && (flags & TMONEPHASE) == 0)
				throw ExceptionFactory.CreateTransactionNotActive();
			TdsConnection session = m_connection.Session;
			lock (session)
			{
				session.Commit();
			}
			m_branch = null;
		}

		internal void Rollback(SybaseXid xid, int flags)
		{
			CheckIdle(xid);
			m_branch = null;
			TdsConnection session = m_connection.Session;
			lock (session)
			{
				session.Rollback();
			}
		}

		/// <summary>
		/// The prepared branches, at most count of them.
		/// </summary>
		internal ArrayList Recover(int count)
		{
			ArrayList list = new ArrayList();
			if (m_prepared && m_branch != null && count > 0)
				list.Add(m_branch);
			return list;
		}

		/// <summary>
		/// Only a heuristically completed branch can be forgotten, and none is: a known branch is
		/// still in progress, an unknown one is not this controller's.
		/// </summary>
		internal void Forget(SybaseXid xid, int flags)
		{
			CheckBranch(xid);
			throw ExceptionFactory.CreateTransactionNotActive();
		}

		private void CheckIdle(SybaseXid xid)
		{
			CheckBranch(xid);
			if (m_associated)
				throw ExceptionFactory.CreateTransactionNotActive();
		}

		private void CheckBranch(SybaseXid xid)
		{
			if (m_branch == null || xid == null || xid.formatID != m_branch.formatID
				|| !SameBytes(xid.gtrid, m_branch.gtrid) || !SameBytes(xid.bqual, m_branch.bqual))
				throw ExceptionFactory.CreateTransactionNotActive();
		}

		private static bool SameBytes(byte[] a, byte[] b)
		{
			if (a == null || b == null)
				return a == b;
			if (a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++)
				if (a[i] != b[i])
					return false;
			return true;
		}
	}
}
