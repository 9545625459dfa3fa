/*
 * Serves as the entry point to pooling: parses and caches connection-string options, keeps one
 * pool per options and identity, hands out connections and takes them back. A timer prunes every
 * pool every 10 seconds. Each GetConnectionForOwner call runs the license and CPU-count checks,
 * then takes a pooled connection or opens an unpooled one, and enlists it in the ambient
 * transaction when that option is on. An unpooled connection that is still enlisted when returned
 * is parked in a manager-level EnlistmentPool. Subclasses supply connection creation, options
 * objects, the schema provider and the license type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Transactions;
using Database.Common;

namespace MiviTra.Common
{
    internal abstract class ConnectionPoolManager
    {
        internal const string SourceRevision = "$Revision:   1.26.2.0  $";
        /// <summary>
        /// Guarded by lock(this.pools).
        /// </summary>
        private List<ConnectionPool> pools;
        /// <summary>
        /// Kept in a field for the manager's lifetime. The first prune fires 10 s after
        /// construction, then every 10 s.
        /// </summary>
        private Timer pruneTimer;
        /// <summary>
        /// Keyed by the exact connection string. The same string always yields the same instance,
        /// which the reference comparisons in ConnectionPool.Matches and MatchesOptions rely on.
        /// </summary>
        private Dictionary<string, ConnectionStringOptions> optionsCache;
        private CommonCounters counters;
        private bool isLicensed;
        private SchemaReader schemaReader;
        /// <summary>
        /// Created with no pool, for connections that have none.
        /// </summary>
        private EnlistmentPool transactionConnections;
        /// <summary>
        /// Static, so connection IDs are shared across all managers. ClearAllPools resets it.
        /// </summary>
        private static volatile int connectionCounter;

        protected abstract PooledConnection CreateConnection(ConnectionStringOptions options, CommonIdentity userKey, int connectionId);

        internal abstract ConnectionStringOptions CreateOptions();

        internal abstract SchemaReader CreateSchemaProvider(PooledConnection connection);

        protected abstract MiviTra.License.LicProviderType GetLicenseType();

        protected ConnectionPoolManager(CommonCounters counters)
        {
            this.counters = counters;
            this.optionsCache = new Dictionary<string, ConnectionStringOptions>();
            this.pools = new List<ConnectionPool>();
            this.transactionConnections = new EnlistmentPool(null);
            this.pruneTimer = new Timer(new TimerCallback(this.PrunePools), null, TimeSpan.FromSeconds(10.0), TimeSpan.FromSeconds(10.0));
        }

        /// <summary>
        /// Takes the next ID from the shared counter (7 becomes 8), then opens the connection with
        /// Activate. If Activate throws, the connection is not returned.
        /// </summary>
        internal PooledConnection OpenNewConnection(ConnectionStringOptions options, CommonIdentity userKey)
        {
            PooledConnection connection = this.CreateConnection(options, userKey, connectionCounter = connectionCounter + 1);
            connection.Activate();
            return connection;
        }

        internal virtual ConnectionPool CreatePool(ConnectionStringOptions options, CommonIdentity userKey)
        {
            ConnectionPool result;
            // A pool ordered by the configured behavior is used when workaround value 1 is set or
            // reauthentication is off. Otherwise ContextMatchingConnectionPool is used and the behavior setting
            // is ignored.
            if (options.GetCommonWorkArounds() == 1 || !options.GetReauthenticationEnabled())
            {
                switch (options.GetConnectionPoolBehavior())
                {
                    // Fifo and LeastRecentlyUsed share one pool type, and Lifo and
                    // MostRecentlyUsed share another.
                    case CommonConnectionPoolBehavior.Fifo:
                    case CommonConnectionPoolBehavior.LeastRecentlyUsed:
                        result = new AppendInsertion(options, userKey, this);
                        break;
                    case CommonConnectionPoolBehavior.Lifo:
                    case CommonConnectionPoolBehavior.MostRecentlyUsed:
                        result = new PrependInsertion(options, userKey, this);
                        break;
                    case CommonConnectionPoolBehavior.MostFrequentlyUsed:
                        result = new DescendingInsertion(options, userKey, this);
                        break;
                    case CommonConnectionPoolBehavior.LeastFrequentlyUsed:
                        result = new AscendingInsertion(options, userKey, this);
                        break;
                    default:
                        result = null;
                        break;
                }
            }
            else
            {
                result = new ContextMatchingConnectionPool(options, userKey, this);
            }
            // The tag comes from GetPoolIdentity, which returns null unless a subclass overrides
            // it.
            result.poolTag = this.GetPoolIdentity(options);
            return result;
        }

        internal virtual object GetPoolIdentity(ConnectionStringOptions options)
        {
            return null;
        }

        /// <summary>
        /// Resets the connection ID counter so IDs start over. Pools stay in the list and are only
        /// emptied. The trace reads pools.Count and CountAllConnections after the lock is released.
        /// </summary>
        internal void ClearAllPools()
        {
            ConnectionPoolManager.connectionCounter = 0;
            lock (this.pools)
            {
                foreach (ConnectionPool pool in this.pools)
                {
                    pool.ClearPool();
                }
            }
            if (TraceLogger.Level > 0)
            {
                TraceLogger.WriteTrace( "POOL: ClearAllPools invoked\r\n", new object[0] );
                TraceLogger.WriteTrace( "POOL: Current status: " + this.pools.Count + " pools, " + this.CountAllConnections() + " connections\r\n", new object[0] );
            }
        }

        /// <summary>
        /// Because options match by reference, this clears every pool built from that cached
        /// options instance, across all identities.
        /// </summary>
        internal void ClearPool(ConnectionStringOptions options)
        {
            lock (this.pools)
            {
                foreach (ConnectionPool pool in this.pools)
                {
                    if (pool.MatchesOptions(options))
                    {
                        pool.ClearPool();
                    }
                }
            }
            if (TraceLogger.Level > 0)
            {
                TraceLogger.WriteTrace( "POOL: ClearPool invoked for {0}\r\n", new object[]
                {
                    options.GetConnectionString(true)
                } );
                TraceLogger.WriteTrace( "POOL: Current status: " + this.pools.Count + " pools, " + this.CountAllConnections() + " connections\r\n", new object[0] );
            }
        }

        internal CommonCounters GetCounters()
        {
            return this.counters;
        }

        internal bool IsLicensed()
        {
            return this.isLicensed;
        }

        internal EnlistmentPool GetTransactionConnections()
        {
            return this.transactionConnections;
        }

        /// <summary>
        /// The provider is created from the first connection that asks and then reused for all
        /// later connections.
        /// </summary>
        internal virtual SchemaReader GetSchemaProvider(PooledConnection connection)
        {
            if (this.schemaReader == null)
            {
                this.schemaReader = this.CreateSchemaProvider(connection);
            }
            return this.schemaReader;
        }

        /// <summary>
        /// The first thread to see a connection string inserts an unparsed options object and
        /// enters its monitor before leaving the cache lock. Parsing then happens outside the cache
        /// lock. A thread that finds the options still unparsed waits on that monitor, then
        /// rethrows whatever GetParseException returns. If the monitor were entered after leaving
        /// the cache lock, such a thread could pass through before parsing began. On failure the
        /// entry is removed, so a later call parses again.
        /// </summary>
        internal ConnectionStringOptions GetPoolOptions(string connectionString)
        {
            ConnectionStringOptions options;
            bool isNew = false;
            lock (this.optionsCache)
            {
                if (!this.optionsCache.TryGetValue(connectionString, out options))
                {
                    options = this.CreateOptions();
                    this.optionsCache.Add(connectionString, options);
                    Monitor.Enter(options);
                    isNew = true;
                }
            }
            if (isNew)
            {
                try
                {
                    options.ParseConnectionString(connectionString);
                }
                catch (Exception e)
                {
                    lock (this.optionsCache)
                    {
                        this.optionsCache.Remove(connectionString);
                    }
                    throw e;
                }
                finally
                {
                    Monitor.Exit(options);
                }
            }
            else if (!options.GetIsParsed())
            {
                Monitor.Enter(options);
                Monitor.Exit(options);
                if (options.GetParseException() != null)
                {
                    throw options.GetParseException();
                }
            }
            return options;
        }

        internal PooledConnection GetConnection(object owner, ConnectionStringOptions options, bool isInternal)
        {
            return this.GetConnectionForOwner(owner, options, isInternal, null);
        }

        internal PooledConnection GetConnectionForOwner(object owner, ConnectionStringOptions options, bool isInternal, CloneableRecord stateRecord)
        {
            // isInternal skips the license check. Otherwise validation runs until LicenseManager
            // reports it done.
            if (!isInternal && !License.LicenseManager.IsLicenseValidated())
            {
                this.isLicensed = License.LicenseManager.ValidateLicense(options.GetLicensePath(), License.LicenseManager.GetProductId(), this.GetLicenseType());
            }
            string text = null;
            if (License.LicenseManager.IsCpuCountRestricted())
            {
                switch (License.LicenseManager.CheckCpuCount(this.GetLicenseType()))
                {
                    case License.LicCpuViolationAction.Error:
                        throw ExceptionFactory.CreateCpuCountViolation(License.LicenseManager.GetCpuCount(), License.LicenseManager.GetLicensedCpuCount());
                    case License.LicCpuViolationAction.Warn:
                        // A warning goes to both console streams. A failure to write is rethrown
                        // only when it is fatal.
                        text = string.Format(CultureInfo.InvariantCulture, JalroNia.Common.CommonStrings.CPU_COUNT_WARN, new object[]
                        {
                            License.LicenseManager.GetCpuCount(),
                            License.LicenseManager.GetLicensedCpuCount()
                        });
                        try
                        {
                            Console.Out.WriteLine(text);
                            Console.Error.WriteLine(text);
                        }
                        catch (Exception e)
                        {
                            if (!ExceptionFactory.IsNotFatal(e))
                            {
                                throw;
                            }
                        }
                        break;
                }
            }
            options.DemandPermission();
            Transaction transaction = null;
            if (options.GetEnlist())
            {
                transaction = Transaction.Current;
            }
            // With the legacy option set, each current identity gets its own pool. Otherwise all
            // callers share NoIdentity and one pool per options.
            CommonIdentity userKey = options.GetLegacyMaxNumberOfPools() ? CommonIdentity.GetCurrentIdentity() : CommonIdentity.NoIdentity;
            PooledConnection connection;
            if (options.GetPooling())
            {
                ConnectionPool pool = this.FindOrCreatePool(options, userKey);
                connection = pool.AcquireConnection(transaction, stateRecord);
                if (TraceLogger.Level > 0)
                {
                    TraceLogger.WriteTrace( "POOL: Found a pooled connection\r\n", new object[0] );
                    TraceLogger.WriteTrace( "POOL: Current status: " + this.pools.Count + " pools, " + this.CountAllConnections() + " connections\r\n", new object[0] );
                }
            }
            else
            {
                connection = this.OpenNewConnection(options, userKey);
            }
            // Locking the connection keeps FindAbandonedConnection, which uses TryEnter, from
            // reclaiming it while its owner changes from the pool to the caller.
            lock (connection)
            {
                connection.SetOwner(owner);
                try
                {
                    connection.EnlistTransaction(transaction);
                }
                catch (Exception)
                {
                    // If enlistment fails, the connection is marked pending removal and its owner
                    // reset to the pool. The pool's StoreConnection then destroys it unless it is
                    // enlisted; an unpooled connection is destroyed directly. A non-fatal failure
                    // in this cleanup is only traced, and the enlistment exception is rethrown in
                    // either case.
                    try
                    {
                        connection.SetPendingRemoval(true);
                        connection.SetOwner(connection.GetPool());
                        if (connection.GetPool() != null)
                        {
                            connection.GetPool().ReturnConnection(connection);
                        }
                        else
                        {
                            connection.Destroy();
                        }
                    }
                    catch (Exception e2)
                    {
                        if (!ExceptionFactory.IsNotFatal(e2))
                        {
                            throw;
                        }
                        TraceLogger.TraceError(e2);
                    }
                    throw;
                }
            }
            // text is non-null only after a CPU-count warning. SwitchDatabase is the slot that hands
            // a message to the connection's owner (CommonSessionFactory.GetSession sends the same
            // warning, at the same point, to SendEventInfoMessage); it comes after the enlistment,
            // where an exception can no longer break the connection.
            if (text != null)
            {
                connection.SwitchDatabase(text);
            }
            return connection;
        }

        /// <summary>
        /// Under the connection lock, open readers are closed, the session is reset and the owner
        /// is set back to the pool, so a connection already returned does not look abandoned. The
        /// trace runs only when the pool actually stored it.
        /// </summary>
        internal void ReturnConnection(PooledConnection connection)
        {
            lock (connection)
            {
                connection.CloseTrackedReaders();
                connection.ResetForReuse();
                connection.SetOwner(connection.GetPool());
            }
            ConnectionPool pool = connection.GetPool();
            if (pool != null)
            {
                if (pool.ReturnConnection(connection) && TraceLogger.Level > 0)
                {
                    TraceLogger.WriteTrace( "POOL: Added one connection\r\n", new object[0] );
                    TraceLogger.WriteTrace( "POOL: Current status: " + this.pools.Count + " pools, " + this.CountAllConnections() + " connections\r\n", new object[0] );
                }
            }
            else
            {
                // An unpooled connection still enlisted waits in the manager's EnlistmentPool
                // until its transaction completes; otherwise it is closed.
                lock (connection)
                {
                    if (connection.GetTransaction() != null)
                    {
                        this.transactionConnections.AddEnlistment(connection.GetTransaction(), connection);
                    }
                    else
                    {
                        connection.Destroy();
                    }
                }
            }
        }

        /// <summary>
        /// A linear search under the pools lock. A new pool is added and counted, then opens its
        /// minimum connections while the lock is still held, so other threads asking for any pool
        /// wait meanwhile.
        /// </summary>
        private ConnectionPool FindOrCreatePool(ConnectionStringOptions options, CommonIdentity userKey)
        {
            lock (this.pools)
            {
                foreach (ConnectionPool pool in this.pools)
                {
                    if (pool.Matches(options, userKey))
                    {
                        return pool;
                    }
                }
                ConnectionPool newPool = this.CreatePool(options, userKey);
                this.pools.Add(newPool);
                this.counters.PoolsCounter.Increment();
                newPool.PreCreateConnections();
                return newPool;
            }
        }

        /// <summary>
        /// Runs on the timer thread and ignores state. The list is copied under the lock and pruned
        /// outside it, so a slow prune does not block FindOrCreatePool.
        /// </summary>
        private void PrunePools(object state)
        {
            ConnectionPool[] array = null;
            lock (this.pools)
            {
                if (this.pools.Count != 0)
                {
                    array = new ConnectionPool[this.pools.Count];
                    for (int i = 0; i < array.Length; i++)
                    {
                        array[i] = this.pools[i];
                    }
                }
            }
            if (array != null)
            {
                int j = 0;
                while (j < array.Length)
                {
                    ConnectionPool pool = array[j];
                    pool.Prune();
                    j++;
                }
            }
        }

        /// <summary>
        /// Sums only the idle connections in each pool; checked-out and enlisted ones are not
        /// included.
        /// </summary>
        private int CountAllConnections()
        {
            int num = 0;
            foreach (ConnectionPool pool in this.pools)
            {
                num += pool.CountConnections();
            }
            return num;
        }
    }
}
