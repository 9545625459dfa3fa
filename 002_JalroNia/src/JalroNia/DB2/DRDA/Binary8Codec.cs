/*
 * Reads and skips a fixed 8-byte column value that has no null-indicator byte, and passes
 * parameter description and writing to TimeCodec. ReadValue copies the bytes into the result set's
 * shared ValueBuffer and points the column at them. WriteValue only moves past them. Both methods
 * take a direct path when RowBuffer already holds 8 unread bytes. Otherwise they call BeginRead,
 * call Fill when Buffer is short, read or skip, and then call EndRead.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    internal class Binary8Codec : ValueHandler
    {
        /// <summary>
        /// Single shared instance. The constructor is private, so callers go through Instance.
        /// </summary>
        internal static ValueHandler Instance = new Binary8Codec();

        private Binary8Codec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.ByteCount = 8;
            if (resultSet.BytesAvailable >= 8)
            {
                // RawData and ByteOffset are set to the current end of ValueBuffer.
                // ValueBufferOffset then advances by 8, so the next column's bytes land after
                // these instead of over them.
                byte[] target = column.RawData = resultSet.ValueBuffer;
                int targetIndex = column.ByteOffset = resultSet.ValueBufferOffset;
                byte[] source = resultSet.RowBuffer;
                int sourceIndex = resultSet.ReadOffset;
                resultSet.ValueBufferOffset += 8;
                target[targetIndex] = source[sourceIndex];
                target[targetIndex + 1] = source[sourceIndex + 1];
                target[targetIndex + 2] = source[sourceIndex + 2];
                target[targetIndex + 3] = source[sourceIndex + 3];
                target[targetIndex + 4] = source[sourceIndex + 4];
                target[targetIndex + 5] = source[sourceIndex + 5];
                target[targetIndex + 6] = source[sourceIndex + 6];
                target[targetIndex + 7] = source[sourceIndex + 7];
                // Both counters move together: ReadOffset is where the next column starts in
                // RowBuffer, and BytesAvailable is how many row bytes remain. For example, 12
                // available at offset 40 becomes 4 available at offset 48.
                resultSet.BytesAvailable -= 8;
                resultSet.ReadOffset += 8;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 8)
                {
                    resultSet.Fill(8);
                }
                column.RawData = resultSet.ValueBuffer;
                column.ByteOffset = resultSet.ValueBufferOffset;
                resultSet.ValueBufferOffset += resultSet.Buffer.ReadBytesInto(column.RawData, column.ByteOffset, 8, true);
                resultSet.EndRead();
            }
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 8)
            {
                resultSet.BytesAvailable -= 8;
                resultSet.ReadOffset += 8;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 8)
                {
                    resultSet.Fill(8);
                }
                resultSet.Buffer.Skip(8);
                resultSet.EndRead();
            }
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            TimeCodec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            TimeCodec.Instance.ReadParameter(parameter, request);
        }
    }
}
