using System.Collections;
using System.Collections.Generic;
using System.Transactions;
using Database.Common;

namespace Database.Common {
    internal class EnlistmentPool : Hashtable {

		internal const string PoolRevisionTag = "$Revision:   1.3.4.0  $";

		internal EnlistmentPool(EnlistmentManager enlistmentManager) {
			manager = enlistmentManager;
		}

        internal Enlistment TakeEnlistment(Transaction transaction) {
            Enlistment result = null;
            List<Enlistment> list = (List<Enlistment>)this[transaction];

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

        internal void AddEnlistment(Transaction transaction, Enlistment enlistment) {
            List<Enlistment> list = (List<Enlistment>)this[transaction];
            if (list != null) {
                lock (list) {
                    list.Add(enlistment);
                }
            }
        }

        internal void CreateSlot(Transaction transaction) {
            List<Enlistment> list = (List<Enlistment>)this[transaction];
            if (list == null) {
                Transaction clone = null;
                list = new List<Enlistment>(2);
                try {
                    clone = transaction.Clone();

                    lock (this) {
                        if ((List<Enlistment>)this[transaction] == null) {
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

        internal void ReleaseEnlistment(Transaction transaction, Enlistment enlistment) {
            List<Enlistment> list = (List<Enlistment>)this[transaction];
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
                    manager.d(enlistment);
                    return;
                }

                enlistment.cl();
            }
        }

        private EnlistmentManager manager = null;
    }
}
