namespace JalroNia.Sybase.TdsSecurity {
    using System;

    internal class TdsTypeInfo {
        internal static int[] PrecisionByteCounts = new int[] {1, 1, 1, 2, 2, 3, 3, 3, 4, 4, 5, 5, 5, 6, 6, 7, 7, 8, 8, 8, 9, 9, 10, 10, 10, 11, 11, 12, 12};

        protected string ColumnName;
        protected string TypeName;
        protected string DescriptionText;
        protected string ParameterName;
        protected string DescriptionValue;
        protected int Flags;
        protected int DataType;
        protected int Length = -1;
        protected int Precision = -1;
        protected int Scale = -1;
        protected int UserType;
        protected int offsetValue;
        protected int Ordinal = -1;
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
                return DescriptionValue;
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
        /// Entry i holds the largest value with i + 1 digits. GetDecimalByteCount depends on the
        /// table being ascending.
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
            // Entries 18 to 27 are too large for a long literal, so they are built from the
            // decimal's raw low, mid and high words with scale 0.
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
        /// Returns the number of decimal digits in the value's magnitude, and 1 for zero. It finds
        /// the smallest n for which the value is at most MaxDigitValues[n-1]. The search checks the
        /// highest non-zero part first to pick a range of table entries, then binary-searches only
        /// that range. Example: 1000 falls in the Part2 range; 999 &lt; 1000 &lt;= 9999, so it
        /// returns 4.
        /// </summary>
        internal static int GetDecimalByteCount (TdsReader.DecimalBytes val) {
            int lo, mid, hi;
            if ((decimal) val.Part1 != new decimal(0)) {
                mid = 19;
                lo = 19;
                hi = 27;
                while (lo <= hi) {
                    mid = (lo + hi) / 2;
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
                // When the loop ends without an exact match, lo is the first entry larger than the
                // value, so lo + 1 is the digit count.
                return lo + 1;
            }
            if (val.Part3 != 0) {
                mid = 9;
                lo = 9;
                hi = 19;
                while (lo <= hi) {
                    mid = (lo + hi) / 2;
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
        /// The bytes written here must match GetParameterLength. A change to any case here needs
        /// the same change there.
        /// </summary>
        internal void WriteParameter (TdsWriter stm, short version, bool writeColumnName) {
            if (writeColumnName) {
                stm.WriteString(ParameterName, 1);
            }
            else {
                stm.WriteString("", 1);
            }
            // Only version 32 writes the user type as four bytes; every other version writes a
            // single byte.
            if (version == 32) {
                stm.WriteInt32(UserType);
            }
            else {
                stm.WriteByte(UserType);
            }
            stm.WriteInt32(Flags);
            stm.WriteByte(DataType);
            // Types 175 and 225 carry a four-byte length, 106 adds precision and scale, 50 carries
            // no length, and every other type carries a one-byte length.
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
            stm.WriteByte(0);
            // Type 36 is followed by two extra zero bytes.
            if (DataType == 36) {
                stm.WriteInt16(0);
            }
        }

        /// <summary>
        /// Computes the size of what WriteParameter emits and must be kept in step with it.
        /// Example: a default-case type with a 5-character name gives 1 + 5 + 1 + 4 + 1 + 1 + 1 =
        /// 14.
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
                    size += 3;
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
        /// Multiplies by 10^adj. A negative adj divides instead. 10^adj goes through a double
        /// before becoming a decimal.
        /// </summary>
        private decimal AdjustScale (decimal val, int adj) {
            if (adj == 0) {
                return val;
            }
            return decimal.Multiply(val, new decimal(Math.Pow(10, adj)));
        }

        /// <summary>
        /// 300 clicks make one second. Example: 150 clicks adds 500 ms.
        /// </summary>
        private DateTime ConvertToDateTime (int days, int clicks) {
            DateTime dt = new DateTime(1900, 1, 1);
            dt = dt.AddDays(days);
            dt = dt.AddMilliseconds((clicks) * 1000.0 / 300);
            return dt;
        }

        private DateTime ConvertMinutesToDateTime (int days, int minutes) {
            DateTime dt = new DateTime(1900, 1, 1);
            dt = dt.AddDays(days);
            dt = dt.AddMinutes(minutes);
            return dt;
        }

        /// <summary>
        /// With no day count, the time is placed on the current local date.
        /// </summary>
        private DateTime ConvertToDateTime (int clicks) {
            DateTime dt = System.DateTime.Today;
            dt = dt.AddMilliseconds((clicks) * 1000.0 / 300);
            return dt;
        }

        private const double ClicksPerMillisecond = .3;
        private const int ClicksPerDay = 25920000;

        /// <summary>
        /// Splits a value into whole days since 1900-01-01 and 1/300-second clicks within that day.
        /// A day holds 25,920,000 clicks, so clicks stays in 0..25919999. Example: 1900-01-03 12:00
        /// gives days 2 and clicks 12,960,000 (43,200,000 ms * 0.3).
        /// </summary>
        internal static void SplitDateTime (DateTime val, out int days, out int clicks) {
            TimeSpan dtDiff = val.Subtract(BaseDate);
            int dt = dtDiff.Days;
            // 864000000000 is the number of 100 ns ticks in one day. TimeSpan.Days truncates
            // toward zero, so for dates before 1900 the remainder comes out negative.
            long tm = dtDiff.Ticks - dt * 864000000000L;

            // Borrows one day so the time of day is never negative. Without this, pre-1900 values
            // would produce negative clicks.
            if (tm < 0) {
                dt--;
                tm += 864000000000L;
            }
            // Rounds to the nearest click by adding 0.5 before the cast. This works only because
            // tm is non-negative at this point.
            int time = ((int) ((tm / 10000.0) * ClicksPerMillisecond + 0.5));
            // A time within half a click of midnight rounds up to 25,920,000. That value is out of
            // range, so it is carried into the next day as click 0.
            if (time > 25919999) {
                time = 0;
                dt++;
            }
            days = dt;
            clicks = time;
        }
    }
}
