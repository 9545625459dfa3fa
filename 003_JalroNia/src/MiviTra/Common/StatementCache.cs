/*
 * Keeps a per-connection pool of reusable statement entries keyed by string, holding up to
 * maxEntries idle entries plus one spare slot. AcquireEntry takes an entry out of the table while
 * it is in use. ReleaseEntry, reached through the entry's ReturnToPool, puts it back, makes it the
 * spare or drops it. Each entry carries a size bucket and a release sequence. When the table is
 * full, EvictEntry removes the entry in the largest bucket, the earliest released among ties.
 * bucketCounts tracks how many idle entries sit in each bucket. Hit, miss and replace counts go to
 * the connection's statistics object when there is one.
 */
using System;
using System.Collections;
using Database.Common;

namespace MiviTra.Common
{
	internal sealed class StatementCache
	{
		private readonly PooledConnection connection;

		private readonly Hashtable entries;

		private readonly int maxEntries;

		private readonly CommonStatementCacheMode cacheMode;

		/// <summary>
		/// Sizes at or above this bypass the table and can only use the spare slot; bucketCounts
		/// has one slot for each size below it.
		/// </summary>
		internal readonly CommonCursorKind SizeLimit;

		/// <summary>
		/// Single idle entry kept outside the table, reusable for any key or size.
		/// </summary>
		private StatementCacheEntry spareEntry;

		/// <summary>
		/// Incremented on every release into the table, so a lower Sequence means an earlier
		/// release.
		/// </summary>
		private int sequence;

		private int[] bucketCounts;

		internal ConnectionStatistics Statistics;

		internal StatementCache(PooledConnection pooledConnection)
		{
			connection = pooledConnection;
			Statistics = connection.GetConnectionSettings();
			maxEntries = pooledConnection.GetOptions().GetMaxStatementCacheSize();
			cacheMode = pooledConnection.GetOptions().GetStatementCacheMode();
			if (maxEntries == 0)
			{
				SizeLimit = CommonCursorKind.Kind0;
			}
			else if (cacheMode == CommonStatementCacheMode.Auto)
			{
				SizeLimit = CommonCursorKind.Kind2;
			}
			else
			{
				SizeLimit = CommonCursorKind.Kind5;
			}
			entries = new Hashtable();
			bucketCounts = new int[(int)SizeLimit];
		}

		internal StatementCacheEntry AcquireEntry(string key, CommonCursorKind size)
		{
			StatementCacheEntry entry;
			CommonTraceLevel source;
			// Oversize requests skip lookup and statistics: they reuse the spare if there is one,
			// or else get a new entry.
			if (size >= SizeLimit)
			{
				entry = spareEntry;
				if (entry == null)
				{
					entry = connection.GetTransactionInfo();
					source = CommonTraceLevel.Level0;
				}
				else
				{
					spareEntry = null;
					source = CommonTraceLevel.Level1;
				}
			}
			else
			{
				// On a miss the order is: the spare, then a new entry while the table has room,
				// then an eviction among entries of this size or larger, then a new entry.
				entry = (StatementCacheEntry)entries[key];
				if (entry == null)
				{
					if (Statistics != null)
					{
						Statistics.StatementCacheMisses++;
					}
					if (spareEntry != null)
					{
						entry = spareEntry;
						spareEntry = null;
						source = CommonTraceLevel.Level1;
					}
					else if (entries.Count < maxEntries)
					{
						entry = connection.GetTransactionInfo();
						source = CommonTraceLevel.Level0;
					}
					else
					{
						entry = EvictEntry(size);
						if (entry == null)
						{
							entry = connection.GetTransactionInfo();
							source = CommonTraceLevel.Level0;
						}
						else
						{
							if (Statistics != null)
							{
								Statistics.StatementCacheReplaces++;
							}
							source = CommonTraceLevel.Level2;
						}
					}
				}
				else
				{
					if (Statistics != null)
					{
						Statistics.StatementCacheHits++;
					}
					entry.HitCount++;
					// A hit leaves the table while in use. Its bucket count is lowered here,
					// before Bucket(size) below overwrites the old bucket; the other order would
					// decrement the wrong slot.
					entries.Remove(key);
					bucketCounts[(int)entry.Bucket()]--;
					source = CommonTraceLevel.Level3;
				}
			}
			// Every path assigns the requested size. source tells OnAcquire whether the entry is
			// new, the spare, an evicted one or a hit.
			entry.Bucket(size);
			entry.OnAcquire(source);
			return entry;
		}

