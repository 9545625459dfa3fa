/*
 * Holds one value of any listed primitive type, a byte array, a string or an arbitrary object,
 * tagged by the kind field so that only the field named by kind is meaningful. Typed setters store
 * into their own field and retag. ObjectValue's setter first resets and then picks the field from
 * the runtime type. Getters check kind and do one of three things: return the field; convert a
 * narrower or same-width integer or char with a plain cast, which wraps rather than throws in the
 * default unchecked context; or throw the exception from ExceptionFactory.CreateInvalidCast. Reset
 * returns the holder to Empty so it can be reused.
 */
using System;

using JalroNia.Common;
using Database.Common;
using MiviTra.Utility;

using System.Globalization;

namespace JalroNia.DB2
{
/// <summary>
/// Tags which field of DataValue is live. Empty is set only by Reset and means no value: every
/// typed getter throws for it, and ObjectValue returns the cleared object reference. Object covers
/// any non-null value whose type has no member of its own here, such as a Guid or a char array;
/// only StringValue and ObjectValue accept it.
/// </summary>
enum ValueKind
{ 
    Boolean,
    Byte,
    Bytes,
    Char,
    DateTime,
    DBNull,
    Decimal,
    Double,
    Empty,
    Int16,
    Int32,
    Int64,
    SByte,
    Single,
    String,
    TimeSpan,
    UInt16,
    UInt32,
    UInt64,
    Object
}

/// <summary>
/// This class is used to store a value.  
/// Having the data stored here allows access to 
/// the private variables.
/// 
/// $Revision$
/// </summary>
class DataValue
{
    /// <summary>
    /// Internal so that callers can branch on the stored kind without triggering a getter's
    /// conversion or exception. Getters read only the field that matches kind; the other fields may
    /// still hold stale data from earlier values.
    /// </summary>
    internal ValueKind kind;
    private bool boolValue;
    private byte byteValue;
    private byte[] bytesValue;
    private char charValue;
    private DateTime dateTimeValue;
    private DBNull dbNullValue;
    private decimal decimalValue;
    private double doubleValue;
    private short int16Value;
    private int int32Value;
    private long int64Value;
    private sbyte sbyteValue;
    private float singleValue;
    private string stringValue;
    private TimeSpan timeSpanValue;
    private ushort uint16Value;
    private uint uint32Value;
    private ulong uint64Value;
    private object objectValue;

    /// <summary>
    /// Starts as Empty, so reading any typed property other than ObjectValue before a set throws.
    /// </summary>
    internal DataValue()
    {
        Reset();
    }

    internal bool BooleanValue
    {
        get 
        {
            ValueKind current = kind;
            if (ValueKind.Boolean == current)
                return boolValue;

            // Only a stored Boolean is accepted; a numeric kind such as Int32 1 is not turned into
            // true.
            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            // Setters write their field and retag without calling Reset. Earlier string,
            // byte-array or object references therefore stay held until Reset or ObjectValue's
            // setter runs.
            boolValue = value;
            kind = ValueKind.Boolean;
        }
    }

    internal byte ByteValue
    {
        get 
        {
            switch (kind)
            {
            case ValueKind.Byte:
                return byteValue;
            case ValueKind.SByte:
                // A stored SByte is reinterpreted bit for bit: -1 reads as 255 and -128 as 128.
                return (byte)sbyteValue;
            default:
                throw ExceptionFactory.CreateInvalidCast();
            }
        }
        set 
        {  
            byteValue = value;
            kind = ValueKind.Byte;
        }
    }

    internal byte[] BytesValue
    {
        get 
        {
            ValueKind current = kind;
            if (ValueKind.Bytes == current)
                return bytesValue;

            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            // The array reference is stored as given, not copied, so later changes the caller
            // makes to the array are visible through this holder.
            bytesValue = value;
            kind = ValueKind.Bytes;
        }
    }

    internal char CharValue
    {
        get 
        {
            ValueKind current = kind;
            // Accepts Char and the 8- and 16-bit integer kinds; Int32 and wider kinds throw even
            // for small values. Int16 -1 and SByte -1 both read as U+FFFF, because the sbyte is
            // sign-extended before being narrowed to 16 bits.
            switch (current)
            {
            case ValueKind.Byte:
                return (char)byteValue;
            case ValueKind.Char:
                return charValue;
            case ValueKind.Int16:
                return (char)int16Value;
            case ValueKind.SByte:
                return (char)sbyteValue;
            case ValueKind.UInt16:
                return (char)uint16Value;
            }
            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            charValue = value;
            kind = ValueKind.Char;
        }
    }

