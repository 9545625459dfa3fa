/*
 * Maps DB2 column types, System.Data.DbType values and CLR value types onto shared descriptor
 * objects, so a parameter can be typed from an explicit DB2 type, a DbType or a sample value. The
 * static constructor builds two lookup tables once: one indexed by the DB2 type's integer value,
 * and one indexed by the DbType integer value, most of whose slots reuse instances from the first.
 * Each descriptor records the DbType, the CLR type a value converts to, the type used without
 * conversion, and stream or reader support. The static lookups only index these tables, so every
 * caller receives the same shared instances, whose fields are set only in the constructor.
 */
namespace JalroNia.DB2
{
    using System;
    using System.Data;
    using System.IO;

    internal class DB2MetaType
    {
        internal const string footprint = "$Revision:   1.5  $";
        /// <summary>
        /// Table sizes: 26 covers DbType values 0 through 25 (Xml is 25); 25 covers DB2 slots 0
        /// through 24, with slot 0 left empty.
        /// </summary>
        const int c_dbTypeCount = 26;
        const int c_DB2DbTypeCount = 25;

        /// <summary>
        /// Exposed as BaseType; stays null when the constructor's switch reaches its default case.
        /// </summary>
        System.Type m_convertToType;            // Base type
        System.Data.DbType m_dbType;
        /// <summary>
        /// Exposed as NoConvertType: Stream for Blob, TextReader for Clob, DbClob and Xml, and
        /// otherwise the same type as m_convertToType.
        /// </summary>
        System.Type m_noConvertType; // NoConvert type
        DB2DbType m_DB2DbType;
        bool m_supportsStream;
        bool m_supportsReader;
        /// <summary>
        /// True only for the three instances created just for the DbType table (AnsiString, Binary
        /// and String); it tells them apart from the plain VarChar, VarBinary and VarGraphic
        /// entries, which they otherwise match field for field.
        /// </summary>
        bool m_generic;
        /// <summary>
        /// Indexed by (int)DbType; most slots hold references to entries of m_DB2DbTypeMetaType
        /// rather than new objects.
        /// </summary>
        static DB2MetaType[] m_dbTypeMetaType;
        /// <summary>
        /// Indexed by (int)DB2DbType, so slot k must hold the entry for the enum member whose value
        /// is k; both GetMetaTypeForType(DB2DbType) and GetMetaTypeForObject index it by casting
        /// the enum.
        /// </summary>
        static DB2MetaType[] m_DB2DbTypeMetaType;

