using System;

using MiviTra.Utility;

namespace JalroNia.DB2.DRDA
{
    /// <summary>
    /// The rows of one query as they arrive in QRYDTA. The value handlers read a column from
    /// RowBuffer (the reader's buffered bytes, from ReadOffset on, BytesAvailable of them) when
    /// the whole value is there, and otherwise through the reader itself between BeginRead and
    /// EndRead, after Fill has made the bytes readable. The raw bytes that a column keeps go to
    /// ValueBuffer.
    /// </summary>
    internal partial class DrdaResultSet : ReplyProcessor
    {
        internal byte[] RowBuffer;
        internal int ReadOffset;
        internal int BytesAvailable;
        internal byte[] ValueBuffer;
        internal int ValueBufferOffset;
        // The query's columns, which the data reader reads the row through.
        internal Db2Parameter[] Columns;
        // A LOB column of the current row has its data still to come after the row.
        internal bool HasPendingLob;

        // The reader position RowBuffer's window started from.
        private int windowStart;

        internal DrdaResultSet(ConnectionSession session)
            : base(session)
        {
            ValueBuffer = new byte[256];
        }

        /// <summary>
        /// Hands the bytes taken from RowBuffer back to the reader, so that the next read goes
        /// through the reader from the right place.
        /// </summary>
        internal void BeginRead()
        {
            int consumed = ReadOffset - windowStart;
            if (consumed > 0)
            {
                Buffer.Skip(consumed);
            }
            windowStart = ReadOffset;
            BytesAvailable = 0;
        }

        /// <summary> Takes what the reader holds of the current segment as RowBuffer's window. </summary>
        internal void EndRead()
        {
            RowBuffer = Buffer.GetActiveBuffer();
            ReadOffset = windowStart = Buffer.GetActivePosition();
            BytesAvailable = Buffer.AvailableBytes();
        }

        /// <summary> Makes count bytes readable through the reader (see EnsureAvailable). </summary>
        internal void Fill(int count)
        {
            EnsureAvailable(count);
        }
    }
}
