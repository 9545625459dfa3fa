namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    /// <summary>
    /// Fixed-width double-byte text (GRAPHIC) of column.Offset characters, two bytes each, with no
    /// null indicator; a width of 10 means 20 data bytes.
    /// </summary>
    internal class GraphicCodec : ValueHandler
    {
        internal static ValueHandler Instance = new GraphicCodec();

        private GraphicCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.IsDirty = false;
            column.ByteCount = column.Offset * 2;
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
            column.ByteCount = column.Offset * 2;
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
            NullableGraphicCodec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            NullableGraphicCodec.Instance.ReadParameter(parameter, request);
        }
    }
}