    internal DateTime DateTimeValue
    {
        get 
        {
            switch (kind)
            {
            case ValueKind.DateTime:
                return dateTimeValue;
            case ValueKind.TimeSpan:
                // A stored TimeSpan is placed on today's local date at midnight. A span of 13:30
                // gives today at 13:30, and a span of 26 hours rolls over to 02:00 tomorrow. The
                // result depends on the clock, so two reads can differ.
                DateTime now = DateTime.Now;
                return new DateTime(now.Year, DateTime.Now.Month, DateTime.Now.Day).Add(timeSpanValue);
            }
            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            dateTimeValue = value;
            kind = ValueKind.DateTime;
        }
    }

    internal DBNull DBNullValue
    {
        get 
        {
            ValueKind current = kind;
            if (ValueKind.DBNull == current)
                return dbNullValue;

            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            dbNullValue = value;
            kind = ValueKind.DBNull;
        }
    }

    internal decimal DecimalValue
    {
        get 
        {
            ValueKind current = kind;
            // Decimal, Double and Single each require their exact kind. There is no widening
            // between them or from integers, so a stored Int32 cannot be read as Decimal.
            if (ValueKind.Decimal == current)
                return decimalValue;

            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            decimalValue = value;
            kind = ValueKind.Decimal;
        }
    }

    internal double DoubleValue
    {
        get 
        {
            ValueKind current = kind;
            if (ValueKind.Double == current)
                return doubleValue;

            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            doubleValue = value;
            kind = ValueKind.Double;
        }
    }

    internal short Int16Value
    {
        get 
        {
            ValueKind current = kind;
            // Byte and SByte widen exactly. UInt16 and Char values above 32767 wrap, so 65535
            // reads as -1; 'A' reads as 65.
            switch (current)
            {
            case ValueKind.Byte:
                return byteValue;
            case ValueKind.Char:
                return (short)charValue;
            case ValueKind.Int16:
                return int16Value;
            case ValueKind.UInt16:
                return (short)uint16Value;
            case ValueKind.SByte:
                return sbyteValue;
            }
            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            int16Value = value;
            kind = ValueKind.Int16;
        }
    }

    internal int Int32Value
    {
        get 
        {
            // Every integer kind of 32 bits or less is accepted, and only UInt32 can change sign:
            // 3000000000 reads as -1294967296. Int64 throws rather than truncating.
            switch (kind)
            {
            case ValueKind.Byte:
                return byteValue;
            case ValueKind.Char:
                return charValue;
            case ValueKind.Int32:
                return int32Value;
            case ValueKind.Int16:
                return int16Value;
            case ValueKind.UInt16:
                return uint16Value;
            case ValueKind.UInt32:
                return (int)uint32Value;
            case ValueKind.SByte:
                return sbyteValue;
            }
            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            int32Value = value;
            kind = ValueKind.Int32;
        }
    }

    internal long Int64Value
    {
        get 
        {
            // Accepts Char and every integer kind. Only a UInt64 above Int64.MaxValue changes
            // sign, so UInt64.MaxValue reads as -1.
            switch (kind)
            {
            case ValueKind.Byte:
                return byteValue;
            case ValueKind.Char:
                return charValue;
            case ValueKind.Int64:
                return int64Value;
            case ValueKind.Int32:
                return int32Value;
            case ValueKind.Int16:
                return int16Value;
            case ValueKind.UInt16:
                return uint16Value;
            case ValueKind.UInt32:
                return uint32Value;
            case ValueKind.SByte:
                return sbyteValue;
            case ValueKind.UInt64:
                return (long)uint64Value;
            }
            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            int64Value = value;
            kind = ValueKind.Int64;
        }
    }

    internal sbyte SByteValue
    {
        get 
        {
            ValueKind current = kind;
            // Byte values above 127 wrap, so 200 reads as -56. Char and the 16-bit kinds throw.
            if (ValueKind.Byte == current)
                return (sbyte)byteValue;
            if (ValueKind.SByte == current)
                return sbyteValue;

            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            sbyteValue = value;
            kind = ValueKind.SByte;
        }
    }

    internal float SingleValue
    {
        get 
        {
            ValueKind current = kind;
            if (ValueKind.Single == current)
                return singleValue;

            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            singleValue = value;
            kind = ValueKind.Single;
        }
    }

