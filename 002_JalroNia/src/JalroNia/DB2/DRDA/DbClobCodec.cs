namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    /// <summary>
    /// Double-byte text with a 2-byte big-endian length in characters and no null indicator
    /// (VARGRAPHIC, LONG VARGRAPHIC and a DBCLOB sent inline); a length of 6 means 12 data bytes.
    /// </summary>
    internal class DbClobCodec : ValueHandler
    {
        internal static ValueHandler Instance = new DbClobCodec();

        private DbClobCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.IsDirty = false;
            if ((resultSet.BytesAvailable >= 2) && (resultSet.BytesAvailable >= (2 + 2 * ((short) ((resultSet.RowBuffer[resultSet.ReadOffset] << 8) | resultSet.RowBuffer[resultSet.ReadOffset + 1])))))
            {
                column.ByteCount = 2 * (short) ((resultSet.RowBuffer[resultSet.ReadOffset] << 8) | resultSet.RowBuffer[resultSet.ReadOffset + 1]);
                resultSet.BytesAvailable -= 2;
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
                column.ByteCount = 2 * resultSet.Buffer.ReadInt16();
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
            if ((resultSet.BytesAvailable >= 2) && (resultSet.BytesAvailable >= (2 + 2 * ((short) ((resultSet.RowBuffer[resultSet.ReadOffset] << 8) | resultSet.RowBuffer[resultSet.ReadOffset + 1])))))
            {
                column.ByteCount = 2 * (short) ((resultSet.RowBuffer[resultSet.ReadOffset] << 8) | resultSet.RowBuffer[resultSet.ReadOffset + 1]);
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
                column.ByteCount = 2 * resultSet.Buffer.ReadInt16();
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
            NullableVarGraphicCodec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            NullableVarGraphicCodec.Instance.ReadParameter(parameter, request);
        }
    }
}
