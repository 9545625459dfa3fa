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

        /// <summary>
        /// Closes the query on the server (CLSQRY in its section, with its instance id from SQLAM
        /// 7 on, as the older closeQuery); with commit, outside a transaction, an RDBCMM is
        /// chained after it. A query already closed sends nothing.
        /// </summary>
        internal void CloseReader(bool commit)
        {
            if (!IsOpen)
            {
                return;
            }
            IsOpen = false;
            bool chainCommit = commit && Owner.Transaction == null;
            int dssStart = Binder.BeginDssHeader((short)1, chainCommit ? (short)64 : (short)0);
            int sectionStart = Binder.BeginTypedSection((short)0x2005);
            Binder.WritePackageSection(Context);
            if (Session.SqlamLevel >= 7 && Context.QueryInstanceId != null)
            {
                int idStart = Binder.BeginTypedSection((short)0x215B);
                Binder.WriteBytes(Context.QueryInstanceId);
                Binder.EndLongSection(idStart);
            }
            Binder.EndLongSection(sectionStart);
            Binder.FinishChainedLength(dssStart);
            if (chainCommit)
            {
                dssStart = Binder.BeginDssHeader((short)1, (short)0);
                sectionStart = Binder.BeginTypedSection((short)0x200E);
                Binder.EndLongSection(sectionStart);
                Binder.FinishChainedLength(dssStart);
            }
            Binder.Flush();
            Buffer.StartChain();
            ProcessReplyStream();
            Buffer.Flush();
            Context.CloseQuery();
        }

        /// <summary> Lets go of a result set that is done with: what its reader holds is flushed. </summary>
        internal static void ReleaseDrdaResult(DrdaResultSet resultSet)
        {
            resultSet.Release();
        }

        /// <summary> Makes count bytes readable through the reader (see EnsureAvailable). </summary>
        internal void Fill(int count)
        {
            EnsureAvailable(count);
        }
    }
}
