/*
 * Describes one TDS column or parameter, reading its format and returned value from a TdsReader
 * and writing outgoing parameter formats and values to a TdsWriter. ReadFormat must run before
 * ReadValue, because ReadValue decodes by the DataType, Length, Precision and Scale that
 * ReadFormat sets. For outgoing parameters, SetParameter fills the same fields, which
 * WriteParameter, GetParameterLength and WriteValue then read. Type codes in each switch choose
 * the wire layout. Private helpers convert between DateTime and day counts or 1/300-second clicks
 * from BaseDate, and turn decimals into unscaled big-endian magnitudes.
 */
namespace JalroNia.Sybase.TdsSecurity {
    using System;

    internal class TdsTypeInfo {
        /// <summary>
        /// WriteDecimal indexes this table by a decimal's declared precision to get the number of
        /// magnitude bytes after the sign byte. Index 0 is never read there, and precisions outside
        /// 1 to 28 fall back to 17 bytes. Precision 10, for example, reads entry 10, which is 5.
        /// </summary>
        internal static int[] PrecisionByteCounts = new int[] {1, 1, 1, 2, 2, 3, 3, 3, 4, 4, 5, 5, 5, 6, 6, 7, 7, 8, 8, 8, 9, 9, 10, 10, 10, 11, 11, 12, 12};

        protected string ColumnName;
        protected string TypeName;
        protected string DescriptionText;
        protected string ParameterName;
        protected string DescriptionValue;
        protected int Flags;
        protected int DataType;
        /// <summary>
        /// Length, Precision and Scale stay -1 until ReadFormat or SetParameter fills them.
        /// </summary>
        protected int Length = -1;
        protected int Precision = -1;
        protected int Scale = -1;
        /// <summary>
        /// Holds the status. SetParameter stores the caller's status here, and ReadFormat reads it
        /// as one byte, or as four bytes for the wide formats. Bit 32 marks a nullable column.
        /// </summary>
        protected int UserType;
        protected int offsetValue;
        protected int Ordinal = -1;
        /// <summary>
        /// Holds the value ReadValue decoded (DBNull for a zero length), or the outgoing value from
        /// SetParameter that WriteValue sends.
        /// </summary>
        protected object valueHolder;
        protected ValueBuffer descriptor;
        protected readonly global::Sybase.Client.TdsConnection Context;
        protected bool IsNullable;
        internal int TypeCode = -1;

        internal ValueBuffer Descriptor {
            get {
                return descriptor;
            }
        }

        internal int Offset {
            set {
                offsetValue = value;
            }
        }

        internal String Description {
            set {
                DescriptionText = value;
            }
            get {
                return DescriptionText;
            }
        }

        internal object Value {
            get {
                return valueHolder;
            }
        }


        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
        private byte[] scratchBuffer = new byte[12];
        private TdsReader.DecimalBytes decimalScratch = default(TdsReader.DecimalBytes);
        private static TdsReader.DecimalBytes[] MaxDigitValues;
        internal const String RevisionId = "$Revision:   1.80.1.0  $";

        internal TdsTypeInfo (global::Sybase.Client.TdsConnection context) {
            this.Context = context;
        }

