/*
 * Holds one database value at a time as a tagged union. Each setter stores into its own typed
 * field and sets ValueType, and each getter checks ValueType before reading. Typed getters widen
 * or reinterpret between related integer types, StringValue renders most stored types as
 * invariant-culture text, and a DateTime and a TimeSpan can each be read as the other. Value boxes
 * whatever is current, and its setter first calls Clear and then picks the slot from the runtime
 * TypeCode of the incoming object. Reads that the current tag does not support throw the exception
 * built by CEM.CreateInvalidCast.
 */
using System;
using System.Globalization;

using MiviTra.Common;
using MiviTra.Utility;

namespace JalroNia.DB2
{
    /// <summary>
    /// Only the field matching ValueType is meaningful. The other slots keep stale data from
    /// earlier assignments, and that data is never returned because every getter switches on the
    /// tag first.
    /// </summary>
    internal class DB2ValueUnion
    {
        /// <summary>
        /// Tag naming which private slot holds the current value. Because it is a writable field,
        /// code that assigns it directly must also fill the matching slot, since the getters return
        /// that slot without any further check.
        /// </summary>
        internal DB2ValueType ValueType;

        /// <summary>
        /// One slot per supported type, declared side by side rather than overlapping, so an
        /// assignment changes only its own slot and the tag.
        /// </summary>
        private bool          m_booleanValue;
        private byte          m_byteValue;
        private byte[]        m_byteArrayValue;
        private char          m_charValue;
        private DateTime      m_dateTimeValue;
        /// <summary>
        /// Kept so that Value hands back the same DBNull instance that was assigned.
        /// </summary>
        private DBNull        m_dbNullValue;
        private decimal       m_decimalValue;
        private double        m_doubleValue;
        private short         m_int16Value;
        private int           m_int32Value;
        private long          m_int64Value;
        private sbyte         m_sByteValue;
        private float         m_singleValue;
        private string        m_stringValue;
        private TimeSpan      m_timeSpanValue;
        private ushort        m_uInt16Value;
        private uint          m_uInt32Value;
        private ulong         m_uInt64Value;
        /// <summary>
        /// Holds any object that has no typed slot, and also the object given to ObjectValue. Clear
        /// nulls it, so an Empty union reads as null through Value.
        /// </summary>
        private object m_objectValue;

        internal bool BooleanValue
        {
            get
            {
                // Strict read with no conversion from other tags; for example, an Int32 holding 1
                // throws here.
                if (ValueType == DB2ValueType.Boolean)
                    return m_booleanValue;
                throw CEM.CreateInvalidCast();
            }
            set
            {
                m_booleanValue = value;
                ValueType = DB2ValueType.Boolean;
            }
        }

        internal byte ByteValue
        {
            get
            {
                // Only Byte and SByte are accepted. An SByte is reinterpreted bit for bit in the
                // default unchecked context, so -1 reads as 255.
                switch (ValueType)
                {
                    case DB2ValueType.Byte:
                        return m_byteValue;
                    case DB2ValueType.SByte:
                        return (byte)m_sByteValue;
                    default:
                        throw CEM.CreateInvalidCast();
                }
            }
            set
            {
                m_byteValue = value;
                ValueType = DB2ValueType.Byte;
            }
        }

        internal byte[] ByteArrayValue
        {
            get
            {
                // Returns the stored array reference itself, so changes made by the caller are
                // visible to later reads.
                if (ValueType == DB2ValueType.ByteArray)
                    return m_byteArrayValue;
                throw CEM.CreateInvalidCast();
            }
            set
            {
                m_byteArrayValue = value;
                ValueType = DB2ValueType.ByteArray;
            }
        }

        internal char CharValue
        {
            get
            {
                switch (ValueType)
                {
                    case DB2ValueType.Byte:
                        return (char)m_byteValue;
                    case DB2ValueType.SByte:
                        return (char)m_sByteValue;
                    case DB2ValueType.Char:
                        return m_charValue;
                    case DB2ValueType.Int16:
                        return (char)m_int16Value;
                    case DB2ValueType.UInt16:
                        return (char)m_uInt16Value;
                    default:
                        throw CEM.CreateInvalidCast();
                }
            }
            set
            {
                m_charValue = value;
                ValueType = DB2ValueType.Char;
            }
        }

