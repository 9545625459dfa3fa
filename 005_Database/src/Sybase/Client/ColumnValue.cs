/*
 * Decodes one result column of a TDS stream: its format metadata and then, row by row, its value.
 * ReadFormat lets the inherited TdsTypeInfo parse the format, and SelectType then maps the wire
 * type code, declared length and Flags to one shared ColumnType decoder, which it stores in
 * Descriptor. For each row, that decoder's Read pulls the value's bytes from the TdsReader into
 * this ColumnValue. It sets isNull where the format has a null marker and fills the primitive
 * union, strValue, the inherited valueHolder, or the inherited descriptor buffer for text and
 * image. Getters and schema properties then ask Descriptor, so ReadFormat must run before any row
 * is read or queried.
 */
using System;
using System.Data;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;


using Database.Common;
using JalroNia.Sybase.TdsSecurity;

namespace Sybase.Client
{
	/// <summary>
	/// Holds a column's format plus the value of the row last decoded into it; each Read overwrites
	/// the previous row's value. DataType, Length, Flags, UserType, Precision, Scale, offsetValue,
	/// ParameterName, valueHolder and descriptor are not declared here and come from TdsTypeInfo.
	/// </summary>
	internal sealed class ColumnValue : TdsTypeInfo
	{	
		internal const string RevisionTag = "$Revision:   1.18.1.0  $";

		/// <summary>
		/// Copy of the base ColumnName taken at the end of ReadFormat; ColumnName returns this
		/// copy, not the base value.
		/// </summary>
		private	string						name;
		/// <summary>
		/// The catalog, schema and table fields are written only by SetBaseNames and stay null
		/// until it runs.
		/// </summary>
		private	string						catalog;
		private	string						schema;
		private	string						table;

		/// <summary>
		/// True when the last decoded row held a null. Only the decoders that read a length or
		/// marker byte write it; the fixed-width decoders (for example TinyIntType, IntType,
		/// DateTimeType) leave it as it was.
		/// </summary>
		private	bool						isNull;

		/// <summary>
		/// Shared decoder chosen by SelectType; null until ReadFormat succeeds. Each ColumnType is
		/// a single static instance used by every column of that type, so all per-row state lives
		/// in this ColumnValue, not in the decoder.
		/// </summary>
		internal ColumnType					Descriptor;

		/// <summary>
		/// Overlapping storage for all fixed-size values; only the member written by the current
		/// decoder's Read is meaningful.
		/// </summary>
		private	ValueUnion					primitive;

		/// <summary>
		/// Text of the current row for the StringType decoders; TextType and UniTextType keep their
		/// text in the descriptor buffer instead.
		/// </summary>
		private	string						strValue;

		/// <summary>
		/// Descriptor stays null here; ReadFormat must be called before Read, GetValue or any
		/// property that goes through Descriptor.
		/// </summary>
		internal ColumnValue(TdsConnection connection) : base(connection)
		{
		}

		/// <summary>
		/// Reads the column's format and picks the decoder for its wire type: the length picks the
		/// width of the nullable types, and the user type tells nchar, nvarchar, sysname, unichar,
		/// univarchar and timestamp from the plain types that carry them.
		/// </summary>
		internal new void ReadFormat(TdsReader reader, short format)
		{
			// The base parse has to come first because SelectType below reads DataType, Length and
			// Flags, which it fills.
			base.ReadFormat(reader, format);
			name = base.ColumnName;
			// Flags is what arrives in SelectType's userType parameter, so the string and binary
			// splits there test Flags values.
			Descriptor = SelectType(DataType, Length, Flags);
		}

		/// <summary>
		/// Stores the three source names reported for the column; BaseCatalogName, BaseSchemaName
		/// and BaseTableName return them unchanged.
		/// </summary>
		protected override void SetBaseNames(string catalog, string schema, string table)
		{
			this.catalog = catalog;
			this.schema = schema;
			this.table = table;
		}

		/// <summary>
		/// Pure mapping with no state: fixed-width codes give a non-nullable decoder, the codes for
		/// nullable integers, floats, money and datetimes choose the width from length, and the
		/// char, varchar, long, binary and 225 codes use userType to pick a subtype.
		/// </summary>
		private static ColumnType SelectType(int dataType, int length, int userType)
		{
			switch(dataType)
			{
				case 48:	return TinyIntType.TinyIntTypeInstance;
				case 52:	return SmallIntType.SmallIntTypeInstance;
				case 56:	return IntType.IntTypeInstance;
				case 191:	return BigIntType.BigIntTypeInstance;
				// Example: code 38 with length 2 gives NullableSmallIntType; a length of 8, or any
				// length other than 1, 2 or 4, gives NullableBigIntType.
				case 38:
					switch(length)
					{
						case 1:	return NullableTinyIntType.NullableTinyIntTypeInstance;
						case 2:	return NullableSmallIntType.NullableSmallIntTypeInstance;
						case 4:	return NullableIntType.NullableIntTypeInstance;
						default:	return NullableBigIntType.NullableBigIntTypeInstance;
					}
				case 65:	return UnsignedSmallIntType.UnsignedSmallIntTypeInstance;
				case 66:	return UnsignedIntType.UnsignedIntTypeInstance;
				case 67:	return UnsignedBigIntType.UnsignedBigIntTypeInstance;
				// Unlike code 38 there is no one-byte case: length 2 gives the unsigned smallint
				// decoder, 4 the unsigned int, and any other length, including 1, the unsigned
				// bigint decoder.
				case 68:
					switch(length)
					{
						case 2:	return NullableUnsignedSmallIntType.NullableUnsignedSmallIntTypeInstance;
						case 4:	return NullableUnsignedIntType.NullableUnsignedIntTypeInstance;
						default:	return NullableUnsignedBigIntType.NullableUnsignedBigIntTypeInstance;
					}
				case 50:	return BitType.BitTypeInstance;
				case 59:	return RealType.RealTypeInstance;
				case 62:	return FloatType.FloatTypeInstance;
				// For codes 109, 110 and 111 a length of 4 picks the small form (real, smallmoney,
				// smalldatetime); every other length picks the 8-byte form.
				case 109:	return length == 4 ? NullableRealType.NullableRealTypeInstance : NullableFloatType.NullableFloatTypeInstance;
				case 60:	return MoneyType.MoneyTypeInstance;
				case 122:	return SmallMoneyType.SmallMoneyTypeInstance;
				case 110:	return length == 4 ? NullableSmallMoneyType.NullableSmallMoneyTypeInstance : NullableMoneyType.NullableMoneyTypeInstance;
				case 61:	return DateTimeType.DateTimeTypeInstance;
				case 58:	return SmallDateTimeType.SmallDateTimeTypeInstance;
				case 111:	return length == 4 ? NullableSmallDateTimeType.NullableSmallDateTimeTypeInstance : NullableDateTimeType.NullableDateTimeTypeInstance;
				case 49:	return DateType.DateTypeInstance;
				case 123:	return NullableDateType.NullableDateTypeInstance;
				case 51:	return TimeType.TimeTypeInstance;
				case 147:	return NullableTimeType.NullableTimeTypeInstance;
				case 106:	return DecimalType.DecimalTypeInstance;
				case 108:	return NumericType.NumericTypeInstance;
				// Code 47 becomes nchar only when userType is 24; every other value gives the
				// padded fixed char decoder.
				case 47:
					if(userType == 24)	return NCharType.NCharTypeInstance;
					return FixedCharType.FixedCharTypeInstance;
				// Code 39 is checked for 25 (nvarchar) before 18 (sysname); any other value is
				// plain varchar.
				case 39:
					if(userType == 25)	return NVarCharType.NVarCharTypeInstance;
					if(userType == 18)	return SysNameType.SysNameTypeInstance;
					return VarCharType.VarCharTypeInstance;
				// Code 175 carries both fixed and variable long char data; userType 1 selects the
				// padded fixed form.
				case 175:
					if(userType == 1)	return FixedCharLongType.FixedCharLongTypeInstance;
					return VarCharLongType.VarCharLongTypeInstance;
				// Both binary codes, 45 and 37, become the timestamp decoder when userType is 80;
				// TimestampType reads like fixed binary and zero-fills to the declared length.
				case 45:
					if(userType == 80)	return TimestampType.TimestampTypeInstance;
					return BinaryType.BinaryTypeInstance;
				case 37:
					if(userType == 80)	return TimestampType.TimestampTypeInstance;
					return VarBinaryType.VarBinaryTypeInstance;
				// Code 225 carries four subtypes told apart by userType: 34 unichar, 35
				// univarchar, 3 fixed binary, anything else variable binary; all of them read a
				// four-byte length.
				case 225:
					if(userType == 34)	return UniCharType.UniCharTypeInstance;
					if(userType == 35)	return UniVarCharType.UniVarCharTypeInstance;
					if(userType == 3)	return BinaryLongType.BinaryLongTypeInstance;
					return VarBinaryLongType.VarBinaryLongTypeInstance;
				case 35:	return TextType.TextTypeInstance;
				case 174:	return UniTextType.UniTextTypeInstance;
				case 34:	return ImageType.ImageTypeInstance;
				default:
					// An unmapped code throws before the assignment in ReadFormat, so Descriptor
					// keeps whatever value it had before.
					throw ExceptionFactory.CreateInvalidCast();
			}
		}

