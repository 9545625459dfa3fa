/*
 * Keeps each transaction's list of enlisted pooled connections. CreateSlot must run first, since
 * AddEnlistment silently drops connections for a transaction that has no slot. TakeEnlistment
 * hands out the most recently added connection. ReleaseEnlistment removes a connection and returns
 * it to the ConnectionPool. Each list has its own lock, and table changes lock the pool, never
 * before a list lock.
 */
using System.Collections;
using System.Collections.Generic;
using System.Transactions;
using MiviTra.Common;

namespace Database.Common {
    internal class EnlistmentPool : Hashtable {

		internal const string PoolRevisionTag = "$Revision:   1.3.4.0  $";

		internal EnlistmentPool(ConnectionPool enlistmentManager) {
			manager = enlistmentManager;
		}

        /// <summary>
        /// Returns null when there is no slot or the list is empty.
        /// </summary>
        internal PooledConnection TakeEnlistment(Transaction transaction) {
            PooledConnection result = null;
            List<PooledConnection> list = (List<PooledConnection>)this[transaction];

            if (list != null) {
                lock (list) {
                    int num = list.Count - 1;
										
                    if (num >= 0) {
                        result = list[num];
                        list.RemoveAt(num);
                    }
                }
            }

            return result;
        }

        internal void AddEnlistment(Transaction transaction, PooledConnection enlistment) {
            List<PooledConnection> list = (List<PooledConnection>)this[transaction];
            if (list != null) {
                lock (list) {
                    list.Add(enlistment);
                }
            }
        }

        /// <summary>
        /// The key is a clone of the transaction, and lookups with the caller's instance still find
        /// it because Transaction equality treats a clone like its source. The check repeats under
        /// the pool lock; if another thread added the slot first, finally disposes the unused
        /// clone.
        /// </summary>
        internal void CreateSlot(Transaction transaction) {
            List<PooledConnection> list = (List<PooledConnection>)this[transaction];
            if (list == null) {
                Transaction clone = null;
                list = new List<PooledConnection>(2);
                try {
                    clone = transaction.Clone();

                    lock (this) {
                        if ((List<PooledConnection>)this[transaction] == null) {
                            Add(clone, list);
                            clone = null;
                        }
                    }
                } finally {
                    if (clone != null) {
                        clone.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Once the list is empty, even if the connection was not in it, the slot is removed and
        /// the given transaction disposed. Only a connection that was found is restored to the
        /// manager, or destroyed when there is none.
        /// </summary>
        internal void ReleaseEnlistment(Transaction transaction, PooledConnection enlistment) {
            List<PooledConnection> list = (List<PooledConnection>)this[transaction];
            int num = -1;
            if (list != null) {
                lock (list) {
                    num = list.IndexOf(enlistment);
                    if (num >= 0) {
                        list.RemoveAt(num);
                    }

                    if (list.Count <= 0) {
                        lock (this) {
                            Remove(transaction);
                            transaction.Dispose();
                        }
                    }
                }
            }

            if (num >= 0) {
                if (manager != null) {
                    manager.RestoreConnection(enlistment);
                    return;
                }

                enlistment.Destroy();
            }
        }

        private ConnectionPool manager = null;
    }
}
