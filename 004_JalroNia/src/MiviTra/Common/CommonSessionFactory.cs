/*
 * Creates, pools and hands out provider sessions, sharing connection options, performance
 * counters, a list of pools and a maintenance timer across all connections. GetConnectionOptions
 * turns a connection string into one cached options object per string, and GetSession checks
 * licensing, takes the ambient transaction and identity, then takes a session from the matching
 * pool or opens an unpooled one and activates it for its owner. ReleaseSession reverses this: it
 * closes readers, deactivates, and returns the session to its pool, parks it with its unpooled
 * transaction, or closes it. Every ten seconds the timer runs each pool's maintenance under the
 * lock on the pool list.
 */
namespace MiviTra.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Threading;
    using System.Transactions;

    using MiviTra.License;
    using Database.Common;

    /// <summary>
    /// CommonSessionFactory contains generic methods that
    /// relate to connection pooling.  There is an object
    /// of this type for each DbProvider.  Derived classes will override
    /// CreateSession to create the connection that is appropriate for the
    /// particular DbProvider.
    /// </summary>
    internal abstract class CommonSessionFactory
    {
        internal const string footprint = "$Revision:   1.16  $";

        /// <summary>
        /// Guarded by lock(m_sessionPools); this class only ever adds to it.
        /// </summary>
        private List<CommonSessionPool> m_sessionPools;

        // used to expire idle connections
        private Timer m_timer;

        /// <summary>
        /// Keyed by the exact connection string, so strings that differ only in spacing or key
        /// order get separate entries.
        /// </summary>
        private Dictionary<string, CommonConnectionOptions> m_optionsCache;
        private CommonCounters m_counters;

        // set when the provider is unlocked with a server license
        private bool m_serverLicense = false;

        // MetaData Collection Support
        private CommonMetaDataFactory m_metaDataFactory = null;

        // used only for unpooled transactions
        private CommonTransactedSessionPool m_unpooledTransactedSessions;

        protected CommonSessionFactory(CommonCounters counters)
        {
            m_counters = counters;
            m_optionsCache = new Dictionary<string, CommonConnectionOptions>();
            m_sessionPools = new List<CommonSessionPool>();
            // The null pool argument marks the set used by sessions opened with pooling off.
            m_unpooledTransactedSessions = new CommonTransactedSessionPool(null);
            // First fires 10 seconds after construction and then every 10 seconds; the callback
            // runs on a thread-pool thread and can overlap with GetSession.
            m_timer = new Timer(new TimerCallback(this.Maintain), null, TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(10));
        }

        internal CommonSession OpenNewSession(CommonConnectionOptions connectionOptions, CommonIdentity identity)
        {
            // Open runs at once, so a failing connect throws here and no session is returned.
            CommonSession session = CreateSession(connectionOptions, identity);
            session.Open();
            return session;
        }

        internal void ClearAllPools()
        {
            lock (m_sessionPools)
            {
                foreach (CommonSessionPool sessionPool in m_sessionPools)
                {
                    // Each pool dooms its in-use sessions and closes its idle ones.
                    sessionPool.Clear();
                }
            }

            if (CommonTrace.EnableTrace > 0)
            {
                CommonTrace.WriteLine("POOL: ClearAllPools invoked\r\n");
                // ConnectionCount counts only idle pooled sessions and is read after the lock has
                // been released.
                CommonTrace.WriteLine("POOL: Current status: " + m_sessionPools.Count + " pools, " + ConnectionCount + " connections\r\n");
            }
        }

        internal void ClearPool(CommonConnectionOptions connectionOptions)
        {
            lock (m_sessionPools)
            {
                foreach (CommonSessionPool sessionPool in m_sessionPools)
                {
                    // Matches on options alone, so pools for every identity sharing these options
                    // are cleared.
                    if (sessionPool.Match(connectionOptions))
                    {
                        sessionPool.Clear();
                    }
                }
            }

            if (CommonTrace.EnableTrace > 0)
            {
                CommonTrace.WriteLine("POOL: ClearPool invoked for {0}\r\n", connectionOptions.UsersConnectionString(true));
                CommonTrace.WriteLine("POOL: Current status: " + m_sessionPools.Count + " pools, " + ConnectionCount + " connections\r\n");
            }
        }

        internal CommonCounters Counters
        {
            get
            {
                return m_counters;
            }
        }

        internal bool ServerLicense
        {
            get
            {
                return m_serverLicense;
            }
        }

        internal virtual CommonMetaDataFactory GetMetaDataFactory(CommonSession session)
        {
            // Created from the first session that asks and kept for the factory's life.
            if (m_metaDataFactory == null)
            {
                m_metaDataFactory = CreateMetaDataFactory(session);
            }
            return m_metaDataFactory;
        }

        internal CommonTransactedSessionPool UnpooledTransactedSessions
        {
            get
            {
                return m_unpooledTransactedSessions;
            }
        }

        internal CommonConnectionOptions GetConnectionOptions(string connectionString)
        {
            CommonConnectionOptions connectionOptions;
            lock (m_optionsCache)
            {
                if (m_optionsCache.TryGetValue(connectionString, out connectionOptions))
                {
                    return connectionOptions;
                }
            }
            // Parsing runs outside the lock so a slow parse does not hold up other lookups.
            connectionOptions = CreateConnectionOptions(connectionString);
            lock (m_optionsCache)
            {
                // another thread may have cached the options in the meantime
                CommonConnectionOptions opt;
                // If an entry now exists it is returned and the freshly parsed object dropped, so
                // every caller for one string shares the first stored instance; pools compare
                // options with ==, and Add would throw on a duplicate key.
                if (m_optionsCache.TryGetValue(connectionString, out opt))
                {
                    return opt;
                }
                m_optionsCache.Add(connectionString, connectionOptions);
            }
            return connectionOptions;
        }

        internal CommonSession GetSession(Object owningObject, CommonConnectionOptions connectionOptions, bool skipLicCheck)
        {
            // Unlocking is tried only when the caller does not skip the check and the provider is
            // still locked; the result sets ServerLicense.
            if (!skipLicCheck && !LicFile.Unlocked)
            {
                m_serverLicense = LicFile.UnlockProvider(
                    connectionOptions.LicensePath,
                    LicFile.CurrentVersionNumber,
                    ProviderType);
            }

            // check if the license file has a CPU violation
            string cpuCountWarning = null;
            if (LicFile.IsCpuViolation)
            {
                // determine if it is an error or a warning
                LicCpuViolationAction action = LicFile.GetCpuViolationAction(ProviderType);
                // Error throws before any session is taken; Warn keeps the message for later; any
                // other action lets the connection proceed with no message.
                switch (action)
                {
                    case LicCpuViolationAction.Error:
                        throw CEM.CreateCpuCountViolation(
                            LicFile.LicensedCpuCount,
                            LicFile.ActualCpuCount);
                    case LicCpuViolationAction.Warn:
                        cpuCountWarning = System.String.Format(
                            JalroNia.Common.CommonStrings.CPU_COUNT_WARN,
                            LicFile.LicensedCpuCount,
                            LicFile.ActualCpuCount);
                        try
                        {
                            System.Console.Out.WriteLine(cpuCountWarning);
                            System.Console.Error.WriteLine(cpuCountWarning);
                        }
                        catch (System.Exception)
                        {
                            // failing to write the warning to the console is ignored
                        }
                        break;
                }
            }

            // Runs before a pool is chosen or a session opened, so if it throws nothing has been
            // taken.
            connectionOptions.DemandPermission();

            Transaction transaction = null;
            if (connectionOptions.Enlist)
            {
                // Null when there is no ambient transaction; the session is then activated without
                // one.
                transaction = Transaction.Current;
            }

            CommonIdentity identity;
            if (connectionOptions.IntegratedSecurity)
            {
                // The current identity becomes part of the pool match, so it takes part in
                // choosing the pool.
                identity = CommonIdentity.GetCurrentIdentity();
            }
            else
            {
                identity = CommonIdentity.NoIdentity;
            }

            CommonSession session;
            if (connectionOptions.Pooling)
            {
                CommonSessionPool sessionPool = GetMatchedPool(connectionOptions, identity);
                // Reuses a session already enlisted in the transaction when there is one; with the
                // pool at MaxPoolSize it waits in 500 ms steps and throws a pool timeout once
                // ConnectionTimeout is reached.
                session = sessionPool.GetSession(transaction);

                if (CommonTrace.EnableTrace > 0)
                {
                    CommonTrace.WriteLine("POOL: Found a pooled connection\r\n");
                    CommonTrace.WriteLine("POOL: Current status: " + m_sessionPools.Count + " pools, " + ConnectionCount + " connections\r\n");
                }
            }
            else
            {
                session = OpenNewSession(connectionOptions, identity);
            }
            // Locked so setting the owner and activating are atomic with respect to the pool's
            // dead-owner scan, which skips sessions it cannot lock.
            lock (session)
            {
                // The weak reference now points at the caller's connection; once that is collected
                // the pool can reclaim the session.
                session.Owner = owningObject;
                try
                {
                    session.Activate(transaction);
                }
                catch (System.Exception)
                {
                    try
                    {
                        session.IsDoomed = true;
                        // Owner becomes the pool, or null when unpooled, before the session is
                        // handed back.
                        session.Owner = session.SessionPool;
                        if (session.SessionPool != null)
                        {
                            // PutSession closes a doomed session unless it still has an enlisted
                            // transaction.
                            session.SessionPool.PutSession(session);
                        }
                        else
                        {
                            session.Close();
                        }
                    }
                    catch (System.Exception ex2) 
                    {
                        // A cleanup failure is only traced; the bare throw then rethrows the
                        // Activate exception with its stack.
                        CommonTrace.TraceExceptionWithoutRethrow(ex2);
                    }
                    throw;
                }
            }

            // moved down here because it can result in an exception
            // which would break the connection if placed before Activate
            if (cpuCountWarning != null)
            {
                // The message stored in the Warn case reaches the caller as an info message on the
                // activated session.
                session.SendEventInfoMessage(cpuCountWarning);
            }

            return session;
        }

        internal void ReleaseSession(CommonSession session)
        {
            CommonSessionPool sessionPool;
            lock (session)
            {
                // Readers are closed before Deactivate, all under the session lock.
                session.CloseOpenReaders();
                session.Deactivate();
                // Owner now points at the pool, or null when unpooled, so IsOwnerAlive no longer
                // depends on the user's connection.
                session.Owner = session.SessionPool;
            }

            // get our own copy of SessionPool in case Deactivate 
            // clears it out (transacted connection pooling)
            sessionPool = session.SessionPool;
            if (sessionPool != null)
            {
                // PutSession returns false when a doomed session was closed instead of pooled, so
                // the trace only records actual returns.
                if (sessionPool.PutSession(session) &&
                    CommonTrace.EnableTrace > 0)
                {
                    CommonTrace.WriteLine("POOL: Added one connection\r\n");
                    CommonTrace.WriteLine("POOL: Current status: " + m_sessionPools.Count + " pools, " + ConnectionCount + " connections\r\n");
                }
            }
            else
            {
                lock (session)
                {
                    // An unpooled session still in a transaction is kept open in the unpooled set;
                    // the transaction's completion later reports the session to that set.
                    if (session.EnlistedTransaction != null)
                    {
                        m_unpooledTransactedSessions.PutTransactedSession(session.EnlistedTransaction, session);
                    }
                    else
                    {
                        session.Close();
                    }
                }
            }
        }

        // search the pools looking for the one which corresponds to the passed in identity and options
        // or add a new pool
        private CommonSessionPool GetMatchedPool(CommonConnectionOptions connectionOptions, CommonIdentity identity)
        {
            lock (m_sessionPools)
            {
                // search session pools to find the one that matches the connection string and security context
                foreach (CommonSessionPool sessionPool in m_sessionPools)
                {
                    // Options are compared with == and identity with ==, so options obtained from
                    // GetConnectionOptions for the same string land in the same pool.
                    if (sessionPool.Match(connectionOptions, identity))
                    {
                        return sessionPool;
                    }
                }

                // we didn't find a session pool that matched so we need to create a new one
                CommonSessionPool pool = new CommonSessionPool(connectionOptions, identity, this);
                m_sessionPools.Add(pool);
                // The pool is listed before Fill runs, and Fill opens MinPoolSize sessions while
                // the list lock is still held, so other lookups, clears and the timer wait for
                // those connects; an exception from Fill propagates with the pool already listed.
                m_counters.PoolsCounter.Increment();

                // fill this pool with the connections to the minimum minPoolSize
                pool.Fill();
                return pool;
            }
        }

        // reclaim timed out sessions
        private void Maintain(Object state)
        {
            // Holds the list lock across all pools, so maintenance is serialized with pool lookups
            // and clears.
            lock (m_sessionPools)
            {
                foreach (CommonSessionPool sessionPool in m_sessionPools)
                {
                    sessionPool.Maintain();
                }
            }
        }

        private int ConnectionCount
        {
            get
            {
                int count = 0;
                // Sums idle sessions only, since each pool's Count is its idle list, and reads
                // without locking; used only for trace output.
                foreach (CommonSessionPool sessionPool in m_sessionPools)
                {
                    count += sessionPool.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Called by GetConnectionOptions only on a cache miss.
        /// </summary>
        internal abstract CommonConnectionOptions CreateConnectionOptions(string connectionString);
        protected abstract MiviTra.License.LicProviderType ProviderType { get; }
        /// <summary>
        /// Called by GetMetaDataFactory when no metadata factory is cached yet.
        /// </summary>
        internal abstract CommonMetaDataFactory CreateMetaDataFactory(CommonSession session);
        /// <summary>
        /// OpenNewSession calls Open on the returned session.
        /// </summary>
        protected abstract CommonSession CreateSession(CommonConnectionOptions connectionOptions, CommonIdentity identity);
    }
}