        internal DateTime DateTimeValue
        {
            get
            {
                switch (ValueType)
                {
                    case DB2ValueType.DateTime:
                        return m_dateTimeValue;
                    case DB2ValueType.TimeSpan:
                        // A TimeSpan is read as an offset from local midnight of the current day,
                        // so 10:30:00 becomes today at 10:30. A span of a day or more lands on a
                        // later date, and the result depends on when the property is read.
                        DateTime now = DateTime.Now;
                        return (new DateTime(now.Year, now.Month,
                             now.Day).Add(m_timeSpanValue));
                    default:
                        throw CEM.CreateInvalidCast();
                }
            }
            set
            {
                m_dateTimeValue = value;
                ValueType = DB2ValueType.DateTime;
            }
        }

        internal DBNull DBNullValue
        {
            get
            {
                if (ValueType == DB2ValueType.DBNull)
                    return m_dbNullValue;
                throw CEM.CreateInvalidCast();
            }
            set
            {
                m_dbNullValue = value;
                ValueType = DB2ValueType.DBNull;
            }
        }

        internal decimal DecimalValue
        {
            get
            {
                // Strict read: no integer or floating tag is converted to decimal.
                if (ValueType == DB2ValueType.Decimal)
                    return m_decimalValue;
                throw CEM.CreateInvalidCast();
            }
            set
            {
                m_decimalValue = value;
                ValueType = DB2ValueType.Decimal;
            }
        }

        internal double DoubleValue
        {
            get
            {
                // Strict read: a Single is not widened to double here.
                if (ValueType == DB2ValueType.Double)
                    return m_doubleValue;
                throw CEM.CreateInvalidCast();
            }
            set
            {
                m_doubleValue = value;
                ValueType = DB2ValueType.Double;
            }
        }

        internal short Int16Value
        {
            get
            {
                // Accepts tags of up to 16 bits. A UInt16 or Char of 65535 is reinterpreted as -1,
                // and an Int32 tag throws even when its value would fit.
                switch (ValueType)
                {
                    case DB2ValueType.Byte:
                        return (short)m_byteValue;
                    case DB2ValueType.SByte:
                        return (short)m_sByteValue;
                    case DB2ValueType.Char:
                        return (short)m_charValue;
                    case DB2ValueType.Int16:
                        return m_int16Value;
                    case DB2ValueType.UInt16:
                        return (short)m_uInt16Value;
                    default:
                        throw CEM.CreateInvalidCast();
                }
            }
            set
            {
                m_int16Value = value;
                ValueType = DB2ValueType.Int16;
            }
        }

        internal int Int32Value
        {
            get
            {
                // Smaller integer types and Char widen without loss. Only UInt32 is reinterpreted,
                // so 4294967295 reads as -1. Int64 and UInt64 throw.
                switch (ValueType)
                {
                    case DB2ValueType.Byte:
                        return m_byteValue;
                    case DB2ValueType.SByte:
                        return m_sByteValue;
                    case DB2ValueType.Char:
                        return m_charValue;
                    case DB2ValueType.Int16:
                        return m_int16Value;
                    case DB2ValueType.UInt16:
                        return m_uInt16Value;
                    case DB2ValueType.Int32:
                        return m_int32Value;
                    case DB2ValueType.UInt32:
                        return (int)m_uInt32Value;
                    default:
                        throw CEM.CreateInvalidCast();
                }
            }
            set
            {
                m_int32Value = value;
                ValueType = DB2ValueType.Int32;
            }
        }

        internal long Int64Value
        {
            get
            {
                // Every integer tag widens without loss except UInt64, which is reinterpreted, so
                // 18446744073709551615 reads as -1.
                switch (ValueType)
                {
                    case DB2ValueType.Byte:
                        return m_byteValue;
                    case DB2ValueType.SByte:
                        return m_sByteValue;
                    case DB2ValueType.Char:
                        return m_charValue;
                    case DB2ValueType.Int16:
                        return m_int16Value;
                    case DB2ValueType.UInt16:
                        return m_uInt16Value;
                    case DB2ValueType.Int32:
                        return m_int32Value;
                    case DB2ValueType.UInt32:
                        return m_uInt32Value;
                    case DB2ValueType.Int64:
                        return m_int64Value;
                    case DB2ValueType.UInt64:
                        return (long)m_uInt64Value;
                    default:
                        throw CEM.CreateInvalidCast();
                }
            }
            set
            {
                m_int64Value = value;
                ValueType = DB2ValueType.Int64;
            }
        }

