using System;
using System.Collections;
using System.Collections.Generic;

namespace MiviTra.Common
{	class CommonTransactedSessionPool : Hashtable
	{
		/// <summary>
		/// Hashtable keyed by a clone of each enlisted transaction, holding a list of sessions per
		/// transaction. A lookup with the caller's transaction finds the clone's entry, because
		/// Transaction equality treats clones as equal.
		/// </summary>
		internal const string footprint = "$Revision:   1.3  $";
		
		internal CommonTransactedSessionPool(CommonSessionPool pool)
		{
			m_owningPool = pool;
		}

		CommonSessionPool m_owningPool;

		/// <summary>
		/// Returns the most recently put session (LIFO). Returns null when the transaction has no
		/// entry or its list is empty.
		/// </summary>
		internal CommonSession GetTransactedSession(System.Transactions.Transaction transaction)
		{
			CommonSession session = null;

			List<CommonSession> sessions = (List<CommonSession>)this[transaction];

			if (sessions != null)
			{
				// List acts like stack with item at end to pop off.
				// Using internal lock instead of external, users of those pools shouldn't get free reign.
				lock (sessions)
				{
						int last = sessions.Count - 1;

						if (last >= 0)
						{
							session = sessions[last];
							sessions.RemoveAt(last);
						}
				}
			}

			return session;
		}

		/// <summary>
		/// If the transaction has no entry, the session is not stored and stays with the caller.
		/// </summary>
		internal void PutTransactedSession(System.Transactions.Transaction transaction, CommonSession session)
		{
			List<CommonSession> sessions = (List<CommonSession>)this[transaction];

			if (sessions != null)
			{
				// List acts like stack with item at end to pop off.
				// Using internal lock instead of external, users of those pools shouldn't get free reign.
				lock (sessions)
				{
					sessions.Add(session);
				}
			}
		}

		/// <summary>
		/// Repeated calls for the same transaction are no-ops once its entry exists.
		/// </summary>
		internal void TransactionEnlisting(System.Transactions.Transaction transaction)
		{
			{
				List<CommonSession> sessions = (List<CommonSession>)this[transaction];

				if (sessions == null)
				{
					System.Transactions.Transaction cloneTransaction = null;
					try
					{
						// Pools are essentially like slots - fixed positions in arrays;
						// after being located initially, no other lookups for the same
						// transaction are required.

						// Create before adding to transactions, so that they always exist
						sessions = new List<CommonSession>(2);

						// Keeping  two transactions at least alive with the same value.
						// We need some way to verify the particular transaction used for this entry is
						// still live; checking 'Transaction.CURRENT' isn't the requisite.

						// The protocol for removing an entry, due to transaction ending, is:
					// first lock the pool (can't move sessions within a pool and remove it at same time)
						// then lock the sessions (can't add a session to an entry when it's removed, leaks the session.)
						cloneTransaction = transaction.Clone();

						// The below is unsafe, however, because if another thread deletes an entry between
						// my get and my put, I'll put and not be able to find the entry.   So, it's got to be locked with
						// the same mechanism.   Locking the whole pool when it removes
						// and locking entry when it changes are mandatory, locking entry when it looks up shouldn't be mandatory.
						// if I start reading the pool structure from other threads, I won't have to execute this under lock.
						lock (this)
						{
							// Due to racing, between the outside get and now, another thread got the same transaction first.
							if ((List<CommonSession>)this[transaction] == null)
							{
								// The clone becomes the key and is kept alive by the table.
								// Clearing the local stops the finally block from disposing it. If
								// another thread added the entry first, the unused clone is
								// disposed there instead.
								this.Add(cloneTransaction, sessions);

								// If things go OK, the session references remain alive in the transaction,
								cloneTransaction = null;
							}
						}
					}
					finally
					{
						// but if things went wrong,
						if (cloneTransaction != null)
						{
							// we want to clean-up and remove the references we made.
							cloneTransaction.Dispose();
						}
					}

				}
			}
		}

		/// <summary>
		/// The lock order here is sessions, then the pool. The entry is dropped and the passed
		/// transaction disposed once its list becomes empty.
		/// </summary>
		internal void TransactionEnded(System.Transactions.Transaction transaction, CommonSession session)
		{
			List<CommonSession> sessions = (List<CommonSession>)this[transaction];
			int index = -1;

			if (sessions != null)
			{
				lock (sessions)
				{
					index = sessions.IndexOf(session);
					if (index >= 0)
                    {
						sessions.RemoveAt(index);
                    }

					if (sessions.Count <= 0)
					{
						// Remove slot when we're done with it.
						lock (this)
						{
							Remove(transaction);

							transaction.Dispose();
						}
					}
				}
			}
			// Hand-back happens outside both locks, and only for a session that was actually in
			// the list. With no owning pool, the session is closed instead.
			if (index >= 0)
			{
				if (m_owningPool != null)
					m_owningPool.PutSessionInternal(session);
				else
					session.Close();

			}
		}
	}

}
