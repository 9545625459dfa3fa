/*
 * Keeps the per-connection state that the session factory and session pools work with: the owning
 * connection held by weak reference, the open data readers, the enlisted system transaction, a
 * doomed flag and the creation time. The factory calls Open after creating a session and Close
 * when discarding it; these wrap the provider-specific Connect and Disconnect and keep the
 * all-connections counter in step. The factory's GetSession calls Activate, and ReleaseSession
 * calls CloseOpenReaders and then Deactivate. Assigning EnlistedTransaction stores a clone,
 * registers it with the right transacted-session set and subscribes to its completion, which later
 * clears it again.
 */
namespace MiviTra.Common
{
    using System.Data;
    using System.Data.Common;
    using System.Transactions;

    /// <summary>
    /// CommonSession holds connection state for both pooled
    /// and nonpooled connections.
    /// </summary>
    internal abstract class CommonSession
    {
        internal const string footprint = "$Revision:   1.29  $";

        /// <summary>
        /// Static, so one instance is shared by all sessions.
        /// </summary>
        static internal readonly StateChangeEventArgs StateChangeClosed =
            new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed);

        static internal readonly StateChangeEventArgs StateChangeOpen =
            new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open);

        private readonly CommonSessionFactory m_sessionFactory;

        /// <summary>
        /// Null for an unpooled session; a pool sets itself here when it creates or re-pools the
        /// session, and TransactedSessions uses it to choose pooled or unpooled transaction
        /// tracking.
        /// </summary>
        private CommonSessionPool m_sessionPool = null;

        private System.DateTime m_startTime;

        /// <summary>
        /// Once set, the pool closes the session instead of putting it back in its idle list,
        /// unless the session still has an enlisted transaction.
        /// </summary>
        private bool m_isDoomed = false;

        /// <summary>
        /// Holds a clone owned by this session, disposed when it is replaced; it is changed under
        /// lock(this) in the setter and in the completion handler.
        /// </summary>
        private System.Transactions.Transaction m_enlistedTransaction = null;

        protected CommonConnectionOptions m_options;

        /// <summary>
        /// True only while Open is inside Connect, exposed to derived classes through IsConnecting.
        /// </summary>
        private bool m_connecting = false;

        /// <summary>
        /// Weak references, so a reader the caller drops can still be collected; dead entries are
        /// only removed by CloseOpenReaders.
        /// </summary>
        private System.Collections.Generic.List<System.WeakReference> m_readerList;

        // set while the open readers are being closed
        private bool m_closingOpenReaders = false;

        // weak reference to the connection owning this session
        private System.WeakReference m_owningObject;

        protected CommonSession(CommonSessionFactory sessionFactory, CommonConnectionOptions options)
        {
            m_sessionFactory = sessionFactory;
            // UTC, so Lifetime is not shifted by local clock changes such as daylight saving.
            m_startTime = System.DateTime.UtcNow;
            m_options = options;
            // Starts with no target, so IsOwnerAlive is false until GetSession assigns Owner.
            m_owningObject = new System.WeakReference(null);
            m_readerList = new System.Collections.Generic.List<System.WeakReference>();
        }

        internal CommonSessionPool SessionPool
        {
            get
            {
                return m_sessionPool;
            }
            set
            {
                m_sessionPool = value;
            }
        }

        internal CommonConnectionOptions Options
        {
            get
            {
                return m_options;
            }
        }

        internal void AddReader(DbDataReader reader)
        {
            System.WeakReference weakReader = new System.WeakReference(reader);
            m_readerList.Add(weakReader);
        }

        internal void RemoveReader(DbDataReader reader)
        {
            foreach (System.WeakReference weakReader in m_readerList)
            {
                // Dead references are skipped but left in the list.
                if (weakReader.IsAlive &&
                    weakReader.Target == reader)
                {
                    // Returning straight after Remove stops the foreach from moving on over a
                    // modified list, which would throw.
                    m_readerList.Remove(weakReader);
                    return;
                }
            }
        }

        internal bool ClosingOpenReaders
        {
            get
            {
                return m_closingOpenReaders;
            }
        }

        internal void CloseOpenReaders()
        {
            // Lets code reached from reader.Close see, through ClosingOpenReaders, that the whole
            // list is being closed.
            m_closingOpenReaders = true;
            try
            {
                // Entry 0 is removed on every pass, even when Close throws or the reader was
                // collected, so the loop always ends with an empty list.
                while (m_readerList.Count > 0)
                {
                    System.WeakReference weakReader = m_readerList[0];
                    if (weakReader.IsAlive)
                    {
                        try
                        {
                            DbDataReader reader = (DbDataReader)weakReader.Target;

                            if (CommonTrace.EnableTrace > 0)
                            {
                                // Tracing is switched off around Close, so the reader's own close
                                // is not traced on this thread.
                                CommonTrace.SuppressTracingForCurrentThread();
                            }
                            reader.Close();
                            if (CommonTrace.EnableTrace > 0)
                            {
                                CommonTrace.ActivateTracingForCurrentThread();
                            }
                        }
                        catch (System.Exception ex) // and continue even when one reader doesn't close
                        {
                            // The failure is traced and swallowed so the remaining readers are
                            // still closed.
                            CommonTrace.TraceExceptionWithoutRethrow(ex);
                        }
                    }
                    m_readerList.RemoveAt(0);
                }
            }
            finally
            {
                // Cleared in finally, so the flag cannot stay set after an exception.
                m_closingOpenReaders = false;
            }
        }

        internal bool IsOwnerAlive
        {
            get
            {
                // False once the owning connection has been collected; the pool uses this to
                // reclaim sessions whose connection was never closed.
                return m_owningObject.IsAlive;
            }
        }

        internal object Owner
        {
            get
            {
                return m_owningObject.Target;
            }
            set
            {
                m_owningObject.Target = value;
            }
        }

        internal System.DateTime StartTime
        {
            get
            {
                return m_startTime;
            }
        }

        internal int Lifetime
        {
            get
            {
                System.TimeSpan lifetime = System.DateTime.UtcNow.Subtract(m_startTime);
                // Whole seconds, truncated: 90.7 seconds gives 90. The pool compares this with
                // LoadBalanceTimeout to evict old idle sessions.
                return (int)lifetime.TotalSeconds;
            }
        }

        internal bool IsDoomed
        {
            get
            {
                return m_isDoomed;
            }
            set
            {
                m_isDoomed = value;
            }
        }

        protected bool IsConnecting
        {
            get
            {
                return m_connecting;
            }
        }

        internal void Close()
        {
            // Decremented before Disconnect, so the count drops even if Disconnect throws.
            m_sessionFactory.Counters.AllConnectionsCounter.Decrement();
            Disconnect();
        }

        internal void Open()
        {
            m_connecting = true;
            try
            {
                Connect();
            }
            finally
            {
                // Cleared in finally; if Connect throws, the exception propagates and the counter
                // below is not incremented.
                m_connecting = false;
            }
            // Reached only after a successful Connect, matching the decrement in Close.
            m_sessionFactory.Counters.AllConnectionsCounter.Increment();
        }

        /// <summary>
        /// Provides the implementation for DbConnection.GetSchema
        /// method.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="collectionName"></param>
        /// <param name="restrictionValues"></param>
        /// <returns></returns>
        internal DataTable GetSchema(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            // The factory builds its metadata factory from the first session that asks and reuses
            // it afterwards.
            CommonMetaDataFactory metaDataFactory = m_sessionFactory.GetMetaDataFactory(this);
            return metaDataFactory.GetSchema(collectionName, restrictionValues, connection, this);
        }

        /// <summary>
        /// HasEnlistedTransaction returns true when 
        /// there is a non-null transaction for this session.
        /// </summary>
        internal bool HasEnlistedTransaction
        {
            get
            {
                return EnlistedTransaction != null;
            }
        }

        // enlist transaction
        internal System.Transactions.Transaction EnlistedTransaction
        {
            get
            {
                return m_enlistedTransaction;
            }
            set
            {
                // Acts only on a change: null to a transaction, or a transaction to null or to one
                // that is not Equal; assigning the same transaction again does nothing.
                if ((null == m_enlistedTransaction && null != value) ||
                    (null != m_enlistedTransaction && !m_enlistedTransaction.Equals(value)))
                {
                    System.Transactions.Transaction clonedTransaction = null;

                    // the previously enlisted transaction, disposed once it has been replaced
                    System.Transactions.Transaction removeTransaction = null;
                    try
                    {
                        // The clone is made outside the lock, and the session owns it rather than
                        // the caller's object.
                        if (null != value)
                        {
                            // the clone is disposed after the lock if it was not stored
                            clonedTransaction = value.Clone();
                        }

                        // must lock the connection
                        lock (this)
                        {
                            // The swap runs under the same lock as the completion handler;
                            // clonedTransaction is nulled once stored so the finally block does
                            // not dispose it.
                            removeTransaction = m_enlistedTransaction;
                            m_enlistedTransaction = clonedTransaction;
                            // From here value is the stored clone, so the notification and
                            // subscription below use the clone.
                            value = clonedTransaction;
                            clonedTransaction = null;
                        }
                    }
                    finally
                    {
                        // The replaced transaction is disposed outside the lock.
                        if (null != removeTransaction)
                        {
                            removeTransaction.Dispose();
                        }
                        // Non-null only when the clone was made but the lock block did not
                        // complete.
                        if (null != clonedTransaction)
                        {
                            clonedTransaction.Dispose();
                        }
                    }

                    // the transacted session pool is notified outside the lock
                    if (null != value)
                    {
                        // Skipped when clearing to null. Example: enlisting transaction T stores
                        // clone C, tells the transacted set that C is enlisting, and subscribes to
                        // C's completion.
                        TransactedSessions.TransactionEnlisting(value);
                        value.TransactionCompleted += new TransactionCompletedEventHandler(TransactionCompletedEvent);
                    }
                }
            }
        }

        private void TransactionCompletedEvent(object sender, TransactionEventArgs e)
        {
            // Same lock as the setter, so a completion cannot interleave with a swap.
            lock (this)
            {
                if (CommonTrace.EnableTrace > 0)
                {
                    CommonTrace.WriteLine("Recieved transaction completed event");
                }

                System.Transactions.Transaction transaction = e.Transaction;
                // Cleared only if it is still the current enlistment; completion of an earlier
                // transaction leaves a newer one in place.
                if (null != m_enlistedTransaction && m_enlistedTransaction.Equals(transaction))
                {
                    m_enlistedTransaction = null;
                }

                // give the derived session an opportunity to cleanup
                TransactionCompleted(transaction);

                // Runs even when the transaction no longer matched, so the transacted set can
                // release the session for that transaction.
                TransactedSessions.TransactionEnded(transaction, this);
            }
        }

        private CommonTransactedSessionPool TransactedSessions
        {
            get
            {
                CommonTransactedSessionPool transactedSessions;

                // The session reports to the same set it was parked in: its pool's when pooled,
                // the factory-wide unpooled set otherwise.
                if (m_sessionPool != null)
                {
                    transactedSessions = m_sessionPool.TransactedSessions;
                }
                else
                {
                    transactedSessions = m_sessionFactory.UnpooledTransactedSessions;
                }

                return transactedSessions;
            }
        }

        /// <summary>
        /// Empty by default; called under lock(this) after the enlistment has been cleared.
        /// </summary>
        protected virtual void TransactionCompleted(Transaction transaction)
        {
        }

        // connection methods that are DbProvider specific
        protected abstract void Connect();
        /// <summary>
        /// Called by the factory's GetSession under lock(session) with the ambient transaction or
        /// null; if it throws, the session is doomed and returned to its pool or closed.
        /// </summary>
        internal abstract void Activate(System.Transactions.Transaction transaction);
        /// <summary>
        /// Called by ReleaseSession after open readers are closed, and by the pool before
        /// re-pooling a session whose owner was collected.
        /// </summary>
        internal abstract void Deactivate();
        protected abstract void Disconnect();
        internal abstract string ServerVersion { get; }
        internal abstract string ServerVersionNormalized { get; }
        internal abstract void SendEventInfoMessage(string message);
    }
}
