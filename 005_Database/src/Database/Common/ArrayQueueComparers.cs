using MiviTra.Common;

namespace Database.Common
{
    // Class displays the minimum first.
    internal class AscendingInserter : ListPool
    {
        // Constructor
        internal AscendingInserter(ConnectionStringOptions options, CommonIdentity userId, ConnectionPool pool)
          : base(options, userId, pool)
        { }

        /// <summary>
        /// Scans for the insert position. The strict &lt; puts an item after any equal Tokens, so
        /// ties keep arrival order. Example: Tokens 2,5,5,9 with a new 5 gives index 3.
        /// </summary>
        override protected int GetIndex(ConnectionBase item)
        {
            int index = 0;
            // Search all items.
            for (index = 0; index < Items.Count; index++)
            {
                // If we passed the insert point, then stop.
                if (item.Token < Items[index].Token)
                    break;
            }

            // We return this location.
            return index;
        }
    }

    // Order is first in -> first processed.
    internal class AppendInserter : ListPool
    {
        // Constructor
        internal AppendInserter(ConnectionStringOptions options, CommonIdentity userId, ConnectionPool pool)
            : base(options, userId, pool)
        { }

        override protected int GetIndex(ConnectionBase item)
        {
            // Count is one past the last index, so the item lands at the end.
            return Items.Count;
        }
    }


    // Order is last in -> first processed.
    internal class PrependInserter : ListPool
    {
        // Constructor
        internal PrependInserter(ConnectionStringOptions options, CommonIdentity userId, ConnectionPool pool)
            : base(options, userId, pool)
        { }

        override protected int GetIndex(ConnectionBase item)
        {
            // Zero puts the newest item first, and it is valid even when the list is empty.
            return 0;
        }
    }


    // Class displays the maximum first.
    internal class DescendingInserter : ListPool
    {
        // Constructor
        internal DescendingInserter(ConnectionStringOptions options, CommonIdentity userId, ConnectionPool pool)
            : base(options, userId, pool)
        { }

        override protected int GetIndex(ConnectionBase item)
        {
            // An empty list, or no smaller Token, leaves index at Items.Count, so the item goes
            // last. The strict > places ties after existing equals.
            int index = 0;
            // Search all items.
            for (index = 0; index < Items.Count; index++)
            {
                // If we passed the insert point, then stop.
                if (item.Token > Items[index].Token)
                    break;
            }

            // We return this location.
            return index;
        }
    }
}