        /// <summary>
        /// Fills the 28-entry table that GetDecimalByteCount binary-searches, so the entries must
        /// rise from index to index. Entries 0 to 17 are the all-nines numbers of one to eighteen
        /// digits. Entries 18 to 27 are built from 32-bit parts with scale 0.
        /// </summary>
        static TdsTypeInfo () {
            MaxDigitValues = new TdsReader.DecimalBytes[28];
            MaxDigitValues[0].DecimalValue = new decimal(9);
            MaxDigitValues[1].DecimalValue = new decimal(99);
            MaxDigitValues[2].DecimalValue = new decimal(999);
            MaxDigitValues[3].DecimalValue = new decimal(9999);
            MaxDigitValues[4].DecimalValue = new decimal(99999);
            MaxDigitValues[5].DecimalValue = new decimal(999999);
            MaxDigitValues[6].DecimalValue = new decimal(9999999);
            MaxDigitValues[7].DecimalValue = new decimal(99999999);
            MaxDigitValues[8].DecimalValue = new decimal(999999999);
            MaxDigitValues[9].DecimalValue = new decimal(9999999999);
            MaxDigitValues[10].DecimalValue = new decimal(99999999999);
            MaxDigitValues[11].DecimalValue = new decimal(999999999999);
            MaxDigitValues[12].DecimalValue = new decimal(9999999999999);
            MaxDigitValues[13].DecimalValue = new decimal(99999999999999);
            MaxDigitValues[14].DecimalValue = new decimal(999999999999999);
            MaxDigitValues[15].DecimalValue = new decimal(9999999999999999);
            MaxDigitValues[16].DecimalValue = new decimal(99999999999999999);
            MaxDigitValues[17].DecimalValue = new decimal(999999999999999999);
            MaxDigitValues[18].DecimalValue = new decimal(-1981284353, -1966660860, 0, false, 0);
            MaxDigitValues[19].DecimalValue = new decimal(1661992959, 1808227885, 5, false, 0);
            MaxDigitValues[20].DecimalValue = new decimal(-559939585, 902409669, 54, false, 0);
            MaxDigitValues[21].DecimalValue = new decimal(-1304428545, 434162106, 542, false, 0);
            MaxDigitValues[22].DecimalValue = new decimal(-159383553, 46653770, 5421, false, 0);
            MaxDigitValues[23].DecimalValue = new decimal(-1593835521, 466537709, 54210, false, 0);
            MaxDigitValues[24].DecimalValue = new decimal(1241513983, 370409800, 542101, false, 0);
            MaxDigitValues[25].DecimalValue = new decimal(-469762049, -590869294, 5421010, false, 0);
            MaxDigitValues[26].DecimalValue = new decimal(-402653185, -1613725636, 54210108, false, 0);
            MaxDigitValues[27].DecimalValue = new decimal(268435455, 1042612833, 542101086, false, 0);
        }

        /// <summary>
        /// Returns one plus the index of the first MaxDigitValues entry that is not below val. A
        /// value equal to an entry maps to that entry's position, and a value just above it maps to
        /// the next. The highest nonzero part picks the range: Part1 searches indices 19 to 27,
        /// otherwise Part3 searches 9 to 19, otherwise Part2 searches 0 to 9. A value whose three
        /// parts are all zero gives 1.
        /// </summary>
        internal static int GetDecimalByteCount (TdsReader.DecimalBytes val) {
            int lo, mid, hi;
            if (val.Part1 != new decimal(0)) {
                mid = 19;
                lo = 19;
                hi = 27;
                while (lo <= hi) {
                    mid = (lo + hi) / 2;
                    // Part1 decides first. Only on a tie do Part3 and then Part2 decide, and a tie
                    // resolves to mid+1 when the entry is at least val and to mid+2 when it is
                    // below.
                    if (MaxDigitValues[mid].Part1 > val.Part1) {
                        hi = mid - 1;
                    }
                    else if (MaxDigitValues[mid].Part1 < val.Part1) {
                        lo = mid + 1;
                    }
                    else {
                        if (MaxDigitValues[mid].Part3 < val.Part3) {
                            return mid + 2;
                        }
                        else if (MaxDigitValues[mid].Part3 > val.Part3) {
                            return mid + 1;
                        }
                        else if (MaxDigitValues[mid].Part2 < val.Part2) {
                            return mid + 2;
                        }
                        return mid + 1;
                    }
                }
                // Without an exact tie, lo has moved past every entry below val, so lo+1 is the
                // position of the first larger entry. When val exceeds the last entry, the result
                // is 29.
                return lo + 1;
            }
            if (val.Part3 != 0) {
                mid = 9;
                lo = 9;
                hi = 19;
                while (lo <= hi) {
                    mid = (lo + hi) / 2;
                    // Entries with a nonzero Part1 belong to the upper range and count as larger
                    // than any value searched here.
                    if (MaxDigitValues[mid].Part1 != 0 || MaxDigitValues[mid].Part3 > val.Part3) {
                        hi = mid - 1;
                    }
                    else if (MaxDigitValues[mid].Part3 < val.Part3) {
                        lo = mid + 1;
                    }
                    else {
                        if (MaxDigitValues[mid].Part2 < val.Part2) {
                            return mid + 2;
                        }
                        return mid + 1;
                    }
                }
                return lo + 1;
            }
            else if (val.Part2 != 0) {
                mid = 0;
                lo = 0;
                hi = 9;
                while (lo <= hi) {
                    mid = (lo + hi) / 2;
                    // Entries with a nonzero Part3 count as larger than any value that has only
                    // Part2 set.
                    if (MaxDigitValues[mid].Part3 != 0 || MaxDigitValues[mid].Part2 > val.Part2) {
                        hi = mid - 1;
                    }
                    else if (MaxDigitValues[mid].Part2 < val.Part2) {
                        lo = mid + 1;
                    }
                    else {
                        return mid + 1;
                    }
                }
                return lo + 1;
            }
            return 1;
        }

