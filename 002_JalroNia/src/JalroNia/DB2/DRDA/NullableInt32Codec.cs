/*
 * Decodes a column value made of a null-indicator byte and 4 data bytes into column.Binder, skips
 * such values, and describes and writes parameters as 4-byte singles. ReadValue first checks the
 * indicator in RowBuffer. It then takes all 5 bytes from RowBuffer when they are there, or else
 * reads through Buffer between BeginRead and EndRead. Int32Codec passes its parameter work here.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    internal class NullableInt32Codec : ValueHandler
    {
        internal static ValueHandler Instance = new NullableInt32Codec();

        private NullableInt32Codec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            // A null consumes just the indicator byte and sets IsResolved; Binder is left as it
            // was.
            if ((resultSet.BytesAvailable >= 1) && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                column.IsResolved = true;
                resultSet.BytesAvailable--;
                resultSet.ReadOffset++;
            }
            else if (resultSet.BytesAvailable >= 5)
            {
                column.IsResolved = false;
                byte[] source = resultSet.RowBuffer;
                // The data starts one past ReadOffset, after the indicator. The 4 bytes are placed
                // so that RawByte gets the least significant byte for either session byte order;
                // for example, big-endian 00 00 00 2A sets RawByte to 2A.
                int index = resultSet.ReadOffset + 1;
                ValueUnion value = column.Binder;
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
                // Stored back after filling, so column.Binder holds the new bytes.
                column.Binder = value;
                // 5 is the indicator plus the 4 data bytes.
                resultSet.BytesAvailable -= 5;
                resultSet.ReadOffset += 5;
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
                    if (resultSet.Buffer.AvailableBytes() < 4)
                    {
                        resultSet.Fill(4);
                    }
                    try
                    {
                        // The byte order is switched for this read only. The finally block
                        // restores big-endian on Buffer even if ReadInt32 throws.
                        resultSet.Buffer.IsBigEndian = resultSet.Session.IsBigEndian;
                        column.Binder.Int = resultSet.Buffer.ReadInt32();
                    }
                    finally
                    {
                        resultSet.Buffer.IsBigEndian = true;
                    }
                }
                resultSet.EndRead();
            }
            // On MVS the decoded value goes through one more conversion, from the IBM float. This
            // step also runs when the value is null.
            if (resultSet.Session.Platform == DRDAPlatform.MVS)
            {
                column.Binder.Int = CodecUtil.FromIbmFloat(column.Binder.Int);
            }
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            // Skipping follows the same three paths as ReadValue: 1 byte for a null in RowBuffer,
            // 5 for a value fully in RowBuffer, otherwise the Buffer path.
            if ((resultSet.BytesAvailable >= 1) && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                resultSet.BytesAvailable--;
                resultSet.ReadOffset++;
            }
            else if (resultSet.BytesAvailable >= 5)
            {
                resultSet.BytesAvailable -= 5;
                resultSet.ReadOffset += 5;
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
                    if (resultSet.Buffer.AvailableBytes() < 4)
                    {
                        resultSet.Fill(4);
                    }
                    // Only the 4 data bytes remain to skip, because ReadByte already took the
                    // indicator.
                    resultSet.Buffer.Skip(4);
                }
                resultSet.EndRead();
            }
        }

        /// <summary>
        /// TypeInfo is created on first use and reused. Only the descriptor fields are set here;
        /// the value itself is not read.
        /// </summary>
        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            ParamTypeInfo typeInfo = parameter.TypeInfo;
            if (typeInfo == null)
            {
                parameter.TypeInfo = typeInfo = new ParamTypeInfo(parameter);
            }
            // Describes a 4-byte IEEE float (FLOAT4) that is not marked nullable.
            typeInfo.Descriptor = DescriptorType.Type0D;
            // Length 4 and IsVariableLength false mark a fixed 4-byte value. No DataLength is set
            // here.
            typeInfo.Length = 4;
            typeInfo.Scale = 0;
            typeInfo.IsVariableLength = false;
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            // Writes the value as a Single, matching the 4-byte length declared in WriteParameter.
            request.Binder.WriteSingle(parameter.GetSingleValue());
        }
    }
}