        internal sbyte SByteValue
        {
            get
            {
                // Only Byte and SByte are accepted. A Byte of 200 reads as -56 through the
                // unchecked cast.
                switch (ValueType)
                {
                    case DB2ValueType.Byte:
                        return (sbyte)m_byteValue;
                    case DB2ValueType.SByte:
                        return m_sByteValue;
                    default:
                        throw CEM.CreateInvalidCast();
                }
            }
            set
            {
                m_sByteValue = value;
                ValueType = DB2ValueType.SByte;
            }
        }

        internal float SingleValue
        {
            get
            {
                // Strict read: a Double is never narrowed to float here.
                if (ValueType == DB2ValueType.Single)
                    return m_singleValue;
                throw CEM.CreateInvalidCast();
            }
            set
            {
                m_singleValue = value;
                ValueType = DB2ValueType.Single;
            }
        }

        internal string StringValue
        {
            get
            {
                // Formats with the invariant culture so the text does not change with the thread
                // culture; for example, Double 1.5 gives "1.5" and never "1,5". DBNull and Empty
                // are not listed, so they throw.
                switch (ValueType)
                {
                    case DB2ValueType.String:
                        return m_stringValue;
                    case DB2ValueType.Boolean:
                        return m_booleanValue.ToString(CultureInfo.InvariantCulture);
                    case DB2ValueType.Byte:
                        // Uppercase hex with no padding, so 10 gives "0xA" and 255 gives "0xFF".
                        return String.Format(CultureInfo.InvariantCulture, "0x{0:X}", m_byteValue);
                    case DB2ValueType.ByteArray:
                        // Prefixes "0x" to whatever UtilDataConversions.bytesToString produces for
                        // the whole array length.
                        return "0x" + UtilDataConversions.bytesToString(m_byteArrayValue, m_byteArrayValue.Length);
                    case DB2ValueType.Char:
                        return m_charValue.ToString(CultureInfo.InvariantCulture);
                    case DB2ValueType.DateTime:
                        return m_dateTimeValue.ToString(CultureInfo.InvariantCulture);
                    case DB2ValueType.Decimal:
                        return m_decimalValue.ToString(CultureInfo.InvariantCulture);
                    case DB2ValueType.Double:
                        return m_doubleValue.ToString(CultureInfo.InvariantCulture);
                    case DB2ValueType.Int16:
                        return m_int16Value.ToString(CultureInfo.InvariantCulture);
                    case DB2ValueType.Int32:
                        return m_int32Value.ToString(CultureInfo.InvariantCulture);
                    case DB2ValueType.Int64:
                        return m_int64Value.ToString(CultureInfo.InvariantCulture);
                    case DB2ValueType.Object:
                        // Defers to the stored object's own ToString, so culture handling is up to
                        // that type.
                        return m_objectValue.ToString();
                    case DB2ValueType.SByte:
                        return m_sByteValue.ToString(CultureInfo.InvariantCulture);
                    case DB2ValueType.Single:
                        return m_singleValue.ToString(CultureInfo.InvariantCulture);
                    case DB2ValueType.TimeSpan:
                        // TimeSpan.ToString() uses the constant format, so 1 hour 2 minutes 3
                        // seconds gives "01:02:03".
                        return m_timeSpanValue.ToString();
                    case DB2ValueType.UInt16:
                        return m_uInt16Value.ToString(CultureInfo.InvariantCulture);
                    case DB2ValueType.UInt32:
                        return m_uInt32Value.ToString(CultureInfo.InvariantCulture);
                    case DB2ValueType.UInt64:
                        return m_uInt64Value.ToString(CultureInfo.InvariantCulture);
                    default:
                        throw CEM.CreateInvalidCast();
                }
            }
            set
            {
                m_stringValue = value;
                ValueType = DB2ValueType.String;
            }
        }

        internal TimeSpan TimeSpanValue
        {
            get
            {
                // A DateTime yields its TimeOfDay and drops the date, so a value at 14:05:30 gives
                // 14:05:30. Reading that back through DateTimeValue attaches today's date instead
                // of the original date.
                switch (ValueType)
                {
                    case DB2ValueType.DateTime:
                        return m_dateTimeValue.TimeOfDay;
                    case DB2ValueType.TimeSpan:
                        return m_timeSpanValue;
                    default:
                        throw CEM.CreateInvalidCast();
                }
            }
            set
            {
                m_timeSpanValue = value;
                ValueType = DB2ValueType.TimeSpan;
            }
        }

