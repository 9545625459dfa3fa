namespace MiviTra.Common
{
    using System.Threading;
    using Database.Common;
    using System.Transactions;
    using System.Collections.Generic;

    //
    // the reason we do our own connection pooling and not use the ADO.NET connection pool
    // is because we cannot reclaim connections from an ADO.NET pool unless the user calls
    // Close (or Dispose) on their connection objects - for the command with MARS connections
    // we want to keep the session alive even if the user doesn't call Close or Dispose on
    // a particular command associated with the session...instead we will automatically
    // reclaim it from a session pool when the client garbage collects the connection
    //
    internal sealed class CommonSessionPool
    {
        internal const string footprint = "$Revision:   1.9  $";

        private CommonConnectionOptions m_connectionOptions;
        private CommonIdentity m_identity;
        private CommonSessionFactory m_sessionFactory;
        private CommonCounters m_counters;
        private List<CommonSession> m_sessionList;
        private int m_sessionsCreated = 0;
        private CommonTransactedSessionPool m_transactedSessionPool;
        private List<CommonSession> m_inUseList;
        private bool m_waiting = false;

        internal CommonSessionPool(CommonConnectionOptions connectionOptions, CommonIdentity identity, CommonSessionFactory sessionFactory)
        {
            m_connectionOptions = connectionOptions;
            m_identity = identity;
            m_sessionFactory = sessionFactory;
            m_counters = sessionFactory.Counters;
            // MaxPoolSize is used only as the starting capacity of the lists. The lists are not
            // limited to that size.
            m_sessionList = new List<CommonSession>(MaxPoolSize);
            m_transactedSessionPool = new CommonTransactedSessionPool(this);
            m_inUseList = new List<CommonSession>(MaxPoolSize);
        }

        /// <summary>
        /// Dead-owner sessions are reclaimed even when eviction is skipped. Eviction never brings
        /// the pool below MinPoolSize, and a LoadBalanceTimeout of 0 turns it off.
        /// </summary>
        internal int Maintain()
        {
            //  First, reclaim any connections that may have been lost/emancipated
            ReclaimSessionsWithDeadOwners();

            // if load balance timeout is 0, no maintenance
            if (LoadBalanceTimeout == 0)
            {
                return 0;
            }

            // if there are outstanding waits, no maintenance
            if (m_waiting)
            {
                return 0;
            }

            lock (this)
            {
                // while there are more sessions in this pool than
                // the minPoolSize, evict sessions that are doomed or past timeout
                while (m_sessionsCreated > MinPoolSize)
                {
                    CommonSession curSession = null;
                    foreach (CommonSession session in m_sessionList)
                    {
                        if (session.IsDoomed)
                        {
                            curSession = session;
                            break;
                        }
                        else if (session.Lifetime >= LoadBalanceTimeout)
                        {
                            curSession = session;
                            break;
                        }
                    }
                    if (curSession == null)
                    {
                        return 0;
                    }

                    // close the session and remove from the pool
                    m_sessionList.Remove(curSession);
                    m_sessionsCreated--;     // reduce the session count
                    m_counters.PooledConnectionsCounter.Decrement();

                    // Close runs while the pool lock is held.
                    curSession.Close();
                }
            }      // end lock (this)
            return 0;
        }

        internal bool Match(CommonConnectionOptions connectionOptions, CommonIdentity identity)
        {
            // Options are compared by reference. The options cache makes equal connection strings
            // share one object.
            if ((m_connectionOptions == connectionOptions) && (identity == m_identity))
            {
                return true;
            }
            return false;
        }

        internal bool Match(CommonConnectionOptions connectionOptions)
        {
            if (m_connectionOptions == connectionOptions)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Waits in 500 ms steps, and throws only after the total wait reaches the timeout. A
        /// ConnectionTimeout of 0 waits forever. For example, a 15 s timeout gives 30 sleeps before
        /// the exception.
        /// </summary>
        internal CommonSession GetSession(Transaction transaction)
        {
            CommonSession session = null;
            int totalMilliSecondsElapsed = 0;
            int connectionTimeout = ConnectionTimeout * 1000;     // convert to milliseconds
            while (session == null)
            {
                lock (this)
                {
                    m_waiting = false;
                    // check to see if there is a transaction associated with this connection
                    // if so, try to grab a session that is already associated with the transaction
                    if (transaction != null)
                    {
                        // A session already enlisted in this transaction is reused first, so the
                        // transaction keeps working on one connection.
                        session = m_transactedSessionPool.GetTransactedSession(transaction);
                        if (session != null)
                        {
                            m_counters.PooledConnectionsCounter.Decrement();
                        }
                    }

                    if (session == null)
                    {
                        session = PopSession();
                    }

                    if (session == null)
                    {
                        // we couldn't find a session that matched both the provider and transaction
                        // if we haven't reached our max pool size, create a new session
                        if (m_sessionsCreated < MaxPoolSize)
                        {
                            // Opening the session while the pool lock is held keeps
                            // m_sessionsCreated within MaxPoolSize, at the cost of blocking the
                            // pool during the connect.
                            session = m_sessionFactory.OpenNewSession(m_connectionOptions, m_identity);
                            session.SessionPool = this;
                            m_sessionsCreated++;
                        }
                        else
                        {
                            // we need to wait until another session is returned to the pool or the connection TIMEOUT period has expired
                            if ((connectionTimeout > 0) &&
                                (totalMilliSecondsElapsed >= connectionTimeout))
                            {
                                throw CEM.CreateConnectionPoolTimeout();
                            }
                            else
                            {
                                m_waiting = true;
                            }
                        }
                    }

                    if (session != null)
                    {
                        // The pool is the owner until the caller sets the real owner, so the new
                        // session is not reclaimed as emancipated.
                        session.Owner = this;
                        m_inUseList.Add(session);
                    }
                }         // end lock (this)

                // if there was no session, evict emancipated connections,
                // if there were none, sleep before trying again
                if (session == null &&
                    (!ReclaimSessionsWithDeadOwners()))
                {
                    System.Threading.Thread.Sleep(500);
                    totalMilliSecondsElapsed += 500;
                }
            }
            return session;
        }

        // Release a session - add it to its pool or the transacted session pool
        // or close the session
        internal bool PutSession(CommonSession session)
        {
            bool result;
            lock (this)
            {
                m_inUseList.Remove(session);
                result = Put(session);
            }
            if (result)
            {
                m_counters.PooledConnectionsCounter.Increment();
                m_counters.PeakPooledCounter.TakeMaxValueFrom(m_counters.PooledConnectionsCounter);
            }
            return result;
        }

        // Re-pool the session - not an external release session
        internal void PutSessionInternal(CommonSession session)
        {
            bool result;
            lock (this)
            {
                result = Put(session);
            }
            if (result)
            {
                m_counters.PooledConnectionsCounter.Increment();
                m_counters.PeakPooledCounter.TakeMaxValueFrom(m_counters.PooledConnectionsCounter);
            }
        }

        internal CommonTransactedSessionPool TransactedSessions
        {
            get
            {
                return m_transactedSessionPool;
            }
        }

        // Clear is triggered by an end user, so it must clear all connections
        internal void Clear()
        {
            List<CommonSession> clearSessions = new List<CommonSession>();
            lock (this)
            {
                // mark active connections as doomed so they cannot be pooled
                // when they are Closed
                foreach (CommonSession session in m_inUseList)
                {
                    session.IsDoomed = true;
                }

                foreach (CommonSession session in m_sessionList)
                {
                    m_sessionsCreated--;
                    m_counters.PooledConnectionsCounter.Decrement();
                    clearSessions.Add(session);
                }
                m_sessionList.Clear();
            }

            // The sessions are closed outside the lock, so slow disconnects do not block other
            // callers.
            foreach (CommonSession session in clearSessions)
            {
                session.Close();
            }

            ReclaimSessionsWithDeadOwners();
        }

        // Reclaim connections with dead owners - allows connection pooling with MARS
        // When user releases command object without the use of a using statement and
        // this command has a connection alive, we need to reclaim the physical connection,
        // so someone else can use the pooled connection
        private bool ReclaimSessionsWithDeadOwners()
        {
            bool result = false;

            // to keep locking minimal, we don't call PutSessionInternal while holding the lock
            // instead we find an emancipated session under the lock, then call PutSessionInternal
            CommonSession session;
            do
            {
                // find an emancipated session
                session = null;
                lock (this)
                {
                    session = FindEmancipatedSession();
                }

                // process the emancipated session if we found one
                if (session != null)
                {
                    session.Deactivate();
                    PutSessionInternal(session);
                    result = true;
                }
            } while (session != null);
            return result;
        }

        /// <summary>
        /// Must be called with the pool lock held. Monitor.TryEnter skips a session another thread
        /// is using instead of waiting for it. Removing inside the foreach is followed at once by
        /// break, so the enumerator is not used again.
        /// </summary>
        private CommonSession FindEmancipatedSession()
        {
            CommonSession session = null;

            foreach (CommonSession inUseSession in m_inUseList)
            {
                bool isMonitorTaken = false;
                try
                {
                    // skip sessions that are locked by another thread
                    isMonitorTaken = Monitor.TryEnter(inUseSession);
                    if (isMonitorTaken)
                    {
                        // test to see if the owner of the session has been collected
                        if (!inUseSession.IsOwnerAlive)
                        {
                            session = inUseSession;
                            m_inUseList.Remove(inUseSession);
                            break;
                        }
                    }
                }
                finally
                {
                    if (isMonitorTaken)
                    {
                        Monitor.Exit(inUseSession);
                    }
                }
            }
            return session;
        }

        // Returns true if the connection was pooled or false 
        // if the connection could not be pooled because it is doomed
        private bool Put(CommonSession session)
        {
            if (session.EnlistedTransaction != null)
            {
                m_transactedSessionPool.PutTransactedSession(session.EnlistedTransaction, session);
            }
            else
            {
                if (session.IsDoomed)
                {
                    session.Close();
                    m_sessionsCreated--;
                    return false;
                }
                m_sessionList.Add(session);
            }
            session.SessionPool = this;
            return true;
        }

        /// <summary>
        /// Sessions are opened one by one under the lock. If one fails to open, the exception ends
        /// the fill and only the sessions already opened stay in the pool.
        /// </summary>
        internal void Fill()
        {
            lock (this)
            {
                for (int i = 0; i < MinPoolSize; i++)
                {
                    CommonSession session = m_sessionFactory.OpenNewSession(m_connectionOptions, m_identity);
                    m_sessionsCreated++;
                    PutSessionInternal(session);
                }
            }
        }

        /// <summary>
        /// Must be called with the pool lock held. Returns null when no session that is not doomed
        /// is left.
        /// </summary>
        private CommonSession PopSession()
        {
            CommonSession session;
            do
            {
                if (m_sessionList.Count == 0)
                {
                    return null;
                }

                // sessions are taken from the front of the list and returned
                // to its end, so the longest idle session is reused first;
                // doomed sessions are closed and skipped
                session = m_sessionList[0];
                m_sessionList.Remove(session);
                m_counters.PooledConnectionsCounter.Decrement();

                if (!session.IsDoomed)
                {
                    break;
                }
                session.Close();
                m_sessionsCreated--;
            } while (true);

            return session;
        }

        internal int Count
        {
            get
            {
                return m_sessionList.Count;       // not a locked operation - we can change this if needed
            }
        }

        /// <summary>
        /// LoadBalanceTimeout connection option, but in pool to reduce
        /// chaining to the option object
        /// </summary>
        private int LoadBalanceTimeout
        {
            get
            {
                return m_connectionOptions.LoadBalanceTimeout;
            }
        }

        /// <summary>
        /// MaxPoolSize connection option, but in pool to reduce
        /// chaining to the option object
        /// </summary>
        private int MaxPoolSize
        {
            get
            {
                return m_connectionOptions.MaxPoolSize;
            }
        }

        /// <summary>
        /// MinPoolSize connection option, but in pool to reduce
        /// chaining to the option object
        /// </summary>
        private int MinPoolSize
        {
            get
            {
                return m_connectionOptions.MinPoolSize;
            }
        }

        /// <summary>
        /// ConnectionTimeout connection options, but in pool to reduce
        /// chaining to the option object
        /// </summary>
        private int ConnectionTimeout
        {
            get
            {
                return m_connectionOptions.ConnectionTimeout;
            }
        }
    }
}