    internal string StringValue
    {
        get 
        {
            ValueKind current = kind;
            // Every kind except Empty and DBNull has a text form. Numbers, dates and booleans use
            // the invariant culture, so the output does not vary with the thread's culture.
            switch (current)
            {
            case ValueKind.String:
                return stringValue;
            case ValueKind.Boolean:
                return boolValue.ToString(CultureInfo.InvariantCulture);
            case ValueKind.Byte:
                // A single Byte is shown as uppercase hex without padding: 10 gives 0xA and 255
                // gives 0xFF.
                return String.Format(CultureInfo.InvariantCulture, "0x{0:X}", byteValue);
            case ValueKind.Bytes:
                return "0x" + ByteFormatter.ToHexString(bytesValue, bytesValue.Length);
            case ValueKind.Char:
                return charValue.ToString(CultureInfo.InvariantCulture);
            case ValueKind.DateTime:
                return dateTimeValue.ToString(CultureInfo.InvariantCulture);
            case ValueKind.Decimal:
                return decimalValue.ToString(CultureInfo.InvariantCulture);
            case ValueKind.Double:
                return doubleValue.ToString(CultureInfo.InvariantCulture);
            case ValueKind.Int16:
                return int16Value.ToString(CultureInfo.InvariantCulture);
            case ValueKind.Int32:
                return int32Value.ToString(CultureInfo.InvariantCulture);
            case ValueKind.Int64:
                return int64Value.ToString(CultureInfo.InvariantCulture);
            case ValueKind.Object:
                // A general object uses its own ToString, which gets no culture argument here.
                return objectValue.ToString();
            case ValueKind.SByte:
                return sbyteValue.ToString(CultureInfo.InvariantCulture);
            case ValueKind.Single:
                return singleValue.ToString(CultureInfo.InvariantCulture);
            case ValueKind.TimeSpan:
                // TimeSpan.ToString() uses the constant, culture-independent format; one day, two
                // hours, three minutes and four seconds gives 1.02:03:04.
                return timeSpanValue.ToString();
            case ValueKind.UInt16:
                return uint16Value.ToString(CultureInfo.InvariantCulture);
            case ValueKind.UInt32:
                return uint32Value.ToString(CultureInfo.InvariantCulture);
            case ValueKind.UInt64:
                return uint64Value.ToString(CultureInfo.InvariantCulture);
            }
            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            stringValue = value;
            kind = ValueKind.String;
        }
    }

    internal TimeSpan TimeSpanValue
    {
        get 
        {
            ValueKind current = kind;
            if (ValueKind.DateTime == current)
                return dateTimeValue.TimeOfDay;
            if (ValueKind.TimeSpan == current)
                return timeSpanValue;

            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            timeSpanValue = value;
            kind = ValueKind.TimeSpan;
        }
    }

    internal ushort UInt16Value
    {
        get 
        {
            ValueKind current = kind;
            // Negative Int16 and SByte values wrap: Int16 -2 reads as 65534 and SByte -1 as 65535.
            // Int32 and wider kinds throw.
            if (ValueKind.Byte == current)
                return byteValue;
            if (ValueKind.Char == current)
                return charValue;
            if (ValueKind.Int16 == current)
                return (ushort)int16Value;
            if (ValueKind.SByte == current)
                return (ushort)sbyteValue;
            if (ValueKind.UInt16 == current)
                return uint16Value;

            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            uint16Value = value;
            kind = ValueKind.UInt16;
        }
    }

    internal uint UInt32Value
    {
        get 
        {
            // Negative Int32, Int16 and SByte values wrap to large unsigned values. Int16 -1 reads
            // as 4294967295, because the value is sign-extended before being reinterpreted.
            switch (kind)
            {
            case ValueKind.Byte:
                return byteValue;
            case ValueKind.Char:
                return charValue;
            case ValueKind.Int32:
                return (uint)int32Value;
            case ValueKind.Int16:
                return (uint)int16Value;
            case ValueKind.UInt16:
                return uint16Value;
            case ValueKind.UInt32:
                return uint32Value;
            case ValueKind.SByte:
                return (uint)sbyteValue;
            }
            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            uint32Value = value;
            kind = ValueKind.UInt32;
        }
    }

    internal ulong UInt64Value
    {
        get 
        {
            switch (kind)
            {
            case ValueKind.Byte:
                return byteValue;
            case ValueKind.Char:
                return charValue;
            case ValueKind.Int64:
                // Signed kinds are sign-extended, so Int64, Int32, Int16 or SByte -1 all read as
                // 18446744073709551615.
                return (ulong)int64Value;
            case ValueKind.Int32:
                return (ulong)int32Value;
            case ValueKind.Int16:
                return (ulong)int16Value;
            case ValueKind.UInt16:
                return uint16Value;
            case ValueKind.UInt32:
                return uint32Value;
            case ValueKind.SByte:
                return (ulong)sbyteValue;
            case ValueKind.UInt64:
                return uint64Value;
            }
            throw ExceptionFactory.CreateInvalidCast();
        }
        set 
        {  
            uint64Value = value;
            kind = ValueKind.UInt64;
        }
    }


