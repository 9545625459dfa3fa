/*
 * Holds the per-connection bookkeeping for pooled database connections, and the factory that
 * creates those connections and groups them into pools. A ConnectionBase keeps its options, its
 * creation time, a doom flag and a statement cache. It holds its owner and its open data readers
 * through weak references, so that tracking them never keeps them alive. ConnectionPool numbers
 * each new connection from a shared counter and finds or creates pools in a list guarded by a
 * lock. It creates one SchemaReader on first request and reuses it. A 10-second timer copies the
 * pool list under the lock and then calls g on each pool outside it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Transactions;
using MiviTra.Common;

namespace Database.Common {
    internal abstract partial class ConnectionBase {
        internal const string ConnectionRevisionTag = "$Revision:   1.37.1.0  $";
        private readonly ConnectionPool connectionPool;
        private PoolBase pool;
        private DateTime createdTime;
        private bool doomed;
        private bool closed;
        private Transaction enlistedTransaction;
        protected ConnectionStringOptions Options;
        private bool initialized;
        private ConnectionStatistics statistics;
        internal int Id;
        internal ulong Token;
        internal readonly StatementCache Link;
        /// <summary>
        /// Weak references let a reader be collected while it is still listed; dead entries are
        /// dropped by CountLiveReaders and CloseReaders rather than at collection time.
        /// </summary>
        private List<WeakReference> readers;
        private bool closingReaders;
        /// <summary>
        /// Starts with a null target and no resurrection tracking, so HasOwner is false until Owner
        /// is set and turns false again once the owner is collected.
        /// </summary>
        private WeakReference owner;
        /// <summary>
        /// Shared static instances, so raising a state change event never needs a new args object.
        /// </summary>
        internal static readonly StateChangeEventArgs ClosedStateArgs = new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed);
        internal static readonly StateChangeEventArgs OpenedStateArgs = new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open);
        private Options runtimeOptions;

        protected abstract void Reset();

        internal abstract void EnlistTransaction(Transaction transaction);

        internal abstract void PrepareForUse();

        protected abstract void Deactivate();

        internal abstract void ChangeDatabase(string databaseName);

        internal abstract string GetDatabase();

        /// <summary>
        /// The parameter named connectionFactory is the owning ConnectionPool; createdTime is taken
        /// in UTC so that AgeInSeconds does not shift with daylight-saving changes.
        /// </summary>
        protected ConnectionBase(ConnectionPool connectionFactory, ConnectionStringOptions connectionString, int clusterId) {
            this.connectionPool = connectionFactory;
            this.createdTime = DateTime.UtcNow;
            this.Options = connectionString;
            this.owner = new WeakReference(null, false);
            this.readers = new List<WeakReference>();
            // StatementCache receives this instance before Id is assigned on the next line, so Id
            // still reads 0 during the StatementCache constructor.
            this.Link = new StatementCache(this);
            this.Id = clusterId;
        }

        internal PoolBase Pool {
            get {
                return this.pool;
            }
            set {
                this.pool = value;
            }
        }

        internal ConnectionStringOptions ConnectionOptions {
            get {
                return this.Options;
            }
        }

        internal void TrackReader(DbDataReader reader) {
            WeakReference item = new WeakReference(reader);
            this.readers.Add(item);
        }

        /// <summary>
        /// Matches by reference and removes only the first live match. The break right after Remove
        /// is required, because changing a List during foreach makes the next MoveNext throw
        /// InvalidOperationException. A reader that is not listed, or already collected, is left
        /// alone.
        /// </summary>
        internal void UntrackReader(DbDataReader reader) {
            foreach (WeakReference current in this.readers) {
                if (current.IsAlive && current.Target == reader) {
                    this.readers.Remove(current);
                    break;
                }
            }
        }

        internal bool IsClosingReaders {
            get {
                return this.closingReaders;
            }
        }

        /// <summary>
        /// Walks backward so RemoveAt never shifts an entry that is still to be visited. Example:
        /// entries [alive, dead, alive] give i=3 keep, i=2 remove index 1, i=1 keep, and the method
        /// returns 2.
        /// </summary>
        internal int CountLiveReaders() {
            for (int i = this.readers.Count; i > 0; i--) {
                WeakReference weakReference = this.readers[i - 1];
                if (!weakReference.IsAlive) {
                    this.readers.RemoveAt(i - 1);
                }
            }
            return this.readers.Count;
        }

        /// <summary>
        /// Empties the list completely. Index 0 is removed on every pass whether its reader was
        /// alive or not, so the loop always ends. A Close that throws is traced and skipped, so the
        /// remaining readers are still closed. The flag read by IsClosingReaders is true only while
        /// this loop runs and is reset in finally.
        /// </summary>
        internal void CloseReaders() {
            this.closingReaders = true;
            try {
                while (this.readers.Count > 0) {
                    WeakReference weakReference = this.readers[0];
                    if (weakReference.IsAlive) {
                        try {
                            DbDataReader dbDataReader = (DbDataReader)weakReference.Target;
                            // Tracing is suppressed only around the Close call and only when a
                            // trace level is set.
                            if (TraceLogger.Level > 0) {
                                TraceLogger.BeginSuppress();
                            }
                            dbDataReader.Close();
                            if (TraceLogger.Level > 0) {
                                TraceLogger.EndSuppress();
                            }
                        } catch (Exception exception) {
                            TraceLogger.TraceError(exception);
                        }
                    }
                    this.readers.RemoveAt(0);
                }
            } finally {
                this.closingReaders = false;
            }
        }

        internal bool HasOwner {
            get {
                return this.owner.IsAlive;
            }
        }

        internal object Owner {
            get {
                return this.owner.Target;
            }
            set {
                this.owner.Target = value;
            }
        }

        internal DateTime CreatedTime {
            get {
                return this.createdTime;
            }
        }

        /// <summary>
        /// Truncates toward zero, so 59.9 seconds reads as 59.
        /// </summary>
        internal int AgeInSeconds {
            get {
                TimeSpan timeSpan = DateTime.UtcNow.Subtract(this.createdTime);
                return (int)timeSpan.TotalSeconds;
            }
        }

        internal bool IsDoomed {
            get {
                return this.doomed;
            }
            set {
                this.doomed = value;
            }
        }

        protected bool IsInitialized {
            get {
                return this.initialized;
            }
        }

        /// <summary>
        /// Uses the pool's single shared SchemaReader, passing both the public connection and this
        /// internal one.
        /// </summary>
        internal DataTable GetSchema(DbConnection connection, string collectionName, string[] restrictions) {
            SchemaReader schemaReader = this.connectionPool.GetSchemaReader(this);
            return schemaReader.a(collectionName, restrictions, connection, this);
        }

        internal Transaction EnlistedTransaction {
            get {
                return this.enlistedTransaction;
            }
        }

        internal virtual CachedStatement CreateCommand() {
            throw ExceptionFactory.CreateNotSupported();
        }

        protected virtual void OnTransactionEnlisted(Transaction transaction) {
        }

        internal virtual ConnectionStatistics Statistics {
            get {
                return this.statistics;
            }
            // The same statistics object is pushed into the statement cache, so both record into
            // one instance.
            set {
                this.statistics = value;
                this.Link.Statistics = value;
            }
        }

        internal Options RuntimeOptions {
            get {
                return this.runtimeOptions;
            }
            set {
                this.runtimeOptions = value;
            }
        }
    }
    internal abstract partial class ConnectionPool {
        internal const string PoolRevisionTag = "$Revision:   1.24.1.2  $";
        private List<PoolBase> pools;
        private System.Threading.Timer pruneTimer;
        private Dictionary<string, ConnectionStringOptions> settingsCache;
        private CommonCounters counters;
        private bool shuttingDown;
        private SchemaReader schemaReader;
        private StatusTracker statusTracker;
        private static volatile int connectionCounter;

        protected abstract ConnectionBase CreateConnection(ConnectionStringOptions options, CommonIdentity userId, int connectionId);

        internal abstract ConnectionStringOptions GetSettings();

        internal abstract SchemaReader CreateSchemaReader(ConnectionBase connection);

        protected ConnectionPool(CommonCounters counters) {
            this.counters = counters;
            this.settingsCache = new Dictionary<string, ConnectionStringOptions>();
            this.pools = new List<PoolBase>();
            this.statusTracker = new StatusTracker(null);
            // The first tick comes 10 seconds after construction and then every 10 seconds on a
            // thread-pool thread, which is why OnPruneTimer takes the pools lock.
            this.pruneTimer = new System.Threading.Timer(new System.Threading.TimerCallback(this.OnPruneTimer), null, TimeSpan.FromSeconds(10.0), TimeSpan.FromSeconds(10.0));
        }

        internal ConnectionBase AcquireConnection(ConnectionStringOptions connectionString, CommonIdentity userId) {
            // The id is the counter plus one, stored back before CreateConnection runs, so the
            // first connection gets id 1.
            ConnectionBase result = this.CreateConnection(connectionString, userId, connectionCounter = connectionCounter + 1);
            result.a3();
            return result;
        }

        internal virtual object GetSettingsKey(ConnectionStringOptions options) {
            return null;
        }

        internal CommonCounters Counters {
            get {
                return this.counters;
            }
        }

        internal bool IsShuttingDown {
            get {
                return this.shuttingDown;
            }
        }

        internal StatusTracker Tracker {
            get {
                return this.statusTracker;
            }
        }

        /// <summary>
        /// Lazy: the connection passed on the first call decides how the reader is created, and
        /// later calls ignore their argument.
        /// </summary>
        internal virtual SchemaReader GetSchemaReader(ConnectionBase connection) {
            if (this.schemaReader == null) {
                this.schemaReader = this.CreateSchemaReader(connection);
            }
            return this.schemaReader;
        }

        internal ConnectionBase GetConnection(object owner, ConnectionStringOptions options, bool flag) {
            return this.a(owner, options, flag, null);
        }

        private PoolBase GetOrCreatePool(ConnectionStringOptions options, CommonIdentity userId) {
            // Search and insert share one lock, so a pool added by one thread is found by the next
            // caller. Each pool created here increments PoolsCounter once.
            lock (this.pools) {
                foreach (PoolBase current in this.pools) {
                    if (current.MatchesOwnerAndKey(options, userId)) {
                        return current;
                    }
                }
                PoolBase pool = this.c(options, userId);
                this.pools.Add(pool);
                this.counters.PoolsCounter.Increment();
                pool.c();
                return pool;
            }
        }

        /// <summary>
        /// Copies the list under the lock and calls g on each pool after releasing it, so pool work
        /// never holds the list lock. With no pools the array stays null and nothing is called.
        /// </summary>
        private void OnPruneTimer(object state) {
            PoolBase[] array = null;
            lock (this.pools) {
                if (this.pools.Count != 0) {
                    array = new PoolBase[this.pools.Count];
                    for (int i = 0; i < array.Length; i++) {
                        array[i] = this.pools[i];
                    }
                }
            }
            if (array != null) {
                for (int j = 0; j < array.Length; j++) {
                    PoolBase pool = array[j];
                    pool.g();
                }
            }
        }
    }
}
