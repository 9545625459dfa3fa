/*
 * Handles column values laid out as a 2-byte length followed by that many data bytes, with no null
 * indicator. ReadValue sets ByteCount and copies the data into ValueBuffer, and WriteValue moves
 * past it. Parameter work goes to LongVarLengthCodec, which passes it on to DecimalCodec.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    internal class VarLengthCodec : ValueHandler
    {
        internal static ValueHandler Instance = new VarLengthCodec();

        private VarLengthCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.IsDirty = false;
            // The direct path needs the 2 length bytes plus the whole value in RowBuffer; for
            // example, 00 03 followed by 3 bytes needs 5 available. Otherwise Buffer is used.
            if ((resultSet.BytesAvailable >= 2) && (resultSet.BytesAvailable >= (2 + ((short) ((resultSet.RowBuffer[resultSet.ReadOffset] << 8) | resultSet.RowBuffer[resultSet.ReadOffset + 1])))))
            {
                // The length is read high byte first and cast to short. A length of 0 copies
                // nothing but still moves past the 2 header bytes.
                column.ByteCount = (short) ((resultSet.RowBuffer[resultSet.ReadOffset] << 8) | resultSet.RowBuffer[resultSet.ReadOffset + 1]);
                resultSet.BytesAvailable -= 2;
                // The header is consumed before the copy, so ReadOffset points at the first data
                // byte.
                resultSet.ReadOffset += 2;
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
                if (resultSet.Buffer.AvailableBytes() < 2)
                {
                    resultSet.Fill(2);
                }
                // On this path the length comes from Buffer.ReadInt16, in the buffer's current
                // byte order.
                column.ByteCount = resultSet.Buffer.ReadInt16();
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
            if ((resultSet.BytesAvailable >= 2) && (resultSet.BytesAvailable >= (2 + ((short) ((resultSet.RowBuffer[resultSet.ReadOffset] << 8) | resultSet.RowBuffer[resultSet.ReadOffset + 1])))))
            {
                column.ByteCount = (short) ((resultSet.RowBuffer[resultSet.ReadOffset] << 8) | resultSet.RowBuffer[resultSet.ReadOffset + 1]);
                // Skips 2 plus the length, for example 5 for a 3-byte value.
                resultSet.BytesAvailable -= 2 + column.ByteCount;
                resultSet.ReadOffset += 2 + column.ByteCount;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 2)
                {
                    resultSet.Fill(2);
                }
                column.ByteCount = resultSet.Buffer.ReadInt16();
                if (resultSet.Buffer.AvailableBytes() < column.ByteCount)
                {
                    resultSet.Fill(column.ByteCount);
                }
                // Only the data remains to skip, because ReadInt16 already consumed the header.
                resultSet.Buffer.Skip(column.ByteCount);
                resultSet.EndRead();
            }
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            LongVarLengthCodec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            LongVarLengthCodec.Instance.ReadParameter(parameter, request);
        }
    }
}
