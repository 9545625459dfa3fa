/*
 * Static lookup and conversion helpers for a DB2 client speaking DRDA: they turn protocol codes
 * into readable names, map between four type systems (DRDAType wire codes, DB2Type codes, the
 * DB2DbType enum and System.Data.DbType), and convert IBM hexadecimal floating point bytes into
 * IEEE float and double values. No instance state exists; the static constructor fills two
 * Hashtables once, and only DB2DbType2SQLTypeName and SQLTypeName2DB2DbType read them. Several
 * mappings take a DRDAPlatform, with MVS, and in some methods AS400, getting their own length
 * limits and every other platform a shared default. Nullability of DRDAType codes is handled by
 * arithmetic on the code's parity, not by separate tables.
 */
namespace JalroNia.DB2.DRDA {
    using System;

	/// <summary>
	/// Derives from DRDAConstants, so limits such as DB2TYPE_MAX_VARCHAR_SIZE_AS400 and
	/// DB2TYPE_MAX_DBCLOB_SIZE_UDB can be used below without qualification. Every field and method
	/// declared here is static, so an instance made with the internal constructor has nothing of
	/// its own to hold.
	/// </summary>
	internal class DRDAUtil : DRDAConstants {
        internal const string footprint="$Revision:   1.22  $";

        /// <summary>
        /// Maps each DB2DbType to one canonical SQL type name, 23 entries in all. A type without an
        /// entry, such as Unknown, makes DB2DbType2SQLTypeName return null. Only the static
        /// constructor writes to it.
        /// </summary>
        private static System.Collections.Hashtable DB2DbType2SQL;
        /// <summary>
        /// Reverse table keyed by upper-case SQL type spellings, including synonyms such as DEC,
        /// NUM and INT and the FOR SBCS DATA or FOR MIXED DATA variants, so several keys point at
        /// one DB2DbType. Keys must match exactly, inner spaces included, because
        /// SQLTypeName2DB2DbType only trims and upper-cases its input before the lookup.
        /// </summary>
        private static System.Collections.Hashtable SQL2DB2DbType;
        
        /// <summary>
        /// Has nothing to initialise: every member used by callers is static and reachable without
        /// an instance.
        /// </summary>
        internal DRDAUtil() {
        }

        /// <summary>
        /// Runs once, before the first use of any static member, so both tables are complete before
        /// either lookup can read them. Hashtable.Add throws on a duplicate key, so an alias
        /// repeated in either list would make the type initializer fail and leave every static
        /// member of the class unusable; each new synonym must be a fresh string.
        /// </summary>
        static DRDAUtil() {
            // Both tables use default hashing and equality, so string keys match case-sensitively
            // and character for character; that is why SQLTypeName2DB2DbType upper-cases its
            // argument before the lookup.
            DB2DbType2SQL = new System.Collections.Hashtable();
            SQL2DB2DbType = new System.Collections.Hashtable();

            // One name per type: the string given here is what DB2DbType2SQLTypeName returns, and
            // each of these 23 strings is also a key in the reverse table below that maps back to
            // the same DB2DbType, so a round trip through both lookups returns the starting value.
            DB2DbType2SQL.Add(DB2DbType.BigInt, "BIGINT");
            // The binary kinds are named as their character counterparts plus FOR BIT DATA, so
            // Binary, VarBinary and LongVarBinary are told apart from Char, VarChar and
            // LongVarChar only by that suffix.
            DB2DbType2SQL.Add(DB2DbType.Binary, "CHAR FOR BIT DATA");
            DB2DbType2SQL.Add(DB2DbType.Blob, "BLOB");
            DB2DbType2SQL.Add(DB2DbType.Char, "CHAR");
            DB2DbType2SQL.Add(DB2DbType.Clob, "CLOB");
            DB2DbType2SQL.Add(DB2DbType.DataLink, "DATALINK");
            DB2DbType2SQL.Add(DB2DbType.Date, "DATE");
            DB2DbType2SQL.Add(DB2DbType.DbClob, "DBCLOB");
            DB2DbType2SQL.Add(DB2DbType.Decimal, "DECIMAL");
            DB2DbType2SQL.Add(DB2DbType.Double, "DOUBLE");
            DB2DbType2SQL.Add(DB2DbType.Graphic, "GRAPHIC");
            DB2DbType2SQL.Add(DB2DbType.Integer, "INTEGER");
            // LongVarBinary and LongVarChar use the unspaced LONGVARCHAR spelling, while
            // LongVarGraphic is written LONG VARGRAPHIC with a space; the reverse table accepts
            // both spellings only for the graphic kind.
            DB2DbType2SQL.Add(DB2DbType.LongVarBinary, "LONGVARCHAR FOR BIT DATA");
            DB2DbType2SQL.Add(DB2DbType.LongVarChar, "LONGVARCHAR");
            DB2DbType2SQL.Add(DB2DbType.LongVarGraphic, "LONG VARGRAPHIC");
            DB2DbType2SQL.Add(DB2DbType.Real, "REAL");
            DB2DbType2SQL.Add(DB2DbType.RowID, "ROWID");
            DB2DbType2SQL.Add(DB2DbType.SmallInt, "SMALLINT");
            DB2DbType2SQL.Add(DB2DbType.Time, "TIME");
            DB2DbType2SQL.Add(DB2DbType.Timestamp, "TIMESTAMP");
            DB2DbType2SQL.Add(DB2DbType.VarBinary, "VARCHAR FOR BIT DATA");
            DB2DbType2SQL.Add(DB2DbType.VarChar, "VARCHAR");
            DB2DbType2SQL.Add(DB2DbType.VarGraphic, "VARGRAPHIC");

            // Aliases accepted on the way in. Many of them collapse onto one DB2DbType, so going
            // back through DB2DbType2SQL yields the canonical name, e.g. "NUMERIC" becomes Decimal
            // and then "DECIMAL", and "CHARACTER VARYING" becomes VarChar and then "VARCHAR".
            SQL2DB2DbType.Add("BIGINT", DB2DbType.BigInt);
            SQL2DB2DbType.Add("CHAR FOR BIT DATA", DB2DbType.Binary);
            SQL2DB2DbType.Add("BLOB", DB2DbType.Blob);
            SQL2DB2DbType.Add("BINARY LARGE OBJECT", DB2DbType.Blob);
            SQL2DB2DbType.Add("CHAR", DB2DbType.Char);
            // The FOR SBCS DATA and FOR MIXED DATA qualifiers are accepted but dropped: such names
            // map to the same Char, Clob or VarChar as the bare name, so the subtype cannot be
            // read from the result.
            SQL2DB2DbType.Add("CHAR FOR SBCS DATA", DB2DbType.Char);
            SQL2DB2DbType.Add("CHAR FOR MIXED DATA", DB2DbType.Char);
            SQL2DB2DbType.Add("CHARACTER", DB2DbType.Char);
            SQL2DB2DbType.Add("CHARACTER FOR SBCS DATA", DB2DbType.Char);
            SQL2DB2DbType.Add("CHARACTER FOR MIXED DATA", DB2DbType.Char);
            SQL2DB2DbType.Add("CLOB", DB2DbType.Clob);
            SQL2DB2DbType.Add("CHARACTER LARGE OBJECT", DB2DbType.Clob);
            SQL2DB2DbType.Add("CHAR LARGE OBJECT", DB2DbType.Clob);
            SQL2DB2DbType.Add("CLOB FOR SBCS DATA", DB2DbType.Clob);
            SQL2DB2DbType.Add("CHARACTER LARGE OBJECT FOR SBCS DATA", DB2DbType.Clob);
            SQL2DB2DbType.Add("CHAR LARGE OBJECT FOR SBCS DATA", DB2DbType.Clob);
            SQL2DB2DbType.Add("CLOB FOR MIXED DATA", DB2DbType.Clob);
            SQL2DB2DbType.Add("CHARACTER LARGE OBJECT FOR MIXED DATA", DB2DbType.Clob);
            SQL2DB2DbType.Add("CHAR LARGE OBJECT FOR MIXED DATA", DB2DbType.Clob);
            SQL2DB2DbType.Add("DATALINK", DB2DbType.DataLink);
            SQL2DB2DbType.Add("DATE", DB2DbType.Date);
            SQL2DB2DbType.Add("DBCLOB", DB2DbType.DbClob);
            SQL2DB2DbType.Add("DOUBLE-BYTE CHARACTER LARGE OBJECT", DB2DbType.DbClob);
            // DEC, NUM and NUMERIC are synonyms of DECIMAL. FLOAT is not a key, so among the
            // floating types only DOUBLE, DOUBLE PRECISION and REAL are recognised.
            SQL2DB2DbType.Add("DECIMAL", DB2DbType.Decimal);
            SQL2DB2DbType.Add("DEC", DB2DbType.Decimal);
            SQL2DB2DbType.Add("NUM", DB2DbType.Decimal);
            SQL2DB2DbType.Add("NUMERIC", DB2DbType.Decimal);
            SQL2DB2DbType.Add("DOUBLE", DB2DbType.Double);
            SQL2DB2DbType.Add("DOUBLE PRECISION", DB2DbType.Double);
            SQL2DB2DbType.Add("GRAPHIC", DB2DbType.Graphic);
            SQL2DB2DbType.Add("INT", DB2DbType.Integer);
            SQL2DB2DbType.Add("INTEGER", DB2DbType.Integer);
            SQL2DB2DbType.Add("LONGVARCHAR FOR BIT DATA", DB2DbType.LongVarBinary);
            SQL2DB2DbType.Add("LONGVARCHAR", DB2DbType.LongVarChar);
            SQL2DB2DbType.Add("LONGVARGRAPHIC", DB2DbType.LongVarGraphic);
            SQL2DB2DbType.Add("LONG VARGRAPHIC", DB2DbType.LongVarGraphic);
            SQL2DB2DbType.Add("REAL", DB2DbType.Real);
            SQL2DB2DbType.Add("ROWID", DB2DbType.RowID);
            SQL2DB2DbType.Add("SMALLINT", DB2DbType.SmallInt);
            SQL2DB2DbType.Add("TIME", DB2DbType.Time);
            SQL2DB2DbType.Add("TIMESTAMP", DB2DbType.Timestamp);
            // Varying bit data accepts VARCHAR, CHARACTER VARYING and CHAR VARYING followed by FOR
            // BIT DATA; these keys are separate from the plain ones, so the suffix must be present
            // in the input for a VarBinary result.
            SQL2DB2DbType.Add("VARCHAR FOR BIT DATA", DB2DbType.VarBinary);
            SQL2DB2DbType.Add("CHARACTER VARYING FOR BIT DATA", DB2DbType.VarBinary);
            SQL2DB2DbType.Add("CHAR VARYING FOR BIT DATA", DB2DbType.VarBinary);
            SQL2DB2DbType.Add("VARCHAR", DB2DbType.VarChar);
            SQL2DB2DbType.Add("CHARACTER VARYING", DB2DbType.VarChar);
            SQL2DB2DbType.Add("CHAR VARYING", DB2DbType.VarChar);
            SQL2DB2DbType.Add("VARCHAR FOR SBCS DATA", DB2DbType.VarChar);
            SQL2DB2DbType.Add("CHARACTER VARYING FOR SBCS DATA", DB2DbType.VarChar);
            SQL2DB2DbType.Add("CHAR VARYING FOR SBCS DATA", DB2DbType.VarChar);
            SQL2DB2DbType.Add("VARCHAR FOR MIXED DATA", DB2DbType.VarChar);
            SQL2DB2DbType.Add("CHARACTER VARYING FOR MIXED DATA", DB2DbType.VarChar);
            SQL2DB2DbType.Add("CHAR VARYING FOR MIXED DATA", DB2DbType.VarChar);
            SQL2DB2DbType.Add("VARGRAPHIC", DB2DbType.VarGraphic);
            SQL2DB2DbType.Add("GRAPHIC VARYING", DB2DbType.VarGraphic);
        }

        /// <summary>
        /// Returns the fixed text for a numeric SQL function code. Several codes share text: 0x0015
        /// and 0x0029 both give "SELECT", and 0x0026/0x0036 and 0x002a/0x0037 give the same dynamic
        /// cursor texts, so the text cannot be turned back into a unique code. Any value without a
        /// case, including gaps such as 0x0005, reaches the default.
        /// </summary>
        internal static string TranslateFcode(int fcode) {
            switch(fcode) {
                case 0x0001: return "ALLOCATE CURSOR";
                case 0x0002: return "ALLOCATE DESCRIPTOR";
                case 0x0003: return "ALTER DOMAIN";
                case 0x0004: return "ALTER TABLE";
                case 0x0006: return "CREATE ASSERTION";
                case 0x0007: return "CALL";
                case 0x0008: return "CREATE CHARACTER SET";
                case 0x0009: return "CLOSE CURSOR";
                case 0x000a: return "CREATE COLLATION";
                case 0x000b: return "COMMIT WORK";
                case 0x000d: return "CONNECT";
                case 0x000f: return "DEALLOCATE DESCRIPTOR";
                case 0x0010: return "DEALLOCATE PREPARE";
                case 0x0011: return "ALTER ROUTINE";
                case 0x0012: return "DELETE CURSOR";
                case 0x0013: return "DELETE WHERE";
                case 0x0014: return "DESCRIBE";
                case 0x0015: return "SELECT";
                case 0x0016: return "DISCONNECT";
                case 0x0017: return "CREATE DOMAIN";
                case 0x0018: return "DROP ASSERTION";
                case 0x0019: return "DROP CHARACTER SET";
                case 0x001a: return "DROP COLLATION";
                case 0x001b: return "DROP DOMAIN";
                case 0x001d: return "DROP ROLE";
                case 0x001e: return "DROP ROUTINE";
                case 0x001f: return "DROP SCHEMA";
                case 0x0020: return "DROP TABLE";
                case 0x0021: return "DROP TRANSLATION";
                case 0x0022: return "DROP TRIGGER";
                case 0x0023: return "DROP TYPE";
                case 0x0024: return "DROP VIEW";
                case 0x0025: return "DYNAMIC CLOSE";
                case 0x0026: return "DYNAMIC DELETE CURSOR";
                case 0x0027: return "DYNAMIC FETCH";
                case 0x0028: return "DYNAMIC OPEN";
                case 0x0029: return "SELECT";
                case 0x002a: return "DYNAMIC UPDATE CURSOR";
                case 0x002b: return "EXECUTE IMMEDIATE";
                case 0x002c: return "EXECUTE";
                case 0x002d: return "FETCH";
                case 0x002f: return "GET DESCRIPTOR";
                case 0x0030: return "GRANT";
                case 0x0031: return "GRANT ROLE";
                case 0x0032: return "INSERT";
                case 0x0035: return "OPEN";
                case 0x0036: return "DYNAMIC DELETE CURSOR";
                case 0x0037: return "DYNAMIC UPDATE CURSOR";
                case 0x0038: return "PREPARE";
                case 0x0039: return "RELEASE SAVEPOINT";
                case 0x003a: return "RETURN";
                case 0x003b: return "REVOKE";
                case 0x003c: return "ALTER TYPE";
                case 0x0042: return "SET CATALOG";
                case 0x0045: return "SET CURRENT_PATH";
                case 0x0046: return "SET DESCRIPTOR";
                case 0x0048: return "SET NAMES";
                case 0x004a: return "SET SCHEMA";
                case 0x0055: return "SELECT CURSOR";
                case 0x0062: return "FREE LOCATOR";
                case 0x0063: return "HOLD LOCATOR";
                case 0x0065: return "DECLARE CURSOR";
                case 0x0073: return "DROP ORDERING";
                case 0x0074: return "DROP TRANSFORM";
                case 0x0076: return "SET TRANSFORM GROUP";
                default: 
                    // Formats the unmatched code as at least four upper-case hex digits, e.g. 5
                    // gives "Unknown ISO SQL function code: 0x0005"; a value above 0xFFFF prints
                    // more digits, and a negative int prints its eight-digit two's complement,
                    // e.g. -1 gives 0xFFFFFFFF.
                    return "Unknown ISO SQL function code: 0x" + fcode.ToString("X4");
            }

        }

