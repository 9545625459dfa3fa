/*
 * Maps between Sybase column types, ADO.NET DbType values and CLR types for parameter binding,
 * each mapping held in an immutable BindValue. Two static tables hold the entries. bySybaseType is
 * built first by its field initializer, with one entry per SybaseDbType. The static constructor
 * then fills byDbType, mostly by reusing those same instances. FromSybaseType and FromDbType index
 * the tables by the enum's integer value, FromClrValue picks an entry from a runtime value or
 * Type, and GetDefault returns the NVarChar entry; because entries are shared, every caller
 * receives the same objects, whose fields are set only in the constructor.
 */
using System;
using System.Data;
using System.IO;

using Database.Common;

namespace Sybase.Client
{
    /// <summary>
    /// One mapping record: a Sybase type with its DbType, its CLR type, a provider type (a Stream
    /// or TextReader for the streamed types, otherwise the CLR type), and flags for streamed
    /// binary, streamed text and implicit selection.
    /// </summary>
    internal class BindValue
    {
        /// <summary>
        /// Equals the number of entries in byDbType, one slot for each integer from
        /// DbType.AnsiString (0) through DbType.Xml (25).
        /// </summary>
        private const int DbTypeCount = 26;
        /// <summary>
        /// Equals the number of entries in bySybaseType.
        /// </summary>
        private const int SybaseTypeCount = 31;
        private Type clrType;
        private DbType dbType;
        /// <summary>
        /// Differs from clrType only for Image (Stream) and for Text and UniText (TextReader).
        /// </summary>
        private Type providerType;
        private SybaseDbType sybaseType;
        private bool isBinaryStream;
        private bool isCharStream;
        /// <summary>
        /// True only for the entries created directly inside the static constructor; every
        /// bySybaseType element is built with false.
        /// </summary>
        private bool isImplicit;
        internal SybaseDbType SybaseType { get { return sybaseType; } }
        internal DbType DbType { get { return dbType; } }
        internal Type ClrType { get { return clrType; } }
        internal Type ProviderType { get { return providerType; } }
        internal bool IsCharStream { get { return isCharStream; } }
        internal bool IsBinaryStream { get { return isBinaryStream; } }
        internal bool IsImplicit { get { return isImplicit; } }
        /// <summary>
        /// Indexed by (int)DbType and filled in the static constructor, after bySybaseType already
        /// exists.
        /// </summary>
        private static BindValue[] byDbType;
        /// <summary>
        /// Indexed by (int)SybaseDbType, so this order must match the enum's numeric values:
        /// position 0 is Binary, 7 Image, 12 NVarChar, 18 Text, 23 TinyInt, 24 VarBinary, 27 BigInt
        /// and 30 UnsignedBigInt.
        /// </summary>
        private static BindValue[] bySybaseType = new BindValue[] { new BindValue(SybaseDbType.Binary), new BindValue
( SybaseDbType.Bit), new BindValue(SybaseDbType.Char), new BindValue(SybaseDbType.Date), new BindValue(SybaseDbType.DateTime), new BindValue(SybaseDbType.Decimal), new BindValue(SybaseDbType.Float), new BindValue
(SybaseDbType.Image), new BindValue(SybaseDbType.Int), new BindValue(SybaseDbType.Money), new BindValue(SybaseDbType.Numeric), new BindValue(SybaseDbType.NChar), new BindValue(SybaseDbType.NVarChar), 
new BindValue(SybaseDbType.Real), new BindValue(SybaseDbType.SmallDateTime), new BindValue(SybaseDbType.SmallInt), new BindValue(SybaseDbType.SmallMoney), new BindValue(SybaseDbType.SysName), new BindValue
(SybaseDbType.Text), new BindValue(SybaseDbType.Time), new BindValue(SybaseDbType.Timestamp), new BindValue(SybaseDbType.UniChar), new BindValue(SybaseDbType.UniVarChar), new BindValue(SybaseDbType
.TinyInt), new BindValue(SybaseDbType.VarBinary), new BindValue(SybaseDbType.VarChar), new BindValue(SybaseDbType.UniText), new BindValue(SybaseDbType.BigInt), new BindValue(SybaseDbType.UnsignedSmallInt), 
new BindValue(SybaseDbType.UnsignedInt), new BindValue(SybaseDbType.UnsignedBigInt) };
        /// <summary>
        /// C# runs static field initializers before the static constructor body, so bySybaseType is
        /// fully populated before its elements are reused here.
        /// </summary>
        static BindValue()
        {
            // Each position is a DbType value. 0 AnsiString gets a new implicit VarChar, 9 Guid
            // reuses VarBinary, 10 Int16 and 14 SByte both reuse SmallInt, 13 Object reuses Image,
            // 21 VarNumeric reuses Decimal and 25 Xml reuses Text. Reused slots hold the very
            // object FromSybaseType returns, so FromDbType(DbType.Int32) and
            // FromSybaseType(SybaseDbType.Int) are reference-equal. Slots 0, 1, 16, 22 and 23 are
            // distinct implicit objects.
            BindValue.byDbType = new BindValue[] { new BindValue(SybaseDbType.VarChar, true), new BindValue(SybaseDbType.VarBinary, true), BindValue.bySybaseType[23], BindValue
.bySybaseType[1], BindValue.bySybaseType[9], BindValue.bySybaseType[3], BindValue.bySybaseType[4], BindValue.bySybaseType[5], BindValue.bySybaseType[6], BindValue.bySybaseType[24], BindValue.bySybaseType[15], BindValue.bySybaseType[8], BindValue.bySybaseType[27], BindValue.bySybaseType[7], BindValue.bySybaseType[15], BindValue.bySybaseType[13], new BindValue(SybaseDbType.VarChar, true), BindValue.bySybaseType[19], BindValue
.bySybaseType[28], BindValue.bySybaseType[29], BindValue.bySybaseType[30], BindValue.bySybaseType[5], new BindValue(SybaseDbType.Char, true), new BindValue(SybaseDbType.Char, true), BindValue.bySybaseType[7], BindValue.bySybaseType[18] };
        }
        /// <summary>
        /// Derives the DbType, CLR type and provider type from ba with a switch in which each case
        /// sets every field and returns. A value with no case leaves clrType and providerType null
        /// and dbType at its default, DbType.AnsiString.
        /// </summary>
        internal BindValue(SybaseDbType ba, bool bb)
        {
            this.sybaseType = ba;
            this.isImplicit = bb;
            SybaseDbType bc = ba;
            switch (bc)
            {
                case SybaseDbType.Binary:
                    {
                        this.clrType = typeof(byte[]);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Binary;
                        return;
                    }
                case SybaseDbType.Bit:
                    {
                        this.clrType = typeof(bool);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Boolean;
                        return;
                    }
                case SybaseDbType.Char:
                    {
                        this.clrType = typeof(string);
                        this.providerType = this.clrType;
                        this.dbType = DbType.AnsiStringFixedLength;
                        return;
                    }
                case SybaseDbType.Date:
                    {
                        this.clrType = typeof(DateTime);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Date;
                        return;
                    }
                case SybaseDbType.DateTime:
                    {
                        this.clrType = typeof(DateTime);
                        this.providerType = this.clrType;
                        this.dbType = DbType.DateTime;
                        return;
                    }
                case SybaseDbType.Decimal:
                    {
                        this.clrType = typeof(decimal);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Decimal;
                        return;
                    }
                case SybaseDbType.Float:
                    {
                        this.clrType = typeof(double);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Double;
                        return;
                    }
                // FromClrValue returns this entry for any Stream value, and FromDbType returns it
                // for DbType.Object.
                case SybaseDbType.Image:
                    {
                        this.clrType = typeof(byte[]);
                        this.providerType = typeof(Stream);
                        this.dbType = DbType.Binary;
                        this.isBinaryStream = true;
                        return;
                    }
                case SybaseDbType.Int:
                    {
                        this.clrType = typeof(int);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Int32;
                        return;
                    }
                case SybaseDbType.Money:
                    {
                        this.clrType = typeof(decimal);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Currency;
                        return;
                    }
                case SybaseDbType.NChar:
                    {
                        this.clrType = typeof(string);
                        this.providerType = this.clrType;
                        this.dbType = DbType.StringFixedLength;
                        return;
                    }
                case SybaseDbType.Numeric:
                    {
                        this.clrType = typeof(decimal);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Decimal;
                        return;
                    }
                case SybaseDbType.NVarChar:
                    {
                        this.clrType = typeof(string);
                        this.providerType = this.clrType;
                        this.dbType = DbType.String;
                        return;
                    }
                case SybaseDbType.Real:
                    {
                        this.clrType = typeof(float);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Single;
                        return;
                    }
                // Shares DbType.DateTime with the DateTime case, so the DbType alone cannot tell
                // them apart; FromDbType(DbType.DateTime) returns the DateTime entry.
                case SybaseDbType.SmallDateTime:
                    {
                        this.clrType = typeof(DateTime);
                        this.providerType = this.clrType;
                        this.dbType = DbType.DateTime;
                        return;
                    }
                case SybaseDbType.SmallInt:
                    {
                        this.clrType = typeof(short);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Int16;
                        return;
                    }
                case SybaseDbType.SmallMoney:
                    {
                        this.clrType = typeof(decimal);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Currency;
                        return;
                    }
                case SybaseDbType.SysName:
                    {
                        this.clrType = typeof(string);
                        this.providerType = this.clrType;
                        this.dbType = DbType.AnsiString;
                        return;
                    }
                // Text and UniText below are the streamed character types and differ only in
                // DbType, AnsiString versus String; FromClrValue returns the Text entry for any
                // TextReader value.
                case SybaseDbType.Text:
                    {
                        this.clrType = typeof(string);
                        this.providerType = typeof(TextReader);
                        this.isCharStream = true;
                        this.dbType = DbType.AnsiString;
                        return;
                    }
                case SybaseDbType.Time:
                    {
                        this.clrType = typeof(DateTime);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Time;
                        return;
                    }
                case SybaseDbType.Timestamp:
                    {
                        this.clrType = typeof(byte[]);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Binary;
                        return;
                    }
                case SybaseDbType.TinyInt:
                    {
                        this.clrType = typeof(byte);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Byte;
                        return;
                    }
                case SybaseDbType.UniChar:
                    {
                        this.clrType = typeof(string);
                        this.providerType = this.clrType;
                        this.dbType = DbType.StringFixedLength;
                        return;
                    }
                case SybaseDbType.UniVarChar:
                    {
                        this.clrType = typeof(string);
                        this.providerType = this.clrType;
                        this.dbType = DbType.String;
                        return;
                    }
                case SybaseDbType.VarBinary:
                    {
                        this.clrType = typeof(byte[]);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Binary;
                        return;
                    }
                case SybaseDbType.VarChar:
                    {
                        this.clrType = typeof(string);
                        this.providerType = this.clrType;
                        this.dbType = DbType.AnsiString;
                        return;
                    }
                case SybaseDbType.UniText:
                    {
                        this.clrType = typeof(string);
                        this.providerType = typeof(TextReader);
                        this.isCharStream = true;
                        this.dbType = DbType.String;
                        return;
                    }
                case SybaseDbType.BigInt:
                    {
                        this.clrType = typeof(long);
                        this.providerType = this.clrType;
                        this.dbType = DbType.Int64;
                        return;
                    }
                // The unsigned types use a wider signed CLR type so their whole range fits: 65535,
                // the UInt16 maximum, fits in int, and the UInt32 and UInt64 maxima fit in
                // decimal.
                case SybaseDbType.UnsignedSmallInt:
                    {
                        this.clrType = typeof(int);
                        this.providerType = this.clrType;
                        this.dbType = DbType.UInt16;
                        return;
                    }
                case SybaseDbType.UnsignedInt:
                    {
                        this.clrType = typeof(decimal);
                        this.providerType = this.clrType;
                        this.dbType = DbType.UInt32;
                        return;
                    }
                case SybaseDbType.UnsignedBigInt:
                    {
                        this.clrType = typeof(decimal);
                        this.providerType = this.clrType;
                        this.dbType = DbType.UInt64;
                        return;
                    }
            }
        }
        /// <summary>
        /// Builds a non-implicit entry; every bySybaseType element is created through this
        /// overload.
        /// </summary>
        internal BindValue(SybaseDbType ba) : this(ba, false)
        {
        }
        /// <summary>
        /// Returns the shared NVarChar entry at position 12 of bySybaseType.
        /// </summary>
        internal static BindValue GetDefault()
        {
            return BindValue.bySybaseType[12];
        }
        /// <summary>
        /// Looks up by the DbType's integer value. Anything outside 0 to 25, such as
        /// DbType.DateTime2 (26) or an out-of-range cast integer, throws the factory's
        /// invalid-parameter-DbType exception.
        /// </summary>
        internal static BindValue FromDbType(DbType ba)
        {
            int bb = (int)ba;
            if (bb < 0 || bb >= BindValue.byDbType.Length)
            {
                throw ExceptionFactory.CreateInvalidParameterDbType();
            }
            return BindValue.byDbType[(int)ba];
        }
        /// <summary>
        /// Looks up by integer value, so it depends on bySybaseType's order matching the enum.
        /// Negative values and values of 31 or more throw the factory exception built with the
        /// message "SybaseDbType".
        /// </summary>
        internal static BindValue FromSybaseType(SybaseDbType ba)
        {
            int bb = (int)ba;
            if (bb < 0 || bb >= BindValue.bySybaseType.Length)
            {
                throw ExceptionFactory.CreateArgumentOutOfRangeWithMessage("SybaseDbType");
            }
            return BindValue.bySybaseType[bb];
        }
        /// <summary>
        /// Picks an entry from the value ba, or from ba itself when it is a Type. When bb is 0 the
        /// type is matched as a scalar by its TypeCode. Otherwise it is matched as an array type,
        /// whose element type decides the result. ba must not be null, since GetType is called on
        /// it. Any type without a match reaches the final throw.
        /// </summary>
        internal static BindValue FromClrValue(object ba, int bb)
        {
            Type bc;
            if (ba is Type)
            {
                bc = (Type)ba;
            }
            else
            {
                bc = ba.GetType();
            }
            // For an enum Type, GetTypeCode reports the underlying integer type, so an int-based
            // enum maps the same way as Int32.
            TypeCode bd = Type.GetTypeCode(bc);
            if (bb == 0)
            {
                switch (bd)
                {
                    case TypeCode.Boolean:
                        {
                            return BindValue.byDbType[3];
                        }
                    // A char maps to DbType.Int16's slot, the SmallInt entry, which is also the
                    // result for short.
                    case TypeCode.Char:
                        {
                            return BindValue.byDbType[10];
                        }
                    case TypeCode.SByte:
                        {
                            // DbType.SByte's slot also holds the SmallInt entry, so sbyte, short
                            // and char all bind as SmallInt.
                            return BindValue.byDbType[14];
                        }
                    case TypeCode.Byte:
                        {
                            // DbType.Byte's slot holds the TinyInt entry.
                            return BindValue.byDbType[2];
                        }
                    case TypeCode.Int16:
                        {
                            return BindValue.byDbType[10];
                        }
                    case TypeCode.UInt16:
                        {
                            // UInt16 gets the UnsignedSmallInt entry, whose CLR type is int.
                            return BindValue.byDbType[18];
                        }
                    case TypeCode.Int32:
                        {
                            return BindValue.byDbType[11];
                        }
                    case TypeCode.UInt32:
                        {
                            return BindValue.byDbType[19];
                        }
                    case TypeCode.Int64:
                        {
                            return BindValue.byDbType[12];
                        }
                    case TypeCode.UInt64:
                        {
                            return BindValue.byDbType[20];
                        }
                    case TypeCode.Single:
                        {
                            return BindValue.byDbType[15];
                        }
                    case TypeCode.Double:
                        {
                            return BindValue.byDbType[8];
                        }
                    case TypeCode.Decimal:
                        {
                            return BindValue.byDbType[7];
                        }
                    case TypeCode.DateTime:
                        {
                            return BindValue.byDbType[6];
                        }
                    // Strings get the implicit VarChar entry at DbType.AnsiString's slot, not the
                    // non-implicit VarChar from bySybaseType.
                    case TypeCode.String:
                        {
                            return BindValue.byDbType[0];
                        }
                    // Among other object types only these exact ones are recognised: char[] binds
                    // like a string, and Guid gets the VarBinary entry from DbType.Guid's slot.
                    case TypeCode.Object:
                        {
                            if (bc == typeof(char[]))
                            {
                                return BindValue.byDbType[0];
                            }
                            if (bc == typeof(byte[]))
                            {
                                return BindValue.byDbType[1];
                            }
                            if (bc == typeof(Guid))
                            {
                                return BindValue.byDbType[9];
                            }
                            // These tests use ba itself, not bc, so they match only when an
                            // instance was passed; any subclass instance such as a MemoryStream
                            // matches, while a Type such as typeof(Stream) falls through to the
                            // throw.
                            if (ba is TextReader)
                            {
                                return BindValue.bySybaseType[18];
                            }
                            if (ba is Stream)
                            {
                                return BindValue.bySybaseType[7];
                            }
                            // Unrecognised object types leave the switch here and reach the throw
                            // at the end.
                            break;
                        }
                }
            }
            else
            {
                // In array mode each element type picks the same slot as its scalar form, for
                // example int[] gives DbType.Int32's slot. Matching is by exact type equality, so
                // any other array type, including char[] and object[], throws.
                if (bc == typeof(string[]))
                {
                    // string[] gets the implicit VarChar at DbType.String's slot 16, a different
                    // object from the scalar string result at slot 0.
                    return BindValue.byDbType[16];
                }
                if (bc == typeof(sbyte[]))
                {
                    return BindValue.byDbType[14];
                }
                // Here byte[] means an array of byte values and maps to TinyInt, whereas in scalar
                // mode the same type maps to VarBinary. Arrays of binary values come as byte[][].
                if (bc == typeof(byte[]))
                {
                    return BindValue.byDbType[2];
                }
                if (bc == typeof(short[]))
                {
                    return BindValue.byDbType[10];
                }
                if (bc == typeof(ushort[]))
                {
                    return BindValue.byDbType[18];
                }
                if (bc == typeof(int[]))
                {
                    return BindValue.byDbType[11];
                }
                if (bc == typeof(uint[]))
                {
                    return BindValue.byDbType[19];
                }
                if (bc == typeof(long[]))
                {
                    return BindValue.byDbType[12];
                }
                if (bc == typeof(ulong[]))
                {
                    return BindValue.byDbType[20];
                }
                if (bc == typeof(decimal[]))
                {
                    return BindValue.byDbType[7];
                }
                if (bc == typeof(bool[]))
                {
                    return BindValue.byDbType[3];
                }
                if (bc == typeof(byte[][]))
                {
                    return BindValue.byDbType[1];
                }
                if (bc == typeof(DateTime[]))
                {
                    return BindValue.byDbType[6];
                }
                if (bc == typeof(float[]))
                {
                    return BindValue.byDbType[15];
                }
                if (bc == typeof(double[]))
                {
                    return BindValue.byDbType[8];
                }
            }
            // Reached for every type not matched above in either mode, including a DBNull value in
            // scalar mode, whose TypeCode has no case.
            throw ExceptionFactory.CreateArgument();
        }
    }
}
