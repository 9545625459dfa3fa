/*
 * Base for one physical provider connection held by a pool. It records its factory, parent
 * connection, pool slot and creation time. Data readers opened on it are kept as weak references,
 * so tracking never keeps a reader alive; CountLiveReaders prunes collected ones and
 * CloseTrackedReaders closes whatever is still alive. The owner is also held weakly, so
 * IsOwnerAlive turns false once the owner is collected or was never set. Subclasses provide
 * activation, deactivation, enlistment and resource release, and the factory supplies the metadata
 * schema that GetSchemaTable uses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Transactions;

namespace MiviTra.Common
{
    internal abstract class ConnectionBase
    {
        internal const string RevisionString = "$Revision:   1.37.1.0  $";

        /// <summary>
        /// Source of the metadata schema in GetSchemaTable; fixed at construction.
        /// </summary>
        private readonly ConnectionFactory factory;
        private ConnectionPool pool;
        /// <summary>
        /// Captured in UTC at construction and read by CreatedTime and AgeInSeconds.
        /// </summary>
        private DateTime createdTime;
        private bool isInvalidated;
        private bool isReleased;
        private Transaction enlistedTransaction;
        protected ProviderConnection parentConnection;
        private bool isPooled;
        private TraceOptions traceOptions;
        internal int poolSlot;
        internal ulong sequence;
        /// <summary>
        /// Built for this connection in the constructor; the TraceOptions setter copies each new
        /// value into it.
        /// </summary>
        internal readonly ConnectionTracker tracker;
        /// <summary>
        /// Weak references, so a reader its user drops can still be collected; dead entries stay
        /// until CountLiveReaders or CloseTrackedReaders removes them.
        /// </summary>
        private List<WeakReference> readers;
        /// <summary>
        /// True only while CloseTrackedReaders runs; the finally block resets it even when closing
        /// fails.
        /// </summary>
        private bool closingReaders;
        /// <summary>
        /// Created with a null target, so IsOwnerAlive is false until Owner is set to a live
        /// object.
        /// </summary>
        private WeakReference owner;
        /// <summary>
        /// Built once in the static constructor and shared by every instance, one for each
        /// direction of the open/closed change.
        /// </summary>
        internal static readonly StateChangeEventArgs closedEventArgs;
        internal static readonly StateChangeEventArgs openedEventArgs;
        private CloneableRecord record;

        protected abstract void Activate();
        internal abstract void EnlistTransaction(Transaction transaction);
        internal abstract void Deactivate();
        protected abstract void ReleaseResources();
        internal abstract void SetDatabaseName(string databaseName);
        internal abstract string GetConnectionString();

        static ConnectionBase()
        {
            closedEventArgs = new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed);
            openedEventArgs = new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open);
        }

        protected ConnectionBase(ConnectionFactory connectionFactory, ProviderConnection parent, int slot)
        {
            factory = connectionFactory;
            createdTime = DateTime.UtcNow;
            parentConnection = parent;
            // trackResurrection is false, so the target is dropped as soon as the owner is
            // collected, before finalization.
            owner = new WeakReference(null, false);
            readers = new List<WeakReference>();
            tracker = new ConnectionTracker(this);
            poolSlot = slot;
        }

        internal ConnectionPool Pool
        {
            get { return pool; }
            set { pool = value; }
        }

        internal ProviderConnection ParentConnection
        {
            get { return parentConnection; }
        }

        /// <summary>
        /// Adds an entry on every call without checking for duplicates, so a reader tracked twice
        /// needs two UntrackReader calls.
        /// </summary>
        internal void TrackReader(DbDataReader reader)
        {
            WeakReference reference = new WeakReference(reader);
            readers.Add(reference);
        }

        /// <summary>
        /// Removes only the first live entry whose target is this same object; an untracked or
        /// already collected reader leaves the list unchanged.
        /// </summary>
        internal void UntrackReader(DbDataReader reader)
        {
            foreach (WeakReference reference in readers)
            {
                // The cast to object makes this a reference comparison, so an overloaded equality
                // on the reader type is not used.
                if (reference.IsAlive && reference.Target == (object)reader)
                {
                    readers.Remove(reference);
                    // Returning right after Remove matters: continuing the foreach over the
                    // changed list would throw InvalidOperationException.
                    return;
                }
            }
        }

        internal bool IsClosingReaders
        {
            get { return closingReaders; }
        }

        internal int CountLiveReaders()
        {
            // Walks from the end so RemoveAt does not shift entries not yet visited. Example:
            // three entries with the middle one dead: index 3 keeps [2], index 2 removes [1],
            // index 1 keeps [0], and 2 is returned.
            for (int index = readers.Count; index > 0; index--)
            {
                WeakReference reference = readers[index - 1];
                if (!reference.IsAlive)
                {
                    readers.RemoveAt(index - 1);
                }
            }
            // The count is a snapshot; a counted reader may still be collected right afterwards.
            return readers.Count;
        }

        internal void CloseTrackedReaders()
        {
            closingReaders = true;
            try
            {
                // Each pass handles the front entry and then removes it, so the loop ends once the
                // list is empty; dead entries are dropped without any Close call.
                while (readers.Count > 0)
                {
                    WeakReference reference = readers[0];
                    if (reference.IsAlive)
                    {
                        try
                        {
                            DbDataReader reader = (DbDataReader)reference.Target;
                            if (ExceptionTracer.TraceLevel > 0)
                            {
                                ExceptionTracer.EnterCall();
                            }
                            reader.Close();
                            if (ExceptionTracer.TraceLevel > 0)
                            {
                                ExceptionTracer.ExitCall();
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionTracer.TraceException(ex);
                        }
                    }
                    readers.RemoveAt(0);
                }
            }
            finally
            {
                closingReaders = false;
            }
        }

        internal bool IsOwnerAlive
        {
            get { return owner.IsAlive; }
        }

        internal object Owner
        {
            get { return owner.Target; }
            set { owner.Target = value; }
        }

        internal DateTime CreatedTime
        {
            get { return createdTime; }
        }

        internal int AgeInSeconds
        {
            get
            {
                // Casting TotalSeconds to int truncates toward zero, so 90.7 seconds gives 90.
                // Using UtcNow matches the UTC creation time, so a local time-zone shift does not
                // change the age.
                TimeSpan age = DateTime.UtcNow.Subtract(createdTime);
                return (int)age.TotalSeconds;
            }
        }

        internal bool IsInvalidated
        {
            get { return isInvalidated; }
            set { isInvalidated = value; }
        }

        protected bool IsPooled
        {
            get { return isPooled; }
        }

        /// <summary>
        /// The factory picks the schema for this connection. The schema then builds the table for
        /// the named collection, filtered by restrictions, using both the public connection and
        /// this one.
        /// </summary>
        internal DataTable GetSchemaTable(DbConnection connection, string collectionName, string[] restrictions)
        {
            MetaDataSchema schema = factory.GetMetaDataSchema(this);
            return schema.BuildCollectionTable(collectionName, restrictions, connection, this);
        }

        internal Transaction EnlistedTransaction
        {
            get { return enlistedTransaction; }
        }

        internal virtual CommandBase CreateCommand()
        {
            // The base always throws; subclasses that support commands override this.
            throw ExceptionFactory.CreateNotSupportedException();
        }

        /// <summary>
        /// Empty by default; subclasses override it to react when the transaction changes.
        /// </summary>
        protected virtual void OnTransactionChanged(Transaction transaction)
        {
        }

        internal virtual TraceOptions TraceOptions
        {
            get { return traceOptions; }
            // Keeps the tracker's options in step with the connection's.
            set
            {
                traceOptions = value;
                tracker.TraceOptions = value;
            }
        }

        internal CloneableRecord Record
        {
            get { return record; }
            set { record = value; }
        }
    }
}