        // Not all possible codepoints are implemented in this method.
        internal static string GetCodePointShortName(Int16 codePoint) {
            // Returns the short mnemonic for a code point. C# requires case labels to be distinct
            // constants, so a code point can appear only once in this switch, and listing one
            // twice is a compile error rather than a silent override; the order of the cases
            // carries no meaning.
            switch(codePoint) {
                case 0x220D: return "ABNUOWRM";
                case 0x2001: return "ACCRDB";
                case 0x2201: return "ACCRDBRM";
                case 0x2161: return "ARMCORR";
                case 0x2159: return "ATMIND";
                case 0x2002: return "BGNBND";
                case 0x2208: return "BGNBNDRM";
                case 0x211B: return "BNDCHKEXS";
                case 0x2421: return "BNDCHKONL";
                case 0x211D: return "BNDCRTCTL";
                case 0x2423: return "BNDERRALW";
                case 0x2130: return "BNDEXPOPT";
                case 0x241D: return "BNDEXSOPT";
                case 0x241C: return "BNDEXSRQR";
                case 0x2422: return "BNDNERALW";
                case 0x2405: return "BNDOPT";
                case 0x2144: return "BNDOPTNM";
                case 0x2145: return "BNDOPTVL";
                case 0x2004: return "BNDSQLSTT";
                case 0x2126: return "BNDSTTASM";
                case 0x215C: return "BUFINSIND";
                case 0x2005: return "CLSQRY";
                case 0x2107: return "CMDSRCID";
                case 0x221D: return "CMDVLTRM";
                case 0x2225: return "CMMRQSRM";
                case 0x2143: return "CMMTYP";
                case 0x2006: return "CNTQRY";
                case 0x2135: return "CRRTKN";
                case 0x2433: return "CSTBITS";
                case 0x2435: return "CSTMBCS";
                case 0x2434: return "CSTSBCS";
                case 0x2432: return "CSTSYSDFT";
                case 0x243D: return "DECDELCMA";
                case 0x243C: return "DECDELPRD";
                case 0x2106: return "DECPRC";
                case 0x2400: return "DFTDATFMT";
                case 0x241E: return "DFTPKG";
                case 0x2128: return "DFTRDBCOL";
                case 0x2401: return "DFTTIMFMT";
                case 0x212F: return "DGRIOPRL";
                case 0x2160: return "DIAGLVL";
                case 0x2402: return "DMYBLKDATFMT";
                case 0x2403: return "DMYCMADATFMT";
                case 0x2404: return "DMYHPNDATFMT";
                case 0x2406: return "DMYPRDDATFMT";
                case 0x2409: return "DMYSLHDATFMT";
                case 0x2007: return "DRPPKG";
                case 0x2101: return "DSCERRCD";
                case 0x220A: return "DSCINVRM";
                case 0x2012: return "DSCRDBTBL";
                case 0x2008: return "DSCSQLSTT";
                case 0x220E: return "DTAMCHRM";
                case 0x210B: return "DUPQRYOK";
                case 0x1909: return "ENCALG";
                case 0x190A: return "ENCKEYLEN";
                case 0x2009: return "ENDBND";
                case 0x1902: return "ENDCHNTYP";
                case 0x220B: return "ENDQRYRM";
                case 0x220C: return "ENDUOWRM";
                case 0x1901: return "ETIME";
                case 0x242B: return "EURDATFMT";
                case 0x2430: return "EURTIMFMT";
                case 0x200A: return "EXCSQLIMM";
                case 0x2014: return "EXCSQLSET";
                case 0x200B: return "EXCSQLSTT";
                case 0x243B: return "EXPALL";
                case 0x243A: return "EXPNON";
                case 0x2459: return "EXPREOPT";
                case 0x240A: return "EXPYES";
                case 0x2118: return "FDODSCOFF";
                case 0x2119: return "FDODTAOFF";
                case 0x212B: return "FDOPRMOFF";
                case 0x212A: return "FDOTRPOFF";
                case 0x2418: return "FIXROWPRC";
                case 0x2410: return "FRCFIXROW";
                case 0x240C: return "HMSBLKTIMFMT";
                case 0x240D: return "HMSCLNTIMFMT";
                case 0x2416: return "HMSCMATIMFMT";
                case 0x2428: return "HMSPRDTIMFMT";
                case 0x2003: return "INTRDBRQS";
                case 0x2210: return "INTTKNRM";
                case 0x2429: return "ISODATFMT";
                case 0x2443: return "ISOLVLALL";
                case 0x2441: return "ISOLVLCHG";
                case 0x2442: return "ISOLVLCS";
                case 0x2445: return "ISOLVLNC";
                case 0x2444: return "ISOLVLRR";
                case 0x242E: return "ISOTIMFMT";
                case 0x242C: return "JISDATFMT";
                case 0x2431: return "JISTIMFMT";
                case 0x242D: return "JULBLKDATFMT";
                case 0x243F: return "JULCMADATFMT";
                case 0x2440: return "JULHPNDATFMT";
                case 0x2446: return "JULPRDDATFMT";
                case 0x2447: return "JULSLHDATFMT";
                case 0x1C02: return "KERSECPPL";
                case 0x2417: return "LMTBLKPRC";
                case 0x2448: return "LOCDATFMT";
                case 0x2449: return "LOCTIMFMT";
                case 0x2141: return "MAXBLKEXT";
                case 0x2140: return "MAXRSLCNT";
                case 0x2127: return "MAXSCTNBR";
                case 0x244A: return "MDYBLKDATFMT";
                case 0x244B: return "MDYCMADATFMT";
                case 0x2451: return "MDYHPNDATFMT";
                case 0x2452: return "MDYPRDDATFMT";
                case 0x2453: return "MDYSLHDATFMT";
                case 0x1C03: return "MGRLVLOVR";
                case 0x1900: return "MONITOR";
                case 0x1C00: return "MONITORRD";
                case 0x213A: return "NBRROW";
                case 0x2212: return "OPNQFLRM";
                case 0x200C: return "OPNQRY";
                case 0x2205: return "OPNQRYRM";
                case 0x2111: return "OUTEXP";
                case 0x2415: return "OUTOVR";
                case 0x2147: return "OUTOVROPT";
                case 0x2425: return "PPKGATHKP";
                case 0x211E: return "PKGATHOPT";
                case 0x213F: return "PKGATHRUL";
                case 0x2424: return "PKGATHRVK";
                case 0x2206: return "PKGBNARM";
                case 0x2209: return "PKGBPARM";
                case 0x210D: return "PKGCNSTKN";
                case 0x2125: return "PKGDFTCST";
                case 0x2109: return "PKGID";
                case 0x2124: return "PKGISOLVL";
                case 0x210A: return "PKGNAM";
                case 0x2113: return "PKGNAMCSN";
                case 0x2112: return "PKGNAMCT";
                case 0x2131: return "PKGOWNID";
                case 0x241F: return "PKGRPLALW";
                case 0x2420: return "PKGRPLNA";
                case 0x211C: return "PPKGRPLOPT";
                case 0x212D: return "PKGRPLVRS";
                case 0x210C: return "PKGSN";
                case 0x2139: return "PKGSNLST";
                case 0x1C04: return "PKTOBJ";
                case 0x190F: return "PLGINCNT";
                case 0x190D: return "PLGINID";
                case 0x1910: return "PLGINLSE";
                case 0x191E: return "PLGINLST";
                case 0x191C: return "PLGINNM";
                case 0x1911: return "PLGINPPL";
                case 0x2138: return "PRCNAM";
                case 0x2104: return "PRDDTA";
                case 0x1905: return "PRPHRCLST";
                case 0x200D: return "PRPSQLSTT";
                case 0x2167: return "PRPSTTKP";
                case 0x2149: return "QRYATTSCR";
                case 0x214A: return "QRYATTSET";
                case 0x2157: return "QRYATTSNS";
                case 0x2150: return "QRYATTUPD";
                case 0x2132: return "QRYBLKCTL";
                case 0x215F: return "QRYBLKFCT";
                case 0x2154: return "QRYBLKRST";
                case 0x2114: return "QRYBLKSZ";
                case 0x2133: return "QRYBLKTYP";
                case 0x215D: return "QRYCLSIMP";
                case 0x215E: return "QRYCLSRLS";
                case 0x241A: return "QRYDSC";
                case 0x241B: return "QRYDTA";
                case 0x215B: return "QRYINSID";
                case 0x2202: return "QRYNOPRM";
                case 0x220F: return "QRYPOPRM";
                case 0x2102: return "QRYPRCTYP";
                case 0x213D: return "QRYROWNBR";
                case 0x2156: return "QRYROWSET";
                case 0x2153: return "QRYROWSNS";
                case 0x2155: return "QRYRTNDTA";
                case 0x2152: return "QRYSCRORN";
                case 0x240F: return "RDB";
                case 0x210F: return "RDBACCCL";
                case 0x2207: return "RDBACCRM";
                case 0x221A: return "RDBAFLRM";
                case 0x211A: return "RDBALWUPD";
                case 0x2203: return "RDBATHRM";
                case 0x200E: return "RDBCMM";
                case 0x2105: return "RDBCMTOK";
                case 0x2108: return "RDBCOLID";
                case 0x2103: return "RDBINTTKN";
                case 0x2204: return "RDBNACRM";
                case 0x2110: return "RDBNAM";
                case 0x2211: return "RDBNFNRM";
                case 0x200F: return "RDBRLLBCK";
                case 0x2438: return "RDBRLSCMM";
                case 0x2439: return "RDBRLSCNV";
                case 0x2129: return "RDBRLSOPT";
                case 0x2218: return "RDBUPDRM";
                case 0x2010: return "REBIND";
                case 0x1908: return "RESPKTSZ";
                case 0x2142: return "RSLSETFLG";
                case 0x2219: return "RSLSETRM";
                case 0x2148: return "RTNEXTDTA";
                case 0x210E: return "RTNSETSTT";
                case 0x2116: return "RTNSQLDA";
                case 0x190B: return "SECTKNOVR";
                case 0x2407: return "SQLAM";
                case 0x2450: return "SQLATTR";
                case 0x2408: return "SQLCARD";
                case 0x240B: return "SQLCINRD";
                case 0x211F: return "SQLCSRHLD";
                case 0x2411: return "SQLDARD";
                case 0x2412: return "SQLDTA";
                case 0x2413: return "SQLDTARD";
                case 0x2213: return "SQLERRRM";
                case 0x243E: return "SQLOBJNAM";
                case 0x240E: return "SQLRSLRD";
                case 0x2414: return "SQLSTT";
                case 0x2117: return "SQLSTTNBR";
                case 0x2419: return "SQLSTTVRB";
                case 0x244C: return "SRVLCNT";
                case 0x244D: return "SRVLSRV";
                case 0x244E: return "SRVLST";
                case 0x244F: return "SRVPRTY";
                case 0x2426: return "STRDELAP";
                case 0x2427: return "STRDELDQ";
                case 0x2437: return "STTASMEUI";
                case 0x2122: return "STTDATFMT";
                case 0x2121: return "STTDECDEL";
                case 0x2436: return "STTSCCCLS";
                case 0x2120: return "STTSTRDEL";
                case 0x2123: return "STTTIMFMT";
                case 0x1912: return "TCPPORTHOST";
                case 0x1907: return "TIMEOUT";
                case 0x2146: return "TYPSQLDA";
                case 0x2115: return "UOWDSP";
                case 0x242A: return "USADATFMT";
                case 0x242F: return "USATIMFMT";
                case 0x1903: return "XAFLAGS";
                case 0x1C01: return "XAMGR";
                case 0x1904: return "XARETVAL";
                case 0x1906: return "XIDCNT";
                case 0x2454: return "YMDBLKDATFMT";
                case 0x2455: return "YMDCMADATFMT";
                case 0x2456: return "YMDHPNDATFMT";
                case 0x2457: return "YMDPRDDATFMT";
                case 0x2458: return "YMDSLHDATFMT";
                case 0x003E: return "ACCDMG";
                case 0x106D: return "ACCSEC";
                case 0x14AC: return "ACCSECRD";
                case 0x1403: return "AGENT";
                case 0x1232: return "AGNPRMRM";
                case 0x1803: return "BGNATMCHN";
                case 0x119D: return "CCSIDDBC";
                case 0x119E: return "CCSIDMBC";
                case 0x14CC: return "CCSIDMGR";
                case 0x119C: return "CCSIDSBC";
                case 0x121C: return "CMDATHRM";
                case 0x1254: return "CMDCHKRM";
                case 0x124B: return "CMDCMPRM";
                case 0x1250: return "CMDNSPRM";
                case 0x1408: return "CMNMGR";
                case 0x1474: return "CMNTCPIP";
                case 0x1070: return "CNNTKN";
                case 0x000C: return "CODPNT";
                case 0x119B: return "DEPERRCD";
                case 0x1804: return "ENDATMCHN";
                case 0x1041: return "EXCSAT";
                case 0x1443: return "EXCSATRD";
                case 0x146C: return "EXTDTA";
                case 0x115E: return "EXTNAM";
                case 0x0010: return "FDODSC";
                case 0x147A: return "FDODTA";
                case 0x147B: return "FDOEXT";
                case 0x1480: return "FDOOBJ";
                case 0x147D: return "FDOOFF";
                case 0x1186: return "FORGET";
                case 0x11E8: return "IPADDR";
                case 0x1184: return "LOGNAME";
                case 0x1185: return "LOGTSTMP";
                case 0x1456: return "MANAGER";
                case 0x1218: return "MGRDEPRM";
                case 0x1442: return "MGRLVL";
                case 0x1404: return "MGRLVLLS";
                case 0x1473: return "MGRLVLN";
                case 0x1210: return "MGRLVLRM";
                case 0x1452: return "MGRNAM";
                case 0x11DE: return "NEWPASSWORD";
                case 0x1253: return "OBJNSPRM";
                case 0x11A1: return "PASSWORD";
                case 0x119A: return "PKGDFTCC";
                case 0x113F: return "PRCCNVCD";
                case 0x1245: return "PRCCNVRM";
                case 0x112E: return "PRDID";
                case 0x1251: return "PRMNSPRM";
                case 0x119F: return "RLSCONV";
                case 0x1438: return "RQSCRR";
                case 0x1233: return "RSCLMTRM";
                case 0x112D: return "RSCNAM";
                case 0x111F: return "RSCTYP";
                case 0x1127: return "RSNCOD";
                case 0x14C1: return "RSYNCMGR";
                case 0x11EA: return "RSYNCTYP";
                case 0x106E: return "SECCHK";
                case 0x11A4: return "SECCHKCD";
                case 0x1219: return "SECCHKRM";
                case 0x11A2: return "SECMEC";
                case 0x1440: return "SECMGR";
                case 0x1196: return "SECMGRNM";
                case 0x11DC: return "SECTKN";
                case 0x1805: return "SDPKT";
                case 0x115D: return "SPVNAM";
                case 0x1147: return "SRVCLSNM";
                case 0x1153: return "SRVDGN";
                case 0x116D: return "SRVNAM";
                case 0x115A: return "SRVRLSLV";
                case 0x1409: return "STGLMT";
                case 0x143C: return "SUPERVISOR";
                case 0x11B4: return "SVCERRNO";
                case 0x1149: return "SVRCOD";
                case 0x1248: return "SYNCCRD";
                case 0x1055: return "SYNCCTL";
                case 0x106F: return "SYNCLOG";
                case 0x14C0: return "SYNCPTMGR";
                case 0x126D: return "SYNCRRD";
                case 0x1069: return "SYNCRSY";
                case 0x1187: return "SYNCTYPE";
                case 0x114A: return "SYNERRCD";
                case 0x124C: return "SYNTAXRM";
                case 0x11DD: return "TCPHOST";
                case 0x125F: return "TRGNSPRM";
                case 0x0029: return "TYPDEF";
                case 0x002F: return "TYPDEFNAM";
                case 0x0035: return "TYPDEFOVR";
                case 0x0030: return "TYPFMLNM";
                case 0x11AA: return "UOWID";
                case 0x11AC: return "UOWSTATE";
                case 0x11A0: return "USRID";
                case 0x1252: return "VALNSPRM";
                case 0x1144: return "VRSNAM";
                case 0x1801: return "XID";
                case 0x1802: return "XIDSHR";
                default: 
                    // A code point without a case comes back as its hex value, e.g. 0x1234 gives
                    // "0x1234". For an Int16 the X4 format yields exactly four digits even for
                    // negative values, so -1 shows as "0xFFFF".
                    return "0x" + codePoint.ToString("X4");
            }
        }

