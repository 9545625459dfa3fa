using System;
using System.Transactions;

namespace Sybase.Client
{
	/// <summary>
	/// The session's part in a System.Transactions transaction: the server transaction begun at
	/// enlistment is committed or rolled back with the transaction's outcome.
	/// </summary>
	internal sealed class SybaseEnlistment : IEnlistmentNotification
	{
		private readonly TdsConnection m_session;

		internal SybaseEnlistment(TdsConnection session)
		{
			m_session = session;
		}

		/// <summary>
		/// The provider transaction a command runs in; none, the server transaction is the
		/// session's own.
		/// </summary>
		internal SybaseTransaction Current
		{
			get { return null; }
		}

		public void Prepare(PreparingEnlistment preparingEnlistment)
		{
			preparingEnlistment.Prepared();
		}

		public void Commit(Enlistment enlistment)
		{
			lock (m_session)
			{
				m_session.Commit();
			}
			enlistment.Done();
		}

		public void Rollback(Enlistment enlistment)
		{
			lock (m_session)
			{
				m_session.Rollback();
			}
			enlistment.Done();
		}

		public void InDoubt(Enlistment enlistment)
		{
			enlistment.Done();
		}
	}
}