		/// <summary>
		/// Drops the text or image value the row held.
		/// </summary>
		internal void Close()
		{
			// Releases the references to the inherited descriptor buffer (not the Descriptor
			// decoder) and strValue; isNull, the primitive union and valueHolder keep their
			// contents, so IsDBNull still reports the last row.
			descriptor = null;
			strValue = null;
		}

		internal string						ColumnName
		{
			get { return name; }
		}

		internal string						BaseCatalogName
		{
			get { return catalog; }
		}

		internal string						BaseSchemaName
		{
			get { return schema; }
		}

		internal string						BaseColumnName
		{
			// Returns the inherited ParameterName, not the name field copied in ReadFormat.
			get { return ParameterName; }
		}

		internal string						BaseTableName
		{
			get { return table;	}
		}

		internal string						DataTypeName
		{
			// Throws a NullReferenceException if read before ReadFormat has set Descriptor; the
			// same holds for every property that goes through Descriptor.
			get { return Descriptor.TypeName; }
		}

		internal int						ColumnSize
		{
			get
			{
				// Size -1 means the width comes from the format, and -2 means the format length is
				// halved. Example: an nchar column (Size -2) with Length 20 reports 10; a varchar
				// (Size -1) with Length 20 reports 20; int reports its fixed 4.
				int	size = Descriptor.Size;
				if(size == -1) {
					size = Length;
				}
				else if(size == -2) {
					size = Length / 2;
				}
				return size;
			}
		}

		internal byte						NumericPrecision
		{
			get
			{
				// 255 is the marker set by the decimal and numeric decoders, which take their
				// precision from the column format instead; every other type reports its fixed
				// value, such as 10 for int.
				byte	prec = Descriptor.Precision;
				if(prec == 255) {
					prec = (byte)Precision;
				}
				return prec;
			}
		}

		internal short						NumericScale
		{
			get
			{
				// -1 is the marker used by decimal and numeric, which report the format's Scale;
				// types that never set Scale report 0, and money reports 4.
				short	nsc = Descriptor.Scale;
				if(nsc == -1) {
					nsc = (short)Scale;
				}
				return nsc;
			}
		}

		internal System.Type				FieldType
		{
			get { return Descriptor.ClrType; }
		}

		internal bool						IsAutoIncrement
		{
			// Bit 64 of UserType drives IsAutoIncrement, IsIdentity and part of IsKey, so those
			// three change together.
			get { return ((UserType & 64) != 0); }
		}

		internal bool						IsKey
		{
			get
			{
				// True if any one of three bits is set: 64 or 2 in UserType, or 8 in the inherited
				// offsetValue.
				return( ((UserType & 64) != 0) || 
						((UserType & 2) != 0) || 
						((offsetValue & 8) != 0) );
			}
		}

		internal bool						AllowDBNull
		{
			// Reads bit 32 of UserType; it does not consult the nullable decoder chosen by
			// SelectType.
			get { return ((UserType & 32) != 0); }
		}

		internal bool						HasDescription
		{
			get { return (DescriptionValue != null && DescriptionValue.Length > 0); }
		}

		internal bool						IsExpression
		{
			// IsExpression and IsReadOnly test the same bit, 4 of offsetValue, so they always
			// agree.
			get { return ((offsetValue & 4) != 0); }
		}

		internal bool						IsIdentity
		{
			get { return ((UserType & 64) != 0); }
		}

		internal bool						IsTimestamp
		{
			// Tests DataType 37 with Flags 80, the same pair SelectType uses to choose
			// TimestampType for the variable binary code.
			get { return (DataType == 37 && Flags == 80); }
		}

		internal bool						IsHidden
		{
			get
			{
				// True when bit 1 of UserType or bit 16 of offsetValue is set.
				return( ((UserType & 1) != 0) || 
						((offsetValue & 16) != 0) );
			}
		}

		internal bool						IsLong
		{
			get
			{
				// Decided by the raw wire code, not by Descriptor.Kind: codes 175 and 225 count as
				// long here although their decoders are string or binary kinds, while GetChars and
				// GetBytes branch on Kind.
				return( DataType == 34 || DataType == 35 || DataType == 174 ||
						DataType == 225 || DataType == 175 || DataType == 36 );
			}
		}

		internal bool						IsReadOnly
		{
			get { return ((offsetValue & 4) != 0); }
		}

		internal SybaseDbType				SybaseDbType
		{
			// The server-side type comes from the decoder, so a 225 unichar column reports UniChar
			// even though its wire code is shared with binary data.
			get { return this.Descriptor.ServerType; }
		}

		internal object GetValue()
		{
			// Boxed value; nullable decoders return DBNull.Value for a null row instead of
			// throwing.
			return this.Descriptor.GetValue(this);
		}

		internal string GetStringValue()
		{
			return this.Descriptor.GetString(this);
		}

		internal bool IsDBNull
		{
			// Reflects the last Read that wrote isNull; see the note on the field for decoders
			// that do not write it.
			get { return isNull; }
		}

		internal long GetChars(long fieldOffset, char[] buffer,int bufferOffset, int length)
		{
			// Text and image values are served by the inherited descriptor buffer, which keeps its
			// own contents; every other kind is converted to a string and copied by
			// SimBasicGetChars.
			if(ValueKind.Lob == Descriptor.Kind)
				return descriptor.GetChars((int)fieldOffset, buffer, bufferOffset, length);
			else
				return SimBasicGetChars(fieldOffset, buffer, bufferOffset, length);
		}

		/// <summary>
		/// Builds a new char array from the whole value on each call, so reading a long value in
		/// chunks repeats that work for every chunk. A null row or a non-string column fails at the
		/// cast with an InvalidCastException.
		/// </summary>
		private long SimBasicGetChars(long fieldOffset, char[] buffer,int bufferOffset, int length)
		{
			char [] value;
			string svalue = (string)this.GetValue();

			value = svalue.ToCharArray();

			// A null buffer asks only for the total length, which is returned without copying.
			if(buffer == null)
				return value.Length;

			// An offset equal to the length is allowed and copies nothing; only an offset past the
			// end throws.
			if(fieldOffset > value.Length)
				throw ExceptionFactory.CreateBadFieldOffset();

			// Clamps the copy to what is left. Example: value "hello", fieldOffset 2, length 10
			// gives 5 - 2 = 3, so "llo" is copied and 3 is returned.
			if((value.Length - fieldOffset) < length)
				length = value.Length - (int)fieldOffset;
			Array.Copy(value, (int)fieldOffset, buffer, bufferOffset, length);
			return length;
		}

		internal long GetBytes(long fieldOffset,byte[] buffer,int bufferOffset,int length)
		{
			// Same split as GetChars: text and image go through the descriptor buffer, every other
			// kind through SimBasicGetBytes.
			if(ValueKind.Lob == Descriptor.Kind)
				return descriptor.GetBytes((int)fieldOffset, buffer, bufferOffset, length);
			else
				return SimBasicGetBytes(fieldOffset, buffer, bufferOffset, length);
		}

