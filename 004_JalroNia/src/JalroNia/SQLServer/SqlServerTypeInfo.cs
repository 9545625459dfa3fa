/*
 * Maps between the provider's SQLServerDbType, ADO.NET DbType and CLR types. Each
 * SqlServerTypeInfo carries a CLR value type, a transfer type, a DbType and stream/LOB flags, all
 * fixed by its constructor. A static constructor builds two lookup tables once: sqlTypes, indexed
 * by SQLServerDbType's integer value, and dbTypeMap, indexed by DbType's integer value, with most
 * dbTypeMap slots sharing sqlTypes instances. FromSqlDbType and FromDbType index these tables
 * after a range check, and DefaultString returns the plain NVarChar entry. FromValue picks an
 * entry from a value's runtime type or from a Type, with separate rules for arrays.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;

namespace JalroNia.SQLServer
{
	//
	// SqlServerTypeInfo
	//
	// Internal class to represent SQL types
	//
	internal class SqlServerTypeInfo
	{
		internal const String RevisionString = "$Revision:   1.2.4.0  $";

		// Contains a set of frequently-accessed SQLType values
		private const int     DbTypeCount = 26;
		/// <summary>
		/// Indexed by the integer value of SQLServerDbType: FromSqlDbType returns slot i for value
		/// i, so the order of the assignments in the static constructor is the lookup table itself.
		/// </summary>
		private static SqlServerTypeInfo[] sqlTypes;
		/// <summary>
		/// Sizes sqlTypes and bounds FromSqlDbType.
		/// </summary>
		private const int     SqlTypeCount = 29;
		/// <summary>
		/// Indexed by the integer value of System.Data.DbType, so slot 0 is AnsiString, 6 is
		/// DateTime, 16 is String and 25 is Xml.
		/// </summary>
		private static SqlServerTypeInfo[] dbTypeMap;

		private Type clrTypeValue;
		private DbType dbTypeValue;
		/// <summary>
		/// Equals clrTypeValue except for two groups: Image and VarBinaryMax use Stream, and Text,
		/// NText, VarCharMax, NVarCharMax and Xml use TextReader.
		/// </summary>
		private Type linkTypeValue;
		private SQLServerDbType sqlserverDbTypeValue;
		private Boolean isStreamValue;
		private Boolean isLOBValue;
		/// <summary>
		/// Set only through the two-argument constructor and exposed as hasTimeZone. Here it is
		/// true for sqlTypes[24] and for the dbTypeMap entries built for AnsiString, Binary,
		/// String, AnsiStringFixedLength and StringFixedLength.
		/// </summary>
		private Boolean longFlag;

		// Constructors for settings of each data type
		static SqlServerTypeInfo()
		{
			sqlTypes = new SqlServerTypeInfo[SqlTypeCount];

			sqlTypes[0]   = new SqlServerTypeInfo(SQLServerDbType.BigInt);
			sqlTypes[1]   = new SqlServerTypeInfo(SQLServerDbType.Binary);
			sqlTypes[2]   = new SqlServerTypeInfo(SQLServerDbType.Bit);
			sqlTypes[3]   = new SqlServerTypeInfo(SQLServerDbType.Char);
			sqlTypes[4]   = new SqlServerTypeInfo(SQLServerDbType.DateTime);
			sqlTypes[5]   = new SqlServerTypeInfo(SQLServerDbType.Decimal);
			sqlTypes[6]   = new SqlServerTypeInfo(SQLServerDbType.Float);
			sqlTypes[7]   = new SqlServerTypeInfo(SQLServerDbType.Image);
			sqlTypes[8]   = new SqlServerTypeInfo(SQLServerDbType.Int);
			sqlTypes[9]   = new SqlServerTypeInfo(SQLServerDbType.Money);
			sqlTypes[10]  = new SqlServerTypeInfo(SQLServerDbType.NChar);
			sqlTypes[11]  = new SqlServerTypeInfo(SQLServerDbType.NText);
			sqlTypes[12]  = new SqlServerTypeInfo(SQLServerDbType.Numeric);
			sqlTypes[13]  = new SqlServerTypeInfo(SQLServerDbType.NVarChar);
			sqlTypes[14]  = new SqlServerTypeInfo(SQLServerDbType.Real);
			sqlTypes[15]  = new SqlServerTypeInfo(SQLServerDbType.SmallDateTime);
			sqlTypes[16]  = new SqlServerTypeInfo(SQLServerDbType.SmallInt);
			sqlTypes[17]  = new SqlServerTypeInfo(SQLServerDbType.SmallMoney);
			sqlTypes[18]  = new SqlServerTypeInfo(SQLServerDbType.Text);
			sqlTypes[19]  = new SqlServerTypeInfo(SQLServerDbType.Timestamp);
			sqlTypes[20]  = new SqlServerTypeInfo(SQLServerDbType.TinyInt);
			sqlTypes[21]  = new SqlServerTypeInfo(SQLServerDbType.UniqueIdentifier);
			sqlTypes[22]  = new SqlServerTypeInfo(SQLServerDbType.VarBinary);
			sqlTypes[23]  = new SqlServerTypeInfo(SQLServerDbType.VarChar);
			// A second NVarChar entry that differs from slot 13 only by its long flag;
			// FromSqlDbType returns it for the integer value 24.
			sqlTypes[24]  = new SqlServerTypeInfo(SQLServerDbType.NVarChar, true);

			sqlTypes[25]  = new SqlServerTypeInfo(SQLServerDbType.VarCharMax);
			sqlTypes[26]  = new SqlServerTypeInfo(SQLServerDbType.NVarCharMax);
			sqlTypes[27]  = new SqlServerTypeInfo(SQLServerDbType.VarBinaryMax);
			sqlTypes[28]  = new SqlServerTypeInfo(SQLServerDbType.Xml);

			// Slots follow DbType's numbering. Slots that reuse a sqlTypes entry share the same
			// instance, which is harmless because fields are assigned only in the constructor.
			dbTypeMap = new SqlServerTypeInfo[DbTypeCount];

			// AnsiString and Binary get fresh VarChar and VarBinary entries with the long flag
			// instead of reusing sqlTypes[23] and sqlTypes[22].
			dbTypeMap[0]  = new SqlServerTypeInfo(SQLServerDbType.VarChar, true);
			dbTypeMap[1]  = new SqlServerTypeInfo(SQLServerDbType.VarBinary, true);
			// Byte maps to TinyInt, Boolean to Bit and Currency to Money; Date (5) and DateTime
			// (6) both map to DateTime.
			dbTypeMap[2]  = sqlTypes[20];
			dbTypeMap[3]  = sqlTypes[2];
			dbTypeMap[4]  = sqlTypes[9];
			dbTypeMap[5]  = sqlTypes[4];
			dbTypeMap[6]  = sqlTypes[4];
			dbTypeMap[7]  = sqlTypes[5];
			dbTypeMap[8]  = sqlTypes[6];
			dbTypeMap[9]  = sqlTypes[21];
			// Int16 and, at slot 14, SByte both map to SmallInt, which widens the signed byte.
			dbTypeMap[10] = sqlTypes[16];
			dbTypeMap[11] = sqlTypes[8];
			dbTypeMap[12] = sqlTypes[0];
			// Object (13) maps to Image.
			dbTypeMap[13] = sqlTypes[7];
			dbTypeMap[14] = sqlTypes[16];
			dbTypeMap[15] = sqlTypes[14];
			// String gets its own NVarChar entry with the long flag, unlike DefaultString, which
			// returns sqlTypes[13] without it.
			dbTypeMap[16] = new SqlServerTypeInfo(SQLServerDbType.NVarChar, true);
			// Time maps to DateTime. UInt16 widens to Int, while UInt32, UInt64 and VarNumeric all
			// map to Decimal.
			dbTypeMap[17] = sqlTypes[4];
			dbTypeMap[18] = sqlTypes[8];
			dbTypeMap[19] = sqlTypes[5];
			dbTypeMap[20] = sqlTypes[5];
			dbTypeMap[21] = sqlTypes[5];
			// The fixed-length string types get Char and NChar entries with the long flag.
			dbTypeMap[22] = new SqlServerTypeInfo(SQLServerDbType.Char, true);
			dbTypeMap[23] = new SqlServerTypeInfo(SQLServerDbType.NChar, true);

			// DbType has no member with value 24, so slot 24 stays null and FromDbType returns
			// null for it.
			dbTypeMap[25] = sqlTypes[28];
		}

		//
		// SQLType - constructor(sqlserverDbType, fLongFlag)
		//
		// Constructor that finetunes link stuff of specific data types
		//
		internal SqlServerTypeInfo(SQLServerDbType sqlserverDbType, Boolean fLongFlag)
		{
			sqlserverDbTypeValue   = sqlserverDbType;
			this.longFlag = fLongFlag;

			// Each case sets the CLR, transfer and DbType values. A SQLServerDbType with no case
			// leaves both types null, dbTypeValue at DbType's zero value AnsiString, and both
			// flags false.
			switch (sqlserverDbType)
			{
				case SQLServerDbType.Binary:
					clrTypeValue = typeof(byte[]);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.Binary;
					break;

				case SQLServerDbType.BigInt:
					clrTypeValue = typeof(System.Int64);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.Int64;
					break;

				case SQLServerDbType.Bit:
					clrTypeValue = typeof(System.Boolean);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.Boolean;
					break;

				case SQLServerDbType.Char:
					clrTypeValue = typeof(System.String);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.AnsiStringFixedLength;
					break;

				case SQLServerDbType.DateTime:
					clrTypeValue = typeof(DateTime);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.DateTime;
					break;

                case SQLServerDbType.Decimal:
					clrTypeValue = typeof(decimal);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.Decimal;
					break;

				case SQLServerDbType.Float:
					clrTypeValue = typeof(Double);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.Double;
					break;

				// Image and VarBinaryMax are the only stream entries: their values are byte[] but
				// transfer goes through a Stream.
				case SQLServerDbType.Image:
					clrTypeValue = typeof(byte[]);
					linkTypeValue = typeof(Stream);
					dbTypeValue = DbType.Binary;
					isStreamValue = true;
					break;

				case SQLServerDbType.Int:
					clrTypeValue = typeof(int);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.Int32;
					break;

				case SQLServerDbType.Money:
					clrTypeValue = typeof(Decimal);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.Currency;
					break;

				case SQLServerDbType.NChar:
					clrTypeValue = typeof(System.String);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.StringFixedLength;
					break;

				case SQLServerDbType.Numeric:
					clrTypeValue = typeof(Decimal);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.Decimal;
					break;

				case SQLServerDbType.NVarChar:
					clrTypeValue = typeof(System.String);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.String;
					break;

				case SQLServerDbType.Real:
					clrTypeValue = typeof(System.Single);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.Single;
					break;

				case SQLServerDbType.SmallDateTime:
					clrTypeValue = typeof(DateTime);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.DateTime;
					break;

				case SQLServerDbType.SmallInt:
					clrTypeValue = typeof(Int16);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.Int16;
					break;

				case SQLServerDbType.SmallMoney:
					clrTypeValue = typeof(decimal);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.Currency;
					break;

				// Text, NText, VarCharMax, NVarCharMax and Xml are the LOB entries, read through a
				// TextReader. Text and VarCharMax report AnsiString; the others report String.
				case SQLServerDbType.Text:
					clrTypeValue = typeof(System.String);
					linkTypeValue = typeof(TextReader);
					this.isLOBValue = true;
					dbTypeValue    = DbType.AnsiString;
					break;

				case SQLServerDbType.NText:
					clrTypeValue = typeof(System.String);
					linkTypeValue = typeof(TextReader);
					this.isLOBValue = true;
					dbTypeValue    = DbType.String;
					break;
					
				// Timestamp is carried as plain byte[] with DbType.Binary and no stream flag.
				case SQLServerDbType.Timestamp:
					clrTypeValue = typeof(byte[]);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.Binary;
					break;

				case SQLServerDbType.TinyInt:
					clrTypeValue  = typeof(Byte);
					linkTypeValue  = clrTypeValue;
					dbTypeValue  = DbType.Byte;
					break;

				case SQLServerDbType.VarBinary:
					clrTypeValue = typeof(byte[]);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.Binary;
					break;

				case SQLServerDbType.VarChar:
					clrTypeValue = typeof(System.String);
					linkTypeValue = clrTypeValue;
					dbTypeValue = DbType.AnsiString;
					break;

				case SQLServerDbType.NVarCharMax:
					clrTypeValue = typeof(System.String);
					linkTypeValue = typeof(TextReader);
					this.isLOBValue = true;
					dbTypeValue    = DbType.String;
					break;

				case SQLServerDbType.VarCharMax:
					clrTypeValue = typeof(System.String);
					linkTypeValue = typeof(TextReader);
					this.isLOBValue = true;
					dbTypeValue    = DbType.AnsiString;
					break;

				case SQLServerDbType.VarBinaryMax:
					clrTypeValue = typeof(byte[]);
					linkTypeValue = typeof(Stream);
					dbTypeValue = DbType.Binary;
					isStreamValue = true;
					break;

				case SQLServerDbType.Xml:
					clrTypeValue = typeof(System.String);
					linkTypeValue = typeof(TextReader);
					this.isLOBValue = true;
					dbTypeValue    = DbType.String;
					break;

				case SQLServerDbType.UniqueIdentifier:
					clrTypeValue = typeof(Guid);
					linkTypeValue = clrTypeValue;
					this.isLOBValue = false;
					dbTypeValue    = DbType.Guid;
					break;
			}
		}

		//
		// SQLType - constructor(sqlserverDbType)
		//
		// Default constructor that delegates to SQLType(SQLDbType, Boolean)
		//
		internal SqlServerTypeInfo(SQLServerDbType sqlserverDbType) : this(sqlserverDbType, false)
		{}

#pragma warning disable 109
		//
		// sqlserverDbType
		//
		// Returns SQLServerDbType
		//
		internal SQLServerDbType sqlserverDbType
		{
			get {return sqlserverDbTypeValue;}
		}
#pragma warning restore 109

#pragma warning disable 109
		//
		// dbType
		//
		// Returns DbType
		//
		internal DbType dbType
		{
			get {return dbTypeValue;}
		}
#pragma warning restore 109

#pragma warning disable 109
		//
		// clrType
		//
		// Returns CLR type for affected values
		//
		internal Type clrType
		{
			get {return clrTypeValue;}
		}
#pragma warning restore 109

#pragma warning disable 109
		//
		// linkType
		//
		// Returns CLR type for link transfer
		//
		internal Type linkType
		{
			get {return linkTypeValue;}
		}
#pragma warning restore 109

#pragma warning disable 109
		//
		// isLOB
		//
		// Returns whether the handling is LOB (transfer through a TextReader)
		//
		internal Boolean isLOB
		{
			get {return isLOBValue;}
		}
#pragma warning restore 109

#pragma warning disable 109
		//
		// isStream
		//
		// Returns whether binary values are transferred through a Stream
		//
		internal Boolean isStream
		{
			get {return isStreamValue;}
		}
#pragma warning restore 109

#pragma warning disable 109
		//
		// hasTimeZone
		//
		// Returns the long flag given at construction
		//
		internal Boolean hasTimeZone
		{
			get {return longFlag;}
		}
#pragma warning restore 109

		//
		// NVarChar
		//
		// Gives access to preloaded NVarChar SQLType
		//
		internal static SqlServerTypeInfo DefaultString()
		{
			// Returns the NVarChar entry without the long flag, so hasTimeZone is false, unlike
			// the entry FromDbType(DbType.String) returns.
			return sqlTypes[13];
		}

		//
		// SQLType.valueOf(int)
		//
		// Returns corresponding SQLType, given a DbType.
		//
		internal static SqlServerTypeInfo FromDbType(DbType t)
		{
			// For example, DbType.Int32 is 11 and returns the Int entry; any value below 0 or
			// above 25 is rejected before indexing.
			int i = (int) t;
			if (i < 0 || i >= DbTypeCount)
			{
				throw Ordering.Common.ExceptionFactory.CreateInvalidDbTypeException();
			}

			return dbTypeMap[i];
		}

		//
		// SQLType.valueOf(int)
		//
		// Returns corresponding SQLType, given a SQLServerDbType.
		//
		internal static SqlServerTypeInfo FromSqlDbType(SQLServerDbType sqlserverDbType)
		{
			// Indexes sqlTypes directly by the integer value, so 28 returns the Xml entry; values
			// outside 0 to 28 are rejected.
			int i = (int) sqlserverDbType;
			if (i < 0 || i >= SqlTypeCount)
			{
				throw Ordering.Common.ExceptionFactory.CreateArgumentOutOfRangeExceptionNamed("sqlserverDbTypeAsInt");
			}

			return sqlTypes[i];
		}

#pragma warning disable 108
		//
		// SQLType.valueOf(object, int)
		//
		// Returns corresponding SQLType, given an object and an array flag.
		//
		internal static SqlServerTypeInfo FromValue(object value, int fUseCLRDefaults)
		{
			Type valueType;

			// A Type argument is used as is, so callers can ask for a mapping without a value. A
			// null value is not a Type, so value.GetType() throws NullReferenceException.
			if (value is Type)
			{
				valueType = (Type) value;
			}
			else
			{
				valueType = value.GetType();
			}

			// Type.GetTypeCode reports an enum as its underlying integral type, so enum values map
			// like their base integer. DBNull and other unlisted codes fall through to the
			// ArgumentException at the end.
			TypeCode tc = Type.GetTypeCode(valueType);

			// Zero selects scalar mapping by type code. Any other value selects the array rules
			// below, where scalar types match nothing and end in ArgumentException.
			if (fUseCLRDefaults == 0)
			{
				switch (tc)
				{
					case TypeCode.Boolean:
						return dbTypeMap[3];
					// A char maps through DbType slot 10 to SmallInt, the same as Int16.
					case TypeCode.Char:
						return dbTypeMap[10];
					// SByte goes through slot 14 to SmallInt.
					case TypeCode.SByte:
						return dbTypeMap[14];
					case TypeCode.Byte:
						return dbTypeMap[2];
					case TypeCode.Int16:
						return dbTypeMap[10];
					// Unsigned types widen: ushort to Int through slot 18, and uint and ulong to
					// Decimal through slots 19 and 20.
					case TypeCode.UInt16:
						return dbTypeMap[18];
					case TypeCode.Int32:
						return dbTypeMap[11];
					case TypeCode.UInt32:
						return dbTypeMap[19];
					case TypeCode.Int64:
						return dbTypeMap[12];
					case TypeCode.UInt64:
						return dbTypeMap[20];
					case TypeCode.Single:
						return dbTypeMap[15];
					case TypeCode.Double:
						return dbTypeMap[8];
					case TypeCode.Decimal:
						return dbTypeMap[7];
					case TypeCode.DateTime:
						return dbTypeMap[6];
					case TypeCode.String:
						// A string returns the long-flag NVarChar entry from slot 16.
						return dbTypeMap[16];
					case TypeCode.Object:
						// char[] becomes the long-flag VarChar entry, byte[] the long-flag
						// VarBinary entry and Guid the UniqueIdentifier entry.
						if (valueType == typeof(char[]))
						{
							return dbTypeMap[0];
						}
						if (valueType == typeof(Byte[]))
						{
							return dbTypeMap[1];
						}
						if (valueType == typeof(Guid))
						{
							return dbTypeMap[9];
						}
						// These two tests check value rather than valueType, so they match only
						// real TextReader or Stream instances; passing typeof(Stream) reaches
						// them, fails both and throws. A TextReader maps to the NText entry and a
						// Stream to the Image entry.
						if (value is TextReader)
						{
							return sqlTypes[11];
						}
						if (value is Stream)
						{
							return sqlTypes[7];
						}
						// Any other class with the Object type code leaves the switch and throws.
						break;
				}
			}
			else
			{
				if (valueType == typeof(String[]))
				{
					// A string array maps to NVarChar with the long flag, as a single string
					// does.
					return dbTypeMap[16];
				}
				// Each array maps to the entry for its element type; for example, sbyte[] goes
				// through slot 14 to SmallInt.
				if (valueType == typeof(SByte[]))
				{
					return dbTypeMap[14];
				}
				// Unlike the scalar branch, byte[] here is treated as an array of bytes and maps
				// to TinyInt. byte[][] maps to the long-flag VarBinary entry instead.
				if (valueType == typeof(Byte[]))
				{
					return dbTypeMap[2];
				}
				if (valueType == typeof(Int16[]))
				{
					return dbTypeMap[10];
				}
				if (valueType == typeof(UInt16[]))
				{
					return dbTypeMap[18];
				}
				if (valueType == typeof(Int32[]))
				{
					return dbTypeMap[11];
				}
				if (valueType == typeof(UInt32[]))
				{
					return dbTypeMap[19];
				}
				if (valueType == typeof(Int64[]))
				{
					return dbTypeMap[12];
				}
				if (valueType == typeof(UInt64[]))
				{
					return dbTypeMap[20];
				}
				if (valueType == typeof(decimal[]))
				{
					return dbTypeMap[7];
				}
				if (valueType == typeof(Boolean[]))
				{
					return dbTypeMap[3];
				}
				if (valueType == typeof(Byte[][]))
				{
					return dbTypeMap[1];
				}
				if (valueType == typeof(DateTime[]))
				{
					return dbTypeMap[6];
				}
				if (valueType == typeof(float[]))
				{
					return dbTypeMap[15];
				}
				if (valueType == typeof(double[]))
				{
					return dbTypeMap[8];
				}
			}
			// Reached by any type neither branch matches, such as char[] or Guid[] with a non-zero
			// flag, or a plain int with a non-zero flag.
			throw Ordering.Common.ExceptionFactory.CreateArgumentException();
		}

#pragma warning restore 108
	}
}
