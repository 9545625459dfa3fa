/*
 * Translates between the different vocabularies the DRDA codec uses for text encodings and column
 * types. GetCodePageName turns a numeric code page into an encoding name string. ToDbType,
 * ToDb2DbType, ToDb2DbTypeFromColumn and ToDrdaColumnType convert among ADO.NET DbType, DB2DbType
 * and ProtocolCode values. ToSqlTypeName turns a DescriptorType into a SQL type name. Each method
 * is a static switch lookup with no shared state, so they can be called in any order. Inputs a
 * switch does not list fall to a default result instead of throwing.
 */
namespace JalroNia.DB2.DRDA
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Transactions;

	internal partial class CodecUtil : DrdaConstants
	{

		/// <summary>
		/// Every branch assigns name, so the initial null is always overwritten and the method
		/// never returns null. The result is only a string, and whether an encoding exists under
		/// that name is left to the caller.
		/// </summary>
		internal static string GetCodePageName(int codePage)
		{
			string name = null;
			// Several numeric ids can share one name. For example, 37, 4133 and 32805 all return
			// "IBM037", and 1250 and 5346 both return "windows-1250".
			switch (codePage) {
			case 37:
			case 4133:
			case 8229:
			case 12325:
			case 16421:
			case 20517:
			case 24613:
			case 28709:
			case 32805:
				name = "IBM037";
				break;
			case 38:
				name = "IBM038";
				break;
			case 259:
				name = "IBM-Symbols";
				break;
			case 367:
				name = "ANSI_X3.4-1968";
				break;
			case 500:
			case 49652:
			case 61711:
			case 61712:
				name = "IBM500";
				break;
			case 813:
				name = "ISO_8859-7:1987";
				break;
			case 819:
				name = "ISO_8859-1:1987";
				break;
			case 838:
				name = "IBM-Thai";
				break;
			case 858:
				name = "IBM00858";
				break;
			case 878:
				name = "KOI8-R";
				break;
			case 912:
				name = "ISO_8859-2:1987";
				break;
			case 913:
				name = "ISO_8859-3:1988";
				break;
			case 914:
				name = "ISO_8859-4:1988";
				break;
			case 915:
				name = "ISO_8859-5:1988";
				break;
			case 916:
				name = "ISO_8859-8:1988";
				break;
			case 920:
				name = "ISO_8859-9:1989";
				break;
			case 921:
				name = "iso-8859-13";
				break;
			case 923:
				name = "iso-8859-15";
				break;
			case 924:
				name = "IBM00924";
				break;
			case 941:
			case 943:
				name = "Shift_JIS";
				break;
			case 954:
				name = "EUC-JP";
				break;
			case 1051:
				name = "hp-roman8";
				break;
			case 1089:
				name = "ISO_8859-6:1987";
				break;
			case 1086:
			case 1140:
			case 1141:
			case 1142:
			case 1143:
			case 1144:
			case 1145:
			case 1146:
			case 1147:
			case 1148:
			case 1149:
				// The int is appended to the string, so 1140 becomes "IBM01140". This adds a
				// leading zero that the default branch does not add.
				name = "IBM0" + codePage;
				break;
			case 1162:
				name = "TIS-620";
				break;
			case 1200:
			case 13488:
				// 1200 and 13488 both give the big-endian UTF-16 name, and only 1202 gives the
				// little-endian one.
				name = "UTF-16BE";
				break;
			case 1202:
				name = "UTF-16LE";
				break;
			case 1208:
				name = "UTF-8";
				break;
			case 1261:
				name = "ISO-Unicode-IBM-1261";
				break;
			case 1264:
				name = "ISO-Unicode-IBM-1264";
				break;
			case 1265:
				name = "ISO-Unicode-IBM-1265";
				break;
			case 1268:
				name = "ISO-Unicode-IBM-1268";
				break;
			case 1275:
				name = "macintosh";
				break;
			case 1276:
				name = "ISO-Unicode-IBM-1276";
				break;
			case 1250:
			case 5346:
				name = "windows-1250";
				break;
			case 1251:
			case 5347:
				name = "windows-1251";
				break;
			case 1252:
			case 5348:
				name = "windows-1252";
				break;
			case 1253:
			case 5349:
				name = "windows-1253";
				break;
			case 1254:
			case 5350:
				name = "windows-1254";
				break;
			case 1255:
			case 5351:
				name = "windows-1255";
				break;
			case 1256:
			case 5352:
				name = "windows-1256";
				break;
			case 1257:
			case 5353:
				name = "windows-1257";
				break;
			case 1258:
			case 5354:
				name = "windows-1258";
				break;
			default:
				// Any unlisted id is appended to "IBM" with no padding. For example, 1047 gives
				// "IBM1047", 0 gives "IBM0" and -5 gives "IBM-5".
				name = "IBM" + codePage;
				break;
			}
			return name;
		}

    /// <summary>
    /// Maps a DB2DbType to the closest ADO.NET DbType. The Char family maps to the Ansi string
    /// types, and the Graphic family maps to the Unicode string types. Every DB2DbType value
    /// without its own case, including Unknown, returns String.
    /// </summary>
    internal static System.Data.DbType ToDbType(DB2DbType db2Type)
    {
      // Every switch branch, including default, overwrites this initial value.
      System.Data.DbType result = System.Data.DbType.AnsiString;

      switch (db2Type)
      {
        case DB2DbType.Char:
          result = System.Data.DbType.AnsiStringFixedLength;
          break;
        case DB2DbType.VarChar:
          result = System.Data.DbType.AnsiString;
          break;
        case DB2DbType.LongVarChar:
          result = System.Data.DbType.AnsiString;
          break;
        case DB2DbType.Clob:
          result = System.Data.DbType.AnsiString;
          break;
        case DB2DbType.Graphic:
          result = System.Data.DbType.StringFixedLength;
          break;
        case DB2DbType.VarGraphic:
          result = System.Data.DbType.String;
          break;
        case DB2DbType.LongVarGraphic:
          result = System.Data.DbType.String;
          break;
        case DB2DbType.DbClob:
          result = System.Data.DbType.String;
          break;
        case DB2DbType.Binary:
          result = System.Data.DbType.Binary;
          break;
        case DB2DbType.VarBinary:
          result = System.Data.DbType.Binary;
          break;
        case DB2DbType.LongVarBinary:
          result = System.Data.DbType.Binary;
          break;
        case DB2DbType.Blob:
          result = System.Data.DbType.Binary;
          break;
        case DB2DbType.SmallInt:
          result = System.Data.DbType.Int16;
          break;
        case DB2DbType.Integer:
          result = System.Data.DbType.Int32;
          break;
        case DB2DbType.BigInt:
          result = System.Data.DbType.Int64;
          break;
        case DB2DbType.Real:
          result = System.Data.DbType.Single;
          break;
        case DB2DbType.Double:
          result = System.Data.DbType.Double;
          break;
        case DB2DbType.Decimal:
          result = System.Data.DbType.Decimal;
          break;
        case DB2DbType.DecimalFloat:
          // DecimalFloat becomes Double, and ToDb2DbType maps Double back to Double. A round trip
          // through both methods therefore turns DecimalFloat into Double.
          result = System.Data.DbType.Double;
          break;
        case DB2DbType.RowID:
          result = System.Data.DbType.Binary;
          break;
        case DB2DbType.Date:
          result = System.Data.DbType.Date;
          break;
        case DB2DbType.Time:
          result = System.Data.DbType.Time;
          break;
        case DB2DbType.Timestamp:
          // Timestamp maps to DateTime, and ToDb2DbType maps DateTime back to Timestamp, so this
          // pair survives a round trip.
          result = System.Data.DbType.DateTime;
          break;
        case DB2DbType.Xml:
          result = System.Data.DbType.Xml;
          break;
        default:
          result = System.Data.DbType.String;
          break;
      }
      return result;
    }

    /// <summary>
    /// Picks a DB2DbType for a DbType. For the string and binary kinds, the choice depends on size
    /// and on whether the platform is MVS. Size is compared directly against fixed limits that
    /// differ by platform. The fixed-length and binary kinds step from a fixed type to a varying
    /// type to a large-object type as size grows. A size of zero or a negative size passes every
    /// "&lt;=" test and gets the smallest type.
    /// </summary>
    internal static DB2DbType ToDb2DbType(System.Data.DbType dbType, int size, DRDAPlatform platform)
    {
      // Every switch branch overwrites this value, so Unknown is never returned.
      DB2DbType result = DB2DbType.Unknown;

      switch (dbType)
      {
        case System.Data.DbType.String:
          // On MVS the VarGraphic limit is 16352; on other platforms it is 16383. For example, a
          // size of 16360 gives DbClob on MVS but VarGraphic elsewhere.
          if (platform == DRDAPlatform.MVS)
          {
            if (size <= 16352)
            {
              result = DB2DbType.VarGraphic;
            }
            else
            {
              result = DB2DbType.DbClob;
            }
          }
          else
          {
            if (size <= 16383)
            {
              result = DB2DbType.VarGraphic;
            }
            else
            {
              result = DB2DbType.DbClob;
            }
          }
          break;
        case System.Data.DbType.StringFixedLength:
          if (platform == DRDAPlatform.MVS)
          {
            // Fixed-length Unicode gets Graphic only up to 127 on either platform. A size of 200
            // gives VarGraphic, and a size above the platform's varying limit gives DbClob.
            if (size <= 127)
            {
              result = DB2DbType.Graphic;
            }
            else
              if (size <= 16352)
            {
              result = DB2DbType.VarGraphic;
            }
            else
            {
              result = DB2DbType.DbClob;
            }
          }
          else
          {
            if (size <= 127)
            {
              result = DB2DbType.Graphic;
            }
            else
              if (size <= 16383)
            {
              result = DB2DbType.VarGraphic;
            }
            else
            {
              result = DB2DbType.DbClob;
            }
          }
          break;
        case System.Data.DbType.AnsiString:
          if (platform == DRDAPlatform.MVS)
          {
            // The MVS VarChar limit is 32704; on other platforms it is 32672. For example, a size
            // of 32700 gives VarChar on MVS but Clob elsewhere.
            if (size <= 32704)
            {
              result = DB2DbType.VarChar;
            }
            else
            {
              result = DB2DbType.Clob;
            }
          }
          else
          {
            if (size <= 32672)
            {
              result = DB2DbType.VarChar;
            }
            else
            {
              result = DB2DbType.Clob;
            }
          }
          break;
        case System.Data.DbType.AnsiStringFixedLength:
          if (platform == DRDAPlatform.MVS)
          {
            // The fixed Char limit is 255 on MVS and 254 elsewhere. For example, a size of 255
            // gives Char on MVS but VarChar on other platforms.
            if (size <= 255)
            {
              result = DB2DbType.Char;
            }
            else
              if (size <= 32704)
            {
              result = DB2DbType.VarChar;
            }
            else
            {
              result = DB2DbType.Clob;
            }
          }
          else
          {
            if (size <= 254)
            {
              result = DB2DbType.Char;
            }
            else
              if (size <= 32672)
            {
              result = DB2DbType.VarChar;
            }
            else
            {
              result = DB2DbType.Clob;
            }
          }
          break;
        case System.Data.DbType.Binary:
          // Binary uses the same limits as AnsiStringFixedLength. It ends in Blob rather than
          // Clob, so a size of 40000 gives Blob on either platform.
          if (platform == DRDAPlatform.MVS)
          {
            if (size <= 255)
            {
              result = DB2DbType.Binary;
            }
            else
              if (size <= 32704)
            {
              result = DB2DbType.VarBinary;
            }
            else
            {
              result = DB2DbType.Blob;
            }
          }
          else
          {
            if (size <= 254)
            {
              result = DB2DbType.Binary;
            }
            else
              if (size <= 32672)
            {
              result = DB2DbType.VarBinary;
            }
            else
            {
              result = DB2DbType.Blob;
            }
          }
          break;
        // Boolean, Byte, SByte and Int16 all share SmallInt, so a column built from any of them
        // reads back as Int16 through ToDbType.
        case System.Data.DbType.Boolean:
          result = DB2DbType.SmallInt;
          break;
        case System.Data.DbType.Byte:
        case System.Data.DbType.SByte:
          result = DB2DbType.SmallInt;
          break;
        case System.Data.DbType.Int16:
          result = DB2DbType.SmallInt;
          break;
        case System.Data.DbType.Int32:
        // UInt16 fits in Integer. UInt32 and UInt64 are sent to Decimal further down, because
        // Integer and BigInt are signed and too narrow for them.
        case System.Data.DbType.UInt16:
          result = DB2DbType.Integer;
          break;
        case System.Data.DbType.Int64:
          // Int64 becomes Decimal on MVS and BigInt elsewhere. ToDrdaColumnType makes the same
          // platform split between Code484 and Code492.
          if (platform == DRDAPlatform.MVS)
          {
            result = DB2DbType.Decimal;
          }
          else
          {
            result = DB2DbType.BigInt;
          }
          break;
        case System.Data.DbType.Single:
          result = DB2DbType.Real;
          break;
        case System.Data.DbType.Double:
          result = DB2DbType.Double;
          break;
        case System.Data.DbType.Currency:
          result = DB2DbType.Decimal;
          break;
        case System.Data.DbType.Decimal:
        case System.Data.DbType.UInt32:
        case System.Data.DbType.UInt64:
          result = DB2DbType.Decimal;
          break;
        case System.Data.DbType.Date:
          result = DB2DbType.Date;
          break;
        case System.Data.DbType.DateTime:
          result = DB2DbType.Timestamp;
          break;
        case System.Data.DbType.Time:
          result = DB2DbType.Time;
          break;
        case System.Data.DbType.Xml:
          result = DB2DbType.Xml;
          break;
        default:
          // Any DbType without a case, such as Guid, Object, DateTime2 or DateTimeOffset, falls
          // back to VarChar whatever its size.
          result = DB2DbType.VarChar;
          break;
      }
      return result;
    }

    /// <summary>
    /// Maps a column's ProtocolCode, together with its binary flag and length, to a DB2DbType. Each
    /// case lists an even code with the odd code after it, and both give the same result. Codes
    /// with no case give Unknown, so callers must be ready for that value.
    /// </summary>
    internal static DB2DbType ToDb2DbTypeFromColumn(ProtocolCode code, bool isBinary, int length)
    {
      DB2DbType result = DB2DbType.Unknown;

      switch (code)
      {
        case ProtocolCode.Code384:
        case ProtocolCode.Code385:
          result = DB2DbType.Date;
          break;
        case ProtocolCode.Code388:
        case ProtocolCode.Code389:
          result = DB2DbType.Time;
          break;
        case ProtocolCode.Code392:
        case ProtocolCode.Code393:
          result = DB2DbType.Timestamp;
          break;
        case ProtocolCode.Code404:
        case ProtocolCode.Code405:
          result = DB2DbType.Blob;
          break;
        case ProtocolCode.Code408:
        case ProtocolCode.Code409:
          result = DB2DbType.Clob;
          break;
        case ProtocolCode.Code412:
        case ProtocolCode.Code413:
          result = DB2DbType.DbClob;
          break;
        case ProtocolCode.Code448:
        case ProtocolCode.Code449:
        case ProtocolCode.Code460:
        case ProtocolCode.Code461:
        case ProtocolCode.Code476:
        case ProtocolCode.Code477:
          // Only these character-style codes consult isBinary. It is what separates VarBinary from
          // VarChar, Binary from Char and LongVarBinary from LongVarChar; the code alone does not.
          if (isBinary)
            result = DB2DbType.VarBinary;
          else
            result = DB2DbType.VarChar;
          break;
        case ProtocolCode.Code452:
        case ProtocolCode.Code453:
          if (isBinary)
            result = DB2DbType.Binary;
          else
            result = DB2DbType.Char;
          break;
        case ProtocolCode.Code456:
        case ProtocolCode.Code457:
          if (isBinary)
            result = DB2DbType.LongVarBinary;
          else
            result = DB2DbType.LongVarChar;
          break;
        case ProtocolCode.Code464:
        case ProtocolCode.Code465:
          result = DB2DbType.VarGraphic;
          break;
        case ProtocolCode.Code468:
        case ProtocolCode.Code469:
          result = DB2DbType.Graphic;
          break;
        case ProtocolCode.Code472:
        case ProtocolCode.Code473:
          result = DB2DbType.LongVarGraphic;
          break;
        case ProtocolCode.Code480:
        case ProtocolCode.Code481:
          // Code480 covers both floating-point widths. A length of exactly 4 gives Real, and any
          // other length, such as 8, gives Double. ToDrdaColumnType sends both Single and Double
          // as Code480, so on the way back this length check is the only thing that tells them
          // apart.
          if (length == 4)
          {
            result = DB2DbType.Real;
          }
          else
          {
            result = DB2DbType.Double;
          }
          break;
        case ProtocolCode.Code484:
        case ProtocolCode.Code485:
        case ProtocolCode.Code488:
        case ProtocolCode.Code489:
          result = DB2DbType.Decimal;
          break;
        case ProtocolCode.Code492:
        case ProtocolCode.Code493:
          result = DB2DbType.BigInt;
          break;
        case ProtocolCode.Code496:
        case ProtocolCode.Code497:
          result = DB2DbType.Integer;
          break;
        case ProtocolCode.Code500:
        case ProtocolCode.Code501:
          result = DB2DbType.SmallInt;
          break;
        case ProtocolCode.Code504:
        case ProtocolCode.Code505:
          // Code504 and Code505 give Char without looking at isBinary, unlike Code452.
          result = DB2DbType.Char;
          break;
        case ProtocolCode.Code912:
        case ProtocolCode.Code913:
          result = DB2DbType.Binary;
          break;
        case ProtocolCode.Code996:
        case ProtocolCode.Code997:
          result = DB2DbType.DecimalFloat;
          break;
        case ProtocolCode.Code904:
        case ProtocolCode.Code905:
          result = DB2DbType.RowID;
          break;
        case ProtocolCode.Code908:
        case ProtocolCode.Code909:
          result = DB2DbType.VarBinary;
          break;
        case ProtocolCode.Code988:
        case ProtocolCode.Code989:
          result = DB2DbType.Xml;
          break;
        default:
          result = DB2DbType.Unknown;
          break;
      }
      return result;
    }

    /// <summary>
    /// Chooses the ProtocolCode used to describe a parameter of the given DbType. The same size
    /// limits and MVS split as ToDb2DbType decide between fixed, varying and large-object codes.
    /// Ansi and Unicode strings share codes here, so the Graphic kinds are never chosen on this
    /// path.
    /// </summary>
    internal static ProtocolCode ToDrdaColumnType(
      System.Data.DbType dbType,
      int sendSize,
      DRDAPlatform platform)
    {
      ProtocolCode result = ProtocolCode.Code0;
      switch (dbType)
      {
        // String and AnsiString both become Code448 up to 32704 on MVS or 32672 elsewhere, and
        // Code408 beyond that. For example, a sendSize of 40000 gives Code408 on either platform.
        case System.Data.DbType.AnsiString:
        case System.Data.DbType.String:
          if (platform == DRDAPlatform.MVS)
          {
            if (sendSize <= 32704)
            {
              result = ProtocolCode.Code448;
            }
            else
            {
              result = ProtocolCode.Code408;
            }
          }
          else
          {
            if (sendSize <= 32672)
            {
              result = ProtocolCode.Code448;
            }
            else
            {
              result = ProtocolCode.Code408;
            }
          }
          break;
        case System.Data.DbType.AnsiStringFixedLength:
        case System.Data.DbType.StringFixedLength:
          // Fixed-length strings use Code452 only up to 255 on MVS or 254 elsewhere. A sendSize of
          // 300 gives Code448.
          if (platform == DRDAPlatform.MVS)
          {
            if (sendSize <= 255)
            {
              result = ProtocolCode.Code452;
            }
            else
              if (sendSize <= 32704)
            {
              result = ProtocolCode.Code448;
            }
            else
            {
              result = ProtocolCode.Code408;
            }
          }
          else
          {
            if (sendSize <= 254)
            {
              result = ProtocolCode.Code452;
            }
            else
              if (sendSize <= 32672)
            {
              result = ProtocolCode.Code448;
            }
            else
            {
              result = ProtocolCode.Code408;
            }
          }
          break;
        case System.Data.DbType.Binary:
          if (platform == DRDAPlatform.MVS)
          {
            // Binary shares Code452 and Code448 with the character kinds but switches to Code404
            // at the large end. ToDb2DbTypeFromColumn maps Code404 to Blob and Code408 to Clob.
            if (sendSize <= 255)
            {
              result = ProtocolCode.Code452;
            }
            else
              if (sendSize <= 32704)
            {
              result = ProtocolCode.Code448;
            }
            else
            {
              result = ProtocolCode.Code404;
            }
          }
          else
          {
            if (sendSize <= 254)
            {
              result = ProtocolCode.Code452;
            }
            else
              if (sendSize <= 32672)
            {
              result = ProtocolCode.Code448;
            }
            else
            {
              result = ProtocolCode.Code404;
            }
          }
          break;
        case System.Data.DbType.Boolean:
          result = ProtocolCode.Code500;
          break;
        // Byte and SByte are sent as Code452 here, while ToDb2DbType maps them to SmallInt, which
        // this method sends as Code500.
        case System.Data.DbType.Byte:
        case System.Data.DbType.SByte:
          result = ProtocolCode.Code452;
          break;
        case System.Data.DbType.Int16:
          result = ProtocolCode.Code500;
          break;
        case System.Data.DbType.Int32:
        case System.Data.DbType.UInt16:
          result = ProtocolCode.Code496;
          break;
        case System.Data.DbType.Int64:
          if (platform == DRDAPlatform.MVS)
          {
            result = ProtocolCode.Code484;
          }
          else
          {
            result = ProtocolCode.Code492;
          }
          break;
        case System.Data.DbType.Single:
          result = ProtocolCode.Code480;
          break;
        // Double gets the same code as Single; see the length check on Code480 in
        // ToDb2DbTypeFromColumn.
        case System.Data.DbType.Double:
          result = ProtocolCode.Code480;
          break;
        case System.Data.DbType.Currency:
          result = ProtocolCode.Code484;
          break;
        case System.Data.DbType.Decimal:
        case System.Data.DbType.UInt32:
        case System.Data.DbType.UInt64:
          result = ProtocolCode.Code484;
          break;
        case System.Data.DbType.Date:
          result = ProtocolCode.Code384;
          break;
        case System.Data.DbType.DateTime:
          result = ProtocolCode.Code392;
          break;
        case System.Data.DbType.Time:
          result = ProtocolCode.Code388;
          break;
        case System.Data.DbType.Xml:
          result = ProtocolCode.Code988;
          break;
        default:
          // Any DbType without a case gets Code448, to match the VarChar default in ToDb2DbType.
          result = ProtocolCode.Code448;
          break;
      }
      return result;
    }

    /// <summary>
    /// Gives the SQL type name for a DescriptorType. Each case pairs two descriptor values, and
    /// both give the same name.
    /// </summary>
    internal static string ToSqlTypeName(DescriptorType descriptorType)
    {
      string name;

      switch (descriptorType)
      {
        // The CLOB locator and its Null variant map to "CLOB".
        case DescriptorType.Type1A:
        case DescriptorType.Type1B:
          name = "CLOB";
          break;
        case DescriptorType.Type04:
        case DescriptorType.Type05:
          name = "SMALLINT";
          break;
        case DescriptorType.Type02:
        case DescriptorType.Type03:
          name = "INTEGER";
          break;
        case DescriptorType.Type0A:
        case DescriptorType.Type0B:
          name = "FLOAT";
          break;
        case DescriptorType.Type0C:
        case DescriptorType.Type0D:
          name = "REAL";
          break;
        case DescriptorType.Type10:
        case DescriptorType.Type11:
        case DescriptorType.Type0E:
        case DescriptorType.Type0F:
          // Four descriptor values, Type10, Type11, Type0E and Type0F, all give "DECIMAL".
          name = "DECIMAL";
          break;
        case DescriptorType.Type20:
        case DescriptorType.Type21:
          name = "DATE";
          break;
        case DescriptorType.Type22:
        case DescriptorType.Type23:
          name = "TIME";
          break;
        case DescriptorType.Type24:
        case DescriptorType.Type25:
          name = "TIMESTAMP";
          break;
        case DescriptorType.Type26:
        case DescriptorType.Type27:
          // The Char, VarChar and Long VarChar families each come in three descriptor pairs: one
          // that adds "FOR BIT DATA", one plain, and one that adds "FOR MIXED DATA".
          name = "CHAR FOR BIT DATA";
          break;
        case DescriptorType.Type30:
        case DescriptorType.Type31:
          name = "CHAR";
          break;
        case DescriptorType.Type3C:
        case DescriptorType.Type3D:
          name = "CHAR FOR MIXED DATA";
          break;
        case DescriptorType.Type28:
        case DescriptorType.Type29:
          name = "VARCHAR FOR BIT DATA";
          break;
        case DescriptorType.Type32:
        case DescriptorType.Type33:
          name = "VARCHAR";
          break;
        case DescriptorType.Type3E:
        case DescriptorType.Type3F:
          name = "VARCHAR FOR MIXED DATA";
          break;
        case DescriptorType.Type2A:
        case DescriptorType.Type2B:
          name = "LONG VARCHAR FOR BIT DATA";
          break;
        case DescriptorType.Type34:
        case DescriptorType.Type35:
          name = "LONG VARCHAR";
          break;
        case DescriptorType.Type40:
        case DescriptorType.Type41:
          name = "LONG VARCHAR FOR MIXED DATA";
          break;
        case DescriptorType.Type36:
        case DescriptorType.Type37:
          name = "GRAPHIC";
          break;
        case DescriptorType.Type38:
        case DescriptorType.Type39:
          name = "VARGRAPHIC";
          break;
        case DescriptorType.Type3A:
        case DescriptorType.Type3B:
          name = "LONG VARGRAPHIC";
          break;
        case DescriptorType.TypeBA:
        case DescriptorType.TypeBB:
          name = "DECFLOAT";
          break;
        default:
          // Any descriptor without a case reads as "VARCHAR", so an unlisted type is named as
          // VARCHAR here rather than reported as unknown.
          name = "VARCHAR";
          break;
      }
      return name;
    }
  }
}
