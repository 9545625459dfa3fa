namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    /// <summary>
    /// Fixed-width value of column.Offset bytes, preceded by a one-byte null indicator; parameters
    /// go through DecimalCodec.
    /// </summary>
    internal class LengthPrefixedCodec : ValueHandler
    {
        internal static ValueHandler Instance = new LengthPrefixedCodec();

        private LengthPrefixedCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.IsDirty = false;
            // The width comes from column.Offset, so that must be set before a row is read; the
            // fast path needs Offset + 1 bytes because of the indicator.
            column.ByteCount = column.Offset;
            if ((resultSet.bvj >= 1) && CodecUtil.a(resultSet.bvl[resultSet.bvk]))
            {
                column.IsResolved = true;
                resultSet.bvj--;
                resultSet.bvk++;
            }
            else if (resultSet.bvj >= (column.ByteCount + 1))
            {
                column.IsResolved = false;
                column.RawData = resultSet.ah;
                column.ByteOffset = resultSet.ai;
                // The copy starts at bvk + 1 to skip the indicator, while the cursor advances by
                // ByteCount + 1.
                Array.Copy(resultSet.bvl, resultSet.bvk + 1, column.RawData, column.ByteOffset, column.ByteCount);
                resultSet.ai += column.ByteCount;
                resultSet.bvj -= column.ByteCount + 1;
                resultSet.bvk += column.ByteCount + 1;
            }
            else
            {
                resultSet.h();
                if (resultSet.Buffer.t() < 1)
                {
                    resultSet.f(1);
                }
                // The indicator is read before anything else, and a null value consumes only that
                // byte.
                if (CodecUtil.a(resultSet.Buffer.af()))
                {
                    column.IsResolved = true;
                }
                else
                {
                    column.IsResolved = false;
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
            // ByteCount is set here too, because the skip length depends on it, the same as in
            // ReadValue.
            column.ByteCount = column.Offset;
            if ((resultSet.bvj >= 1) && CodecUtil.a(resultSet.bvl[resultSet.bvk]))
            {
                resultSet.bvj--;
                resultSet.bvk++;
            }
            else if (resultSet.bvj >= (column.ByteCount + 1))
            {
                resultSet.bvj -= column.ByteCount + 1;
                resultSet.bvk += column.ByteCount + 1;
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
