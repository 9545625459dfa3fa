/*
 * Provides the shared logic of a connection pool's idle storage, while derived classes decide how
 * idle connections are kept through GetCount, Clear, Insert, Remove, Dequeue and CopyTo.
 * Connections come back through Release or RemoveEntry. Both call TryRelease under a lock on the
 * pool object and, when it succeeds, raise the pooled-connection and peak counters outside the
 * lock. RefreshIdle runs idle connections through PrepareForUse one at a time, holding the lock
 * only while taking each one.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Security.Principal;
using System.Transactions;
using System.Net.Sockets;
using System.Data.SqlTypes;
using MiviTra.Common;


namespace Database.Common
{
    /// <summary>
    /// Base class for the idle lists of a connection pool.
    /// </summary>
    internal abstract partial class PoolBase
    {
        protected int Capacity;
        protected bool IsClosed;

        protected readonly ConnectionStringOptions Owner;
        protected readonly CommonIdentity Key;
        protected readonly ConnectionPool Connection;

        protected readonly CommonCounters Counters;

        private readonly StatusTracker status;

        private readonly List<ConnectionBase> trackedConnections;
        private ConnectionBase[] buffer;
        internal object Tag;

        protected abstract int GetCount();
        protected abstract void Clear();
        protected abstract void Insert(ConnectionBase connection);
        protected abstract bool Remove(ConnectionBase connection);
        protected abstract ConnectionBase Dequeue(object owner);
        protected abstract int CopyTo(ConnectionBase[] connections);

        /// <summary>
        /// The options must be the very same object, not merely equal, while the identity key is
        /// compared with Equals.
        /// </summary>
        internal bool MatchesOwnerAndKey(ConnectionStringOptions options, CommonIdentity key)
        {
            if (object.ReferenceEquals(Owner, options) && key.Equals(Key))
            {
                return true;
            }
            return false;
        }

        internal bool MatchesOwner(ConnectionStringOptions options)
        {
            if (object.ReferenceEquals(Owner, options))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shorthand for the two-argument overload with a null second argument.
        /// </summary>
        internal ConnectionBase FindForTransaction(Transaction transaction)
        {
            return FindForTransaction(transaction, null);
        }

        /// <summary>
        /// Called before removal from the pool (e.g. bad/stale connection).
        /// </summary>
        internal bool RemoveEntry(ConnectionBase connection)
        {
            bool released = false;
            lock (this)
            {
                trackedConnections.Remove(connection);          // Might not be there.
                released = TryRelease(connection);
            }
            if (released)
            {
                // Counters change only after the lock is left and only when TryRelease reports
                // success, so a rejected connection leaves them as they were.
                Counters.PooledConnectionsCounter.Increment();
                Counters.PeakPooledCounter.TakeMaxValueFrom(Counters.PooledConnectionsCounter);
            }
            return released;
        }

        /// <summary>
        /// Returns to the pool.
        /// </summary>
        internal void Release(ConnectionBase connection)
        {
            bool released = false;
            lock (this)
            {
                released = TryRelease(connection);
            }
            if (released)
            {
                Counters.PooledConnectionsCounter.Increment();
                Counters.PeakPooledCounter.TakeMaxValueFrom(Counters.PooledConnectionsCounter);
            }
        }

        internal StatusTracker Status
        {
            get { return status; }
        }

        /// <summary>
        /// Takes each idle connection, prepares it and returns it to the pool.
        /// </summary>
        private bool RefreshIdle()
        {
            // Reports whether at least one connection was taken, including one whose preparation
            // threw.
            bool refreshed = false;
            ConnectionBase connection;
            do
            {
                connection = null;
                lock (this)
                {
                    connection = TakeIdle();
                }
                // Prepare the connection outside of the lock since this can take some time ...
                if (connection != null)
                {
                    // If PrepareForUse or Release throws, the exception is swallowed and the
                    // connection is not handed back here; the loop goes on with the next idle
                    // connection.
                    try
                    {
                        connection.PrepareForUse();
                        Release(connection);
                    }
                    catch (Exception)
                    {
                        // Ignore exceptions.
                    }
                    refreshed = true;
                }
            } while (connection != null);
            return refreshed;
        }

        /// <summary>
        /// Reads the derived class's count without taking the pool lock.
        /// </summary>
        internal int Count
        {
            get { return GetCount(); }
        }
    }
}
