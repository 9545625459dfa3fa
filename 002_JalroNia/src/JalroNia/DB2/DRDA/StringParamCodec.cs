/*
 * Describes and writes string parameters, while column reads and skips go to LongVarLengthCodec.
 * WriteParameter sets the session's client encoding on the parameter and normalises the value to a
 * string, char[] or TextReader. It then truncates the value to Size, counts its encoded bytes, may
 * promote the declared type, and fills ParamTypeInfo. ReadParameter writes the stored value with a
 * length prefix.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;
    using System.IO;

    internal class StringParamCodec : ValueHandler
    {
        internal static ValueHandler Instance = new StringParamCodec();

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
                parameter.TypeInfo = typeInfo = new ParamTypeInfo(parameter);
            }
            // The encoding is set before any byte count, so GetByteCount below uses the session's
            // client encoding.
            parameter.EncodingInternal = request.Session.ClientEncoding;
            int byteCount = -1;
            object value = parameter.ValueInternal;
            if ((value != null) && !(value is DBNull))
            {
                if ((!(value is string) && !(value is char[])) && !(value is TextReader))
                {
                    // Any other non-null value becomes its ToString() text; for example, an int 42
                    // becomes "42".
                    value = value.ToString();
                }
                string text = value as string;
                char[] chars = value as char[];
                TextReader reader = value as TextReader;
                int len = parameter.SizeInternal;
                if (text != null)
                {
                    if ((len > 0) && (len < text.Length))
                    {
                        // Truncation is by characters, before encoding. Size 3 turns "abcdef" into
                        // "abc", and byteCount is then the encoded length of "abc", which can
                        // exceed 3 in a multi-byte encoding.
                        value = text = text.Substring(0, len);
                    }
                    byteCount = parameter.EncodingInternal.GetByteCount(text);
                }
                else if (chars != null)
                {
                    if ((len > 0) && (len < chars.Length))
                    {
                        char[] dest = new char[len];
                        Array.Copy(chars, dest, len);
                        value = chars = dest;
                    }
                    byteCount = parameter.EncodingInternal.GetByteCount(chars);
                }
                else if (reader != null)
                {
                    // A reader at its end gives 0 bytes. A reader with data left keeps byteCount
                    // at -1, and that -1 is what promotion and DataLength receive.
                    if (reader.Peek() == -1)
                    {
                        byteCount = 0;
                    }
                }
                else
                {
                    throw Database.Common.ExceptionFactory.CreateInvalidCast();
                }
                // The converted or truncated value is stored back, so later reads of the parameter
                // see it.
                parameter.ValueInternal = value;
            }
            else
            {
                // Null and DBNull count as 0 bytes.
                byteCount = 0;
            }
            DB2DbType dbType = typeInfo.DbType;
            // Unless the session's KeepDeclaredTypes is set, the declared type may be changed according to
            // byte count and platform; when it changes, the handler is chosen again so that later
            // calls use the codec for the new type.
            if (!request.Session.KeepDeclaredTypes)
            {
                DB2DbType type = CodecUtil.PromoteColumnType(dbType, byteCount, request.Session.Platform);
                if (type != dbType)
                {
                    typeInfo.DbType = type;
                    parameter.Handler = ValueHandler.GetHandlerForParameter(parameter);
                }
                dbType = type;
            }
            // The descriptor is the nullable FD:OCA type of the (possibly promoted) type.
            typeInfo.Descriptor = (DescriptorType)(short)DRDAUtil.DB2DbType2DrdaType(dbType, true);
            typeInfo.Length = CodecUtil.GetMaxLength(dbType, request.Session);
            // DataLength is the encoded byte count, or 0 for null or an empty reader, or -1 for a
            // reader with data left.
            typeInfo.DataLength = byteCount;
            typeInfo.Scale = 0;
            typeInfo.IsVariableLength = true;
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            // A string goes out with a length prefix. Every other value is fetched through
            // GetCharsValue and written the same way as a char array.
            if (parameter.ValueInternal is string)
            {
                request.Binder.WriteLengthPrefixedString(parameter.GetStringValue());
            }
            else
            {
                request.Binder.WriteLengthPrefixedCharArray(parameter.GetCharsValue());
            }
        }
    }
}
