/*
 * Accumulates one connection's network and command counters and turns them into a table of named
 * statistics. Socket I/O is bracketed by StartSocketRead/EndSocketRead and
 * StartSocketWrite/EndSocketWrite pairs. A BeginDisposeUnread/EndDisposeUnread window marks the
 * reads that only drain unread rows. CountCommand sorts each executed command into a counter. The
 * internal packet, round-trip, row and statement-cache counters change here only on reset; the
 * statement cache raises its hit, miss and replace counts directly. AddStatistics or ToDictionary
 * takes a snapshot of everything: it converts ticks to seconds and derives per-read, per-write and
 * per-round-trip averages. ResetStatistics zeroes it all.
 */
using System.Data;
using MiviTra.Parser;
using System.Collections;
using System.Diagnostics;

namespace MiviTra.Common
{
	internal class ConnectionStatistics
	{
		/// <summary>
		/// Runs only between StartSocketRead and EndSocketRead. Stop does not clear it, so
		/// ElapsedTicks is the total read time over all reads since the last reset.
		/// </summary>
		private Stopwatch readStopwatch = new Stopwatch();

		/// <summary>
		/// Cumulative read ticks as of the previous EndSocketRead, the base used to get the
		/// duration of the latest read alone.
		/// </summary>
		private long lastReadTicks;

		private long maxReadTicks;

		private long socketReads;

		private long bytesReceived;

		private long maxBytesPerRead;

		private Stopwatch writeStopwatch = new Stopwatch();

		private long lastWriteTicks;

		private long maxWriteTicks;

		private long socketWrites;

		private long bytesSent;

		private long maxBytesPerWrite;

		/// <summary>
		/// Times the BeginDisposeUnread/EndDisposeUnread windows, added together across windows
		/// until ResetStatistics.
		/// </summary>
		private Stopwatch disposeStopwatch = new Stopwatch();

		private long disposeReads;

		private long disposeBytes;

		/// <summary>
		/// While true, EndSocketRead also charges each read to disposeReads and disposeBytes.
		/// </summary>
		private bool disposingUnread;

		internal long IduCount;

		internal long SelectCount;

		internal long StoredProcedureCount;

		internal long DdlCount;

		internal long PacketsReceived;

		internal long PacketsSent;

		internal long ServerRoundTrips;

		internal long SelectRowsRead;

		internal long StatementCacheHits;

		internal long StatementCacheMisses;

		internal long StatementCacheReplaces;

		/// <summary>
		/// The three largest hit counts among idle cached statements, written by
		/// StatementCache.ReportTopHits while AddStatistics runs.
		/// </summary>
		internal long StatementCacheTopHit1;

		internal long StatementCacheTopHit2;

		internal long StatementCacheTopHit3;

		internal void StartSocketRead()
		{
			readStopwatch.Start();
		}

		internal void EndSocketRead(int bytes)
		{
			readStopwatch.Stop();
			socketReads++;
			bytesReceived += bytes;
			if ((long)bytes > maxBytesPerRead)
			{
				maxBytesPerRead = bytes;
			}
			// Duration of this read is the cumulative ticks now minus the cumulative ticks after
			// the previous read. For example, 100 ticks before and 140 now gives a 40-tick read,
			// which then competes for the maximum.
			long num = readStopwatch.ElapsedTicks - lastReadTicks;
			if (num > maxReadTicks)
			{
				maxReadTicks = num;
			}
			// Recorded after the maximum check so the next read is measured from this point.
			lastReadTicks = readStopwatch.ElapsedTicks;
			// Reads inside a dispose window count in both the general totals above and the dispose
			// totals.
			if (disposingUnread)
			{
				disposeReads++;
				disposeBytes += bytes;
			}
		}

		internal void StartSocketWrite()
		{
			writeStopwatch.Start();
		}

