/*
 * Serves as the abstract base for one physical connection, holding the state the pool needs:
 * creation time for lifetime pruning, removal and recycle flags, a weak owner reference for
 * abandonment detection, weakly tracked readers, and its own clone of the current transaction.
 * Activate and Destroy wrap the subclass's OpenCore and CloseCore and keep the all-connections
 * counter balanced. SetTransaction attaches a completion handler, which clears the transaction and
 * releases the connection from the enlistment pool of its pool, or of the manager when it has no
 * pool.
 */
using JalroNia.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Transactions;
using Database.Common;

namespace MiviTra.Common
{
    internal abstract class PooledConnection
    {
        internal const string SourceRevision = "$Revision:   1.37.3.0  $";
        private readonly ConnectionPoolManager manager;
        /// <summary>
        /// Null for an unpooled connection. The pool sets it in AddNewConnection and
        /// StoreConnection.
        /// </summary>
        private ConnectionPool pool;
        /// <summary>
        /// UTC, so the age is not affected by local clock changes.
        /// </summary>
        private DateTime creationTime;
        /// <summary>
        /// Set by ClearPool or by a failed enlistment; the connection is destroyed the next time it
        /// is stored or taken from the idle store.
        /// </summary>
        private bool pendingRemoval;
        /// <summary>
        /// When StoreConnection destroys a recyclable connection, it may open a replacement to stay
        /// at the minimum pool size.
        /// </summary>
        private bool recyclable;
        private Transaction currentTransaction;
        protected ConnectionStringOptions options;
        private bool opening;
        private ConnectionStatistics settings;
        internal int connectionId;
        /// <summary>
        /// Incremented on each AcquireConnection.
        /// </summary>
        internal ulong checkoutCount;
        internal readonly StatementCache wrapper;
        /// <summary>
        /// Weak references, so tracking does not keep a reader alive.
        /// </summary>
        private List<WeakReference> readers;
        private bool closingReaders;
        /// <summary>
        /// Starts with a null target, so IsOwnerAlive is false until SetOwner runs.
        /// </summary>
        private WeakReference owner;
        internal static readonly StateChangeEventArgs OpenToClosedArgs = new StateChangeEventArgs( ConnectionState.Open, ConnectionState.Closed );
        internal static readonly StateChangeEventArgs ClosedToOpenArgs = new StateChangeEventArgs( ConnectionState.Closed, ConnectionState.Open );
        private CloneableRecord connectionContext;

        protected abstract void OpenCore();

        internal abstract void EnlistTransaction(Transaction transaction);

        internal abstract void ResetForReuse();

        protected abstract void CloseCore();

        internal abstract string GetDataSource();

        internal abstract string GetServerName();

        internal abstract void SwitchDatabase(string database);

        internal abstract string GetServerVersion();

        protected PooledConnection(ConnectionPoolManager manager, ConnectionStringOptions options, int connectionId)
        {
            this.manager = manager;
            this.creationTime = DateTime.UtcNow;
            this.options = options;
            this.owner = new WeakReference( null, false );
            this.readers = new List<WeakReference>();
            this.wrapper = new StatementCache( this );
            this.connectionId = connectionId;
        }

        internal ConnectionPool GetPool()
        {
            return this.pool;
        }

        internal void SetPool(ConnectionPool pool)
        {
            this.pool = pool;
        }

        internal ConnectionStringOptions GetOptions()
        {
            return this.options;
        }

        internal void TrackReader(DbDataReader reader)
        {
            WeakReference weakReference = new WeakReference( reader );
            this.readers.Add( weakReference );
        }

        /// <summary>
        /// Removes the first live reference to reader. The list is changed inside the foreach, but
        /// the return that follows ends the loop. Dead entries are left for CountTrackedReaders.
        /// </summary>
        internal void UntrackReader(DbDataReader reader)
        {
            foreach (WeakReference weakReference in this.readers)
            {
                if (weakReference.IsAlive && weakReference.Target == reader)
                {
                    this.readers.Remove( weakReference );
                    return;
                }
            }
        }

        internal bool IsClosingReaders()
        {
            return this.closingReaders;
        }

        /// <summary>
        /// Walks backward so that RemoveAt never shifts an entry not yet visited. Example: [live,
        /// dead, live] drops the middle entry and returns 2.
        /// </summary>
        internal int CountTrackedReaders()
        {
            for (int i = this.readers.Count; i > 0; i--)
            {
                WeakReference weakReference = this.readers[i - 1];
                if (!weakReference.IsAlive)
                {
                    this.readers.RemoveAt( i - 1 );
                }
            }
            return this.readers.Count;
        }

        /// <summary>
        /// Index 0 is removed on every iteration, whether that reader was alive or its Close threw,
        /// so the loop always ends. A failure from Close is traced and skipped. closingReaders is
        /// true only while this runs.
        /// </summary>
        internal void CloseTrackedReaders()
        {
            this.closingReaders = true;
            try
            {
                while (this.readers.Count > 0)
                {
                    WeakReference weakReference = this.readers[0];
                    if (weakReference.IsAlive)
                    {
                        try
                        {
                            DbDataReader dbDataReader = (DbDataReader)weakReference.Target;
                            if (TraceLogger.Level > 0)
                            {
                                TraceLogger.BeginSuppress();
                            }
                            dbDataReader.Close();
                            if (TraceLogger.Level > 0)
                            {
                                TraceLogger.EndSuppress();
                            }
                        }
                        catch (Exception e)
                        {
                            TraceLogger.TraceError( e );
                        }
                    }
                    this.readers.RemoveAt( 0 );
                }
            }
            finally
            {
                this.closingReaders = false;
            }
        }