    internal object ObjectValue
    {
        get 
        {
            // Boxes the live field. Empty and Object both fall to the default branch and return
            // objectValue, which is null after Reset.
            switch (kind)
            {
            case ValueKind.Boolean:
                return boolValue;
            case ValueKind.Byte:
                return byteValue;
            case ValueKind.Bytes:
                return bytesValue;
            case ValueKind.Char:
                return charValue;
            case ValueKind.DateTime:
                return dateTimeValue;
            case ValueKind.DBNull:
                return dbNullValue;
            case ValueKind.Decimal:
                return decimalValue;
            case ValueKind.Double:
                return doubleValue;
            case ValueKind.Int16:
                return int16Value;
            case ValueKind.Int32:
                return int32Value;
            case ValueKind.Int64:
                return int64Value;
            case ValueKind.SByte:
                return sbyteValue;
            case ValueKind.Single:
                return singleValue;
            case ValueKind.String:
                return stringValue;
            case ValueKind.TimeSpan:
                return timeSpanValue;
            case ValueKind.UInt16:
                return uint16Value;
            case ValueKind.UInt32:
                return uint32Value;
            case ValueKind.UInt64:
                return uint64Value;
            default:	
                return objectValue;
            }
        }
        set 
        {  
            // Reset runs first, so assigning null leaves the holder Empty instead of keeping an
            // earlier value.
            Reset();
            
            if (value != null)
            {
                Type type = value.GetType();
                // For an enum, Type.GetTypeCode reports the underlying integer type, and the
                // runtime allows unboxing an enum to that type. An enum value is therefore stored
                // as its number; an int-based enum becomes Int32.
                TypeCode typeCode = Type.GetTypeCode(type);
                switch (typeCode)
                {
                case TypeCode.Boolean:
                    kind = ValueKind.Boolean;
                    boolValue = (bool)value;
                    return;
                case TypeCode.Byte:
                    kind = ValueKind.Byte;
                    byteValue = (byte)value;
                    return;
                case TypeCode.Char:
                    kind = ValueKind.Char;
                    charValue = (char)value;
                    return;
                case TypeCode.DateTime:
                    kind = ValueKind.DateTime;
                    dateTimeValue = (DateTime)value;
                    return;
                case TypeCode.DBNull:
                    kind = ValueKind.DBNull;
                    dbNullValue = (DBNull)value;
                    return;
                case TypeCode.Decimal:
                    kind = ValueKind.Decimal;
                    decimalValue = (decimal)value;
                    return;
                case TypeCode.Double:
                    kind = ValueKind.Double;
                    doubleValue = (double)value;
                    return;
                case TypeCode.Int16:
                    kind = ValueKind.Int16;
                    int16Value = (short)value;
                    return;
                case TypeCode.Int32:
                    kind = ValueKind.Int32;
                    int32Value = (int)value;
                    return;
                case TypeCode.Int64:
                    kind = ValueKind.Int64;
                    int64Value = (long)value;
                    return;
                case TypeCode.SByte:
                    kind = ValueKind.SByte;
                    sbyteValue = (sbyte)value;
                    return;
                case TypeCode.Single:
                    kind = ValueKind.Single;
                    singleValue = (float)value;
                    return;
                case TypeCode.String:
                    kind = ValueKind.String;
                    stringValue = (string)value;
                    return;
                case TypeCode.UInt16:
                    kind = ValueKind.UInt16;
                    uint16Value = (ushort)value;
                    return;
                case TypeCode.UInt32:
                    kind = ValueKind.UInt32;
                    uint32Value = (uint)value;
                    return;
                case TypeCode.UInt64:
                    kind = ValueKind.UInt64;
                    uint64Value = (ulong)value;
                    return;
                // TimeSpan and byte arrays both report TypeCode.Object, so they are recognized by
                // their type here before falling through to the general Object kind.
                case TypeCode.Object:
                    if (type == typeof(TimeSpan))
                    {
                        kind = ValueKind.TimeSpan;
                        timeSpanValue = (TimeSpan)value;
                        return;
                    }
                    if (type.IsArray && type.GetElementType() == typeof(byte))
                    {
                        kind = ValueKind.Bytes;
                        bytesValue = (byte[])value;
                        return;
                    }

                    // Any other object, including arrays of other element types, leaves the switch
                    // and is kept by reference.
                    break;
                }

                kind = ValueKind.Object;
                
                objectValue = value;
            }
        }
    }

    /// <summary>
    /// Clears the string, byte-array and object references so the holder stops keeping them alive.
    /// Value-type fields and dbNullValue are left as they are, and kind alone marks them unused.
    /// </summary>
    internal void Reset()
    {
        kind = ValueKind.Empty;
        bytesValue = null;
        stringValue = null;
        objectValue = null;
    }
}
}
