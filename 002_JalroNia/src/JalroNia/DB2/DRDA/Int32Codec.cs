/*
 * Decodes a 4-byte column value with no null indicator into column.Binder, following the session's
 * byte order, and can skip such values. Parameter description and writing go to
 * NullableInt32Codec. On MVS sessions the decoded bits are then passed through
 * CodecUtil.FromIbmFloat, whichever path read them.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    internal class Int32Codec : ValueHandler
    {
        internal static ValueHandler Instance = new Int32Codec();

        private Int32Codec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 4)
            {
                byte[] source = resultSet.RowBuffer;
                int index = resultSet.ReadOffset;
                ValueUnion value = column.Binder;
                // For a little-endian session the wire bytes go to RawByte..Byte3 in order, and
                // for a big-endian one in reverse, so RawByte always gets the least significant
                // byte. For example, big-endian 00 00 01 02 sets RawByte to 02 and Byte1 to 01.
                if (!resultSet.Session.IsBigEndian)
                {
                    value.RawByte = source[index];
                    value.Byte1 = source[index + 1];
                    value.Byte2 = source[index + 2];
                    value.Byte3 = source[index + 3];
                }
                else
                {
                    value.RawByte = source[index + 3];
                    value.Byte1 = source[index + 2];
                    value.Byte2 = source[index + 1];
                    value.Byte3 = source[index];
                }
                // The filled value is stored back in column.Binder, so this assignment has to stay
                // after the byte copy.
                column.Binder = value;
                resultSet.BytesAvailable -= 4;
                resultSet.ReadOffset += 4;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 4)
                {
                    resultSet.Fill(4);
                }
                try
                {
                    // Buffer is switched to the session's byte order for this read only. The
                    // finally block sets it back to big-endian, even when ReadInt32 throws.
                    resultSet.Buffer.IsBigEndian = resultSet.Session.IsBigEndian;
                    column.Binder.Int = resultSet.Buffer.ReadInt32();
                }
                finally
                {
                    resultSet.Buffer.IsBigEndian = true;
                }
                resultSet.EndRead();
            }
            if (resultSet.Session.Platform == DRDAPlatform.MVS)
            {
                column.Binder.Int = CodecUtil.FromIbmFloat(column.Binder.Int);
            }
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 4)
            {
                resultSet.BytesAvailable -= 4;
                resultSet.ReadOffset += 4;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 4)
                {
                    resultSet.Fill(4);
                }
                resultSet.Buffer.Skip(4);
                resultSet.EndRead();
            }
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            NullableInt32Codec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            NullableInt32Codec.Instance.ReadParameter(parameter, request);
        }
    }
}
