namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    /// <summary>
    /// Fixed-width value of column.Offset bytes with no null indicator; parameters go through
    /// LengthPrefixedCodec.
    /// </summary>
    internal class FixedLengthCodec : ValueHandler
    {
        internal static ValueHandler Instance = new FixedLengthCodec();

        private FixedLengthCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.IsDirty = false;
            column.ByteCount = column.Offset;
            // With no indicator, the fast path only needs ByteCount bytes, one fewer than in
            // LengthPrefixedCodec.
            if (resultSet.bvj >= column.ByteCount)
            {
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
            // ByteCount has to be refreshed from Offset before skipping, or a stale length from
            // another column would be used.
            column.ByteCount = column.Offset;
            if (resultSet.bvj >= column.ByteCount)
            {
                resultSet.bvj -= column.ByteCount;
                resultSet.bvk += column.ByteCount;
            }
            else
            {
                resultSet.h();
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
            LengthPrefixedCodec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            LengthPrefixedCodec.Instance.ReadParameter(parameter, request);
        }
    }
}
