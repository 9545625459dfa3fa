/*
 * Reads and skips column values whose width is taken from column.Offset, with no null indicator
 * and no length on the wire. Parameter work goes to LengthPrefixedCodec, which passes it on to
 * DecimalCodec. Each value is copied straight from RowBuffer when enough unread bytes are there.
 * Otherwise it is read through Buffer between BeginRead and EndRead, after a Fill.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    internal class FixedLengthCodec : ValueHandler
    {
        internal static ValueHandler Instance = new FixedLengthCodec();

        private FixedLengthCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.IsDirty = false;
            // column.Offset holds the width. For example, Offset 12 copies 12 bytes and moves
            // ReadOffset from 100 to 112. An Offset of 0 reads nothing and leaves RawData pointing
            // at the current ValueBufferOffset.
            column.ByteCount = column.Offset;
            if (resultSet.BytesAvailable >= column.ByteCount)
            {
                column.RawData = resultSet.ValueBuffer;
                column.ByteOffset = resultSet.ValueBufferOffset;
                Array.Copy(resultSet.RowBuffer, resultSet.ReadOffset, column.RawData, column.ByteOffset, column.ByteCount);
                resultSet.ValueBufferOffset += column.ByteCount;
                resultSet.BytesAvailable -= column.ByteCount;
                resultSet.ReadOffset += column.ByteCount;
            }
            else
            {
                resultSet.BeginRead();
                // Fill is asked for the whole width at once, since there is no prefix to read
                // first.
                if (resultSet.Buffer.AvailableBytes() < column.ByteCount)
                {
                    resultSet.Fill(column.ByteCount);
                }
                column.RawData = resultSet.ValueBuffer;
                column.ByteOffset = resultSet.ValueBufferOffset;
                resultSet.ValueBufferOffset += resultSet.Buffer.ReadBytesInto(column.RawData, column.ByteOffset, column.ByteCount, true);
                resultSet.EndRead();
            }
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            // ByteCount is set the same way as in ReadValue, but nothing is copied; the method
            // only moves past the value.
            column.ByteCount = column.Offset;
            if (resultSet.BytesAvailable >= column.ByteCount)
            {
                resultSet.BytesAvailable -= column.ByteCount;
                resultSet.ReadOffset += column.ByteCount;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < column.ByteCount)
                {
                    resultSet.Fill(column.ByteCount);
                }
                resultSet.Buffer.Skip(column.ByteCount);
                resultSet.EndRead();
            }
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            LengthPrefixedCodec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            LengthPrefixedCodec.Instance.ReadParameter(parameter, request);
        }
    }
}
