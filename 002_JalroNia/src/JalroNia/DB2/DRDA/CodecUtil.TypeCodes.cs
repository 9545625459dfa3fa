/*
 * Translates between the provider's type code enums. DescriptorType codes from column descriptors
 * are mapped to ProtocolCode values by ToTypeCode and to DB2DbType members by ToDbType, and
 * ProtocolCode values become SQL type names through SqlTypeName. The cases list codes in adjacent
 * pairs and map each pair onto a pair, so the null-capable member tested by IsOddCode keeps its
 * partner's meaning. Predicates classify codes and types, several by chaining through ToDbType or
 * ToTypeCode, and the sizing helpers give per-type byte lengths, some depending on the session's
 * platform and SqlamLevel.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Transactions;
namespace JalroNia.DB2.DRDA
{
	// This class contains a collection of static helper functions that
	// are used throughout the provider. They will access the constants defined
	// by the DrdaConstants class.
	internal partial class CodecUtil : DrdaConstants
	{
		// First, a table mapping each member of the DB2DbType enum to a string.
		// Second, a table mapping strings to members of the DB2DbType enum.



		// Returns the SQL name of a database type.
		internal static String SqlTypeName(ProtocolCode typeInt, bool forBitString, int length)
		{
			// The name is chosen by a single switch with no lookup table; any code not listed,
			// including the locator codes Code2436/Code2437 that IsLocatorType accepts, falls to
			// the default and is named VARCHAR.
			string retVal = null;
			switch (typeInt)
			{
				case ProtocolCode.Code452:
				case ProtocolCode.Code453:
					// forBitString only matters for the three character groups (CHAR, VARCHAR,
					// LONG VARCHAR); every other branch ignores it.
					if (forBitString)
						retVal = "CHAR FOR BIT DATA";
					else
						retVal = "CHAR";
					break;

				case ProtocolCode.Code448:
				case ProtocolCode.Code449:
				case ProtocolCode.Code460:
				case ProtocolCode.Code461:
				case ProtocolCode.Code476:
				case ProtocolCode.Code477:
					if (forBitString)
						retVal = "VARCHAR FOR BIT DATA";
					else
						retVal = "VARCHAR";
					break;

				case ProtocolCode.Code456:
				case ProtocolCode.Code457:
					if (forBitString)
						retVal = "LONG VARCHAR FOR BIT DATA";
					else
						retVal = "LONG VARCHAR";
					break;

				case ProtocolCode.Code500:
				case ProtocolCode.Code501:
					retVal = "SMALLINT";
					break;

				case ProtocolCode.Code496:
				case ProtocolCode.Code497:
					retVal = "INTEGER";
					break;

				case ProtocolCode.Code492:
				case ProtocolCode.Code493:
					retVal = "BIGINT";
					break;

				case ProtocolCode.Code480:
				case ProtocolCode.Code481:
					// ToTypeCode sends both Type0A (Double in ToDbType) and Type0C (Real) to
					// Code480, so the byte length is what tells them apart: length 4 gives REAL, 8
					// gives DOUBLE, and any other value, such as 0, gives FLOAT.
					if (length == 4)
						retVal = "REAL";
					else if (length == 8)
						retVal = "DOUBLE";
					else retVal = "FLOAT";
					break;

				case ProtocolCode.Code408:
				case ProtocolCode.Code409:
					retVal = "CLOB";
					break;

				case ProtocolCode.Code412:
				case ProtocolCode.Code413:
					retVal = "DBCLOB";
					break;

				case ProtocolCode.Code404:
				case ProtocolCode.Code405:
					retVal = "BLOB";
					break;


				case ProtocolCode.Code384:
				case ProtocolCode.Code385:
					retVal = "DATE";
					break;

				case ProtocolCode.Code388:
				case ProtocolCode.Code389:
					retVal = "TIME";
					break;

				case ProtocolCode.Code392:
				case ProtocolCode.Code393:
					retVal = "TIMESTAMP";
					break;

				case ProtocolCode.Code904:
				case ProtocolCode.Code905:
					retVal = "ROWID";
					break;

				case ProtocolCode.Code484:
				case ProtocolCode.Code485:
					retVal = "DECIMAL";
					break;

				case ProtocolCode.Code488:
				case ProtocolCode.Code489:
					retVal = "NUMERIC";
					break;

				// These pairs are the targets of the graphic descriptor codes in ToTypeCode
				// (Type36 to Code468, Type38 to Code464, Type3A to Code472), yet they are named as
				// plain character types here.
				case ProtocolCode.Code468:
				case ProtocolCode.Code469:
					retVal = "CHAR";
					break;

				case ProtocolCode.Code464:
				case ProtocolCode.Code465:
					retVal = "VARCHAR";
					break;

				case ProtocolCode.Code472:
				case ProtocolCode.Code473:
					retVal = "LONGVARCHAR";
					break;

				case ProtocolCode.Code960:
				case ProtocolCode.Code961:
					retVal = "BLOBLOCATOR";
					break;

				case ProtocolCode.Code964:
				case ProtocolCode.Code965:
					retVal = "CLOBLOCATOR";
					break;

				case ProtocolCode.Code968:
				case ProtocolCode.Code969:
					retVal = "DBCLOBLOCATOR";
					break;

				case ProtocolCode.Code396:
				case ProtocolCode.Code397:
					retVal = "DATALINK";
					break;
				case ProtocolCode.Code972:
				case ProtocolCode.Code973:
					retVal = "RESULTSETLOCATOR";
					break;

				case ProtocolCode.Code504:
				case ProtocolCode.Code505:
					retVal = "NUMERIC CHARACTER";
					break;

				case ProtocolCode.Code912:
				case ProtocolCode.Code913:
					retVal = "BINARY";
					break;
				case ProtocolCode.Code908:
				case ProtocolCode.Code909:
					retVal = "VARBINARY";
					break;

				case ProtocolCode.Code988:
				case ProtocolCode.Code989:
					retVal = "XML";
					break;
				case ProtocolCode.Code996:
				case ProtocolCode.Code997:
					retVal = "DECFLOAT";
					break;

				default:
					// Unlisted codes are not rejected; they yield a usable VARCHAR name rather
					// than null, so retVal is never null on return.
					retVal = "VARCHAR";
					break;
			}

			return retVal;
		}

		// Pre: none
		// Post: Returns true if and only if the input code is null capable. These
		// codes are always odd numbers.
		internal static bool IsOddCode(DescriptorType typeCode)
		{
			// Only the parity of the underlying integer is checked, so any value cast to
			// DescriptorType, defined or not, gets an answer.
			if ((int)typeCode % 2 == 0)
			{
				return false;
			}
			return true;
		}

		// Pre: typeCode is defined.
		// Post: Returns the DB2DbType equivalent to the input type code, or
		// Unknown if there is none.
		internal static DB2DbType ToDbType(DescriptorType typeCode)
		{
			DB2DbType type;

			// Codes with no case, such as Type14 through Type1D, return Unknown; GetFixedLength
			// therefore tests IsLocatorCode before calling this.
			switch (typeCode)
			{
				case DescriptorType.Type16:
				case DescriptorType.Type17:
					type = DB2DbType.BigInt;
					break;

				case DescriptorType.Type02:
				case DescriptorType.Type03:
					type = DB2DbType.Integer;
					break;

				case DescriptorType.Type04:
				case DescriptorType.Type05:
					type = DB2DbType.SmallInt;
					break;

				case DescriptorType.Type0A:
				case DescriptorType.Type0B:
					type = DB2DbType.Double;
					break;

				case DescriptorType.TypeBA:
				case DescriptorType.TypeBB:
					type = DB2DbType.DecimalFloat;
					break;

				case DescriptorType.Type0C:
				case DescriptorType.Type0D:
					type = DB2DbType.Real;
					break;

				// Type12/Type13 are grouped with Decimal here, although ToTypeCode maps them to
				// Code504/Code505, which SqlTypeName names NUMERIC CHARACTER.
				case DescriptorType.Type0E:
				case DescriptorType.Type0F:
				case DescriptorType.Type10:
				case DescriptorType.Type11:
				case DescriptorType.Type12:
				case DescriptorType.Type13:
					type = DB2DbType.Decimal;
					break;

				case DescriptorType.Type20:
				case DescriptorType.Type21:
					type = DB2DbType.Date;
					break;

				case DescriptorType.Type22:
				case DescriptorType.Type23:
					type = DB2DbType.Time;
					break;

				case DescriptorType.Type24:
				case DescriptorType.Type25:
					type = DB2DbType.Timestamp;
					break;

				// TypeC0/TypeC1 join the fixed Binary group and TypeC2/TypeC3 the VarBinary group;
				// both are outside NormalizeCode, so they keep their own codes there.
				case DescriptorType.Type26:
				case DescriptorType.Type27:
				case DescriptorType.TypeC0:
				case DescriptorType.TypeC1:
					type = DB2DbType.Binary;
					break;

				case DescriptorType.Type30:
				case DescriptorType.Type31:
				case DescriptorType.Type3C:
				case DescriptorType.Type3D:
					type = DB2DbType.Char;
					break;

				case DescriptorType.Type28:
				case DescriptorType.Type29:
				case DescriptorType.Type2C:
				case DescriptorType.Type2D:
				case DescriptorType.Type44:
				case DescriptorType.Type45:
				case DescriptorType.TypeC2:
				case DescriptorType.TypeC3:
					type = DB2DbType.VarBinary;
					break;

				case DescriptorType.Type2E:
				case DescriptorType.Type2F:
				case DescriptorType.Type32:
				case DescriptorType.Type33:
				case DescriptorType.Type3E:
				case DescriptorType.Type3F:
				case DescriptorType.Type42:
				case DescriptorType.Type43:
				case DescriptorType.Type46:
				case DescriptorType.Type47:
				case DescriptorType.Type48:
				case DescriptorType.Type49:
					type = DB2DbType.VarChar;
					break;

				case DescriptorType.Type2A:
				case DescriptorType.Type2B:
					type = DB2DbType.LongVarBinary;
					break;

				case DescriptorType.Type34:
				case DescriptorType.Type35:
				case DescriptorType.Type40:
				case DescriptorType.Type41:
					type = DB2DbType.LongVarChar;
					break;

				case DescriptorType.Type36:
				case DescriptorType.Type37:
					type = DB2DbType.Graphic;
					break;

				case DescriptorType.Type38:
				case DescriptorType.Type39:
					type = DB2DbType.VarGraphic;
					break;

				case DescriptorType.Type3A:
				case DescriptorType.Type3B:
					type = DB2DbType.LongVarGraphic;
					break;

				case DescriptorType.TypeC8:
				case DescriptorType.TypeC9:
					type = DB2DbType.Blob;
					break;
				case DescriptorType.TypeCA:
				case DescriptorType.TypeCB:
				case DescriptorType.TypeCE:
				case DescriptorType.TypeCF:
					type = DB2DbType.Clob;
					break;
				case DescriptorType.TypeCC:
				case DescriptorType.TypeCD:
					type = DB2DbType.DbClob;
					break;
				case DescriptorType.Type1E:
				case DescriptorType.Type1F:
					type = DB2DbType.RowID;
					break;
				case DescriptorType.Type4C:
				case DescriptorType.Type4D:
				case DescriptorType.Type4E:
				case DescriptorType.Type4F:
					type = DB2DbType.DataLink;
					break;
				// Four codes map to Xml, while ToTypeCode folds TypeC4/TypeC6 onto Code988 and
				// TypeC5/TypeC7 onto Code989.
				case DescriptorType.TypeC4:
				case DescriptorType.TypeC5:
				case DescriptorType.TypeC6:
				case DescriptorType.TypeC7:
					type = DB2DbType.Xml;
					break;
				default:
					type = DB2DbType.Unknown;
					break;
			}

			return type;
		}

		// Pre: none
		// Post: Returns true if and only if the high bit of the byte is set.
		internal static bool IsHighBitSet(byte value)
		{
			// A byte cannot exceed 0xFF, so the lower bound alone decides the result: 0x7F gives
			// false and 0x80 gives true.
			return value >= 0x80 && value <= 0xFF;
		}

		// Pre: none
		// Post: Returns true if and only if the input code is one of the
		// variable length character codes.
		internal static bool IsVarLengthCode(DescriptorType typeCode)
		{
			// Each listed code appears with its pair partner, so nullability never changes the
			// answer; note that Type3C/Type3D map to Char and Type40/Type41 to LongVarChar in
			// ToDbType.
			switch (typeCode)
			{
				case DescriptorType.Type3C:
				case DescriptorType.Type3D:
				case DescriptorType.Type3E:
				case DescriptorType.Type3F:
				case DescriptorType.Type40:
				case DescriptorType.Type41:
				case DescriptorType.Type42:
				case DescriptorType.Type43:
				case DescriptorType.Type48:
				case DescriptorType.Type49:
				case DescriptorType.Type4E:
				case DescriptorType.Type4F:
				case DescriptorType.TypeCE:
				case DescriptorType.TypeCF:
					return true;
				default:
					return false;
			}
		}

		// Pre: none
		// Post: Returns true if and only if the input code is a graphic type.
		internal static bool IsGraphicCode(DescriptorType typeCode)
		{
			// The first six codes are those ToDbType maps to Graphic, VarGraphic and
			// LongVarGraphic; TypeCC/TypeCD map to DbClob, so double-byte large objects also count
			// as graphic.
			switch (typeCode)
			{
				case DescriptorType.Type36:
				case DescriptorType.Type37:
				case DescriptorType.Type38:
				case DescriptorType.Type39:
				case DescriptorType.Type3A:
				case DescriptorType.Type3B:
				case DescriptorType.TypeCC:
				case DescriptorType.TypeCD:
					return true;
				default:
					return false;
			}
		}

		// Pre: none
		// Post: Returns true if and only if the DB2DbType maps to a byte array.
		internal static bool IsBinaryType(DB2DbType type)
		{
			// RowID and DataLink count as binary alongside the true binary types, so they are
			// handled as byte arrays.
			switch (type)
			{
				case DB2DbType.Binary:
				case DB2DbType.Blob:
				case DB2DbType.DataLink:
				case DB2DbType.LongVarBinary:
				case DB2DbType.RowID:
				case DB2DbType.VarBinary:
					return true;
				default:
					return false;
			}
		}

		// Pre: none
		// Post: Returns true if and only if the DB2DbType is an integer or floating-point number.
		internal static bool IsNumericType(DB2DbType type)
		{
			// Decimal and DecimalFloat are excluded here; IsPrecisionType covers them.
			switch (type)
			{
				case DB2DbType.SmallInt:
				case DB2DbType.Integer:
				case DB2DbType.BigInt:
				case DB2DbType.Real:
				case DB2DbType.Double:
					return true;
				default:
					return false;
			}
		}

		// Pre: none
		// Post: Returns true if and only if the DB2DbType has a precision and a scale of its own.
		internal static bool IsPrecisionType(DB2DbType type)
		{
			return type == DB2DbType.Decimal || type == DB2DbType.DecimalFloat;
		}

		// Pre: none
		// Post: Returns true if and only if the input code maps to a 
		// byte array.
		internal static bool IsBinaryCode(DescriptorType typeCode)
		{
			// Example: Type2A maps to LongVarBinary and TypeC8 to Blob, so both are true; an
			// unmapped code becomes Unknown and is false.
			return IsBinaryType(CodecUtil.ToDbType(typeCode));
		}

		internal static bool IsLocatorCode(DescriptorType typeCode)
		{
			// Goes through ToTypeCode: Type14, Type18, Type1A and Type1C, with their odd partners,
			// land on the locator codes below. Every other descriptor code lands elsewhere, since
			// ToTypeCode never produces Code2436 or Code2437.
			return IsLocatorType(ToTypeCode(typeCode));
		}

		internal static bool IsLocatorType(ProtocolCode typeCode)
		{
			switch (typeCode)
			{
				case ProtocolCode.Code960:
				case ProtocolCode.Code961:
				case ProtocolCode.Code964:
				case ProtocolCode.Code965:
				case ProtocolCode.Code968:
				case ProtocolCode.Code969:
				case ProtocolCode.Code972:
				case ProtocolCode.Code973:
				case ProtocolCode.Code2436:
				case ProtocolCode.Code2437:
					return true;

				default:
					return false;
			}
		}

		// Pre: typeCode is defined
		// Post: Returns a protocol type code that approximates the type code of the 
		// database column.
		internal static ProtocolCode ToTypeCode(DescriptorType typeCode)
		{
			ProtocolCode t;

			// Several descriptor codes can share a target, for example Type26, Type30 and Type3C
			// all give Code452, so the mapping cannot be reversed to recover the descriptor code.
			switch (typeCode)
			{
				case DescriptorType.Type02:
					t = ProtocolCode.Code496;
					break;

				case DescriptorType.Type03:
					t = ProtocolCode.Code497;
					break;

				case DescriptorType.Type04:
					t = ProtocolCode.Code500;
					break;

				case DescriptorType.Type05:
					t = ProtocolCode.Code501;
					break;

				case DescriptorType.Type0A:
				case DescriptorType.Type0C:
					t = ProtocolCode.Code480;
					break;

				case DescriptorType.Type0B:
				case DescriptorType.Type0D:
					t = ProtocolCode.Code481;
					break;

				case DescriptorType.Type0E:
					t = ProtocolCode.Code484;
					break;

				case DescriptorType.Type0F:
					t = ProtocolCode.Code485;
					break;

				case DescriptorType.Type10:
					t = ProtocolCode.Code488;
					break;

				case DescriptorType.Type11:
					t = ProtocolCode.Code489;
					break;

				case DescriptorType.Type20:
					t = ProtocolCode.Code384;
					break;

				case DescriptorType.Type21:
					t = ProtocolCode.Code385;
					break;

				case DescriptorType.Type22:
					t = ProtocolCode.Code388;
					break;

				case DescriptorType.Type23:
					t = ProtocolCode.Code389;
					break;

				case DescriptorType.Type24:
					t = ProtocolCode.Code392;
					break;

				case DescriptorType.Type25:
					t = ProtocolCode.Code393;
					break;

				case DescriptorType.Type26:
				case DescriptorType.Type30:
				case DescriptorType.Type3C:
					t = ProtocolCode.Code452;
					break;

				case DescriptorType.Type27:
				case DescriptorType.Type31:
				case DescriptorType.Type3D:
					t = ProtocolCode.Code453;
					break;

				case DescriptorType.Type28:
				case DescriptorType.Type32:
				case DescriptorType.Type3E:
					t = ProtocolCode.Code448;
					break;

				case DescriptorType.Type29:
				case DescriptorType.Type33:
				case DescriptorType.Type3F:
					t = ProtocolCode.Code449;
					break;

				case DescriptorType.Type2A:
				case DescriptorType.Type34:
				case DescriptorType.Type40:
					t = ProtocolCode.Code456;
					break;

				case DescriptorType.Type2B:
				case DescriptorType.Type35:
				case DescriptorType.Type41:
					t = ProtocolCode.Code457;
					break;

				case DescriptorType.Type36:
					t = ProtocolCode.Code468;
					break;

				case DescriptorType.Type37:
					t = ProtocolCode.Code469;
					break;

				case DescriptorType.Type38:
					t = ProtocolCode.Code464;
					break;

				case DescriptorType.Type39:
					t = ProtocolCode.Code465;
					break;

				case DescriptorType.Type3A:
					t = ProtocolCode.Code472;
					break;

				case DescriptorType.Type3B:
					t = ProtocolCode.Code473;
					break;

				case DescriptorType.TypeC8:
					t = ProtocolCode.Code404;
					break;

				case DescriptorType.TypeC9:
					t = ProtocolCode.Code405;
					break;

				case DescriptorType.TypeCA:
				case DescriptorType.TypeCE:
					t = ProtocolCode.Code408;
					break;

				case DescriptorType.TypeCB:
				case DescriptorType.TypeCF:
					t = ProtocolCode.Code409;
					break;

				case DescriptorType.TypeCC:
					t = ProtocolCode.Code412;
					break;

				case DescriptorType.TypeCD:
					t = ProtocolCode.Code413;
					break;

				case DescriptorType.Type2C:
				case DescriptorType.Type2E:
					t = ProtocolCode.Code460;
					break;

				case DescriptorType.Type2D:
				case DescriptorType.Type2F:
					t = ProtocolCode.Code461;
					break;

				case DescriptorType.Type44:
				case DescriptorType.Type46:
				case DescriptorType.Type48:
					t = ProtocolCode.Code476;
					break;

				case DescriptorType.Type45:
				case DescriptorType.Type47:
				case DescriptorType.Type49:
					t = ProtocolCode.Code477;
					break;

				case DescriptorType.Type12:
					t = ProtocolCode.Code504;
					break;

				case DescriptorType.Type13:
					t = ProtocolCode.Code505;
					break;

				case DescriptorType.Type14:
					t = ProtocolCode.Code972;
					break;

				case DescriptorType.Type15:
					t = ProtocolCode.Code973;
					break;

				case DescriptorType.Type16:
					t = ProtocolCode.Code492;
					break;

				case DescriptorType.Type17:
					t = ProtocolCode.Code493;
					break;

				case DescriptorType.Type18:
					t = ProtocolCode.Code960;
					break;

				case DescriptorType.Type19:
					t = ProtocolCode.Code961;
					break;

				case DescriptorType.Type1A:
					t = ProtocolCode.Code964;
					break;

				case DescriptorType.Type1B:
					t = ProtocolCode.Code965;
					break;

				case DescriptorType.Type1C:
					t = ProtocolCode.Code968;
					break;

				case DescriptorType.Type1D:
					t = ProtocolCode.Code969;
					break;

				case DescriptorType.Type1E:
					t = ProtocolCode.Code904;
					break;

				case DescriptorType.Type1F:
					t = ProtocolCode.Code905;
					break;

				case DescriptorType.TypeC6:
					t = ProtocolCode.Code988;
					break;

				case DescriptorType.TypeC7:
					t = ProtocolCode.Code989;
					break;

				case DescriptorType.TypeC4:
					t = ProtocolCode.Code988;
					break;

				case DescriptorType.TypeC5:
					t = ProtocolCode.Code989;
					break;

				case DescriptorType.TypeBA:
					t = ProtocolCode.Code996;
					break;

				case DescriptorType.TypeBB:
					t = ProtocolCode.Code997;
					break;

				case DescriptorType.TypeC0:
					t = ProtocolCode.Code912;
					break;

				case DescriptorType.TypeC1:
					t = ProtocolCode.Code913;
					break;

				case DescriptorType.TypeC2:
					t = ProtocolCode.Code908;
					break;

				case DescriptorType.TypeC3:
					t = ProtocolCode.Code909;
					break;

				default:
					// Unlisted codes fall back to the CHAR pair by parity, keeping nullability: an
					// even value such as Type4C gives Code452 and its partner Type4D gives
					// Code453.
					if (((int)typeCode) % 2 == 0)
						t = ProtocolCode.Code452;
					else
						t = ProtocolCode.Code453;
					break;

			}
			return t;
		}

		// Pre: typeCode is valid.
		// Post: Returns the variable length equivalent of a fixed length
		// type code. Returns unchanged the value of other type codes.
		internal static DescriptorType NormalizeCode(DescriptorType typeCode)
		{
			DescriptorType a;
			// Starting from the input means any code not matched below, including codes that are
			// already variable length, is returned as given.
			a = typeCode;

			switch (typeCode)
			{
				// Each fixed code is replaced by the code two above it, keeping parity, so a
				// null-capable fixed code stays null-capable: Type26 becomes Type28 and Type27
				// becomes Type29.
				case DescriptorType.Type26:
					a = DescriptorType.Type28;
					break;

				case DescriptorType.Type27:
					a = DescriptorType.Type29;
					break;

				case DescriptorType.Type30:
					a = DescriptorType.Type32;
					break;

				case DescriptorType.Type31:
					a = DescriptorType.Type33;
					break;

				case DescriptorType.Type3C:
					a = DescriptorType.Type3E;
					break;

				case DescriptorType.Type36:
					a = DescriptorType.Type38;
					break;

				case DescriptorType.Type3D:
					a = DescriptorType.Type3F;
					break;

				case DescriptorType.Type37:
					a = DescriptorType.Type39;
					break;
			}
			return a;
		}

		// Pre: code is a defined DB2DbType.
		// Post: Returns the name of the code as a string.
		internal static string ToSqlName(DB2DbType code)
		{
			// The result depends on the CodePointNames table; a type with no entry comes back as a
			// null string rather than an exception.
			return (string)CodecUtil.CodePointNames[code];
		}

		// Pre: none.
		// Post: Returns the DB2DbType equivalent of s.
		internal static DB2DbType ParseDb2Type(string s)
		{
			DB2DbType code;
			// The input is trimmed and upper-cased, so " varchar " finds the same entry as
			// "VARCHAR". A null s throws on Trim. A name missing from TypeByName yields null from
			// the table, and unboxing that null to DB2DbType throws.
			code = (DB2DbType)CodecUtil.TypeByName[s.Trim().ToUpper()];
			return code;
		}

		// Pre: none.
		// Post: Returns the maximum length of the sql type on the platform
		// of the session.
		internal static int GetMaxLength(DB2DbType code, DrdaSession type)
		{
			// type is the session, not a type code; only its Platform and its SqlamLevel are read.
			DRDAPlatform platform = type.Platform;
			int v;
			// Fixed numeric and datetime types give constant byte sizes that do not depend on
			// platform; these match GetFixedLength, except that Decimal gives 16 here and 0 there.
			switch (code)
			{
				case DB2DbType.Integer:
					v = 4;
					break;

				case DB2DbType.BigInt:
					v = 8;
					break;

				case DB2DbType.SmallInt:
					v = 2;
					break;

				case DB2DbType.Double:
					v = 8;
					break;

				case DB2DbType.Real:
					v = 4;
					break;

				case DB2DbType.Decimal:
					v = 16;
					break;

				case DB2DbType.Date:
					v = 10;
					break;

				case DB2DbType.Time:
					v = 8;
					break;

				case DB2DbType.Timestamp:
					v = 26;
					break;

				case DB2DbType.Binary:
				case DB2DbType.Char:
					// Platform decides the limit. Example: a Char column gives 255 on MVS, 32765
					// on AS400 and 254 on any other platform.
					if (platform == DRDAPlatform.MVS)
						v = 255;
					else if (platform == DRDAPlatform.AS400)
						v = 32765;
					else v = 254;
					break;

				case DB2DbType.LongVarBinary:
				case DB2DbType.LongVarChar:
					if (platform == DRDAPlatform.MVS)
						v = 32704;
					else if (platform == DRDAPlatform.AS400)
						v = DRDAConstants.DB2TYPE_MAX_LONGVARCHAR_SIZE_AS400;
					else v = 32700;
					break;

				case DB2DbType.Graphic:
					if (platform == DRDAPlatform.MVS)
						v = 254;
					else if (platform == DRDAPlatform.AS400)
						v = DRDAConstants.DB2TYPE_MAX_GRAPHIC_SIZE_AS400;
					else v = 254;
					break;

				case DB2DbType.VarGraphic:
					if (platform == DRDAPlatform.MVS)
						v = 32704;
					else if (platform == DRDAPlatform.AS400)
						v = DRDAConstants.DB2TYPE_MAX_VARGRAPHIC_SIZE_AS400;
					else v = 32766;
					break;

				case DB2DbType.LongVarGraphic:
					if (platform == DRDAPlatform.MVS)
						v = 32704;
					else if (platform == DRDAPlatform.AS400)
						v = DRDAConstants.DB2TYPE_MAX_LONGVARGRAPHIC_SIZE_AS400;
					else v = 32700;
					break;

				case DB2DbType.Blob:
				case DB2DbType.Clob:
				case DB2DbType.DbClob:
				case DB2DbType.Xml:
					// Large objects and XML depend on the session's SqlamLevel rather than its
					// platform: level 8 or higher gives 32777, and lower levels give 32772.
					if (type.SqlamLevel >= 8)
						v = 32777;
					else
						v = 32772;
					break;

				case DB2DbType.RowID:
					v = 40;
					break;

				case DB2DbType.DecimalFloat:
					v = 16;
					break;

				default:
					// Everything not listed, VarChar and VarBinary among them, gets the generic
					// varying-length limit: 32704 on MVS, the AS400 constant there, and 32672
					// elsewhere.
					if (platform == DRDAPlatform.MVS)
						v = 32704;
					else if (platform == DRDAPlatform.AS400)
						v = DRDAConstants.DB2TYPE_MAX_VARCHAR_SIZE_AS400;
					else v = 32672;
					break;
			}
			return v;
		}

		/// <summary>
		/// The bytes a value of a fixed-length wire type takes (a bulk copy's row descriptors):
		/// a locator 4, else by its DB2 type: SMALLINT 2, INTEGER and REAL 4, BIGINT and DOUBLE
		/// 8, DECFLOAT 16, DATE 10, TIME 8, TIMESTAMP 26, ROWID 40; 0 for the others.
		/// </summary>
		internal static int GetFixedLength(DescriptorType typeCode)
		{
			// This check must come before the switch. Locator codes map to Unknown in ToDbType, so
			// without it they would return 0 instead of 4.
			if (IsLocatorCode(typeCode))
			{
				return 4;
			}
			switch (ToDbType(typeCode))
			{
				case DB2DbType.SmallInt:
					return 2;
				case DB2DbType.Integer:
				case DB2DbType.Real:
					return 4;
				case DB2DbType.BigInt:
				case DB2DbType.Double:
				case DB2DbType.Time:
					return 8;
				case DB2DbType.DecimalFloat:
					return 16;
				case DB2DbType.Date:
					return 10;
				case DB2DbType.Timestamp:
					return 26;
				case DB2DbType.RowID:
					return 40;
			}
			// Character, binary, large object, Decimal and Unknown types all reach here and get 0.
			return 0;
		}

		/// <summary> A length in characters as bytes of an encoding of the given bytes per character. </summary>
		internal static int ScaleLength(int length, int encodingFactor)
		{
			// Example: 10 characters at 3 bytes per character gives 30; a factor of 1 returns the
			// length unchanged.
			return length * encodingFactor;
		}
	}
}