		/// <summary>
		/// Works on the byte array from GetValue, so it applies to binary, varbinary and timestamp
		/// columns; a null row (DBNull) or a non-binary value fails the cast with an
		/// InvalidCastException.
		/// </summary>
		private long SimBasicGetBytes(long fieldOffset,byte[] buffer,int bufferOffset,int length)
		{
			byte[]	svalue = null;

			svalue = (byte[])this.GetValue();

			if(buffer == null)
				return svalue.Length;

			if(fieldOffset > svalue.Length)
				throw ExceptionFactory.CreateBadFieldOffset();

			if((svalue.Length - fieldOffset) < length)
				length = svalue.Length - (int)fieldOffset;
			Array.Copy(svalue, (int)fieldOffset, buffer, bufferOffset, length);
			return length;
		}

		/// <summary>
		/// The typed getters share one pattern: a null row throws; a matching Kind reads the union
		/// directly without boxing; otherwise GetValue is unboxed, which needs the exact boxed
		/// type. So GetDecimal works for money, smallmoney, decimal and numeric, but throws
		/// InvalidCastException for an int column.
		/// </summary>
		internal decimal GetDecimal()
		{
			if(isNull)
				throw ExceptionFactory.CreateInvalidCast();
			if(ValueKind.Decimal == Descriptor.Kind)
				return primitive.DecimalValue;
			else
				return (decimal)Descriptor.GetValue(this);
		}

		internal double GetDouble()
		{
			if(isNull)
				throw ExceptionFactory.CreateInvalidCast();
			// A real column has Kind Single and its boxed float cannot be unboxed as double, so
			// GetDouble on real throws; callers must use GetFloat.
			if(ValueKind.Double == Descriptor.Kind)
				return primitive.DoubleValue;
			else
				return (double)Descriptor.GetValue(this);
		}

		internal float GetFloat()
		{
			if(isNull)
				throw ExceptionFactory.CreateInvalidCast();
			if(ValueKind.Single == Descriptor.Kind)
				return primitive.SingleValue;
			else
				return (float)Descriptor.GetValue(this);
		}

		internal long GetInt64()
		{
			if(isNull)
				throw ExceptionFactory.CreateInvalidCast();
			// Only bigint takes the direct path; unsigned bigint boxes a ulong, which the unboxing
			// cast rejects.
			if(ValueKind.Int64 == Descriptor.Kind)
				return primitive.Int64Value;
			else
				return (long)Descriptor.GetValue(this);
		}

		internal int GetInt32()
		{
			if(isNull)
				throw ExceptionFactory.CreateInvalidCast();
			// Example: on a smallint column GetValue returns a boxed short, and unboxing it as int
			// throws InvalidCastException rather than widening.
			if(ValueKind.Int32 == Descriptor.Kind)
				return primitive.Int32Value;
			else
				return (int)Descriptor.GetValue(this);
		}

		internal short GetInt16()
		{
			if(isNull)
				throw ExceptionFactory.CreateInvalidCast();
			if(ValueKind.Int16 == Descriptor.Kind)
				return primitive.Int16Value;
			else
				return (short)Descriptor.GetValue(this);
		}

		internal bool GetBoolean()
		{
			if(isNull)
				throw ExceptionFactory.CreateInvalidCast();
			if(ValueKind.Boolean == Descriptor.Kind)
				return primitive.BoolValue;
			else
				return (bool)Descriptor.GetValue(this);
		}

		internal DateTime GetDateTime()
		{
			if(isNull)
				throw ExceptionFactory.CreateInvalidCast();
			// Date, time, smalldatetime and datetime decoders all have Kind DateTime, so all four
			// take the direct path.
			if(ValueKind.DateTime == Descriptor.Kind)
				return primitive.DateTimeValue;
			else
				return (DateTime)Descriptor.GetValue(this);
		}

		internal byte GetByte()
		{
			if(isNull)
				throw ExceptionFactory.CreateInvalidCast();
			if(ValueKind.Byte == Descriptor.Kind)
				return primitive.ByteValue;
			else
				return (byte)Descriptor.GetValue(this);
		}

		/// <summary>
		/// Guards the binary decoders that allocate from the declared length: a negative length or
		/// one larger than Length throws. Example: Length 8 accepts 1 to 8, and 9 throws.
		/// VarBinaryType does not call it.
		/// </summary>
		private static void CheckDataLength(ColumnValue dataColumn, int len)
		{
			if(len < 0 || len > dataColumn.Length)
				throw new InvalidOperationException("Column data length exceeds the declared column length.");
		}

		//* InnerClass
		internal abstract class ColumnType
		{
			/// <summary>
			/// Server type reported through SybaseDbType.
			/// </summary>
			internal	SybaseDbType	ServerType;
			/// <summary>
			/// CLR type reported through FieldType.
			/// </summary>
			internal	System.Type		ClrType;

			/// <summary>
			/// Column width: a positive value is fixed, -1 takes Length and -2 takes Length / 2, as
			/// resolved in ColumnSize.
			/// </summary>
			internal	int			    Size;
			/// <summary>
			/// 255 defers to the column's format precision.
			/// </summary>
			internal	byte			Precision;
			/// <summary>
			/// -1 defers to the column's format scale.
			/// </summary>
			internal	short			Scale;

			/// <summary>
			/// Chooses the direct union read in the typed getters and the buffer path in GetChars
			/// and GetBytes.
			/// </summary>
			internal	ValueKind		Kind;

			internal	string			TypeName = String.Empty;

			/// <summary>
			/// Returns the current row's value boxed, or DBNull.Value where the decoder tracks
			/// nulls.
			/// </summary>
			internal	abstract object	GetValue(ColumnValue dataColumn);

			/// <summary>
			/// Must consume exactly the bytes of this column's value for the current row, because
			/// the next read continues from wherever this one leaves the reader.
			/// </summary>
			internal	abstract void	Read(ColumnValue dataColumn, TdsReader tdsInBuffer);

			/// <summary>
			/// Default text form built from GetValue; string, date and time decoders override it
			/// with their own formats.
			/// </summary>
			internal virtual string GetString(ColumnValue dataColumn)
			{
				string result;
				object value = GetValue(dataColumn);
				System.Type type = value.GetType();

				if(type == typeof(string))
				{
					result = (string)value;
				}
				else if(type == typeof(byte[]))
				{
					byte[]	bytes = (byte[])value;
					// Binary values become "0x" followed by the text that the conversion utility
					// produces for all bytes.
					result = "0x" + MiviTra.Utility.UtilDataConversions.bytesToString(bytes, bytes.Length);
				}
				else if(type == typeof(System.DBNull))
				{
					// A null row throws here rather than returning an empty string.
					throw ExceptionFactory.CreateInvalidCast();
				}
				else
				{
					// Numbers go through ToString() with no format or culture, so the current
					// culture decides the decimal separator, for example for money or float.
					result = value.ToString();
				}

				return result;
			}

			protected				ColumnType()
			{
			}
		}

		//* InnerClass
		internal class BitType : ColumnType
		{
			/// <summary>
			/// bit is not nullable here: Read reads no marker byte, and GetValue never returns
			/// DBNull.
			/// </summary>
			private BitType()
			{
				this.Kind		= ValueKind.Boolean;

				this.ServerType	= SybaseDbType.Bit;
				this.ClrType	= typeof(System.Boolean);
				this.TypeName	= "bit";
				this.Size		= 1;
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.BoolValue;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// Any non-zero byte, including negative values read as signed, gives true; only 0
				// gives false.
				dataColumn.primitive.BoolValue = tdsInBuffer.ReadSByte() == 0 ? false : true;
			}

			internal static ColumnType BitTypeInstance = new BitType();
		}

		//* InnerClass
		internal abstract class StringType : ColumnType
		{
			/// <summary>
			/// A one-byte length (0 for a null) and the text in the reader's character set.
			/// </summary>
			protected static void ReadShortString(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// The one-byte length caps a value at 255 bytes of encoded text.
				int len = tdsInBuffer.ReadByteDirect();
				if(len == 0)
				{
					dataColumn.isNull = true;
					return;
				}
				dataColumn.isNull	= false;
				dataColumn.strValue = tdsInBuffer.ReadString(len);
			}

