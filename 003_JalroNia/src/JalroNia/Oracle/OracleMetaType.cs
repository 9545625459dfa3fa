/*
 * Describes how each driver type maps to .NET types and to DbType, and picks such a mapping for a
 * parameter from an OracleDbType, a DbType or a CLR value. The static constructor builds two
 * arrays once: one indexed by OracleDbType value with one instance per type and slot 0 null, and
 * one indexed by DbType value whose slots either reuse an instance from the first array or hold a
 * new instance flagged Generic. Each instance's constructor derives its converted type, no-convert
 * type, DbType and stream or reader flags from its OracleDbType. The lookup methods hand out these
 * shared instances, which have no setters.
 */
using System;
using System.Data;
using System.IO;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	internal class OracleMetaType
	{
		// sizes for the global lists
		private const int c_dbTypeCount		= 26;	// size of array for mapping from DbType to MetaType
		private const int c_oracleDbTypeCount	= 28;	// size of array for mapping from OracleDbType to MetaType

		// members to store information about each basic type
		private Type		m_convertToType;
		/// <summary>
		/// For shared entries this comes from the OracleDbType, not from the slot: DbType.Boolean
		/// resolves to the Number entry, whose DbType is Decimal.
		/// </summary>
		private DbType		m_dbType;
		/// <summary>
		/// Differs from m_convertToType only for Blob (Stream), Clob and NClob (TextReader) and
		/// TimestampWithTZ (DateTime rather than string).
		/// </summary>
		private Type		m_noConvertType;
		private OracleDbType	m_oracleDbType;
		private bool		m_supportsStream;
		private bool		m_supportsReader;
		/// <summary>
		/// True only for entries created in the DbType table with new; entries reused from the
		/// OracleDbType table keep false, which is how the two kinds can be told apart.
		/// </summary>
		private bool		m_generic;

		// these two lists are the enumerated list of types - there will be one OracleMetaType for
		// every OracleDbType and one for each DbType that the user could set
		static private OracleMetaType[]	m_dbTypeMetaType;
		static private OracleMetaType[]	m_oracleDbTypeMetaType;

		// static constructor to initialize the arrays
		static OracleMetaType()
		{
			// OK, here is how this works:
			//
			// m_oracleDbTypeMetaType contains a single instance of each OracleMetaType - one for each
			// instance of OracleDbType.  That array is indexed by OracleDbType.  
			// m_dbTypeMetaType is similarly an array of possibilities for each unique metatype possible
			// for a Parameter set by DbType.  Because some instances of OracleDbType do not map to DbType,
			// this list is a subset of the full list.  Because more than one OracleDbType can map down
			// to a single DbType, some entries in this array are copies of entries in the OracleDbType
			// array.

			// initialize the OracleDbType list
			m_oracleDbTypeMetaType = new OracleMetaType [c_oracleDbTypeCount];

			m_oracleDbTypeMetaType[0]	= null;	// this one is always Null
			m_oracleDbTypeMetaType[1]	= new OracleMetaType (OracleDbType.Bfile);
			m_oracleDbTypeMetaType[2]	= new OracleMetaType (OracleDbType.Blob);
			m_oracleDbTypeMetaType[3]	= new OracleMetaType (OracleDbType.Byte);
			m_oracleDbTypeMetaType[4]	= new OracleMetaType (OracleDbType.Char);
			m_oracleDbTypeMetaType[5]	= new OracleMetaType (OracleDbType.Clob);
			m_oracleDbTypeMetaType[6]	= new OracleMetaType (OracleDbType.Date);
			m_oracleDbTypeMetaType[7]	= new OracleMetaType (OracleDbType.Double);
			m_oracleDbTypeMetaType[8]	= new OracleMetaType (OracleDbType.Float);
			m_oracleDbTypeMetaType[9]	= new OracleMetaType (OracleDbType.Int16);
			m_oracleDbTypeMetaType[10]	= new OracleMetaType (OracleDbType.Int32);
			m_oracleDbTypeMetaType[11]	= new OracleMetaType (OracleDbType.Int64);
			m_oracleDbTypeMetaType[12]	= new OracleMetaType (OracleDbType.Long);
			m_oracleDbTypeMetaType[13]	= new OracleMetaType (OracleDbType.LongRaw);
			m_oracleDbTypeMetaType[14]	= new OracleMetaType (OracleDbType.NChar);
			m_oracleDbTypeMetaType[15]	= new OracleMetaType (OracleDbType.NClob);
			m_oracleDbTypeMetaType[16]	= new OracleMetaType (OracleDbType.Number);
			m_oracleDbTypeMetaType[17]	= new OracleMetaType (OracleDbType.NVarChar);
			m_oracleDbTypeMetaType[18]	= new OracleMetaType (OracleDbType.SByte);
			m_oracleDbTypeMetaType[19]	= new OracleMetaType (OracleDbType.Raw);
			m_oracleDbTypeMetaType[20]	= new OracleMetaType (OracleDbType.RowId);
			m_oracleDbTypeMetaType[21]	= new OracleMetaType (OracleDbType.Timestamp);
			m_oracleDbTypeMetaType[22]	= new OracleMetaType (OracleDbType.TimestampLocal);
			m_oracleDbTypeMetaType[23]	= new OracleMetaType (OracleDbType.TimestampWithTZ);
			m_oracleDbTypeMetaType[24]	= new OracleMetaType (OracleDbType.UInt16);
			m_oracleDbTypeMetaType[25]	= new OracleMetaType (OracleDbType.UInt32);
			m_oracleDbTypeMetaType[26]	= new OracleMetaType (OracleDbType.UInt64);
			m_oracleDbTypeMetaType[27]	= new OracleMetaType (OracleDbType.VarChar);
		
			// now initialize the DbType list
			m_dbTypeMetaType = new OracleMetaType[c_dbTypeCount];

			// Slot index equals the DbType value; AnsiString gets its own generic VarChar
			// instance, separate from the non-generic VarChar entry at OracleDbType index 27.
			m_dbTypeMetaType[0]		= new OracleMetaType (OracleDbType.VarChar, true);	// AnsiString
			m_dbTypeMetaType[1]		= new OracleMetaType (OracleDbType.Raw, true);		// Binary
			// Reused slots return the very same object as the OracleDbType table, e.g.
			// DbType.Int32 (11) yields the Int32 entry stored at index 10, with Generic false.
			m_dbTypeMetaType[2]		= m_oracleDbTypeMetaType[3];						// Byte
			m_dbTypeMetaType[3]		= m_oracleDbTypeMetaType[16];						// Boolean - treat as number
			m_dbTypeMetaType[4]		= m_oracleDbTypeMetaType[16];						// Currency - treat as number
			m_dbTypeMetaType[5]		= new OracleMetaType (OracleDbType.Date, true);		// Date
			m_dbTypeMetaType[6]		= new OracleMetaType (OracleDbType.Timestamp, true);// DateTime
			m_dbTypeMetaType[7]		= m_oracleDbTypeMetaType[16];						// Decimal
			m_dbTypeMetaType[8]		= new OracleMetaType (OracleDbType.Double, true);	// Double
			m_dbTypeMetaType[9]		= new OracleMetaType (OracleDbType.Raw, true);		// Guid
			m_dbTypeMetaType[10]	= m_oracleDbTypeMetaType[9];						// Int16
			m_dbTypeMetaType[11]	= m_oracleDbTypeMetaType[10];						// Int32
			m_dbTypeMetaType[12]	= m_oracleDbTypeMetaType[11];						// Int64
			m_dbTypeMetaType[13]	= new OracleMetaType (OracleDbType.Blob, true);		// Object
			m_dbTypeMetaType[14]	= m_oracleDbTypeMetaType[18];						// SByte
			m_dbTypeMetaType[15]	= m_oracleDbTypeMetaType[8];						// Single - treat as float
			m_dbTypeMetaType[16]	= new OracleMetaType (OracleDbType.NVarChar, true);	// String
			m_dbTypeMetaType[17]	= new OracleMetaType (OracleDbType.Date, true);		// Time
			m_dbTypeMetaType[18]	= m_oracleDbTypeMetaType[24];						// UInt16
			m_dbTypeMetaType[19]	= m_oracleDbTypeMetaType[25];						// UInt32
			m_dbTypeMetaType[20]	= m_oracleDbTypeMetaType[26];						// UInt64
			m_dbTypeMetaType[21]	= m_oracleDbTypeMetaType[16];						// VarNumeric - treat as number value
			m_dbTypeMetaType[22]	= m_oracleDbTypeMetaType[4];						// AnsiStringFixedLength - treat as char
			m_dbTypeMetaType[23]	= m_oracleDbTypeMetaType[14];						// StringFixedLength - treat as nchar
			// DbType has no member with value 24; 25 is DbType.Xml, which therefore maps to a
			// generic Clob. DbType values of 26 and above lie past this array and are rejected by
			// GetMetaTypeForType.
			m_dbTypeMetaType[24]	= new OracleMetaType (OracleDbType.Blob, true);
			m_dbTypeMetaType[25]	= new OracleMetaType (OracleDbType.Clob, true);
		}

		// constructors
		internal OracleMetaType (OracleDbType oracleDbType, bool generic)
		{
			// set up the fields
			m_oracleDbType		= oracleDbType;
			m_generic			= generic;

			// set up attribute data based on OracleDbType
			switch (oracleDbType) {
				// Each case fills BaseType, NoConvertType and DbType; an OracleDbType with no case
				// leaves both types null, DbType at its zero value AnsiString and both flags
				// false.
				case OracleDbType.Bfile:
					m_convertToType		= typeof (byte[]);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.Binary;
					break;
				case OracleDbType.Blob:
					m_convertToType		= typeof (byte[]);
					m_noConvertType		= typeof (Stream);
					m_dbType			= DbType.Binary;
					// Blob is the only case that sets SupportsStream, matching its Stream
					// no-convert type.
					m_supportsStream	= true;
					break;
				case OracleDbType.Byte:
					m_convertToType		= typeof (byte);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.Byte;
					break;
				case OracleDbType.Char:
					m_convertToType		= typeof (string);
					m_noConvertType 	= m_convertToType;
					m_dbType			= DbType.AnsiStringFixedLength;
					break;
				case OracleDbType.Clob:
					m_convertToType		= typeof (string);
					m_noConvertType		= typeof (TextReader);
					m_dbType			= DbType.AnsiString;
					// Clob and NClob are the only cases that set SupportsReader, matching their
					// TextReader no-convert type.
					m_supportsReader	= true;
					break;
				case OracleDbType.Date:
					m_convertToType		= typeof (DateTime);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.DateTime;
					break;
				case OracleDbType.Double:
					m_convertToType		= typeof (double);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.Double;
					break;
				case OracleDbType.Float:
					m_convertToType		= typeof (float);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.Single;
					break;
				case OracleDbType.Int16:
					m_convertToType		= typeof (Int16);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.Int16;
					break;
				case OracleDbType.Int32:
					m_convertToType		= typeof (Int32);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.Int32;
					break;
				case OracleDbType.Int64:
					m_convertToType		= typeof (Int64);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.Int64;
					break;
				case OracleDbType.Long:
					m_convertToType		= typeof (string);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.AnsiString;
					break;
				case OracleDbType.LongRaw:
					m_convertToType		= typeof (byte[]);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.Binary;
					break;
				case OracleDbType.NChar:
					m_convertToType		= typeof (string);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.StringFixedLength;
					break;
				case OracleDbType.NClob:
					m_convertToType		= typeof (string);
					m_noConvertType		= typeof (TextReader);
					m_dbType			= DbType.String;
					m_supportsReader	= true;
					break;
				case OracleDbType.Number:
					m_convertToType		= typeof (System.Decimal);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.Decimal;
					break;
				case OracleDbType.NVarChar:
					m_convertToType		= typeof (string);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.String;
					break;
				case OracleDbType.Raw:
					m_convertToType		= typeof (byte[]);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.Binary;
					break;
				case OracleDbType.RowId:
					m_convertToType		= typeof (string);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.String;
					break;
				case OracleDbType.SByte:
					m_convertToType		= typeof (sbyte);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.SByte;
					break;
				case OracleDbType.Timestamp:
					m_convertToType		= typeof (DateTime);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.DateTime;
					break;
				case OracleDbType.TimestampLocal:
					m_convertToType		= typeof (DateTime);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.DateTime;
					break;
				case OracleDbType.TimestampWithTZ:
					// TimestampWithTZ converts to string and reports DbType.String, while its
					// no-convert type is DateTime.
					m_convertToType		= typeof (string);
					m_noConvertType		= typeof (DateTime);
					m_dbType			= DbType.String;
					break;
				case OracleDbType.UInt16:
					m_convertToType		= typeof (UInt16);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.UInt16;
					break;
				case OracleDbType.UInt32:
					m_convertToType		= typeof (UInt32);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.UInt32;
					break;
				case OracleDbType.UInt64:
					m_convertToType		= typeof (UInt64);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.UInt64;
					break;
				case OracleDbType.VarChar:
					m_convertToType		= typeof (string);
					m_noConvertType		= m_convertToType;
					m_dbType			= DbType.AnsiString;
					break;
			}
		}

		// this constructor assumes that non-generic is implied
		internal OracleMetaType (OracleDbType oracleDbType) : this (oracleDbType, false)
		{
		}

		// public accessors (the class itself has all internal accessibility
		internal OracleDbType OracleDbType
		{
			get { return m_oracleDbType; }
		}

		internal DbType DbType
		{
			get { return m_dbType; }
		}

		internal Type BaseType
		{
			get { return m_convertToType; }
		}

		internal Type NoConvertType
		{
			get { return m_noConvertType; }
		}

		internal bool SupportsReader
		{
			get { return m_supportsReader; }
		}

		internal bool SupportsStream
		{
			get { return m_supportsStream; }
		}

		internal bool Generic
		{
			get { return m_generic; }
		}
		#region Static methods for returning specific metatypes

		internal static OracleMetaType GetDefaultMetaType()
		{
			// The non-generic NVarChar entry, so Generic is false and DbType is String.
			return m_oracleDbTypeMetaType[(int)OracleDbType.NVarChar];
		}

		internal static OracleMetaType GetMetaTypeForType (DbType dbType)
		{
			int dbTypeInt = (int)dbType;
			// Only bounds are checked: 0 through 25 return an entry, anything else throws the
			// exception from CEM.CreateInvalidParameterDbType.
			if(dbTypeInt < 0 || dbTypeInt >= m_dbTypeMetaType.Length ) 
				throw CEM.CreateInvalidParameterDbType();
			return m_dbTypeMetaType[(int)dbType];
		}

		internal static OracleMetaType GetMetaTypeForType (OracleDbType oracleDbType)
		{
			int dbTypeInt = (int)oracleDbType;
			// Starts at 1 because slot 0 is null; values outside 1 through 27 throw via
			// OEM.BadDataType.
			if(dbTypeInt < 1 || dbTypeInt >= m_oracleDbTypeMetaType.Length )
				throw OEM.BadDataType();
			return m_oracleDbTypeMetaType[(int)dbTypeInt];
		}

		/// <summary>
		/// value may be a Type or an instance whose runtime type is used; it must not be null,
		/// because GetType is called on it. An arrayBindCount of 0 selects the scalar mapping, any
		/// other value the array mapping.
		/// </summary>
		internal static OracleMetaType GetMetaTypeForObject (object value, int arrayBindCount)
		{
			Type	t;
			
			if(value is Type)
			{
				t = (Type)value;
			}
			else
			{
				t = value.GetType();
			}

			TypeCode	typeCode = Type.GetTypeCode (t);

			// if not array bind
			if (arrayBindCount == 0) 
			{
                switch (typeCode)
				{
				case TypeCode.Boolean:
					return m_dbTypeMetaType[(int)DbType.Boolean];
				case TypeCode.Char:
					// A char maps to the Int16 entry, not to a string entry.
					return m_dbTypeMetaType[(int)DbType.Int16];
				case TypeCode.SByte:
					return m_dbTypeMetaType[(int)DbType.SByte];
				case TypeCode.Byte:
					return m_dbTypeMetaType[(int)DbType.Byte];
				case TypeCode.Int16:
					return m_dbTypeMetaType[(int)DbType.Int16];
				case TypeCode.UInt16:
					return m_dbTypeMetaType[(int)DbType.UInt16];
				case TypeCode.Int32:
					return m_dbTypeMetaType[(int)DbType.Int32];
				case TypeCode.UInt32:
					return m_dbTypeMetaType[(int)DbType.UInt32];
				case TypeCode.Int64:
					return m_dbTypeMetaType[(int)DbType.Int64];
				case TypeCode.UInt64:
					return m_dbTypeMetaType[(int)DbType.UInt64];
				case TypeCode.Single:
					return m_dbTypeMetaType[(int)DbType.Single];
				case TypeCode.Double:
					return m_dbTypeMetaType[(int)DbType.Double];
				case TypeCode.Decimal:
					// Decimal goes through the Currency slot, which reuses the Number entry, so
					// the reported DbType is Decimal.
					return m_dbTypeMetaType[(int)DbType.Currency];
				case TypeCode.DateTime:
					return m_dbTypeMetaType[(int)DbType.DateTime];
				case TypeCode.String:
					// A scalar string picks the generic VarChar (AnsiString) entry, while a
					// string[] in array mode picks the generic NVarChar (String) entry.
					return m_dbTypeMetaType[(int)DbType.AnsiString];
				case TypeCode.Object:
					if (t == typeof (char[]))
					{
						return m_dbTypeMetaType[(int)DbType.AnsiString];
					}
					if (t == typeof (byte[]))
					{
						return m_dbTypeMetaType[(int)DbType.Binary];
					}
					// Guid has TypeCode.Object, so it is recognized only here and maps to the
					// generic Raw entry.
					if (t == typeof (Guid))
					{
						return m_dbTypeMetaType[(int)DbType.Guid];
					}
					// These tests use value, not t, so passing typeof(Stream) or
					// typeof(TextReader) as a Type matches nothing and reaches the throw; an
					// actual reader or stream instance, subclasses included, yields the
					// non-generic Clob or Blob entry.
					if (value is TextReader)
					{
						return m_oracleDbTypeMetaType[(int)OracleDbType.Clob];
					}
					if (value is Stream)
					{
						return m_oracleDbTypeMetaType[(int)OracleDbType.Blob];
					}
                    // Unmatched Object types, and type codes with no case such as DBNull, leave
                    // the switch and reach the throw.
                    break;
				}
			}
			else  // array bind
			{
				// Array types are compared exactly: arrayBindCount 3 with new int[] {1, 2, 3}
				// returns the Int32 entry. Here byte[] means one Byte per row and byte[][] gives
				// Binary rows; unlisted arrays such as char[] or object[] throw.
				if (t == typeof (string[]))			// DbType.String
				{
					return m_dbTypeMetaType[(int)DbType.String];  
				}
				if (t == typeof (sbyte[]))			// DbType.SByte
				{
					return m_dbTypeMetaType[(int)DbType.SByte]; 
				}
				if (t == typeof (byte[]))			// DbType.Byte
				{
					return m_dbTypeMetaType[(int)DbType.Byte]; 
				}
				if (t == typeof (short[]))			// DbType.Int16
				{
					return m_dbTypeMetaType[(int)DbType.Int16]; 
				}
				if (t == typeof (ushort[]))			// DbType.UInt16
				{
					return m_dbTypeMetaType[(int)DbType.UInt16]; 
				}
				if (t == typeof (int[]))			// DbType.Int32
				{
					return m_dbTypeMetaType[(int)DbType.Int32]; 
				}
				if (t == typeof (uint[]))			// DbType.UInt32
				{
					return m_dbTypeMetaType[(int)DbType.UInt32]; 
				}
				if (t == typeof (long[]))			// DbType.Int64
				{
					return m_dbTypeMetaType[(int)DbType.Int64]; 
				}
				if (t == typeof (ulong[]))			// DbType.UInt64
				{
					return m_dbTypeMetaType[(int)DbType.UInt64]; 
				}
				if (t == typeof (decimal[]))		// DbType.Currency
				{
					return m_dbTypeMetaType[(int)DbType.Currency]; 
				}
				if (t == typeof (bool[]))			// DbType.Boolean
				{
					return m_dbTypeMetaType[(int)DbType.Boolean]; 
				}
				if (t == typeof (byte[][]))			// DbType.Binary
				{
					return m_dbTypeMetaType[(int)DbType.Binary]; 
				}
				if (t == typeof (DateTime[]))		// DbType.DateTime
				{
					return m_dbTypeMetaType[(int)DbType.DateTime]; 
				}
				if (t == typeof (float[]))			// DbType.Single
				{
					return m_dbTypeMetaType[(int)DbType.Single]; 
				}
				if (t == typeof (double[]))			// DbType.Double
				{
					return m_dbTypeMetaType[(int)DbType.Double]; 
				}
			}

			// fell through the list of supported types without finding a match
			throw CEM.CreateArgument();		// throw unsupported type exception
		}
		#endregion
    }
}
