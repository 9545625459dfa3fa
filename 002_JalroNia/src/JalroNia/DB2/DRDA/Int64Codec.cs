namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    /// <summary>
    /// 8-byte integer with no indicator, decoded with the same byte-order and MVS rules as
    /// NullableInt64Codec, which also sends its parameters.
    /// </summary>
    internal class Int64Codec : ValueHandler
    {
        internal static ValueHandler Instance = new Int64Codec();

        private Int64Codec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            // Needs only 8 buffered bytes because there is no indicator.
            if (resultSet.bvj >= 8)
            {
                byte[] source = resultSet.bvl;
                int index = resultSet.bvk;
                ValueUnion value = column.Binder;
                if (!resultSet.Session.IsBigEndian)
                {
                    value.RawByte = source[index];
                    value.Byte1 = source[index + 1];
                    value.Byte2 = source[index + 2];
                    value.Byte3 = source[index + 3];
                    value.Byte4 = source[index + 4];
                    value.Byte5 = source[index + 5];
                    value.Byte6 = source[index + 6];
                    value.Byte7 = source[index + 7];
                }
                else
                {
                    value.RawByte = source[index + 7];
                    value.Byte1 = source[index + 6];
                    value.Byte2 = source[index + 5];
                    value.Byte3 = source[index + 4];
                    value.Byte4 = source[index + 3];
                    value.Byte5 = source[index + 2];
                    value.Byte6 = source[index + 1];
                    value.Byte7 = source[index];
                }
                column.Binder = value;
                resultSet.bvj -= 8;
                resultSet.bvk += 8;
            }
            else
            {
                resultSet.h();
                if (resultSet.Buffer.t() < 8)
                {
                    resultSet.f(8);
                }
                try
                {
                    // The byte-order flag is scoped to this read and is restored to true
                    // afterwards.
                    resultSet.Buffer.bqn = resultSet.Session.IsBigEndian;
                    column.Binder.Long = resultSet.Buffer.k();
                }
                finally
                {
                    resultSet.Buffer.bqn = true;
                }
                resultSet.c();
            }
            if (resultSet.Session.Platform == DRDAPlatform.MVS)
            {
                column.Binder.Long = CodecUtil.a(column.Binder.Long);
            }
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.bvj >= 8)
            {
                resultSet.bvj -= 8;
                resultSet.bvk += 8;
            }
            else
            {
                resultSet.h();
                if (resultSet.Buffer.t() < 8)
                {
                    resultSet.f(8);
                }
                resultSet.Buffer.a(8);
                resultSet.c();
            }
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            NullableInt64Codec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            NullableInt64Codec.Instance.ReadParameter(parameter, request);
        }
    }
}