        // Not all possible codepoints are implemented in this method.
        internal static string GetCodePointLongName(Int16 codePoint) {
            // Gives the descriptive name for a code point. This switch is separate from the
            // short-name one, so a code point added to only one of them gives GetCodePointFullName
            // a real name paired with the other method's fallback.
            switch(codePoint) {
                case 0x220D: return "Abnormal End Unit of Work Condition";
                case 0x2001: return "Access Relational Database";
                case 0x2201: return "Access Relational Database Reply Message";
                case 0x2161: return "ARM Correlator";
                case 0x2159: return "Atomicity Indicator";
                case 0x2002: return "Begin Binding a Package";
                case 0x2208: return "Begin Binding Error";
                case 0x211B: return "Bind Existence Checking";
                case 0x2421: return "Bind Check Only";
                case 0x211D: return "Bind Package Creation Control";
                case 0x2423: return "Bind Errors Allowed";
                case 0x2130: return "Bind Explain Option";
                case 0x241D: return "Bind Object Existence Optional";
                case 0x241C: return "Bind Object Existence Required";
                case 0x2422: return "Bind No Errors Allowed";
                case 0x2405: return "Bind Option";
                case 0x2144: return "Bind Option Name";
                case 0x2145: return "Bind Option Value";
                case 0x2004: return "Bind SQL Statement to a Package";
                case 0x2126: return "Bind SQL Statement Assumptions";
                case 0x215C: return "Buffered Insert Indicator";
                case 0x2005: return "Close Query";
                case 0x2107: return "Command Source Identifier";
                case 0x221D: return "Command Violation";
                case 0x2225: return "Commitment Request";
                case 0x2143: return "Commitment Request Type";
                case 0x2006: return "Continue Query";
                case 0x2135: return "Correlation Token";
                case 0x2433: return "Character Subtype Bits";
                case 0x2435: return "Character Subtype MBCS";
                case 0x2434: return "Character Subtype SBCS";
                case 0x2432: return "Character Subtype System Default";
                case 0x243D: return "Decimal Delimiter Is Comma";
                case 0x243C: return "Decimal Delimiter Is Period";
                case 0x2106: return "Decimal Precision";
                case 0x2400: return "Default Date Format";
                case 0x241E: return "Package Default";
                case 0x2128: return "Default RDB Collection Identifier";
                case 0x2401: return "Default Time Format";
                case 0x212F: return "Degree of I/O Parallelism";
                case 0x2160: return "SQL Error Diagnostic Level";
                case 0x2402: return "DMY with Blank Separator Date Format";
                case 0x2403: return "DMY with Comma Separator Date Format";
                case 0x2404: return "DMY with Hyphen Separator Date Format";
                case 0x2406: return "DMY with Period Separator Date Format";
                case 0x2409: return "DMY with Slash Separator Date Format";
                case 0x2007: return "Drop RDB Package";
                case 0x2101: return "Description Error Code";
                case 0x220A: return "Invalid Description";
                case 0x2012: return "Describe RDB Table";
                case 0x2008: return "Describe SQL Statement";
                case 0x220E: return "Data Descriptor Mismatch";
                case 0x210B: return "Duplicate Query Allowed";
                case 0x1909: return "Encryption Algorithm";
                case 0x190A: return "Encryption Key Length";
                case 0x2009: return "End Binding a Package to an RDB";
                case 0x1902: return "End Atomic Chain Type";
                case 0x220B: return "End of Query Reply Message";
                case 0x220C: return "End Unit of Work Reply Message";
                case 0x1901: return "Elapsed Time";
                case 0x242B: return "European Date Format";
                case 0x2430: return "European Time Format";
                case 0x200A: return "Execute Immediate SQL Statement";
                case 0x2014: return "Execute SQL Set";
                case 0x200B: return "Execute SQL Statement";
                case 0x243B: return "Explain All Explainable SQL Statements";
                case 0x243A: return "Explain No SQL Statements";
                case 0x2459: return "Explain All Explainable SQL Statements During Optimization";
                case 0x240A: return "Explain All Explainable Static SQL Statements";
                case 0x2118: return "FD:OCA Descriptor Offset";
                case 0x2119: return "FD:OCA Data Offset";
                case 0x212B: return "FD:OCA Triplet Parameter Offset";
                case 0x212A: return "FD:OCA Triplet Offset";
                case 0x2418: return "Fixed Row Query Protocol";
                case 0x2410: return "Force Fixed Row Query Protocol";
                case 0x240C: return "HMS with Blank Separator Time Format";
                case 0x240D: return "HMS with Colon Separator Time Format";
                case 0x2416: return "HMS with Comma Separator Time Format";
                case 0x2428: return "HMS with Period Separator Time Format";
                case 0x2003: return "Interrupt RDB Request";
                case 0x2210: return "Interrupt Token Invalid";
                case 0x2429: return "ISO Date Format";
                case 0x2443: return "Isolation Level All";
                case 0x2441: return "Isolation Level Change";
                case 0x2442: return "Isolation Level Cursor Stability";
                case 0x2445: return "Isolation Level No Commit";
                case 0x2444: return "Isolation Level Repeatable Read";
                case 0x242E: return "ISO Time Format";
                case 0x242C: return "JIS Date Format)";
                case 0x2431: return "JIS Time Format";
                case 0x242D: return "Julian with Blank Separator Date Format";
                case 0x243F: return "Julian with Comma Separator Date Format";
                case 0x2440: return "Julian with Hyphen Separator Date Format";
                case 0x2446: return "Julian with Period Separator Date Format";
                case 0x2447: return "Julian with Slash Separator Date Format";
                case 0x1C02: return "Kerberos Security Principal";
                case 0x2417: return "Limited Block Protocol";
                case 0x2448: return "Local Date Format";
                case 0x2449: return "Local Time Format";
                case 0x2141: return "Maximum Number of Extra Blocks";
                case 0x2140: return "Maximum Result Set Count";
                case 0x2127: return "Maximum Section Number";
                case 0x244A: return "MDY with Blank Separator Date Format";
                case 0x244B: return "MDY with Comma Separator Date Format";
                case 0x2451: return "MDY with Hyphen Separator Date Format";
                case 0x2452: return "MDY with Period Separator Date Format";
                case 0x2453: return "MDY with Slash Separator Date Format";
                case 0x1C03: return "Manager Level Overrides";
                case 0x1900: return "Monitor Events";
                case 0x1C00: return "Monitor Reply Data";
                case 0x213A: return "Number of Fetch or Input Rows";
                case 0x2212: return "Open Query Failure";
                case 0x200C: return "Open Query";
                case 0x2205: return "Open Query Complete";
                case 0x2111: return "Output Expected";
                case 0x2415: return "Output Override Descriptor";
                case 0x2147: return "Output Override Option";
                case 0x2425: return "Package Authorizations Keep";
                case 0x211E: return "Package Authorization Option";
                case 0x213F: return "Package Authorization Rules";
                case 0x2424: return "Package Authorizations Revoked";
                case 0x2206: return "RDB Package Binding Not Active";
                case 0x2209: return "RDB Package Binding Process Active";
                case 0x210D: return "RDB Package Consistency Token";
                case 0x2125: return "Package Default Character Subtype";
                case 0x2109: return "RDB Package Identifier";
                case 0x2124: return "Package Isolation Level";
                case 0x210A: return "Package Name";
                case 0x2113: return "Package Name, Consistency Token and Section Nr";
                case 0x2112: return "Package Name and Consistency Token";
                case 0x2131: return "Package Owner Identifier";
                case 0x241F: return "Package Replacement Allowed";
                case 0x2420: return "Package Replacement Not Allowed";
                case 0x211C: return "Package Replacement Option";
                case 0x212D: return "Replaced Package Version Name";
                case 0x210C: return "Package Section Number";
                case 0x2139: return "Package Name, Consistency Token and Section Nr List";
                case 0x1C04: return "Packet Object";
                case 0x190F: return "Security Plug-in List Count";
                case 0x190D: return "Security Plug-in-specific Identifier";
                case 0x1910: return "Security Plug-in List Entry";
                case 0x191E: return "Security Plug-in List";
                case 0x191C: return "Security Plug-in Name";
                case 0x1911: return "Security Plug-in Principal Name";
                case 0x2138: return "Procedure Name";
                case 0x2104: return "Product-Specific Data";
                case 0x1905: return "List of prepared and heuristically completed XIDs";
                case 0x200D: return "Prepare SQL Statement";
                case 0x2167: return "Prepared Statement Keep";
                case 0x2149: return "Query Attribute for Scrollability";
                case 0x214A: return "Query Attribute for Rowset";
                case 0x2157: return "Query Attribute for Sensitivity";
                case 0x2150: return "Query Attribute for Updatability";
                case 0x2132: return "Query Block Protocol Control";
                case 0x215F: return "Query Blocking Factor";
                case 0x2154: return "Query Block Reset";
                case 0x2114: return "Query Block Size";
                case 0x2133: return "Query Block Type";
                case 0x215D: return "Query Close Implicit";
                case 0x215E: return "Query Close Lock Release";
                case 0x241A: return "Query Answer Set Description";
                case 0x241B: return "Query Answer Set Data";
                case 0x215B: return "Query Instance Identifier";
                case 0x2202: return "Query Not Open";
                case 0x220F: return "Query Previously Opened";
                case 0x2102: return "Query Protocol Type";
                case 0x213D: return "Query Row Number";
                case 0x2156: return "Query Rowset Size";
                case 0x2153: return "Query Row Sensitivity";
                case 0x2155: return "Query Returns Data";
                case 0x2152: return "Query Scroll Orientation";
                case 0x240F: return "Relational Database";
                case 0x210F: return "RDB Access Manager Class";
                case 0x2207: return "RDB Currently Accessed";
                case 0x221A: return "RDB Access Failed";
                case 0x211A: return "RDB Allows Updates";
                case 0x2203: return "Not Authorized to RDB";
                case 0x200E: return "RDB Commit Unit of Work";
                case 0x2105: return "RDB Commit Allowed";
                case 0x2108: return "RDB Collection Identifier";
                case 0x2103: return "RDB Interrupt Token";
                case 0x2204: return "RDB Not Accessed";
                case 0x2110: return "Relational Database Name";
                case 0x2211: return "Relational Database Not Found Reply Message";
                case 0x200F: return "RDB Rollback Unit of Work";
                case 0x2438: return "RDB Release at Commit";
                case 0x2439: return "RDB Release at Conversation Deallocation";
                case 0x2129: return "RDB Release Option";
                case 0x2218: return "RDB Update Reply Message";
                case 0x2010: return "Rebind an Existing RDB Package";
                case 0x1908: return "Response Packet Size";
                case 0x2142: return "Result Set Flags";
                case 0x2219: return "RDB Result Set Reply Message";
                case 0x2148: return "Return of EXTDTA Option";
                case 0x210E: return "Return SET Statement";
                case 0x2116: return "Return SQLDA";
                case 0x190B: return "Security Token Override";
                case 0x2407: return "SQL Application Manager";
                case 0x2450: return "SQL Statement Attributes";
                case 0x2408: return "SQLCA Reply Data";
                case 0x240B: return "SQL Result Set Column Information Reply Data";
                case 0x211F: return "Hold Cursor Position";
                case 0x2411: return "SQLDA Reply Data";
                case 0x2412: return "SQL Program Variable Data";
                case 0x2413: return "SQL Data Reply Data";
                case 0x2213: return "SQL Error Condition";
                case 0x243E: return "SQL Object Name";
                case 0x240E: return "SQL Result Set Reply Data";
                case 0x2414: return "SQL Statement";
                case 0x2117: return "SQL Statement Number";
                case 0x2419: return "SQL Statement Variable Descriptions";
                case 0x244C: return "Server List Count";
                case 0x244D: return "Server List Entry";
                case 0x244E: return "Server List";
                case 0x244F: return "Server Priority";
                case 0x2426: return "String Delimiter Apostrophe";
                case 0x2427: return "String Delimiter Double Quote";
                case 0x2437: return "Statement Assupmtions Executable Unique Section Input";
                case 0x2122: return "Statement Date Format";
                case 0x2121: return "Statement Decimal Delimiter";
                case 0x2436: return "Statement Successfully Classified";
                case 0x2120: return "Statement String Delimiter";
                case 0x2123: return "Statement Time Format";
                case 0x1912: return "TCP//IP Port Number and Domain Qualified Host Name";
                case 0x1907: return "Time Out";
                case 0x2146: return "Type of SQL Descriptor Area";
                case 0x2115: return "Unit of Work Disposition";
                case 0x242A: return "USA Date Format";
                case 0x242F: return "USA Time Format";
                case 0x1903: return "XA Flags";
                case 0x1C01: return "XA Manager";
                case 0x1904: return "XA Return Value";
                case 0x1906: return "XID List Count";
                case 0x2454: return "YMD with Blank Separator Date Format";
                case 0x2455: return "YMD with Comma Separator Date Format";
                case 0x2456: return "YMD with Hyphen Separator Date Format";
                case 0x2457: return "YMD with Period Separator Date Format";
                case 0x2458: return "YMD with Slash Separator Date Format";
                case 0x003E: return "Access Damage Severity Code";
                case 0x106D: return "Access Security";
                case 0x14AC: return "Access Security Reply Data";
                case 0x1403: return "Agent";
                case 0x1232: return "Permanent Agent Error";
                case 0x1803: return "Begin Atomic Chain";
                case 0x119D: return "CCSID for Double-Byte Characters";
                case 0x119E: return "CCSID for Mixed-Byte Characters";
                case 0x14CC: return "CCSID Manager";
                case 0x119C: return "CCSID for Single-Byte Characters";
                case 0x121C: return "Not Authorized to Command";
                case 0x1254: return "Command Check";
                case 0x124B: return "Command Processing Completed";
                case 0x1250: return "Command Not Supported";
                case 0x1408: return "Communications Manager";
                case 0x1474: return "Tcp/Ip Communication Manager";
                case 0x1070: return "Connection Token";
                case 0x000C: return "CodePoint";
                case 0x119B: return "Manager Dependency Error Code";
                case 0x1804: return "End Atomic Chain";
                case 0x1041: return "Exchange Server Attributes";
                case 0x1443: return "Exchange Server Attributes Reply Data";
                case 0x146C: return "Externalized FD:OCA Data";
                case 0x115E: return "External Name";
                case 0x0010: return "FD:OCA Descriptor";
                case 0x147A: return "FD:OCA Data";
                case 0x147B: return "FD:OCA Extent Data";
                case 0x1480: return "FD:OCA Object";
                case 0x147D: return "FD:OCA Offset Data";
                case 0x1186: return "Forget Unit of Work";
                case 0x11E8: return "TCP/IP Address";
                case 0x1184: return "Log Name";
                case 0x1185: return "Log Timestamp";
                case 0x1456: return "Resource Manager";
                case 0x1218: return "Manager Dependency Error";
                case 0x1442: return "Manager Level";
                case 0x1404: return "Manager Level List";
                case 0x1473: return "Manager Level Number";
                case 0x1210: return "Manager Level Conflict";
                case 0x1452: return "Manager Name";
                case 0x11DE: return "New Password";
                case 0x1253: return "Object Not Supported";
                case 0x11A1: return "Password";
                case 0x119A: return "Package Default CCSID's for a Column";
                case 0x113F: return "Conversation Protocol Error Code";
                case 0x1245: return "Conversational Protocol Error";
                case 0x112E: return "Product-Specific Identifier";
                case 0x1251: return "Parameter Not Supported";
                case 0x119F: return "Release Conversation";
                case 0x1438: return "Request Correlation Identifier";
                case 0x1233: return "Resource Limits Reached";
                case 0x112D: return "Resource Name Information";
                case 0x111F: return "Resource Type Information";
                case 0x1127: return "Reason Code Information";
                case 0x14C1: return "Resynchronization Manager";
                case 0x11EA: return "Resync Type";
                case 0x106E: return "Security Check";
                case 0x11A4: return "Security Check Code";
                case 0x1219: return "Security Check Reply Message";
                case 0x11A2: return "Security Mechanism";
                case 0x1440: return "Security Manager";
                case 0x1196: return "Security Manager Name";
                case 0x11DC: return "Security Token";
                case 0x1805: return "Send Packet";
                case 0x115D: return "Supervisor Name";
                case 0x1147: return "Server Class Name";
                case 0x1153: return "Server Diagnostic Information";
                case 0x116D: return "Server Name";
                case 0x115A: return "Server Product Release Level";
                case 0x1409: return "Storage Limit Reached";
                case 0x143C: return "Supervisor";
                case 0x11B4: return "Security Service Error Number";
                case 0x1149: return "Severity Code";
                case 0x1248: return "Sync Point Control Reply";
                case 0x1055: return "Sync Point Control Request";
                case 0x106F: return "Sync Point Log";
                case 0x14C0: return "Sync Point Manager";
                case 0x126D: return "Sync Point Resync Reply";
                case 0x1069: return "Sync Point Resync Command";
                case 0x1187: return "Sync Point Operation Type";
                case 0x114A: return "Syntax Error Code";
                case 0x124C: return "Data Stream Syntax Error";
                case 0x11DD: return "TCP//IP Domain Qualified Host Name";
                case 0x125F: return "Target Not Supported";
                case 0x0029: return "Data Type to Data Representation Definition";
                case 0x002F: return "Data Type Definition Name";
                case 0x0035: return "Typedef Overrides";
                case 0x0030: return "Data Type Family Name";
                case 0x11AA: return "Unit of Work Identifier";
                case 0x11AC: return "Unit of Work State";
                case 0x11A0: return "User ID";
                case 0x1252: return "Parameter Value Not Supported";
                case 0x1144: return "Version Name";
                case 0x1801: return "Global Transaction Identifier";
                case 0x1802: return "Share Recoverable Resources";
                default: 
                    // Unlike the short-name fallback, this text carries no number, so an unknown
                    // code point is only identifiable through GetCodePointShortName or
                    // GetCodePointFullName.
                    return "Unknown Code Point";
            }
        }