			protected					StringType()
			{
				this.Kind = ValueKind.String;

				// Size -1 makes ColumnSize report the format length; the nchar, nvarchar, unichar
				// and univarchar decoders override it with -2.
				this.Size	= -1;
				this.ClrType	= typeof(System.String);
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				// A null row yields DBNull.Value here, while GetString below throws for the same
				// row.
				return dataColumn.strValue;
			}

			internal override string GetString(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					throw ExceptionFactory.CreateInvalidCast();
				return dataColumn.strValue;
			}
		}

		//* InnerClass
		internal sealed class FixedCharType : StringType
		{
			/// <summary>
			/// Fixed char values come back padded with spaces to the declared width.
			/// </summary>
			private FixedCharType()
			{
				this.ServerType	= SybaseDbType.Char;
				this.TypeName	= "char";
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				int len = tdsInBuffer.ReadByteDirect();
				if(len == 0) 
				{
					dataColumn.isNull = true;
					return;
				}
				
				dataColumn.isNull	= false;
				String strValue		= tdsInBuffer.ReadString(len);
				// Padding is needed only when fewer bytes arrived than the declared Length.
				if(len < dataColumn.Length)
				{
					// Missing bytes are converted to spaces by dividing by the reader's
					// bytes-per-space. Example: Length 10, len 6 adds 4 spaces with one-byte
					// spaces, or 2 with two-byte spaces.
					strValue = strValue.PadRight(strValue.Length + (dataColumn.Length - len) / tdsInBuffer.spaceByteCount, ' ');
				}
				dataColumn.strValue = strValue;
			}

			internal static ColumnType FixedCharTypeInstance = new FixedCharType();
		}

		//* InnerClass
		internal sealed class FixedCharLongType : StringType
		{
			private FixedCharLongType()
			{
				this.ServerType	= SybaseDbType.Char;
				this.TypeName	= "char";
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// Same as FixedCharType but with a four-byte length, so values longer than 255
				// bytes fit; a zero length still means null.
				int		len = tdsInBuffer.ReadInt32();
				if(len == 0) {
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				string strValue		= tdsInBuffer.ReadString(len);
				if(len < dataColumn.Length)
				{
					strValue = strValue.PadRight(strValue.Length + (dataColumn.Length - len) / tdsInBuffer.spaceByteCount, ' ');
				}
				dataColumn.strValue	= strValue;
			}

			internal static ColumnType FixedCharLongTypeInstance = new FixedCharLongType();
		}

		//* InnerClass
		internal sealed class NCharType : StringType
		{
			private NCharType()
			{
				this.ServerType	= SybaseDbType.NChar;
				this.TypeName	= "nchar";
				// Size -2 halves Length in ColumnSize, while the bytes themselves are decoded like
				// any short string.
				this.Size		= -2;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				ReadShortString(dataColumn, tdsInBuffer);
			}

			internal static ColumnType NCharTypeInstance = new NCharType();
		}

		//* InnerClass
		internal sealed class VarCharType : StringType
		{
			private VarCharType()
			{
				this.ServerType	= SybaseDbType.VarChar;
				this.TypeName	= "varchar";
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// Unlike the fixed char decoders, no padding is added: the string has exactly the
				// bytes received.
				int len = tdsInBuffer.ReadByteDirect();
				if(len == 0) 
				{
					dataColumn.isNull = true;
					return;
				}
				
				dataColumn.isNull	= false;
				dataColumn.strValue = tdsInBuffer.ReadString(len);
			}

			internal static ColumnType VarCharTypeInstance = new VarCharType();
		}

		//* InnerClass
		internal sealed class VarCharLongType : StringType
		{
			private VarCharLongType()
			{
				this.ServerType	= SybaseDbType.VarChar;
				this.TypeName	= "varchar";
			}
            internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// Four-byte length form of varchar, used for the 175 code; zero means null.
				int len	= tdsInBuffer.ReadInt32();
				if(len == 0) 
				{
					dataColumn.isNull = true;
					return;
				}
				dataColumn.isNull	= false;
				dataColumn.strValue = tdsInBuffer.ReadString(len);
			}

			internal static ColumnType VarCharLongTypeInstance = new VarCharLongType();
		}

		//* InnerClass
		internal sealed class NVarCharType : StringType
		{
			private NVarCharType()
			{
				this.ServerType	= SybaseDbType.NVarChar;
				this.TypeName	= "nvarchar";
				// Also reports a halved ColumnSize through Size -2.
				this.Size		= -2;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				ReadShortString(dataColumn, tdsInBuffer);
			}
			
			internal static ColumnType NVarCharTypeInstance = new NVarCharType();
		}

		//* InnerClass
		internal sealed class SysNameType : StringType
		{
			private SysNameType()
			{
				this.ServerType	= SybaseDbType.SysName;
				// sysname keeps Size -1, so ColumnSize reports the full format length.
				this.TypeName	= "sysname";
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				ReadShortString(dataColumn, tdsInBuffer);
			}

			internal static ColumnType SysNameTypeInstance = new SysNameType();
		}

		//* InnerClass
		internal sealed class UniCharType : StringType
		{
			private UniCharType()
			{
				this.ServerType	= SybaseDbType.UniChar;
				this.TypeName	= "unichar";
				this.Size		= -2;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				int		len;

				// The 225 code carries a four-byte length; the other path reads one length byte.
				if(dataColumn.DataType == 225)
					len = tdsInBuffer.ReadInt32();
				else
					len = tdsInBuffer.ReadByteDirect();
				
				if(len == 0) {
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				// The bytes are decoded by ReadBigEndianString, unlike the char types, which use
				// ReadString.
				string strValue		=	tdsInBuffer.ReadBigEndianString(len);
				// Pads to half the declared byte length, counting two bytes per character.
				// Example: Length 20 pads a 7-character value to 10 characters.
				int	newValue		=	dataColumn.Length / 2;
				if(strValue.Length < newValue)
					strValue			=	strValue.PadRight(newValue, ' ');
				dataColumn.strValue	=	strValue;
			}

			internal static ColumnType UniCharTypeInstance = new UniCharType();
		}

		//* InnerClass
		internal sealed class UniVarCharType : StringType
		{
			private UniVarCharType()
			{
				this.ServerType	= SybaseDbType.UniVarChar;
				this.TypeName	= "univarchar";
				this.Size		= -2;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				int	len;
				// Same length handling as UniCharType, without padding.
				if(dataColumn.DataType == 225)
					len = tdsInBuffer.ReadInt32();
				else
					len = tdsInBuffer.ReadByteDirect();
					
				if(len == 0) 
				{
					dataColumn.isNull = true;
					return;
				}
				
				dataColumn.isNull	= false;
				dataColumn.strValue	= tdsInBuffer.ReadBigEndianString(len);
			}

			internal static ColumnType UniVarCharTypeInstance = new UniVarCharType();
		}

		//* InnerClass
		internal abstract class BinaryBaseType : ColumnType
		{
			/// <summary>
			/// The value is returned as the stored array in the inherited valueHolder field, not as
			/// a copy.
			/// </summary>
			protected					BinaryBaseType()
			{
				this.Kind		= ValueKind.ByteArray;
				this.Size		= -1;
				this.ClrType	= typeof(System.Byte[]);
			}

			internal override object	GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.valueHolder;
			}
		}

		//* InnerClass
		internal abstract class FixedBinaryBaseType : BinaryBaseType
		{
			protected					FixedBinaryBaseType()
			{
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// One length byte; zero means null.
				int	len = tdsInBuffer.ReadByteDirect();
				if(len == 0) {
					dataColumn.isNull = true;
					return;
				}
				CheckDataLength(dataColumn, len);
				dataColumn.isNull	= false;
				// The array has the declared Length, not the received length, so a short value is
				// followed by zero bytes. Example: Length 8 and len 5 yield 5 data bytes then 3
				// zeros.
				byte[] binValue		= new byte[dataColumn.Length];
				tdsInBuffer.ReadBytes(binValue, 0, len);
				dataColumn.valueHolder	= binValue;
			}
		}