        /// <summary>
        /// Writes one parameter description: the name with a one-byte length, the status, four flag
        /// bytes, the type byte, then length fields chosen by type. GetParameterLength must predict
        /// the same byte count for each type.
        /// </summary>
        internal void WriteParameter (TdsWriter stm, short version, bool writeColumnName) {
            if (writeColumnName) {
                // With writeColumnName false, an empty name is sent in the same one-byte-length
                // form.
                stm.WriteString(ParameterName, 1);
            }
            else {
                stm.WriteString("", 1);
            }
            // Version 32 is the PARAMFMT2 token, whose status field is four bytes wide, as
            // ReadFormat also reads it.
            if (version == 32) {
                stm.WriteInt32(UserType);
            }
            else {
                stm.WriteByte(UserType);
            }
            stm.WriteInt32(Flags);
            stm.WriteByte(DataType);
            // Types 175 and 225 take a four-byte length, 106 takes length, precision and scale,
            // and 50 takes none. Every other type takes one length byte.
            switch (DataType) {  
                case 175:
                case 225:
                    stm.WriteInt32(Length);
                    break;
                case 106:
                    stm.WriteByte(Length);
                    stm.WriteByte(Precision);
                    stm.WriteByte(Scale);
                    break;
                case 50:
                    break;
                default:
                    stm.WriteByte(Length);
                    break;
            }
            // A zero-length trailing string, the counterpart of the last length-prefixed string
            // that ReadFormat reads and drops.
            stm.WriteByte(0);
            // Type 36 also gets two zero bytes here, which is why GetParameterLength counts 3
            // extra for it.
            if (DataType == 36) {
                stm.WriteInt16(0);
            }
        }

        /// <summary>
        /// Adds up the bytes WriteParameter emits, counting the name by its character count. Take a
        /// three-character name of type 106 with writeColumnName true: 1+3+1+4+1 is 10, plus 3 for
        /// length, precision and scale, plus 1 trailing byte, gives 14.
        /// </summary>
        internal int GetParameterLength (bool writeColumnName) {
            int length = writeColumnName ? ParameterName.Length : 0;
            int size = 1 + length + 1 + 4 + 1;
            switch (DataType) {  
                case 36:
                    size += 3;
                    break;
                case 106:
                    size += 3;
                    break;
                case 175:
                case 225:
                    size += 4;
                    break;
                case 174:
                    size += 1;
                    break;
                case 50:
                    break;
                default:
                    size += 1;
                    break;
            }
            size += 1;
            return size;
        }

        /// <summary>
        /// Sets up a parameter for PARAMFMT: status (1 = return value wanted), the wire type and
        /// its length, and the value PARAMS will carry.
        /// </summary>
        internal void SetParameter (string name, int status, int dataType, int length, int precision, int scale, object value) {
            // A null name becomes empty, so GetParameterLength can read its Length and
            // WriteParameter can write it.
            ParameterName = name == null ? "" : name;
            UserType = status;
            DataType = dataType;
            Length = length;
            Precision = precision;
            Scale = scale;
            valueHolder = value;
        }