        internal static string GetCodePointFullName(Int16 codePoint) {
            // Joins both lookups, long name first, e.g. 0x1041 gives "Exchange Server Attributes
            // (EXCSAT)" and an unlisted 0x1234 gives "Unknown Code Point (0x1234)", so the result
            // always contains either the mnemonic or the hex value.
            return GetCodePointLongName(codePoint) + " (" + GetCodePointShortName(codePoint) + ")";
        }

        /// <summary>
        /// Maps each XA_ReturnValue member named in the switch to a sentence; any other value,
        /// including an integer cast to the enum that matches no member, gets the default text, so
        /// the method never returns null.
        /// </summary>
        internal static string GetXA_RC_String(XA_ReturnValue xa_rc) {
            switch (xa_rc) {
                case XA_ReturnValue.XA_HEURCOM:     return "The transaction branch has been heuristically committed.";
                case XA_ReturnValue.XA_HEURHAZ:     return "The transaction branch may have been heuristically completed.";
                case XA_ReturnValue.XA_HEURMIX:     return "The transaction branch has been heuristically committed and rolled back.";
                case XA_ReturnValue.XA_HEURRB:      return "The transaction branch has been heuristically rolled back.";
                case XA_ReturnValue.XA_NODISSOCIATE:return "Resources associated with this transaction branch cannot be suspended, therefore no dissociation occurred.";
                case XA_ReturnValue.XA_NOMIGRATE:   return "Resumption must occur where suspension occurred.";
                case XA_ReturnValue.XA_OK:          return "Normal execution.";
                case XA_ReturnValue.XA_RBCOMMFAIL:  return "Rollback caused by a communication failure.";
                case XA_ReturnValue.XA_RBDEADLOCK:  return "Rollback caused by a deadlock detection.";
                case XA_ReturnValue.XA_RBINTEGRITY: return "Rollback caused by an integrity violation.";
                case XA_ReturnValue.XA_RBROLLBACK:  return "The Resource Manager rolled back the transaction for an unspecified reason.";
                case XA_ReturnValue.XA_RBTIMEOUT:   return "The work represented by this transaction branch took too long, rollback performed.";
                case XA_ReturnValue.XA_RDONLY:      return "The transaction branch was read-only and has been committed.";
                case XA_ReturnValue.XA_RETRY:       return "The function returned with no effect and may be re-issued.";
                case XA_ReturnValue.XA_RETRY_COMMFAIL:
                                                    return "XA_Commit could not be completed due to a communication failure.";
                case XA_ReturnValue.XA_TWOPHASE:    return "Use two-phase commit.";
                case XA_ReturnValue.XAER_NOTA:      return "The specified XID is not known to the Resource Manager.";
                case XA_ReturnValue.XAER_DUPID:     return "The specified XID already exists within the Resource Manager.";
                case XA_ReturnValue.XAER_INVAL:     return "Invalid arguments were specified.";
                case XA_ReturnValue.XAER_OUTSIDE:   return "Resource Manager is doing work outside any global transaction.";
                case XA_ReturnValue.XAER_PROTO:     return "Function was invoked in an improper context.";
                case XA_ReturnValue.XAER_RMERR:     return "A Resource Manager error occurred in the transaction branch.";
                case XA_ReturnValue.XAER_RMFAIL:    return "An error occurred that makes the Resource Manager unavailable.";
                default: return "??? Unknown XA returncode ???";
            }
        }

        /// <summary>
        /// Produces an encoding name for a numeric code page or CCSID. Every case and the default
        /// assign codePageName, so the result is never null; unmatched numbers fall to "IBM"
        /// followed by the decimal number.
        /// </summary>
        internal static string GetCodePageIANAName(int codePage) {
			string codePageName = null;

			switch(codePage) {
				case 37:
					codePageName = "IBM037";
					break; 
				case 38:
					codePageName = "IBM038";
					break; 
				case 259:
					codePageName = "IBM-Symbols";
					break; 
				case 367:
					codePageName = "ANSI_X3.4-1968";
					break; 
				case 500:
					codePageName = "IBM500";
					break;
				case 813:
					codePageName = "ISO_8859-7:1987";
					break; 
				case 819:
					codePageName = "ISO_8859-1:1987";
					break;
				case 838:
					codePageName = "IBM-Thai";
					break; 
				case 858:
					codePageName = "IBM00858";
					break; 
				case 878:
					codePageName = "KOI8-R";
					break; 
				case 912:
					codePageName = "ISO_8859-2:1987";
					break; 
				case 913:
					codePageName = "ISO_8859-3:1988";
					break; 
				case 914:
					codePageName = "ISO_8859-4:1988";
					break; 
				case 915:
					codePageName = "ISO_8859-5:1988";
					break; 
				case 916:
					codePageName = "ISO_8859-8:1988";
					break; 
				case 920:
					codePageName = "ISO_8859-9:1989";
					break; 
				case 921:
					codePageName = "iso-8859-13";
					break; 
				case 923:
					codePageName = "iso-8859-15";
					break; 
				case 924:
					codePageName = "IBM00924";
					break; 
				case 941: // Japan extended set
				case 943:
					codePageName = "Shift_JIS";
					break; 
				case 954: // Japan
					codePageName = "EUC-JP";
					break; 
				case 1051: // PA-RISC
					codePageName = "hp-roman8";
					break; 
				case 1086:
					codePageName = "IBM01086";
					break;
				case 1089:
					codePageName = "ISO_8859-6:1987";
					break; 
				case 1140:
					codePageName = "IBM01140";
					break;
				case 1141:
					codePageName = "IBM01141";
					break;
				case 1142:
					codePageName = "IBM01142";
					break;
				case 1143:
					codePageName = "IBM01143";
					break;
				case 1144:
					codePageName = "IBM01144";
					break;
				case 1145:
					codePageName = "IBM01145";
					break;
				case 1146:
					codePageName = "IBM01146";
					break;
				case 1147:
					codePageName = "IBM01147";
					break;
				case 1148:
					codePageName = "IBM01148";
					break;
				case 1149:
					codePageName = "IBM01149";
					break;
				case 1162: // Thailand
					codePageName = "TIS-620";
					break;
				case 1200: // Unicode
					codePageName = "UTF-16BE";
					break;
				case 1202: // Unicode
					codePageName = "UTF-16LE";
					break;
				case 1208:
					codePageName = "UTF-8";
					break;
				case 1261: // Unicode
					codePageName = "ISO-Unicode-IBM-1261";
					break;
				case 1264: // Unicode
					codePageName = "ISO-Unicode-IBM-1264";
					break;
				case 1265: // Unicode
					codePageName = "ISO-Unicode-IBM-1265";
					break;
				case 1268: // Unicode
					codePageName = "ISO-Unicode-IBM-1268";
					break;
				case 1275: // macintosh
					codePageName = "macintosh";
					break;
				case 1276: // Unicode
					codePageName = "ISO-Unicode-IBM-1276";
					break;
				// The 125x numbers and 5346 to 5354 resolve pairwise, in order, to the same
				// windows-125x names, e.g. 5348 and 1252 both give "windows-1252".
				case 1250:
				case 5346:
					codePageName = "windows-1250";
					break; 
				case 1251:
				case 5347:
					codePageName = "windows-1251";
					break; 
				case 1252:
				case 5348:
					codePageName = "windows-1252";
					break; 
				case 1253:
				case 5349:
					codePageName = "windows-1253";
					break; 
				case 1254:
				case 5350:
					codePageName = "windows-1254";
					break; 
				case 1255:
				case 5351:
					codePageName = "windows-1255";
					break; 
				case 1256:
				case 5352:
					codePageName = "windows-1256";
					break; 
				case 1257:
				case 5353:
					codePageName = "windows-1257";
					break; 
				case 1258:
				case 5354:
					codePageName = "windows-1258";
					break; 
				case 4133:
					// Variants of CCSID 37 sent by some DRDA clients.
					codePageName = "IBM037";
					break; 
				case 8229:
					codePageName = "IBM037";
					break; 
				case 12325:
					codePageName = "IBM037";
					break; 
				case 16421:
					codePageName = "IBM037";
					break;
				case 20517:
					codePageName = "IBM037";
					break;
				case 24613:
					codePageName = "IBM037";
					break;
				case 28709:
					codePageName = "IBM037";
					break; 
				case 32805:
					codePageName = "IBM037";
					break; 
				case 13488:
					codePageName = "UCS-2";
					break; 
				// Three further numbers share IBM500 with 500 itself, just as the run of cases
				// above shares IBM037 with 37.
				case 49652:
					codePageName = "IBM500";
					break;
				case 61711:
					codePageName = "IBM500";
					break;
				case 61712:
					codePageName = "IBM500";
					break;				
				default:
					// Builds the name by concatenation, e.g. 297 gives "IBM297" and 0 gives
					// "IBM0". No check is made that the name exists as an encoding; passed to
					// Encoding.GetEncoding, a name the platform does not know raises
					// ArgumentException.
					codePageName = "IBM" + codePage;
					break; 
			}
			
			return codePageName;
		}

        /// <summary>
        /// Maps a DB2DbType to System.Data.DbType. Character kinds split by width and kind: Char
        /// becomes AnsiStringFixedLength, the varying, long and large single-byte kinds AnsiString,
        /// Graphic StringFixedLength and the other graphic kinds String. Binary, long and large
        /// binary, and RowID all become DbType.Binary.
        /// </summary>
        internal static System.Data.DbType DB2DbType2DbType(DB2DbType DB2Type) {
            // The initial value is always overwritten, because the switch has a default branch
            // that assigns too.
            System.Data.DbType DBType = System.Data.DbType.AnsiString;

            switch (DB2Type) {
                    case DB2DbType.Binary:
                    case DB2DbType.Blob:
                    case DB2DbType.LongVarBinary:
                    case DB2DbType.RowID:
                    case DB2DbType.VarBinary:
                        DBType = System.Data.DbType.Binary;
                        break;
                    case DB2DbType.Char:
                        DBType = System.Data.DbType.AnsiStringFixedLength;
                        break;
                    case DB2DbType.Clob:
                    case DB2DbType.LongVarChar:
                    case DB2DbType.VarChar:
                        DBType = System.Data.DbType.AnsiString;
                        break;
                    case DB2DbType.Graphic:
                        DBType = System.Data.DbType.StringFixedLength;
                        break;
                    case DB2DbType.DbClob:
                    case DB2DbType.LongVarGraphic:
                    case DB2DbType.VarGraphic:
                        DBType = System.Data.DbType.String;
                        break;
                    case DB2DbType.Date:
                        DBType = System.Data.DbType.Date;
                        break;
                    case DB2DbType.Time:
                        DBType = System.Data.DbType.Time;
                        break;
                    case DB2DbType.Timestamp:
                        DBType = System.Data.DbType.DateTime;
                        break;
                    // Numeric and date kinds map one to one, and DbType2DB2DbType maps each result
                    // back to the kind it came from, except Int64 on MVS, which returns as Decimal
                    // rather than BigInt.
                    case DB2DbType.Decimal:
                        DBType = System.Data.DbType.Decimal;
                        break;
                    case DB2DbType.Real:
                        DBType = System.Data.DbType.Single;
                        break;
                    case DB2DbType.Double:
                        DBType = System.Data.DbType.Double;
                        break;
                    case DB2DbType.SmallInt:
                        DBType = System.Data.DbType.Int16;
                        break;
                    case DB2DbType.Integer:
                        DBType = System.Data.DbType.Int32;
                        break;
                    case DB2DbType.BigInt:
                        DBType = System.Data.DbType.Int64;
                        break;
                    default:
                        // Types not listed, such as DataLink and Unknown, become DbType.String,
                        // not the AnsiString the variable started with.
                        DBType = System.Data.DbType.String;
                        break;
            }

            return DBType;
        }
		