        static DB2MetaType()
        {
            // Built first because the DbType table below copies references out of it.
            m_DB2DbTypeMetaType = new DB2MetaType[c_DB2DbTypeCount];
            // GetMetaTypeForType(DB2DbType) rejects values below 1, so this null slot is never
            // returned.
            m_DB2DbTypeMetaType[0] = null;  // Null entry
            m_DB2DbTypeMetaType[1] = new DB2MetaType(JalroNia.DB2.DB2DbType.BigInt);
            m_DB2DbTypeMetaType[2] = new DB2MetaType(JalroNia.DB2.DB2DbType.Binary);
            m_DB2DbTypeMetaType[3] = new DB2MetaType(JalroNia.DB2.DB2DbType.Blob);
            m_DB2DbTypeMetaType[4] = new DB2MetaType(JalroNia.DB2.DB2DbType.Char);
            m_DB2DbTypeMetaType[5] = new DB2MetaType(JalroNia.DB2.DB2DbType.Clob);
            m_DB2DbTypeMetaType[6] = new DB2MetaType(JalroNia.DB2.DB2DbType.DataLink);
            m_DB2DbTypeMetaType[7] = new DB2MetaType(JalroNia.DB2.DB2DbType.Date);
            m_DB2DbTypeMetaType[8] = new DB2MetaType(JalroNia.DB2.DB2DbType.DbClob);
            m_DB2DbTypeMetaType[9] = new DB2MetaType(JalroNia.DB2.DB2DbType.Decimal);
            m_DB2DbTypeMetaType[10] = new DB2MetaType(JalroNia.DB2.DB2DbType.Double);
            m_DB2DbTypeMetaType[11] = new DB2MetaType(JalroNia.DB2.DB2DbType.Graphic);
            m_DB2DbTypeMetaType[12] = new DB2MetaType(JalroNia.DB2.DB2DbType.Integer);
            m_DB2DbTypeMetaType[13] = new DB2MetaType(JalroNia.DB2.DB2DbType.LongVarBinary);
            m_DB2DbTypeMetaType[14] = new DB2MetaType(JalroNia.DB2.DB2DbType.LongVarChar);
            m_DB2DbTypeMetaType[15] = new DB2MetaType(JalroNia.DB2.DB2DbType.LongVarGraphic);
            m_DB2DbTypeMetaType[16] = new DB2MetaType(JalroNia.DB2.DB2DbType.Real);
            m_DB2DbTypeMetaType[17] = new DB2MetaType(JalroNia.DB2.DB2DbType.RowID);
            m_DB2DbTypeMetaType[18] = new DB2MetaType(JalroNia.DB2.DB2DbType.SmallInt);
            m_DB2DbTypeMetaType[19] = new DB2MetaType(JalroNia.DB2.DB2DbType.Time);
            m_DB2DbTypeMetaType[20] = new DB2MetaType(JalroNia.DB2.DB2DbType.Timestamp);
            m_DB2DbTypeMetaType[21] = new DB2MetaType(JalroNia.DB2.DB2DbType.VarBinary);
            m_DB2DbTypeMetaType[22] = new DB2MetaType(JalroNia.DB2.DB2DbType.VarChar);
            m_DB2DbTypeMetaType[23] = new DB2MetaType(JalroNia.DB2.DB2DbType.VarGraphic);
            m_DB2DbTypeMetaType[24] = new DB2MetaType(JalroNia.DB2.DB2DbType.Xml);

            // The order must match System.Data.DbType, count according to spec is 26
            m_dbTypeMetaType = new DB2MetaType[c_dbTypeCount];
            // AnsiString gets its own generic VarChar instance instead of slot 22, so this entry
            // and GetDefaultMetaType return different objects.
            m_dbTypeMetaType[ 0] = new DB2MetaType(DB2DbType.VarChar, true);
            m_dbTypeMetaType[ 1] = new DB2MetaType(DB2DbType.VarBinary, true);
            // Byte and Boolean (DbType 2 and 3) both widen to SmallInt, as do Int16 and SByte
            // below; Currency (4) goes to Decimal.
            m_dbTypeMetaType[ 2] = m_DB2DbTypeMetaType[18];
            m_dbTypeMetaType[ 3] = m_DB2DbTypeMetaType[18];
            m_dbTypeMetaType[ 4] = m_DB2DbTypeMetaType[9];
            m_dbTypeMetaType[ 5] = m_DB2DbTypeMetaType[7];
            m_dbTypeMetaType[ 6] = m_DB2DbTypeMetaType[20];
            m_dbTypeMetaType[ 7] = m_DB2DbTypeMetaType[9];
            m_dbTypeMetaType[ 8] = m_DB2DbTypeMetaType[10];
            // Guid (9) is stored as fixed Binary, and Object (13) as Blob.
            m_dbTypeMetaType[ 9] = m_DB2DbTypeMetaType[2];
            m_dbTypeMetaType[10] = m_DB2DbTypeMetaType[18];
            m_dbTypeMetaType[11] = m_DB2DbTypeMetaType[12];
            m_dbTypeMetaType[12] = m_DB2DbTypeMetaType[1];
            m_dbTypeMetaType[13] = m_DB2DbTypeMetaType[3];
            m_dbTypeMetaType[14] = m_DB2DbTypeMetaType[18];
            m_dbTypeMetaType[15] = m_DB2DbTypeMetaType[16];
            // String gets a generic VarGraphic instance, the Unicode counterpart of the AnsiString
            // entry in slot 0.
            m_dbTypeMetaType[16] = new DB2MetaType(DB2DbType.VarGraphic,true);
            m_dbTypeMetaType[17] = m_DB2DbTypeMetaType[19];
            // Unsigned types move one size up so that their range fits: UInt16 goes to Integer,
            // and UInt32, UInt64 and VarNumeric go to Decimal. For example, ushort 65535 exceeds
            // the SmallInt (Int16) limit of 32767 but fits Int32.
            m_dbTypeMetaType[18] = m_DB2DbTypeMetaType[12];
            m_dbTypeMetaType[19] = m_DB2DbTypeMetaType[9];
            m_dbTypeMetaType[20] = m_DB2DbTypeMetaType[9];
            m_dbTypeMetaType[21] = m_DB2DbTypeMetaType[9];
            m_dbTypeMetaType[22] = m_DB2DbTypeMetaType[4];
            m_dbTypeMetaType[23] = m_DB2DbTypeMetaType[11];
            // DbType has no member with value 24; filling the slot with Blob leaves no null entry
            // for the range check in GetMetaTypeForType(DbType) to let through.
            m_dbTypeMetaType[24] = m_DB2DbTypeMetaType[3];
            // Index 25 is written through c_DB2DbTypeCount, which happens to equal DbType.Xml;
            // changing that constant would move this entry.
            m_dbTypeMetaType[c_DB2DbTypeCount] = m_DB2DbTypeMetaType[24]; // Xml
        }