        /// <summary>
        /// Reads one column or parameter description of ROWFMT (0xEE), ROWFMT2 (0x61), PARAMFMT
        /// (0xEC) or PARAMFMT2 (0x20). The wide formats carry the catalog, schema and table names
        /// and a four-byte status.
        /// </summary>
        internal void ReadFormat (TdsReader stm, short format) {
            ColumnName = stm.ReadString(stm.ReadByteDirect());
            // Type 97 is ROWFMT2. After the column name come catalog, schema and table, which go
            // to SetBaseNames, and then a second name that becomes ParameterName. The narrow
            // formats reuse the column name.
            if (format == 97) {
                string catalog = stm.ReadString(stm.ReadByteDirect());
                string schema = stm.ReadString(stm.ReadByteDirect());
                string table = stm.ReadString(stm.ReadByteDirect());
                ParameterName = stm.ReadString(stm.ReadByteDirect());
                SetBaseNames(catalog, schema, table);
            }
            else {
                ParameterName = ColumnName;
            }
            if (format == 97 || format == 32) {
                UserType = stm.ReadInt32();
            }
            else {
                UserType = stm.ReadByteDirect();
            }
            Flags = stm.ReadInt32();
            DataType = stm.ReadByteDirect();
            // Bit 32 of the status marks the column as nullable.
            IsNullable = (UserType & 32) != 0;
            switch (DataType) {
                // These types carry no length on the wire. FixedLength supplies it, and ReadValue
                // later uses that stored length instead of reading one.
                case 48: case 52: case 56: case 191: case 50: case 59: case 62: case 61: case 58:
                case 60: case 122: case 49: case 51: case 65: case 66: case 67:
                    Length = FixedLength(DataType);
                    break;
                case 175:
                case 225:
                    Length = stm.ReadInt32();
                    break;
                // Types 34, 35 and 174 carry a four-byte length, then a name with a two-byte
                // length that is read and dropped.
                case 34:
                case 35:
                case 174:
                    Length = stm.ReadInt32();
                    stm.ReadString(stm.ReadUInt16());
                    break;
                case 106:
                case 108:
                    Length = stm.ReadByteDirect();
                    Precision = stm.ReadByteDirect();
                    Scale = stm.ReadByteDirect();
                    break;
                default:
                    Length = stm.ReadByteDirect();
                    break;
            }
            // Each description ends with one more length-prefixed string, read only to keep the
            // reader positioned at the next description.
            stm.ReadString(stm.ReadByteDirect());
        }

        /// <summary>
        /// The catalog, owner and table a wide format names for a column.
        /// </summary>
        protected virtual void SetBaseNames (string catalog, string schema, string table) {
        }

        /// <summary>
        /// Gives sizes for the fixed types ReadFormat lists. A type not named here, such as 191,
        /// 62, 61, 60 or 67 from that list, gets 8.
        /// </summary>
        private static int FixedLength (int dataType) {
            switch (dataType) {
                case 48: case 50:
                    return 1;
                case 52: case 65:
                    return 2;
                case 56: case 59: case 58: case 122: case 49: case 51: case 66:
                    return 4;
                default:
                    return 8;
            }
        }

