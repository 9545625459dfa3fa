/*
 * Handles column values made of one null-indicator byte followed by a fixed number of data bytes
 * taken from column.Offset. No length is read from the wire. ReadValue marks nulls with IsResolved
 * = true and otherwise copies the data into ValueBuffer. WriteValue moves past the value without
 * copying. Parameter description and writing are passed to DecimalCodec.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    internal class LengthPrefixedCodec : ValueHandler
    {
        internal static ValueHandler Instance = new LengthPrefixedCodec();

        private LengthPrefixedCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.IsDirty = false;
            // Example: Offset 10 with a non-null indicator consumes 11 bytes and copies the last
            // 10. A null consumes only the indicator byte.
            column.ByteCount = column.Offset;
            // The null check needs only one byte, so a null is taken from RowBuffer even when the
            // full width is not there.
            if ((resultSet.BytesAvailable >= 1) && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                column.IsResolved = true;
                resultSet.BytesAvailable--;
                resultSet.ReadOffset++;
            }
            else if (resultSet.BytesAvailable >= (column.ByteCount + 1))
            {
                column.IsResolved = false;
                column.RawData = resultSet.ValueBuffer;
                column.ByteOffset = resultSet.ValueBufferOffset;
                // The copy starts at ReadOffset + 1 to step over the indicator.
                Array.Copy(resultSet.RowBuffer, resultSet.ReadOffset + 1, column.RawData, column.ByteOffset, column.ByteCount);
                resultSet.ValueBufferOffset += column.ByteCount;
                resultSet.BytesAvailable -= column.ByteCount + 1;
                resultSet.ReadOffset += column.ByteCount + 1;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 1)
                {
                    resultSet.Fill(1);
                }
                // On null, ByteCount is still Offset, but RawData and ByteOffset keep whatever
                // they held before.
                if (CodecUtil.IsNullIndicator(resultSet.Buffer.ReadByte()))
                {
                    column.IsResolved = true;
                }
                else
                {
                    column.IsResolved = false;
                    // Fill is requested only for the data bytes, since the indicator has already
                    // been read.
                    if (resultSet.Buffer.AvailableBytes() < column.ByteCount)
                    {
                        resultSet.Fill(column.ByteCount);
                    }
                    column.RawData = resultSet.ValueBuffer;
                    column.ByteOffset = resultSet.ValueBufferOffset;
                    // ValueBufferOffset moves by the count ReadBytesInto returns.
                    resultSet.ValueBufferOffset += resultSet.Buffer.ReadBytesInto(column.RawData, column.ByteOffset, column.ByteCount, true);
                }
                resultSet.EndRead();
            }
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.ByteCount = column.Offset;
            // The checks run in the same order as in ReadValue: indicator first, then the whole
            // value from RowBuffer, then Buffer.
            if ((resultSet.BytesAvailable >= 1) && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                resultSet.BytesAvailable--;
                resultSet.ReadOffset++;
            }
            else if (resultSet.BytesAvailable >= (column.ByteCount + 1))
            {
                resultSet.BytesAvailable -= column.ByteCount + 1;
                resultSet.ReadOffset += column.ByteCount + 1;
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
                    if (resultSet.Buffer.AvailableBytes() < column.ByteCount)
                    {
                        resultSet.Fill(column.ByteCount);
                    }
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