		internal void EndSocketWrite(int bytes)
		{
			writeStopwatch.Stop();
			socketWrites++;
			bytesSent += bytes;
			if ((long)bytes > maxBytesPerWrite)
			{
				maxBytesPerWrite = bytes;
			}
			// Same delta technique as reads: cumulative write ticks minus the cumulative ticks
			// after the previous write.
			long num = writeStopwatch.ElapsedTicks - lastWriteTicks;
			if (num > maxWriteTicks)
			{
				maxWriteTicks = num;
			}
			lastWriteTicks = writeStopwatch.ElapsedTicks;
		}

		internal void BeginDisposeUnread()
		{
			disposingUnread = true;
			disposeStopwatch.Start();
		}

		internal void EndDisposeUnread()
		{
			disposeStopwatch.Stop();
			disposingUnread = false;
		}

		internal void CountCommand(CommandType commandType, BaseSQL statement)
		{
			// TableDirect counts as a select, and stored procedures are counted by command type
			// alone. So statement is only dereferenced for other command types and must be
			// non-null then.
			if (commandType == CommandType.TableDirect)
			{
				SelectCount++;
				return;
			}
			if (commandType == CommandType.StoredProcedure)
			{
				StoredProcedureCount++;
				return;
			}
			// Statement types not listed in this switch add to no counter.
			switch (statement.getType())
			{
			case BaseSQL.SQL_DML_INSERT_TABLE:
			case BaseSQL.SQL_DML_UPDATE_TABLE:
			case BaseSQL.SQL_DML_DELETE_TABLE:
				IduCount++;
				break;
			case BaseSQL.SQL_DML_SELECT:
				SelectCount++;
				break;
			case BaseSQL.SQL_DDL_CREATE_TABLE:
			case BaseSQL.SQL_DDL_UNKNOWN_CREATE_STMT:
				DdlCount++;
				break;
			}
		}