        /// <summary>
        /// Reads a returned parameter value (PARAMS) in the layout of its format; the value is
        /// left in Value, DBNull for a null.
        /// </summary>
        internal void ReadValue (TdsReader stm) {
            int len;
            // Fixed types take their length from the format, so they never yield DBNull. The long
            // types read a four-byte length and all others a one-byte length, where 0 means null.
            switch (DataType) {
                case 48: case 52: case 56: case 191: case 50: case 59: case 62: case 61: case 58:
                case 60: case 122: case 49: case 51: case 65: case 66: case 67:
                    len = Length;
                    break;
                case 175: case 225: case 34: case 35: case 174:
                    len = stm.ReadInt32();
                    break;
                default:
                    len = stm.ReadByteDirect();
                    break;
            }
            if (len == 0) {
                valueHolder = DBNull.Value;
                return;
            }
            switch (DataType) {
                case 48: case 52: case 56: case 191: case 38:
                    // The length picks the integer width, so Value's type varies: length 1 comes
                    // back as a byte, length 2 as a 16-bit integer, and so on.
                    switch (len) {
                        case 1: valueHolder = stm.ReadByteDirect(); break;
                        case 2: valueHolder = stm.ReadInt16(); break;
                        case 4: valueHolder = stm.ReadInt32(); break;
                        default: valueHolder = stm.ReadInt64(); break;
                    }
                    break;
                case 65: case 66: case 67: case 68:
                    switch (len) {
                        case 2: valueHolder = stm.ReadUInt16(); break;
                        case 4: valueHolder = stm.ReadUInt32(); break;
                        default: valueHolder = stm.ReadUInt64(); break;
                    }
                    break;
                case 50: case 104:
                    valueHolder = stm.ReadByteDirect() != 0;
                    break;
                case 59: case 62: case 109:
                    if (len == 4) valueHolder = stm.ReadSingle();
                    else valueHolder = stm.ReadDouble();
                    break;
                case 60: case 122: case 110:
                    if (len == 4) {
                        // Four-byte money counts ten-thousandths, so 25000 reads as 2.5.
                        valueHolder = new decimal(stm.ReadInt32()) / 10000m;
                    }
                    else {
                        // Eight-byte money is the signed high word, then the unsigned low word.
                        // Reading the low word unsigned keeps its top bit out of the high half
                        // when the two are ORed. High 0 and low 25000 give 2.5.
                        long high = stm.ReadInt32();
                        long low = stm.ReadUInt32();
                        valueHolder = new decimal((high << 32) | low) / 10000m;
                    }
                    break;
                case 61: case 58: case 111:
                    if (len == 4) {
                        // Four-byte datetimes are unsigned days from BaseDate plus minutes into
                        // the day. Days 1 and minutes 90 give 01:30 on the day after BaseDate.
                        int days = stm.ReadUInt16();
                        valueHolder = ConvertMinutesToDateTime(days, stm.ReadUInt16());
                    }
                    else {
                        // Eight-byte datetimes are signed days plus clicks of 1/300 second.
                        int days = stm.ReadInt32();
                        valueHolder = ConvertToDateTime(days, stm.ReadInt32());
                    }
                    break;
                case 49: case 123:
                    valueHolder = BaseDate.AddDays(stm.ReadInt32());
                    break;
                case 51: case 147:
                    // A time-only value is placed on today's date by the one-argument
                    // ConvertToDateTime.
                    valueHolder = ConvertToDateTime(stm.ReadInt32());
                    break;
                case 106: case 108:
                    bool compact = false;
                    // stm.ReadDecimal decodes by length, precision and scale. The compact flag it
                    // returns is not used here.
                    valueHolder = stm.ReadDecimal(len, Precision, (byte)Scale, ref compact);
                    break;
                case 37: case 45: case 225:
                    byte[] bytes = new byte[len];
                    stm.ReadBytes(bytes, 0, len);
                    valueHolder = bytes;
                    break;
                default:
                    // Every remaining type, including the text types read with a four-byte length,
                    // is read as a string of length len.
                    valueHolder = stm.ReadString(len);
                    break;
            }
        }

