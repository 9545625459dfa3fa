namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    /// <summary>
    /// Value with a 2-byte big-endian length and no null indicator.
    /// </summary>
    internal class VarLengthCodec : ValueHandler
    {
        internal static ValueHandler Instance = new VarLengthCodec();

        private VarLengthCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.IsDirty = false;
            // The fast path needs 2 bytes plus the declared length, e.g. 01 00 means 256 data
            // bytes and 258 in all; the length is read as a short, so values of 0x8000 and above
            // are negative.
            if ((resultSet.bvj >= 2) && (resultSet.bvj >= (2 + ((short) ((resultSet.bvl[resultSet.bvk] << 8) | resultSet.bvl[resultSet.bvk + 1])))))
            {
                column.ByteCount = (short) ((resultSet.bvl[resultSet.bvk] << 8) | resultSet.bvl[resultSet.bvk + 1]);
                // The cursor moves past the length first, so the copy starts at the data.
                resultSet.bvj -= 2;
                resultSet.bvk += 2;
                column.RawData = resultSet.ah;
                column.ByteOffset = resultSet.ai;
                Array.Copy(resultSet.bvl, resultSet.bvk, column.RawData, column.ByteOffset, column.ByteCount);
                resultSet.ai += column.ByteCount;
                resultSet.bvj -= column.ByteCount;
                resultSet.bvk += column.ByteCount;
            }
            else
            {
                resultSet.h();
                if (resultSet.Buffer.t() < 2)
                {
                    resultSet.f(2);
                }
                // The length is read from the buffer first, and only then is the data requested,
                // since its size is not known until the length has been read.
                column.ByteCount = resultSet.Buffer.h();
                if (resultSet.Buffer.t() < column.ByteCount)
                {
                    resultSet.f(column.ByteCount);
                }
                column.RawData = resultSet.ah;
                column.ByteOffset = resultSet.ai;
                resultSet.ai += resultSet.Buffer.a(column.RawData, column.ByteOffset, column.ByteCount, true);
                resultSet.c();
            }
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if ((resultSet.bvj >= 2) && (resultSet.bvj >= (2 + ((short) ((resultSet.bvl[resultSet.bvk] << 8) | resultSet.bvl[resultSet.bvk + 1])))))
            {
                column.ByteCount = (short) ((resultSet.bvl[resultSet.bvk] << 8) | resultSet.bvl[resultSet.bvk + 1]);
                // Skips the length and the data together in one step.
                resultSet.bvj -= 2 + column.ByteCount;
                resultSet.bvk += 2 + column.ByteCount;
            }
            else
            {
                resultSet.h();
                if (resultSet.Buffer.t() < 2)
                {
                    resultSet.f(2);
                }
                column.ByteCount = resultSet.Buffer.h();
                if (resultSet.Buffer.t() < column.ByteCount)
                {
                    resultSet.f(column.ByteCount);
                }
                resultSet.Buffer.a(column.ByteCount);
                resultSet.c();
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
