using System;
using System.Globalization;

namespace JalroNia.DB2.DRDA
{
    /// <summary>
    /// The values of a row's columns as the data reader asks for them, from what the value
    /// handlers left on each column: the raw bytes (RawData from ByteOffset, ByteCount of them),
    /// a large value's buffer (Converter), or a number already in the column's Binder. A null
    /// column has IsResolved set.
    /// </summary>
    internal partial class DrdaResultSet
    {
        /// <summary> A large value the row left on the wire is read first (see SetColumn). </summary>
        private void Resolve(Db2Parameter column)
        {
            if (column.IsSet && !column.IsFrozen)
            {
                SetColumn(Array.IndexOf(Columns, column), false);
            }
        }

        /// <summary> A character column's text in the column's encoding. </summary>
        internal string GetString(Db2Parameter column)
        {
            Resolve(column);
            if (column.Converter != null)
            {
                return column.Converter.ToText();
            }
            return column.Encoding.GetString(column.RawData, column.ByteOffset, column.ByteCount);
        }

        /// <summary> A DECFLOAT as its decimal text. </summary>
        internal string GetString2(Db2Parameter column)
        {
            return CodecUtil.FormatDecFloatString(column.RawData, column.ByteOffset, column.ByteCount);
        }

        internal decimal GetDecimalFloat(Db2Parameter column)
        {
            return CodecUtil.DecodeDecimal(column.RawData, column.ByteOffset, column.ByteCount);
        }

        internal double GetDouble(Db2Parameter column)
        {
            return CodecUtil.DecodeDecFloat(column.RawData, column.ByteOffset, column.ByteCount);
        }

        /// <summary>
        /// A packed decimal: two digits a byte, the last half-byte the sign (0xD or 0xB negative),
        /// scaled by the column's scale; e.g. 12 34 5C with scale 2 is 123.45.
        /// </summary>
        internal decimal GetDecimal(Db2Parameter column)
        {
            decimal value = 0;
            int end = column.ByteOffset + column.ByteCount - 1;
            for (int i = column.ByteOffset; i <= end; i++)
            {
                int b = column.RawData[i];
                value = value * 10 + (b >> 4);
                if (i < end)
                {
                    value = value * 10 + (b & 0x0F);
                }
            }
            int sign = column.RawData[end] & 0x0F;
            if (sign == 0x0D || sign == 0x0B)
            {
                value = -value;
            }
            return value / (decimal)Math.Pow(10, column.Scale);
        }

        /// <summary>
        /// A DATE (yyyy-MM-dd) or TIMESTAMP (yyyy-MM-dd-HH.mm.ss with up to six fraction digits)
        /// in its ISO text.
        /// </summary>
        internal DateTime GetDateTime(Db2Parameter column)
        {
            string text = GetString(column).Trim();
            if (text.Length <= 10)
            {
                return DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            DateTime value = DateTime.ParseExact(text.Substring(0, 19), "yyyy-MM-dd-HH.mm.ss", CultureInfo.InvariantCulture);
            if (text.Length > 20)
            {
                // Microseconds are 10 ticks each; a seventh digit and beyond don't fit a DateTime.
                string fraction = text.Substring(20).PadRight(7, '0').Substring(0, 7);
                value = value.AddTicks(long.Parse(fraction, CultureInfo.InvariantCulture));
            }
            return value;
        }

        /// <summary> A TIME in its ISO text (HH.mm.ss). </summary>
        internal TimeSpan GetTimeSpan(Db2Parameter column)
        {
            string[] parts = GetString(column).Trim().Split('.', ':');
            return new TimeSpan(int.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1], CultureInfo.InvariantCulture), int.Parse(parts[2], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Copies up to length bytes of the value from fieldOffset into buffer; with no buffer,
        /// the value's whole length.
        /// </summary>
        internal long GetBytes(Db2Parameter column, long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            Resolve(column);
            if (column.Converter != null)
            {
                return column.Converter.ReadBytes((int)fieldOffset, buffer, bufferOffset, length);
            }
            if (buffer == null)
            {
                return column.ByteCount;
            }
            int count = Math.Min(length, column.ByteCount - (int)fieldOffset);
            if (count <= 0)
            {
                return 0;
            }
            Array.Copy(column.RawData, column.ByteOffset + (int)fieldOffset, buffer, bufferOffset, count);
            return count;
        }

        /// <summary>
        /// Copies up to length characters of the text from fieldOffset into buffer; with no
        /// buffer, the text's whole length.
        /// </summary>
        internal long GetChars(Db2Parameter column, long fieldOffset, char[] buffer, int bufferOffset, int length)
        {
            string text = GetString(column);
            if (buffer == null)
            {
                return text.Length;
            }
            int count = Math.Min(length, text.Length - (int)fieldOffset);
            if (count <= 0)
            {
                return 0;
            }
            text.CopyTo((int)fieldOffset, buffer, bufferOffset, count);
            return count;
        }

        /// <summary> The value as its CLR type (the column's ValueType); DBNull for a null. </summary>
        internal object GetValue(Db2Parameter column)
        {
            Resolve(column);
            if (column.IsResolved)
            {
                return DBNull.Value;
            }
            switch (column.DbType)
            {
            case DB2DbType.SmallInt:
                return column.Binder.Short;
            case DB2DbType.Integer:
                return column.Binder.Int;
            case DB2DbType.BigInt:
                return column.Binder.Long;
            case DB2DbType.Real:
                return column.Binder.Float;
            case DB2DbType.Double:
                return column.Binder.Double;
            case DB2DbType.Decimal:
                return GetDecimal(column);
            case DB2DbType.DecimalFloat:
                return GetDecimalFloat(column);
            case DB2DbType.Date:
            case DB2DbType.Timestamp:
                return GetDateTime(column);
            case DB2DbType.Time:
                return GetTimeSpan(column);
            case DB2DbType.Blob:
            case DB2DbType.Binary:
            case DB2DbType.VarBinary:
            case DB2DbType.LongVarBinary:
            case DB2DbType.RowID:
                if (column.Converter != null)
                {
                    return column.Converter.ToByteArray();
                }
                byte[] bytes = new byte[column.ByteCount];
                Array.Copy(column.RawData, column.ByteOffset, bytes, 0, column.ByteCount);
                return bytes;
            default:
                return GetString(column);
            }
        }
    }
}
