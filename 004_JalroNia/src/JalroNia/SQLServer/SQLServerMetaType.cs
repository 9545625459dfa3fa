/*
 * Describes how each SQL Server column type maps to .NET. Each instance records a CLR value type,
 * an alternate type for streamed access, a DbType, and whether the value can be read as a stream
 * or text reader. A static constructor fills two lookup tables before any use. One table is
 * indexed by SQLServerDbType and holds a plain entry per server type. The other is indexed by
 * DbType; most of its slots share those same plain instances, while the string and binary slots
 * get separate instances flagged as generic. The static lookups resolve a parameter's meta type
 * from a DbType, a SQLServerDbType, or a value or Type, including array-bound values.
 */
using System;
using System.Data;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	/// <summary>
	/// Instances are built only in this class and are shared through the static tables, so they are
	/// never modified after construction.
	/// </summary>
	internal class SQLServerMetaType
	{
		internal const string footprint = "$Revision:   1.0  $";

		/// <summary>
		/// The switch fills the CLR type, the no-convert type and the DbType from the server type.
		/// The no-convert type equals the CLR type except for Image, which uses Stream, and Text or
		/// NText, which use TextReader.
		/// </summary>
		internal SQLServerMetaType(SQLServerDbType sqlserverDbType,
			bool				generic)
		{
			this.m_sqlserverDbType = sqlserverDbType;
			this.m_generic = generic;

			switch (sqlserverDbType)
			{
				// Binary, VarBinary, Timestamp and Image all convert to byte[] and DbType.Binary;
				// only Image also allows stream access.
				case SQLServerDbType.Binary:
					{
						m_convertToType = typeof(Byte[]);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Binary;
					}
					break;

				case SQLServerDbType.BigInt:
					{
						m_convertToType = typeof(Int64);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Int64;
					}
					break;

				case SQLServerDbType.Bit:
					{
						m_convertToType = typeof(Boolean);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Boolean;
					}
					break;

				case SQLServerDbType.Char:
					{
						m_convertToType = typeof(String);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.AnsiStringFixedLength;
					}
					break;

				// DateTime and SmallDateTime map alike, so the DbType alone cannot tell them
				// apart.
				case SQLServerDbType.DateTime:
					{
						m_convertToType = typeof(DateTime);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.DateTime;
					}
					break;

				case SQLServerDbType.Decimal:
					{
						m_convertToType = typeof(Decimal);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Decimal;
					}
					break;

				case SQLServerDbType.Float:
					{
						m_convertToType = typeof(Double);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Double;
					}
					break;

				// Image is the one type with SupportsStream set, so a caller can read it through a
				// Stream instead of materialising a byte array.
				case SQLServerDbType.Image:
					{
						m_convertToType = typeof(Byte[]);
						m_noConvertType = typeof(System.IO.Stream);
						m_dbType = DbType.Binary;
						m_supportsStream = true;
					}
					break;

				case SQLServerDbType.Int:
					{
						m_convertToType = typeof(Int32);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Int32;
					}
					break;

				// Money and SmallMoney both surface as decimal with DbType.Currency, while Decimal
				// and Numeric surface as decimal with DbType.Decimal.
				case SQLServerDbType.Money:
					{
						m_convertToType = typeof(Decimal);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Currency;
					}
					break;

				case SQLServerDbType.NChar:
					{
						m_convertToType = typeof(String);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.StringFixedLength;
					}
					break;

				case SQLServerDbType.Numeric:
					{
						m_convertToType = typeof(Decimal);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Decimal;
					}
					break;

				case SQLServerDbType.NVarChar:
					{
						m_convertToType = typeof(String);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.String;
					}
					break;

				case SQLServerDbType.Real:
					{
						m_convertToType = typeof(Single);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Single;
					}
					break;

				case SQLServerDbType.SmallDateTime:
					{
						m_convertToType = typeof(DateTime);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.DateTime;
					}
					break;

				case SQLServerDbType.SmallInt:
					{
						m_convertToType = typeof(Int16);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Int16;
					}
					break;

				case SQLServerDbType.SmallMoney:
					{
						m_convertToType = typeof(Decimal);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Currency;
					}
					break;

				// Text and NText share one block: both expose string values and a TextReader. Only
				// the DbType differs, AnsiString for Text and String for NText.
				case SQLServerDbType.Text:
				case SQLServerDbType.NText:
					{
						m_convertToType = typeof(String);
						m_noConvertType = typeof(System.IO.TextReader);
						m_supportsReader = true;

						if (sqlserverDbType == SQLServerDbType.Text)
							m_dbType = DbType.AnsiString;
						else
							m_dbType = DbType.String;
					}
					break;

				case SQLServerDbType.Timestamp:
					{
						m_convertToType = typeof(Byte[]);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Binary;
					}
					break;

				case SQLServerDbType.TinyInt:
					{
						m_convertToType = typeof(Byte);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Byte;
					}
					break;

				case SQLServerDbType.VarBinary:
					{
						m_convertToType = typeof(Byte[]);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Binary;
					}
					break;

				case SQLServerDbType.VarChar:
					{
						m_convertToType = typeof(String);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.AnsiString;
					}
					break;

				// Variant, which has no case at all, keeps the field defaults:
				// null types, false flags and the zero DbType value.
				case SQLServerDbType.UniqueIdentifier:
					{
						m_convertToType = typeof(Guid);
						m_noConvertType = m_convertToType;
						m_dbType = DbType.Guid;
					}
					break;
			}
		}

		/// <summary>
		/// Chains to the main constructor with generic false, which is how every entry in the
		/// SQLServerDbType table is built.
		/// </summary>
		internal SQLServerMetaType(SQLServerDbType sqlserverDbType)
			: this(sqlserverDbType, false)
		{
		}

		internal SQLServerDbType SQLServerDbType
		{
			get
			{
				return this.m_sqlserverDbType;
			}
		}

		internal DbType DbType
		{
			get
			{
				return this.m_dbType;
			}
		}

		/// <summary>
		/// BaseType returns the converted CLR type, for example Int64 for BigInt.
		/// </summary>
		internal Type BaseType
		{
			get
			{
				return this.m_convertToType;
			}
		}

		/// <summary>
		/// For most types this is the same as BaseType; it differs only for Image and Text/NText.
		/// </summary>
		internal Type NoConvertType
		{
			get
			{
				return this.m_noConvertType;
			}
		}

		internal bool SupportsReader
		{
			get
			{
				return this.m_supportsReader;
			}
		}

		internal bool SupportsStream
		{
			get
			{
				return this.m_supportsStream;
			}
		}

		/// <summary>
		/// True only for the instances created with an explicit true in the static constructor: the
		/// DbType slots for AnsiString, Binary, AnsiStringFixedLength, StringFixedLength and
		/// String.
		/// </summary>
		internal bool Generic
		{
			get
			{
				return this.m_generic;
			}
		}

		/// <summary>
		/// Returns the plain, non-generic NVarChar entry. This is a different instance from the
		/// generic one held in the DbType table for DbType.String.
		/// </summary>
		internal static SQLServerMetaType GetDefaultMetaType()
		{
			return s_sqlserverDbTypeMetaType[(int)SQLServerDbType.NVarChar];
		}

		/// <summary>
		/// Indexes the DbType table directly by the enum's integer value; any value below 0 or of
		/// 26 and above throws an invalid-parameter error instead of an index exception.
		/// </summary>
		internal static SQLServerMetaType GetMetaTypeForType(DbType dbType)
		{
			int index = (int)dbType;

			if (index < 0 || index >= s_dbTypeMetaType.Length)
				throw CEM.CreateInvalidParameterDbType();

			return s_dbTypeMetaType[index];
		}

		/// <summary>
		/// Bounds-checks against the 25-slot table and then returns the shared plain entry for that
		/// server type.
		/// </summary>
		internal static SQLServerMetaType GetMetaTypeForType(SQLServerDbType sqlserverDbType)
		{
			int sqlserverDbTypeAsInt = (int)sqlserverDbType;

			if (sqlserverDbTypeAsInt < 0 || sqlserverDbTypeAsInt >= s_sqlserverDbTypeMetaType.Length)
				throw CEM.CreateArgumentOutOfRangeWithMessage("sqlserverDbTypeAsInt");

			return s_sqlserverDbTypeMetaType[sqlserverDbTypeAsInt];
		}

		/// <summary>
		/// Resolves a meta type from a value, or from a Type passed as the value. The value must
		/// not be null, because GetType is called on it. A zero arrayBindCount classifies the value
		/// itself; any other count treats the type as an array of per-row values.
		/// </summary>
		internal static SQLServerMetaType GetMetaTypeForObject(object value, int arrayBindCount)
		{
			Type type = (value is Type) ? (Type)value : value.GetType();
			TypeCode objTypeCode = Type.GetTypeCode(type);

			if (arrayBindCount == 0)
			{
				switch(objTypeCode)
				{
					case TypeCode.Boolean:
						return s_dbTypeMetaType[(int)DbType.Boolean];
					// A char is mapped through the Int16 slot, so it resolves to the SmallInt
					// entry rather than any string type.
					case TypeCode.Char:
						return s_dbTypeMetaType[(int)DbType.Int16];
					case TypeCode.SByte:
						return s_dbTypeMetaType[(int)DbType.SByte];
					case TypeCode.Byte:
						return s_dbTypeMetaType[(int)DbType.Byte];
					case TypeCode.Int16:
						return s_dbTypeMetaType[(int)DbType.Int16];
					case TypeCode.UInt16:
						return s_dbTypeMetaType[(int)DbType.UInt16];
					case TypeCode.Int32:
						return s_dbTypeMetaType[(int)DbType.Int32];
					case TypeCode.UInt32:
						return s_dbTypeMetaType[(int)DbType.UInt32];
					case TypeCode.Int64:
						return s_dbTypeMetaType[(int)DbType.Int64];
					case TypeCode.UInt64:
						return s_dbTypeMetaType[(int)DbType.UInt64];
					case TypeCode.Single:
						return s_dbTypeMetaType[(int)DbType.Single];
					case TypeCode.Double:
						return s_dbTypeMetaType[(int)DbType.Double];
					case TypeCode.Decimal:
						return s_dbTypeMetaType[(int)DbType.Decimal];
					case TypeCode.DateTime:
						return s_dbTypeMetaType[(int)DbType.DateTime];
					// Plain strings map to the generic NVarChar entry, as the string[] branch
					// below does.
					case TypeCode.String:
						return s_dbTypeMetaType[(int)DbType.String];
					// Only the listed object types are recognised here; any other type breaks out
					// of the switch and reaches the throw at the end. The TextReader and Stream
					// tests check the value itself, so passing typeof(Stream) as a Type does not
					// match them and throws.
					case TypeCode.Object:
						if (type == typeof(char[]))
							return s_dbTypeMetaType[(int)DbType.AnsiString];
						else if (type == typeof(byte[]))
							return s_dbTypeMetaType[(int)DbType.Binary];
						else if (type == typeof(Guid))
							return s_dbTypeMetaType[(int)DbType.Guid];
						else if (value is System.IO.TextReader)
							return s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Text];
						else if (value is System.IO.Stream)
							return s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Image];
						else 
							break;
				}
			}
			else
			{
				// The same CLR array type can resolve differently by mode. byte[] with a zero
				// count is one binary value and gives the generic VarBinary entry. With a nonzero
				// count it is one byte per row and gives the TinyInt entry.
				if (type == typeof(string[]))
					return s_dbTypeMetaType[(int)DbType.String];
				else if (type == typeof(sbyte[]))
					return s_dbTypeMetaType[(int)DbType.SByte];
				else if (type == typeof(byte[]))
					return s_dbTypeMetaType[(int)DbType.Byte];
				else if (type == typeof(short[]))
					return s_dbTypeMetaType[(int)DbType.Int16];
				else if (type == typeof(ushort[]))
					return s_dbTypeMetaType[(int)DbType.UInt16];
				else if (type == typeof(int[]))
					return s_dbTypeMetaType[(int)DbType.Int32];
				else if (type == typeof(uint[]))
					return s_dbTypeMetaType[(int)DbType.UInt32];
				else if (type == typeof(long[]))
					return s_dbTypeMetaType[(int)DbType.Int64];
				else if (type == typeof(ulong[]))
					return s_dbTypeMetaType[(int)DbType.UInt64];
				else if (type == typeof(decimal[]))
					return s_dbTypeMetaType[(int)DbType.Decimal];
				else if (type == typeof(bool[]))
					return s_dbTypeMetaType[(int)DbType.Boolean];
				else if (type == typeof(byte[][]))
					return s_dbTypeMetaType[(int)DbType.Binary];
				else if (type == typeof(DateTime[]))
					return s_dbTypeMetaType[(int)DbType.DateTime];
				else if (type == typeof(float[]))
					return s_dbTypeMetaType[(int)DbType.Single];
				else if (type == typeof(double[]))
					return s_dbTypeMetaType[(int)DbType.Double];
			}

			// Reached for any type not matched above, in either the single-value or the array
			// branch.
			throw CEM.CreateArgument();
		}

		/// <summary>
		/// Static field initialisers run before this body, so both arrays already exist with all
		/// slots null when it starts filling them.
		/// </summary>
		static SQLServerMetaType()
		{
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.BigInt] =
				new SQLServerMetaType(SQLServerDbType.BigInt);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Binary] =
				new SQLServerMetaType(SQLServerDbType.Binary);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Bit] =
				new SQLServerMetaType(SQLServerDbType.Bit);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Char] =
				new SQLServerMetaType(SQLServerDbType.Char);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.DateTime] =
				new SQLServerMetaType(SQLServerDbType.DateTime);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Decimal] =
				new SQLServerMetaType(SQLServerDbType.Decimal);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Float] =
				new SQLServerMetaType(SQLServerDbType.Float);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Image] =
				new SQLServerMetaType(SQLServerDbType.Image);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Int] =
				new SQLServerMetaType(SQLServerDbType.Int);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Money] =
				new SQLServerMetaType(SQLServerDbType.Money);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.NChar] =
				new SQLServerMetaType(SQLServerDbType.NChar);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.NText] =
				new SQLServerMetaType(SQLServerDbType.NText);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Numeric] =
				new SQLServerMetaType(SQLServerDbType.Numeric);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.NVarChar] =
				new SQLServerMetaType(SQLServerDbType.NVarChar);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Real] =
				new SQLServerMetaType(SQLServerDbType.Real);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.SmallDateTime] =
				new SQLServerMetaType(SQLServerDbType.SmallDateTime);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.SmallInt] =
				new SQLServerMetaType(SQLServerDbType.SmallInt);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.SmallMoney] =
				new SQLServerMetaType(SQLServerDbType.SmallMoney);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Text] =
				new SQLServerMetaType(SQLServerDbType.Text);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Timestamp] =
				new SQLServerMetaType(SQLServerDbType.Timestamp);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.TinyInt] =
				new SQLServerMetaType(SQLServerDbType.TinyInt);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.UniqueIdentifier] =
				new SQLServerMetaType(SQLServerDbType.UniqueIdentifier);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.VarBinary] =
				new SQLServerMetaType(SQLServerDbType.VarBinary);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.VarChar] =
				new SQLServerMetaType(SQLServerDbType.VarChar);
			s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Variant] =
				new SQLServerMetaType(SQLServerDbType.Variant);

			// AnsiString, Binary and the three string DbTypes get their own generic instances. All
			// other DbType slots reuse the plain instance from the server-type table, so reference
			// comparisons between the tables hold only for those reused slots.
			s_dbTypeMetaType[(int)DbType.AnsiString] =
				new SQLServerMetaType(SQLServerDbType.VarChar, true);
			s_dbTypeMetaType[(int)DbType.Binary] =
				new SQLServerMetaType(SQLServerDbType.VarBinary, true);
			// DbType.Byte maps to TinyInt, which is why a byte[] in array binding resolves to
			// TinyInt.
			s_dbTypeMetaType[(int)DbType.Byte] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.TinyInt];
			s_dbTypeMetaType[(int)DbType.Boolean] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Bit];
			s_dbTypeMetaType[(int)DbType.Currency] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Money];
			s_dbTypeMetaType[(int)DbType.Date] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.DateTime];
			s_dbTypeMetaType[(int)DbType.DateTime] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.DateTime];
			s_dbTypeMetaType[(int)DbType.Decimal] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Decimal];
			s_dbTypeMetaType[(int)DbType.Double] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Float];
			s_dbTypeMetaType[(int)DbType.Guid] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.UniqueIdentifier];
			s_dbTypeMetaType[(int)DbType.Int16] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.SmallInt];
			s_dbTypeMetaType[(int)DbType.Int32] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Int];
			s_dbTypeMetaType[(int)DbType.Int64] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.BigInt];
			// DbType.Object maps to Image, so an untyped object parameter is treated as streamable
			// binary.
			s_dbTypeMetaType[(int)DbType.Object] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Image];
			// Signed and unsigned types are widened to a larger server type. For example, SByte
			// goes to SmallInt and UInt16 to Int, while UInt32, UInt64 and VarNumeric all go to
			// Decimal.
			s_dbTypeMetaType[(int)DbType.SByte] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.SmallInt];
			s_dbTypeMetaType[(int)DbType.Single] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Real];
			// Date, DateTime and Time all share the DateTime entry, so a Time value is carried as
			// a full date and time.
			s_dbTypeMetaType[(int)DbType.Time] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.DateTime];
			s_dbTypeMetaType[(int)DbType.UInt16] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Int];
			s_dbTypeMetaType[(int)DbType.UInt32] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Decimal];
			s_dbTypeMetaType[(int)DbType.UInt64] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Decimal];
			s_dbTypeMetaType[(int)DbType.VarNumeric] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.Decimal];
			s_dbTypeMetaType[(int)DbType.AnsiStringFixedLength] =
				new SQLServerMetaType(SQLServerDbType.Char, true);
			s_dbTypeMetaType[(int)DbType.StringFixedLength] =
				new SQLServerMetaType(SQLServerDbType.NChar, true);
			s_dbTypeMetaType[(int)DbType.String] =
				new SQLServerMetaType(SQLServerDbType.NVarChar, true);
			// DbType.Xml reuses the NText entry, so it resolves to a TextReader-capable string
			// type.
			s_dbTypeMetaType[(int)DbType.Xml] =
				s_sqlserverDbTypeMetaType[(int)SQLServerDbType.NText];
		}

		/// <summary>
		/// These sizes bound the two lookup tables. Any enum value at or past the count throws in
		/// the lookup methods, and a slot that nothing assigned stays null.
		/// </summary>
		private const int SQLSERVER_DB_TYPE_COUNT = 25;
		private const int DB_TYPE_COUNT = 26;

		/// <summary>
		/// Per-instance fields are assigned only in the constructor; types without a switch case
		/// keep their default values.
		/// </summary>
		private Type            m_convertToType;
		private DbType          m_dbType;
		private Type            m_noConvertType;
		private SQLServerDbType m_sqlserverDbType;
		private bool            m_supportsStream;
		private bool            m_supportsReader;
		private bool		    m_generic;

		/// <summary>
		/// Both tables are static and filled once by the static constructor; after that every
		/// lookup returns an element from one of them.
		/// </summary>
		private static SQLServerMetaType[] s_sqlserverDbTypeMetaType =
			new SQLServerMetaType[SQLSERVER_DB_TYPE_COUNT];
		private static SQLServerMetaType[] s_dbTypeMetaType =
			new SQLServerMetaType[DB_TYPE_COUNT];

	}
}