		//* InnerClass
		internal sealed class BinaryType : FixedBinaryBaseType
		{
			private BinaryType()
			{
				this.ServerType	= SybaseDbType.Binary;
				this.TypeName	= "binary";
			}

			internal static ColumnType BinaryTypeInstance = new BinaryType();
		}

		//* InnerClass
		internal sealed class TimestampType : FixedBinaryBaseType
		{
			private TimestampType()
			{
				this.ServerType	= SybaseDbType.Timestamp;
				this.TypeName	= "timestamp";
			}

			internal static ColumnType TimestampTypeInstance = new TimestampType();
		}

		//* InnerClass
		internal sealed class VarBinaryType : BinaryBaseType
		{
			private VarBinaryType()
			{
				this.ServerType	= SybaseDbType.VarBinary;
				this.TypeName	= "varbinary";
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// No CheckDataLength here; the array is sized to exactly the received length.
				int len = tdsInBuffer.ReadByteDirect();
				if(len == 0) {
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				byte[] binValue		= new byte[len];
				tdsInBuffer.ReadBytes(binValue, 0, len);
				dataColumn.valueHolder	= binValue;
			}

			internal static ColumnType VarBinaryTypeInstance = new VarBinaryType();
		}

		//* InnerClass
		internal sealed class BinaryLongType : BinaryBaseType
		{
			private BinaryLongType()
			{
				this.ServerType	= SybaseDbType.Binary;
				this.TypeName	= "binary";
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// Four-byte length, then, like the fixed binary decoders, a length check and a
				// zero-filled array of the declared Length.
				int	len = tdsInBuffer.ReadInt32();
				if(len == 0) {
					dataColumn.isNull = true;
					return;
				}
				CheckDataLength(dataColumn, len);
				dataColumn.isNull	= false;
				byte[] binValue		= new byte[dataColumn.Length];
				tdsInBuffer.ReadBytes(binValue, 0, len);
				dataColumn.valueHolder	= binValue;
			}

			internal static ColumnType BinaryLongTypeInstance = new BinaryLongType();
		}

		//* InnerClass
		internal sealed class VarBinaryLongType : BinaryBaseType
		{
			private VarBinaryLongType()
			{
				this.ServerType	= SybaseDbType.VarBinary;
				this.TypeName	= "varbinary";
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// Four-byte length with the length check, but the array holds only the bytes
				// received.
				int len = tdsInBuffer.ReadInt32();
				if(len == 0) {
					dataColumn.isNull = true;
					return;
				}
				CheckDataLength(dataColumn, len);
				dataColumn.isNull	= false;
				byte[] binValue		= new byte[len];
				tdsInBuffer.ReadBytes(binValue, 0, len);
				dataColumn.valueHolder	= binValue;
			}

			internal static ColumnType VarBinaryLongTypeInstance = new VarBinaryLongType();
		}

		//* InnerClass
		internal abstract class TinyIntBaseType : ColumnType
		{
			/// <summary>
			/// Shared settings for both tinyint decoders; the subclasses differ only in null
			/// handling.
			/// </summary>
			protected						TinyIntBaseType()
			{
				this.Kind		= ValueKind.Byte;
				ServerType		= SybaseDbType.TinyInt;
				this.ClrType	= typeof(System.Byte);
				this.TypeName	= "tinyint";
				this.Precision	= 3;
				this.Size		= 1;
			}
		}

		//* InnerClass
		internal sealed class TinyIntType : TinyIntBaseType
		{
			private TinyIntType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.ByteValue;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// One raw byte with no marker, so isNull is not written.
				dataColumn.primitive.ByteValue = tdsInBuffer.ReadByteDirect();
			}

			internal static ColumnType TinyIntTypeInstance = new TinyIntType();
		}

		//* InnerClass
		internal sealed class NullableTinyIntType : TinyIntBaseType
		{
			private NullableTinyIntType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.ByteValue;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// First byte is a length; zero marks a null and any other value means one value
				// byte follows.
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				dataColumn.primitive.ByteValue	= tdsInBuffer.ReadByteDirect();
			}

			internal static ColumnType NullableTinyIntTypeInstance = new NullableTinyIntType();
		}

		//* InnerClass
		internal abstract class SmallIntBaseType : ColumnType
		{
			protected					SmallIntBaseType()
			{
				this.Kind		= ValueKind.Int16;
				ServerType		= SybaseDbType.SmallInt;
				this.ClrType	= typeof(System.Int16);
				this.TypeName	= "smallint";
				this.Precision	= 5;
				this.Size		= 2;
			}
		}

		//* InnerClass
		internal sealed class SmallIntType : SmallIntBaseType
		{
			private SmallIntType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.Int16Value;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// Two bytes in whatever byte order TdsReader.ReadInt16 applies.
				dataColumn.primitive.Int16Value = tdsInBuffer.ReadInt16();
			}