        internal bool IsOwnerAlive()
        {
            return this.owner.IsAlive;
        }

        internal object GetOwner()
        {
            return this.owner.Target;
        }

        internal void SetOwner(object owner)
        {
            this.owner.Target = owner;
        }

        internal DateTime GetCreationTime()
        {
            return this.creationTime;
        }

        /// <summary>
        /// Truncates toward zero, so 59.9 s gives 59.
        /// </summary>
        internal int GetAgeInSeconds()
        {
            TimeSpan timeSpan = DateTime.UtcNow.Subtract( this.creationTime );
            return (int)timeSpan.TotalSeconds;
        }

        internal bool IsPendingRemoval()
        {
            return this.pendingRemoval;
        }

        internal void SetPendingRemoval(bool value)
        {
            this.pendingRemoval = value;
        }

        internal bool IsRecyclable()
        {
            return this.recyclable;
        }

        internal void SetRecyclable(bool value)
        {
            this.recyclable = value;
        }

        protected bool IsOpening()
        {
            return this.opening;
        }

        /// <summary>
        /// The counter decreases before CloseCore, so it drops even if the close throws.
        /// </summary>
        internal void Destroy()
        {
            this.manager.GetCounters().AllConnectionsCounter.Decrement();
            this.CloseCore();
        }

        /// <summary>
        /// The counter increases only after OpenCore succeeds; opening is reset even when OpenCore
        /// fails.
        /// </summary>
        internal void Activate()
        {
            this.opening = true;
            try
            {
                this.OpenCore();
            }
            finally
            {
                this.opening = false;
            }
            this.manager.GetCounters().AllConnectionsCounter.Increment();
        }

        internal DataTable GetSchema(DbConnection connection, string collectionName, string[] restrictions)
        {
            SchemaReader reader = this.manager.GetSchemaProvider( this );
            return reader.GetSchema( collectionName, restrictions, connection, this );
        }

        internal bool HasTransaction()
        {
            if (this.currentTransaction != null) return true;
            return false;
        }

        internal Transaction GetTransaction()
        {
            return this.currentTransaction;
        }

        /// <summary>
        /// Stores its own clone of the transaction and disposes the previous clone, whose completed
        /// handler is taken off first. Nothing happens when the same transaction is set again.
        /// </summary>
        internal void SetTransaction(Transaction transaction)
        {
            // A change happens when there is no stored transaction and one is given, or when the
            // stored one differs from the argument, including a null argument that clears it. The
            // clone is made outside the lock and swapped in under it. Setting clone to null after
            // the swap keeps the finally block from disposing the stored clone; that block
            // disposes a clone only if the swap never happened.
            if ((this.currentTransaction == null && transaction != null)
                || (this.currentTransaction != null && !this.currentTransaction.Equals(transaction)))
            {
                Transaction clone = null;
                Transaction previous = null;
                try
                {
                    if (transaction != null)
                    {
                        clone = transaction.Clone();
                    }
                    lock (this)
                    {
                        previous = this.currentTransaction;
                        if (previous != null)
                        {
                            previous.TransactionCompleted -= this.OnTransactionCompleted;
                        }
                        this.currentTransaction = clone;
                        transaction = clone;
                        clone = null;
                    }
                }
                finally
                {
                    if (previous != null)
                    {
                        previous.Dispose();
                    }
                    if (clone != null)
                    {
                        clone.Dispose();
                    }
                }
                // A slot is created in the enlistment pool before the completion handler is
                // attached.
                if (transaction != null)
                {
                    this.GetEnlistmentPool().CreateSlot( transaction );
                    transaction.TransactionCompleted += this.OnTransactionCompleted;
                }
            }
        }

        /// <summary>
        /// Holds the same connection lock that the manager's GetConnectionForOwner and
        /// ReturnConnection take. It clears the transaction before calling OnTransactionEnded, then
        /// releases this connection's enlistment from the matching pool.
        /// </summary>
        private void OnTransactionCompleted(object sender, TransactionEventArgs e)
        {
            lock (this)
            {
                if (TraceLogger.Level > 0)
                {
                    TraceLogger.WriteTrace( "Recieved transaction completed event", new object[0] );
                }
                Transaction transaction = this.currentTransaction;
                this.currentTransaction = null;
                this.OnTransactionEnded( transaction );
                this.GetEnlistmentPool().ReleaseEnlistment( transaction, this );
            }
        }

        /// <summary>
        /// Chooses the pool's EnlistmentPool when there is a pool and the manager's otherwise, the
        /// same choice ReturnConnection makes when it parks an enlisted connection.
        /// </summary>
        private EnlistmentPool GetEnlistmentPool()
        {
            if (this.pool != null)
            {
                return this.pool.GetTransactionConnections();
            }
            return this.manager.GetTransactionConnections();
        }

        /// <summary>
        /// The base type throws; only overriding subclasses support this.
        /// </summary>
        internal virtual StatementCacheEntry GetTransactionInfo()
        {
            throw ExceptionFactory.CreateNotSupported();
        }

        protected virtual void OnTransactionEnded(Transaction transaction)
        {
        }

        internal virtual ConnectionStatistics GetConnectionSettings()
        {
            return this.settings;
        }

        /// <summary>
        /// Also passes the settings to the statement cache as its Statistics.
        /// </summary>
        internal virtual void SetConnectionSettings(ConnectionStatistics settings)
        {
            this.settings = settings;
            this.wrapper.Statistics = settings;
        }

        internal CloneableRecord GetConnectionContext()
        {
            return this.connectionContext;
        }

        internal void SetConnectionContext(CloneableRecord connectionContext)
        {
            this.connectionContext = connectionContext;
        }
    }
}
