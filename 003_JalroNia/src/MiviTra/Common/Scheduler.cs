/*
 * Four variants of OrderedConnectionPool, each overriding GetInsertIndex to pick the position in
 * the shared orderedConnections list where a connection is placed. Two place by position alone (at
 * the end or at the front); the other two place by checkoutCount, so the list stays sorted only if
 * every insert goes through the same variant.
 */
using MiviTra.Common;
namespace MiviTra.Common
{
    internal class AscendingInsertion : OrderedConnectionPool
    {
        internal AscendingInsertion(ConnectionStringOptions options, CommonIdentity userKey, ConnectionPoolManager poolManager)
            : base(options, userKey, poolManager)
        {
        }

        protected override int GetInsertIndex(PooledConnection connection)
        {
            // Stops at the first entry with a strictly larger checkoutCount, so ties go after
            // equal entries: counts [1,3,3,5] with a new 3 gives index 3.
            int index = 0;
            for (index = 0; index < this.orderedConnections.Count; ++index)
            {
                if (connection.checkoutCount < this.orderedConnections[index].checkoutCount)
                    break;
            }
            return index;
        }
    }
    internal class AppendInsertion : OrderedConnectionPool
    {
        internal AppendInsertion(ConnectionStringOptions options, CommonIdentity userKey, ConnectionPoolManager poolManager)
            : base(options, userKey, poolManager)
        {
        }

        protected override int GetInsertIndex(PooledConnection connection)
        {
            // An index equal to Count places the connection at the end; an empty list gives 0.
            return this.orderedConnections.Count;
        }
    }
    internal class DescendingInsertion : OrderedConnectionPool
    {
        internal DescendingInsertion(ConnectionStringOptions options, CommonIdentity userKey, ConnectionPoolManager poolManager)
            : base(options, userKey, poolManager)
        {
        }

        protected override int GetInsertIndex(PooledConnection connection)
        {
            int index = 0;
            for (index = 0; index < this.orderedConnections.Count; ++index)
            {
                // Mirrors the ascending scan with the comparison reversed: counts [5,3,3,1] with a
                // new 3 gives index 3, after equal entries.
                if (connection.checkoutCount > this.orderedConnections[index].checkoutCount)
                    break;
            }
            return index;
        }
    }
    internal class PrependInsertion : OrderedConnectionPool
    {
        internal PrependInsertion(ConnectionStringOptions options, CommonIdentity userKey, ConnectionPoolManager poolManager)
            : base(options, userKey, poolManager)
        {
        }

        protected override int GetInsertIndex(PooledConnection connection)
        {
            return 0;
        }
    }
}
