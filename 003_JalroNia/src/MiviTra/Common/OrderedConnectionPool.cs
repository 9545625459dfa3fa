/*
 * Keeps idle connections in one list whose order the subclass sets through GetInsertIndex, and
 * always hands out the connection at the front, so the insert position decides which connection is
 * reused next.
 */
using System;
using System.Collections.Generic;

namespace MiviTra.Common
{
	internal abstract class OrderedConnectionPool : ConnectionPool
	{
		protected readonly List<PooledConnection> orderedConnections;

		/// <summary>
		/// Must return a value from 0 to the current count inclusive, or List.Insert throws.
		/// </summary>
		protected abstract int GetInsertIndex(PooledConnection connection);

        internal OrderedConnectionPool(ConnectionStringOptions options, CommonIdentity identity, ConnectionPoolManager manager)
            : base( options, identity, manager )
        {
            this.orderedConnections = new List<PooledConnection>( this.GetMaxPoolSize() );
        }

        protected override int GetConnectionCount()
        {
            return this.orderedConnections.Count;
        }

        protected override void ClearConnections()
        {
            this.orderedConnections.Clear();
        }

        protected override void AddConnection(PooledConnection connection)
        {
            this.orderedConnections.Insert( this.GetInsertIndex( connection ), connection );
        }

        protected override bool RemoveConnection(PooledConnection connection)
        {
            return this.orderedConnections.Remove( connection );
        }

        /// <summary>
        /// Takes connections from index 0. ValidateConnection lowers the pooled counter for each
        /// one and destroys those pending removal, and the loop moves on to the next. Returns null
        /// once the list is empty.
        /// </summary>
        protected override PooledConnection TakeIdleConnection(object stateRecord)
        {
            PooledConnection connection = null;
            while (true)
            {
                if (this.orderedConnections.Count == 0)
                {
                    break;
                }
                connection = this.orderedConnections[0];
                this.orderedConnections.Remove( connection );
                if (this.ValidateConnection( connection ))
                {
                    return connection;
                }
                connection = null;
            }
            return null;
        }

        /// <summary>
        /// List.CopyTo throws if target is shorter than the list. StoreConnection's size check
        /// keeps the count within the maximum pool size that the snapshot is sized to.
        /// </summary>
        protected override int CopyConnections(PooledConnection[] target)
        {
            this.orderedConnections.CopyTo( target );
            return this.orderedConnections.Count;
        }
	}
}
