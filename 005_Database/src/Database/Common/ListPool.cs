/*
 * Keeps idle pooled connections in a list whose insert positions come from the derived class's
 * GetIndex, and hands them out from the front.
 */
using System.Collections.Generic;

namespace Database.Common
{
    /// <summary>
    /// Idle list kept in a list ordered by the derived class.
    /// </summary>
    internal abstract partial class ListPool : PoolBase
    {
        protected readonly List<ConnectionBase> Items;

        protected abstract int GetIndex(ConnectionBase connection);

        protected override int GetCount()
        {
            return Items.Count;
        }

        protected override void Clear()
        {
            Items.Clear();
        }

        protected override void Insert(ConnectionBase connection)
        {
            Items.Insert(GetIndex(connection), connection);
        }

        protected override bool Remove(ConnectionBase connection)
        {
            return Items.Remove(connection);
        }

        /// <summary>
        /// Takes connections from the head until one passes IsReusable. Rejected connections are
        /// dropped from the list and not returned, and null comes back once the list is empty.
        /// </summary>
        protected override ConnectionBase Dequeue(object owner)
        {
            ConnectionBase connection = null;
            while (Items.Count != 0)
            {
                connection = Items[0];
                Items.Remove(connection);
                if (IsReusable(connection))
                {
                    return connection;
                }
                connection = null;
            }
            return null;
        }

        /// <summary>
        /// List.CopyTo throws if the array is shorter than Items.Count.
        /// </summary>
        protected override int CopyTo(ConnectionBase[] connections)
        {
            Items.CopyTo(connections);
            return Items.Count;
        }
    }
}
