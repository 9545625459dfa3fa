/*
 * Decodes an 8-byte column value with no null indicator into column.Binder, following the
 * session's byte order, and can skip such values. Parameter description and writing go to
 * NullableInt64Codec. The value comes from RowBuffer when 8 unread bytes are there, or else
 * through Buffer between BeginRead and EndRead. On MVS sessions it is then passed through
 * CodecUtil.FromIbmFloat.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    internal class Int64Codec : ValueHandler
    {
        internal static ValueHandler Instance = new Int64Codec();

        private Int64Codec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 8)
            {
                byte[] source = resultSet.RowBuffer;
                int index = resultSet.ReadOffset;
                ValueUnion value = column.Binder;
                // This is the 4-byte mapping extended to eight bytes: little-endian sessions fill
                // RawByte..Byte7 in wire order, and big-endian ones fill them in reverse. For
                // example, big-endian 00 00 00 00 00 00 01 02 gives RawByte 02, Byte1 01 and 0
                // elsewhere.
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
                // Stored back after filling, so column.Binder holds the new bytes.
                column.Binder = value;
                resultSet.BytesAvailable -= 8;
                resultSet.ReadOffset += 8;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 8)
                {
                    resultSet.Fill(8);
                }
                try
                {
                    // Only this ReadInt64 uses the session's byte order. The finally block returns
                    // Buffer to big-endian even if the read throws.
                    resultSet.Buffer.IsBigEndian = resultSet.Session.IsBigEndian;
                    column.Binder.Long = resultSet.Buffer.ReadInt64();
                }
                finally
                {
                    resultSet.Buffer.IsBigEndian = true;
                }
                resultSet.EndRead();
            }
            // The conversion follows both the direct path and the Buffer path, so every 8-byte
            // value on an MVS session goes through it.
            if (resultSet.Session.Platform == DRDAPlatform.MVS)
            {
                column.Binder.Long = CodecUtil.FromIbmFloat(column.Binder.Long);
            }
        }

        /// <summary>
        /// Skips 8 bytes without decoding them; column is not touched.
        /// </summary>
        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 8)
            {
                resultSet.BytesAvailable -= 8;
                resultSet.ReadOffset += 8;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 8)
                {
                    resultSet.Fill(8);
                }
                resultSet.Buffer.Skip(8);
                resultSet.EndRead();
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
