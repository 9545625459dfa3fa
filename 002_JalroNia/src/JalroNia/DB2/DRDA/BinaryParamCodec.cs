/*
 * Describes and writes binary parameter values, while column reads and skips go to
 * LongVarLengthCodec. WriteParameter normalises the value to a byte array or stream, may promote
 * the declared type by length, and fills ParamTypeInfo. ReadParameter writes the bytes with a
 * 2-byte length in front.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;
    using System.IO;

    internal class BinaryParamCodec : ValueHandler
    {
        internal static ValueHandler Instance = new BinaryParamCodec();

        private BinaryParamCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            LongVarLengthCodec.Instance.ReadValue(column, resultSet);
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            LongVarLengthCodec.Instance.WriteValue(column, resultSet);
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            ParamTypeInfo typeInfo = parameter.TypeInfo;
            if (typeInfo == null)
            {
                // TypeInfo is created on first use and reused on later calls. Settings from an
                // earlier call stay in place until they are overwritten below.
                parameter.TypeInfo = typeInfo = new ParamTypeInfo(parameter);
            }
            int byteCount = -1;
            object value = parameter.ValueInternal;
            if ((value != null) && !(value is DBNull))
            {
                // A cast to byte[] raises InvalidCastException for any other type, so only byte[]
                // and Stream values get past this point. Null and DBNull skip the whole block.
                if (!(value is byte[]) && !(value is Stream))
                {
                    value = (byte[]) value;
                }
                byte[] buffer = value as byte[];
                Stream stream = value as Stream;
                int len = parameter.SizeInternal;
                if (buffer != null)
                {
                    byteCount = buffer.Length;
                    // A positive Size shorter than the array cuts the value to its first Size
                    // bytes. For example, Size 4 with a 10-byte array keeps bytes 0 to 3. A Size
                    // of 0 or less keeps the whole array.
                    if ((len > 0) && (len < byteCount))
                    {
                        byte[] dest = new byte[len];
                        Array.Copy(buffer, dest, len);
                        value = buffer = dest;
                    }
                }
                else if (stream != null)
                {
                    // The stream is not read here; only its Length is taken, which the stream must
                    // support.
                    byteCount = (int) stream.Length;
                }
                else
                {
                    throw Database.Common.ExceptionFactory.CreateInvalidCast();
                }
                parameter.ValueInternal = value;
            }
            else
            {
                byteCount = 0;
            }
            DB2DbType dbType = typeInfo.DbType;
            // Unlike StringParamCodec, promotion here does not check KeepDeclaredTypes. When the
            // type changes, the handler is looked up again for the new type.
            DB2DbType newType = CodecUtil.PromoteColumnType(dbType, byteCount, request.Session.Platform);
            if (newType != dbType)
            {
                typeInfo.DbType = newType;
                parameter.Handler = ValueHandler.GetHandlerForParameter(parameter);
            }
            dbType = newType;
            typeInfo.Descriptor = (DescriptorType)(short)DRDAUtil.DB2DbType2DrdaType(dbType, true);
            typeInfo.Length = CodecUtil.GetMaxLength(dbType, request.Session);
            typeInfo.DataLength = byteCount;
            typeInfo.Scale = 0;
            typeInfo.IsVariableLength = true;
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            byte[] src = parameter.GetBytesValue();
            // Example: a 5-byte value is written as the Int16 5 followed by the 5 bytes.
            request.Binder.WriteInt16((short) src.Length);
            request.Binder.WriteBytes(src);
        }
    }
}
