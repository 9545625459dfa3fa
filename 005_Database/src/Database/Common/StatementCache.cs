/*
 * Holds a connection's cached statements in a hashtable, together with per-cursor-kind counts, a
 * capacity and a kind limit that decide whether another statement may enter. ClearStatements
 * empties the cache, closing each statement first if asked to. CollectTopHits writes the three
 * highest use counts into a ConnectionStatistics.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Security.Principal;
using System.Transactions;
using System.Net.Sockets;
using System.Data.SqlTypes;


namespace Database.Common
{
    /// <summary>
    /// Cache of prepared statements of a connection.
    /// </summary>
    ///
    internal sealed class StatementCache
    {
        private readonly ConnectionBase connection;
        private readonly Hashtable statements;
        private readonly int maxStatements;
        private readonly CommonStatementCacheMode mode;
        internal readonly CommonCursorKind Limit;
        private CachedStatement pendingStatement;
        private int generation;
        /// <summary>
        /// Counts of cached statements per cursor kind, indexed by the kind's integer value, as
        /// CanAdd reads them.
        /// </summary>
        private int[] kindCounts;
        internal ConnectionStatistics Statistics;

        /// <summary>
        /// Clears the cached statements, closing them first if asked to.
        /// </summary>
        internal void ClearStatements(bool closeStatements)
        {
            CachedStatement statement;
            int index;
            try
            {
                if (closeStatements)
                {
                    if (pendingStatement != null)
                    {
                        pendingStatement.Close(CommonIsolationMode.Mode3);
                    }
                    foreach (DictionaryEntry entry in statements)
                    {
                        statement = (CachedStatement)entry.Value;
                        statement.Close(CommonIsolationMode.Mode3);
                    }
                }
            }
            finally
            {
                // Done in finally so that a throwing Close still leaves the cache empty, with no
                // pending statement and all kind counts zero.
                statements.Clear();
                pendingStatement = null;
                for (index = 0; index < kindCounts.Length; index++)
                    kindCounts[index] = 0;
            }
        }

        /// <summary>
        /// Returns true if the cache has room, or holds a statement that can be
        /// discarded to make room, for a statement of the given kind.
        /// </summary>
        internal bool CanAdd(CommonCursorKind kind)
        {
            if (kind >= Limit)
            {
                return false;
            }

            // Below capacity any kind under the limit fits. At capacity, a nonzero count at index
            // kind or above means a statement exists that can give up its place. Example: kind 1
            // with counts {3, 0, 2} finds 2 at index 2 and returns true.
            if (statements.Count < maxStatements)
            {
                return true;
            }

            for (int index = (int)kind; index < kindCounts.Length; index++)
            {
                if (kindCounts[index] != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Computes the top three statement use counts.
        /// </summary>
        internal void CollectTopHits(ConnectionStatistics statistics)
        {
            int top1 = 0;
            int top2 = 0;
            int top3 = 0;
            // Ties fill more than one slot: two statements used 5 times give top1 = 5 and top2 =
            // 5. Slots stay 0 when fewer than three statements are cached.
            foreach (DictionaryEntry entry in statements)
            {
                CachedStatement statement = (CachedStatement)entry.Value;
                if (statement.UseCount > top1)
                {
                    top3 = top2;
                    top2 = top1;
                    top1 = statement.UseCount;
                }
                else if (statement.UseCount > top2)
                {
                    top3 = top2;
                    top2 = statement.UseCount;
                }
                else if (statement.UseCount > top3)
                {
                    top3 = statement.UseCount;
                }
            }

            statistics.TopStatementHit1 = top1;
            statistics.TopStatementHit2 = top2;
            statistics.TopStatementHit3 = top3;
        }
    }
}