		/// <summary>
		/// Every value goes in through Hashtable.Add, which throws on an existing key, so values
		/// must not already hold any of these names; ToDictionary passes a new table.
		/// </summary>
		internal virtual void AddStatistics(PooledConnection connection, Hashtable values)
		{
			// A negative total is reported as long.MaxValue, as a double for times. Otherwise
			// ticks are divided by Stopwatch.Frequency to give seconds; for example, 2,500,000
			// ticks at a frequency of 10,000,000 gives 0.25.
			if (readStopwatch.ElapsedTicks < 0)
			{
				values.Add("SocketReadTime", 9.223372036854776E+18);
			}
			else
			{
				values.Add("SocketReadTime", (double)readStopwatch.ElapsedTicks / (double)Stopwatch.Frequency);
			}
			if (maxReadTicks < 0)
			{
				values.Add("MaxSocketReadTime", 9.223372036854776E+18);
			}
			else
			{
				values.Add("MaxSocketReadTime", (double)maxReadTicks / (double)Stopwatch.Frequency);
			}
			// Counters follow the same rule: a negative value is reported as long.MaxValue.
			if (socketReads < 0)
			{
				values.Add("SocketReads", long.MaxValue);
			}
			else
			{
				values.Add("SocketReads", socketReads);
			}
			if (bytesReceived < 0)
			{
				values.Add("BytesReceived", long.MaxValue);
			}
			else
			{
				values.Add("BytesReceived", bytesReceived);
			}
			if (maxBytesPerRead < 0)
			{
				values.Add("MaxBytesPerSocketRead", long.MaxValue);
			}
			else
			{
				values.Add("MaxBytesPerSocketRead", maxBytesPerRead);
			}
			if (writeStopwatch.ElapsedTicks < 0)
			{
				values.Add("SocketWriteTime", 9.223372036854776E+18);
			}
			else
			{
				values.Add("SocketWriteTime", (double)writeStopwatch.ElapsedTicks / (double)Stopwatch.Frequency);
			}
			if (maxWriteTicks < 0)
			{
				values.Add("MaxSocketWriteTime", 9.223372036854776E+18);
			}
			else
			{
				values.Add("MaxSocketWriteTime", (double)maxWriteTicks / (double)Stopwatch.Frequency);
			}
			if (socketWrites < 0)
			{
				values.Add("SocketWrites", long.MaxValue);
			}
			else
			{
				values.Add("SocketWrites", socketWrites);
			}
			if (bytesSent < 0)
			{
				values.Add("BytesSent", long.MaxValue);
			}
			else
			{
				values.Add("BytesSent", bytesSent);
			}
			if (maxBytesPerWrite < 0)
			{
				values.Add("MaxBytesPerSocketWrite", long.MaxValue);
			}
			else
			{
				values.Add("MaxBytesPerSocketWrite", maxBytesPerWrite);
			}
			if (disposeStopwatch.ElapsedTicks < 0)
			{
				values.Add("TimeToDisposeOfUnreadRows", 9.223372036854776E+18);
			}
			else
			{
				values.Add("TimeToDisposeOfUnreadRows", (double)disposeStopwatch.ElapsedTicks / (double)Stopwatch.Frequency);
			}
			if (disposeReads < 0)
			{
				values.Add("SocketReadsToDisposeOfUnreadRows", long.MaxValue);
			}
			else
			{
				values.Add("SocketReadsToDisposeOfUnreadRows", disposeReads);
			}
			if (disposeBytes < 0)
			{
				values.Add("BytesReceivedToDisposeOfUnreadRows", long.MaxValue);
			}
			else
			{
				values.Add("BytesReceivedToDisposeOfUnreadRows", disposeBytes);
			}
			if (IduCount < 0)
			{
				values.Add("IDUCount", long.MaxValue);
			}
			else
			{
				values.Add("IDUCount", IduCount);
			}
			if (SelectCount < 0)
			{
				values.Add("SelectCount", long.MaxValue);
			}
			else
			{
				values.Add("SelectCount", SelectCount);
			}
			if (StoredProcedureCount < 0)
			{
				values.Add("StoredProcedureCount", long.MaxValue);
			}
			else
			{
				values.Add("StoredProcedureCount", StoredProcedureCount);
			}
			if (DdlCount < 0)
			{
				values.Add("DDLCount", long.MaxValue);
			}
			else
			{
				values.Add("DDLCount", DdlCount);
			}
			if (PacketsReceived < 0)
			{
				values.Add("PacketsReceived", long.MaxValue);
			}
			else
			{
				values.Add("PacketsReceived", PacketsReceived);
			}
			if (PacketsSent < 0)
			{
				values.Add("PacketsSent", long.MaxValue);
			}
			else
			{
				values.Add("PacketsSent", PacketsSent);
			}
			if (ServerRoundTrips < 0)
			{
				values.Add("ServerRoundTrips", long.MaxValue);
			}
			else
			{
				values.Add("ServerRoundTrips", ServerRoundTrips);
			}
			if (SelectRowsRead < 0)
			{
				values.Add("SelectRowsRead", long.MaxValue);
			}
			else
			{
				values.Add("SelectRowsRead", SelectRowsRead);
			}
			if (StatementCacheHits < 0)
			{
				values.Add("StatementCacheHits", long.MaxValue);
			}
			else
			{
				values.Add("StatementCacheHits", StatementCacheHits);
			}
			if (StatementCacheMisses < 0)
			{
				values.Add("StatementCacheMisses", long.MaxValue);
			}
			else
			{
				values.Add("StatementCacheMisses", StatementCacheMisses);
			}
			if (StatementCacheReplaces < 0)
			{
				values.Add("StatementCacheReplaces", long.MaxValue);
			}
			else
			{
				values.Add("StatementCacheReplaces", StatementCacheReplaces);
			}
			// With a connection, its statement cache writes the top three hit counts into this
			// object's fields before they are read below. Without one, all three are set to
			// long.MaxValue and stay so until reset or the next report.
			if (connection != null)
			{
				connection.wrapper.ReportTopHits(this);
			}
			else
			{
				StatementCacheTopHit1 = long.MaxValue;
				StatementCacheTopHit2 = long.MaxValue;
				StatementCacheTopHit3 = long.MaxValue;
			}
			// Values above int.MaxValue, including the long.MaxValue of the no-connection case,
			// are reported as long.MaxValue.
			if (StatementCacheTopHit1 > int.MaxValue)
			{
				values.Add("StatementCacheTopHit1", long.MaxValue);
			}
			else
			{
				values.Add("StatementCacheTopHit1", StatementCacheTopHit1);
			}
			if (StatementCacheTopHit2 > int.MaxValue)
			{
				values.Add("StatementCacheTopHit2", long.MaxValue);
			}
			else
			{
				values.Add("StatementCacheTopHit2", StatementCacheTopHit2);
			}
			if (StatementCacheTopHit3 > int.MaxValue)
			{
				values.Add("StatementCacheTopHit3", long.MaxValue);
			}
			else
			{
				values.Add("StatementCacheTopHit3", StatementCacheTopHit3);
			}
			// A zero divisor yields a boxed int 0 rather than a double. Otherwise the result is a
			// plain ratio; for example, 10 packets over 4 socket reads gives 2.5.
			if (socketReads == 0L)
			{
				values.Add("PacketsReceivedPerSocketRead", 0);
				values.Add("BytesReceivedPerSocketRead", 0);
			}
			else
			{
				values.Add("PacketsReceivedPerSocketRead", (double)PacketsReceived / (double)socketReads);
				values.Add("BytesReceivedPerSocketRead", (double)bytesReceived / (double)socketReads);
			}
			if (socketWrites == 0L)
			{
				values.Add("PacketsSentPerSocketWrite", 0);
				values.Add("BytesSentPerSocketWrite", 0);
			}
			else
			{
				values.Add("PacketsSentPerSocketWrite", (double)PacketsSent / (double)socketWrites);
				values.Add("BytesSentPerSocketWrite", (double)bytesSent / (double)socketWrites);
			}
			if (ServerRoundTrips == 0L)
			{
				values.Add("PacketsSentPerRoundTrip", 0);
				values.Add("PacketsReceivedPerRoundTrip", 0);
				values.Add("BytesSentPerRoundTrip", 0);
				values.Add("BytesReceivedPerRoundTrip", 0);
				return;
			}
			values.Add("PacketsSentPerRoundTrip", (double)PacketsSent / (double)ServerRoundTrips);
			values.Add("PacketsReceivedPerRoundTrip", (double)PacketsReceived / (double)ServerRoundTrips);
			values.Add("BytesSentPerRoundTrip", (double)bytesSent / (double)ServerRoundTrips);
			values.Add("BytesReceivedPerRoundTrip", (double)bytesReceived / (double)ServerRoundTrips);
		}

