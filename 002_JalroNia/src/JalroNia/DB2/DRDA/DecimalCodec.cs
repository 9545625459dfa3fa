/*
 * Moves DB2 values between DRDA reply rows, parameters and outgoing requests, one singleton
 * ValueHandler per wire shape. ReadValue decodes a column's bytes from the result set into the
 * column's Binder or the shared value buffer. WriteValue consumes the same bytes but keeps no
 * value, apart from the LOB length bookkeeping. WriteParameter fills the parameter's TypeInfo with
 * descriptor, length, scale and variable-length flag, and ReadParameter then writes the value to
 * request.Binder. Reads take a fast path from RowBuffer at ReadOffset when BytesAvailable covers
 * the value; otherwise they read resultSet.Buffer between BeginRead and EndRead, calling Fill
 * first when too few bytes are available.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Data;

namespace JalroNia.DB2.DRDA
{
    /// <summary>
    /// Describes parameters typed Decimal, DecimalFloat or RowID, and hands column decoding to two
    /// other codecs chosen by the column's IsInput flag.
    /// </summary>
    internal class DecimalCodec : ValueHandler
    {
        /// <summary>
        /// Private, so the static Instance is the only object; the class has no instance fields, so
        /// that one object can be shared by every column and parameter.
        /// </summary>
        private DecimalCodec()
        {
        }

        /// <summary>
        /// Does no decoding itself: columns with IsInput go to LengthPrefixedCodec, the rest to
        /// FixedLengthCodec.
        /// </summary>
        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (column.IsInput)
            {
                LengthPrefixedCodec.Instance.ReadValue(column, resultSet);
            }
            else
            {
                FixedLengthCodec.Instance.ReadValue(column, resultSet);
            }

        }

        /// <summary>
        /// Uses the same split as ReadValue, so a column is consumed by the same codec that would
        /// decode it.
        /// </summary>
        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (column.IsInput)
            {
                LengthPrefixedCodec.Instance.WriteValue(column, resultSet);
            }
            else
            {
                FixedLengthCodec.Instance.WriteValue(column, resultSet);
            }

        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            // Type00 is the starting descriptor; only a RowID with a current package replaces it
            // inside the switch.
            DescriptorType descriptor = DescriptorType.Type00;
            // A length or dataLength of -1 means not yet known; after the switch these sentinels
            // pick between the type's default length, the data length, or the length a case set.
            int length = -1;
            int scale = 0;
            bool isVariable = false;
            bool isOutput = false;
            bool isNull = false;
            long dataLength = -1;
            bool useDefaultLength = false;
            // TypeInfo is created on first use and kept on the parameter, so later calls overwrite
            // its fields rather than build a new one.
            if (parameter.TypeInfo == null)
            {
                parameter.TypeInfo = new ParamTypeInfo(parameter);
            }
            ParamTypeInfo typeInfo = parameter.TypeInfo;
            object value = parameter.ValueInternal;
            DB2DbType dbType = typeInfo.DbType;
            // Only Output and InputOutput count as output here; every other direction is handled
            // as input.
            isOutput = parameter.DirectionInternal == ParameterDirection.InputOutput || parameter.DirectionInternal == ParameterDirection.Output;
            // A null reference and DBNull are both treated as SQL null.
            isNull = value == null || value is DBNull;
            // A negative ScaleInternal becomes 0 here, but the Decimal branches for null output
            // and for a given precision read ScaleInternal again directly.
            if (parameter.ScaleInternal < 0)
            {
                scale = 0;
            }
            else
            {
                scale = parameter.ScaleInternal;
            }
            // An input DecimalFloat holding a .NET decimal is sent as a plain Decimal. It
            // therefore gets a precision and scale and goes out as packed decimal, not as the
            // 16-byte DecimalFloat encoding.
            if (dbType == DB2DbType.DecimalFloat && !isOutput && value is decimal)
            {
                dbType = DB2DbType.Decimal;
            }
            Type valueType;
            switch (dbType)
            {
                case DB2DbType.RowID:
                    if (!isNull)
                    {
                        valueType = value.GetType();
                        if (valueType != typeof(byte[]) && valueType != typeof(Stream))
                        {
                            value = (byte[])value;
                        }
                        // Truncates only when SizeInternal is positive and shorter than the array.
                        // For example, Size 4 with a 10-byte value keeps bytes 0 to 3, while a
                        // Size of 0 or less leaves the value whole.
                        if (parameter.SizeInternal > 0 && value is byte[] && parameter.SizeInternal < ((byte[])value).Length)
                        {
                            byte[] truncated = new byte[parameter.SizeInternal];
                            Array.Copy((byte[])value, 0, truncated, 0, parameter.SizeInternal);
                            value = truncated;
                        }
                        // The byte count becomes the described length after the switch, unless a
                        // package supplies a length first.
                        dataLength = ((byte[])value).Length;
                    }
                    if (request.IsSuspended)
                    {
                        // On a suspended request, an output RowID whose data is empty is described
                        // with the type's default length instead of zero.
                        if (isOutput && dataLength == 0)
                        {
                            useDefaultLength = true;
                        }
                    }
                    // With a current package, its descriptor and length are used and the value is
                    // described as Binary, which also changes the dbType that the default-length
                    // and descriptor steps see.
                    if (request.CurrentPackage != null)
                    {
                        descriptor = request.CurrentPackage.Descriptor;
                        length = request.CurrentPackage.Length;
                        dbType = DB2DbType.Binary;
                    }
                    // RowID is always marked variable length, whichever branch ran.
                    isVariable = true;
                    break;
                case DB2DbType.Decimal:
                    // For Decimal, length holds the precision in digits and scale holds the digits
                    // after the decimal separator.
                    if (isNull)
                    {
                        // A null output keeps the parameter's declared precision and scale, so the
                        // returned value is described with that shape.
                        if (isOutput)
                        {
                            scale = parameter.ScaleInternal;
                            length = parameter.PrecisionInternal;
                        }
                        else
                        {
                            // A null input has no digits to measure, so it gets precision 31 on an
                            // AS400 platform and 0 elsewhere, with scale 0.
                            if (request.Session.Platform == DRDAPlatform.AS400)
                            {
                                length = 31;
                            }
                            else
                            {
                                length = 0;
                            }
                            scale = 0;
                        }
                    }
                    else
                    {
                        // With no declared precision, the precision and scale are counted from the
                        // value's own text.
                        if (parameter.PrecisionInternal == 0)
                        {
                            Type sourceType;
                            sourceType = value.GetType();
                            decimal decimalValue;
                            if (sourceType != typeof(decimal))
                            {
                                // Non-decimal values go through Convert.ToDecimal, which parses
                                // strings with the current culture and throws when the value
                                // cannot be converted.
                                decimalValue = Convert.ToDecimal(value);
                            }
                            else
                            {
                                decimalValue = (decimal)value;
                            }
                            // The sign is removed so that a minus sign in the text is not counted
                            // as a digit.
                            if (decimalValue < 0)
                            {
                                decimalValue = decimal.Negate(decimalValue);
                            }
                            // The text uses the current culture's formatting, but only the first
                            // character of request.CurrencyDecimalSeparator is searched for.
                            string text = decimalValue.ToString();
                            int separatorIndex = text.IndexOf(request.CurrencyDecimalSeparator[0]);
                            if (separatorIndex != -1)
                            {
                                // Example: 12.345 gives "12.345", six characters with the
                                // separator at index 2, so length = 5 and scale = 5 - 2 = 3.
                                // Trailing zeros stay in decimal text, so 1.50m gives length 3 and
                                // scale 2.
                                length = text.Length - 1;
                                scale = length - separatorIndex;
                            }
                            else
                            {
                                // Without a separator every character is a digit, so 42 gives
                                // length 2 and scale 0.
                                length = text.Length;
                                scale = 0;
                            }
                        }
                        else
                        {
                            // A declared precision is used as given, together with the unclamped
                            // ScaleInternal.
                            length = parameter.PrecisionInternal;
                            scale = parameter.ScaleInternal;
                        }
                    }
                    break;
                case DB2DbType.DecimalFloat:
                    if (isOutput)
                    {
                        // Output values that are not already strings are turned into text, and a
                        // null value stays null. A double uses the "R" round-trip format, so its
                        // text parses back to the same double; other types use their own ToString.
                        if (value != null && !(value is string))
                        {
                            if (value is double)
                            {
                                value = ((double)value).ToString("R");
                            }
                            else
                            {
                                value = value.ToString();
                            }

                        }
                    }
                    else
                    {
                        // An input double is described as a Double by NullableInt64Codec, which
                        // becomes this parameter's handler. The return skips everything after the
                        // switch, so this method writes no TypeInfo fields in that case.
                        if (value is double)
                        {
                            typeInfo.DbType = DB2DbType.Double;
                            parameter.Handler = NullableInt64Codec.Instance;
                            parameter.Handler.WriteParameter(parameter, request);
                            return;
                        }
                    }
                    // Text, including the text made for output values above, is encoded by
                    // CodecUtil.EncodeDecimalFloat. ReadParameter later writes these bytes as they
                    // are.
                    if (value is string)
                    {
                        value = CodecUtil.EncodeDecimalFloat((string)value);
                    }
                    // DecimalFloat is always described as 16 bytes long with scale 0.
                    length = 16;
                    scale = 0;
                    isVariable = true;
                    break;
            }
            // Stores the value in its converted form (truncated bytes, text or encoded bytes) so
            // that ReadParameter sends what was described.
            parameter.ValueInternal = value;
            // Only a null RowID without a package leaves both lengths at -1, because every Decimal
            // and DecimalFloat branch sets length.
            if (dataLength == -1 && length == -1)
            {
                useDefaultLength = true;
            }
            if (useDefaultLength)
            {
                // The default comes from DRDAUtil for the final dbType and the session's platform,
                // so a RowID that a package retyped as Binary gets Binary's default.
                length = DRDAUtil.DB2DbTypeDefaultLength(dbType, request.Session.Platform);
            }
            else if (length == -1)
            {
                // Example: a 10-byte RowID without a package keeps length -1 through the switch
                // and gets length 10 here.
                length = (int)dataLength;
            }
            // A zero descriptor means none was chosen. It is then the nullable FD:OCA type of
            // dbType.
            if (((short)descriptor) == 0)
            {
                descriptor = (DescriptorType)(short)DRDAUtil.DB2DbType2DrdaType(dbType, true);
            }
            // DataLength is -1 for Decimal and DecimalFloat, because only the RowID branch sets
            // dataLength.
            typeInfo.DbType = dbType;
            typeInfo.Descriptor = descriptor;
            typeInfo.Length = length;
            typeInfo.DataLength = (int)dataLength;
            typeInfo.Scale = scale;
            typeInfo.IsVariableLength = isVariable;
            // The handler is chosen again from the finished TypeInfo, so later calls for this
            // parameter may go to a different codec.
            parameter.Handler = GetHandlerForParameter(parameter);
        }

        /// <summary>
        /// Writes the value in the form WriteParameter chose, so WriteParameter must run first to
        /// set TypeInfo.DbType, Length and Scale.
        /// </summary>
        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            switch (parameter.TypeInfo.DbType)
            {
                case DB2DbType.Decimal:
                    // Packed decimal uses TypeInfo.Length as the precision and TypeInfo.Scale as
                    // the digits after the point.
                    request.Binder.WritePackedDecimal(parameter.GetDecimalValue(), parameter.TypeInfo.Length, parameter.TypeInfo.Scale);
                    break;
                case DB2DbType.RowID:
                    // RowID goes out as a two-byte count followed by the bytes themselves.
                    byte[] bytes = parameter.GetBytesValue();
                    request.Binder.WriteInt16((short)bytes.Length);
                    request.Binder.WriteBytes(bytes);
                    break;
                case DB2DbType.DecimalFloat:
                    // DecimalFloat bytes were already encoded to the 16-byte form, so they are
                    // written without a length prefix.
                    request.Binder.WriteBytes(parameter.GetBytesValue());
                    break;
                default:
                    // Any other DbType raises an unexpected-type exception that names the
                    // parameter.
                    throw ExceptionFactory.CreateUnexpectedTypeException(parameter.ParameterName, parameter.TypeInfo.DbType);
            }
        }

        /// <summary>
        /// The shared codec object; the private constructor makes this the only instance.
        /// </summary>
        internal static ValueHandler Instance = new DecimalCodec();
    }
    /// <summary>
    /// Handles LOB-style columns and parameters. A column entry carries a 4-byte locator that is
    /// resolved at once, or a 4- or 9-byte length whose data is left pending on the result set.
    /// </summary>
    internal class LobCodec : ValueHandler
    {
        private LobCodec()
        {
        }

        /// <summary>
        /// Only a column with IsInput carries a leading null-indicator byte. For any other column,
        /// the IsResolved value it already has decides whether anything more is read.
        /// </summary>
        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (column.IsInput)
            {
                if (resultSet.BytesAvailable >= 1)
                {
                    // IsResolved is true when the indicator marks null; in that case nothing after
                    // the indicator is read.
                    column.IsResolved = CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]);
                    ++resultSet.ReadOffset;
                    --resultSet.BytesAvailable;
                }
                else
                {
                    // The slow path works on resultSet.Buffer between BeginRead and EndRead and
                    // calls Fill only when fewer bytes than needed are available. The same pattern
                    // appears throughout this file.
                    resultSet.BeginRead();
                    if (resultSet.Buffer.AvailableBytes() < 1)
                    {
                        resultSet.Fill(1);
                    }
                    column.IsResolved = CodecUtil.IsNullIndicator(resultSet.Buffer.ReadByte());
                    resultSet.EndRead();
                }
            }
            if (!column.IsResolved)
            {
                // Character LOBs take the locator or streaming path only when the server serves
                // full-size LOBs. Otherwise they are read inline as variable-length data below.
                if ((column.DbType != DB2DbType.Clob && column.DbType != DB2DbType.DbClob) || resultSet.Session.SupportsFullSizeLobs)
                {
                    // The column is marked clean before a new value is loaded into it.
                    column.IsDirty = false;
                    // When the reply processor is closed, the value is fetched now through its
                    // 4-byte locator. Otherwise only the length is read and the data stays
                    // pending.
                    if (((ReplyProcessor)resultSet).IsClosed)
                    {
                        // The locator's four bytes are copied in wire order.
                        byte[] locator = new byte[4];
                        if (resultSet.BytesAvailable >= 4)
                        {
                            byte[] rowBuffer = resultSet.RowBuffer;
                            int offset = resultSet.ReadOffset;
                            locator[0] = rowBuffer[offset];
                            locator[1] = rowBuffer[offset + 1];
                            locator[2] = rowBuffer[offset + 2];
                            locator[3] = rowBuffer[offset + 3];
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
                            resultSet.Buffer.ReadBytes(locator, 0, 4);
                            resultSet.EndRead();
                        }
                        byte[] data;
                        switch (column.DbType)
                        {
                            case DB2DbType.Clob:
                            case DB2DbType.DbClob:
                                ByteCursor cursor;
                                cursor = new ByteCursor(((ReplyProcessor)resultSet).Owner, locator, column.Encoding);
                                int charCount;
                                // Reads in two passes: a call with a null buffer and zero count
                                // returns the character count, and a second call fills an array of
                                // exactly that size. The characters are then re-encoded with
                                // column.Encoding, so data holds bytes in that encoding.
                                charCount = (int)cursor.ReadChars(0, (char[])null, 0, 0, column.Encoding);
                                char[] chars = new char[charCount];
                                charCount = (int)cursor.ReadChars(0, chars, 0, charCount, column.Encoding);
                                data = column.Encoding.GetBytes(chars);
                                break;
                            case DB2DbType.Blob:
                            case DB2DbType.Char:
                            case DB2DbType.Xml:
                            default:
                                // Blob, Char, Xml and every other non-character type fetch their
                                // bytes unchanged through LobValueReader.
                                LobValueReader lobReader = new LobValueReader(((ReplyProcessor)resultSet).Owner, locator);
                                data = lobReader.GetBytes();
                                break;
                        }
                        // The previous converter is released before it is replaced, so each column
                        // holds at most one.
                        if (column.Converter != null)
                        {
                            column.Converter.Release();
                        }
                        // The new converter is built by the owner's statementCache over the
                        // fetched bytes, using the column's encoding.
                        column.Converter = ((ReplyProcessor)resultSet).Owner.statementCache.CreateFromBytes(data, data.Length, column.Encoding);
                    }
                    else
                    {
                        // The union starts at zero so that no bytes from an earlier value remain
                        // in the fields this read leaves unset.
                        ValueUnion union = new ValueUnion();
                        union.Int = 0;
                        // An Offset of 0x8009 selects a 9-byte length entry, one skipped byte
                        // followed by an 8-byte length. Any other Offset means a 4-byte length.
                        if (((ushort)column.Offset) == 0x8009)
                        {
                            if (resultSet.BytesAvailable >= 9)
                            {
                                byte[] rowBuffer = resultSet.RowBuffer;
                                int offset = resultSet.ReadOffset + 1;
                                union.Long = 0;
                                // Bytes go into the union in reverse order, like the big-endian
                                // branches of the integer codecs, whatever the session's byte
                                // order. The slow path's ReadInt64 uses the buffer's byte-order
                                // setting, which the integer codecs reset to true after each read.
                                union.RawByte = rowBuffer[offset + 7];
                                union.Byte1 = rowBuffer[offset + 6];
                                union.Byte2 = rowBuffer[offset + 5];
                                union.Byte3 = rowBuffer[offset + 4];
                                union.Byte4 = rowBuffer[offset + 3];
                                union.Byte5 = rowBuffer[offset + 2];
                                union.Byte6 = rowBuffer[offset + 1];
                                union.Byte7 = rowBuffer[offset];
                                // The 64-bit length is narrowed to int for MaxLength.
                                column.MaxLength = (int)union.Long;
                                resultSet.BytesAvailable -= 9;
                                resultSet.ReadOffset += 9;
                            }
                            else
                            {
                                resultSet.BeginRead();
                                if (resultSet.Buffer.AvailableBytes() < 9)
                                {
                                    resultSet.Fill(9);
                                }
                                resultSet.Buffer.Skip(1);
                                column.MaxLength = (int)resultSet.Buffer.ReadInt64();
                                resultSet.EndRead();
                            }
                        }
                        else
                        {
                            if (resultSet.BytesAvailable >= 4)
                            {
                                byte[] rowBuffer = resultSet.RowBuffer;
                                int offset = resultSet.ReadOffset;
                                // The 4-byte length uses the same reversed byte order, independent
                                // of the session's byte order.
                                union.RawByte = rowBuffer[offset + 3];
                                union.Byte1 = rowBuffer[offset + 2];
                                union.Byte2 = rowBuffer[offset + 1];
                                union.Byte3 = rowBuffer[offset];
                                column.MaxLength = union.Int;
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
                                column.MaxLength = resultSet.Buffer.ReadInt32();
                                resultSet.EndRead();
                            }
                        }
                        // Only the length has been consumed. The column is flagged as set and not
                        // frozen, and HasPendingLob tells the result set that LOB data still has
                        // to be fetched.
                        column.IsSet = true;
                        column.IsFrozen = false;
                        resultSet.HasPendingLob = true;
                    }
                }
                else
                {
                    // Character LOBs without full-size LOB support are decoded inline. A DbClob
                    // passes through DbClobCodec first, and every such column then goes through
                    // VarLengthCodec.
                    if (column.DbType == DB2DbType.DbClob)
                    {
                        DbClobCodec.Instance.ReadValue(column, resultSet);
                    }
                    VarLengthCodec.Instance.ReadValue(column, resultSet);
                }
            }
        }

        /// <summary>
        /// Consumes a LOB column entry without fetching its data, reading the null indicator under
        /// the same IsInput rule as ReadValue.
        /// </summary>
        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (column.IsInput)
            {
                if (resultSet.BytesAvailable >= 1)
                {
                    column.IsResolved = CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]);
                    ++resultSet.ReadOffset;
                    --resultSet.BytesAvailable;
                }
                else
                {
                    resultSet.BeginRead();
                    if (resultSet.Buffer.AvailableBytes() < 1)
                    {
                        resultSet.Fill(1);
                    }
                    column.IsResolved = CodecUtil.IsNullIndicator(resultSet.Buffer.ReadByte());
                    resultSet.EndRead();
                }
            }
            if (!column.IsResolved)
            {
                if ((column.DbType != DB2DbType.Clob && column.DbType != DB2DbType.DbClob) || resultSet.Session.SupportsFullSizeLobs)
                {
                    // On a closed reply processor, the 4-byte locator is skipped and nothing is
                    // fetched.
                    if (((ReplyProcessor)resultSet).IsClosed)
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
                        return;
                    }
                    ValueUnion union = new ValueUnion();
                    union.Int = 0;
                    // Even when the value is skipped, the length is decoded into MaxLength and the
                    // LOB is marked pending, with the same 4- or 9-byte layout as ReadValue.
                    if (((ushort)column.Offset) == 0x8009)
                    {
                        if (resultSet.BytesAvailable >= 9)
                        {
                            byte[] rowBuffer = resultSet.RowBuffer;
                            int offset = resultSet.ReadOffset + 1;
                            union.Long = 0;
                            union.RawByte = rowBuffer[offset + 7];
                            union.Byte1 = rowBuffer[offset + 6];
                            union.Byte2 = rowBuffer[offset + 5];
                            union.Byte3 = rowBuffer[offset + 4];
                            union.Byte4 = rowBuffer[offset + 3];
                            union.Byte5 = rowBuffer[offset + 2];
                            union.Byte6 = rowBuffer[offset + 1];
                            union.Byte7 = rowBuffer[offset];
                            column.MaxLength = (int)union.Long;
                            resultSet.BytesAvailable -= 9;
                            resultSet.ReadOffset += 9;
                        }
                        else
                        {
                            resultSet.BeginRead();
                            if (resultSet.Buffer.AvailableBytes() < 9)
                            {
                                resultSet.Fill(9);
                            }
                            resultSet.Buffer.Skip(1);
                            column.MaxLength = (int)resultSet.Buffer.ReadInt64();
                            resultSet.EndRead();
                        }
                    }
                    else
                    {
                        if (resultSet.BytesAvailable >= 4)
                        {
                            byte[] rowBuffer = resultSet.RowBuffer;
                            int offset = resultSet.ReadOffset;
                            union.RawByte = rowBuffer[offset + 3];
                            union.Byte1 = rowBuffer[offset + 2];
                            union.Byte2 = rowBuffer[offset + 1];
                            union.Byte3 = rowBuffer[offset];
                            column.MaxLength = union.Int;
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
                            column.MaxLength = resultSet.Buffer.ReadInt32();
                            resultSet.EndRead();
                        }
                    }
                    column.IsSet = true;
                    column.IsFrozen = false;
                    resultSet.HasPendingLob = true;
                }
                else
                {
                    if (column.DbType == DB2DbType.DbClob)
                    {
                        DbClobCodec.Instance.WriteValue(column, resultSet);
                    }
                    // Inline character LOBs are consumed by the same codecs ReadValue uses, in the
                    // same order.
                    VarLengthCodec.Instance.WriteValue(column, resultSet);
                }
            }
        }

        /// <summary>
        /// Describes a LOB parameter: its text's encoding (the session's), its DRDA type, the length
        /// of its length on the server's platform (0x8009 selects the 64-bit form ReadParameter
        /// writes) and its data length, in characters or encoded bytes as the type measures it.
        /// </summary>
        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            ParamTypeInfo typeInfo = parameter.TypeInfo;
            if (typeInfo == null)
            {
                parameter.TypeInfo = typeInfo = new ParamTypeInfo(parameter);
            }
            // The encoding is set before the length is measured, because a byte-measured string
            // length depends on it.
            parameter.EncodingInternal = typeInfo.IsCharacterLength ? request.Session.ClientDBCSEncoding : request.Session.ClientEncoding;
            object value = parameter.ValueInternal;
            int length = 0;
            // Byte arrays count bytes and strings count as the type measures them. Any other
            // value, such as a TextReader, leaves the length at 0 here, and ReadParameter measures
            // it later.
            if (value is byte[])
            {
                length = ((byte[])value).Length;
            }
            else if (value is string)
            {
                // Example: "héllo" counts 5 when measured in characters; measured in bytes its
                // length depends on the encoding, and would be 6 in UTF-8.
                length = typeInfo.IsCharacterLength ? ((string)value).Length : parameter.EncodingInternal.GetByteCount((string)value);
            }
            typeInfo.Descriptor = (DescriptorType)(short)DRDAUtil.DB2DbType2DrdaType(typeInfo.DbType, true);
            // ReadParameter compares this length with 0x8009 to choose between the 8-byte and the
            // shorter length form.
            typeInfo.Length = CodecUtil.GetMaxLength(typeInfo.DbType, request.Session);
            typeInfo.DataLength = length;
            typeInfo.Scale = 0;
            typeInfo.IsVariableLength = true;
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            // With a current package the parameter is written as a 4-byte integer from
            // GetInt32Value instead of as a length.
            if (request.CurrentPackage != null)
            {
                request.Binder.WriteInt32(parameter.GetInt32Value());
            }
            else
            {
                int length = 0;
                object value = parameter.ValueInternal;
                // A TextReader is read to the end once and replaced by the resulting string, so
                // the reader is used up and later calls see the string. Its length is measured the
                // same way as in WriteParameter.
                if (value is TextReader)
                {
                    value = ((TextReader)value).ReadToEnd();
                    parameter.ValueInternal = value;
                    if (parameter.TypeInfo.IsCharacterLength)
                    {
                        length = ((string)value).Length;
                    }
                    else
                    {
                        length = parameter.EncodingInternal.GetByteCount((string)value);
                    }

                }
                else
                {
                    // Other values use the data length that WriteParameter recorded.
                    length = parameter.TypeInfo.DataLength;
                }
                if (parameter.TypeInfo.Length == 0x8009)
                {
                    // The long form is WriteLengthPrefix(2) followed by the length as eight bytes.
                    request.Binder.WriteLengthPrefix(2);
                    request.Binder.WriteInt64((long)length);
                }
                else
                {
                    // Every other maximum length uses the binder's ordinary length encoding.
                    request.Binder.WriteLength(length);
                }
            }
        }

        internal static ValueHandler Instance = new LobCodec();
    }
    /// <summary>
    /// Handles a nullable small integer: one indicator byte, then two value bytes when the value is
    /// not null. The entry is 1 byte for null and 3 bytes otherwise.
    /// </summary>
    internal class SmallIntIndicatorCodec : ValueHandler
    {
        private SmallIntIndicatorCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            // The fast null check needs only the indicator byte in the row buffer.
            if (resultSet.BytesAvailable >= 1 && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                column.IsResolved = true;
                --resultSet.BytesAvailable;
                ++resultSet.ReadOffset;
            }
            else
            {
                // Reached when the row buffer is empty or its first byte does not mark null. With
                // at least 3 bytes buffered, the indicator is therefore known not to be null and
                // is skipped by starting at ReadOffset + 1.
                if (resultSet.BytesAvailable >= 3)
                {
                    column.IsResolved = false;
                    byte[] rowBuffer = resultSet.RowBuffer;
                    int offset = resultSet.ReadOffset + 1;
                    // The copy order into Binder follows the session's byte order; the slow path
                    // reads the same two bytes with Buffer.IsBigEndian set from the same flag.
                    if (resultSet.Session.IsBigEndian == false)
                    {
                        column.Binder.RawByte = rowBuffer[offset];
                        column.Binder.Byte1 = rowBuffer[offset + 1];
                    }
                    else
                    {
                        column.Binder.RawByte = rowBuffer[offset + 1];
                        column.Binder.Byte1 = rowBuffer[offset];
                    }
                    resultSet.BytesAvailable -= 3;
                    resultSet.ReadOffset += 3;
                }
                else
                {
                    resultSet.BeginRead();
                    if (resultSet.Buffer.AvailableBytes() < 1)
                    {
                        resultSet.Fill(1);
                    }
                    // The slow path reads the indicator again from the stream, because the row
                    // buffer could not be used.
                    if (CodecUtil.IsNullIndicator(resultSet.Buffer.ReadByte()))
                    {
                        column.IsResolved = true;
                    }
                    else
                    {
                        column.IsResolved = false;
                        if (resultSet.Buffer.AvailableBytes() < 2)
                        {
                            resultSet.Fill(2);
                        }
                        bool bigEndian;
                        bigEndian = resultSet.Session.IsBigEndian;
                        // The finally block puts IsBigEndian back to true even if ReadInt16
                        // throws, so later readers of the shared buffer see big-endian again.
                        try
                        {
                            resultSet.Buffer.IsBigEndian = bigEndian;
                            column.Binder.Short = resultSet.Buffer.ReadInt16();
                        }
                        finally
                        {
                            resultSet.Buffer.IsBigEndian = true;
                        }
                    }
                    resultSet.EndRead();
                }
            }
        }

        /// <summary>
        /// Sets IsResolved and consumes the same 1 or 3 bytes as ReadValue, but stores nothing in
        /// Binder.
        /// </summary>
        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 1 && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                column.IsResolved = true;
                --resultSet.BytesAvailable;
                ++resultSet.ReadOffset;
            }
            else
            {
                if (resultSet.BytesAvailable >= 3)
                {
                    column.IsResolved = false;
                    resultSet.BytesAvailable -= 3;
                    resultSet.ReadOffset += 3;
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
                        if (resultSet.Buffer.AvailableBytes() < 2)
                        {
                            resultSet.Fill(2);
                        }
                        resultSet.Buffer.Skip(2);
                    }
                    resultSet.EndRead();
                }
            }
        }

        /// <summary>
        /// Describes the parameter as Type04, two bytes, fixed length, scale 0; DbType and handler
        /// are left as they are.
        /// </summary>
        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            ParamTypeInfo typeInfo = parameter.TypeInfo;
            if (typeInfo == null)
            {
                parameter.TypeInfo = typeInfo = new ParamTypeInfo(parameter);
            }
            typeInfo.Descriptor = DescriptorType.Type04;
            typeInfo.Length = 2;
            typeInfo.IsVariableLength = false;
            typeInfo.Scale = 0;
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            // Writes the two bytes returned by GetInt16Value.
            request.Binder.WriteInt16(parameter.GetInt16Value());
        }

        internal static ValueHandler Instance = new SmallIntIndicatorCodec();
    }
    /// <summary>
    /// Handles a small integer with no null indicator: always two bytes, and IsResolved is never
    /// touched. Parameters are described and written exactly as by SmallIntIndicatorCodec.
    /// </summary>
    internal class SmallIntCodec : ValueHandler
    {
        private SmallIntCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 2)
            {
                byte[] rowBuffer = resultSet.RowBuffer;
                int offset = resultSet.ReadOffset;
                // The byte order follows the session, as in the indicator variant but without the
                // leading byte.
                if (resultSet.Session.IsBigEndian == false)
                {
                    column.Binder.RawByte = rowBuffer[offset];
                    column.Binder.Byte1 = rowBuffer[offset + 1];
                }
                else
                {
                    column.Binder.RawByte = rowBuffer[offset + 1];
                    column.Binder.Byte1 = rowBuffer[offset];
                }
                resultSet.BytesAvailable -= 2;
                resultSet.ReadOffset += 2;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 2)
                {
                    resultSet.Fill(2);
                }
                bool bigEndian;
                bigEndian = resultSet.Session.IsBigEndian;
                try
                {
                    resultSet.Buffer.IsBigEndian = bigEndian;
                    column.Binder.Short = resultSet.Buffer.ReadInt16();
                }
                finally
                {
                    resultSet.Buffer.IsBigEndian = true;
                }
                resultSet.EndRead();
            }
        }

        /// <summary>
        /// Skips the two value bytes without decoding them.
        /// </summary>
        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 2)
            {
                resultSet.BytesAvailable -= 2;
                resultSet.ReadOffset += 2;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 2)
                {
                    resultSet.Fill(2);
                }
                resultSet.Buffer.Skip(2);
                resultSet.EndRead();
            }
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            SmallIntIndicatorCodec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            SmallIntIndicatorCodec.Instance.ReadParameter(parameter, request);
        }

        internal static ValueHandler Instance = new SmallIntCodec();
    }
    /// <summary>
    /// Handles a nullable 4-byte integer: 1 byte when the indicator marks null, otherwise 5 bytes.
    /// </summary>
    internal class IntIndicatorCodec : ValueHandler
    {
        private IntIndicatorCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 1 && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                column.IsResolved = true;
                --resultSet.BytesAvailable;
                ++resultSet.ReadOffset;
            }
            else
            {
                // With five bytes buffered, the indicator is already known not to be null and the
                // four value bytes start at ReadOffset + 1.
                if (resultSet.BytesAvailable >= 5)
                {
                    column.IsResolved = false;
                    byte[] rowBuffer = resultSet.RowBuffer;
                    int offset = resultSet.ReadOffset + 1;
                    if (resultSet.Session.IsBigEndian == false)
                    {
                        column.Binder.RawByte = rowBuffer[offset];
                        column.Binder.Byte1 = rowBuffer[offset + 1];
                        column.Binder.Byte2 = rowBuffer[offset + 2];
                        column.Binder.Byte3 = rowBuffer[offset + 3];
                    }
                    else
                    {
                        column.Binder.RawByte = rowBuffer[offset + 3];
                        column.Binder.Byte1 = rowBuffer[offset + 2];
                        column.Binder.Byte2 = rowBuffer[offset + 1];
                        column.Binder.Byte3 = rowBuffer[offset];
                    }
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
                        // The buffer's byte order is switched to the session's for this one read
                        // and restored to big-endian in the finally block.
                        bool bigEndian;
                        bigEndian = resultSet.Session.IsBigEndian;
                        try
                        {
                            resultSet.Buffer.IsBigEndian = bigEndian;
                            column.Binder.Int = resultSet.Buffer.ReadInt32();
                        }
                        finally
                        {
                            resultSet.Buffer.IsBigEndian = true;
                        }
                    }
                    resultSet.EndRead();
                }
            }
        }

        /// <summary>
        /// Consumes the 1- or 5-byte entry and sets IsResolved, but leaves Binder unchanged.
        /// </summary>
        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 1 && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                column.IsResolved = true;
                --resultSet.BytesAvailable;
                ++resultSet.ReadOffset;
            }
            else
            {
                if (resultSet.BytesAvailable >= 5)
                {
                    column.IsResolved = false;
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
                        resultSet.Buffer.Skip(4);
                    }
                    resultSet.EndRead();
                }
            }
        }

        /// <summary>
        /// Describes the parameter as Type02, four bytes, fixed length, scale 0.
        /// </summary>
        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            ParamTypeInfo typeInfo = parameter.TypeInfo;
            if (typeInfo == null)
            {
                parameter.TypeInfo = typeInfo = new ParamTypeInfo(parameter);
            }
            typeInfo.Descriptor = DescriptorType.Type02;
            typeInfo.Length = 4;
            typeInfo.IsVariableLength = false;
            typeInfo.Scale = 0;
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            // Writes the four bytes returned by GetInt32Value.
            request.Binder.WriteInt32(parameter.GetInt32Value());
        }

        internal static ValueHandler Instance = new IntIndicatorCodec();
    }
    /// <summary>
    /// Handles a 4-byte integer with no indicator; parameters are described and written as by
    /// IntIndicatorCodec.
    /// </summary>
    internal class IntCodec : ValueHandler
    {
        private IntCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 4)
            {
                byte[] rowBuffer = resultSet.RowBuffer;
                int offset = resultSet.ReadOffset;
                // The byte order follows the session, matching the slow path's ReadInt32 under the
                // same flag.
                if (resultSet.Session.IsBigEndian == false)
                {
                    column.Binder.RawByte = rowBuffer[offset];
                    column.Binder.Byte1 = rowBuffer[offset + 1];
                    column.Binder.Byte2 = rowBuffer[offset + 2];
                    column.Binder.Byte3 = rowBuffer[offset + 3];
                }
                else
                {
                    column.Binder.RawByte = rowBuffer[offset + 3];
                    column.Binder.Byte1 = rowBuffer[offset + 2];
                    column.Binder.Byte2 = rowBuffer[offset + 1];
                    column.Binder.Byte3 = rowBuffer[offset];
                }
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
                bool bigEndian;
                bigEndian = resultSet.Session.IsBigEndian;
                try
                {
                    resultSet.Buffer.IsBigEndian = bigEndian;
                    column.Binder.Int = resultSet.Buffer.ReadInt32();
                }
                finally
                {
                    resultSet.Buffer.IsBigEndian = true;
                }
                resultSet.EndRead();
            }
        }

        /// <summary>
        /// Skips four bytes without decoding them.
        /// </summary>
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
            IntIndicatorCodec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            IntIndicatorCodec.Instance.ReadParameter(parameter, request);
        }

        internal static ValueHandler Instance = new IntCodec();
    }
    /// <summary>
    /// Handles a nullable 8-byte integer: 1 byte when the indicator marks null, otherwise 9 bytes.
    /// </summary>
    internal class LongIndicatorCodec : ValueHandler
    {
        private LongIndicatorCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 1 && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                column.IsResolved = true;
                --resultSet.BytesAvailable;
                ++resultSet.ReadOffset;
            }
            else
            {
                if (resultSet.BytesAvailable >= 9)
                {
                    column.IsResolved = false;
                    byte[] rowBuffer = resultSet.RowBuffer;
                    int offset = resultSet.ReadOffset + 1;
                    // The eight bytes are assembled in a local copy of Binder and stored back into
                    // column.Binder once all of them are set.
                    ValueUnion union = column.Binder;
                    // The byte order follows the session, as the slow path does through
                    // Buffer.IsBigEndian.
                    if (resultSet.Session.IsBigEndian == false)
                    {
                        union.RawByte = rowBuffer[offset];
                        union.Byte1 = rowBuffer[offset + 1];
                        union.Byte2 = rowBuffer[offset + 2];
                        union.Byte3 = rowBuffer[offset + 3];
                        union.Byte4 = rowBuffer[offset + 4];
                        union.Byte5 = rowBuffer[offset + 5];
                        union.Byte6 = rowBuffer[offset + 6];
                        union.Byte7 = rowBuffer[offset + 7];
                    }
                    else
                    {
                        union.RawByte = rowBuffer[offset + 7];
                        union.Byte1 = rowBuffer[offset + 6];
                        union.Byte2 = rowBuffer[offset + 5];
                        union.Byte3 = rowBuffer[offset + 4];
                        union.Byte4 = rowBuffer[offset + 3];
                        union.Byte5 = rowBuffer[offset + 2];
                        union.Byte6 = rowBuffer[offset + 1];
                        union.Byte7 = rowBuffer[offset];
                    }
                    column.Binder = union;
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
                        bool bigEndian;
                        bigEndian = resultSet.Session.IsBigEndian;
                        try
                        {
                            resultSet.Buffer.IsBigEndian = bigEndian;
                            column.Binder.Long = resultSet.Buffer.ReadInt64();
                        }
                        finally
                        {
                            resultSet.Buffer.IsBigEndian = true;
                        }
                    }
                    resultSet.EndRead();
                }
            }
        }

        /// <summary>
        /// Consumes the 1- or 9-byte entry, setting IsResolved but not Binder.
        /// </summary>
        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 1 && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                column.IsResolved = true;
                --resultSet.BytesAvailable;
                ++resultSet.ReadOffset;
            }
            else
            {
                if (resultSet.BytesAvailable >= 9)
                {
                    column.IsResolved = false;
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
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            ParamTypeInfo typeInfo = parameter.TypeInfo;
            if (typeInfo == null)
            {
                parameter.TypeInfo = typeInfo = new ParamTypeInfo(parameter);
            }
            if (request.Session.SupportsBigInt)
            {
                // Both branches describe the parameter as Type16 with length 8.
                typeInfo.Descriptor = DescriptorType.Type16;
                typeInfo.Length = 8;
            }
            else
            {
                typeInfo.Descriptor = DescriptorType.Type16;
                typeInfo.Length = 8;
            }
            typeInfo.IsVariableLength = false;
            typeInfo.Scale = 0;
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            // SupportsBigInt only decides which getter supplies the value; both values are written
            // as eight bytes.
            if (request.Session.SupportsBigInt)
            {
                request.Binder.WriteInt64(parameter.GetBigIntValue());
            }
            else
            {
                request.Binder.WriteInt64(parameter.GetInt64Value());
            }
        }

        internal static ValueHandler Instance = new LongIndicatorCodec();
    }
    /// <summary>
    /// Handles an 8-byte integer with no indicator; parameters go through LongIndicatorCodec.
    /// </summary>
    internal class LongCodec : ValueHandler
    {
        private LongCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 8)
            {
                byte[] rowBuffer = resultSet.RowBuffer;
                int offset = resultSet.ReadOffset;
                // The bytes are assembled in a local copy of Binder and stored back after all
                // eight are set.
                ValueUnion union = column.Binder;
                if (resultSet.Session.IsBigEndian == false)
                {
                    union.RawByte = rowBuffer[offset];
                    union.Byte1 = rowBuffer[offset + 1];
                    union.Byte2 = rowBuffer[offset + 2];
                    union.Byte3 = rowBuffer[offset + 3];
                    union.Byte4 = rowBuffer[offset + 4];
                    union.Byte5 = rowBuffer[offset + 5];
                    union.Byte6 = rowBuffer[offset + 6];
                    union.Byte7 = rowBuffer[offset + 7];
                }
                else
                {
                    union.RawByte = rowBuffer[offset + 7];
                    union.Byte1 = rowBuffer[offset + 6];
                    union.Byte2 = rowBuffer[offset + 5];
                    union.Byte3 = rowBuffer[offset + 4];
                    union.Byte4 = rowBuffer[offset + 3];
                    union.Byte5 = rowBuffer[offset + 2];
                    union.Byte6 = rowBuffer[offset + 1];
                    union.Byte7 = rowBuffer[offset];
                }
                column.Binder = union;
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
                bool bigEndian;
                bigEndian = resultSet.Session.IsBigEndian;
                try
                {
                    resultSet.Buffer.IsBigEndian = bigEndian;
                    column.Binder.Long = resultSet.Buffer.ReadInt64();
                }
                finally
                {
                    resultSet.Buffer.IsBigEndian = true;
                }
                resultSet.EndRead();
            }
        }

        /// <summary>
        /// Skips eight bytes without decoding them.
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
            LongIndicatorCodec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            LongIndicatorCodec.Instance.ReadParameter(parameter, request);
        }

        internal static ValueHandler Instance = new LongCodec();
    }
    /// <summary>
    /// Handles a nullable 10-byte date stored as raw bytes in the result set's shared value buffer.
    /// </summary>
    internal class DateCodec : ValueHandler
    {
        private DateCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            // ByteCount is set before the null check, so a null date also reports 10.
            column.ByteCount = 10;
            if (resultSet.BytesAvailable >= 1 && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                column.IsResolved = true;
                --resultSet.BytesAvailable;
                ++resultSet.ReadOffset;
            }
            else
            {
                if (resultSet.BytesAvailable >= 11)
                {
                    column.IsResolved = false;
                    // The value is copied into ValueBuffer at ValueBufferOffset; RawData and
                    // ByteOffset record where it is. The offset then moves past these 10 bytes, so
                    // the next value lands after them.
                    byte[] target = (column.RawData = resultSet.ValueBuffer);
                    int targetOffset = (column.ByteOffset = resultSet.ValueBufferOffset);
                    byte[] source = resultSet.RowBuffer;
                    int sourceOffset = resultSet.ReadOffset + 1;
                    resultSet.ValueBufferOffset += 10;
                    target[targetOffset] = source[sourceOffset];
                    target[targetOffset + 1] = source[sourceOffset + 1];
                    target[targetOffset + 2] = source[sourceOffset + 2];
                    target[targetOffset + 3] = source[sourceOffset + 3];
                    target[targetOffset + 4] = source[sourceOffset + 4];
                    target[targetOffset + 5] = source[sourceOffset + 5];
                    target[targetOffset + 6] = source[sourceOffset + 6];
                    target[targetOffset + 7] = source[sourceOffset + 7];
                    target[targetOffset + 8] = source[sourceOffset + 8];
                    target[targetOffset + 9] = source[sourceOffset + 9];
                    // The 11 bytes consumed are the indicator plus the 10 date bytes.
                    resultSet.BytesAvailable -= 11;
                    resultSet.ReadOffset += 11;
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
                        if (resultSet.Buffer.AvailableBytes() < 10)
                        {
                            resultSet.Fill(10);
                        }
                        column.RawData = resultSet.ValueBuffer;
                        column.ByteOffset = resultSet.ValueBufferOffset;
                        // ReadBytesInto returns the number of bytes placed, which advances
                        // ValueBufferOffset as the fast path's fixed 10 does.
                        resultSet.ValueBufferOffset += resultSet.Buffer.ReadBytesInto(column.RawData, column.ByteOffset, 10, true);
                    }
                    resultSet.EndRead();
                }
            }
        }

        /// <summary>
        /// Consumes the 1- or 11-byte entry without copying anything into the value buffer.
        /// </summary>
        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            if (resultSet.BytesAvailable >= 1 && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                --resultSet.BytesAvailable;
                ++resultSet.ReadOffset;
            }
            else
            {
                if (resultSet.BytesAvailable >= 11)
                {
                    resultSet.BytesAvailable -= 11;
                    resultSet.ReadOffset += 11;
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
                        if (resultSet.Buffer.AvailableBytes() < 10)
                        {
                            resultSet.Fill(10);
                        }
                        resultSet.Buffer.Skip(10);
                    }
                    resultSet.EndRead();
                }
            }
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            ParamTypeInfo typeInfo = parameter.TypeInfo;
            if (typeInfo == null)
            {
                parameter.TypeInfo = typeInfo = new ParamTypeInfo(parameter);
            }
            // Describes the parameter as Type20, ten bytes, fixed length, scale 0.
            typeInfo.Descriptor = DescriptorType.Type20;
            typeInfo.Length = 10;
            typeInfo.Scale = 0;
            typeInfo.IsVariableLength = false;
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            // The format "yyyy-MM-dd" always gives ten characters, which matches the described
            // length.
            request.Binder.WriteString(parameter.GetDateTimeValue().ToString("yyyy-MM-dd"));
        }

        internal static ValueHandler Instance = new DateCodec();
    }
    /// <summary>
    /// Handles a date with no null indicator: always ten raw bytes. Parameters are described and
    /// written as by DateCodec.
    /// </summary>
    internal class FixedDateCodec : ValueHandler
    {
        private FixedDateCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            column.ByteCount = 10;
            if (resultSet.BytesAvailable >= 10)
            {
                byte[] target = (column.RawData = resultSet.ValueBuffer);
                // As in DateCodec, the bytes go to the shared value buffer and its offset moves
                // past them, but here they are read from ReadOffset itself.
                int targetOffset = (column.ByteOffset = resultSet.ValueBufferOffset);
                byte[] source = resultSet.RowBuffer;
                int sourceOffset = resultSet.ReadOffset;
                resultSet.ValueBufferOffset += 10;
                target[targetOffset] = source[sourceOffset];
                target[targetOffset + 1] = source[sourceOffset + 1];
                target[targetOffset + 2] = source[sourceOffset + 2];
                target[targetOffset + 3] = source[sourceOffset + 3];
                target[targetOffset + 4] = source[sourceOffset + 4];
                target[targetOffset + 5] = source[sourceOffset + 5];
                target[targetOffset + 6] = source[sourceOffset + 6];
                target[targetOffset + 7] = source[sourceOffset + 7];
                target[targetOffset + 8] = source[sourceOffset + 8];
                target[targetOffset + 9] = source[sourceOffset + 9];
                resultSet.BytesAvailable -= 10;
                resultSet.ReadOffset += 10;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 10)
                {
                    resultSet.Fill(10);
                }
                column.RawData = resultSet.ValueBuffer;
                column.ByteOffset = resultSet.ValueBufferOffset;
                // ReadBytesInto's returned count keeps ValueBufferOffset in step with the bytes
                // placed.
                resultSet.ValueBufferOffset += resultSet.Buffer.ReadBytesInto(column.RawData, column.ByteOffset, 10, true);
                resultSet.EndRead();
            }
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            // The fast-path test and the skip both use the fixed 10-byte width.
            if (resultSet.BytesAvailable >= 10)
            {
                resultSet.BytesAvailable -= 10;
                resultSet.ReadOffset += 10;
            }
            else
            {
                resultSet.BeginRead();
                if (resultSet.Buffer.AvailableBytes() < 10)
                {
                    resultSet.Fill(10);
                }
                resultSet.Buffer.Skip(10);
                resultSet.EndRead();
            }
        }

        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            DateCodec.Instance.WriteParameter(parameter, request);
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            DateCodec.Instance.ReadParameter(parameter, request);
        }

        internal static ValueHandler Instance = new FixedDateCodec();
    }
    /// <summary>
    /// Handles a nullable 26-byte timestamp stored as raw bytes in the shared value buffer.
    /// </summary>
    internal class TimestampCodec : ValueHandler
    {
        private TimestampCodec()
        {
        }

        internal override void ReadValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            // ByteCount is set before the null check, so a null timestamp also reports 26.
            column.ByteCount = 26;
            if (resultSet.BytesAvailable >= 1 && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                column.IsResolved = true;
                --resultSet.BytesAvailable;
                ++resultSet.ReadOffset;
            }
            else
            {
                if (resultSet.BytesAvailable >= 27)
                {
                    column.IsResolved = false;
                    column.RawData = resultSet.ValueBuffer;
                    column.ByteOffset = resultSet.ValueBufferOffset;
                    // The 26 bytes after the indicator are copied to the value buffer at
                    // ValueBufferOffset, and the offset is then moved past them.
                    Array.Copy(resultSet.RowBuffer, resultSet.ReadOffset + 1, column.RawData, column.ByteOffset, 26);
                    resultSet.ValueBufferOffset += 26;
                    resultSet.BytesAvailable -= 27;
                    resultSet.ReadOffset += 27;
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
                        if (resultSet.Buffer.AvailableBytes() < 26)
                        {
                            resultSet.Fill(26);
                        }
                        column.RawData = resultSet.ValueBuffer;
                        column.ByteOffset = resultSet.ValueBufferOffset;
                        // ReadBytesInto's returned count advances ValueBufferOffset past the
                        // stored value.
                        resultSet.ValueBufferOffset += resultSet.Buffer.ReadBytesInto(column.RawData, column.ByteOffset, 26, true);
                    }
                    resultSet.EndRead();
                }
            }
        }

        internal override void WriteValue(Db2Parameter column, DrdaResultSet resultSet)
        {
            // A null entry is one indicator byte; no data bytes follow it.
            if (resultSet.BytesAvailable >= 1 && CodecUtil.IsNullIndicator(resultSet.RowBuffer[resultSet.ReadOffset]))
            {
                --resultSet.BytesAvailable;
                ++resultSet.ReadOffset;
            }
            else
            {
                // The threshold and the skip are both 27: the indicator plus 26 data bytes.
                if (resultSet.BytesAvailable >= 27)
                {
                    resultSet.BytesAvailable -= 27;
                    resultSet.ReadOffset += 27;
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
                        if (resultSet.Buffer.AvailableBytes() < 26)
                        {
                            resultSet.Fill(26);
                        }
                        resultSet.Buffer.Skip(26);
                    }
                    resultSet.EndRead();
                }
            }
        }

        /// <summary> Describes the parameter as a nullable timestamp of 26 characters. </summary>
        internal override void WriteParameter(DB2Parameter parameter, DrdaRequest request)
        {
            ParamTypeInfo typeInfo = parameter.TypeInfo;
            if (typeInfo == null)
            {
                parameter.TypeInfo = typeInfo = new ParamTypeInfo(parameter);
            }
            // Type25 is the fixed-length descriptor used for this 26-character form, with scale 0.
            typeInfo.Descriptor = DescriptorType.Type25;
            typeInfo.Length = 26;
            typeInfo.Scale = 0;
            typeInfo.IsVariableLength = false;
        }

        internal override void ReadParameter(DB2Parameter parameter, DrdaRequest request)
        {
            // The format is 10 date characters, a dash, 8 for HH.mm.ss and 7 for the fraction: 26
            // characters, matching the described length. Six fraction digits keep microseconds,
            // and finer ticks are dropped.
            request.Binder.WriteString(parameter.GetDateTimeValue().ToString("yyyy-MM-dd-HH.mm.ss.ffffff"));
        }

        internal static ValueHandler Instance = new TimestampCodec();
    }
}
