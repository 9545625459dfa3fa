namespace MiviTra.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Transactions;

    /// <summary>
    /// Object that holds the sessions of this pool belonging to each transaction
    /// scope.
    /// </summary>
    internal class CommonTransactedSessionPool : Hashtable
    {
        /// <summary>
        /// {0}=SourceSafe Footprint,
        /// </summary>
        internal const string footprint = "$Revision:   1.3  $";

        /// <summary>
        /// Sessions that are freed once their transaction ends go back to this pool, or are closed
        /// when it is null.
        /// </summary>
        private CommonSessionPool m_owningPool;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal CommonTransactedSessionPool(CommonSessionPool pool)
            : base()
        {
            this.m_owningPool = pool;
        }

        /// <summary>
        /// Gets the transacted session from the pool that belongs to the given
        /// transaction if present; otherwise, returns null.
        /// </summary>
        internal CommonSession GetTransactedSession(Transaction transaction)
        {
            CommonSession session = null;
            // The Hashtable is read without locking this, which the .NET Framework allows
            // alongside a single writer; all writes are made under lock(this).
            List<CommonSession> list = (List<CommonSession>)this[transaction];
            if (list != null)
            {
                // Each list has its own lock so that different transactions do not block one
                // another.
                lock (list)
                {
                    int count = list.Count - 1;
                    // An empty list gives null, and the caller then has to get a session some
                    // other way.
                    if (count >= 0)
                    {
                        // Takes the most recently returned session, which avoids shifting the
                        // list.
                        session = list[count];
                        list.RemoveAt(count);
                    }
                }
            }

            return session;
        }

        /// <summary>
        /// Puts the session back into the pool if the corresponding transaction
        /// is still current.
        /// </summary>
        internal void PutTransactedSession(Transaction transaction, CommonSession session)
        {
            // If the transaction is still current then put the session back
            // into the pool, otherwise a TransactionEnded event will return the
            // session to the pool (where it will be closed as it will no
            // longer be connected).
            List<CommonSession> list = (List<CommonSession>)this[transaction];
            // With no entry, the transaction has already ended and been removed, so the session is
            // not stored here.
            if (list != null)
            {
                lock (list)
                {
                    list.Add(session);
                }
            }
        }

        /// <summary>
        /// Handles an infrastructure notification that a transaction is starting
        /// to enlist one or more resource managers.
        /// </summary>
        internal void TransactionEnlisting(Transaction transaction)
        {
            // The unlocked lookup skips the clone when the transaction is already registered.
            List<CommonSession> list = (List<CommonSession>)this[transaction];
            if (list == null)
            {
                Transaction cloned = null;

                try
                {
                    // Built before taking the lock so the locked section stays short.
                    list = new List<CommonSession>(2);

                    // The clone is made outside the lock; a racing thread may clone too, and the
                    // loser disposes its copy in the finally below.
                    cloned = transaction.Clone();
                    lock (this)
                    {
                        // Check again in case another thread sneaked in and
                        // added the same transaction as we cloned the
                        // transaction above.
                        if ((List<CommonSession>)this[transaction] == null)
                        {
                            // Add the cloned transaction.  If we don't clone it
                            // the pool will end up with a null entry when the
                            // current transaction is disposed.
                            Add(cloned, list);
                            // Setting the clone to null hands ownership to the table, so the
                            // finally will not dispose it.
                            cloned = null;
                        }
                    }
                }
                finally
                {
                    // Need to dispose the clone if we encountered an exception
                    // or the transaction was already added.
                    if (cloned != null)
                    {
                        // A clone that did not go into the table is disposed so the handle does
                        // not leak.
                        cloned.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Handles a notification that a transaction has ended.
        /// </summary>
        internal void TransactionEnded(Transaction transaction, CommonSession session)
        {
            // This may be called once for each session that was enlisted in the transaction.
            List<CommonSession> list = (List<CommonSession>)this[transaction];
            int index = -1;
            if (list != null)
            {
                lock (list)
                {
                    // A session that is not in the list, for example one still in use, leaves
                    // index at -1, so it is neither returned nor closed here.
                    index = list.IndexOf(session);
                    if (index >= 0)
                    {
                        list.RemoveAt(index);
                    }
                    // This runs even when the session was not found, so a list that is already
                    // empty also clears its transaction entry.
                    if (list.Count <= 0)
                    {
                        // Must remove the transaction since it may otherwise
                        // be reused for other code.  If a transaction is
                        // reused for multiple invocations the
                        // TransactionCompletedEventHandler will be "chained"
                        // and we will end up receiving multiple notifications.
                        lock (this)
                        {
                            // Lock order is list first, then this. TransactionEnlisting takes only
                            // this, so the two never wait on each other in reverse.
                            Remove(transaction);

                            // Now that we've removed this transaction, dispose
                            // of it.
                            transaction.Dispose();
                        }
                    }
                }
            }
            if (index >= 0)
            {
                // If the pool has gone away, close the transacted session.
                // Otherwise, return it to the pool.
                if (m_owningPool != null)
                {
                    // The session goes back to the general pool, where it is closed if it is no
                    // longer connected.
                    m_owningPool.PutSessionInternal(session);
                }
                else
                {
                    // With no owning pool, nothing else would close the session.
                    session.Close();
                }
            }
        }
    }
}
