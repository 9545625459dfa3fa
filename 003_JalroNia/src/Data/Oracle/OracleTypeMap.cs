/*
 * Describes each Oracle data type by the .NET type a parameter holds, the type a reader returns,
 * its DbType, and flags for streaming, text streaming, the array flag and sizing. Callers look
 * that descriptor up from an OracleDbType, a DbType, a CLR value or Type, or an Oracle type name.
 * The static constructor builds everything once: a table indexed by OracleDbType value, a table
 * indexed by DbType value whose slots often reuse the first table's instances, and a name table.
 * FromValue routes CLR types into those two tables, and FromOracleName resolves a name through the
 * name table, case-insensitive checks and enum parsing. Nothing in the class changes a descriptor
 * after it is constructed.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using MiviTra.Common;
namespace JalroNia.Oracle {
    internal class OracleTypeMap {
        /// <summary>
        /// Lengths of the two lookup tables: byDbType covers DbType values 0 to 25 and byOracleType
        /// covers OracleDbType values 0 to 29. DbTypeCount also serves as the index 26 when slot 26
        /// of byOracleType is written and read.
        /// </summary>
        private const int DbTypeCount = 26;
        private const int OracleTypeCount = 30;
        /// <summary>
        /// Holds the parameter-side type, while readerType holds what reading a column yields. The
        /// two differ for Blob (byte[] against Stream), for Clob, NClob and XmlType (string against
        /// TextReader), and for TimestampWithTZ (string against DateTime).
        /// </summary>
        private Type dotNetType;
        private DbType dbType;
        private Type readerType;
        private OracleDbType oracleDbType;
        /// <summary>
        /// isStreamed is set only for Blob, and isTextStream only for Clob, NClob and XmlType,
        /// matching the cases where readerType is Stream or TextReader.
        /// </summary>
        private bool isStreamed;
        private bool isTextStream;
        /// <summary>
        /// Comes from the constructor's second argument. Only the entries built directly into
        /// byDbType pass true, so the flag depends on which table an instance came from, not on its
        /// Oracle type.
        /// </summary>
        private bool isArray;
        /// <summary>
        /// True only for Char, Long, LongRaw, NChar, NVarChar, Raw and VarChar.
        /// </summary>
        private bool hasSize;
        /// <summary>
        /// Indexed by the integer value of a DbType; FromDbType and FromValue read it.
        /// </summary>
        private static OracleTypeMap[] byDbType;
        /// <summary>
        /// Indexed by the integer value of an OracleDbType, so slot n must hold the map whose
        /// OracleDbType has value n. Slot 0 stays null, and FromOracleType keeps it unreachable by
        /// rejecting values below 1.
        /// </summary>
        private static OracleTypeMap[] byOracleType;
        /// <summary>
        /// Exact, case-sensitive keys of Oracle type names mapped to boxed OracleDbType values;
        /// FromOracleName looks here first.
        /// </summary>
        private static Hashtable byName;
        /// <summary>
        /// Runs once before first use. byOracleType must be filled before byDbType because many
        /// byDbType slots reuse its instances by reference instead of building new ones.
        /// </summary>
        static OracleTypeMap() {
            int num = OracleTypeCount;
            byOracleType = new OracleTypeMap[num];
            byOracleType[0] = null;
            byOracleType[1] = new OracleTypeMap(OracleDbType.Bfile);
            byOracleType[2] = new OracleTypeMap(OracleDbType.Blob);
            byOracleType[3] = new OracleTypeMap(OracleDbType.Byte);
            byOracleType[4] = new OracleTypeMap(OracleDbType.Char);
            byOracleType[5] = new OracleTypeMap(OracleDbType.Clob);
            byOracleType[6] = new OracleTypeMap(OracleDbType.Date);
            byOracleType[7] = new OracleTypeMap(OracleDbType.Double);
            byOracleType[8] = new OracleTypeMap(OracleDbType.Float);
            byOracleType[9] = new OracleTypeMap(OracleDbType.Int16);
            byOracleType[10] = new OracleTypeMap(OracleDbType.Int32);
            byOracleType[11] = new OracleTypeMap(OracleDbType.Int64);
            byOracleType[12] = new OracleTypeMap(OracleDbType.Long);
            byOracleType[13] = new OracleTypeMap(OracleDbType.LongRaw);
            byOracleType[14] = new OracleTypeMap(OracleDbType.NChar);
            byOracleType[15] = new OracleTypeMap(OracleDbType.NClob);
            byOracleType[16] = new OracleTypeMap(OracleDbType.Number);
            byOracleType[17] = new OracleTypeMap(OracleDbType.NVarChar);
            byOracleType[18] = new OracleTypeMap(OracleDbType.SByte);
            byOracleType[19] = new OracleTypeMap(OracleDbType.Raw);
            byOracleType[20] = new OracleTypeMap(OracleDbType.RowId);
            byOracleType[21] = new OracleTypeMap(OracleDbType.Timestamp);
            byOracleType[22] = new OracleTypeMap(OracleDbType.TimestampLocal);
            byOracleType[23] = new OracleTypeMap(OracleDbType.TimestampWithTZ);
            byOracleType[24] = new OracleTypeMap(OracleDbType.UInt16);
            byOracleType[25] = new OracleTypeMap(OracleDbType.UInt32);
            // Slot 26 is written through the DbTypeCount constant, whose value is 26.
            byOracleType[DbTypeCount] = new OracleTypeMap(OracleDbType.UInt64);
            byOracleType[27] = new OracleTypeMap(OracleDbType.VarChar);
            byOracleType[28] = new OracleTypeMap(OracleDbType.XmlType);
            byOracleType[29] = new OracleTypeMap(OracleDbType.RefCursor);
            // Entries built here with true carry the array flag, while slots copied from
            // byOracleType share an instance whose flag is false. For example
            // FromDbType(DbType.Int32) returns byOracleType[10] with IsArray2 false, but
            // FromDbType(DbType.String) returns a separate NVarChar map with IsArray2 true.
            num = DbTypeCount;
            byDbType = new OracleTypeMap[num];
            byDbType[0] = new OracleTypeMap(OracleDbType.VarChar, true);
            byDbType[1] = new OracleTypeMap(OracleDbType.Raw, true);
            byDbType[2] = byOracleType[3];
            // Boolean, Currency, Decimal and VarNumeric (slots 3, 4, 7 and 21) all map to the same
            // Number instance.
            byDbType[3] = byOracleType[16];
            byDbType[4] = byOracleType[16];
            byDbType[5] = new OracleTypeMap(OracleDbType.Date, true);
            byDbType[6] = new OracleTypeMap(OracleDbType.Timestamp, true);
            byDbType[7] = byOracleType[16];
            byDbType[8] = new OracleTypeMap(OracleDbType.Double, true);
            // Guid maps to Raw, the same Oracle type as Binary in slot 1, but through a separate
            // instance.
            byDbType[9] = new OracleTypeMap(OracleDbType.Raw, true);
            byDbType[10] = byOracleType[9];
            byDbType[11] = byOracleType[10];
            byDbType[12] = byOracleType[11];
            byDbType[13] = new OracleTypeMap(OracleDbType.RefCursor, true);
            byDbType[14] = byOracleType[18];
            byDbType[15] = byOracleType[8];
            byDbType[16] = new OracleTypeMap(OracleDbType.NVarChar, true);
            // Time maps to Date, as Date does in slot 5, each through its own instance.
            byDbType[17] = new OracleTypeMap(OracleDbType.Date, true);
            byDbType[18] = byOracleType[24];
            byDbType[19] = byOracleType[25];
            byDbType[20] = byOracleType[DbTypeCount];
            byDbType[21] = byOracleType[16];
            byDbType[22] = byOracleType[4];
            byDbType[23] = byOracleType[14];
            // Slots 24 and 25 get Blob and XmlType maps carrying the array flag.
            byDbType[24] = new OracleTypeMap(OracleDbType.Blob, true);
            byDbType[25] = new OracleTypeMap(OracleDbType.XmlType, true);
            // FLOAT maps to Number while BINARY_FLOAT maps to Float, so the two must not be
            // swapped when entries are edited.
            byName = new Hashtable(OracleTypeCount);
            byName["BFILE"] = OracleDbType.Bfile;
            byName["BLOB"] = OracleDbType.Blob;
            byName["CHAR"] = OracleDbType.Char;
            byName["CLOB"] = OracleDbType.Clob;
            byName["DATE"] = OracleDbType.Date;
            byName["LONG"] = OracleDbType.Long;
            byName["LONG RAW"] = OracleDbType.LongRaw;
            byName["NCHAR"] = OracleDbType.NChar;
            byName["NCLOB"] = OracleDbType.NClob;
            byName["NUMBER"] = OracleDbType.Number;
            byName["NVARCHAR2"] = OracleDbType.NVarChar;
            byName["RAW"] = OracleDbType.Raw;
            byName["ROWID"] = OracleDbType.RowId;
            byName["TIMESTAMP"] = OracleDbType.Timestamp;
            byName["TIMESTAMP WITH LOCAL TIME ZONE"] = OracleDbType.TimestampLocal;
            byName["TIMESTAMP WITH TIME ZONE"] = OracleDbType.TimestampWithTZ;
            byName["VARCHAR2"] = OracleDbType.VarChar;
            byName["XMLTYPE"] = OracleDbType.XmlType;
            byName["REF CURSOR"] = OracleDbType.RefCursor;
            byName["BINARY_DOUBLE"] = OracleDbType.Double;
            byName["BINARY_FLOAT"] = OracleDbType.Float;
            byName["FLOAT"] = OracleDbType.Number;
        }
        /// <summary>
        /// Fills the descriptor for one Oracle type. A value with no case returns after setting
        /// only the type and the array flag, leaving dotNetType and readerType null, dbType at
        /// DbType.AnsiString (value 0) and every other flag false.
        /// </summary>
        internal OracleTypeMap(OracleDbType typeValue, bool arrayValue) {
            oracleDbType = typeValue;
            isArray = arrayValue;
            hasSize = false;
            switch (typeValue) {
                default:
                    return;
                // Bfile reads as a plain byte[] and is not flagged as streamed, unlike Blob below.
                case OracleDbType.Bfile:
                    dotNetType = typeof(byte[]);
                    readerType = dotNetType;
                    dbType = DbType.Binary;
                    return;
                case OracleDbType.Blob:
                    dotNetType = typeof(byte[]);
                    readerType = typeof(Stream);
                    dbType = DbType.Binary;
                    isStreamed = true;
                    return;
                case OracleDbType.Byte:
                    dotNetType = typeof(byte);
                    readerType = dotNetType;
                    dbType = DbType.Byte;
                    return;
                case OracleDbType.Char:
                    dotNetType = typeof(string);
                    readerType = dotNetType;
                    dbType = DbType.AnsiStringFixedLength;
                    hasSize = true;
                    return;
                case OracleDbType.Clob:
                    dotNetType = typeof(string);
                    readerType = typeof(TextReader);
                    dbType = DbType.AnsiString;
                    isTextStream = true;
                    return;
                case OracleDbType.Date:
                    dotNetType = typeof(DateTime);
                    readerType = dotNetType;
                    dbType = DbType.DateTime;
                    return;
                case OracleDbType.Double:
                    dotNetType = typeof(double);
                    readerType = dotNetType;
                    dbType = DbType.Double;
                    return;
                case OracleDbType.Float:
                    dotNetType = typeof(float);
                    readerType = dotNetType;
                    dbType = DbType.Single;
                    return;
                case OracleDbType.Int16:
                    dotNetType = typeof(short);
                    readerType = dotNetType;
                    dbType = DbType.Int16;
                    return;
                case OracleDbType.Int32:
                    dotNetType = typeof(int);
                    readerType = dotNetType;
                    dbType = DbType.Int32;
                    return;
                case OracleDbType.Int64:
                    dotNetType = typeof(long);
                    readerType = dotNetType;
                    dbType = DbType.Int64;
                    return;
                case OracleDbType.Long:
                    dotNetType = typeof(string);
                    readerType = dotNetType;
                    dbType = DbType.AnsiString;
                    hasSize = true;
                    return;
                case OracleDbType.LongRaw:
                    dotNetType = typeof(byte[]);
                    readerType = dotNetType;
                    dbType = DbType.Binary;
                    hasSize = true;
                    return;
                case OracleDbType.NChar:
                    dotNetType = typeof(string);
                    readerType = dotNetType;
                    dbType = DbType.StringFixedLength;
                    hasSize = true;
                    return;
                case OracleDbType.NClob:
                    dotNetType = typeof(string);
                    readerType = typeof(TextReader);
                    dbType = DbType.String;
                    isTextStream = true;
                    return;
                case OracleDbType.Number:
                    dotNetType = typeof(decimal);
                    readerType = dotNetType;
                    dbType = DbType.Decimal;
                    return;
                case OracleDbType.NVarChar:
                    dotNetType = typeof(string);
                    readerType = dotNetType;
                    dbType = DbType.String;
                    hasSize = true;
                    return;
                case OracleDbType.Raw:
                    dotNetType = typeof(byte[]);
                    readerType = dotNetType;
                    dbType = DbType.Binary;
                    hasSize = true;
                    return;
                case OracleDbType.RowId:
                    dotNetType = typeof(string);
                    readerType = dotNetType;
                    dbType = DbType.String;
                    return;
                case OracleDbType.SByte:
                    dotNetType = typeof(sbyte);
                    readerType = dotNetType;
                    dbType = DbType.SByte;
                    return;
                case OracleDbType.Timestamp:
                    dotNetType = typeof(DateTime);
                    readerType = dotNetType;
                    dbType = DbType.DateTime;
                    return;
                case OracleDbType.TimestampLocal:
                    dotNetType = typeof(DateTime);
                    readerType = dotNetType;
                    dbType = DbType.DateTime;
                    return;
                // TimestampWithTZ binds as a string with DbType.String but reads back as DateTime.
                case OracleDbType.TimestampWithTZ:
                    dotNetType = typeof(string);
                    readerType = typeof(DateTime);
                    dbType = DbType.String;
                    return;
                case OracleDbType.UInt16:
                    dotNetType = typeof(ushort);
                    readerType = dotNetType;
                    dbType = DbType.UInt16;
                    return;
                case OracleDbType.UInt32:
                    dotNetType = typeof(uint);
                    readerType = dotNetType;
                    dbType = DbType.UInt32;
                    return;
                case OracleDbType.UInt64:
                    dotNetType = typeof(ulong);
                    readerType = dotNetType;
                    dbType = DbType.UInt64;
                    return;
                case OracleDbType.VarChar:
                    dotNetType = typeof(string);
                    readerType = dotNetType;
                    dbType = DbType.AnsiString;
                    hasSize = true;
                    return;
                case OracleDbType.XmlType:
                    dotNetType = typeof(string);
                    readerType = typeof(TextReader);
                    dbType = DbType.Xml;
                    isTextStream = true;
                    return;
                // RefCursor has no concrete value type: both sides are object and dbType is
                // Object.
                case OracleDbType.RefCursor:
                    dotNetType = typeof(object);
                    readerType = dotNetType;
                    dbType = DbType.Object;
                    return;
            }
        }
        /// <summary>
        /// Every byOracleType entry is built through this form, so none of them carries the array
        /// flag.
        /// </summary>
        internal OracleTypeMap(OracleDbType typeValue)
            : this(typeValue, false) {
        }
        internal OracleDbType OracleType() {
            return oracleDbType;
        }
        internal DbType DbType2() {
            return dbType;
        }
        internal Type DotNetType() {
            return dotNetType;
        }
        /// <summary>
        /// Differs from DotNetType only for Blob, Clob, NClob, XmlType and TimestampWithTZ.
        /// </summary>
        internal Type ReaderType() {
            return readerType;
        }
        internal bool IsTextStream2() {
            return isTextStream;
        }
        internal bool IsStreamed2() {
            return isStreamed;
        }
        /// <summary>
        /// True only for the entries constructed directly into byDbType, so two maps with the same
        /// OracleType can answer differently.
        /// </summary>
        internal bool IsArray2() {
            return isArray;
        }
        internal bool HasSize2() {
            return hasSize;
        }
        /// <summary>
        /// Slot 17 is NVarChar, built without the array flag. It is a different instance from the
        /// NVarChar map that FromDbType(DbType.String) returns.
        /// </summary>
        internal static OracleTypeMap GetDefault() {
            return byOracleType[17];
        }
        /// <summary>
        /// Negative casts and DbType values of 26 or more throw. Every slot inside the range is
        /// filled, so any value that passes the check gets a non-null map.
        /// </summary>
        internal static OracleTypeMap FromDbType(DbType dbTypeValue) {
            int num = (int)dbTypeValue;
            if (num < 0 || num >= byDbType.Length) {
                throw ExceptionFactory.CreateInvalidParameterDbType();
            }
            return byDbType[(int)dbTypeValue];
        }
        /// <summary>
        /// Slot 0 is null, so the lower bound is 1, not 0. Values 1 to 29 return a map, and
        /// anything else throws the bad-data-type error.
        /// </summary>
        internal static OracleTypeMap FromOracleType(OracleDbType typeValue) {
            int num = (int)typeValue;
            if (num < 1 || num >= byOracleType.Length) {
                throw OracleExceptionFactory.BadDataTypeError();
            }
            return byOracleType[num];
        }
        /// <summary>
        /// Accepts either a parameter value or a Type passed in its place; value must be non-null,
        /// because GetType is called on it otherwise. arrayMode 0 maps a scalar by its TypeCode.
        /// Any other arrayMode treats the type as an array and matches it exactly. Types that match
        /// nothing reach the argument exception at the end.
        /// </summary>
        internal static OracleTypeMap FromValue(object value, int arrayMode) {
            Type type;
            if (value is Type) {
                type = (Type)value;
            } else {
                type = value.GetType();
            }
            // GetTypeCode returns TypeCode.Object for Guid, TimeSpan, arrays and streams, which is
            // why those are tested by Type inside the Object case.
            TypeCode typeCode = Type.GetTypeCode(type);
            if (arrayMode == 0) {
                switch (typeCode) {
                    case TypeCode.Boolean:
                        // A bool goes to the Number map that Boolean shares with Decimal.
                        return byDbType[3];
                    case TypeCode.Char:
                        // A char gets the same Int16 map as a short, not a string map.
                        return byDbType[10];
                    case TypeCode.SByte:
                        return byDbType[14];
                    case TypeCode.Byte:
                        return byDbType[2];
                    case TypeCode.Int16:
                        return byDbType[10];
                    case TypeCode.UInt16:
                        return byDbType[18];
                    case TypeCode.Int32:
                        return byDbType[11];
                    case TypeCode.UInt32:
                        return byDbType[19];
                    case TypeCode.Int64:
                        return byDbType[12];
                    case TypeCode.UInt64:
                        return byDbType[20];
                    case TypeCode.Single:
                        return byDbType[15];
                    case TypeCode.Double:
                        return byDbType[8];
                    case TypeCode.Decimal:
                        return byDbType[7];
                    case TypeCode.DateTime:
                        // DateTime goes to the Timestamp map with the array flag, not to Date.
                        return byDbType[6];
                    case TypeCode.String:
                        // A scalar string gets VarChar (slot 0), while a string[] in array mode
                        // gets NVarChar (slot 16).
                        return byDbType[0];
                    case TypeCode.Object:
                        // In scalar mode char[] is treated as text and byte[] as Raw. The array
                        // branch instead reads byte[] as many Byte elements.
                        if (type == typeof(char[])) {
                            return byDbType[0];
                        }
                        if (type == typeof(byte[])) {
                            return byDbType[1];
                        }
                        // Guid and byte[] both end at Raw maps, though in different instances.
                        if (type == typeof(Guid)) {
                            return byDbType[9];
                        }
                        // Tested on the resolved type, so any subclass of TextReader maps to Clob and
                        // any Stream to Blob.
                        if (typeof(TextReader).IsAssignableFrom(type)) {
                            // These two return byOracleType entries, so unlike the other Object
                            // cases their array flag is false.
                            return byOracleType[5];
                        }
                        if (typeof(Stream).IsAssignableFrom(type)) {
                            return byOracleType[2];
                        }
                        // TimeSpan maps to the Date slot that stands for DbType.Time.
                        if (type == typeof(TimeSpan)) {
                            return byDbType[17];
                        }
                        // Any other Object type breaks out to the exception below. TypeCode values
                        // without a case, such as DBNull and Empty, reach it directly.
                        break;
                }
            } else {
                // Uses exact type equality, so only single-dimension arrays of these element types
                // match; a List<int>, an object[], an int[][] or an int[,] throws.
                if (type == typeof(string[])) {
                    return byDbType[16];
                }
                if (type == typeof(sbyte[])) {
                    return byDbType[14];
                }
                // Here byte[] means many Byte values and maps to Byte, while byte[][] below means
                // many binary values and maps to Raw.
                if (type == typeof(byte[])) {
                    return byDbType[2];
                }
                if (type == typeof(short[])) {
                    return byDbType[10];
                }
                if (type == typeof(ushort[])) {
                    return byDbType[18];
                }
                if (type == typeof(int[])) {
                    return byDbType[11];
                }
                if (type == typeof(uint[])) {
                    return byDbType[19];
                }
                if (type == typeof(long[])) {
                    return byDbType[12];
                }
                if (type == typeof(ulong[])) {
                    return byDbType[20];
                }
                if (type == typeof(decimal[])) {
                    return byDbType[7];
                }
                // bool[] maps to Number, like a scalar bool.
                if (type == typeof(bool[])) {
                    return byDbType[3];
                }
                if (type == typeof(byte[][])) {
                    return byDbType[1];
                }
                if (type == typeof(DateTime[])) {
                    return byDbType[6];
                }
                if (type == typeof(float[])) {
                    return byDbType[15];
                }
                if (type == typeof(double[])) {
                    return byDbType[8];
                }
                if (type == typeof(TimeSpan[])) {
                    return byDbType[17];
                }
            }
            // Reached by unmatched types in either mode; char[] and Guid[] have no case in array
            // mode, so they also end here.
            throw ExceptionFactory.CreateArgument();
        }
        /// <summary>
        /// Resolves a name in three stages: an exact lookup in byName, case-insensitive checks for
        /// names that are not enum member names, then case-insensitive Enum.Parse. For example
        /// "varchar2" misses the case-sensitive table but matches the VARCHAR2 check, "clob"
        /// reaches Enum.Parse and returns Clob, and "INTERVAL YEAR" fails parsing and returns
        /// VarChar.
        /// </summary>
        internal static OracleDbType FromOracleName(string name) {
            // The Hashtable indexer returns null for a missing key but throws
            // ArgumentNullException for a null name, and that throw happens outside the try below.
            object obj = byName[name];
            if (obj != null) {
                return (OracleDbType)obj;
            }
            // These names contain spaces, a trailing 2 or a prefix that no enum member name has,
            // so Enum.Parse could not match them; each check repeats a byName key for other
            // casings. Comparison uses the current culture, so under casing rules such as the
            // Turkish dotted and dotless i, a lower-case name containing i may not match.
            if (StringComparer.CurrentCultureIgnoreCase.Equals(name, "VARCHAR2")) {
                return OracleDbType.VarChar;
            }
            if (StringComparer.CurrentCultureIgnoreCase.Equals(name, "NVARCHAR2")) {
                return OracleDbType.NVarChar;
            }
            if (StringComparer.CurrentCultureIgnoreCase.Equals(name, "LONG RAW")) {
                return OracleDbType.LongRaw;
            }
            // FLOAT again maps to Number, not Float; only BINARY_FLOAT gives Float.
            if (StringComparer.CurrentCultureIgnoreCase.Equals(name, "FLOAT")) {
                return OracleDbType.Number;
            }
            if (StringComparer.CurrentCultureIgnoreCase.Equals(name, "BINARY_DOUBLE")) {
                return OracleDbType.Double;
            }
            if (StringComparer.CurrentCultureIgnoreCase.Equals(name, "BINARY_FLOAT")) {
                return OracleDbType.Float;
            }
            if (StringComparer.CurrentCultureIgnoreCase.Equals(name, "TIMESTAMP WITH LOCAL TIME ZONE")) {
                return OracleDbType.TimestampLocal;
            }
            if (StringComparer.CurrentCultureIgnoreCase.Equals(name, "TIMESTAMP WITH TIME ZONE")) {
                return OracleDbType.TimestampWithTZ;
            }
            if (StringComparer.CurrentCultureIgnoreCase.Equals(name, "REF CURSOR")) {
                return OracleDbType.RefCursor;
            }
            OracleDbType result;
            try {
                // With ignoreCase true, spellings such as "int32" or "Number" resolve. A string of
                // digits parses to that numeric enum value even if no member has it.
                result = (OracleDbType)Enum.Parse(typeof(OracleDbType), name, true);
            }
            catch (ArgumentException) {
                // Empty, whitespace-only or unknown names fall back to VarChar instead of
                // throwing.
                result = OracleDbType.VarChar;
            }
            return result;
        }
    }
}
