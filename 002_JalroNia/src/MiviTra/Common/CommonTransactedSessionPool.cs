namespace MiviTra.Common
{
    using System;
    using System.Collections.Generic;
    using System.Transactions;

    /// <summary>
    /// Maps each cloned Transaction to the list of sessions enlisted in it that are currently idle.
    /// </summary>
    class CommonTransactedSessionPool : System.Collections.Hashtable
    {
        internal const String footprint = "$Revision:   1.3  $";
        /// <summary>
        /// This may be null. Ended sessions are then closed instead of returned.
        /// </summary>
        private CommonSessionPool m_owningPool;

        //---------------------------------------------------------------------
        internal CommonTransactedSessionPool(CommonSessionPool pool)
        {
            m_owningPool = pool;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Returns a session pooled for the passed transaction
        /// </summary>
        /// <param name="transaction">The transaction within which to look for a
        /// session.</param>
        /// <returns>A session enlisted with the transaction or null if the
        /// transaction has no associated sessions.</returns>
        internal CommonSession GetTransactedSession(Transaction transaction)
        {
            CommonSession result = null;
            // The lookup is done without locking the table. Hashtable allows one writer with many
            // readers, and writers here hold lock(this).
            List<CommonSession> SessionList = (List<CommonSession>)this[transaction];

            if (SessionList != null)
            {
                // The last pushed session is taken first (LIFO). Null means there is none for this
                // transaction.
                int back;
                lock (SessionList)
                {
                    back = SessionList.Count - 1;

                    if (back >= 0)
                    {
                        result = SessionList[back];
                        SessionList.RemoveAt(back);
                    }
                }
            }

            return result;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Places a session in the list of sessions a ssociated with the passed
        /// transaction.
        /// </summary>
        /// <param name="transaction">The transaction with which to associate the
        /// session.</param>
        /// <param name="session">The session being placed in the pool.</param>
        internal void PutTransactedSession(Transaction transaction, CommonSession session)
        {
            List<CommonSession> SessionList = (List<CommonSession>) this[transaction];

            // When the transaction has no list, the session is silently not pooled.
            // TransactionEnlisting must have run first.
            if (SessionList != null)
            {
                lock (SessionList)
                {
                    SessionList.Add(session);
                }
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Called when a session is enlisted in a transaction.
        /// This method does not place the provided session into a pool.
        /// </summary>
        /// <param name="transaction">The transaction being enlisted.</param>
        internal void TransactionEnlisting(Transaction transaction)
        {
            List<CommonSession> SessionList = (List<CommonSession>) this[transaction];

            // The presence of this transaction in the hashlist means
            // that one or more current connections in the pool are enlisted
            // to the transaction.  If it is not present we construct an 
            // Arraylist as a placeholder for the values we'll put into
            // the pool as connections are closed.

            if (SessionList == null)
            {
                Transaction cloneTransaction = null;
                // A capacity of 2 is enough for the usual one or two sessions per transaction.
                SessionList = new List<CommonSession>(2);
                
                try
                {
                    // Clone the transaction for the pool so that it can be disposed 
                    // properly.  We must not dispose the original transaction i.e.
                    // the one represented as Transaction.Current at the time the 
                    // connection is enlisted, since we did not create it and it 
                    // may be unexpected to have the user's object disposed.

                    cloneTransaction = transaction.Clone();

                    // It is entirely possible that the mapping of a transaction to 
                    // its pool (containing connections open for that transaction) 
                    // could be initiated as a result of enlisting a connection in the
                    // transaction or initiated as part of TransactionEnded logic.  It is
                    // imperative to ensure that only one pool is mapped to 
                    // the transaction i.e. - avoid a scenario where two threads compete 
                    // to map the same transaction to different sessionLists and end up
                    // one overwriting the other.  If that were to happen then one of 
                    // the two transactional sessionLists would never get TransactionEnded 
                    // called - so it would never be freed.
                    //
                    // The method used to avoid this situation is as follows:
                    //    1) Lock the entire transaction Hashtable prior to checking for an 
                    //       existing sessionList associated with that transaction.
                    //    2) If no sessionList exists then add the new sessionList to the
                    //       mapping.
                    lock (this)
                    {
                        // This repeats the check under the table lock, because another thread may
                        // have mapped the transaction since the unlocked read.
                        if ((List<CommonSession>)this[transaction] == null)
                        {
                            this.Add(cloneTransaction, SessionList);
                            // Clearing the clone hands ownership to the table, so finally will not
                            // dispose it.
                            cloneTransaction = null;
                        }
                    }
                }
                finally
                {
                    // If cloneTransaction is not null then it is not going to be used
                    // for anything - so dispose it here to avoid garbage collection
                    // scenarios that leave the transaction's root in the enlisted state.
                    if (cloneTransaction != null)
                    {
                        cloneTransaction.Dispose();
                    }
                }
            }

        }

        // ------------------------------------------------------------
        /// <summary>
        /// Called when a transaction is ended. If the provided session is a member
        /// of the transaction's session list it is returned to the owning pool,
        /// or closed when there is no owning pool.
        /// </summary>
        /// <param name="transaction">The transaction which is being ended.</param>
        /// <param name="session">A session enlisted in the transaction</param>
        internal void TransactionEnded(Transaction transaction, CommonSession session)
        {

            List<CommonSession> SessionList = (List<CommonSession>)this[transaction];
            int sessionIndex = -1;

            if (SessionList != null)
            {
                lock (SessionList)
                {
                    // A session that is not in the list is in use. It is neither removed nor
                    // returned to the pool.
                    sessionIndex = SessionList.IndexOf(session);

                    if (sessionIndex >= 0)
                    {
                        SessionList.RemoveAt(sessionIndex);
                    }

                    if (SessionList.Count <= 0)
                    {
                        // We lock the node, because a node can only be used for 1 transaction
                        // at a time, so if we get a TransactionEnded and we find we are done
                        // with our node, we need to place the node back into the pool
                        // and remove the Delegate callback, otherwise we will leak memory.
                        // Locking the node, will prevent a race condition in this situation.
                        lock (this)
                        {
                            // The key removed is the clone stored at enlistment. Transaction
                            // equality matches it to the passed transaction. Only the passed
                            // instance is disposed here, so the stored clone is never disposed by
                            // this method.
                            Remove(transaction);

                            // we just removed our last connection 
                            // so this transaction just ended
                            transaction.Dispose();
                        }
                    }
                }
            }

            // Only a session found idle in the list is handed back or closed, and this runs
            // outside all locks.
            if (sessionIndex >= 0)
            {
                if (m_owningPool != null)
                {
                    m_owningPool.PutSessionInternal(session);
                }
                else
                {
                    session.Close();
                }
            }
        }
    }
}
