/*
 * Pools database connections for one pair of connection-string options and identity, and leaves
 * the storage of idle connections to a subclass through its abstract hooks. AcquireConnection
 * first looks for a connection already enlisted in the caller's transaction, then for an idle one,
 * then opens a new one; if all of these fail, it waits in 500 ms steps until the timeout.
 * Connections that come back pass through StoreConnection, which parks them in the enlistment
 * pool, keeps them as idle, or destroys them. Prune runs from the manager's timer and drops
 * expired idle connections, and connections whose owner has been collected are reclaimed.
 * totalConnections, activeConnections and snapshot are guarded by a lock on the pool instance.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Transactions;
using Database.Common;

namespace MiviTra.Common
{
    internal abstract class ConnectionPool
    {
        /// <summary>
        /// Counts every connection this pool has opened and not yet destroyed, whether idle,
        /// checked out or enlisted. GetConnectionCount, by contrast, returns only the size of the
        /// idle store. AddNewConnection and PreCreateConnections increase it, and each destroy path
        /// decreases it.
        /// </summary>
        protected int totalConnections;
        /// <summary>
        /// Set when an acquire attempt finds nothing to hand out, and cleared at the start of every
        /// attempt. Prune returns early while it is set, so it does not shrink a pool that callers
        /// are waiting on.
        /// </summary>
        protected bool isExhausted;
        protected readonly ConnectionStringOptions options;
        protected readonly CommonIdentity identity;
        protected readonly ConnectionPoolManager manager;
        protected readonly CommonCounters counters;
        private readonly EnlistmentPool transactionConnections;
        /// <summary>
        /// Holds the checked-out connections. ClearPool uses it to mark them for removal, and
        /// FindAbandonedConnection uses it to find ones whose owner is gone.
        /// </summary>
        private readonly List<PooledConnection> activeConnections;
        /// <summary>
        /// Scratch array sized to the maximum pool size, reused by Prune and ClearPool under the
        /// pool lock. StoreConnection never lets the idle store grow past that size, so
        /// CopyConnections always fits.
        /// </summary>
        private PooledConnection[] snapshot;
        /// <summary>
        /// Set by ConnectionPoolManager.CreatePool from GetPoolIdentity.
        /// </summary>
        internal object poolTag;

        protected abstract int GetConnectionCount();

        protected abstract void ClearConnections();

        protected abstract void AddConnection(PooledConnection connection);

        protected abstract bool RemoveConnection(PooledConnection connection);

        /// <summary>
        /// Returns null when no usable idle connection is left.
        /// </summary>
        protected abstract PooledConnection TakeIdleConnection(object stateRecord);

        /// <summary>
        /// Copies the idle connections into target and returns how many were copied.
        /// </summary>
        protected abstract int CopyConnections(PooledConnection[] target);
        
        internal ConnectionPool(ConnectionStringOptions options, CommonIdentity identity, ConnectionPoolManager manager)
        {
            this.options = options;
            this.identity = identity;
            this.manager = manager;
            this.counters = manager.GetCounters();
            this.transactionConnections = new EnlistmentPool(this);
            this.activeConnections = new List<PooledConnection>( this.GetMaxPoolSize() );
            this.snapshot = new PooledConnection[this.GetMaxPoolSize()];
        }

        /// <summary>
        /// Reclaims abandoned connections first, even when no lifetime is configured. A lifetime of
        /// 0 turns expiry off. TryEnter keeps the timer thread from blocking behind acquires; if
        /// the lock is busy, the pass is skipped. Each loop removes at most one connection, then
        /// takes a new snapshot, and stops once the total reaches the minimum. Example: lifetime
        /// 60, minimum 2, total 5, with three idle connections aged 70 s: three passes remove them
        /// and the total falls to 2.
        /// </summary>
        internal void Prune()
        {
            this.ReclaimAbandonedConnections();
            if (this.GetConnectionLifetime() == 0)
            {
                return;
            }
            if (this.isExhausted)
            {
                return;
            }
            if (!Monitor.TryEnter( this ))
            {
                return;
            }
            try
            {
                while (true)
                {
                    if (this.totalConnections <= this.GetMinPoolSize())
                    {
                        return;
                    }
                    PooledConnection expired = null;
                    // The snapshot is taken again on every pass because RemoveConnection changed
                    // the idle store.
                    int num = this.CopyConnections( this.snapshot );
                    for (int i = 0; i < num; i++)
                    {
                        PooledConnection candidate = this.snapshot[i];
                        if (candidate.IsPendingRemoval())
                        {
                            expired = candidate;
                            break;
                        }
                        if (candidate.GetAgeInSeconds() >= this.GetConnectionLifetime())
                        {
                            expired = candidate;
                            break;
                        }
                    }
                    if (expired == null)
                    {
                        break;
                    }
                    // Idle connections are counted in PooledConnectionsCounter, so removing one
                    // decreases it.
                    this.RemoveConnection( expired );
                    this.totalConnections--;
                    this.counters.PooledConnectionsCounter.Decrement();
                    try
                    {
                        // A failure on close is swallowed so that one bad connection cannot stop
                        // the pass. The counts were already adjusted above.
                        expired.Destroy();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            finally
            {
                Monitor.Exit( this );
            }
        }

        /// <summary>
        /// Options are compared by reference, which works because GetPoolOptions returns one cached
        /// instance per connection string. Identity is compared with Equals.
        /// </summary>
        internal bool Matches(ConnectionStringOptions options, CommonIdentity identity)
        {
            if (this.options == options && identity.Equals( this.identity ))
            {
                return true;
            }
            return false;
        }

        internal bool MatchesOptions(ConnectionStringOptions options)
        {
            if (this.options == options)
            {
                return true;
            }
            return false;
        }

        internal PooledConnection AcquireConnection(Transaction transaction)
        {
            return this.AcquireConnection( transaction, null );
        }

        /// <summary>
        /// waited and timeout are in milliseconds. A timeout of 0 never throws, so the caller waits
        /// until a connection frees up. Example: a 15 s timeout gives 15000 ms; after 30 failed
        /// rounds of 500 ms, the next failed attempt throws. A round in which an abandoned
        /// connection was reclaimed retries at once, without sleeping or adding to waited.
        /// </summary>
        internal PooledConnection AcquireConnection(Transaction transaction, CloneableRecord stateRecord)
        {
            PooledConnection connection = null;
            int waited = 0;
            int timeout = this.GetWaitTimeout() * 1000;
            while (connection == null)
            {
                lock (this)
                {
                    this.isExhausted = false;
                    if (transaction != null)
                    {
                        // A connection parked for this transaction was counted as pooled when it
                        // was stored, so the counter decreases when it is taken.
                        connection = this.transactionConnections.TakeEnlistment( transaction );
                        if (connection != null)
                        {
                            this.counters.PooledConnectionsCounter.Decrement();
                        }
                    }
                    if (connection == null)
                    {
                        connection = this.TakeIdleConnection( stateRecord );
                    }
                    // The pool may grow past the maximum size unless the behavior is HardCap.
                    if (connection == null && (this.totalConnections < this.GetMaxPoolSize() ||
                                               this.GetMaxPoolSizeBehavior() != CommonMaxPoolSizeBehavior.HardCap))
                    {
                        connection = this.AddNewConnection();
                    }
                    if (connection == null)
                    {
                        if (timeout > 0 && waited >= timeout)
                        {
                            throw ExceptionFactory.CreateConnectionPoolTimeout();
                        }
                        this.isExhausted = true;
                    }
                    if (connection != null)
                    {
                        // The pool is the interim owner, so FindAbandonedConnection sees a live
                        // owner until the manager sets the real caller as owner.
                        connection.SetOwner( this );
                        this.activeConnections.Add( connection );
                    }
                }
                // Runs outside the lock block; a successful reclaim skips the sleep and the loop
                // tries again.
                if (connection == null && !this.ReclaimAbandonedConnections())
                {
                    Thread.Sleep( 500 );
                    waited += 500;
                }
            }
            // Counts checkouts over the lifetime of the connection.
            connection.checkoutCount++;
            return connection;
        }

        /// <summary>
        /// Returns false when StoreConnection destroyed the connection instead of keeping it. The
        /// pooled counter only increases when it was stored.
        /// </summary>
        internal bool ReturnConnection(PooledConnection connection)
        {
            bool stored;
            lock (this)
            {
                this.activeConnections.Remove( connection );
                stored = this.StoreConnection( connection );
            }
            if (stored)
            {
                this.counters.PooledConnectionsCounter.Increment();
                this.counters.PeakPooledCounter.TakeMaxValueFrom( this.counters.PooledConnectionsCounter );
            }
            return stored;
        }

        /// <summary>
        /// Like ReturnConnection, but for connections not in activeConnections: pre-created ones
        /// and those FindAbandonedConnection has already removed.
        /// </summary>
        internal void RestoreConnection(PooledConnection connection)
        {
            bool stored;
            lock (this)
            {
                stored = this.StoreConnection( connection );
            }
            if (stored)
            {
                this.counters.PooledConnectionsCounter.Increment();
                this.counters.PeakPooledCounter.TakeMaxValueFrom( this.counters.PooledConnectionsCounter );
            }
        }

        internal EnlistmentPool GetTransactionConnections()
        {
            return this.transactionConnections;
        }

        /// <summary>
        /// Checked-out connections are only marked here, and they are destroyed when they come
        /// back. Idle ones are copied out and destroyed under the lock, as Prune does.
        /// </summary>
        internal void ClearPool()
        {
            // totalConnections and the pooled counter decrease once for each idle connection
            // destroyed. The reclaim step at the end returns abandoned connections; since they
            // were just marked pending removal, StoreConnection destroys them unless they are
            // enlisted.
            int num;
            lock (this)
            {
                foreach (PooledConnection connection in this.activeConnections)
                {
                    connection.SetPendingRemoval( true );
                }
                num = this.CopyConnections( this.snapshot );
                this.ClearConnections();
                for (int i = 0; i < num; i++)
                {
                    this.totalConnections--;
                    this.counters.PooledConnectionsCounter.Decrement();
                    try
                    {
                        this.snapshot[i].Destroy();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            this.ReclaimAbandonedConnections();
        }

        /// <summary>
        /// Finds one abandoned connection at a time under the lock, then resets and restores it,
        /// and keeps going until none is found. A failure in reset or restore is swallowed and
        /// still counts as a reclaim, so AcquireConnection retries at once.
        /// </summary>
        private bool ReclaimAbandonedConnections()
        {
            bool result = false;
            PooledConnection connection;
            do
            {
                connection = null;
                lock (this)
                {
                    connection = this.FindAbandonedConnection();
                }
                if (connection != null)
                {
                    try
                    {
                        connection.ResetForReuse();
                        this.RestoreConnection( connection );
                    }
                    catch (Exception)
                    {
                    }
                    result = true;
                }
            } while (connection != null);
            return result;
        }

        /// <summary>
        /// The caller must hold the pool lock. TryEnter skips connections that another thread has
        /// locked, such as those inside the manager's GetConnectionForOwner or ReturnConnection.
        /// The owner is a weak reference, so it reads as dead once the caller object has been
        /// collected. Removing inside the foreach is allowed here only because the loop breaks
        /// right after.
        /// </summary>
        private PooledConnection FindAbandonedConnection()
        {
            PooledConnection result = null;
            foreach (PooledConnection connection in this.activeConnections)
            {
                bool flag = false;
                try
                {
                    flag = Monitor.TryEnter( connection );
                    if (flag && !connection.IsOwnerAlive())
                    {
                        result = connection;
                        this.activeConnections.Remove( connection );
                        break;
                    }
                }
                finally
                {
                    if (flag)
                    {
                        Monitor.Exit( connection );
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The caller holds the pool lock. An enlisted connection is always parked in the
        /// enlistment pool. Otherwise, a connection pending removal, or one returned while the idle
        /// store is full, is destroyed; it is replaced with a fresh connection only if it was
        /// recyclable and the total fell below the minimum. Example: minimum 3, total 3, and a
        /// recyclable connection pending removal comes back: the total drops to 2, a new connection
        /// opens (total 3), and that one is stored. Returns false only when nothing was stored.
        /// </summary>
        private bool StoreConnection(PooledConnection connection)
        {
            if (connection.GetTransaction() != null)
            {
                this.transactionConnections.AddEnlistment( connection.GetTransaction(), connection );
            }
            else
            {
                if (connection.IsPendingRemoval() || this.GetConnectionCount() >= this.GetMaxPoolSize())
                {
                    this.totalConnections--;
                    connection.Destroy();
                    if (!connection.IsRecyclable() || this.totalConnections >= this.GetMinPoolSize())
                    {
                        return false;
                    }
                    connection = this.AddNewConnection();
                }
                this.AddConnection( connection );
            }
            connection.SetPool( this );
            return true;
        }

        /// <summary>
        /// Called by the manager right after a pool is created. It opens the minimum number of
        /// connections under the lock, counts each one, and stores it as idle through
        /// RestoreConnection. If an open fails, the exception propagates.
        /// </summary>
        internal void PreCreateConnections()
        {
            lock (this)
            {
                for (int i = 0; i < this.GetMinPoolSize(); i++)
                {
                    PooledConnection connection = this.manager.OpenNewConnection( this.options, this.identity );
                    this.totalConnections++;
                    this.RestoreConnection( connection );
                }
            }
        }

        internal int CountConnections()
        {
            return this.GetConnectionCount();
        }

        /// <summary>
        /// The lifetime in seconds comes from the load-balance timeout option.
        /// </summary>
        protected int GetConnectionLifetime()
        {
            return this.options.GetLoadBalanceTimeout();
        }

        protected int GetMaxPoolSize()
        {
            return this.options.GetMaxPoolSize();
        }

        protected int GetMinPoolSize()
        {
            return this.options.GetMinPoolSize();
        }

        protected int GetWaitTimeout()
        {
            return this.options.GetConnectionTimeout();
        }

        protected CommonMaxPoolSizeBehavior GetMaxPoolSizeBehavior()
        {
            return this.options.GetMaxPoolSizeBehavior();
        }

        /// <summary>
        /// The caller holds the pool lock. If the open throws, totalConnections stays unchanged.
        /// </summary>
        protected PooledConnection AddNewConnection()
        {
            PooledConnection connection = this.manager.OpenNewConnection( this.options, this.identity );
            connection.SetPool( this );
            this.totalConnections++;
            return connection;
        }

        /// <summary>
        /// Used on a connection that has just left the idle store, so the pooled counter decreases
        /// first. One marked pending removal is destroyed and removed from the total, and false
        /// tells the caller to try the next one.
        /// </summary>
        protected bool ValidateConnection(PooledConnection connection)
        {
            this.counters.PooledConnectionsCounter.Decrement();
            if (connection.IsPendingRemoval())
            {
                this.totalConnections--;
                connection.Destroy();
                return false;
            }
            return true;
        }
    }
}