        /// <summary>
        /// Derives every descriptive field from the DB2 type alone and only records generic. Each
        /// case sets BaseType, NoConvertType and DbType; an unknown value falls to the default
        /// case, which leaves both types null, DbType at its zero value (AnsiString) and both flags
        /// false.
        /// </summary>
        internal DB2MetaType(DB2DbType DB2DbType, bool generic)
        {
            m_DB2DbType = DB2DbType;
            m_generic = generic;
            switch (DB2DbType)
            {
                case JalroNia.DB2.DB2DbType.BigInt:
                    m_convertToType = typeof(long);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.Int64;
                    break;
                case JalroNia.DB2.DB2DbType.Binary:
                    m_convertToType = typeof(byte[]);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.Binary;
                    break;
                // Blob can be taken as a Stream without conversion or converted to a byte array.
                case JalroNia.DB2.DB2DbType.Blob:
                    m_convertToType = typeof(byte[]);
                    m_noConvertType = typeof(Stream);
                    m_dbType = System.Data.DbType.Binary;
                    m_supportsStream = true;
                    break;
                // Char and Graphic are the fixed-length pair, ANSI and Unicode respectively in
                // DbType terms; VarChar and VarGraphic below follow the same split.
                case JalroNia.DB2.DB2DbType.Char:
                    m_convertToType = typeof(String);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.AnsiStringFixedLength;
                    break;
                // Clob is the only case that sets SupportsReader; DbClob and Xml also use
                // TextReader as their no-convert type but leave that flag false.
                case JalroNia.DB2.DB2DbType.Clob:
                    m_convertToType = typeof(String);
                    m_noConvertType = typeof(TextReader);
                    m_dbType = System.Data.DbType.AnsiString;
                    m_supportsReader = true;
                    break;
                case JalroNia.DB2.DB2DbType.DataLink:
                    m_convertToType = typeof(String);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.AnsiString;
                    break;
                case JalroNia.DB2.DB2DbType.Date:
                    m_convertToType = typeof(DateTime);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.Date;
                    break;
                case JalroNia.DB2.DB2DbType.DbClob:
                    m_convertToType = typeof(String);
                    m_noConvertType = typeof(TextReader);
                    m_dbType = System.Data.DbType.String;
                    break;
                case JalroNia.DB2.DB2DbType.Decimal:
                    m_convertToType = typeof(decimal);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.Decimal;
                    break;
                case JalroNia.DB2.DB2DbType.Double:
                    m_convertToType = typeof(Double);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.Double;
                    break;
                case JalroNia.DB2.DB2DbType.Graphic:
                    m_convertToType = typeof(String);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.StringFixedLength;
                    break;
                case JalroNia.DB2.DB2DbType.Integer:
                    m_convertToType = typeof(Int32);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.Int32;
                    break;
                case JalroNia.DB2.DB2DbType.LongVarBinary:
                    m_convertToType = typeof(byte[]);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.Binary;
                    break;
                case JalroNia.DB2.DB2DbType.LongVarChar:
                    m_convertToType = typeof(String);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.AnsiString;
                    break;
                case JalroNia.DB2.DB2DbType.LongVarGraphic:
                    m_convertToType = typeof(String);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.String;
                    break;
                case JalroNia.DB2.DB2DbType.Real:
                    m_convertToType = typeof(float);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.Single;
                    break;
                case JalroNia.DB2.DB2DbType.RowID:
                    m_convertToType = typeof(Byte[]);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.Binary;
                    break;
                case JalroNia.DB2.DB2DbType.SmallInt:
                    m_convertToType = typeof(Int16);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.Int16;
                    break;
                // Time maps to TimeSpan, while Date and Timestamp both use DateTime and differ
                // only in their DbType.
                case JalroNia.DB2.DB2DbType.Time:
                    m_convertToType = typeof(TimeSpan);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.Time;
                    break;
                case JalroNia.DB2.DB2DbType.Timestamp:
                    m_convertToType = typeof(DateTime);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.DateTime;
                    break;
                case JalroNia.DB2.DB2DbType.VarBinary:
                    m_convertToType = typeof(byte[]);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.Binary;
                    break;
                case JalroNia.DB2.DB2DbType.VarChar:
                    m_convertToType = typeof(String);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.AnsiString;
                    break;
                case JalroNia.DB2.DB2DbType.VarGraphic:
                    m_convertToType = typeof(String);
                    m_noConvertType = m_convertToType;
                    m_dbType = System.Data.DbType.String;
                    break;
                // Xml converts to string and is read through a TextReader, but it sets
                // SupportsStream rather than SupportsReader.
                case JalroNia.DB2.DB2DbType.Xml:
                    m_convertToType = typeof(String);
                    m_noConvertType = typeof(TextReader);
                    m_dbType = System.Data.DbType.Xml;
                    m_supportsStream = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Used for every entry of the DB2-indexed table, so all of those entries are non-generic.
        /// </summary>
        internal DB2MetaType(DB2DbType DB2DbType) : this(DB2DbType, false) { }


        internal DB2DbType DB2DbType { get { return m_DB2DbType; } }
        internal DbType DbType { get { return m_dbType; } }
        internal Type BaseType { get { return m_convertToType; } }
        internal Type NoConvertType { get { return m_noConvertType; } }
        internal bool SupportsReader { get { return m_supportsReader; } }
        internal bool SupportsStream { get { return m_supportsStream; } }
        internal bool Generic { get { return m_generic; } }

        internal static DB2MetaType GetDefaultMetaType()
        {
            // Returns the non-generic VarChar entry, not the generic AnsiString instance held in
            // the DbType table.
            return m_DB2DbTypeMetaType[22]; // VarChar is the default
        }

        internal static DB2MetaType GetMetaTypeForType(DbType dbType)
        {
            // Accepts 0 through 25. For example, DbType.DateTime2 (26) or a negative cast value
            // throws, while 24 passes and returns the Blob entry.
            if ((int)dbType < 0 || (int)dbType >= m_dbTypeMetaType.Length)
            {
                throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("dbType");
            }
            return m_dbTypeMetaType[(int)dbType];
        }

        internal static DB2MetaType GetMetaTypeForType(DB2DbType DB2DbType)
        {
            // The lower bound of 1 keeps the null slot 0 from being returned; values of 25 or more
            // raise a DB2Exception with reason BAD_DATA_TYPE and an empty argument list.
            if ((int)DB2DbType < 1 || (int)DB2DbType >= m_DB2DbTypeMetaType.Length)
            {
                throw DB2Exception.CreateReasonException(DB2ExceptionReason.BAD_DATA_TYPE, new string[0]);
            }
            return m_DB2DbTypeMetaType[(int)DB2DbType];
        }
        /// <summary>
        /// Picks the entry for a CLR value or, when value is itself a System.Type, for that type.
        /// An arrayBindCount of zero means a single value; any other count means value is an array
        /// of per-row values, matched by its exact array type. value must not be null, because
        /// GetType would throw NullReferenceException.
        /// </summary>
        internal static DB2MetaType GetMetaTypeForObject(object value, int arrayBindCount)
        {
            System.Type valueType;

            if (value is System.Type)
                valueType = (System.Type)value;
            else
                valueType = value.GetType();

            // An enum reports its underlying type's TypeCode, so an int-backed enum maps the same
            // way as Int32. Guid, TimeSpan, arrays and other non-primitive types yield
            // TypeCode.Object.
            TypeCode typeCode = Type.GetTypeCode(valueType);

            if (arrayBindCount == 0)
            {
                switch (typeCode)
                {
                    case TypeCode.Boolean:
                        // A bool goes through DbType slot 3 and is therefore bound as SmallInt.
                        return m_dbTypeMetaType[3];  // DbType.Int16;
                    case TypeCode.Char:
                        // A char is bound as SmallInt through the Int16 slot, not as a
                        // one-character string.
                        return m_dbTypeMetaType[10];
                    case TypeCode.SByte:
                        return m_dbTypeMetaType[14];
                    case TypeCode.Byte:
                        return m_dbTypeMetaType[2];
                    case TypeCode.Int16:
                        return m_dbTypeMetaType[10];
                    case TypeCode.UInt16:
                        // Unsigned inputs use the widened slots: ushort goes to Integer, and uint
                        // and ulong go to Decimal.
                        return m_dbTypeMetaType[18];
                    case TypeCode.Int32:
                        return m_dbTypeMetaType[11];
                    case TypeCode.UInt32:
                        return m_dbTypeMetaType[19];
                    case TypeCode.Int64:
                        return m_dbTypeMetaType[12];
                    case TypeCode.UInt64:
                        return m_dbTypeMetaType[20];
                    case TypeCode.Single:
                        return m_dbTypeMetaType[15];
                    case TypeCode.Double:
                        return m_dbTypeMetaType[8];
                    case TypeCode.Decimal:
                        return m_dbTypeMetaType[7];
                    case TypeCode.DateTime:
                        return m_dbTypeMetaType[6];
                    case TypeCode.String:
                        return m_dbTypeMetaType[0];
                    case TypeCode.Object:
                        // Only exact type equality counts in these tests, so a subclass of a
                        // listed type does not match.
                        if (valueType == typeof(char[]))
                        {
                            // char[] shares the generic VarChar entry with string.
                            return m_dbTypeMetaType[0];   // DbType.AnsiString
                        }
                        else if (valueType == typeof(byte[]))
                        {
                            return m_dbTypeMetaType[1]; // DbType.Binary
                        }
                        else if (valueType == typeof(System.Guid))
                        {
                            // A Guid lands on the fixed Binary entry.
                            return m_dbTypeMetaType[9];
                        }
                        else if (valueType == typeof(TimeSpan))
                        {
                            return m_dbTypeMetaType[17];
                        }
                        else if (value is TextReader)
                        {
                            // These two tests check value, not valueType, so they match only an
                            // actual reader or stream instance; passing a reader or stream type
                            // such as typeof(StreamReader) falls through to the throw.
                            return m_DB2DbTypeMetaType[(int)DB2DbType.Clob];
                        }
                        else if (value is Stream)
                        {
                            return m_DB2DbTypeMetaType[(int)DB2DbType.Blob];
                        }
                        // Any other object type, and DBNull.Value with its TypeCode.DBNull, leaves
                        // the switch and reaches the final throw.
                        break;
                }
            }
            else
            {
                // Array binding maps the element type, one value per row; for example, int[] goes
                // to slot 11, Integer. string[] uses the generic VarGraphic (String) entry, unlike
                // a scalar string, which uses VarChar.
                if (valueType == typeof(string[]))
                {
                    return m_dbTypeMetaType[16];
                }
                else if (valueType == typeof(sbyte[]))
                {
                    return m_dbTypeMetaType[14];
                }
                else if (valueType == typeof(byte[]))
                {
                    // With array binding, byte[] means one byte per row and maps to SmallInt; a
                    // byte[][] is needed for one binary value per row.
                    return m_dbTypeMetaType[2];
                }
                else if (valueType == typeof(short[]))
                {
                    return m_dbTypeMetaType[10];
                }
                else if (valueType == typeof(ushort[]))
                {
                    return m_dbTypeMetaType[18];
                }
                else if (valueType == typeof(int[]))
                {
                    return m_dbTypeMetaType[11];
                }
                else if (valueType == typeof(uint[]))
                {
                    return m_dbTypeMetaType[19];
                }
                else if (valueType == typeof(long[]))
                {
                    return m_dbTypeMetaType[12];
                }
                else if (valueType == typeof(ulong[]))
                {
                    return m_dbTypeMetaType[20];
                }
                else if (valueType == typeof(decimal[]))
                {
                    return m_dbTypeMetaType[7];
                }
                else if (valueType == typeof(bool[]))
                {
                    // bool[] maps to SmallInt, like a scalar bool.
                    return m_dbTypeMetaType[3];
                }
                else if (valueType == typeof(byte[][]))
                {
                    return m_dbTypeMetaType[1];
                }
                else if (valueType == typeof(DateTime[]))
                {
                    // Unlisted array types, such as char[], Guid[] or TimeSpan[], and non-array
                    // collections, fall through to the throw.
                    return m_dbTypeMetaType[6];
                }
                else if (valueType == typeof(float[]))
                {
                    return m_dbTypeMetaType[15];
                }
                else if (valueType == typeof(double[]))
                {
                    return m_dbTypeMetaType[8];
                }

            }

            // Reached for any type left unmapped in either mode.
            throw ExceptionFactory.CreateArgument();
        }
    }
}