		/// <summary>
		/// Stopwatch.Reset also stops a running stopwatch, so a read, write or dispose window open
		/// at reset is dropped. Clearing lastReadTicks and lastWriteTicks keeps the next duration
		/// measured from zero.
		/// </summary>
		internal virtual void ResetStatistics()
		{
			readStopwatch.Reset();
			lastReadTicks = 0L;
			maxReadTicks = 0L;
			socketReads = 0L;
			bytesReceived = 0L;
			maxBytesPerRead = 0L;
			writeStopwatch.Reset();
			lastWriteTicks = 0L;
			maxWriteTicks = 0L;
			socketWrites = 0L;
			bytesSent = 0L;
			maxBytesPerWrite = 0L;
			disposeStopwatch.Reset();
			disposeReads = 0L;
			disposeBytes = 0L;
			disposingUnread = false;
			IduCount = 0L;
			SelectCount = 0L;
			StoredProcedureCount = 0L;
			DdlCount = 0L;
			PacketsReceived = 0L;
			PacketsSent = 0L;
			ServerRoundTrips = 0L;
			SelectRowsRead = 0L;
			StatementCacheHits = 0L;
			StatementCacheMisses = 0L;
			StatementCacheReplaces = 0L;
			StatementCacheTopHit1 = 0L;
			StatementCacheTopHit2 = 0L;
			StatementCacheTopHit3 = 0L;
		}

		/// <summary>
		/// A fresh Hashtable on each call means AddStatistics never meets a duplicate key.
		/// </summary>
		internal IDictionary ToDictionary(PooledConnection connection)
		{
			Hashtable hashtable = new Hashtable();
			AddStatistics(connection, hashtable);
			return hashtable;
		}
	}
}
