/*
 * Handles column values laid out as a null-indicator byte, a 2-byte big-endian length and that
 * many data bytes. ReadValue sets ByteCount from the length and copies the data into ValueBuffer,
 * and WriteValue moves past the value. On the Buffer path both methods mark nulls with IsResolved
 * = true. Parameter work is passed to DecimalCodec. BinaryParamCodec and StringParamCodec use this
 * class for their column reads and skips.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    internal class LongVarLengthCodec : ValueHandler
    {
        internal static ValueHandler Instance = new LongVarLengthCodec();

        private LongVarLengthCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.IsDirty = false;
            // The direct path needs all three conditions: 3 header bytes, a non-null indicator,
            // and 3 plus the length in RowBuffer. For example, a header xx 00 05 followed by 5
            // data bytes needs 8 available. A null always falls to the Buffer path, even when the
            // byte is at hand.
            if (((resultSet.BytesAvailable >= 3) && !CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset])) && (resultSet.BytesAvailable >= (3 + ((short) ((resultSet.RowBuffer[resultSet.ReadOffset + 1] << 8) | resultSet.RowBuffer[resultSet.ReadOffset + 2])))))
            {
                column.IsResolved = false;
                // The length is the two bytes after the indicator, high byte first, cast to short.
                column.ByteCount = (short) ((resultSet.RowBuffer[resultSet.ReadOffset + 1] << 8) | resultSet.RowBuffer[resultSet.ReadOffset + 2]);
                resultSet.BytesAvailable -= 3;
                // ReadOffset moves past the header before the copy, so the copy starts at the
                // first data byte.
                resultSet.ReadOffset += 3;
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
                if (resultSet.Buffer.AvailableBytes() < 1)
                {
                    resultSet.Fill(1);
                }
                if (CodecUtil.IsNullIndicator(resultSet.Buffer.ReadByte()))
                {
                    column.IsResolved = true;
                }
                else
                {
                    column.IsResolved = false;
                    if (resultSet.Buffer.AvailableBytes() < 2)
                    {
                        resultSet.Fill(2);
                    }
                    // On this path the length comes from Buffer.ReadInt16 in the buffer's current
                    // byte order, rather than being assembled by hand.
                    column.ByteCount = resultSet.Buffer.ReadInt16();
                    if (resultSet.Buffer.AvailableBytes() < column.ByteCount)
                    {
                        resultSet.Fill(column.ByteCount);
                    }
                    column.RawData = resultSet.ValueBuffer;
                    column.ByteOffset = resultSet.ValueBufferOffset;
                    resultSet.ValueBufferOffset += resultSet.Buffer.ReadBytesInto(column.RawData, column.ByteOffset, column.ByteCount, true);
                }
                resultSet.EndRead();
            }
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (((resultSet.BytesAvailable >= 3) && !CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset])) && (resultSet.BytesAvailable >= (3 + ((short) ((resultSet.RowBuffer[resultSet.ReadOffset + 1] << 8) | resultSet.RowBuffer[resultSet.ReadOffset + 2])))))
            {
                column.ByteCount = (short) ((resultSet.RowBuffer[resultSet.ReadOffset + 1] << 8) | resultSet.RowBuffer[resultSet.ReadOffset + 2]);
                // Skipping moves by the 3 header bytes plus the length, for example 8 for a 5-byte
                // value.
                resultSet.BytesAvailable -= 3 + column.ByteCount;
                resultSet.ReadOffset += 3 + column.ByteCount;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 1)
                {
                    resultSet.Fill(1);
                }
                if (CodecUtil.IsNullIndicator(resultSet.Buffer.ReadByte()))
                {
                    column.IsResolved = true;
                }
                else
                {
                    column.IsResolved = false;
                    if (resultSet.Buffer.AvailableBytes() < 2)
                    {
                        resultSet.Fill(2);
                    }
                    column.ByteCount = resultSet.Buffer.ReadInt16();
                    if (resultSet.Buffer.AvailableBytes() < column.ByteCount)
                    {
                        resultSet.Fill(column.ByteCount);
                    }
                    // Only the data bytes are skipped here, since the reads above already consumed
                    // the indicator and length.
                    resultSet.Buffer.Skip(column.ByteCount);
                }
                resultSet.EndRead();
            }
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            DecimalCodec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            DecimalCodec.Instance.ReadParameter(parameter, request);
        }
    }
}
