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
        // The request that opened the query and described its columns.
        internal DrdaRequest Describer;
        // A LOB column of the current row has its data still to come after the row.
        internal bool HasPendingLob;

        // The reader position RowBuffer's window started from.
        private int windowStart;
        // The server has said the rows are done (SQLCODE 100 or ENDQRYRM).
        private bool endOfData;
        // CloseReader is reading the rest of the reply: no CNTQRY for more rows.
        private bool draining;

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
            // The rest of the reply comes off the wire first (as the older close: the rows left
            // read past, the reply read to its end); an ENDQRYRM in it has closed the query.
            draining = true;
            while (IsOpen && ReadData())
            {
            }
            draining = false;
            if (!IsOpen)
            {
                return;
            }
            IsOpen = false;
            bool chainCommit = commit && Owner.Transaction == null;
            int dssStart = Binder.BeginDssHeader((short)1, chainCommit ? (short)64 : (short)0);
            int sectionStart = Binder.BeginTypedSection((short)0x2005);
            Binder.WritePackageSection(Context);
            WriteQueryInstanceId();
            Binder.EndLongSection(sectionStart);
            Binder.FinishChainedLength(dssStart);
            if (chainCommit)
            {
                WriteChainedCommit();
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

        /// <summary>
        /// Moves to the next row (as the older getNextRow): the large values the last row left on
        /// the wire are read past, then the next row is taken from the current QRYDTA block; when
        /// the block is used up the next reply object is read (QRYDSC, QRYDTA, ENDQRYRM, SQLCARD),
        /// and when the reply is used up while the query is open, a CNTQRY asks for the next
        /// block. False once the rows are done.
        /// </summary>
        internal bool ReadData()
        {
            if (HasPendingLob)
            {
                for (int i = 0; i < Columns.Length; i++)
                {
                    if (Columns[i].IsSet && !Columns[i].IsFrozen)
                    {
                        SetColumn(i, true);
                    }
                }
                HasPendingLob = false;
            }
            while (true)
            {
                if (BytesAvailable > 0)
                {
                    if (ReadRow())
                    {
                        return true;
                    }
                    continue;
                }
                // What the value handlers took from the block goes back to the reader before it
                // reads on.
                BeginRead();
                if (Buffer.AvailableBytes() < 4 && !Buffer.IsChained)
                {
                    if (!IsOpen || endOfData || draining)
                    {
                        EndRead();
                        return false;
                    }
                    ContinueQuery();
                }
                Buffer.IsBigEndian = true;
                int length = Buffer.ReadInt16BigEndian();
                short codePoint = Buffer.ReadInt16BigEndian();
                length -= 4;
                switch (codePoint)
                {
                    case 0x241B:
                        // QRYDTA: the block's rows are read from the reader's block buffer.
                        if (((ushort)length & 0x8000) == 0x8000)
                        {
                            Buffer.Skip(length & 0x7FFF);
                        }
                        int blockLength = Buffer.FillBlock();
                        // A row's values are copied out of the block, so the value buffer holds
                        // at least a block.
                        if (ValueBuffer.Length < blockLength)
                        {
                            ValueBuffer = new byte[blockLength];
                        }
                        Buffer.BeginBlockMode();
                        RowBuffer = Buffer.GetActiveBuffer();
                        ReadOffset = windowStart = Buffer.GetActivePosition();
                        BytesAvailable = blockLength;
                        continue;
                    case 0x241A:
                        // QRYDSC: each column's FD:OCA type and width in the row, read into the
                        // columns by the request that opened the query.
                        Describer.ReadResultData(length, false);
                        break;
                    case 0x240B:
                        // SQLCINRD: the columns are already described.
                        Buffer.Skip(length);
                        break;
                    case 0x215B:
                        Context.QueryInstanceId = new byte[length];
                        Buffer.ReadBytes(Context.QueryInstanceId, 0, length);
                        break;
                    case 0x220B:
                        // ENDQRYRM: the server has closed the query.
                        Buffer.Skip(length);
                        endOfData = true;
                        IsOpen = false;
                        Context.CloseQuery();
                        break;
                    default:
                        HandleCodepoint((short)length, codePoint);
                        break;
                }
                EndRead();
            }
        }

        /// <summary>
        /// One row group of the block: the SQLCA group (0xFF when null; otherwise an SQLCA, which
        /// throws on an error and ends the rows on SQLCODE 100), then the row's indicator (0 when
        /// a row follows) and its columns, each through its value handler. False when the group
        /// holds no row.
        /// </summary>
        private bool ReadRow()
        {
            if (RowBuffer[ReadOffset] == 0xFF)
            {
                ReadOffset++;
                BytesAvailable--;
            }
            else
            {
                BeginRead();
                ParseSqlca();
                EndRead();
                if (MessageNumber == 100)
                {
                    endOfData = true;
                }
            }
            if (BytesAvailable <= 0)
            {
                return false;
            }
            byte rowIndicator = RowBuffer[ReadOffset++];
            BytesAvailable--;
            if (rowIndicator != 0)
            {
                return false;
            }
            ValueBufferOffset = 0;
            for (int i = 0; i < Columns.Length; i++)
            {
                Db2Parameter column = Columns[i];
                column.IsSet = false;
                column.IsFrozen = false;
                column.IsResolved = false;
                ValueHandler.GetHandlerForColumn(column).ReadValue(column, this);
            }
            return true;
        }

        /// <summary>
        /// CNTQRY in the query's section, with the block size and, from SQLAM 7, the query's
        /// instance id: the server's next block of rows is read as the reply.
        /// </summary>
        private void ContinueQuery()
        {
            int dssStart = Binder.BeginDssHeader((short)1, (short)0);
            int sectionStart = Binder.BeginTypedSection((short)0x2006);
            Binder.WritePackageSection(Context);
            int sizeStart = Binder.BeginTypedSection((short)0x2114);
            Binder.WriteInt32BigEndian(MaxQueryBlockSize);
            Binder.EndLongSection(sizeStart);
            WriteQueryInstanceId();
            Binder.EndLongSection(sectionStart);
            Binder.FinishChainedLength(dssStart);
            Binder.Flush();
            Buffer.StartChain();
        }

        /// <summary> The query's instance id (QRYINSID), which the server takes from SQLAM 7. </summary>
        private void WriteQueryInstanceId()
        {
            if (Session.SqlamLevel >= 7 && Context.QueryInstanceId != null)
            {
                int idStart = Binder.BeginTypedSection((short)0x215B);
                Binder.WriteBytes(Context.QueryInstanceId);
                Binder.EndLongSection(idStart);
            }
        }

        /// <summary>
        /// Reads the data of the large columns up to column i that the row left on the wire (as
        /// the older processEXTDTA): each comes in its order as an EXTDTA after the row; its
        /// length (from the EXTDTA header, or the one the row gave), then from SQLAM 7 a null
        /// indicator for a nullable column, then the bytes, which become the column's value, or
        /// with discard are skipped.
        /// </summary>
        internal void SetColumn(int i, bool discard)
        {
            BeginRead();
            for (int index = 0; index <= i; index++)
            {
                Db2Parameter column = Columns[index];
                if (!column.IsSet || column.IsFrozen)
                {
                    continue;
                }
                column.IsFrozen = true;
                int dataLength = 0;
                if (column.MaxLength != 0)
                {
                    Buffer.IsBigEndian = true;
                    int length = (ushort)Buffer.ReadInt16BigEndian();
                    Buffer.ReadInt16BigEndian();
                    if (length == 0x8008)
                    {
                        dataLength = Buffer.ReadInt32BigEndian();
                    }
                    else if (length == 0x8004)
                    {
                        dataLength = column.MaxLength;
                    }
                    else
                    {
                        dataLength = length - 4;
                    }
                    // A nullable column (an odd SQL type: IsInput, as its row's null byte reads).
                    if (column.IsInput && Session.SqlamLevel >= 7)
                    {
                        column.IsResolved = Buffer.ReadUnsignedByte() == 0xFF;
                        dataLength--;
                    }
                }
                if (discard || column.IsResolved)
                {
                    Buffer.Skip(dataLength);
                    continue;
                }
                byte[] data = new byte[dataLength];
                Buffer.ReadBytes(data, 0, dataLength);
                if (column.Converter != null)
                {
                    column.Converter.Release();
                }
                column.Converter = Owner.statementCache.CreateFromBytes(data, data.Length, column.Encoding);
            }
            EndRead();
        }

        /// <summary> Makes count bytes readable through the reader (see EnsureAvailable). </summary>
        internal void Fill(int count)
        {
            EnsureAvailable(count);
        }
    }
}
