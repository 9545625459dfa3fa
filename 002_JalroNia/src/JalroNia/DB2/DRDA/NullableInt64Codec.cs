/*
 * Decodes a column value made of a null-indicator byte and 8 data bytes into column.Binder, skips
 * such values, and describes and writes parameters as 8-byte doubles. ReadValue checks the
 * indicator in RowBuffer first. It then takes all 9 bytes from RowBuffer when they are there, or
 * else reads through Buffer between BeginRead and EndRead. Int64Codec passes its parameter work
 * here.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    internal class NullableInt64Codec : ValueHandler
    {
        internal static ValueHandler Instance = new NullableInt64Codec();

        private NullableInt64Codec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            // A null consumes only the indicator byte and sets IsResolved; Binder keeps its
            // previous contents.
            if ((resultSet.BytesAvailable >= 1) && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                column.IsResolved = true;
                resultSet.BytesAvailable--;
                resultSet.ReadOffset++;
            }
            else if (resultSet.BytesAvailable >= 9)
            {
                column.IsResolved = false;
                byte[] source = resultSet.RowBuffer;
                // The data starts after the indicator. Bytes are placed so that RawByte gets the
                // least significant byte for either session byte order; for example, big-endian 00
                // 00 00 00 00 00 01 02 gives RawByte 02 and Byte1 01.
                int index = resultSet.ReadOffset + 1;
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
                // Stored back after filling, so column.Binder holds the new bytes.
                column.Binder = value;
                // 9 is the indicator plus the 8 data bytes.
                resultSet.BytesAvailable -= 9;
                resultSet.ReadOffset += 9;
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
                    if (resultSet.Buffer.AvailableBytes() < 8)
                    {
                        resultSet.Fill(8);
                    }
                    try
                    {
                        // The session byte order applies to this ReadInt64 only. The finally block
                        // puts Buffer back to big-endian even when the read throws.
                        resultSet.Buffer.IsBigEndian = resultSet.Session.IsBigEndian;
                        column.Binder.Long = resultSet.Buffer.ReadInt64();
                    }
                    finally
                    {
                        resultSet.Buffer.IsBigEndian = true;
                    }
                }
                resultSet.EndRead();
            }
            // The conversion sits after both paths and is not limited to non-null values. For a
            // null it converts whatever Binder.Long already held.
            if (resultSet.Session.Platform == DRDAPlatform.MVS)
            {
                column.Binder.Long = CodecUtil.FromIbmFloat(column.Binder.Long);
            }
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            // Skipping follows the same three paths as ReadValue: 1 byte for a null in RowBuffer,
            // 9 for a value fully in RowBuffer, otherwise the Buffer path.
            if ((resultSet.BytesAvailable >= 1) && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                resultSet.BytesAvailable--;
                resultSet.ReadOffset++;
            }
            else if (resultSet.BytesAvailable >= 9)
            {
                resultSet.BytesAvailable -= 9;
                resultSet.ReadOffset += 9;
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
                    if (resultSet.Buffer.AvailableBytes() < 8)
                    {
                        resultSet.Fill(8);
                    }
                    // Only the 8 data bytes remain, because ReadByte already took the indicator.
                    resultSet.Buffer.Skip(8);
                }
                resultSet.EndRead();
            }
        }

        /// <summary>
        /// TypeInfo is created on first use and reused. Only the descriptor fields are set; the
        /// value is not examined.
        /// </summary>
        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            ParamTypeInfo typeInfo = parameter.TypeInfo;
            if (typeInfo == null)
            {
                parameter.TypeInfo = typeInfo = new ParamTypeInfo(parameter);
            }
            // Describes an 8-byte IEEE float (FLOAT8) that is not marked nullable.
            typeInfo.Descriptor = DescriptorType.Type0B;
            // Length 8 and IsVariableLength false mark a fixed 8-byte value. DataLength is left
            // untouched.
            typeInfo.Length = 8;
            typeInfo.Scale = 0;
            typeInfo.IsVariableLength = false;
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            // Writes the value as a Double, matching the 8-byte length declared in WriteParameter.
            request.Binder.WriteDouble(parameter.GetDoubleValue());
        }
    }
}
