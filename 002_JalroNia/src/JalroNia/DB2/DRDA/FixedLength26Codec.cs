/*
 * Reads and skips a fixed 26-byte (0x1a) column value that has no null-indicator byte, and passes
 * parameter work to TimestampCodec. The direct path copies from RowBuffer when 26 unread bytes are
 * there. Otherwise BeginRead, a Fill when Buffer holds fewer than 26 bytes, the read or skip, and
 * EndRead keep the result set's counters in step.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    internal class FixedLength26Codec : ValueHandler
    {
        internal static ValueHandler Instance = new FixedLength26Codec();

        private FixedLength26Codec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            // ByteCount is set before either path, so the column length is 26 even when the value
            // comes through Buffer.
            column.ByteCount = 0x1a;
            if (resultSet.BytesAvailable >= 0x1a)
            {
                column.RawData = resultSet.ValueBuffer;
                column.ByteOffset = resultSet.ValueBufferOffset;
                Array.Copy(resultSet.RowBuffer, resultSet.ReadOffset, column.RawData, column.ByteOffset, 0x1a);
                // ValueBufferOffset advances so the next column is placed after these 26 bytes in
                // ValueBuffer.
                resultSet.ValueBufferOffset += 0x1a;
                resultSet.BytesAvailable -= 0x1a;
                resultSet.ReadOffset += 0x1a;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 0x1a)
                {
                    resultSet.Fill(0x1a);
                }
                column.RawData = resultSet.ValueBuffer;
                column.ByteOffset = resultSet.ValueBufferOffset;
                // ValueBufferOffset advances by the value ReadBytesInto returns, so it moves by
                // what was actually placed.
                resultSet.ValueBufferOffset += resultSet.Buffer.ReadBytesInto(column.RawData, column.ByteOffset, 0x1a, true);
                resultSet.EndRead();
            }
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 0x1a)
            {
                resultSet.BytesAvailable -= 0x1a;
                resultSet.ReadOffset += 0x1a;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 0x1a)
                {
                    resultSet.Fill(0x1a);
                }
                resultSet.Buffer.Skip(0x1a);
                resultSet.EndRead();
            }
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            TimestampCodec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            TimestampCodec.Instance.ReadParameter(parameter, request);
        }
    }
}