        internal ushort UInt16Value
        {
            get
            {
                // Negative signed values are reinterpreted, so Int16 -1 and SByte -1 both read as
                // 65535.
                switch (ValueType)
                {
                    case DB2ValueType.Byte:
                        return m_byteValue;
                    case DB2ValueType.SByte:
                        return (ushort)m_sByteValue;
                    case DB2ValueType.Char:
                        return m_charValue;
                    case DB2ValueType.Int16:
                        return (ushort)m_int16Value;
                    case DB2ValueType.UInt16:
                        return m_uInt16Value;
                    default:
                        throw CEM.CreateInvalidCast();
                }
            }
            set
            {
                m_uInt16Value = value;
                ValueType = DB2ValueType.UInt16;
            }
        }

        internal uint UInt32Value
        {
            get
            {
                // Signed values are sign-extended and then reinterpreted. For example, Int32 -5
                // gives 4294967291 and SByte -1 gives 4294967295. Int64 and UInt64 throw.
                switch (ValueType)
                {
                    case DB2ValueType.Byte:
                        return m_byteValue;
                    case DB2ValueType.SByte:
                        return (uint) m_sByteValue;
                    case DB2ValueType.Char:
                        return m_charValue;
                    case DB2ValueType.Int16:
                        return (uint)m_int16Value;
                    case DB2ValueType.UInt16:
                        return m_uInt16Value;
                    case DB2ValueType.Int32:
                        return (uint)m_int32Value;
                    case DB2ValueType.UInt32:
                        return m_uInt32Value;
                    default:
                        throw CEM.CreateInvalidCast();
                }
            }
            set
            {
                m_uInt32Value = value;
                ValueType = DB2ValueType.UInt32;
            }
        }

        internal ulong UInt64Value
        {
            get
            {
                // Accepts every integer tag. Negative values wrap, so Int64 -1 reads as
                // 18446744073709551615.
                switch (ValueType)
                {
                    case DB2ValueType.Byte:
                        return m_byteValue;
                    case DB2ValueType.SByte:
                        return (ulong)m_sByteValue;
                    case DB2ValueType.Char:
                        return m_charValue;
                    case DB2ValueType.Int16:
                        return (ulong)m_int16Value;
                    case DB2ValueType.UInt16:
                        return m_uInt16Value;
                    case DB2ValueType.Int32:
                        return (ulong)m_int32Value;
                    case DB2ValueType.UInt32:
                        return m_uInt32Value;
                    case DB2ValueType.Int64:
                        return (ulong)m_int64Value;
                    case DB2ValueType.UInt64:
                        return m_uInt64Value;
                    default:
                        throw CEM.CreateInvalidCast();
                }
            }
            set
            {
                m_uInt64Value = value;
                ValueType = DB2ValueType.UInt64;
            }
        }

        /// <summary>
        /// The getter delegates to Value, so for tags other than Object it returns the boxed typed
        /// slot.
        /// </summary>
        internal object ObjectValue
        {
            get
            {
                return Value;
            }
            set
            {
                // Value first sorts the object into a typed slot, then the tag is forced to Object
                // and the object is kept in m_objectValue. For example, assigning 5 fills
                // m_int32Value, but Int32Value then throws, while Value returns the boxed 5 and
                // StringValue calls its ToString.
                Value = value;
                ValueType = DB2ValueType.Object;
                m_objectValue = value;
            }
        }