        /// <summary>
        /// Chooses a DB2DbType for a .NET DbType, using len to step from fixed to varying to
        /// large-object types and pltf to pick the limits. Only MVS has its own limits here; AS400
        /// and every other platform share the second branch, whereas AdjustTypeIfNeeded and
        /// DB2DbTypeDefaultLength give AS400 limits of its own.
        /// </summary>
        internal static DB2DbType DbType2DB2DbType(System.Data.DbType DBType, int len, DRDAPlatform pltf) {
            DB2DbType DB2Type = DB2DbType.Unknown;

            switch (DBType) {
                    case System.Data.DbType.AnsiString:
                    case System.Data.DbType.String:
                        // Variable strings never become Char: up to 32704 on MVS or 32672
                        // elsewhere they are VarChar, above that Clob. E.g. len 32700 gives
                        // VarChar on MVS but Clob on any other platform.
                        if (pltf == DRDAPlatform.MVS) {
                            if (len <= 32704) {
                                DB2Type = DB2DbType.VarChar;
                            }
                            else {
                                DB2Type = DB2DbType.Clob;
                            }
                        }
                        else {
                            if (len <= 32672) {
                                DB2Type = DB2DbType.VarChar;
                            }
                            else {
                                DB2Type = DB2DbType.Clob;
                            }
                        }
                        break;
                    case System.Data.DbType.StringFixedLength:
                    case System.Data.DbType.AnsiStringFixedLength:
                        // Fixed strings go through three steps. E.g. on a non-MVS platform len 254
                        // stays Char, 255 becomes VarChar and 40000 becomes Clob, while on MVS 255
                        // is still Char; a len of 0 or below always gives Char.
                        if (pltf == DRDAPlatform.MVS) {
                            if (len <= 255) {
                                DB2Type = DB2DbType.Char;
                            }
                            else if (len <= 32704) {
                                DB2Type = DB2DbType.VarChar;
                            }
                            else {
                                DB2Type = DB2DbType.Clob;
                            }
                        }
                        else {
                            if (len <= 254) {
                                DB2Type = DB2DbType.Char;
                            }
                            else if (len <= 32672) {
                                DB2Type = DB2DbType.VarChar;
                            }
                            else {
                                DB2Type = DB2DbType.Clob;
                            }
                        }
                        break;
                    case System.Data.DbType.Binary:
                        // Binary uses the same limits as fixed strings but lands on the binary
                        // kinds, so len 300 on MVS gives VarBinary and len 40000 gives Blob.
                        if (pltf == DRDAPlatform.MVS) {
                            if (len <= 255) {
                                DB2Type = DB2DbType.Binary;
                            }
                            else if (len <= 32704) {
                                DB2Type = DB2DbType.VarBinary;
                            }
                            else {
                                DB2Type = DB2DbType.Blob;
                            }
                        }
                        else {
                            if (len <= 254) {
                                DB2Type = DB2DbType.Binary;
                            }
                            else if (len <= 32672) {
                                DB2Type = DB2DbType.VarBinary;
                            }
                            else {
                                DB2Type = DB2DbType.Blob;
                            }
                        }
                        break;
                    // Boolean has no kind of its own here and becomes SmallInt, as do Byte and
                    // SByte below.
                    case System.Data.DbType.Boolean:
                    case System.Data.DbType.Int16:
                        DB2Type = DB2DbType.SmallInt;
                        break;
                    case System.Data.DbType.Byte:
                    case System.Data.DbType.SByte:
                        DB2Type = DB2DbType.SmallInt;
                        break;
                    // UInt32 and UInt64 become Decimal rather than an integer kind, and Currency
                    // joins them; UInt16 goes to Integer further down.
                    case System.Data.DbType.Currency:
                    case System.Data.DbType.Decimal:
                    case System.Data.DbType.UInt32:
                    case System.Data.DbType.UInt64:
                        DB2Type = DB2DbType.Decimal;
                        break;
                    case System.Data.DbType.Date:
                        DB2Type = DB2DbType.Date;
                        break;
                    case System.Data.DbType.DateTime:
                        DB2Type = DB2DbType.Timestamp;
                        break;
                    case System.Data.DbType.Double:
                        DB2Type = DB2DbType.Double;
                        break;
                    case System.Data.DbType.Int32:
                    case System.Data.DbType.UInt16:
                        DB2Type = DB2DbType.Integer;
                        break;
                    case System.Data.DbType.Int64:
                        // Int64 becomes Decimal on MVS and BigInt elsewhere, the only numeric
                        // choice in this method that depends on the platform.
                        if (pltf == DRDAPlatform.MVS) {
                            DB2Type = DB2DbType.Decimal;
                        }
                        else {
                            DB2Type = DB2DbType.BigInt;
                        }
                        break;
                    case System.Data.DbType.Single:
                        DB2Type = DB2DbType.Real;
                        break;
                    case System.Data.DbType.Time:
                        DB2Type = DB2DbType.Time;
                        break;
                    default:
                        // Any other DbType, such as Guid, Object or Xml, becomes VarChar
                        // regardless of len, so Unknown, the starting value, is never returned.
                        DB2Type = DB2DbType.VarChar;
                        break;
            }

            return DB2Type;
        }

        /// <summary>
        /// Collapses a DB2Type to a DB2DbType; each pair such as CHAR and NCHAR gives the same
        /// result, so the N distinction is dropped. forBitData picks the binary kind for the CHAR,
        /// LONGVARCHAR and VARCHAR families only, and len matters only for FLOAT.
        /// </summary>
        internal static DB2DbType DB2Type2DB2DbType(DB2Type type, bool forBitData, int len) {
            DB2DbType DBType = DB2DbType.Unknown;
            
            switch (type) {
                case DB2Type.CHAR:
                case DB2Type.NCHAR:
                    // E.g. CHAR with forBitData gives Binary and without it Char; the graphic,
                    // numeric and date types ignore the flag.
                    if (forBitData) {
                            DBType = DB2DbType.Binary;
                    }
                    else {
                        DBType = DB2DbType.Char;
                    }
                    break;
                case DB2Type.LONGVARCHAR:
                case DB2Type.NLONGVARCHAR:
                    if (forBitData) {
                            DBType = DB2DbType.LongVarBinary;
                    }
                    else {
                            DBType = DB2DbType.LongVarChar;
                    }
                    break;
                case DB2Type.VARCHAR:
                case DB2Type.NVARCHAR:
                // VARCHAR0 and VARCHARP, with their N forms, are treated as plain VARCHAR here;
                // Drda2DB2Type produces them for the NTB/NTCS and PL wire codes.
                case DB2Type.VARCHAR0:
                case DB2Type.NVARCHAR0:
                case DB2Type.VARCHARP:
                case DB2Type.NVARCHARP:
                    if (forBitData) {
                            DBType = DB2DbType.VarBinary;
                    }
                    else {
                            DBType = DB2DbType.VarChar;
                    }
                    break;
                case DB2Type.GRAPHIC:
                case DB2Type.NGRAPHIC:
                    DBType = DB2DbType.Graphic;
                    break;
                case DB2Type.LONGVARGRAPHIC:
                case DB2Type.NLONGVARGRAPHIC:
                    DBType = DB2DbType.LongVarGraphic;
                    break;
                case DB2Type.VARGRAPHIC:
                case DB2Type.NVARGRAPHIC:
                    DBType = DB2DbType.VarGraphic;
                    break;
                case DB2Type.FLOAT:
                case DB2Type.NFLOAT:
                    // Only an exact 4 selects Real; 8 or any other length, including 0, gives
                    // Double.
                    if (len == 4) {
                        DBType = DB2DbType.Real;
                    }
                    else {
                        DBType = DB2DbType.Double;
                    }
                    break;
                case DB2Type.NUMERIC:
                case DB2Type.NNUMERIC:
                case DB2Type.DECIMAL:
                case DB2Type.NDECIMAL:
                    DBType = DB2DbType.Decimal;
                    break;
                // NUMCHAR becomes Char here, while Drda2DB2DbType maps the N wire code directly to
                // Decimal, so the two routes from that wire code end on different kinds.
                case DB2Type.NUMCHAR:
                case DB2Type.NNUMCHAR:
                    DBType = DB2DbType.Char;
                    break;
                case DB2Type.INTEGER:
                case DB2Type.NINTEGER:
                    DBType = DB2DbType.Integer;
                    break;
                case DB2Type.SMALLINT:
                case DB2Type.NSMALLINT:
                    DBType = DB2DbType.SmallInt;
                    break;
                case DB2Type.LONGINT:
                case DB2Type.NLONGINT:
                    DBType = DB2DbType.BigInt;
                    break;
                case DB2Type.DATE:
                case DB2Type.NDATE:
                    DBType = DB2DbType.Date;
                    break;
                case DB2Type.TIME:
                case DB2Type.NTIME:
                    DBType = DB2DbType.Time;
                    break;
                case DB2Type.TIMESTAMP:
                case DB2Type.NTIMESTAMP:
                    DBType = DB2DbType.Timestamp;
                    break;
                case DB2Type.ROWID:
                case DB2Type.NROWID:
                    DBType = DB2DbType.RowID;
                    break;
                case DB2Type.BLOB:
                case DB2Type.NBLOB:
                    DBType = DB2DbType.Blob;
                    break;
                case DB2Type.CLOB:
                case DB2Type.NCLOB:
                    DBType = DB2DbType.Clob;
                    break;
                case DB2Type.DBCLOB:
                case DB2Type.NDBCLOB:
                    DBType = DB2DbType.DbClob;
                    break;
                default:
                    // Locator types, DATALINK and anything else unlisted give Unknown.
                    DBType = DB2DbType.Unknown;
                    break;
            }
            
            return DBType;
        }

        /// <summary>
        /// Same len and pltf rules as DbType2DB2DbType, but the target is DB2Type, which has no
        /// separate binary kinds: Binary up to the fixed limit becomes CHAR, up to the varying
        /// limit VARCHAR, and BLOB only above that. The result carries no bit-data flag, so a later
        /// DB2Type2DB2DbType call needs forBitData from elsewhere to get Binary back.
        /// </summary>
        internal static DB2Type DbType2DB2Type(System.Data.DbType DBType, int len, DRDAPlatform pltf) {
            // default(DB2Type) is the enum's zero value; every switch path reassigns it, so it is
            // never returned as is.
            DB2Type DB2Type = default(DB2Type);

            switch (DBType) {
                    case System.Data.DbType.AnsiString:
                    case System.Data.DbType.String:
                        if (pltf == DRDAPlatform.MVS) {
                            if (len <= 32704) {
                                DB2Type = DB2Type.VARCHAR;
                            }
                            else {
                                DB2Type = DB2Type.CLOB;
                            }
                        }
                        else {
                            if (len <= 32672) {
                                DB2Type = DB2Type.VARCHAR;
                            }
                            else {
                                DB2Type = DB2Type.CLOB;
                            }
                        }
                        break;
                    case System.Data.DbType.StringFixedLength:
                    case System.Data.DbType.AnsiStringFixedLength:
                        if (pltf == DRDAPlatform.MVS) {
                            if (len <= 255) {
                                DB2Type = DB2Type.CHAR;
                            }
                            else if (len <= 32704) {
                                DB2Type = DB2Type.VARCHAR;
                            }
                            else {
                                DB2Type = DB2Type.CLOB;
                            }
                        }
                        else {
                            if (len <= 254) {
                                DB2Type = DB2Type.CHAR;
                            }
                            else if (len <= 32672) {
                                DB2Type = DB2Type.VARCHAR;
                            }
                            else {
                                DB2Type = DB2Type.CLOB;
                            }
                        }
                        break;
                    case System.Data.DbType.Binary:
                        if (pltf == DRDAPlatform.MVS) {
                            if (len <= 255) {
                                DB2Type = DB2Type.CHAR;
                            }
                            else if (len <= 32704) {
                                DB2Type = DB2Type.VARCHAR;
                            }
                            else {
                                DB2Type = DB2Type.BLOB;
                            }
                        }
                        else {
                            if (len <= 254) {
                                DB2Type = DB2Type.CHAR;
                            }
                            else if (len <= 32672) {
                                DB2Type = DB2Type.VARCHAR;
                            }
                            else {
                                DB2Type = DB2Type.BLOB;
                            }
                        }
                        break;
                    case System.Data.DbType.Boolean:
                    case System.Data.DbType.Int16:
                        DB2Type = DB2Type.SMALLINT;
                        break;
                    case System.Data.DbType.Byte:
                    case System.Data.DbType.SByte:
                        // Byte and SByte map to CHAR here, whereas DbType2DB2DbType maps them to
                        // SmallInt, so the two methods give different kinds for these inputs.
                        DB2Type = DB2Type.CHAR;
                        break;
                    case System.Data.DbType.Currency:
                    case System.Data.DbType.Decimal:
                    case System.Data.DbType.UInt32:
                    case System.Data.DbType.UInt64:
                        DB2Type = DB2Type.DECIMAL;
                        break;
                    case System.Data.DbType.Date:
                        DB2Type = DB2Type.DATE;
                        break;
                    case System.Data.DbType.DateTime:
                        DB2Type = DB2Type.TIMESTAMP;
                        break;
                    case System.Data.DbType.Double:
                        // Double and Single both become FLOAT. The width is not recorded, and
                        // DB2Type2DB2DbType and DB2Type2SQLTypeName tell the two apart only by a
                        // separate length argument of 4 or 8.
                        DB2Type = DB2Type.FLOAT;
                        break;
                    case System.Data.DbType.Int32:
                    case System.Data.DbType.UInt16:
                        DB2Type = DB2Type.INTEGER;
                        break;
                    case System.Data.DbType.Int64:
                        // As in DbType2DB2DbType, Int64 becomes DECIMAL on MVS and LONGINT on
                        // other platforms.
                        if (pltf == DRDAPlatform.MVS) {
                            DB2Type = DB2Type.DECIMAL;
                        }
                        else {
                            DB2Type = DB2Type.LONGINT;
                        }
                        break;
                    case System.Data.DbType.Single:
                        DB2Type = DB2Type.FLOAT;
                        break;
                    case System.Data.DbType.Time:
                        DB2Type = DB2Type.TIME;
                        break;
                    default:
                        DB2Type = DB2Type.VARCHAR;
                        break;
            }

            return DB2Type;
        }