        /// <summary>
        /// Writes the parameter's value (PARAMS) in the layout WriteParameter announced: a length
        /// (0 for null) and the big-endian value.
        /// </summary>
        internal void WriteValue (TdsWriter stm) {
            object value = valueHolder;
            bool isNull = value == null || value is DBNull;
            // These three types are handled before the common null check, because their null form
            // is not a single zero length byte.
            switch (DataType) {
                case 175:
                    if (isNull) stm.WriteInt32(0);
                    else stm.WriteString(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), 4);
                    return;
                case 225:
                    if (isNull) stm.WriteInt32(0);
                    else {
                        stm.WriteInt32(((byte[])value).Length);
                        stm.WriteBytes((byte[])value);
                    }
                    return;
                case 50:
                    // A bit has no length byte, so a null bit is written as 0, the same as false.
                    stm.WriteByte(!isNull && Convert.ToBoolean(value) ? 1 : 0);
                    return;
            }
            // For every other type, a length byte of 0 stands for null.
            if (isNull) {
                stm.WriteByte(0);
                return;
            }
            switch (DataType) {
                case 38:
                    // The declared Length, not the value, chooses the width. Convert throws
                    // OverflowException when the value does not fit, as with 300 in a length-1
                    // column.
                    stm.WriteByte(Length);
                    switch (Length) {
                        case 1: stm.WriteByte(Convert.ToByte(value)); break;
                        case 2: stm.WriteInt16(Convert.ToInt16(value)); break;
                        case 4: stm.WriteInt32(Convert.ToInt32(value)); break;
                        default: stm.WriteInt64(Convert.ToInt64(value)); break;
                    }
                    break;
                case 68:
                    stm.WriteByte(Length);
                    switch (Length) {
                        case 2: stm.WriteUInt16(Convert.ToUInt16(value)); break;
                        case 4: stm.WriteUInt32(Convert.ToUInt32(value)); break;
                        default: stm.WriteUInt64(Convert.ToUInt64(value)); break;
                    }
                    break;
                case 109:
                    stm.WriteByte(Length);
                    if (Length == 4) stm.WriteSingle(Convert.ToSingle(value));
                    else stm.WriteDouble(Convert.ToDouble(value));
                    break;
                case 110:
                    // Money is always sent as ten-thousandths in 8 bytes, whatever Length says:
                    // 2.5 becomes 25000, with high word 0 and low word 25000. decimal.Round rounds
                    // halves to even, so 0.00005 becomes 0.
                    long money = (long)decimal.Round(Convert.ToDecimal(value) * 10000m);
                    stm.WriteByte(8);
                    stm.WriteInt32((int)(money >> 32));
                    stm.WriteInt32((int)money);
                    break;
                case 111:
                    int days, clicks;
                    // SplitDateTime yields days from BaseDate and clicks into the day.
                    SplitDateTime(Convert.ToDateTime(value), out days, out clicks);
                    stm.WriteByte(8);
                    stm.WriteInt32(days);
                    stm.WriteInt32(clicks);
                    break;
                case 123:
                    stm.WriteByte(4);
                    // A date is the whole-day count from BaseDate; .Date drops the time first.
                    stm.WriteInt32(Convert.ToDateTime(value).Date.Subtract(BaseDate).Days);
                    break;
                case 147:
                    stm.WriteByte(4);
                    // Milliseconds of the day times 0.3, rounded. One second is 1000 ms, which
                    // gives 300.5 before truncation, so 300 clicks.
                    stm.WriteInt32((int)(Convert.ToDateTime(value).TimeOfDay.TotalMilliseconds * ClicksPerMillisecond + 0.5));
                    break;
                case 106:
                    WriteDecimal(stm, Convert.ToDecimal(value));
                    break;
                case 37:
                    byte[] bytes = (byte[])value;
                    stm.WriteByte(bytes.Length);
                    stm.WriteBytes(bytes);
                    break;
                default:
                    string text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                    // An empty varchar is sent as one space: length 0 means null.
                    stm.WriteString(text.Length == 0 ? " " : text, 1);
                    break;
            }
        }