        internal object Value
        {
            get
            {
                // Boxes the current slot. Object and Empty both fall through to the default
                // branch, and Empty returns null there because Clear nulled m_objectValue.
                switch (ValueType)
                {
                    case DB2ValueType.Boolean:
                        return m_booleanValue;
                    case DB2ValueType.Byte:
                        return m_byteValue;
                    case DB2ValueType.ByteArray:
                        return m_byteArrayValue;
                    case DB2ValueType.Char:
                        return m_charValue;
                    case DB2ValueType.DateTime:
                        return m_dateTimeValue;
                    case DB2ValueType.DBNull:
                        return m_dbNullValue;
                    case DB2ValueType.Decimal:
                        return m_decimalValue;
                    case DB2ValueType.Double:
                        return m_doubleValue;
                    case DB2ValueType.Int16:
                        return m_int16Value;
                    case DB2ValueType.Int32:
                        return m_int32Value;
                    case DB2ValueType.Int64:
                        return m_int64Value;
                    case DB2ValueType.SByte:
                        return m_sByteValue;
                    case DB2ValueType.Single:
                        return m_singleValue;
                    case DB2ValueType.String:
                        return m_stringValue;
                    case DB2ValueType.TimeSpan:
                        return m_timeSpanValue;
                    case DB2ValueType.UInt16:
                        return m_uInt16Value;
                    case DB2ValueType.UInt32:
                        return m_uInt32Value;
                    case DB2ValueType.UInt64:
                        return m_uInt64Value;
                    default:
                        return m_objectValue;
                }
            }
            set
            {
                // Clearing first means a null input leaves the union Empty with no leftover
                // references. An object whose TypeCode reaches the default branch also ends up
                // Empty.
                Clear();
                if (value != null)
                {
                    Type type = value.GetType();
                    // Types with their own TypeCode map straight to a slot. TimeSpan, arrays and
                    // every other type report TypeCode.Object and are sorted in that case below.
                    TypeCode typeCode = Type.GetTypeCode(type);
                    switch (typeCode)
                    {
                        case TypeCode.Boolean:
                            ValueType = DB2ValueType.Boolean;
                            m_booleanValue = (bool)value;
                            break;
                        case TypeCode.Byte:
                            ValueType = DB2ValueType.Byte;
                            m_byteValue = (byte)value;
                            break;
                        case TypeCode.Char:
                            ValueType = DB2ValueType.Char;
                            m_charValue = (char)value;
                            break;
                        case TypeCode.DateTime:
                            ValueType = DB2ValueType.DateTime;
                            m_dateTimeValue = (DateTime)value;
                            break;
                        case TypeCode.DBNull:
                            ValueType = DB2ValueType.DBNull;
                            m_dbNullValue = (DBNull)value;
                            break;
                        case TypeCode.Decimal:
                            ValueType = DB2ValueType.Decimal;
                            m_decimalValue = (decimal)value;
                            break;
                        case TypeCode.Double:
                            ValueType = DB2ValueType.Double;
                            m_doubleValue = (double)value;
                            break;
                        case TypeCode.Int16:
                            ValueType = DB2ValueType.Int16;
                            m_int16Value = (short)value;
                            break;
                        case TypeCode.Int32:
                            ValueType = DB2ValueType.Int32;
                            m_int32Value = (int)value;
                            break;
                        case TypeCode.Int64:
                            ValueType = DB2ValueType.Int64;
                            m_int64Value = (long)value;
                            break;
                        case TypeCode.SByte:
                            ValueType = DB2ValueType.SByte;
                            m_sByteValue = (sbyte)value;
                            break;
                        case TypeCode.Single:
                            ValueType = DB2ValueType.Single;
                            m_singleValue = (float)value;
                            break;
                        case TypeCode.String:
                            ValueType = DB2ValueType.String;
                            m_stringValue = (string)value;
                            break;
                        case TypeCode.UInt16:
                            ValueType = DB2ValueType.UInt16;
                            m_uInt16Value = (ushort)value;
                            break;
                        case TypeCode.UInt32:
                            ValueType = DB2ValueType.UInt32;
                            m_uInt32Value = (uint)value;
                            break;
                        case TypeCode.UInt64:
                            ValueType = DB2ValueType.UInt64;
                            m_uInt64Value = (ulong)value;
                            break;
                        case TypeCode.Object:
                            // TimeSpan and byte arrays have no TypeCode of their own, so they are
                            // recognised by their runtime type here. Other arrays, such as int[],
                            // and all other objects go to the Object slot.
                            if (type == typeof(TimeSpan))
                            {
                                ValueType = DB2ValueType.TimeSpan;
                                m_timeSpanValue = (TimeSpan)value;
                            }
                            else if (type.IsArray && type.GetElementType() == typeof(byte))
                            {
                                ValueType = DB2ValueType.ByteArray;
                                m_byteArrayValue = (byte[])value;
                            }
                            else
                            {
                                ValueType = DB2ValueType.Object;
                                m_objectValue = value;
                            }
                            break;
                        default:
                            // Any TypeCode not handled above leaves the union Empty, so Value then
                            // returns null.
                            ValueType = DB2ValueType.Empty;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Resets the tag and nulls the three reference slots so they no longer hold on to objects.
        /// Value-type slots keep their old bits, but no getter reaches them until a setter writes
        /// them together with a new tag.
        /// </summary>
        internal void Clear()
        {
            ValueType = DB2ValueType.Empty;
            m_byteArrayValue = null;
            m_stringValue = null;
            m_objectValue = null;
        }

        internal DB2ValueUnion()
        {
            // A new union starts Empty: Value returns null and every typed getter throws until
            // something is assigned.
            Clear();
        }
    }
}