        /// <summary>
        /// Gives a SQL type name for a DRDAType wire code, treating each plain code and its N
        /// partner alike. Codes without a case, such as OB, OCM, OCD, RI, N and the NT and PL
        /// codes, fall through to "VARCHAR".
        /// </summary>
        internal static string Drda2SQLTypeName(DRDAType iDrdaType) {
            string toReturn;

            switch (iDrdaType) {
                    case DRDAType.I8:
                    case DRDAType.NI8:
                        toReturn = "BIGINT";
                        break;
                    case DRDAType.I4:
                    case DRDAType.NI4:
                        toReturn = "INTEGER";
                        break;	
                    case DRDAType.OCS:
                    case DRDAType.NOCS:
                        toReturn = "CLOB";
                        break;
                    case DRDAType.I2:
                    case DRDAType.NI2:
                        toReturn = "SMALLINT";
                        break;
                    case DRDAType.BF8:
                    case DRDAType.NBF8:
                        // BF8 gives "FLOAT" here, whereas DB2Type2SQLTypeName gives "DOUBLE" for a
                        // FLOAT of length 8.
                        toReturn = "FLOAT";
                        break;
                    case DRDAType.BF4:
                    case DRDAType.NBF4:
                        toReturn = "REAL";
                        break;
                    case DRDAType.FD:
                    case DRDAType.NFD:
                    // The ZD codes share "DECIMAL" with FD; Drda2DB2Type keeps them apart by
                    // mapping ZD to NUMERIC.
                    case DRDAType.ZD:
                    case DRDAType.NZD:
                        toReturn = "DECIMAL";
                        break;
                    case DRDAType.D:
                    case DRDAType.ND:
                        toReturn = "DATE";
                        break;
                    case DRDAType.T:
                    case DRDAType.NT:
                        toReturn = "TIME";
                        break;
                    case DRDAType.TS:
                    case DRDAType.NTS:
                        toReturn = "TIMESTAMP";
                        break;
                    case DRDAType.FB:
                    case DRDAType.NFB:
                        toReturn = "CHAR FOR BIT DATA";
                        break;
                    case DRDAType.FCS:
                    case DRDAType.NFCS:
                        toReturn = "CHAR";
                        break;
                    case DRDAType.FCM:
                    case DRDAType.NFCM:
                        toReturn = "CHAR FOR MIXED DATA";
                        break;
                    case DRDAType.VB:
                    case DRDAType.NVB:
                        toReturn = "VARCHAR FOR BIT DATA";
                        break;
                    case DRDAType.VCS:
                    case DRDAType.NVCS:
                        toReturn = "VARCHAR";
                        break;
                    case DRDAType.VCM:
                    case DRDAType.NVCM:
                        toReturn = "VARCHAR FOR MIXED DATA";
                        break;
                    case DRDAType.LVB:
                    case DRDAType.NLVB:
                        toReturn = "LONG VARCHAR FOR BIT DATA";
                        break;
                    case DRDAType.LVCS:
                    case DRDAType.NLVCS:
                        toReturn = "LONG VARCHAR";
                        break;
                    case DRDAType.LVCM:
                    case DRDAType.NLVCM:
                        toReturn = "LONG VARCHAR FOR MIXED DATA";
                        break;
                    case DRDAType.FCD:
                    case DRDAType.NFCD:
                        toReturn = "GRAPHIC";
                        break;
                    case DRDAType.VCD:
                    case DRDAType.NVCD:
                        toReturn = "VARGRAPHIC";
                        break;
                    case DRDAType.LVCD:
                    case DRDAType.NLVCD:
                        toReturn = "LONG VARGRAPHIC";
                        break;
                    default:
                        toReturn = "VARCHAR";
                        break;
            }
            return toReturn;
        }

        /// <summary>
        /// Gives a SQL type name for a DB2Type, with isBinary adding FOR BIT DATA to the CHAR,
        /// LONGVARCHAR and VARCHAR families and length choosing among REAL, DOUBLE and FLOAT.
        /// Unlike DB2Type2DB2DbType it names the locator types and DATALINK, and an unlisted type
        /// gives "VARCHAR" rather than a marker value.
        /// </summary>
        internal static string DB2Type2SQLTypeName(DB2Type type, bool isBinary, int length) {
            string toReturn = null;
            
            switch (type) {
                case DB2Type.CHAR:
                case DB2Type.NCHAR:
                    if (isBinary) {
                        toReturn = "CHAR FOR BIT DATA";
                    }
                    else {
                        toReturn = "CHAR";
                    }
                    break;
                case DB2Type.LONGVARCHAR:
                case DB2Type.NLONGVARCHAR:
                    if (isBinary) {
                        toReturn = "LONG VARCHAR FOR BIT DATA";
                    }
                    else {
                        toReturn = "LONG VARCHAR";
                    }
                    break;
                case DB2Type.VARCHAR:
                case DB2Type.NVARCHAR:
                case DB2Type.VARCHAR0:
                case DB2Type.NVARCHAR0:
                case DB2Type.VARCHARP:
                case DB2Type.NVARCHARP:
                    if (isBinary) {
                        toReturn = "VARCHAR FOR BIT DATA";
                    }
                    else {
                        toReturn = "VARCHAR";
                    }
                    break;
                case DB2Type.GRAPHIC:
                case DB2Type.NGRAPHIC:
                    // The graphic kinds are named by their single-byte counterparts here: GRAPHIC
                    // as "CHAR", LONGVARGRAPHIC as "LONGVARCHAR" without a space, and VARGRAPHIC
                    // as "VARCHAR", so the name alone does not reveal a graphic type.
                    toReturn = "CHAR";
                    break;
                case DB2Type.LONGVARGRAPHIC:
                case DB2Type.NLONGVARGRAPHIC:
                    toReturn = "LONGVARCHAR";
                    break;
                case DB2Type.VARGRAPHIC:
                case DB2Type.NVARGRAPHIC:
                    toReturn = "VARCHAR";
                    break;
                case DB2Type.FLOAT:
                case DB2Type.NFLOAT:
                    // E.g. length 4 gives "REAL", 8 gives "DOUBLE", and any other value, such as
                    // 0, gives "FLOAT".
                    if (length == 4) {
                        toReturn = "REAL";
                    } 
                    else if (length == 8) {
                        toReturn = "DOUBLE";
                    }
                    else {
                        toReturn = "FLOAT";
                    }
                    break;
                case DB2Type.NUMERIC:
                case DB2Type.NNUMERIC:
                    toReturn = "NUMERIC";
                    break;
                case DB2Type.DECIMAL:
                case DB2Type.NDECIMAL:
                    toReturn = "DECIMAL";
                    break;
                case DB2Type.INTEGER:
                case DB2Type.NINTEGER:
                    toReturn = "INTEGER";
                    break;
                case DB2Type.SMALLINT:
                case DB2Type.NSMALLINT:
                    toReturn = "SMALLINT";
                    break;
                case DB2Type.LONGINT:
                case DB2Type.NLONGINT:
                    toReturn = "BIGINT";
                    break;
                case DB2Type.ROWID:
                case DB2Type.NROWID:
                    toReturn = "ROWID";
                    break;
                case DB2Type.DATE:
                case DB2Type.NDATE:
                    toReturn = "DATE";
                    break;
                case DB2Type.TIME:
                case DB2Type.NTIME:
                    toReturn = "TIME";
                    break;
                case DB2Type.TIMESTAMP:
                case DB2Type.NTIMESTAMP:
                    toReturn = "TIMESTAMP";
                    break;
                // Locator types get names of their own here, while DB2Type2DB2DbType returns
                // Unknown for them.
                case DB2Type.BLOBLOCATOR:
                case DB2Type.NBLOBLOCATOR:
                    toReturn = "BLOBLOCATOR";
                    break;
                case DB2Type.CLOBLOCATOR:
                case DB2Type.NCLOBLOCATOR:
                    toReturn = "CLOBLOCATOR";
                    break;
                case DB2Type.DBCLOBLOCATOR:
                case DB2Type.NDBCLOBLOCATOR:
                    toReturn = "DBCLOBLOCATOR";
                    break;
                case DB2Type.RESULTSETLOCATOR:
                case DB2Type.NRESULTSETLOCATOR:
                    toReturn = "RESULTSETLOCATOR";
                    break;
                case DB2Type.BLOB:
                case DB2Type.NBLOB:
                    toReturn = "BLOB";
                    break;
                case DB2Type.CLOB:
                case DB2Type.NCLOB:
                    toReturn = "CLOB";
                    break;
                case DB2Type.DBCLOB:
                case DB2Type.NDBCLOB:
                    toReturn = "DBCLOB";
                    break;
                case DB2Type.NUMCHAR:
                case DB2Type.NNUMCHAR:
                    toReturn = "NUMERIC CHARACTER";
                    break;
                case DB2Type.DATALINK:
                case DB2Type.NDATALINK:
                    toReturn = "DATALINK";
                    break;
                default:
                    toReturn = "VARCHAR";
                    break;
            }
            
            return toReturn;
        }

