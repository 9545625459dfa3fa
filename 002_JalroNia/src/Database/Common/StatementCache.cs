/*
 * Holds pooled statements in a hashtable, plus a distribution array indexed by Locale value, a
 * capacity and a Locale Limit. Release empties the cache, and can close each statement first.
 * HasRoom says whether a Locale may be added. GetTopUsage records the three highest reuse counts
 * in a stats history.
 */
using System;

using System.Collections;
using global::JalroNia.DB2;

namespace Database.Common
{

	internal sealed class StatementCache
	{
		private readonly Enlistment enlistment;

		private readonly Hashtable pools;

		private readonly int capacity;

		private readonly CommonStatementCacheMode mode;

		internal readonly Locale Limit;

		private CommonPooledStatement statementToReturn;

		private int activeCount;

		private int[] distribution;

		internal CommonStatsHistory Stats;

		internal void Release(bool closeResources)
		{
			CommonPooledStatement pooledStatement;
			try
			{
				if (closeResources)
				{
					if (statementToReturn != null)
					{
						statementToReturn.Close(ExceptionTypes.ERR_CONN_CLOSING);
					}
					IDictionaryEnumerator enumerator = pools.GetEnumerator();
					while (enumerator.MoveNext())
					{
						pooledStatement = (CommonPooledStatement)enumerator.Value;
						pooledStatement.Close(ExceptionTypes.ERR_CONN_CLOSING);
					}
				}
			}
			finally
			{
				// The finally block resets the table, the pending statement and the distribution
				// even if a Close call throws.
				pools.Clear();
				statementToReturn = null;
				for (int i = 0; i < distribution.Length; i++)
				{
					distribution[i] = 0;
				}
			}
		}

		internal bool HasRoom(Locale o)
		{
			// A Locale at or above Limit is refused even when the table has free slots.
			if (o >= Limit)
			{
				return false;
			}
			if (pools.Count < capacity)
			{
				return true;
			}
			// When the table is full, room exists only if some distribution entry at index o or
			// higher is nonzero; for example, o=2 with distribution[3]=1 returns true.
			for (int i = (int)o; i < distribution.Length; i++)
			{
				if (distribution[i] != 0)
				{
					return true;
				}
			}
			return false;
		}

		internal void GetTopUsage(CommonStatsHistory history)
		{
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			IDictionaryEnumerator enumerator = pools.GetEnumerator();
			CommonPooledStatement commonPooledStatement;
			while (enumerator.MoveNext())
			{
				commonPooledStatement = (CommonPooledStatement)enumerator.Value;
				// This tracks a running top three, where a new maximum shifts first and second
				// down; reuses 5, 7, 3 gives 7, 5, 3, and an empty table leaves all three at zero.
				if (commonPooledStatement.reuses > num)
				{
					num3 = num2;
					num2 = num;
					num = commonPooledStatement.reuses;
				}
				else if (commonPooledStatement.reuses > num2)
				{
					num3 = num2;
					num2 = commonPooledStatement.reuses;
				}
				else if (commonPooledStatement.reuses > num3)
				{
					num3 = commonPooledStatement.reuses;
				}
			}
			history.statsFirstPlace = num;
			history.statsSecondPlace = num2;
			history.statsThirdPlace = num3;
		}
	}
}