			internal static ColumnType SmallIntTypeInstance = new SmallIntType();
		}

		//* InnerClass
		internal sealed class NullableSmallIntType : SmallIntBaseType
		{
			private NullableSmallIntType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.Int16Value;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// Same scheme as the nullable tinyint: a zero length byte is a null, and otherwise
				// the value follows with its fixed width.
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				dataColumn.primitive.Int16Value	= tdsInBuffer.ReadInt16();
			}

			internal static ColumnType NullableSmallIntTypeInstance = new NullableSmallIntType();
		}

		//* InnerClass
		internal abstract class UnsignedSmallIntBaseType : ColumnType
		{
			protected						UnsignedSmallIntBaseType()
			{
				this.Kind		= ValueKind.UInt16;
				ServerType		= SybaseDbType.UnsignedSmallInt;
				this.ClrType	= typeof(System.UInt16);
				this.TypeName	= "unsigned smallint";
				this.Precision	= 5;
				this.Size		= 2;
			}
		}

		//* InnerClass
		internal sealed class UnsignedSmallIntType : UnsignedSmallIntBaseType
		{
			private UnsignedSmallIntType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.UInt16Value;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// Stored in the UInt16 member; GetValue returns it boxed as ushort, so no typed
				// getter in this class takes the direct path.
				dataColumn.primitive.UInt16Value = tdsInBuffer.ReadUInt16();
			}

			internal static ColumnType UnsignedSmallIntTypeInstance = new UnsignedSmallIntType();
		}

		//* InnerClass
		internal sealed class NullableUnsignedSmallIntType : UnsignedSmallIntBaseType
		{
			private NullableUnsignedSmallIntType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.UInt16Value;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				dataColumn.primitive.UInt16Value	= tdsInBuffer.ReadUInt16();
			}

			internal static ColumnType NullableUnsignedSmallIntTypeInstance = new NullableUnsignedSmallIntType();
		}

		//* InnerClass
		internal abstract class IntBaseType : ColumnType
		{
			protected					IntBaseType()
			{
				this.Kind		= ValueKind.Int32;
				ServerType		= SybaseDbType.Int;
				this.ClrType	= typeof(System.Int32);
				this.TypeName	= "int";
			    this.Precision  = 10;
				this.Size		= 4;
			}
		}

		//* InnerClass
		internal sealed class IntType : IntBaseType
		{
			private IntType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.Int32Value;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				dataColumn.primitive.Int32Value = tdsInBuffer.ReadInt32();
			}

			internal static ColumnType IntTypeInstance = new IntType();
		}

		//* InnerClass
		internal sealed class NullableIntType : IntBaseType
		{
			private NullableIntType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.Int32Value;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				dataColumn.primitive.Int32Value	= tdsInBuffer.ReadInt32();
			}

			internal static ColumnType NullableIntTypeInstance = new NullableIntType();
		}

		//* InnerClass
		internal abstract class UnsignedIntBaseType : ColumnType
		{
			protected						UnsignedIntBaseType()
			{
				this.Kind		= ValueKind.UInt32;
				ServerType		= SybaseDbType.UnsignedInt;
				this.ClrType	= typeof(System.UInt32);
				this.TypeName	= "unsigned int";
				this.Precision	= 10;
				this.Size		= 4;
			}
		}

		//* InnerClass
		internal sealed class UnsignedIntType : UnsignedIntBaseType
		{
			private UnsignedIntType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.UInt32Value;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// Four bytes into the UInt32 member of the union.
				dataColumn.primitive.UInt32Value = tdsInBuffer.ReadUInt32();
			}

			internal static ColumnType UnsignedIntTypeInstance = new UnsignedIntType();
		}

		//* InnerClass
		internal sealed class NullableUnsignedIntType : UnsignedIntBaseType
		{
			private NullableUnsignedIntType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.UInt32Value;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				dataColumn.primitive.UInt32Value	= tdsInBuffer.ReadUInt32();
			}
			
			internal static ColumnType NullableUnsignedIntTypeInstance = new NullableUnsignedIntType();
		}

		//* InnerClass
		internal abstract class BigIntBaseType : ColumnType
		{
			protected						BigIntBaseType()
			{
				this.Kind		= ValueKind.Int64;
				ServerType		= SybaseDbType.BigInt;
				this.ClrType	= typeof(System.Int64);
				this.TypeName	= "bigint";
				this.Precision	= 19;
				this.Size		= 8;
			}
		}

		//* InnerClass
		internal sealed class BigIntType : BigIntBaseType
		{
			private BigIntType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.Int64Value;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// Eight bytes into the Int64 member; GetInt64 reads it without boxing.
				dataColumn.primitive.Int64Value = tdsInBuffer.ReadInt64();
			}
			internal static ColumnType BigIntTypeInstance = new BigIntType();
		}

		//* InnerClass
		internal sealed class NullableBigIntType : BigIntBaseType
		{
			private NullableBigIntType()
			{
			}
			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.Int64Value;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				dataColumn.primitive.Int64Value	= tdsInBuffer.ReadInt64();
			}

			internal static ColumnType NullableBigIntTypeInstance = new NullableBigIntType();
		}

		//* InnerClass
		internal abstract class UnsignedBigIntBaseType : ColumnType
		{
			protected						UnsignedBigIntBaseType()
			{
				this.Kind		= ValueKind.UInt64;
				ServerType		= SybaseDbType.UnsignedBigInt;
				this.ClrType	= typeof(System.UInt64);
				this.TypeName		= "unsigned bigint";
				this.Precision		= 20;
				this.Size		= 8;
			}
		}

		//* InnerClass
		internal sealed class UnsignedBigIntType : UnsignedBigIntBaseType
		{
			private UnsignedBigIntType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.UInt64Value;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// Eight bytes into the UInt64 member of the union.
				dataColumn.primitive.UInt64Value = tdsInBuffer.ReadUInt64();
			}

			internal static ColumnType UnsignedBigIntTypeInstance = new UnsignedBigIntType();
		}

		//* InnerClass
		internal sealed class NullableUnsignedBigIntType : UnsignedBigIntBaseType
		{
			private NullableUnsignedBigIntType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.UInt64Value;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				dataColumn.primitive.UInt64Value	= tdsInBuffer.ReadUInt64();
			}

			internal static ColumnType NullableUnsignedBigIntTypeInstance = new NullableUnsignedBigIntType();
		}

		//* InnerClass
		internal abstract class MoneyBaseType : ColumnType
		{
			protected MoneyBaseType()
			{
				this.Kind		= ValueKind.Decimal;
				ServerType		= SybaseDbType.Money;
				this.ClrType	= typeof(decimal);
				this.TypeName	= "money";
				this.Precision	= 19;
				this.Scale		= 4;
				this.Size		= 8;
			}

			/// <summary>
			/// money is a signed 64-bit count of ten-thousandths, scaled by multiplying with the
			/// decimal 0.0001 built from (1, 0, 0, false, 4). Example: 12345 becomes 1.2345 and
			/// -50000 becomes -5.0000; the result keeps four decimal places.
			/// </summary>
			protected static decimal ReadMoney(TdsReader tdsInBuffer)
			{
				long temp = tdsInBuffer.ReadInt64();
				return (decimal.Multiply(new decimal(temp), new Decimal(1,0,0,false,4) ));
			}
		}

		//* InnerClass
		internal sealed class MoneyType : MoneyBaseType
		{
			private MoneyType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.DecimalValue;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				dataColumn.primitive.DecimalValue = MoneyBaseType.ReadMoney(tdsInBuffer);
			}

			internal static ColumnType MoneyTypeInstance = new MoneyType();
		}

		//* InnerClass
		internal sealed class NullableMoneyType : MoneyBaseType
		{
			private NullableMoneyType()
			{
			}
			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.DecimalValue;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				dataColumn.primitive.DecimalValue	= MoneyBaseType.ReadMoney(tdsInBuffer);
			}

			internal static ColumnType NullableMoneyTypeInstance = new NullableMoneyType();
		}

		//* InnerClass
		internal abstract class SmallMoneyBaseType : ColumnType
		{
			protected SmallMoneyBaseType()
			{
				this.Kind		= ValueKind.Decimal;
				ServerType		= SybaseDbType.SmallMoney;
				this.ClrType	= typeof(decimal);
				this.TypeName	= "smallmoney";
				this.Precision	= 10;
				this.Scale		= 4;
				this.Size		= 4;
			}
		}

		//* InnerClass
		internal sealed class SmallMoneyType : SmallMoneyBaseType
		{
			private SmallMoneyType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.DecimalValue;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// smallmoney is the same scaling applied to a four-byte integer. Example: 250000
				// becomes 25.0000.
				int temp = tdsInBuffer.ReadInt32();
				dataColumn.primitive.DecimalValue = decimal.Multiply(new decimal(temp), new decimal(1,0,0,false,4));
			}

			internal static ColumnType SmallMoneyTypeInstance = new SmallMoneyType();
		}

		//* InnerClass
		internal sealed class NullableSmallMoneyType : SmallMoneyBaseType
		{
			private NullableSmallMoneyType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.DecimalValue;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				int temp			= tdsInBuffer.ReadInt32();
				dataColumn.primitive.DecimalValue	= decimal.Multiply(new decimal(temp), new decimal(1,0,0,false,4));
			}

			internal static ColumnType NullableSmallMoneyTypeInstance = new NullableSmallMoneyType();
		}

		//* InnerClass
		internal abstract class RealBaseType : ColumnType
		{
			protected						RealBaseType()
			{
				this.Kind		= ValueKind.Single;
				ServerType		= SybaseDbType.Real;
				this.ClrType	= typeof(System.Single);
				this.TypeName	= "real";
				this.Precision	= 7;
				this.Size		= 4;
			}
		}

		//* InnerClass
		internal sealed class RealType : RealBaseType
		{
			private RealType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.SingleValue;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				dataColumn.primitive.SingleValue = tdsInBuffer.ReadSingle();
			}

			internal static ColumnType RealTypeInstance = new RealType();
		}

		//* InnerClass
		internal sealed class NullableRealType : RealBaseType
		{
			private NullableRealType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.SingleValue;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				dataColumn.primitive.SingleValue	= tdsInBuffer.ReadSingle();
			}
			internal static ColumnType NullableRealTypeInstance = new NullableRealType();
		}

		//* InnerClass
		internal abstract class FloatBaseType : ColumnType
		{
			protected						FloatBaseType()
			{
				this.Kind		= ValueKind.Double;
				ServerType		= SybaseDbType.Float;
				this.ClrType	= typeof(System.Double);
				this.TypeName	= "float";
				this.Precision	= 15;
				this.Size		= 8;
			}
		}

		//* InnerClass
		internal sealed class FloatType : FloatBaseType
		{
			private FloatType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.DoubleValue;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				dataColumn.primitive.DoubleValue = tdsInBuffer.ReadDouble();
			}

			internal static ColumnType FloatTypeInstance = new FloatType();
		}

		//* InnerClass
		internal sealed class NullableFloatType : FloatBaseType
		{
			private NullableFloatType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.DoubleValue;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull =	false;
				dataColumn.primitive.DoubleValue =	tdsInBuffer.ReadDouble();
			}

			internal static ColumnType NullableFloatTypeInstance = new NullableFloatType();
		}

		//* InnerClass
		internal abstract class SmallDateTimeBaseType : ColumnType
		{
			protected SmallDateTimeBaseType()
			{
				this.Kind		= ValueKind.DateTime;
				ServerType		= SybaseDbType.SmallDateTime;
				this.ClrType	= typeof(System.DateTime);
				this.TypeName	= "smalldatetime";
				this.Precision	= 16;
				this.Scale		= 0;
				this.Size		= 4;
			}

			/// <summary>
			/// Two unsigned 16-bit counts: days after 1 January 1900, then minutes into that day.
			/// Example: days 1 and minutes 75 give 1900-01-02 01:15.
			/// </summary>
			protected static DateTime ReadSmallDateTime(TdsReader tdsInBuffer)
			{
				int days = tdsInBuffer.ReadUInt16();
				int low4 = tdsInBuffer.ReadUInt16();

				DateTime	dt = new DateTime(1900, 1, 1);
				dt = dt.AddDays(days);

				return dt.AddMinutes(low4);
			}

			internal override string GetString(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					throw ExceptionFactory.CreateInvalidCast();
				// Formatted without fractional seconds and with the invariant culture, so the
				// output does not vary between machines.
				return dataColumn.primitive.DateTimeValue.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		//* InnerClass
		internal sealed class SmallDateTimeType : SmallDateTimeBaseType
		{
			private SmallDateTimeType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.DateTimeValue;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				dataColumn.primitive.DateTimeValue	= SmallDateTimeBaseType.ReadSmallDateTime(tdsInBuffer);
			}

			internal static ColumnType SmallDateTimeTypeInstance = new SmallDateTimeType();
		}

		//* InnerClass
		internal sealed class NullableSmallDateTimeType : SmallDateTimeBaseType
		{
			private	NullableSmallDateTimeType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.DateTimeValue;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				dataColumn.primitive.DateTimeValue	= SmallDateTimeBaseType.ReadSmallDateTime(tdsInBuffer);
			}

			internal static ColumnType NullableSmallDateTimeTypeInstance = new NullableSmallDateTimeType();
		}

		//* InnerClass
		internal abstract class DateTimeBaseType : ColumnType
		{
			protected DateTimeBaseType()
			{
				this.Kind		= ValueKind.DateTime;
				ServerType		= SybaseDbType.DateTime;
				this.ClrType	= typeof(System.DateTime);
				this.TypeName	= "datetime";
				this.Precision	= 23;
				this.Scale		= 3;
				this.Size		= 8;
			}

			/// <summary>
			/// A signed four-byte day count from 1 January 1900, then a count of 1/300-second
			/// ticks. Example: days 0 and low4 150 give 150 * 1000 / 300 = 500 ms, so 1900-01-01
			/// 00:00:00.500; negative days give dates before 1900.
			/// </summary>
			protected static DateTime ReadDateTime(TdsReader tdsInBuffer)
			{
				int days = tdsInBuffer.ReadInt32();
				int low4 = tdsInBuffer.ReadInt32();

				DateTime	dt = new DateTime(1900, 1, 1);
				dt = dt.AddDays(days);

				return dt.AddMilliseconds(low4 * 1000.0 / 300);
			}

			internal override string GetString(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					throw ExceptionFactory.CreateInvalidCast();
				// Milliseconds are shown with three digits, for example "1900-01-01 00:00:00.500".
				return dataColumn.primitive.DateTimeValue.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		//* InnerClass
		internal sealed class DateTimeType : DateTimeBaseType
		{
			private DateTimeType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.DateTimeValue;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				dataColumn.primitive.DateTimeValue = DateTimeBaseType.ReadDateTime(tdsInBuffer);
			}

			internal static ColumnType DateTimeTypeInstance = new DateTimeType();
		}

		//* InnerClass
		internal sealed class NullableDateTimeType : DateTimeBaseType
		{
			private NullableDateTimeType()
			{
			}
			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.DateTimeValue;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				dataColumn.primitive.DateTimeValue	= DateTimeBaseType.ReadDateTime(tdsInBuffer);
			}

			internal static ColumnType NullableDateTimeTypeInstance = new NullableDateTimeType();
		}

		//* InnerClass
		internal abstract class DateBaseType : ColumnType
		{
			protected DateBaseType()
			{
				this.Kind		= ValueKind.DateTime;
				ServerType		= SybaseDbType.Date;
				this.ClrType	= typeof(DateTime);
				this.TypeName	= "date";
				this.Precision	= 10;
				this.Size		= -1;
			}

			/// <summary>
			/// One signed four-byte day count from 1 January 1900, with no time part.
			/// </summary>
			protected static DateTime ReadDate(TdsReader tdsInBuffer)
			{
				int days = tdsInBuffer.ReadInt32();

				DateTime	dt = new DateTime(1900, 1, 1);
				return dt.AddDays(days);
			}

			/// <summary>
			/// Reads the same day count and then consumes and discards one more four-byte integer.
			/// </summary>
			protected static DateTime ReadDateWithTail(TdsReader tdsInBuffer)
			{
				int days = tdsInBuffer.ReadInt32();
				tdsInBuffer.ReadInt32();

				DateTime	dt = new DateTime(1900, 1, 1);
				return dt.AddDays(days);
			}

			internal override string GetString(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					throw ExceptionFactory.CreateInvalidCast();
				return dataColumn.primitive.DateTimeValue.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		//* InnerClass
		internal sealed class DateType : DateBaseType
		{
			private DateType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.DateTimeValue;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// The branch depends on the column's DataType: 61 takes the eight-byte form, and
				// any other code reads four bytes.
				if(dataColumn.DataType == 61)
					dataColumn.primitive.DateTimeValue = DateBaseType.ReadDateWithTail(tdsInBuffer);
				else
					dataColumn.primitive.DateTimeValue = DateBaseType.ReadDate(tdsInBuffer);
			}
			internal static ColumnType DateTypeInstance = new DateType();
		}

		//* InnerClass
		internal sealed class NullableDateType : DateBaseType
		{
			private NullableDateType()
			{
			}
			internal override object GetValue(ColumnValue dataColumn)
			{
				if (dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.DateTimeValue;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull = true;
					return;
				}

				dataColumn.isNull	= false;
				// After the marker byte, DataType 111 takes the eight-byte form and other codes
				// read four bytes.
				if(dataColumn.DataType == 111)
					dataColumn.primitive.DateTimeValue = DateBaseType.ReadDateWithTail(tdsInBuffer);
				else
				    dataColumn.primitive.DateTimeValue = DateBaseType.ReadDate(tdsInBuffer);
			}

			internal static ColumnType NullableDateTypeInstance = new NullableDateType();
		}

		//* InnerClass
		internal abstract class TimeBaseType : ColumnType
		{
			protected TimeBaseType()
			{
				this.Kind		= ValueKind.DateTime;
				ServerType		= SybaseDbType.Time;
				this.ClrType	= typeof(System.DateTime);
				this.TypeName	= "time";
				this.Precision	= 12;
				this.Scale		= 3;
				this.Size		= -1;
			}
			
			/// <summary>
			/// The count is in 1/300-second units and is added to DateTime.Today, so the date part
			/// is the local date when the row is read. Example: 45000 gives 150000 ms, 00:02:30
			/// today.
			/// </summary>
			protected static DateTime ReadTime(TdsReader tdsInBuffer)
			{
				int millis = tdsInBuffer.ReadInt32();

				return DateTime.Today.AddMilliseconds(millis * 1000.0 / 300);
			}

			/// <summary>
			/// Discards the first four-byte integer and reads the time count from the second.
			/// </summary>
			protected static DateTime ReadTimeWithTail(TdsReader tdsInBuffer)
			{
				tdsInBuffer.ReadInt32();
				int millis = tdsInBuffer.ReadInt32();

				return DateTime.Today.AddMilliseconds(millis * 1000.0 / 300);
			}

			internal override string GetString(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					throw ExceptionFactory.CreateInvalidCast();
				// Only the time of day is formatted; the date taken from DateTime.Today does not
				// appear in the text.
				return dataColumn.primitive.DateTimeValue.ToString("HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		//* InnerClass
		internal sealed class TimeType : TimeBaseType
		{
			private TimeType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				return dataColumn.primitive.DateTimeValue;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// DataType 61 reads the eight-byte form with the leading integer ignored; any
				// other code reads only the four-byte time.
				if(dataColumn.DataType == 61)
					dataColumn.primitive.DateTimeValue = TimeBaseType.ReadTimeWithTail(tdsInBuffer);
				else
					dataColumn.primitive.DateTimeValue = TimeBaseType.ReadTime(tdsInBuffer);
			}
			internal static ColumnType TimeTypeInstance = new TimeType();
		}

		//* InnerClass
		internal sealed class NullableTimeType : TimeBaseType
		{
			private NullableTimeType()
			{
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.DateTimeValue;
			}
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				byte	ismycat = tdsInBuffer.ReadByteDirect();

				if(ismycat == 0)
				{
					dataColumn.isNull =true;
					return;
				}

				dataColumn.isNull = false;

				if(dataColumn.DataType == 111)
					dataColumn.primitive.DateTimeValue = TimeBaseType.ReadTimeWithTail(tdsInBuffer);
				else
					dataColumn.primitive.DateTimeValue = TimeBaseType.ReadTime(tdsInBuffer);
			}

			internal static ColumnType NullableTimeTypeInstance = new NullableTimeType();
		}

		//* InnerClass
		internal abstract class DecimalBaseType : ColumnType
		{
			/// <summary>
			/// Precision 255 and Scale -1 make NumericPrecision and NumericScale report the values
			/// from the column format.
			/// </summary>
			protected					DecimalBaseType()
			{
				this.Kind		= ValueKind.Decimal;
				this.ClrType	= typeof(System.Decimal);
				this.Precision	= 255;
				this.Scale		= -1;
				this.Size		= -1;
			}

			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				// One length byte; zero marks a null.
				int	len = tdsInBuffer.ReadByteDirect();

				if(len == 0)
				{
					dataColumn.isNull = true;
					return;
				}
		
				dataColumn.isNull	= false;
				// The reader receives the byte count and the column's declared precision and
				// scale; IsNullable is passed by reference, so the reader may change it.
				dataColumn.primitive.DecimalValue	= tdsInBuffer.ReadDecimal(len, dataColumn.Precision, (byte)dataColumn.Scale, ref dataColumn.IsNullable);
			}

			internal override object GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				return dataColumn.primitive.DecimalValue;
			}
		}

		//* InnerClass
		internal sealed class DecimalType : DecimalBaseType
		{
			private DecimalType()
			{
				this.ServerType	= SybaseDbType.Decimal;
				this.TypeName	= "decimal";
			}

			internal static ColumnType DecimalTypeInstance = new DecimalType();
		}

		//* InnerClass
		internal sealed class NumericType : DecimalBaseType
		{
			private NumericType()
			{
				this.ServerType	= SybaseDbType.Numeric;
				this.TypeName	= "numeric";
			}

			internal static ColumnType NumericTypeInstance = new NumericType();
		}

		//* InnerClass
		internal abstract class LobBaseType : ColumnType
		{
			/// <summary>
			/// Large values are held by the inherited descriptor buffer, which also serves GetChars
			/// and GetBytes for these types.
			/// </summary>
			protected				LobBaseType() 
			{
				this.Kind	= ValueKind.Lob;
			}

			internal override object	GetValue(ColumnValue dataColumn)
			{
				if(dataColumn.isNull)
					return System.DBNull.Value;
				// The buffer supplies the value; for a null row DBNull is returned first, without
				// touching the buffer.
				return dataColumn.descriptor.GetValue();
			}

			/// <summary>
			/// A text pointer length of 0 is a null; otherwise the pointer and the 8-byte timestamp
			/// are skipped and the value follows with a four-byte length.
			/// </summary>
			internal override void Read(ColumnValue dataColumn, TdsReader tdsInBuffer)
			{
				int ptrLen = tdsInBuffer.ReadByteDirect();
				if(ptrLen == 0)
				{
					dataColumn.isNull = true;
					return;
				}
				// Skips the pointer bytes plus the fixed eight bytes. Example: a pointer length of
				// 16 skips 24 bytes before the four-byte value length.
				tdsInBuffer.SkipBytes(ptrLen + 8);
				int len = tdsInBuffer.ReadInt32();
				dataColumn.isNull	= false;
				// The new buffer replaces the previous row's; Close drops it.
				dataColumn.descriptor = ReadContents(tdsInBuffer, len);
			}

			protected abstract ValueBuffer ReadContents(TdsReader tdsInBuffer, int len);
 		}

		//* InnerClass
		internal sealed class TextType : LobBaseType
		{
			private	TextType() 
			{
				this.ClrType	= typeof(string);
				ServerType		= SybaseDbType.Text;
				this.TypeName		= "text";
				// Size Int32.MaxValue is reported directly by ColumnSize, since it is neither -1
				// nor -2.
				this.Size		= Int32.MaxValue;
			}

			protected override ValueBuffer ReadContents(TdsReader tdsInBuffer, int len)
			{
				return new ValueBuffer(tdsInBuffer.ReadString(len));
			}

			internal static ColumnType TextTypeInstance = new TextType();
		}

		internal sealed class UniTextType : LobBaseType
		{
			private UniTextType() 
			{
				this.ClrType	= typeof(string);
				ServerType		= SybaseDbType.UniText;
				this.TypeName		= "unitext";
				this.Size		= 1073741823;
			}

			protected override ValueBuffer ReadContents(TdsReader tdsInBuffer, int len)
			{
				// Decoded with ReadBigEndianString, as for unichar, while TextType uses
				// ReadString.
				return new ValueBuffer(tdsInBuffer.ReadBigEndianString(len));
			}

			internal static ColumnType UniTextTypeInstance = new UniTextType();
		}

		//* InnerClass
		internal sealed class ImageType : LobBaseType
		{

			private ImageType() 
			{
				this.ClrType	= typeof(byte[]);
				ServerType		= SybaseDbType.Image;
				this.TypeName	= "image";
				this.Size		= Int32.MaxValue;
			}

			protected override ValueBuffer ReadContents(TdsReader tdsInBuffer, int len)
			{
				// Reads exactly len bytes into a new array owned by the buffer.
				byte[] bytes = new byte[len];
				tdsInBuffer.ReadBytes(bytes, 0, len);
				return new ValueBuffer(bytes);
			}

			internal static ColumnType ImageTypeInstance = new ImageType();
		}

		/// <summary>
		/// Storage and access category of a decoder; the typed getters compare it to decide whether
		/// the union can be read directly.
		/// </summary>
		internal enum ValueKind
		{
			ByteArray	= 0,
			String		= 1,
			Boolean		= 2,
			Byte		= 3,
			Single		= 4,
			Double		= 5,
			Int16		= 6,
			Int32		= 7,
			Int64		= 8,
			UInt16		= 9,
			UInt32		= 10,
			UInt64		= 11,
			Decimal		= 12,
			DateTime	= 13,
			Lob			= 14,
		}

		/// <summary>
		/// Explicit layout with every field at offset 0, so all members share the same bytes and
		/// writing one overwrites the others. Reading a different member than the one written
		/// reinterprets those bytes.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
			internal struct ValueUnion
		{
			[FieldOffset(0)]	internal	bool		BoolValue;
			[FieldOffset(0)]	internal	float		SingleValue;
			[FieldOffset(0)]	internal	double		DoubleValue;
			[FieldOffset(0)]	internal	byte		ByteValue;
			[FieldOffset(0)]	internal	short		Int16Value;
			[FieldOffset(0)]	internal	int			Int32Value;
			[FieldOffset(0)]	internal	long		Int64Value;
			[FieldOffset(0)]	internal	ushort		UInt16Value;
			[FieldOffset(0)]	internal	uint		UInt32Value;
			[FieldOffset(0)]	internal	ulong		UInt64Value;
			[FieldOffset(0)]	internal	DateTime	DateTimeValue;
			/// <summary>
			/// decimal is the widest member, so it sets the struct size and overlays every other
			/// member.
			/// </summary>
			[FieldOffset(0)]	internal	decimal		DecimalValue;
		}
	}
}