        // if it's not nullable, return false
        internal static bool IsNullableDRDAType(DRDAType iDrdaType) {
            // Nullability is the low bit of the code: odd values are nullable, even ones are not.
            // DB2DbType2DrdaType relies on this when it adds one for a nullable type, and
            // Drda2DB2Type uses it in its default branch. C#'s % keeps the sign, so an odd
            // negative value gives -1, not 0, and still counts as nullable.
            if ((short) iDrdaType % 2 == 0) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Folds each wire code and its N partner onto one DB2DbType, dropping nullability and the
        /// single-byte versus mixed distinction (FCS and FCM both become Char); IsNullableDRDAType,
        /// IsMixedCharType and IsGraphicType read those properties from the original code. Result
        /// set locators and the LOB locator codes have no case and give Unknown.
        /// </summary>
        internal static DB2DbType Drda2DB2DbType(DRDAType iDrdaType) {
            DB2DbType toReturn;

            switch (iDrdaType) {
                    case DRDAType.I8:
                    case DRDAType.NI8:
                        toReturn = DB2DbType.BigInt;
                        break;
                    case DRDAType.I4:
                    case DRDAType.NI4:
                        toReturn = DB2DbType.Integer;
                        break;
                    case DRDAType.I2:
                    case DRDAType.NI2:
                        toReturn = DB2DbType.SmallInt;
                        break;
                    case DRDAType.BF8:
                    case DRDAType.NBF8:
                        toReturn = DB2DbType.Double;
                        break;
                    case DRDAType.BF4:
                    case DRDAType.NBF4:
                        toReturn = DB2DbType.Real;
                        break;
                    case DRDAType.FD:
                    case DRDAType.NFD:
                    case DRDAType.ZD:
                    case DRDAType.NZD:
                    // N and NN go straight to Decimal here, while Drda2DB2Type maps them to
                    // NUMCHAR and DB2Type2DB2DbType then to Char, so the two routes give different
                    // DB2DbType values for the same code.
                    case DRDAType.N:
                    case DRDAType.NN:
                        toReturn = DB2DbType.Decimal;
                        break;
                    case DRDAType.D:
                    case DRDAType.ND:
                        toReturn = DB2DbType.Date;
                        break;
                    case DRDAType.T:
                    case DRDAType.NT:
                        toReturn = DB2DbType.Time;
                        break;
                    case DRDAType.TS:
                    case DRDAType.NTS:
                        toReturn = DB2DbType.Timestamp;
                        break;
                    case DRDAType.FB:
                    case DRDAType.NFB:
                        toReturn = DB2DbType.Binary;
                        break;
                    case DRDAType.FCS:
                    case DRDAType.NFCS:
                    case DRDAType.FCM:
                    case DRDAType.NFCM:
                        toReturn = DB2DbType.Char;
                        break;
                    case DRDAType.VB:
                    case DRDAType.NVB:
                    // The NT and PL binary codes become VarBinary and their character forms below
                    // become VarChar, since DB2DbType has no separate kinds for them.
                    case DRDAType.NTB:
                    case DRDAType.NNTB:
                    case DRDAType.PLB:
                    case DRDAType.NPLB:
                        toReturn = DB2DbType.VarBinary;
                        break;
                    case DRDAType.NTCS:
                    case DRDAType.NNTCS:
                    case DRDAType.VCS:
                    case DRDAType.NVCS:
                    case DRDAType.VCM:
                    case DRDAType.NVCM:
                    case DRDAType.NTM:
                    case DRDAType.NNTM:
                    case DRDAType.PLS:
                    case DRDAType.NPLS:
                    case DRDAType.PLM:
                    case DRDAType.NPLM:
                        toReturn = DB2DbType.VarChar;
                        break;
                    case DRDAType.LVB:
                    case DRDAType.NLVB:
                        toReturn = DB2DbType.LongVarBinary;
                        break;
                    case DRDAType.LVCS:
                    case DRDAType.NLVCS:
                    case DRDAType.LVCM:
                    case DRDAType.NLVCM:
                        toReturn = DB2DbType.LongVarChar;
                        break;
                    case DRDAType.FCD:
                    case DRDAType.NFCD:
                        toReturn = DB2DbType.Graphic;
                        break;
                    case DRDAType.VCD:
                    case DRDAType.NVCD:
                        toReturn = DB2DbType.VarGraphic;
                        break;
                    case DRDAType.LVCD:
                    case DRDAType.NLVCD:
                        toReturn = DB2DbType.LongVarGraphic;
                        break;
                    // Large-object codes map to Blob, Clob and DbClob; the mixed OCM shares Clob
                    // with OCS.
                    case DRDAType.OB:
                    case DRDAType.NOB:
                        toReturn = DB2DbType.Blob;
                        break;
                    case DRDAType.OCS:
                    case DRDAType.NOCS:
                    case DRDAType.OCM:
                    case DRDAType.NOCM:
                        toReturn = DB2DbType.Clob;
                        break;
                    case DRDAType.OCD:
                    case DRDAType.NOCD:
                        toReturn = DB2DbType.DbClob;
                        break;
                    case DRDAType.RI:
                    case DRDAType.NRI:
                        toReturn = DB2DbType.RowID;
                        break;
                    case DRDAType.DLS:
                    case DRDAType.NDLS:
                    case DRDAType.DLM:
                    case DRDAType.NDLM:
                        toReturn = DB2DbType.DataLink;
                        break;
                    default:
                        toReturn = DB2DbType.Unknown;
                        break;
            }

            return toReturn;
        }

        /// <summary>
        /// True for each mixed-data character code listed, nullable or not, covering the fixed,
        /// varying, long, NT, PL, DATALINK and large-object forms; every other code, including the
        /// single-byte and graphic ones, gives false.
        /// </summary>
        internal static bool IsMixedCharType(DRDAType iDrdaType) {
            switch (iDrdaType) {
                case DRDAType.FCM:
                case DRDAType.NFCM:
                case DRDAType.VCM:
                case DRDAType.NVCM:
                case DRDAType.LVCM:
                case DRDAType.NLVCM:
                case DRDAType.NTM:
                case DRDAType.NNTM:
                case DRDAType.PLM:
                case DRDAType.NPLM:
                case DRDAType.DLM:
                case DRDAType.NDLM:
                case DRDAType.OCM:
                case DRDAType.NOCM:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True only for the graphic codes FCD, VCD, LVCD and OCD and their N forms; the graphic
        /// locator OCDL is not among them and gives false.
        /// </summary>
        internal static bool IsGraphicType(DRDAType iDrdaType) {
            switch (iDrdaType) {
                case DRDAType.FCD:
                case DRDAType.NFCD:
                case DRDAType.VCD:
                case DRDAType.NVCD:
                case DRDAType.LVCD:
                case DRDAType.NLVCD:
                case DRDAType.OCD:
                case DRDAType.NOCD:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Maps a wire code to a DB2Type while keeping nullability: a plain code maps to the plain
        /// member and its N partner to the N-prefixed one, e.g. I4 gives INTEGER and NI4 gives
        /// NINTEGER. Binary, single-byte and mixed codes of the same shape share one DB2Type, so
        /// those flags are not carried in the result and must be taken from the original code.
        /// </summary>
        internal static DB2Type Drda2DB2Type(DRDAType iDrdaType) {
            DB2Type toReturn;

            switch (iDrdaType) {
                    case DRDAType.I4:
                        toReturn = DB2Type.INTEGER;
                        break;
                    case DRDAType.NI4:
                        toReturn = DB2Type.NINTEGER;
                        break;
                    case DRDAType.I2:
                        toReturn = DB2Type.SMALLINT;
                        break;
                    case DRDAType.NI2:
                        toReturn = DB2Type.NSMALLINT;
                        break;
                    case DRDAType.BF8:
                    case DRDAType.BF4:
                        // BF4 and BF8 both give FLOAT, so the 4- or 8-byte width has to be passed
                        // as the length to DB2Type2DB2DbType or DB2Type2SQLTypeName to get Real or
                        // Double back.
                        toReturn = DB2Type.FLOAT;
                        break;
                    case DRDAType.NBF8:
                    case DRDAType.NBF4:
                        toReturn = DB2Type.NFLOAT;
                        break;
                    case DRDAType.FD:
                        toReturn = DB2Type.DECIMAL;
                        break;
                    case DRDAType.NFD:
                        toReturn = DB2Type.NDECIMAL;
                        break;
                    case DRDAType.ZD:
                        toReturn = DB2Type.NUMERIC;
                        break;
                    case DRDAType.NZD:
                        toReturn = DB2Type.NNUMERIC;
                        break;
                    case DRDAType.D:
                        toReturn = DB2Type.DATE;
                        break;
                    case DRDAType.ND:
                        toReturn = DB2Type.NDATE;
                        break;
                    case DRDAType.T:
                        toReturn = DB2Type.TIME;
                        break;
                    case DRDAType.NT:
                        toReturn = DB2Type.NTIME;
                        break;
                    case DRDAType.TS:
                        toReturn = DB2Type.TIMESTAMP;
                        break;
                    case DRDAType.NTS:
                        toReturn = DB2Type.NTIMESTAMP;
                        break;
                    case DRDAType.FB:
                    // FB, FCS and FCM all give CHAR; a later DB2Type2DB2DbType call yields Binary
                    // only if forBitData is passed as true.
                    case DRDAType.FCS:
                    case DRDAType.FCM:
                        toReturn = DB2Type.CHAR;
                        break;
                    case DRDAType.NFB:
                    case DRDAType.NFCS:
                    case DRDAType.NFCM:
                        toReturn = DB2Type.NCHAR;
                        break;
                    case DRDAType.VB:
                    case DRDAType.VCS:
                    case DRDAType.VCM:
                        toReturn = DB2Type.VARCHAR;
                        break;
                    case DRDAType.NVB:
                    case DRDAType.NVCS:
                    case DRDAType.NVCM:
                        toReturn = DB2Type.NVARCHAR;
                        break;
                    case DRDAType.LVB:
                    case DRDAType.LVCS:
                    case DRDAType.LVCM:
                        toReturn = DB2Type.LONGVARCHAR;
                        break;
                    case DRDAType.NLVB:
                    case DRDAType.NLVCS:
                    case DRDAType.NLVCM:
                        toReturn = DB2Type.NLONGVARCHAR;
                        break;
                    case DRDAType.FCD:
                        toReturn = DB2Type.GRAPHIC;
                        break;
                    case DRDAType.NFCD:
                        toReturn = DB2Type.NGRAPHIC;
                        break;
                    case DRDAType.VCD:
                        toReturn = DB2Type.VARGRAPHIC;
                        break;
                    case DRDAType.NVCD:
                        toReturn = DB2Type.NVARGRAPHIC;
                        break;
                    case DRDAType.LVCD:
                        toReturn = DB2Type.LONGVARGRAPHIC;
                        break;
                    case DRDAType.NLVCD:
                        toReturn = DB2Type.NLONGVARGRAPHIC;
                        break;
                    case DRDAType.OB:
                        toReturn = DB2Type.BLOB;
                        break;
                    case DRDAType.NOB:
                        toReturn = DB2Type.NBLOB;
                        break;
                    case DRDAType.OCS:
                    case DRDAType.OCM:
                        toReturn = DB2Type.CLOB;
                        break;
                    case DRDAType.NOCS:
                    case DRDAType.NOCM:
                        toReturn = DB2Type.NCLOB;
                        break;
                    case DRDAType.OCD:
                        toReturn = DB2Type.DBCLOB;
                        break;
                    case DRDAType.NOCD:
                        toReturn = DB2Type.NDBCLOB;
                        break;
                    // NTB and NTCS give VARCHAR0 and the three PL codes give VARCHARP, members
                    // that DB2Type2DB2DbType and DB2Type2SQLTypeName treat as VARCHAR.
                    case DRDAType.NTB:
                    case DRDAType.NTCS:
                        toReturn = DB2Type.VARCHAR0;
                        break;
                    case DRDAType.NNTB:
                    case DRDAType.NNTCS:
                        toReturn = DB2Type.NVARCHAR0;
                        break;
                    case DRDAType.PLB:
                    case DRDAType.PLS:
                    case DRDAType.PLM:
                        toReturn = DB2Type.VARCHARP;
                        break;
                    case DRDAType.NPLB:
                    case DRDAType.NPLS:
                    case DRDAType.NPLM:
                        toReturn = DB2Type.NVARCHARP;
                        break;
                    case DRDAType.N:
                        toReturn = DB2Type.NUMCHAR;
                        break;
                    case DRDAType.NN:
                        toReturn = DB2Type.NNUMCHAR;
                        break;
                    case DRDAType.RSL:
                        toReturn = DB2Type.RESULTSETLOCATOR;
                        break;
                    case DRDAType.NRSL:
                        toReturn = DB2Type.NRESULTSETLOCATOR;
                        break;
                    case DRDAType.I8:
                        toReturn = DB2Type.LONGINT;
                        break;
                    case DRDAType.NI8:
                        toReturn = DB2Type.NLONGINT;
                        break;
                    // Each LOB locator code keeps its own DB2Type, which DB2Type2SQLTypeName can
                    // name but DB2Type2DB2DbType turns into Unknown.
                    case DRDAType.OBL:
                        toReturn = DB2Type.BLOBLOCATOR;
                        break;
                    case DRDAType.NOBL:
                        toReturn = DB2Type.NBLOBLOCATOR;
                        break;
                    case DRDAType.OCL:
                        toReturn = DB2Type.CLOBLOCATOR;
                        break;
                    case DRDAType.NOCL:
                        toReturn = DB2Type.NCLOBLOCATOR;
                        break;
                    case DRDAType.OCDL:
                        toReturn = DB2Type.DBCLOBLOCATOR;
                        break;
                    case DRDAType.NOCDL:
                        toReturn = DB2Type.NDBCLOBLOCATOR;
                        break;
                    case DRDAType.RI:
				        toReturn = DB2Type.ROWID;
                        break;
                    case DRDAType.NRI:
                        toReturn = DB2Type.NROWID;
                        break;
                    // Codes without a case, such as NTM, DLS or DLM, end here and get CHAR or
                    // NCHAR from their parity alone.
                    default:
                        // if not nullable, then even numbers are chosen.
                        if ((short) iDrdaType % 2 == 0) {
                            toReturn = DB2Type.CHAR;
                        }
                        else {
                            toReturn = DB2Type.NCHAR;
                        }
                        break;
            }

            return toReturn;
        }
        
        /// <summary>
        /// Converts a fixed-length wire code to the varying code of the same family and
        /// nullability, e.g. FCS to VCS and NFCS to NVCS. Any other code, including one already
        /// varying, is returned unchanged, so a second call has no further effect.
        /// </summary>
        internal static DRDAType Fixed2VaryingDrdaType(DRDAType iDrdaType) {
            DRDAType toReturn = iDrdaType;
            
            switch (iDrdaType) {
                case DRDAType.FB:
                    toReturn = DRDAType.VB;
                    break;
                case DRDAType.FCS:
                    toReturn = DRDAType.VCS;
                    break;
                case DRDAType.FCM:
                    toReturn = DRDAType.VCM;
                    break;
                case DRDAType.FCD:
                    toReturn = DRDAType.VCD;
                    break;
                case DRDAType.NFB:
                    toReturn = DRDAType.NVB;
                    break;
                case DRDAType.NFCS:
                    toReturn = DRDAType.NVCS;
                    break;
                case DRDAType.NFCM:
                    toReturn = DRDAType.NVCM;
                    break;
                case DRDAType.NFCD:
                    toReturn = DRDAType.NVCD;
                    break;
            }
            
            return toReturn;
        }

        /// <summary>
        /// Chooses the non-nullable wire code for a DB2DbType, then adds one when isNullable is
        /// true. This relies on each nullable code being the odd value just above its non-nullable
        /// partner, the rule IsNullableDRDAType reads back; e.g. Integer with isNullable true gives
        /// the value of I4 plus one, which IsNullableDRDAType reports as nullable.
        /// </summary>
        internal static DRDAType DB2DbType2DrdaType(DB2DbType iType, bool isNullable) {
            DRDAType toReturn;

            switch (iType) {
                    case DB2DbType.Integer:
                        toReturn = DRDAType.I4;
                        break;
                    case DB2DbType.SmallInt:
                        toReturn = DRDAType.I2;
                        break;
                    case DB2DbType.BigInt:
                        toReturn = DRDAType.I8;
                        break;
                    case DB2DbType.Double:
                        toReturn = DRDAType.BF8;
                        break;
                    case DB2DbType.Real:
                        toReturn = DRDAType.BF4;
                        break;
                    case DB2DbType.Decimal:
                        toReturn = DRDAType.FD;
                        break;
                    case DB2DbType.Date:
                        toReturn = DRDAType.D;
                        break;
                    case DB2DbType.Time:
                        toReturn = DRDAType.T;
                        break;
                    case DB2DbType.Timestamp:
                        toReturn = DRDAType.TS;
                        break;
                    case DB2DbType.Binary:
                        toReturn = DRDAType.FB;
                        break;
                    // Char and VarChar choose the single-byte codes FCS and VCS, never the mixed
                    // ones, so this method produces no mixed-data code.
                    case DB2DbType.Char:
                        toReturn = DRDAType.FCS;
                        break;
                    case DB2DbType.VarBinary:
                        toReturn = DRDAType.VB;
                        break;
                    case DB2DbType.VarChar:
                        toReturn = DRDAType.VCS;
                        break;
                    case DB2DbType.LongVarBinary:
                        toReturn = DRDAType.LVB;
                        break;
                    case DB2DbType.LongVarChar:
                        toReturn = DRDAType.LVCS;
                        break;
                    case DB2DbType.Graphic:
                        toReturn = DRDAType.FCD;
                        break;
                    case DB2DbType.VarGraphic:
                        toReturn = DRDAType.VCD;
                        break;
                    case DB2DbType.LongVarGraphic:
                        toReturn = DRDAType.LVCD;
                        break;
                    case DB2DbType.Blob:
                        toReturn = DRDAType.OB;
                        break;
                    case DB2DbType.Clob:
                        toReturn = DRDAType.OCS;
                        break;
                    case DB2DbType.DbClob:
                        toReturn = DRDAType.OCD;
                        break;
                    // RowID, DataLink and anything else unlisted get VCS, which also picks up the
                    // nullable step below.
                    default:
                        toReturn = DRDAType.VCS;
                        break;
            }

            if (isNullable) {
                toReturn = (DRDAType) ((short) toReturn + 1);
            }

            return toReturn;
        }

        /// <summary>
        /// Hashtable returns null for a missing key and the cast to string passes null through, so
        /// Unknown or any other type not in the forward table yields null rather than an exception.
        /// </summary>
        internal static string DB2DbType2SQLTypeName(DB2DbType iType) {
            return (string) DB2DbType2SQL[iType];
        }

        internal static DB2DbType SQLTypeName2DB2DbType(string iTypeName) {
            return (DB2DbType) SQL2DB2DbType[iTypeName.Trim().ToUpper()];
        }

        /// <summary>
        /// Returns a default length for a type on a platform: fixed values for numeric, date and
        /// time kinds, and for the character, graphic, binary and LOB kinds a figure chosen
        /// separately for MVS, AS400 and all other platforms. Graphic kinds get a count that is
        /// then doubled, and DbClob is doubled with a guard against overflow.
        /// </summary>
        internal static int DB2DbTypeDefaultLength(DB2DbType iType, DRDAPlatform pltf) {
            int toReturn;

            switch (iType) {
                    case DB2DbType.Integer:
                        // Real's 4 and Double's 8 are the same lengths that DB2Type2DB2DbType and
                        // DB2Type2SQLTypeName test to tell a FLOAT apart.
                        toReturn = 4;
                        break;
                    case DB2DbType.BigInt:
                        toReturn = 8;
                        break;
                    case DB2DbType.SmallInt:
                        toReturn = 2;
                        break;
                    case DB2DbType.Double:
                        toReturn = 8;
                        break;
                    case DB2DbType.Real:
                            toReturn = 4;
                        break;
                    case DB2DbType.Decimal:
                            // Decimal gets 16 whatever its precision, since the method has no
                            // precision argument.
                            toReturn = 16;
                        break;
                    case DB2DbType.Date:
                            toReturn = 10;
                        break;
                    case DB2DbType.Time:
                            toReturn = 8;
                        break;
                    case DB2DbType.Timestamp:
                            toReturn = 26;
                        break;
                    case DB2DbType.Binary:
                    case DB2DbType.Char:
                                // Binary and Char share one figure: 255 on MVS, 32765 on AS400 and
                                // 254 elsewhere, the same values AdjustTypeIfNeeded uses as the
                                // largest fixed length.
                                if (pltf == DRDAPlatform.MVS) {
                                toReturn = 255;
                        }
                        else if (pltf == DRDAPlatform.AS400) {
                                toReturn = 32765;
                        }
                        else {
                            toReturn = 254;
                        }
                        break;
                    case DB2DbType.LongVarBinary:
                    case DB2DbType.LongVarChar:
                        if (pltf == DRDAPlatform.MVS) {
                                toReturn = 32704;
                        }
                        else if (pltf == DRDAPlatform.AS400) {
                                toReturn = DB2TYPE_MAX_LONGVARCHAR_SIZE_AS400;
                        }
                        else {
                            toReturn = 32700;
                        }
                        break;
                    case DB2DbType.Graphic:
                        if (pltf == DRDAPlatform.MVS) {
                                toReturn = 127;
                        }
                        else if (pltf == DRDAPlatform.AS400) {
                                toReturn = 16383;
                        }
                        else {
                                toReturn = 127;
                        }
                        // Doubling happens after the platform choice, e.g. Graphic gives 127 * 2 =
                        // 254 on MVS and 16383 * 2 = 32766 on AS400.
                        toReturn *= 2;
                        break;
                    case DB2DbType.VarGraphic:
                        if (pltf == DRDAPlatform.MVS) {
                                toReturn = 16352;
                        }
                        else if (pltf == DRDAPlatform.AS400) {
                                toReturn = 16370;
                        }
                        else {
                            toReturn = DB2TYPE_MAX_VARGRAPHIC_SIZE_UDB;
                        }
                            // E.g. VarGraphic on MVS gives 16352 * 2 = 32704, the same number as
                            // the MVS VarChar length below.
                            toReturn *= 2;
                        break;
                    case DB2DbType.LongVarGraphic:
                        if (pltf == DRDAPlatform.MVS) {
                                // MVS and AS400 give LongVarGraphic the same counts as VarGraphic;
                                // only the default platform uses a separate constant.
                                toReturn = 16352;
                        }
                        else if (pltf == DRDAPlatform.AS400) {
                                toReturn = 16370;
                        }
                        else {
                                toReturn = DB2TYPE_MAX_LONGVARGRAPHIC_SIZE_UDB;
                        }
                            toReturn *= 2;
                        break;
                    case DB2DbType.Blob:
                        if (pltf == DRDAPlatform.MVS) {
                                // Blob and Clob get int.MaxValue (2147483647) on MVS and the
                                // default platforms, and 15728640 on AS400.
                                toReturn = 2147483647;
                        }
                        else if (pltf == DRDAPlatform.AS400) {
                                toReturn = 15728640;
                        }
                        else {
                            toReturn = 2147483647;
                        }
                        break;
                    case DB2DbType.Clob:
                        if (pltf == DRDAPlatform.MVS) {
                                toReturn = 2147483647;
                        }
                        else if (pltf == DRDAPlatform.AS400) {
                            toReturn = 15728640;
                        }
                        else {
                                toReturn = 2147483647;
                        }
                        break;
                    case DB2DbType.DbClob:
                        if (pltf == DRDAPlatform.MVS) {
                                toReturn = 1073741824;
                        }
                        else if (pltf == DRDAPlatform.AS400) {
                                toReturn = DB2TYPE_MAX_DBCLOB_SIZE_AS400;
                        }
                        else {
                                toReturn = DB2TYPE_MAX_DBCLOB_SIZE_UDB;
                        }
                            // Doubling could overflow int, so any count above int.MaxValue / 2
                            // (1073741823) becomes int.MaxValue instead; e.g. the MVS figure
                            // 1073741824 is one above that bound and yields 2147483647 rather than
                            // a wrapped negative product.
                            toReturn = (toReturn > int.MaxValue / 2) ? int.MaxValue : toReturn * 2;
                        break;
                    case DB2DbType.RowID:
                            // RowID gets 40 on every platform.
                            toReturn = 40;
                        break;
                    // VarChar and every type without its own case, including DataLink and Unknown,
                    // take the VarChar length: 32704 on MVS, DB2TYPE_MAX_VARCHAR_SIZE_AS400 on
                    // AS400 and 32672 elsewhere.
                    default: // VarChar
                        if (pltf == DRDAPlatform.MVS) {
                                toReturn = 32704;
                        }
                        else if (pltf == DRDAPlatform.AS400) {
                                toReturn = DB2TYPE_MAX_VARCHAR_SIZE_AS400;
                        }
                        else {
                                toReturn = 32672;
                        }
                        break;
            }

            return toReturn;
        }

        /// <summary>
        /// Moves a fixed or varying type one step up when iLen exceeds its platform limit: Char to
        /// VarChar, VarChar to Clob, Graphic to VarGraphic, VarGraphic to DbClob, Binary to
        /// VarBinary and VarBinary to Blob. The long and large-object types in each group, and
        /// every type outside the three groups, are returned unchanged.
        /// </summary>
        internal static DB2DbType AdjustTypeIfNeeded(DB2DbType iType, int iLen, DRDAPlatform pltf) {
            DB2DbType toReturn = iType;

            switch (iType) {
                    case DB2DbType.Char:
                    case DB2DbType.Clob:
                    case DB2DbType.LongVarChar:
                    case DB2DbType.VarChar:
                        // The limits are chosen per platform only after the group is known, so
                        // each group has its own fixed and varying maxima.
                        int charMaxLen, varCharMaxLen;
                        switch (pltf) {
                                case DRDAPlatform.MVS:
                                    charMaxLen = 255;
                                    varCharMaxLen = 32704;
                                    break;
                                case DRDAPlatform.AS400:
                                    charMaxLen = 32765;
                                    varCharMaxLen = DB2TYPE_MAX_VARCHAR_SIZE_AS400;
                                    break;
                                default:
                                    charMaxLen = 254;
                                    varCharMaxLen = 32672;
                                    break;
                        }

                        // Both tests look at iType, not toReturn, so one call takes one step; e.g.
                        // Char with iLen 40000 on MVS becomes VarChar, and a second call with that
                        // result gives Clob.
                        if (iLen > charMaxLen && (iType == DB2DbType.Char)) {
                            toReturn = DB2DbType.VarChar;
                        }
                        if (iLen > varCharMaxLen && (iType == DB2DbType.VarChar)) {
                            toReturn = DB2DbType.Clob;
                        }

                        break;
                    case DB2DbType.DbClob:
                    case DB2DbType.Graphic:
                    case DB2DbType.LongVarGraphic:
                    case DB2DbType.VarGraphic:
                        int graphicMaxLen, varGraphicMaxLen;
                        switch (pltf) {
                                case DRDAPlatform.MVS:
                                    graphicMaxLen = 127;
                                    varGraphicMaxLen = 16352;
                                    break;
                                case DRDAPlatform.AS400:
                                    graphicMaxLen = 16383;
                                    varGraphicMaxLen = 16370;
                                    break;
                                default:
                                    graphicMaxLen = 127;
                                    varGraphicMaxLen = DB2TYPE_MAX_VARGRAPHIC_SIZE_UDB;
                                    break;
                        }

                        // iLen is compared directly with these limits, without the doubling
                        // DB2DbTypeDefaultLength applies; e.g. Graphic with iLen 128 on MVS or a
                        // default platform becomes VarGraphic.
                        if (iLen > graphicMaxLen && (iType == DB2DbType.Graphic)) {
                            toReturn = DB2DbType.VarGraphic;
                        }
                        if (iLen > varGraphicMaxLen && (iType == DB2DbType.VarGraphic)) {
                            toReturn = DB2DbType.DbClob;
                        }

                        break;
                    case DB2DbType.Binary:
                    case DB2DbType.Blob:
                    case DB2DbType.LongVarBinary:
                    case DB2DbType.VarBinary:
                        int binaryMaxLen, varBinaryMaxLen;
                        switch (pltf) {
                                case DRDAPlatform.MVS:
                                    binaryMaxLen = 255;
                                    varBinaryMaxLen = 32704;
                                    break;
                                case DRDAPlatform.AS400:
                                    binaryMaxLen = 32765;
                                    varBinaryMaxLen = DB2TYPE_MAX_VARCHAR_SIZE_AS400;
                                    break;
                                default:
                                    binaryMaxLen = 254;
                                    varBinaryMaxLen = 32672;
                                    break;
                        }

                        // The binary limits equal the character ones for every platform, e.g.
                        // VarBinary with iLen 32673 on a platform other than MVS and AS400 becomes
                        // Blob.
                        if (iLen > binaryMaxLen && (iType == DB2DbType.Binary)) {
                            toReturn = DB2DbType.VarBinary;
                        }
                        if (iLen > varBinaryMaxLen && (iType == DB2DbType.VarBinary)) {
                            toReturn = DB2DbType.Blob;
                        }

                        break;
            }

                return toReturn;
        }

        /// <summary>
        /// Converts four bytes of IBM hexadecimal floating point into an IEEE single: byte 0 holds
        /// the sign and a base-16 exponent with bias 64, bytes 1 to 3 a 24-bit fraction. The value
        /// fraction / 2^24 * 16^e is rewritten as 1.m * 2^x by turning the exponent into a power of
        /// two and shifting the fraction until its leading one sits at bit 23, then x + 127 and the
        /// 23 stored bits are packed. HFPin must hold at least four bytes.
        /// </summary>
        internal static float ibm2IeeeSingleFloat(byte[] HFPin) {
            byte[] sign;
            // Fixed output pattern used only by the overflow branch below.
            byte[] NaNMax = {0x7F, 0x7F, 0xFF, 0xFF};

            byte[] HFPout = new byte[4];
            byte[] HFPma = new byte[4];

            uint mantissa;
            int exponent;

            bool bitSubtracted;
            
            // An input whose exponent field and fraction are all zero returns at once, e.g. bytes
            // 00 00 00 00 give 0, without the bias arithmetic below, which would otherwise produce
            // a nonzero exponent.
            if (((HFPin[0] & 0x7F) == 0) && (HFPin[1] == 0) && (HFPin[2] == 0) && (HFPin[3] == 0))
            {
                return BitConverter.ToSingle(HFPin, 0);
            }

            sign = new byte[1];
            sign[0] = (byte)(HFPin[0] & 0x80);

            // move in the weights
            exponent = (HFPin[0] & 0x7F) - 64; // remove bias
            // Bytes 1 to 3 form the fraction most significant first, e.g. 10 00 00 gives 0x100000.
            mantissa = (uint)(HFPin[1] << 16) + (uint)(HFPin[2] << 8) + (uint)HFPin[3];

            // Normalize the mantissa if necessary.  This means >> it
            // until the leftmost one is in the position of the implied
            // 1.  The leftmost bit should be the 3rd bit from the left
            // (0x800000).

            bitSubtracted = false;

            // The lowest fraction bit is about to be shifted out; it is remembered here and put
            // back as the low bit on the first left shift of the loop, which restores the original
            // fraction bits exactly.
            if ((mantissa & 0x1) == 0x1)
                bitSubtracted = true;

            // Shifting right by one moves the scale from 2^24 to 2^23: value = fraction *
            // 2^(4e-24) becomes mantissa * 2^(4e-23), so after k left shifts bring the top one to
            // bit 23 the value is 1.m * 2^(4e-k), the exponent the loop leaves. The result is at
            // most 0x7FFFFF, so the loop runs at least once for any nonzero fraction.
            mantissa = mantissa >> 1;

            // Multiplies the base-16 exponent by four to get a base-2 exponent, e.g. 0x41 gives e
            // = 1 and then 4, 0x3F gives -1 and then -4.
            if (exponent >= 0)
                exponent = exponent << 2;     // multiply by 4
            else
                exponent = -((-exponent) << 2);  // multiply by 4

            // A zero fraction skips the loop, which could never end since no one bit would reach
            // 0x800000.
            if (0 != mantissa)
            {
                while ((mantissa & 0x800000) != 0x800000)
                {
                    mantissa = mantissa << 1;
                    if (bitSubtracted)
                    {
                        mantissa = mantissa | 0x1;
                        bitSubtracted = false;
                    }

                    exponent = exponent - 1;
                } // while true
            }

            // Drops the leading one, which IEEE leaves implied, keeping 23 stored bits. Worked for
            // HFP 41 10 00 00 (1.0): e = 1 becomes 4, fraction 0x100000 shifts right to 0x080000,
            // four left shifts reach 0x800000 leaving exponent 0, the mask gives 0, and the biased
            // exponent 127 packs to 0x3F800000, which is 1.0f.
            mantissa = mantissa & 0x7fffff;


            // remove bias from exponent for ieee calculations
            exponent = exponent + 127;

            // Biased exponents of 255 and above take the NaNMax pattern with the input sign; those
            // of 0 and below leave HFPout with only the sign byte set.
            if (exponent >= 255)
            {
                // overflow
                HFPout[0] = (byte)(sign[0] | NaNMax[0]);
                HFPout[1] = NaNMax[1];
                HFPout[2] = NaNMax[2];
                HFPout[3] = NaNMax[3];
            }
            else if (exponent <= 0)
            {
                // underflow
                HFPout[0] = sign[0];
            }
            else
            {
                // Packs the biased exponent above the 23 fraction bits; the exponent is at most
                // 254 here, so the shift fits. GetBytes returns the machine's byte order, and on a
                // little-endian machine index 3 holds the top byte, which is where the sign bit is
                // OR-ed in.
                uint tmp = (uint)(exponent << 23 | mantissa);

                HFPma = BitConverter.GetBytes(tmp);

                HFPma[3] = (byte)(HFPma[3] | sign[0]);
                HFPout = HFPma;
            }

            // Reads the four bytes back in the machine order that GetBytes used on the normal
            // path.
            return BitConverter.ToSingle(HFPout, 0);
        }// function Util::ibm2IeeeSingleFloat

        /// <summary>
        /// Double-width form of the same conversion: byte 0 holds the sign and base-16 exponent,
        /// bytes 1 to 7 a 56-bit fraction, and the result is packed with 52 stored fraction bits
        /// and bias 1023. HFPin must hold at least eight bytes, most significant first.
        /// </summary>
        internal static double ibm2IeeeDoubleFloat(byte[] HFPin)
        {


            byte[] sign;
            byte[] NaNMax = {0x7f, 0xf7, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };

            byte[] HFPout = new byte[8];

            ulong mantissa;
            int exponent;
            byte lastBitOfMantissa;

            // The raw bytes are read as an IEEE double only to detect a zero pattern, such as
            // eight zero bytes, which returns 0.0 without running the conversion.
            if (0.0 == BitConverter.ToDouble(HFPin, 0))
            {
                return 0.0;
            }

            sign = new byte[1];
            sign[0] = (byte)(HFPin[0] & 0x80);

            // remove bias from exponent for ibm calculations
            exponent = (HFPin[0] & 0x7F) - 64;

            // concatenate low-order bits
            mantissa = (((ulong)HFPin[1]) << 48) + (((ulong)HFPin[2]) << 40) +
               (((ulong)HFPin[3]) << 32) + (((ulong)HFPin[4]) << 24) +
               (((ulong)HFPin[5]) << 16) + (((ulong)HFPin[6]) << 8) +
               HFPin[7];

            // Keeps the four low bits that the shift below drops, so the loop can set low bits
            // from them as it shifts left.
            lastBitOfMantissa = (byte)(HFPin[7] & 0x0F);


            // Shift off the last 4 bits in the mantissa as this is a
            // Hexidecimal base floating point number.Shifting it off will
            // ensure that we will be in base 2 which is what we need
            // for the conversion to IEEE format which is base 2.
            mantissa = mantissa >> 4;

            // multiply the base-16 exponent by 4 to get a base-2 exponent
            if (exponent >= 0)
                exponent = exponent << 2;
            else
                exponent = -((-exponent) << 2);

            // Normalize the mantissa if necessary.  This means >> it
            // until the leftmost one is in the position of the implied
            // one (0x0010000000000000).
            if (0 != mantissa)
            {
                // The implied one of an IEEE double sits at bit 52. With the fraction shifted
                // right by four, value = mantissa * 2^(4e-52), so after k left shifts it is 1.m *
                // 2^(4e-k), the exponent the loop leaves. The top fraction bit is at most bit 51
                // after the shift, so the loop runs at least once for any nonzero fraction.
                while ((mantissa & 0x0010000000000000) != 0x0010000000000000)
                {
                    mantissa = mantissa << 1;

                    // O.k for the next step.you got the answer to four decimals
                    // but we may need to round up or round down.We use the
                    // last part of the lastBitOfMantissa to determine if we need
                    // to round or not.

                    exponent = exponent - 1;
                    // Only bit 0x08 of the saved nibble is tested; when it is set, the new low bit
                    // becomes 1 and the nibble moves left so the next saved bit is in that
                    // position for the following shift.
                    if ((lastBitOfMantissa & 0x08) == 0x08)
                    {
                        mantissa = mantissa | (ulong)0x00000000000000001;
                        lastBitOfMantissa = (byte)(lastBitOfMantissa << 1);
                    }// if
                } // while
            }

            // remove the normalization bit since .net will insert it for us.
            // Also, leave only 52 be if the mantissa.

            mantissa = mantissa & 0x000FFFFFFFFFFFFF;

            // remove bias from exponent for ieee calculations
            exponent = exponent + 1023;

            // Biased exponents of 0x7ff (2047) and above take the NaNMax pattern with the input
            // sign; 0 and below leave only the sign byte set.
            if (exponent >= 0x7ff)
            {
                // overflow
                HFPout[0] = (byte)(sign[0] | NaNMax[0]);
                HFPout[1] = NaNMax[1];
                HFPout[2] = NaNMax[2];
                HFPout[3] = NaNMax[3];
                HFPout[4] = NaNMax[4];
                HFPout[5] = NaNMax[5];
                HFPout[6] = NaNMax[6];
                HFPout[7] = NaNMax[7];
            }
            else if (exponent <= 0x000)
            {
                // underflow
                HFPout[0] = sign[0];
            }
            else
            {
                // Places the exponent above the 52 fraction bits. Worked for HFP 41 10 00 00 00 00
                // 00 00 (1.0): fraction 0x0010000000000000 shifts right to 0x0001000000000000, e =
                // 4, four left shifts reach bit 52 with exponent 0, the mask leaves 0, and 1023 <<
                // 52 gives 0x3FF0000000000000, which is 1.0.
                ulong tmp = ((ulong)exponent << 52) | mantissa;

                HFPout = BitConverter.GetBytes(tmp);
                // HFPma refers to the same array as HFPout, not a copy, so OR-ing the sign into
                // index 7, the top byte on a little-endian machine, changes HFPout directly.
                byte[] HFPma = HFPout;

                HFPma[7] = (byte)(HFPma[7] | sign[0]);
                HFPout = HFPma;
            }

            return BitConverter.ToDouble(HFPout, 0);

        }// function Util::ibm2IeeeDoubleFloat
    }
}
