/*
 * Keeps idle pooled connections in a list sorted by a ticks key. Those whose context HasValue are
 * also indexed by that context, so a request can get back a connection opened for an equal
 * context. AddConnection computes the key as the current time plus the context's Index in
 * milliseconds and writes it into the context's Length, which RemoveConnection and
 * TakeIdleConnection use to find the entry again. TakeIdleConnection tries the context index
 * first, then the entries whose key has passed, and takes a not-yet-due entry only when the pool
 * is full or that entry's Index is below the requested one. Every path that removes a connection
 * from one collection also removes it from the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace MiviTra.Common
{
	internal class ContextMatchingConnectionPool : ConnectionPool
	{
		/// <summary>
		/// Sorted ascending by key, so Values[0] is always the entry that comes due first.
		/// </summary>
		private readonly SortedList<long, PooledConnection> idleConnections;
		/// <summary>
		/// Maps a cloned context to the list of idle connections with an equal context; lookups
		/// depend on that context type's Equals and GetHashCode.
		/// </summary>
		private readonly Hashtable connectionsByContext;
		internal ContextMatchingConnectionPool(ConnectionStringOptions options, CommonIdentity userKey, ConnectionPoolManager manager) : base(options, userKey, manager)
		{
			this.idleConnections = new SortedList<long, PooledConnection>(this.GetMaxPoolSize());
			this.connectionsByContext = new Hashtable(this.GetMaxPoolSize());
		}
		protected override int GetConnectionCount()
		{
			// Counts only idle entries, not connections that have been taken out.
			return this.idleConnections.Count;
		}
		protected override void ClearConnections()
		{
			this.connectionsByContext.Clear();
			this.idleConnections.Clear();
		}
		protected override void AddConnection(PooledConnection connection)
		{
			// Example: Index 500 at time T gives T + 500 × 10,000 = T + 5,000,000 ticks. A second
			// connection landing on the same key gets T + 5,000,001, because SortedList rejects
			// duplicate keys.
			long key = this.GetExpiryTicks(connection.GetConnectionContext().Index);
			while (this.idleConnections.ContainsKey(key))
			{
				key += 1L;
			}
			this.idleConnections.Add(key, connection);
			if (connection.GetConnectionContext().HasValue)
			{
				this.AddToContextIndex(connection);
			}
			// The final key is written back so removal can find the entry by key instead of
			// searching the values.
			connection.GetConnectionContext().Length = key;
		}
		protected override bool RemoveConnection(PooledConnection connection)
		{
			// Harmless for connections that were never indexed, since a missing list is skipped.
			this.RemoveFromContextIndex(connection);
			return this.idleConnections.Remove(connection.GetConnectionContext().Length);
		}
		protected override int CopyConnections(PooledConnection[] connections)
		{
			int count = 0;
			foreach (KeyValuePair<long, PooledConnection> current in this.idleConnections)
			{
				connections[count++] = current.Value;
			}
			return count;
		}
		protected override PooledConnection TakeIdleConnection(object state)
		{
			CloneableRecord record = (CloneableRecord)state;
			PooledConnection connection;
			// Matching connections are taken whatever their key; one that fails validation has
			// already left both collections, and the next match is tried.
			while ((connection = this.TakeIndexedConnection(record)) != null)
			{
				this.idleConnections.Remove(connection.GetConnectionContext().Length);
				if (this.ValidateConnection(connection))
				{
					return connection;
				}
			}
			while (true)
			{
				connection = this.idleConnections.Count > 0 ? this.idleConnections.Values[0] : null;
				// Stops at the first entry whose key still lies in the future; since the list is
				// sorted, every later entry is in the future too.
				if (connection == null || connection.GetConnectionContext().Length > this.GetExpiryTicks(0))
				{
					break;
				}
				this.RemoveFromContextIndex(connection);
				this.idleConnections.RemoveAt(0);
				if (this.ValidateConnection(connection))
				{
					return connection;
				}
			}
			// Below the maximum size, a not-yet-due head entry is taken only if its Index is lower
			// than the requested record's; otherwise null is returned.
			if (this.totalConnections < this.GetMaxPoolSize())
			{
				if (connection == null || connection.GetConnectionContext().Index >= record.Index)
				{
					return null;
				}
			}
			// Reached when the pool is full or the head's Index is lower; the head is then taken
			// even though its key has not passed.
			if (connection != null)
			{
				this.RemoveFromContextIndex(connection);
				this.idleConnections.RemoveAt(0);
				if (this.ValidateConnection(connection))
				{
					return connection;
				}
			}
			return null;
		}
		private PooledConnection TakeIndexedConnection(CloneableRecord record)
		{
			PooledConnection result = null;
			// Takes from the front, so connections with equal contexts are reused in the order
			// they were added.
			List<PooledConnection> list = (List<PooledConnection>)this.connectionsByContext[record];
			if (list != null && list.Count > 0)
			{
				result = list[0];
				list.RemoveAt(0);
			}
			return result;
		}
		private void AddToContextIndex(PooledConnection connection)
		{
			List<PooledConnection> list = (List<PooledConnection>)this.connectionsByContext[connection.GetConnectionContext()];
			if (list == null)
			{
				list = new List<PooledConnection>(5);
				this.connectionsByContext.Add(connection.GetConnectionContext().Clone(), list);
			}
			list.Add(connection);
		}
		private void RemoveFromContextIndex(PooledConnection connection)
		{
			List<PooledConnection> list = (List<PooledConnection>)this.connectionsByContext[connection.GetConnectionContext()];
			if (list != null)
			{
				list.Remove(connection);
			}
		}
		private long GetExpiryTicks(int milliseconds)
		{
			// TicksPerMillisecond is a long, so the product is computed in 64 bits; 2000 ms adds
			// 20,000,000 ticks to the local time.
			return DateTime.Now.Ticks + milliseconds * TimeSpan.TicksPerMillisecond;
		}
	}
}
