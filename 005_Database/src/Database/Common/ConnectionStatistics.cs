/*
 * Gathers per-connection counters for socket traffic, unread-row disposal and executed commands,
 * and turns them into a table of named values. StartSocketRead is expected to be paired with
 * EndSocketRead, and StartSocketWrite with EndSocketWrite, around each transfer; each end call
 * stops the stopwatch, adds the byte count and updates the maxima. Reads that finish between
 * StartDispose and EndDispose are also counted in the disposal counters. FillDictionary, reached
 * through ToDictionary, converts ticks to seconds, clamps negative counts and derives per-read,
 * per-write and per-round-trip ratios, while the statement cache supplies the top-hit fields.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Security.Principal;
using System.Transactions;
using System.Diagnostics;
using System.Net.Sockets;
using System.Data.SqlTypes;
using MiviTra.Parser;


namespace Database.Common
{
    /// <summary>
    /// Per-connection statistics.
    /// </summary>
    ///
    internal class ConnectionStatistics
    {
        // Instance fields.
        private Stopwatch readStopwatch = new Stopwatch();
        /// <summary>
        /// Total read stopwatch ticks at the end of the previous read; subtracting it from the
        /// running total gives the time of the latest read alone.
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

        private Stopwatch disposeStopwatch = new Stopwatch();
        private long disposeSocketReads;
        private long disposeBytesReceived;
        /// <summary>
        /// Set only between StartDispose and EndDispose; while true, EndSocketRead also feeds the
        /// disposal counters.
        /// </summary>
        private bool disposing;

        /// <summary>
        /// RecordCommand raises the four command counts, and FillDictionary overwrites
        /// TopStatementHit1 to 3 on each call.
        /// </summary>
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
        internal long TopStatementHit1;
        internal long TopStatementHit2;
        internal long TopStatementHit3;

        /// <summary>
        /// Starts timing a socket read.
        /// </summary>
        internal void StartSocketRead()
        {
            // Only Reset clears this stopwatch, so across reads it accumulates the total read
            // time.
            readStopwatch.Start();
        }

        /// <summary>
        /// Ends timing a socket read.
        /// </summary>
        internal void EndSocketRead(int bytes)
        {
            readStopwatch.Stop();
            socketReads++;

            bytesReceived += bytes;
            if (bytes > maxBytesPerRead)
            {
                maxBytesPerRead = bytes;
            }

            // Example: after a first read the stopwatch shows 500 ticks, so elapsed is 500 and
            // becomes the maximum; if the second read brings the total to 800, elapsed is 300 and
            // the maximum stays 500.
            long elapsed = readStopwatch.ElapsedTicks - lastReadTicks;
            if (elapsed > maxReadTicks)
            {
                maxReadTicks = elapsed;
            }
            lastReadTicks = readStopwatch.ElapsedTicks;

            // Disposal reads are already in socketReads and bytesReceived above, so the disposal
            // figures are a subset of the totals.
            if (disposing)
            {
                disposeSocketReads++;
                disposeBytesReceived += bytes;
            }
        }

        /// <summary>
        /// Starts timing a socket write.
        /// </summary>
        internal void StartSocketWrite()
        {
            writeStopwatch.Start();
        }

        /// <summary>
        /// Ends timing a socket write.
        /// </summary>
        internal void EndSocketWrite(int bytes)
        {
            writeStopwatch.Stop();
            socketWrites++;

            bytesSent += bytes;
            if (bytes > maxBytesPerWrite)
            {
                maxBytesPerWrite = bytes;
            }

            // Same per-write timing as for reads: the running total minus the total at the end of
            // the previous write.
            long elapsed = writeStopwatch.ElapsedTicks - lastWriteTicks;
            if (elapsed > maxWriteTicks)
            {
                maxWriteTicks = elapsed;
            }
            lastWriteTicks = writeStopwatch.ElapsedTicks;
        }

        /// <summary>
        /// Begins unread row disposal.
        /// </summary>
        internal void StartDispose()
        {
            // Only the disposal stopwatch and flag are set here; the socket reads themselves still
            // go through StartSocketRead and EndSocketRead.
            disposing = true;
            disposeStopwatch.Start();
        }

        /// <summary>
        /// Ends unread row disposal.
        /// </summary>
        internal void EndDispose()
        {
            disposeStopwatch.Stop();
            disposing = false;
        }

        /// <summary>
        /// Counts an executed command.
        /// </summary>
        internal void RecordCommand(CommandType commandType, CommandParser parser)
        {
            // TableDirect commands count as selects and stored procedures have their own counter;
            // neither reaches the parser.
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
            // Other command types are classified by the parser's result: 1 counts as a select, 4
            // to 6 go to IduCount, 2 and 7 go to DdlCount, while 3 and any other value are counted
            // nowhere.
            int statementType = parser.k();
            switch (statementType)
            {
                default:
                    // do nothing
                    break;
                case 1:
                    SelectCount++;
                    break;
                case 4:
                case 5:
                case 6:
                    IduCount++;
                    break;
                case 3:
                    // do nothing
                    break;
                case 2:
                case 7:
                    DdlCount++;
                    break;
            }
        }

        /// <summary>
        /// Hashtable.Add throws on a key already present, so this must fill an empty table, and an
        /// override must not add any of these keys again; ToDictionary passes a fresh table each
        /// time.
        /// </summary>
        internal virtual void FillDictionary(ConnectionBase connection, Hashtable table)
        {
            AddSeconds(table, "SocketReadTime", readStopwatch.ElapsedTicks);
            AddSeconds(table, "MaxSocketReadTime", maxReadTicks);
            AddCount(table, "SocketReads", socketReads);
            AddCount(table, "BytesReceived", bytesReceived);
            AddCount(table, "MaxBytesPerSocketRead", maxBytesPerRead);
            AddSeconds(table, "SocketWriteTime", writeStopwatch.ElapsedTicks);
            AddSeconds(table, "MaxSocketWriteTime", maxWriteTicks);
            AddCount(table, "SocketWrites", socketWrites);
            AddCount(table, "BytesSent", bytesSent);
            AddCount(table, "MaxBytesPerSocketWrite", maxBytesPerWrite);
            AddSeconds(table, "TimeToDisposeOfUnreadRows", disposeStopwatch.ElapsedTicks);
            AddCount(table, "SocketReadsToDisposeOfUnreadRows", disposeSocketReads);
            AddCount(table, "BytesReceivedToDisposeOfUnreadRows", disposeBytesReceived);
            AddCount(table, "IDUCount", IduCount);
            AddCount(table, "SelectCount", SelectCount);
            AddCount(table, "StoredProcedureCount", StoredProcedureCount);
            AddCount(table, "DDLCount", DdlCount);
            AddCount(table, "PacketsReceived", PacketsReceived);
            AddCount(table, "PacketsSent", PacketsSent);
            AddCount(table, "ServerRoundTrips", ServerRoundTrips);
            AddCount(table, "SelectRowsRead", SelectRowsRead);
            AddCount(table, "StatementCacheHits", StatementCacheHits);
            AddCount(table, "StatementCacheMisses", StatementCacheMisses);
            AddCount(table, "StatementCacheReplaces", StatementCacheReplaces);

            // With a connection, the cache writes its top three use counts into this object.
            // Without one, the top hits are set to long.MaxValue, which AddTopHit stores as
            // long.MaxValue because it is above int.MaxValue.
            if (connection != null)
            {
                connection.Link.CollectTopHits(this);
            }
            else
            {
                TopStatementHit1 = long.MaxValue;
                TopStatementHit2 = long.MaxValue;
                TopStatementHit3 = long.MaxValue;
            }
            AddTopHit(table, "StatementCacheTopHit1", TopStatementHit1);
            AddTopHit(table, "StatementCacheTopHit2", TopStatementHit2);
            AddTopHit(table, "StatementCacheTopHit3", TopStatementHit3);

            AddRatio(table, "PacketsReceivedPerSocketRead", PacketsReceived, socketReads);
            AddRatio(table, "BytesReceivedPerSocketRead", bytesReceived, socketReads);
            AddRatio(table, "PacketsSentPerSocketWrite", PacketsSent, socketWrites);
            AddRatio(table, "BytesSentPerSocketWrite", bytesSent, socketWrites);
            AddRatio(table, "PacketsSentPerRoundTrip", PacketsSent, ServerRoundTrips);
            AddRatio(table, "PacketsReceivedPerRoundTrip", PacketsReceived, ServerRoundTrips);
            AddRatio(table, "BytesSentPerRoundTrip", bytesSent, ServerRoundTrips);
            AddRatio(table, "BytesReceivedPerRoundTrip", bytesReceived, ServerRoundTrips);
        }

        /// <summary>
        /// Converts stopwatch ticks to seconds by dividing by Stopwatch.Frequency; for example,
        /// 25,000,000 ticks at a frequency of 10,000,000 give 2.5. Negative ticks are stored as
        /// long.MaxValue cast to double.
        /// </summary>
        private static void AddSeconds(Hashtable table, string key, long ticks)
        {
            if (ticks < 0L)
            {
                table.Add(key, (double)long.MaxValue);
            }
            else
            {
                table.Add(key, (double)ticks / (double)Stopwatch.Frequency);
            }
        }

        /// <summary>
        /// Negative counts are stored as long.MaxValue; other values are stored unchanged as long.
        /// </summary>
        private static void AddCount(Hashtable table, string key, long value)
        {
            table.Add(key, value < 0L ? long.MaxValue : value);
        }

        /// <summary>
        /// Values above int.MaxValue, including the long.MaxValue set when there is no connection,
        /// are stored as long.MaxValue; others are stored as they are.
        /// </summary>
        private static void AddTopHit(Hashtable table, string key, long value)
        {
            table.Add(key, value > int.MaxValue ? long.MaxValue : value);
        }

        /// <summary>
        /// A zero denominator yields 0 instead of a division; otherwise, for example, 4096 bytes
        /// over 4 writes gives 1024.0.
        /// </summary>
        private static void AddRatio(Hashtable table, string key, long numerator, long denominator)
        {
            if (denominator == 0L)
            {
                table.Add(key, 0);
            }
            else
            {
                table.Add(key, (double)numerator / (double)denominator);
            }
        }

        /// <summary>
        /// Resets all the counters.
        /// </summary>
        internal virtual void Reset()
        {
            // Stopwatch.Reset stops the stopwatch as well as clearing its elapsed time, so a read
            // or write in progress loses its start.
            readStopwatch.Reset();
            lastReadTicks = 0;
            maxReadTicks = 0;
            socketReads = 0;
            bytesReceived = 0;
            maxBytesPerRead = 0;

            writeStopwatch.Reset();
            lastWriteTicks = 0;
            maxWriteTicks = 0;
            socketWrites = 0;
            bytesSent = 0;
            maxBytesPerWrite = 0;

            disposeStopwatch.Reset();
            disposeSocketReads = 0;
            disposeBytesReceived = 0;
            disposing = false;

            IduCount = 0;
            SelectCount = 0;
            StoredProcedureCount = 0;
            DdlCount = 0;
            PacketsReceived = 0;
            PacketsSent = 0;
            ServerRoundTrips = 0;
            SelectRowsRead = 0;
            StatementCacheHits = 0;
            StatementCacheMisses = 0;
            StatementCacheReplaces = 0;
            TopStatementHit1 = 0;
            TopStatementHit2 = 0;
            TopStatementHit3 = 0;
        }

        /// <summary>
        /// Each call builds a new Hashtable, so a returned snapshot does not change when the
        /// counters move on.
        /// </summary>
        internal IDictionary ToDictionary(ConnectionBase connection)
        {
            Hashtable table = new Hashtable();
            FillDictionary(connection, table);
            return table;
        }
    }
}