        /// <summary>
        /// DECN: length, sign byte (1 = negative), then the unscaled magnitude at the declared scale,
        /// big-endian, in as many bytes as the declared precision needs.
        /// </summary>
        private void WriteDecimal (TdsWriter stm, decimal value) {
            // The unscaled value at the declared scale: 12.5 at scale 2 is 1250.
            value = decimal.Round(AdjustScale(value, Scale), 0);
            // The sign goes in its own byte, so only the magnitude is converted.
            bool negative = value < 0;
            System.Numerics.BigInteger magnitude = new System.Numerics.BigInteger(Math.Abs(value));
            // Precision picks the magnitude byte count from PrecisionByteCounts. A precision of 0,
            // -1 (unset) or above 28 sends 17 bytes.
            int size = Precision > 0 && Precision < PrecisionByteCounts.Length ? PrecisionByteCounts[Precision] : 17;
            // ToByteArray is little-endian, so the loop walks it from index size-1 down to 0 to
            // send it big-endian, with zeros past its end. For 1250 at precision 5, size is 3 and
            // the bytes are E2 04, written as length 4, sign 0, then 00 04 E2.
            byte[] little = magnitude.ToByteArray();
            stm.WriteByte(size + 1);
            stm.WriteByte(negative ? 1 : 0);
            for (int i = size - 1; i >= 0; i--) {
                stm.WriteByte(i < little.Length ? little[i] : (byte)0);
            }
        }

        /// <summary>
        /// Moves the decimal point adj places right by multiplying by 10 to the power adj. An adj
        /// of 0 returns val untouched.
        /// </summary>
        private decimal AdjustScale (decimal val, int adj) {
            if (adj == 0) {
                return val;
            }
            return decimal.Multiply(val, new decimal(Math.Pow(10, adj)));
        }

        /// <summary>
        /// Days from BaseDate's day plus clicks at 300 per second, so 300 clicks add exactly one
        /// second.
        /// </summary>
        private DateTime ConvertToDateTime (int days, int clicks) {
            DateTime dt = new DateTime(1900, 1, 1);
            dt = dt.AddDays(days);
            dt = dt.AddMilliseconds((clicks) * 1000.0 / 300);
            return dt;
        }

        /// <summary>
        /// The short datetime form, which counts whole minutes instead of clicks.
        /// </summary>
        private DateTime ConvertMinutesToDateTime (int days, int minutes) {
            DateTime dt = new DateTime(1900, 1, 1);
            dt = dt.AddDays(days);
            dt = dt.AddMinutes(minutes);
            return dt;
        }

        /// <summary>
        /// A time value carries no day, so it is placed on the current local date.
        /// </summary>
        private DateTime ConvertToDateTime (int clicks) {
            DateTime dt = System.DateTime.Today;
            dt = dt.AddMilliseconds((clicks) * 1000.0 / 300);
            return dt;
        }

        /// <summary>
        /// 300 clicks per second is 0.3 per millisecond.
        /// </summary>
        private const double ClicksPerMillisecond = .3;
        private const int ClicksPerDay = 25920000;

        /// <summary>
        /// Reverses ConvertToDateTime(days, clicks): whole days from BaseDate, and the rest of the
        /// day as clicks rounded to the nearest.
        /// </summary>
        internal static void SplitDateTime (DateTime val, out int days, out int clicks) {
            TimeSpan dtDiff = val.Subtract(BaseDate);
            int dt = dtDiff.Days;
            // 864000000000 is the number of 100-nanosecond ticks in a day, so tm is the ticks left
            // after the whole days.
            long tm = dtDiff.Ticks - dt * 864000000000L;

            // Before BaseDate the difference is negative and TimeSpan.Days truncates toward zero,
            // so the remainder is negative. Borrowing a day keeps clicks non-negative. Half a day
            // before BaseDate gives Days 0 and -432000000000 ticks, which becomes day -1 and
            // 432000000000 ticks, or 12960000 clicks.
            if (tm < 0) {
                dt--;
                tm += 864000000000L;
            }
            int time = ((int) ((tm / 10000.0) * ClicksPerMillisecond + 0.5));
            // Rounding can reach a full day. For 23:59:59.999, 86399999 ms is 25919999.7 clicks,
            // and adding 0.5 truncates to 25920000, which wraps to click 0 of the next day.
            if (time > 25919999) {
                time = 0;
                dt++;
            }
            days = dt;
            clicks = time;
        }
    }
}