		internal void ReleaseEntry(StatementCacheEntry entry)
		{
			// Disposed entries are released with Mode0 and not kept. Oversize or stale entries,
			// and those whose key is already cached, can only become the spare; otherwise they are
			// released with Mode3.
			if (entry.IsDisposed())
			{
				entry.OnRelease(CommonIsolationMode.Mode0);
			}
			else if (entry.Bucket() >= SizeLimit || entry.IsStale() || entries.ContainsKey(entry.Key()))
			{
				if (spareEntry == null)
				{
					entry.OnRelease(CommonIsolationMode.Mode1);
					spareEntry = entry;
				}
				else
				{
					entry.OnRelease(CommonIsolationMode.Mode3);
				}
			}
			else
			{
				// Release order is recorded before storing, making this entry the newest in its
				// bucket for eviction.
				entry.Sequence(++sequence);
				if (entries.Count < maxEntries)
				{
					entry.OnRelease(CommonIsolationMode.Mode2);
					entries.Add(entry.Key(), entry);
					bucketCounts[(int)entry.Bucket()]++;
					return;
				}
				// With the table full, an idle entry of this bucket or larger is evicted to make
				// space. If none exists, this entry is handled like one that cannot be cached.
				StatementCacheEntry evicted = EvictEntry(entry.Bucket());
				if (evicted == null)
				{
					if (spareEntry == null)
					{
						entry.OnRelease(CommonIsolationMode.Mode1);
						spareEntry = entry;
						return;
					}
					entry.OnRelease(CommonIsolationMode.Mode3);
				}
				else
				{
					// The evicted entry moves into a free spare slot as it is, with no OnRelease
					// call; otherwise it is released with Mode3.
					if (spareEntry == null)
					{
						spareEntry = evicted;
					}
					else
					{
						evicted.OnRelease(CommonIsolationMode.Mode3);
					}
					entry.OnRelease(CommonIsolationMode.Mode2);
					entries.Add(entry.Key(), entry);
					bucketCounts[(int)entry.Bucket()]++;
				}
			}
		}

		/// <summary>
		/// With release true, the spare and every cached entry are released with Mode3. The finally
		/// block empties the cache even if one of those calls throws. Entries currently acquired
		/// are not in the table and are untouched.
		/// </summary>
		internal void Flush(bool release)
		{
			try
			{
				if (release)
				{
					if (spareEntry != null)
					{
						spareEntry.OnRelease(CommonIsolationMode.Mode3);
					}
					foreach (DictionaryEntry item in entries)
					{
						StatementCacheEntry entry = (StatementCacheEntry)item.Value;
						entry.OnRelease(CommonIsolationMode.Mode3);
					}
				}
			}
			finally
			{
				entries.Clear();
				spareEntry = null;
				for (int i = 0; i < bucketCounts.Length; i++)
				{
					bucketCounts[i] = 0;
				}
			}
		}

		/// <summary>
		/// Follows ReleaseEntry's choices: true when a slot is free or an idle entry of this size
		/// or larger could be evicted. For example, with the table full and only smaller-bucket
		/// entries idle, it returns false.
		/// </summary>
		internal bool HasRoomFor(CommonCursorKind size)
		{
			if (size >= SizeLimit)
			{
				return false;
			}
			if (entries.Count < maxEntries)
			{
				return true;
			}
			for (int i = (int)size; i < bucketCounts.Length; i++)
			{
				if (bucketCounts[i] != 0)
				{
					return true;
				}
			}
			return false;
		}

		private StatementCacheEntry EvictEntry(CommonCursorKind size)
		{
			// This count scan from size upward only decides whether any candidate exists.
			bool flag = false;
			int num = (int)size;
			while (true)
			{
				if (num < bucketCounts.Length)
				{
					if (bucketCounts[num] != 0)
					{
						flag = true;
						break;
					}
					num++;
					continue;
				}
				break;
			}
			if (!flag)
			{
				return null;
			}
			DictionaryEntry dictionaryEntry = default(DictionaryEntry);
			StatementCacheEntry victim = null;
			// The victim is the largest-bucket entry overall, which is at least size since the
			// scan found one, and ties go to the lowest sequence. For example, buckets 1 (seq 5),
			// 3 (seq 9) and 3 (seq 2) yield the bucket-3 entry with seq 2.
			foreach (DictionaryEntry item in entries)
			{
				if (victim == null)
				{
					dictionaryEntry = item;
					victim = (StatementCacheEntry)dictionaryEntry.Value;
					continue;
				}
				StatementCacheEntry candidate = (StatementCacheEntry)item.Value;
				if (candidate.Bucket() > victim.Bucket())
				{
					dictionaryEntry = item;
					victim = (StatementCacheEntry)dictionaryEntry.Value;
				}
				else if (candidate.Bucket() == victim.Bucket() && candidate.Sequence() < victim.Sequence())
				{
					dictionaryEntry = item;
					victim = (StatementCacheEntry)dictionaryEntry.Value;
				}
			}
			entries.Remove(dictionaryEntry.Key);
			bucketCounts[(int)victim.Bucket()]--;
			return victim;
		}

		/// <summary>
		/// Only idle entries in the table are ranked, so entries currently in use are left out. For
		/// example, hit counts 7, 4, 9 give 9, 7, 4; equal values fill separate places, and
		/// unfilled places stay 0.
		/// </summary>
		internal void ReportTopHits(ConnectionStatistics statistics)
		{
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			foreach (DictionaryEntry item in entries)
			{
				StatementCacheEntry entry = (StatementCacheEntry)item.Value;
				if (entry.HitCount > num)
				{
					num3 = num2;
					num2 = num;
					num = entry.HitCount;
				}
				else if (entry.HitCount > num2)
				{
					num3 = num2;
					num2 = entry.HitCount;
				}
				else if (entry.HitCount > num3)
				{
					num3 = entry.HitCount;
				}
			}
			statistics.StatementCacheTopHit1 = num;
			statistics.StatementCacheTopHit2 = num2;
			statistics.StatementCacheTopHit3 = num3;
		}
	}
}
