/*
 * Handles column values made of a null-indicator byte and 8 data bytes, copying the data into
 * ValueBuffer or skipping it, and describes and writes time parameters. ReadParameter turns the
 * value's text into an 8-character form before writing it as a string. Binary8Codec passes its
 * parameter work here.
 */
namespace JalroNia.DB2.DRDA
{
    using JalroNia.DB2;
    using System;

    internal class TimeCodec : ValueHandler
    {
        internal static ValueHandler Instance = new TimeCodec();

        private TimeCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            // ByteCount is 8 even for a null; only the copy is skipped in that case.
            column.ByteCount = 8;
            // A null consumes only the indicator byte, and RawData and ByteOffset keep their
            // earlier values.
            if ((resultSet.BytesAvailable >= 1) && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                column.IsResolved = true;
                resultSet.BytesAvailable--;
                resultSet.ReadOffset++;
            }
            else if (resultSet.BytesAvailable >= 9)
            {
                column.IsResolved = false;
                byte[] target = column.RawData = resultSet.ValueBuffer;
                int targetIndex = column.ByteOffset = resultSet.ValueBufferOffset;
                byte[] source = resultSet.RowBuffer;
                // The data starts after the indicator, so of the 9 consumed bytes, 8 are copied.
                int sourceIndex = resultSet.ReadOffset + 1;
                // ValueBufferOffset advances by 8 before the copy. targetIndex already holds the
                // start, so the next column gets the following 8 bytes.
                resultSet.ValueBufferOffset += 8;
                target[targetIndex] = source[sourceIndex];
                target[targetIndex + 1] = source[sourceIndex + 1];
                target[targetIndex + 2] = source[sourceIndex + 2];
                target[targetIndex + 3] = source[sourceIndex + 3];
                target[targetIndex + 4] = source[sourceIndex + 4];
                target[targetIndex + 5] = source[sourceIndex + 5];
                target[targetIndex + 6] = source[sourceIndex + 6];
                target[targetIndex + 7] = source[sourceIndex + 7];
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
                    column.RawData = resultSet.ValueBuffer;
                    column.ByteOffset = resultSet.ValueBufferOffset;
                    // ValueBufferOffset moves by the count ReadBytesInto returns.
                    resultSet.ValueBufferOffset += resultSet.Buffer.ReadBytesInto(column.RawData, column.ByteOffset, 8, true);
                }
                resultSet.EndRead();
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
                    resultSet.Buffer.Skip(8);
                }
                resultSet.EndRead();
            }
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            ParamTypeInfo typeInfo = parameter.TypeInfo;
            if (typeInfo == null)
            {
                parameter.TypeInfo = typeInfo = new ParamTypeInfo(parameter);
            }
            // Describes the parameter as 8 bytes with scale 0; IsVariableLength = false matches the other
            // fixed-width descriptors here.
            typeInfo.Descriptor = DescriptorType.Type23;
            // The 8 declared here matches the length of the text ReadParameter writes once its
            // value parses.
            typeInfo.Length = 8;
            typeInfo.Scale = 0;
            typeInfo.IsVariableLength = false;
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            string str = parameter.ValueInternal.ToString();
            // Text of exactly 8 characters is sent unchanged. Otherwise the 8 characters starting
            // two before the first ':' are parsed as a TimeSpan; for example, "13:45:30.5000000"
            // gives "13:45:30".
            if (str.Length != 8)
            {
                // This needs two characters before the first colon and eight from there. Text
                // without a colon, or with a single character before it at the start, makes
                // Substring throw ArgumentOutOfRangeException.
                TimeSpan span = TimeSpan.Parse(str.Substring(str.IndexOf(":") - 2, 8));
                // TimeSpan.ToString() of a value under one day without fractions is hh:mm:ss, so
                // the written string is 8 characters.
                str = span.ToString();
            }
            request.Binder.WriteString(str);
        }
    }
}
