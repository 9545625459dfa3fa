namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    /// <summary>
    /// Nullable value with a length: indicator byte, a 2-byte big-endian length, then that many
    /// data bytes.
    /// </summary>
    internal class LongVarLengthCodec : ValueHandler
    {
        internal static ValueHandler Instance = new LongVarLengthCodec();

        private LongVarLengthCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.IsDirty = false;
            // The fast path needs the 3 header bytes and then 3 plus the declared length. The
            // length is read as a short, so a high bit of 1 gives a negative number. For example,
            // 00 05 means 5 bytes and needs 8 in all.
            if (((resultSet.bvj >= 3) && !CodecUtil.a(resultSet.bvl[resultSet.bvk])) && (resultSet.bvj >= (3 + ((short) ((resultSet.bvl[resultSet.bvk + 1] << 8) | resultSet.bvl[resultSet.bvk + 2])))))
            {
                column.IsResolved = false;
                column.ByteCount = (short) ((resultSet.bvl[resultSet.bvk + 1] << 8) | resultSet.bvl[resultSet.bvk + 2]);
                // The cursor first moves past the 3 header bytes, so the copy starts right at the
                // data.
                resultSet.bvj -= 3;
                resultSet.bvk += 3;
                column.RawData = resultSet.ah;
                column.ByteOffset = resultSet.ai;
                Array.Copy(resultSet.bvl, resultSet.bvk, column.RawData, column.ByteOffset, column.ByteCount);
                resultSet.ai += column.ByteCount;
                resultSet.bvj -= column.ByteCount;
                resultSet.bvk += column.ByteCount;
            }
            else
            {
                // Slow path: indicator first, then the 2-byte length once the value is known to be
                // non-null, then the data; f() is asked for each part only when too little is
                // buffered.
                resultSet.h();
                if (resultSet.Buffer.t() < 1)
                {
                    resultSet.f(1);
                }
                if (CodecUtil.a(resultSet.Buffer.af()))
                {
                    column.IsResolved = true;
                }
                else
                {
                    column.IsResolved = false;
                    if (resultSet.Buffer.t() < 2)
                    {
                        resultSet.f(2);
                    }
                    column.ByteCount = resultSet.Buffer.h();
                    if (resultSet.Buffer.t() < column.ByteCount)
                    {
                        resultSet.f(column.ByteCount);
                    }
                    column.RawData = resultSet.ah;
                    column.ByteOffset = resultSet.ai;
                    resultSet.ai += resultSet.Buffer.a(column.RawData, column.ByteOffset, column.ByteCount, true);
                }
                resultSet.c();
            }
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            // Skips indicator, length and data in one step. A null fails the check and takes the
            // slow path instead, which consumes only the indicator.
            if (((resultSet.bvj >= 3) && !CodecUtil.a(resultSet.bvl[resultSet.bvk])) && (resultSet.bvj >= (3 + ((short) ((resultSet.bvl[resultSet.bvk + 1] << 8) | resultSet.bvl[resultSet.bvk + 2])))))
            {
                column.ByteCount = (short) ((resultSet.bvl[resultSet.bvk + 1] << 8) | resultSet.bvl[resultSet.bvk + 2]);
                resultSet.bvj -= 3 + column.ByteCount;
                resultSet.bvk += 3 + column.ByteCount;
            }
            else
            {
                resultSet.h();
                if (resultSet.Buffer.t() < 1)
                {
                    resultSet.f(1);
                }
                if (CodecUtil.a(resultSet.Buffer.af()))
                {
                    column.IsResolved = true;
                }
                else
                {
                    column.IsResolved = false;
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
                }
                resultSet.c();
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
