/*
 * Base for an object pooled by StatementCache. The cache reads and sets its key, size bucket and
 * release sequence, counts its hits, and calls OnAcquire and OnRelease with the reason for each
 * hand-out and return. ReturnToPool sends it back to the cache of the connection it was built for.
 */
using Database.Common;

namespace MiviTra.Common
{
	internal abstract class StatementCacheEntry
	{
		private CommonCursorKind bucket;

		private readonly StatementCache cache;

		protected string CacheKey;

		private bool disposed;

		private int sequence;

		/// <summary>
		/// Raised by the cache on each table hit and ranked by ReportTopHits.
		/// </summary>
		internal int HitCount;

		internal abstract void OnRelease(CommonIsolationMode reason);

		internal StatementCacheEntry(PooledConnection connection)
		{
			cache = connection.wrapper;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal string Key()
		{
			return CacheKey;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void Key(string value)
		{
			CacheKey = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal bool IsDisposed()
		{
			return disposed;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void IsDisposed(bool value)
		{
			disposed = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal CommonCursorKind Bucket()
		{
			return bucket;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void Bucket(CommonCursorKind value)
		{
			bucket = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal int Sequence()
		{
			return sequence;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal void Sequence(int value)
		{
			sequence = value;
		}

		internal virtual void OnAcquire(CommonTraceLevel source)
		{
		}

		internal void ReturnToPool()
		{
			cache.ReleaseEntry(this);
		}

		/// <summary>
		/// An entry without a key is stale by default, so ReleaseEntry never stores it in the
		/// table.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal virtual bool IsStale()
		{
			return CacheKey == null;
		}
	}
}
