using System;

namespace JalroNia.DB2.DRDA
{

    /// <summary>
    /// The DRDAConstants class defines the constants associated with
    /// the binary architecture for DRDA and values associated with the
    /// DRDA protocol. 
    /// </summary>
    internal class DRDAConstants
    {

        /// <summary>
        /// A source revision marker string with no effect on protocol values.
        /// </summary>
        internal const String footprint = "$Revision:   1.28  $";

        // ================ Connection DataProvider general properties ================
        internal const String PROVIDERVERSION = "DDT02020";

        // ================================ PACKAGE CONSTANTS ================================= 

        // 03-24-2002 @P1a Decrement PACKAGEPREFIX BY 1
        internal const String PACK_PREFIX = "DDA";
        /// <summary>
        /// A string, not a number, so it keeps any leading zeros when sent.
        /// </summary>
        internal const String PACK_VERSION = "220";
        /// <summary>
        /// The collection id used for package binds. It must fit MAX_LEN_COLLID_MVS, which is 18.
        /// </summary>
        internal const String PACK_COLLID = "NULLID";
        /// <summary>
        /// Sent as the DYNAMICRULES bind option value.
        /// </summary>
        internal const String PACK_DYNRULES = "RUN"; // DYNAMICRULES(RUN)

        //03-24-2002 @P1A INCREASED DYNAMICSECTIONS TO 200
        internal const int PACK_DYNSECTIONS = 200; //DYNAMICSECTIONS value




        /// //////////////////////////////////////////////////////
        ///             GENERAL
        /// //////////////////////////////////////////////////////
        internal const byte EBCDICspace = (byte)0x40;

        /// <summary>
        /// Code page numbers are sent and compared as plain ints, so each value must match the
        /// server's CCSID exactly.
        /// </summary>
        internal const int DB2_UTF8 = 1208;

        internal const int DB2_UCS2 = 1200;

        internal const int EBCDIC_500 = 500;

        internal const int DB2_EBCDIC = 37;

        internal const int DB2_LATIN1 = 1252;

        /// <summary>
        /// A code page distinct from DB2_LATIN1, not an alias for it.
        /// </summary>
        internal const int DB2_LATIN1_EURO = 5348;
        /// <summary>
        /// The string form of DB2_LATIN1, for places that send the code page as text. It must stay
        /// equal to that number.
        /// </summary>
        internal const String DB2_LATIN1_STR = "1252";//@pda 2.1.8.6 use String version  avoid -912 errors on some systems

        /// //////////////////////////////////////////////////////
        ///           TRANSACTION SETTINGS
        /// //////////////////////////////////////////////////////
        //Transaction Processing
        internal const int TRANS_COMMIT = 1;		//Used by bindT...
        /// <summary>
        /// TRANS_COMMIT and TRANS_ROLLBACK must stay distinct because the transaction call branches
        /// on them.
        /// </summary>
        internal const int TRANS_ROLLBACK = 2;		//Used by bindT...

        /// //////////////////////////////////////////////////////
        ///           DRDA CONNECTION SETTINGS
        /// //////////////////////////////////////////////////////
        internal const int MAX_PACKET_SIZE = 32768;
        /// <summary>
        /// Equal to PACK_DYNSECTIONS (200). Raising one without the other lets them disagree.
        /// </summary>
        internal const int MAX_SECTIONS = 200;
        //03-24-2002 @P1A Defined new constants for SocketBufferSize

        internal const int MAX_SOCKETBUFFERSIZE = 2048;
        /// <summary>
        /// 32767 is the largest value a signed 16-bit length can hold, the same as MAXLL.
        /// </summary>
        internal const int DEFAULT_SOCKETBUFFERSIZE = 32767;

        // 2.12.3
        // Increase default packet size as it gives better query fetch performance 
        internal const int QRY_BLOCK_SIZE = 32767;

        /// <summary>
        /// Half of MAX_PACKET_SIZE (32768 / 2).
        /// </summary>
        internal const int EXTDTA_READ_SIZE = 16384;

        // 3.1.3
        internal const String DYN_COMMIT_SQLSTATE = "2D528";
        /// <summary>
        /// The rollback counterpart of DYN_COMMIT_SQLSTATE. It pairs with DYN_RLLBAK_SQLCODE.
        /// </summary>
        internal const String DYN_RLLBAK_SQLSTATE = "2D529";
        /// <summary>
        /// Static rather than const, so any code can reassign it at runtime and the change is seen
        /// process-wide. It pairs with DYN_COMMIT_SQLSTATE.
        /// </summary>
        internal static int DYN_COMMIT_SQLCODE = -426;
        /// <summary>
        /// Static rather than const, like DYN_COMMIT_SQLCODE. It pairs with DYN_RLLBAK_SQLSTATE.
        /// </summary>
        internal static int DYN_RLLBAK_SQLCODE = -427;

        /// <summary>
        /// A shared static array. Writing to one of its elements changes the result of every Trim
        /// or Split call that uses it.
        /// </summary>
        internal static char[] Quote = new char[] { '"' };
        /// <summary>
        /// A shared static array holding the single apostrophe character. Changing an element
        /// affects every caller that uses it.
        /// </summary>
        internal static char[] Apost = new char[] { '\'' };

        /// //////////////////////////////////////////////////////
        ///           DRDA SERVER QTDSQL370
        /// //////////////////////////////////////////////////////
        internal const String QTDSQL370 = "QTDSQL370";
        /// <summary>
        /// Same nine-character form as the other QTDSQL names.
        /// </summary>
        internal const String QTDSQL400 = "QTDSQL400";
        internal const String QTDSQLX86 = "QTDSQLX86";
        internal const String QTDSQLASC = "QTDSQLASC";
        internal const String QTDSQLVAX = "QTDSQLVAX";
        internal const String QTDSQLJVM = "QTDSQLJVM";

        // 03-13-2002 @P1A ADDED ADDITIONAL SERVER NAMES THESE ARE USED BY
        // ===============  JCC_CHECK_BY_OS AND JCC_CHECK_BY_COLNAME in JCCPreparedStatement.java

        internal const String QDB2NT = "QDB2/NT";

        internal const String QDB2LINUX = "QDB2/LINUX";
        /// <summary>
        /// Begins with QDB2LINUX, so a prefix test for QDB2LINUX also matches this name. Test this
        /// one first when the two must be told apart.
        /// </summary>
        internal const String QDB2LINUX390 = "QDB2/LINUX390";

        internal const String QDB2AIX = "QDB2/6000"; // SQL KEYWORD AIX

        internal const String QDB2SUN = "QDB2/SUN";  // SQL KEYWORDS SOLARIS or SUN

        internal const String QDB2HPUX = "QDB2/HPUX"; // SQL KEYWORDS HPUX

        /// <summary>
        /// "QDB2" is a prefix of every other "QDB2/..." name above. A StartsWith test against it
        /// matches all of them, so the more specific names must be tested first.
        /// </summary>
        internal const String QDB2MVS = "QDB2"; // SQL KEYWORDS DB2/MVS USE QUERY_PREFIX2 "QDB2/MVS"

        /// <summary>
        /// A short prefix, so it is meant for comparison against the start of a server class name,
        /// not for equality.
        /// </summary>
        internal const String QDB2AS400 = "QAS";

        /// //////////////////////////////////////////////////////
        ///           CLIENT PROPERTY CONSTANTS
        /// //////////////////////////////////////////////////////
        internal const String DEFAULT_AFFIRMATIVE_PROP = "true";
        /// <summary>
        /// Compared as text, so a property value must match this exact lowercase spelling unless
        /// the comparison ignores case.
        /// </summary>
        internal const String DEFAULT_NEGATIVE_PROP = "false";
        /// //////////////////////////////////////////////////////
        ///           DEFAULT VALUES
        /// //////////////////////////////////////////////////////
        // Package Creation Parameters

        internal const String DEFAULT_GRANTEE_PROP = "PUBLIC";
        internal const String DEFAULT_DEC_DELIMITER_PROP = ".";
        /// <summary>
        /// Passed as text. 31 matches DB2TYPE_MAX_DECIMAL_SIZE.
        /// </summary>
        internal const String DEFAULT_DEC_PRECISION_PROP = "31";//@P1C CHANGED FROM 15 to 31
        internal const String DEFAULT_STR_DELIMITER_PROP = "'";
        internal const String DEFAULT_ISOLATION_LEVEL_PROP = "CS";
        internal const String DEFAULT_TIME_FORMAT_PROP = "ISO";
        internal const String DEFAULT_DATE_FORMAT_PROP = "ISO";
        internal const String DEFAULT_CHAR_SUBTYPE_PROP = "SYSD";
        /// <summary>
        /// The package creation control value, sent as text.
        /// </summary>
        internal const String DEFAULT_CREATE_CONTROL_PROP = "NE";
        internal const String DEFAULT_COLLECTION_ID_PROP = "DEFAULT";
        /// <summary>
        /// Seven characters, within MAX_LEN_PACKAGE_NAME, which is 8.
        /// </summary>
        internal const String DEFAULT_PACKAGE_NAME = "JALRONIA";
        /// <summary>
        /// Sent as the default package version name.
        /// </summary>
        internal const String DEFAULT_VERNAME_PROP = "01";
        /// <summary>
        /// Half of PACK_DYNSECTIONS and MAX_SECTIONS (100 against 200).
        /// </summary>
        internal const int DEFAULT_DYNAMIC_SECTIONS_PROP = 100;
        /// <summary>
        /// Must hold the same number as DEFAULT_DYNAMIC_SECTIONS_PROP. It is static, not const, so
        /// it can drift from that value if reassigned.
        /// </summary>
        internal static String DEFAULT_DYNAMIC_SECTIONS_STRING = "100";
        /// <summary>
        /// A fixed byte count. Anything built from these constants that must be this size has to be
        /// padded or truncated to 68.
        /// </summary>
        internal const int CSN_SIZE = 68;

        // 03-24-2002 @P1A CHANGED DEFAULT_CONSTOKEN TO ADO.NET
        internal const String DEFAULT_CNSTKN = "ADO.NET ";	//JCC default value for constoken
        // 06-07-2002 @P1C changed DEFAULT_CNSTKN = "ADO.NET  " to "ADO.NET"
        // to fix bug with pkgcnstkn being garbled

        internal const int BEGIN_BIND = 1;	//this indicates whether it is the beginning of bind 
        /// <summary>
        /// The three bind phases run in this order: BEGIN_BIND once, BIND_SQL for each statement,
        /// then END_BIND once.
        /// </summary>
        internal const int BIND_SQL = 2;	//this indicates whether it is a subsequent time of bind
        /// <summary>
        /// Marks the final phase, after all BIND_SQL steps.
        /// </summary>
        internal const int END_BIND = 3;	//this indicates whether it is the end of bind     

        // Boolean optional parameter names
        internal static int BOOL_CREATEPACKAGE = 1;
        internal static int BOOL_DROPPACKAGE = 2;
        internal static int BOOL_EXPLAINSTATEMENTS = 3;
        internal static int BOOL_FORCEFIXROW = 4;
        internal static int BOOL_GRANTEXECUTE = 5;
        internal static int BOOL_WITHHOLDCURSORS = 6;
        internal static int BOOL_RELEASEATCOMMIT = 7;
        internal static int BOOL_REPLACEPACKAGE = 8;
        /// <summary>
        /// Boolean option codes run from 1 to 9 with no gaps.
        /// </summary>
        internal static int BOOL_REVOKEAUTH = 9;

        // Number optional parameter names
        internal static int NUMB_DECIMALPREPCISION = 1;
        /// <summary>
        /// Number option codes are only 1 and 2. They reuse values from the other option families,
        /// so the family must be known before a code is interpreted.
        /// </summary>
        internal static int NUMB_DYNAMICSECTIONS = 2;

        // String optional parameter names
        internal static int STRN_ADDRESSTOKEN = 1;
        /// <summary>
        /// String option codes also start at 1 and overlap the boolean and number codes.
        /// </summary>
        internal static int STRN_ADDTOCREATETABLE = 2;
        internal static int STRN_BLOCKPROTOCOL = 3;
        internal static int STRN_COLLID = 4;
        internal static int STRN_CREATECONTROL = 5;
        /// <summary>
        /// Numbering skips 6, so these codes are not dense. Do not use them as contiguous array
        /// indexes without allowing for the gap.
        /// </summary>
        internal static int STRN_DATABASENAME = 7;
        internal static int STRN_DATEFORMAT = 8;
        internal static int STRN_DECIMALDELIMITER = 9;
        internal static int STRN_DEFAULTCHARSUBTYPE = 10;
        internal static int STRN_GRANTEE = 11;
        internal static int STRN_ISOLATIONLEVEL = 12;
        internal static int STRN_LOCATION = 13;
        internal static int STRN_OSARCH = 14;
        internal static int STRN_OSNAME = 15;
        internal static int STRN_OWNER = 16;
        internal static int STRN_PACKAGENAME = 17;
        internal static int STRN_PASSWORD = 18;
        internal static int STRN_PORTNUMBER = 19;
        internal static int STRN_QUALIFIER = 20;
        internal static int STRN_SERVERNAME = 21;
        internal static int STRN_STRINGDELIMITER = 22;
        internal static int STRN_TIMEFORMAT = 23;
        internal static int STRN_USER = 24;
        /// <summary>
        /// The highest string option code. A table sized by option count needs 26 slots to index it
        /// directly.
        /// </summary>
        internal static int STRN_VERSIONNAME = 25;

        //03-24-2002 @P1A NEWLY ADDED ENTRIES BASED ON PDARUNTIMEOPTIONS
        // ==============  ENTRY ORDER DETERMINED BY PDARUNTIMEOPTIONS    =====================================

        //	DB2-390 LENGTH DEFINES
        internal const int MAX_LEN_COLLID_MVS = 18;		//	Maximum length of a DB2 collection id.
        /// <summary>
        /// Limits for the MVS family and the UDB family differ, so the one chosen must follow the
        /// connected server family.
        /// </summary>
        internal const int MAX_LEN_CORRELATION_NAME_MVS = 18;	//	Maximum length of a correlation name.
        internal const int MAX_LEN_CORRELATION_NAME_UDB = 128;  //	Maximum length of a correlation name. for udb
        internal const int MAX_LEN_CONDITION_NAME_UDB = 64;   //	Maximum length of a condition name (for SQLSTATE) for udb
        internal const int MAX_LEN_STATEMENT_NAME = 18;	//	Maximum length of a prepared statement.
        internal const int MAX_LEN_ALIAS_NAME_MVS = 18;	//	Maximum length of a DB2 alias.
        internal const int MAX_LEN_ALIAS_NAME_UDB = 128;	//	Maximum length of a DB2 alias for udb.
        internal const int MAX_LEN_COLUMN_NAME_MVS = 18;	//	Maximum length of a DB2 column name.
        internal const int MAX_LEN_COLUMN_NAME_UDB = 30;	//	Maximum length of a DB2 column name for UDB.
        internal const int MAX_LEN_CURSOR_NAME = 18;		//	Maximum length of a cursor name.
        internal const int MAX_LEN_INDEX_NAME = 18;		//	Maximum length of a DB2 index name.
        internal const int MAX_LEN_LABEL = 64;		//  Maximum length of an SQL LABEL
        internal const int MAX_LEN_TABLE_NAME_MVS = 18;	//	Maximum length of a DB2 table name.
        internal const int MAX_LEN_TABLE_NAME_UDB = 128;    //Maximum length of a DB2 table name for UDB.

        internal const int MAX_LEN_CHECK_CONSTRAINT_NAME_MVS = 18;//	Maximum length of a DB2 unqualified constraint name.
        internal const int MAX_LEN_CONSTRAINT_NAME_UDB = 18; //	Maximum length of a DB2 unqualified constraint name. For UDB
        internal const int MAX_LEN_PROCEDURE_NAME_MVS = 18;	//	Maximum length of a DB2 procedure name.
        internal const int MAX_LEN_PROCEDURE_NAME_UDB = 128;    //Maximum length of a DB2 procedure name for UDB.

        internal const int MAX_LEN_SYNONYM_NAME_MVS = 18;	//	Maximum length of a DB2 synonym name.
        internal const int MAX_LEN_NICKNAME_UDB = 128;               //	Maximum length of a DB2 nickname.
        internal const int MAX_LEN_UDF_NAME = 18;		//	Maximum length of a DB2 user defined function name.
        internal const int MAX_LEN_UDT_NAME_UDB = 18;        //	Maximum length of a DB2 user defined Data type.

        internal const int MAX_LEN_BUFFERPOOL_NAME_UDB = 18; // for buffer pool
        internal const int MAX_LEN_VIEW_NAME_MVS = 18;	//	Maximum length of a DB2 view name.
        internal const int MAX_LEN_VIEW_NAME_UDB = 128;        //  Maximum length of a DB2 view name for UDB.

        /// <summary>
        /// Authorization ids are 8 characters on MVS and 30 on UDB.
        /// </summary>
        internal const int MAX_LEN_AUTHID_MVS = 8;		//	Maximum length of a DB2 authorization id.
        internal const int MAX_LEN_AUTHID_UDB = 30;		//	Maximum length of a DB2 authorization id.

        //	Additional DB2 limit defines.
        internal const int MAX_LEN_DATABASE_NAME_MVS = 8;	//	Maximum length of a DB2 database name.
        internal const int MAX_LEN_SERVER_NAME_UDB = 8;       //  Maximum length of a Server name.

        /// <summary>
        /// Eight characters, which also bounds DEFAULT_PACKAGE_NAME and any package name built from
        /// PACK_PREFIX.
        /// </summary>
        internal const int MAX_LEN_PACKAGE_NAME = 8;		//	Maximum length of a DB2 package name.
        internal const int MAX_LEN_PLAN_NAME_MVS = 8;		//	Maximum length of a DB2 plan name
        internal const int MAX_LEN_REF_CONSTRAINT_NAME_MVS = 8;	//	Maximum length of a DB2 referential constraint name.
        internal const int MAX_LEN_SAVEPOINT_NAME = 128;            //	Maximum length of a savepoint name
        internal const int MAX_LEN_SCHEMA_NAME_MVS = 8;		//	Maximum length of a DB2 schema name.
        internal const int MAX_LEN_SCHEMA_NAME_UDB = 30;          //	Maximum length of a DB2 schema name..used for UDB.
        internal const int MAX_LEN_STOGROUP_NAME_MVS = 8;	//	Maximum length of a DB2 STOGROUP name.
        internal const int MAX_LEN_TABLESPACE_NAME_MVS = 8;	//	Maximum length of a DB2 tablespace name.
        internal const int MAX_LEN_TABLESPACE_NAME_UDB = 18;  //	Maximum length of a DB2 tablespace name.for UDB
        internal const int MAX_LEN_TRIGGER_NAME_MVS = 8;		//	Maximum length of a DB2 trigger name.
        internal const int MAX_LEN_TRIGGER_NAME_UDB = 18;  //	Maximum length of a DB2 trigger name for UDB.

        internal const int MAX_LEN_LOCATION_NAME_MVS = 16;	// Maximum length of an MVS Location name.
        internal const int MAX_LEN_HOSTID_MVS = 64;	//	Host identifier maximum length.
        internal const int MAX_LEN_HOSTID_UDB = 255;         //  Host identifier maximum length for UDB.

        // * General DB2 Data Type -
        //         Variable length character string maximum length for the associated
        //         platform.
        internal const int MAX_LEN_VARCHAR_MVS = 32704; //JCCPreparedStatement.prepareX relies on param data
        //fitting in a single QRYDTA, see comment in
        //prepareX. If we ever raise this constant, we'll
        //need to fix that code.

        internal const int MAX_LEN_GRAPHIC_MVS = 127;
        /// <summary>
        /// Half of MAX_LEN_VARCHAR_MVS (32704 / 2), since each graphic character takes two bytes.
        /// </summary>
        internal const int MAX_LEN_VARGRAPHIC_MVS = 16352;

        // 03-24-2002 @P1A RENAMED TO  java_constants.  
        // * General SQL Limitations
        //   Equal to SQLDEF.MAX_SQL_STMT_SIZE.
        internal const int MAX_SQLSTMT_SIZE_MVS = 32765;

        // * The maximum number of characters allowed for a SQL text literal.
        internal const int MAX_LITERAL_LEN_MVS = 254;
        // * The maximum length of an index or primary index key, which is the sum of 
        //   the lengths of each key column in that index or primary index.
        internal const int MAX_LEN_INDEX_KEY_MVS = 255;
        // * The maximum number of columns in an index or primary key.
        internal const int MAX_NUM_COLUMNS_MVS = 750;
        // * The maximum number of columns in a unique constraint(and a non-partitioning index).
        internal const int MAX_NUM_KEYCOLS_MVS = 64;
        // * The maximum number of tables referenced in the SQL statement.
        internal const int MAX_TBLS_IN_STMT_MVS = 225;
        // * The maximum number of tables specified in the FROM clause.
        internal const int MAX_TBLS_IN_FROM_MVS = 15;
        // * The maximum length of the SQLPATH value.
        internal const int MAX_LEN_SQLPATH_MVS = 254;

        // 03-24-2002 @P1A RENAMED TO  jcc_constants   
        // * Database Manager-specific limits
        // * Size of the longest character column that can be stored in a base table.
        internal const int DB2TYPE_MAX_CHAR_SIZE_MVS = 255;
        /// <summary>
        /// One less than the MVS limit (255).
        /// </summary>
        internal const int DB2TYPE_MAX_CHAR_SIZE_UDB = 254;
        // * Size of the longest character column that can be stored in a base
        //   table for AS400.
        internal const int DB2TYPE_MAX_CHAR_SIZE_AS400 = 32765;
        // * Size of the longest graphic column that can be stored in a base table.
        internal const int DB2TYPE_MAX_GRAPHIC_SIZE_MVS = 127;
        internal const int DB2TYPE_MAX_GRAPHIC_SIZE_UDB = 127;
        /// <summary>
        /// Half of the AS400 character limit by integer division: 32765 / 2 = 16382, plus one.
        /// </summary>
        internal const int DB2TYPE_MAX_GRAPHIC_SIZE_AS400 = 16383;
        // * Size of the largest host variable of type DATE.
        internal const int DB2TYPE_MAX_DATE_SIZE = 10;
        // * Size of the largest host variable of type TIME.
        internal const int DB2TYPE_MAX_TIME_SIZE = 8;
        // * Size of the largest host variable of type TIMESTAMP.
        internal const int DB2TYPE_MAX_TIMESTAMP_SIZE = 26;
        // * Size of a host variable of type DECIMAL [Its internal representation].
        internal const int DB2TYPE_MAX_DECIMAL_SIZE = 31;
        // * Maximum sizes of integer-related data types.
        internal const int DB2TYPE_MAX_REAL_SIZE = 4;
        internal const int DB2TYPE_MAX_DOUBLE_SIZE = 8;
        internal const int DB2TYPE_MAX_BIGINT_SIZE = 8;  //@I1A
        internal const int DB2TYPE_MAX_INT_SIZE = 4;
        internal const int DB2TYPE_MAX_SMALLINT_SIZE = 2;
        // * Variable length character string maximum length.
        // * NOTE 1:   The maximum length of a host variable for a Variable Length
        //   Character String is 32704 bytes.  The string must not exceed 32704 bytes
        //   and the contents of the S-type variable (length value) must not exceed
        //   32704.
        internal const int DB2TYPE_MAX_VARCHAR_SIZE_MVS = 32704; //@H4C changed from 32767 to 32704
        /// <summary>
        /// Smaller than the MVS limit by 32 (32704 - 32672).
        /// </summary>
        internal const int DB2TYPE_MAX_VARCHAR_SIZE_UDB = 32672; //@H4A Added
        internal const int DB2TYPE_MAX_VARCHAR_SIZE_AS400 = 32739;

        // * Variable length character string maximum length for a GRAPHIC string.
        internal const int DB2TYPE_MAX_VARGRAPHIC_SIZE_MVS = 16352; //@H4C Changed from 16383 to 16352
        /// <summary>
        /// Half of DB2TYPE_MAX_VARCHAR_SIZE_UDB (32672 / 2).
        /// </summary>
        internal const int DB2TYPE_MAX_VARGRAPHIC_SIZE_UDB = 16336; //@H4A Added
        internal const int DB2TYPE_MAX_VARGRAPHIC_SIZE_AS400 = 16370;

        /// <summary>
        /// Equals DB2TYPE_MAX_VARCHAR_SIZE_MVS.
        /// </summary>
        internal const int DB2TYPE_MAX_LONGVARCHAR_SIZE_MVS = 32704; //@I8C // 05-10-2002 @PRC Changed from 32727 to 32704
        internal const int DB2TYPE_MAX_LONGVARCHAR_SIZE_UDB = 32700; //@pdc //jcc default is 32700
        /// <summary>
        /// One more than DB2TYPE_MAX_VARCHAR_SIZE_AS400 (32739 + 1).
        /// </summary>
        internal const int DB2TYPE_MAX_LONGVARCHAR_SIZE_AS400 = 32740; // same as varchar  32739 +1

        internal const int DB2TYPE_MAX_LONGVARGRAPHIC_SIZE_MVS = 16352; //@I8A DB2V7.1
        /// <summary>
        /// Half of the long varchar limit: 32700 / 2 = 16350.
        /// </summary>
        internal const int DB2TYPE_MAX_LONGVARGRAPHIC_SIZE_UDB = 16350; //@pdc  //jcc default is 32700/2 = 16350
        internal const int DB2TYPE_MAX_LONGVARGRAPHIC_SIZE_AS400 = 16370; // same as vargraphic

        /// <summary>
        /// Int32.MaxValue is 2147483647, the largest length an int can carry, so the size fits the
        /// int parsing described below.
        /// </summary>
        internal const int DB2TYPE_MAX_BLOB_SIZE_MVS = Int32.MaxValue; //@L1C
        internal const int DB2TYPE_MAX_BLOB_SIZE_UDB = Int32.MaxValue; //@pdc  //jcc default is 2147483647
        /// <summary>
        /// 15728640 is 15 * 1024 * 1024.
        /// </summary>
        internal const int DB2TYPE_MAX_BLOB_SIZE_AS400 = 15728640;  // 15 mb
        internal const int DB2TYPE_MAX_CLOB_SIZE_MVS = Int32.MaxValue; //@L1C
        internal const int DB2TYPE_MAX_CLOB_SIZE_UDB = Int32.MaxValue; //@pdc  //jcc default is 2147483647
        /// <summary>
        /// 15728640 is 15 * 1024 * 1024, well inside an int.
        /// </summary>
        internal const int DB2TYPE_MAX_CLOB_SIZE_AS400 = 15728640;   //15 mb  //DB2 parser expects a number
        //since it parses the number string into an integer,
        //we need to use a number that can fit in an int..
        //if we ever choose to parse the number string as
        //a long, we can instead use Long.MAX_VALUE..
        internal const int DB2TYPE_MAX_DBCLOB_SIZE_MVS = 1073741824;//@L1C
        /// <summary>
        /// Integer division: 2147483647 / 2 = 1073741823. One less than the MVS value, which is
        /// 2^30 = 1073741824.
        /// </summary>
        internal const int DB2TYPE_MAX_DBCLOB_SIZE_UDB = 1073741823;            // 2147483647/2 jcc default is (2147483647/2) bytes,
        /// <summary>
        /// Half of DB2TYPE_MAX_CLOB_SIZE_AS400 (15728640 / 2 = 7864320).
        /// </summary>
        internal const int DB2TYPE_MAX_DBCLOB_SIZE_AS400 = 7864320;


        internal const int DB2TYPE_MAX_ROWID_SIZE = 40;

        /// <summary>
        /// Single-byte variable types are capped at 32767, the largest signed 16-bit length.
        /// </summary>
        internal const int DRDATYPE_MAX_FB_SIZE = 32767;
        internal const int DRDATYPE_MAX_FCS_SIZE = 32767;
        internal const int DRDATYPE_MAX_FCM_SIZE = 32767;
        /// <summary>
        /// Half of the single-byte limit by integer division: 32767 / 2 = 16383.
        /// </summary>
        internal const int DRDATYPE_MAX_FCD_SIZE = 16383;
        internal const int DRDATYPE_MAX_VB_SIZE = 32767;
        internal const int DRDATYPE_MAX_VCS_SIZE = 32767;
        internal const int DRDATYPE_MAX_VCM_SIZE = 32767;
        internal const int DRDATYPE_MAX_VCD_SIZE = 16383;
        internal const int DRDATYPE_MAX_LVB_SIZE = 32767;
        internal const int DRDATYPE_MAX_LVCS_SIZE = 32767;
        internal const int DRDATYPE_MAX_LVCM_SIZE = 32767;
        internal const int DRDATYPE_MAX_LVCD_SIZE = 16383;
        internal const int DRDATYPE_MAX_NTB_SIZE = 32767;
        internal const int DRDATYPE_MAX_NTCS_SIZE = 32767;
        internal const int DRDATYPE_MAX_NTM_SIZE = 32767;
        /// <summary>
        /// Types that carry a one-byte length are limited to 255.
        /// </summary>
        internal const int DRDATYPE_MAX_PLB_SIZE = 255;
        internal const int DRDATYPE_MAX_PLS_SIZE = 255;
        internal const int DRDATYPE_MAX_PLM_SIZE = 255;
        internal const int DRDATYPE_MAX_DLS_SIZE = 32767;
        internal const int DRDATYPE_MAX_DLM_SIZE = 32767;
        internal const int DRDATYPE_MAX_BF8_SIZE = 8;
        internal const int DRDATYPE_MAX_BF4_SIZE = 4;
        /// <summary>
        /// Matches DB2TYPE_MAX_DECIMAL_SIZE (31 digits).
        /// </summary>
        internal const int DRDATYPE_MAX_FD_SIZE = 31;
        internal const int DRDATYPE_MAX_ZD_SIZE = 31;
        internal const int DRDATYPE_MAX_N_SIZE = 31;
        internal const int DRDATYPE_MAX_RSL_SIZE = 4;
        internal const int DRDATYPE_MAX_OBL_SIZE = 4;
        internal const int DRDATYPE_MAX_OCL_SIZE = 4;
        internal const int DRDATYPE_MAX_OCDL_SIZE = 4;
        /// <summary>
        /// Tied to DB2TYPE_MAX_ROWID_SIZE, so changing that value changes this one too.
        /// </summary>
        internal const int DRDATYPE_MAX_RI_SIZE = DB2TYPE_MAX_ROWID_SIZE;
        internal const int DRDATYPE_MAX_I8_SIZE = 8;
        internal const int DRDATYPE_MAX_I4_SIZE = 4;
        internal const int DRDATYPE_MAX_I2_SIZE = 2;
        internal const int DRDATYPE_MAX_I1_SIZE = 1;
        internal const int DRDATYPE_MAX_D_SIZE = 10;
        internal const int DRDATYPE_MAX_T_SIZE = 8;
        /// <summary>
        /// 26 characters: a 19-character date and time, a separator, and six fractional digits.
        /// </summary>
        internal const int DRDATYPE_MAX_TS_SIZE = 26;
        /// <summary>
        /// The number of fractional-second digits carried in a timestamp. The 26-character size
        /// assumes six of them.
        /// </summary>
        internal const int DRDATYPE_MAX_TS_NANOS = 6;

        internal const int MAX_LOC_NAME_LEN_MVS = 16;

        /// <summary>
        /// Matches MAX_NUM_KEYCOLS_MVS (64).
        /// </summary>
        internal const int MAX_COLS_IN_IDX_MVS = 64;	// Maximum number of permissible 
        // columns per index.
        internal const int MAX_SQL_COLUMNS_MVS = 750;	// Maximum number of columns.
        /// <summary>
        /// One less than MAX_LEN_INDEX_KEY_MVS (255).
        /// </summary>
        internal const int MAX_INDEX_LEN_MVS = 254;	// Maximum index length.
        /// <summary>
        /// Matches MAX_LEN_COLUMN_NAME_MVS (18).
        /// </summary>
        internal const int MAX_COL_NAME_LEN_MVS = 18;	// Maximum column name (after V5).
        /// <summary>
        /// Zero here sets no row size limit of its own.
        /// </summary>
        internal const int MAX_ROW_SIZE_MVS = 0;		// Maximum row Size

        // DB2 MVS Version Release Modification Numbers
        internal const int VER_MVS5 = 15;
        internal const int VER_MVS6 = 16;
        internal const int VER_MVS7 = 17;



        /// <summary>
        /// Twice MAX_LEN_SERVER_NAME_UDB (8).
        /// </summary>
        internal const int MAX_DDB_NAME_LEN_UDB = 16;       // Maximum length of a DB2 ddb name.
        internal const int MAX_COLS_IN_IDX_UDB = 16;                // Maximum number of columns per index.
        internal const int MAX_SQL_COLUMNS_UDB = 500;               // Maximum number of columns.
        internal const int MAX_INDEX_LEN_UDB = 1024;                // Maximum index length in bytes.
        internal const int MAX_COL_NAME_LEN_UDB = 30;               // Maximum column name (after V5).
        internal const int MAX_PROC_NAME_LEN_UDB7 = 128;     // Maximum stored procedure name. fro V7
        /// <summary>
        /// Zero, as for the MVS row size.
        /// </summary>
        internal const int MAX_ROW_SIZE_UDB = 0;                    // Maximum row Size

        /// <summary>
        /// A separate numbering from the MVS versions. Compare it only with other values from the
        /// same family.
        /// </summary>
        internal const int VER_UDB6 = 26;
        /// <summary>
        /// One more than VER_UDB6, following the same numbering.
        /// </summary>
        internal const int VER_UDB7 = 27;
        /// //////////////////////////////////////////////////////
        ///           PACKET PARSING - GENERAL
        /// //////////////////////////////////////////////////////
        /// 
        // 8 bit mask to indicate SQLERROR  
        internal const int ERRORSVRCOD = 0x08;//00001000        

        // 8 bit mask to indicate SQLWARNING
        internal const int WARNSVRCOD = 0x04;//00000100

        //Maximum allocation length for DDM header
        internal const int MAXALLOC = 0xffff;

        // Maximum length of DDM Object and DSS length is 32767
        internal const int MAXLL = 0x7fff; // 32767

        // DRDA_HEADERLEN - Used when parsing for Packet Length
        internal const int DRDA_HEADERLEN = 6;

        // DRDA error codes
        internal static int DRDAERRSQLCA = 1;
        /// <summary>
        /// Negative codes report protocol failures. DRDAERRSQLCA is the one positive value, 1,
        /// which marks that an SQLCA is carried.
        /// </summary>
        internal static int DRDAERRRM = -4000;
        internal static int DRDAERRDEALLOC = -4020;
        internal static int DRDAERRMGR = -4021;
        internal static int DRDAERRBINDACT = -4050;
        internal static int DRDAERRBINDNA = -4051;
        internal static int DRDAERRCMDAUTH = -4053;
        internal static int DRDAERRRDBAUTH = -4060;
        internal static int DRDAERRRDBNF = -4061;
        internal static int DRDAERRCMD = -4070;
        internal static int DRDAERROBJ = -4071;
        internal static int DRDAERRPARMNSP = -4072;
        internal static int DRDAERRPARM = -4073;
        internal static int DRDAERRRPYNSP = -4074;

        // Syntax error reason codes
        internal static short CD_NOERR = 0;
        /// <summary>
        /// Reason codes are shorts and not in numeric order. Compare them by value, not by
        /// position.
        /// </summary>
        internal static short CD_MDDTYPE = 275;
        internal static short CD_NOSUPPORT = 261;
        internal static short CD_BADVALUE = 263;
        internal static short CD_LENGTH = 267;
        internal static short CD_HEADER = 257;
        internal static short CD_LONGDSS = 268;
        internal static short CD_FORMAT = 260;
        internal static short CD_CPNTNFD = 270;

        /// //////////////////////////////////////////////////////
        ///           DRDA PROTOCOL CONSTANTS
        /// //////////////////////////////////////////////////////
        /// 
        // ========================================================
        //      DSS HEADER FLAGS ARCHITECTURICAL DEFINITON
        // ========================================================
        // Also the first byte in a DDM Header.
        internal const byte DDMGDSID = (byte)0xd0; // Upper nibble of Job Beginning

        /// <summary>
        /// The flag bits sit in the upper nibble and can be combined with OR. The DSS type sits in
        /// the lower nibble. For a format byte 0x51, FLAGMASK gives 0x50, which is CHAIN | CORRID,
        /// and TYPMASK gives 0x01, the request type.
        /// </summary>
        internal const byte ENCRYPT = (byte)0x80;
        //If TRUE - Encrypted, FALSE - Non-Encrypted

        internal const byte CHAIN = (byte)0x40;
        //If TRUE - Chained, FALSE - Non-Chained

        internal const byte CNTERR = (byte)0x20;
        //If TRUE - Do not chain an error reply message to the next DSS command.
        //If FALSE - Chain an error reply message to the next DSS command. 
        //CNTERR is valid only if chaining is on.
        internal const byte CORRID = (byte)0x10;
        //If TRUE - Correlation Identifier will be present in the length 
        //          identifier header.
        //If FALSE - Correlation Identifier will not be present in length 
        //           identifier header. 
        internal const byte NOFLAGS = (byte)0;

        // ==============================================
        //              DSS HEADER FLAGS 
        // ==============================================  

        // Upper four bits [nibble] of the DSS hdr         
        internal const byte FLAGMASK = (byte)0xF0;

        // Ive seen that Bit 8 (leftmost) is coded 1 (true) when a DSS header begins.
        /*   
			 I'm not sure what the other bits after that mean yet. In SNA Spec
			 bit 8 = encrypt(0x80) 
         	 bit 7 = chain (0x40)
			 bit 6 = cnterr(0x20), 
			 bit 5 = corrid(0x10), 
			 bit 4 = not defined (0x00) 
			 The other four rightmost bits of this byte may or may not indicate a DSS header
			 type   
			 */

        // Following inforamtion applies for SNA DSS in general. 
        /*
			 The rightmost four bits [nibble] of the DDS Command - 'Type', indicate:
			 X'1' Request - From Application or Manager(Request Data Stream)[REQDSS],
			 *     X'2' Reply - From Server(Reply Data Stream)[RPYDSS], 
			 *     X'3' Object - Third Party Data Stream[OBJDSS],
			 *     X'4' Communications Data Stream[COMDSS]
			 * --------------------------------------------
			 *     X'40A to X'4FF - Reserved_FMH
			 *     X'500 to X5FF - Defined Request Sequencing Data Stream - RQNRSDSS
			 *     X'600 to X'6FF - Defined Synchronization Point Data Stream - SPDSS
			 * --------------------------------------------
			 *     X'700 to X'7FF - Defined Session Data Stream - SSNDSS 
			 *     X'800 to X'8FF - Defined Presentation Space Data Stream - PSDSS
			 *     X'900 to X'9FF - Defined Allocation Management Data Stream
			 *     X'A00 and X'AFF - Defined Document Data Stream
			 */

        // A Query is also 'REQUEST_NO_REPLY'(0x01) 

        // Request DSS From Application or Manager - Request Data Stream (0x01)
        internal const byte REQDSS = (byte)0x01;

        // Reply DSS From Server  - Reply Data Stream (0x02)
        internal const byte RPYDSS = (byte)0x02;

        // Third Party Data Stream or Object DSS (0x03)
        internal const byte OBJDSS = (byte)0x03;

        // Communications Data Stream (0x04)
        internal const byte COMDSS = (byte)0x04;

        // JCC sends a ROLLBACK packet with a code point 5, which means that the
        // protocol forms the base for a new DRDA request object called DSS_NO_REPLY 
        // type,which has been specified for Implicit Rollback.
        internal const byte REQDSS_NOREPLY = 0x05; // DSS request no reply

        // Message Header Type Mask  - REQUEST | REPLY | OBJECT used by findMsgType	
        internal const byte TYPMASK = (byte)0x0F;

        /// ////////////////////////////////////////////////
        ///  FDOCA
        /// ////////////////////////////////////////////////
        //Formatted Data Object Content Architecture
        internal const short FDODSC_SDA = 0x70;
        /// <summary>
        /// FDOCA descriptor type bytes, held as shorts so they compare directly with widened stream
        /// bytes.
        /// </summary>
        internal const short FDODSC_RLO = 0x71;
        internal const short FDODSC_GDA = 0x75;
        internal const short FDODSC_NGDA = 0x76;
        internal const short FDODSC_MDD = 0x78;
        internal const short FDODSC_CPT = 0x7F;
        internal const short FDODSC_ISD = 0x7E;

        /// <summary>
        /// Held as a short, so a byte read from the stream compares equal to it only after
        /// widening. The byte 0xFF widens to 255, which equals this value. A signed byte -1 would
        /// not.
        /// </summary>
        internal const short FDOCANULL = (short)0xFF;

        /// <summary>
        /// The high bit of a byte, stored as a short so it can be ANDed with a widened byte value
        /// without a cast.
        /// </summary>
        internal const short FDOCAHIBIT = (short)0x80;

        /// <summary>
        /// Masking a two-byte length with LLMASK clears the high bit that LLHIBIT marks. For
        /// example, 0x8123 &amp; LLMASK gives 0x0123, and 0x8123 &amp; LLHIBIT is non-zero.
        /// </summary>
        internal const short LLMASK = 0x7fff;
        /// <summary>
        /// The high bit of a 16-bit length field. It is an int because 0x8000 does not fit in a
        /// short as a positive value.
        /// </summary>
        internal const int LLHIBIT = 0x8000;


        //FD:OCA GROUP CONSTANTS
        //SQL Group null indicator
        internal const short SQLGRPNULL = (short)0xFF;
        //Section 3.8.6.3 Useful SQLCARD constants
        internal const short SQLERRDELIMITER = (short)0xFF;

        /// ////////////////////////////////////////////////
        ///  DRDA CONSTANTS
        /// ////////////////////////////////////////////////
        //This common server value is used in EXCSAT when it is chained with a SYNCRRD
        internal const short EXCSATRD_CHAINED_WITH_SYNCRRD = 3;

        // CHAINED FLAG SHOULD BE SET TO FALSE (WITHOUT CHAINING) OR TRUE (WITH CHAINING)
        // FOR THE DSSTYPE5 COMMAND. DSSTYPE5 IS THE COMMAND THAT GETS SENT
        // WHEN NO REPLY IS EXPECTED FROM THE SERVER (REQDSS_NOREPLY = 0x05). IN
        // ADO.NET, THIS HAPPENS ON BULK INSERT OPERATIONS USING UPDATEBATCH()
        internal const short NOCHAIN_DSSTYPE5 = 3;
        /// <summary>
        /// Sent in place of NOCHAIN_DSSTYPE5 when the no-reply request is chained to a following
        /// DSS. The two values must stay distinct because the receiving side tells chained from
        /// unchained by this number.
        /// </summary>
        internal const short CHAINED_DSSTYPE5 = 4;

        //Result set flag FALSE.  If set to FALSE LABELS and CORNAMES are returned 
        internal const byte RSLSETFLG_RETCOLNAMES = (byte)0x80;

        //Return column label descriptions
        internal const byte RSLSETFLG_RETCOLLABELS = (byte)0x40;

        //Return column comments descriptions
        internal const byte RSLSETFLG_RETCOLCOMMENTS = (byte)0x20;

        //Return only column descriptions in result set meta data
        internal const byte RSLSETFLG_RETDESCONLY = (byte)0x10;


        /// <summary>
        /// 0xffff is 65535, outside the range of the code page numbers above. That lets it act as a
        /// marker value for binary character data without clashing with a real CCSID.
        /// </summary>
        internal const int FOR_BIT_DATA = 0xffff;



        //DRDA_FCS_SIZE is 1 less than the value of MAX_LEN_VARCHAR_MVS to allow for the
        //null parameter to be passed in the prepared statement string.If the result
        //there still exceeds the max length, it will read the length given by
        //MAX_LEN_VARCHAR_MVS-1,but when written to server will send the
        //MAX_LEN_VARCHAR_MVS.
        internal const int DRDA_FCS_SIZE = 254;
        //@HZZZA increased From 254 to 32700 as db2 supports this size also.
        internal const int DRDA_LVCS_SIZE = 32700;
        /// <summary>
        /// Larger by 4 than DRDA_LVCS_SIZE (32704 - 32700) and equal to MAX_LEN_VARCHAR_MVS.
        /// </summary>
        internal const int DRDA_LVB_SIZE = 32704; //should be 32704-2=32702 if the conversion returns 32702
        internal const int DRDA_VCS_SIZE = 32672; //These values are from DB2.5
        internal const int DRDA_BF8_SIZE = 8;
        internal const int DRDA_BF4_SIZE = 4;
        /// <summary>
        /// A size of zero means no fixed length is supplied here, so any computed length for this
        /// type has to come from precision elsewhere.
        /// </summary>
        internal const int DRDA_FD_SIZE = 0;
        internal const int DRDA_I8_SIZE = 8;
        internal const int DRDA_I4_SIZE = 4;
        internal const int DRDA_I2_SIZE = 2;
        internal const int DRDA_D_SIZE = 10;
        internal const int DRDA_T_SIZE = 8;
        internal const int DRDA_TS_SIZE = 26;
        internal const int DRDA_TS_NANOS = 6;


        // Manager Level Constraints
        internal const short CPNT_ACCDMG = 0x003E;
        /// <summary>
        /// Parameter code points used by the protocol. Since a switch cannot repeat a label, values
        /// shared between names here limit which of them can sit in one switch.
        /// </summary>
        internal const short CPNT_ARMCORR = 0x2161;
        internal const short CPNT_ATMIND = 0x2159;
        internal const short CPNT_BNDCHKEXS = 0x211b;
        internal const short CPNT_BNDCHKONL = 0x2421;
        internal const short CPNT_BNDCRTCTL = 0x211d;
        internal const short CPNT_BNDERRALW = 0x2423;
        internal const short CPNT_BNDEXPOPT = 0x2130;
        internal const short CPNT_BNDEXSOPT = 0x241d;
        internal const short CPNT_BNDEXSRQR = 0x241c;
        internal const short CPNT_BNDNERALW = 0x2422;
        internal const short CPNT_BNDOPT = 0x2405;
        internal const short CPNT_BNDOPTNM = 0x2144;
        internal const short CPNT_BNDOPTVL = 0x2145;
        internal const short CPNT_BNDSTTASM = 0x2126;
        internal const short CPNT_BUFINSIND = 0x215C;
        internal const short CPNT_CCSIDDBC = 0x119d;
        internal const short CPNT_CCSIDMBC = 0x119e;
        internal const short CPNT_CCSIDSBC = 0x119c;
        internal const short CPNT_CMDSRCID = 0x2107;
        internal const short CPNT_CMMTYP = 0x2143;
        internal const short CPNT_CNNTKN = 0x1070;
        internal const short CPNT_CODPNT = 0x000c;
        internal const short CPNT_CRRTKN = 0x2135;
        internal const short CPNT_CSTBITS = 0x2433;
        internal const short CPNT_CSTMBCS = 0x2435;
        internal const short CPNT_CSTSBCS = 0x2434;
        internal const short CPNT_CSTSYSDFT = 0x2432;
        internal const short CPNT_DECDELCMA = 0x243D;
        internal const short CPNT_DECDELPRD = 0x243C;
        internal const short CPNT_DECPRC = 0x2106;
        internal const short CPNT_DEPERRCD = 0x119b;
        internal const short CPNT_DFTDATFMT = 0x2400;
        internal const short CPNT_DFTTIMFMT = 0x2401;
        internal const short CPNT_DFTPKG = 0x241E;
        internal const short CPNT_DFTRDBCOL = 0x2128;
        internal const short CPNT_DGRIOPRL = 0x212f;
        internal const short CPNT_DIAGLVL = 0x2160;
        internal const short CPNT_DMYBLKDATFMT = 0x2402;
        internal const short CPNT_DMYCMADATFMT = 0x2403;
        internal const short CPNT_DMYHPNDATFMT = 0x2404;
        internal const short CPNT_DMYPRDDATFMT = 0x2406;
        internal const short CPNT_DMYSLHDATFMT = 0x2409;
        internal const short CPNT_DSCERRCD = 0x2101;
        internal const short CPNT_DTALCKST = 0x115c;
        internal const short CPNT_DUPQRYOK = 0x210b;
        internal const short CPNT_ENCALG = 0x1909;
        internal const short CPNT_ENCKEYLEN = 0x190A;
        internal const short CPNT_ENDCHNTYP = 0x1902;
        internal const short CPNT_ETIME = 0x1901;
        internal const short CPNT_EURDATFMT = 0x242B;
        internal const short CPNT_EURTIMFMT = 0x2430;
        internal const short CPNT_EXPALL = 0x243B;
        internal const short CPNT_EXPNON = 0x243A;
        internal const short CPNT_EXPREOPT = 0x2459;
        internal const short CPNT_EXPYES = 0x240A;
        internal const short CPNT_EXTNAM = 0x115E;
        internal const short CPNT_FDODSCOFF = 0x2118;
        internal const short CPNT_FDODTAOFF = 0x2119;
        internal const short CPNT_FDOEXT = 0x147B;
        internal const short CPNT_FDOOBJ = 0x1480;
        internal const short CPNT_FDOOFF = 0x147D;
        internal const short CPNT_FDOPRMOFF = 0x212b;
        internal const short CPNT_FDOTRPOFF = 0x212a;
        internal const short CPNT_FIXROWPRC = 0x2418;
        internal const short CPNT_FORGET = 0x1186;
        internal const short CPNT_FRCFIXROW = 0x2410;
        internal const short CPNT_HMSBLKTIMFMT = 0x240C;
        internal const short CPNT_HMSCLNTIMFMT = 0x240D;
        internal const short CPNT_HMSCMATIMFMT = 0x2416;
        internal const short CPNT_HMSPRDTIMFMT = 0x2428;
        internal const short CPNT_IPADDR = 0x11e8;
        internal const short CPNT_ISODATFMT = 0x2429;
        internal const short CPNT_ISOLVLALL = 0x2443;
        internal const short CPNT_ISOLVLCHG = 0x2441;
        internal const short CPNT_ISOLVLCS = 0x2442;
        internal const short CPNT_ISOLVLNC = 0x2445;
        internal const short CPNT_ISOLVLRR = 0x2444;
        internal const short CPNT_ISOTIMFMT = 0x242E;
        internal const short CPNT_JISDATFMT = 0x242C;
        internal const short CPNT_JISTIMFMT = 0x2431;
        internal const short CPNT_JULBLKDATFMT = 0x242D;
        internal const short CPNT_JULCMADATFMT = 0x243F;
        internal const short CPNT_JULHPNDATFMT = 0x2440;
        internal const short CPNT_JULPRDDATFMT = 0x2446;
        internal const short CPNT_JULSLHDATFMT = 0x2447;
        internal const short CPNT_KERSECPPL = 0x1c02;
        internal const short CPNT_LMTBLKPRC = 0x2417;
        internal const short CPNT_LOCDATFMT = 0x2448;
        internal const short CPNT_LOCTIMFMT = 0x2449;
        internal const short CPNT_LOGNAME = 0x1184;
        internal const short CPNT_LOGTSTMP = 0x1185;
        internal const short CPNT_MANAGER = 0x1456;
        internal const short CPNT_MAXBLKEXT = 0x2141;
        internal const short CPNT_MAXRSLCNT = 0x2140;
        internal const short CPNT_MAXSCTNBR = 0x2127;
        internal const short CPNT_MDYBLKDATFMT = 0x244A;
        internal const short CPNT_MDYCMADATFMT = 0x244B;
        internal const short CPNT_MDYHPNDATFMT = 0x2451;
        internal const short CPNT_MDYPRDDATFMT = 0x2452;
        internal const short CPNT_MDYSLHDATFMT = 0x2453;
        internal const short CPNT_MGRLVL = 0x1442;
        internal const short CPNT_MGRLVLLS = 0x1404;
        internal const short CPNT_MGRLVLN = 0x1473;
        internal const short CPNT_MGRLVLOVR = 0x1C03;
        internal const short CPNT_MGRNAM = 0x1452;
        internal const short CPNT_MONITOR = 0x1900;
        internal const short CPNT_NBRROW = 0x213A;
        internal const short CPNT_NEWPASSWORD = 0x11de;
        internal const short CPNT_OUTEXP = 0x2111;
        internal const short CPNT_OUTOVR = 0x2415;
        internal const short CPNT_OUTOVROPT = 0x2147;
        internal const short CPNT_PASSWORD = 0x11a1;
        internal const short CPNT_PKGATHKP = 0x2425;
        internal const short CPNT_PKGATHOPT = 0x211e;
        internal const short CPNT_PKGATHRUL = 0x213f;
        internal const short CPNT_PKGATHRVK = 0x2424;
        internal const short CPNT_PKGCNSTKN = 0x210d;
        internal const short CPNT_PKGDFTCC = 0x119A;
        internal const short CPNT_PKGDFTCST = 0x2125;
        internal const short CPNT_PKGID = 0x2109;
        internal const short CPNT_PKGISOLVL = 0x2124;
        internal const short CPNT_PKGNAM = 0x210a;
        internal const short CPNT_PKGNAMCSN = 0x2113;
        internal const short CPNT_PKGNAMCT = 0x2112;
        internal const short CPNT_PKGOWNID = 0x2131;
        internal const short CPNT_PKGRPLALW = 0x241f;
        internal const short CPNT_PKGRPLNA = 0x2420;
        internal const short CPNT_PKGRPLOPT = 0x211c;
        internal const short CPNT_PKGRPLVRS = 0x212d;
        internal const short CPNT_PKGSN = 0x210c;
        internal const short CPNT_PKGSNLST = 0x2139;
        internal const short CPNT_PKTOBJ = 0x1c04;
        internal const short CPNT_PLGINCNT = 0x190F;
        internal const short CPNT_PLGINID = 0x190D;
        internal const short CPNT_PLGINLSE = 0x1910;
        internal const short CPNT_PLGINLST = 0x191E;
        internal const short CPNT_PLGINNM = 0x191C;
        internal const short CPNT_PLGINPPL = 0x1911;
        internal const short CPNT_PRCCNVCD = 0x113F;
        internal const short CPNT_PRCNAM = 0x2138;
        internal const short CPNT_PRDDTA = 0x2104;
        internal const short CPNT_PRDID = 0x112E;
        internal const short CPNT_PRPHRCLST = 0x1905;
        internal const short CPNT_PRPSTTKP = 0x2167;
        internal const short CPNT_QRYATTSCR = 0x2149;
        internal const short CPNT_QRYATTSET = 0x214A;
        internal const short CPNT_QRYATTSNS = 0x2157;
        internal const short CPNT_QRYATTUPD = 0x2150;
        internal const short CPNT_QRYBLKCTL = 0x2132;
        internal const short CPNT_QRYBLKFCT = 0x215f;
        internal const short CPNT_QRYBLKRST = 0x2154;
        internal const short CPNT_QRYBLKSZ = 0x2114;
        internal const short CPNT_QRYBLKTYP = 0x2133;
        internal const short CPNT_QRYCLSIMP = 0x215d;
        internal const short CPNT_QRYCLSRLS = 0x215e;
        internal const short CPNT_QRYDSC = 0x241A;
        internal const short CPNT_QRYDTA = 0x241B;
        internal const short CPNT_QRYINSID = 0x215b;
        /// <summary>
        /// Has the same value as CPNT_QRYBLKFCT, 0x215f. A switch on code points can list only one
        /// of the two, and a parameter read with this code point matches both names.
        /// </summary>
        internal const short CPNT_QRYOPTVAL = 0x215f;
        internal const short CPNT_QRYPRCTYP = 0x2102;
        internal const short CPNT_QRYRELSCR = 0x213C;
        internal const short CPNT_QRYRFRTBL = 0x213e;
        internal const short CPNT_QRYROWNBR = 0x213d;
        internal const short CPNT_QRYROWSET = 0x2156;
        internal const short CPNT_QRYROWSNS = 0x2153;
        internal const short CPNT_QRYRTNDTA = 0x2155;
        internal const short CPNT_QRYSCRORN = 0x2152;
        internal const short CPNT_RDBACCCL = 0x210F;
        internal const short CPNT_RDBALWUPD = 0x211A;
        internal const short CPNT_RDBCMTOK = 0x2105;
        internal const short CPNT_RDBCOLID = 0x2108;
        internal const short CPNT_RDBINTTKN = 0x2103;
        internal const short CPNT_RDBNAM = 0x2110;
        internal const short CPNT_RDBRLSCMM = 0x2438;
        internal const short CPNT_RDBRLSCNV = 0x2439;
        internal const short CPNT_RDBRLSOPT = 0x2129;
        internal const short CPNT_RESPKTSZ = 0x1908;
        internal const short CPNT_RLSCONV = 0x119F;
        internal const short CPNT_RQSCRR = 0x1438;
        internal const short CPNT_RSCNAM = 0x112d;
        internal const short CPNT_RSCTYP = 0x111F;
        internal const short CPNT_RSLSETFLG = 0x2142;
        internal const short CPNT_RSNCOD = 0x1127;
        internal const short CPNT_RSYNCTYP = 0x11ea;
        internal const short CPNT_RTNEXTDTA = 0x2148;
        /// <summary>
        /// Values for the CPNT_RTNEXTDTA parameter. 1 selects the row option and 2 selects the all
        /// option. They are sent as the parameter's value, not as code points.
        /// </summary>
        internal const short RTNEXTDTA_RTNEXTROW = 0x0001; // Constant for the optional CPNT_RTNEXTDTA Param
        internal const short RTNEXTDTA_RTNEXTALL = 0x0002;

        internal const short CPNT_RTNSETSTT = 0x210E;
        internal const short CPNT_RTNSQLDA = 0x2116;
        internal const short CPNT_SECCHKCD = 0x11a4;
        /// <summary>
        /// Has the same value as CPNT_ENCKEYLEN, 0x190A. A switch on code points can list only one
        /// of them.
        /// </summary>
        internal const short CPNT_SECEKEYSTR = 0x190A;
        /// <summary>
        /// Has the same value as CPNT_ENCALG, 0x1909, so only one of the two can be a case label in
        /// the same switch.
        /// </summary>
        internal const short CPNT_SECENCALG = 0x1909;
        internal const short CPNT_SECMEC = 0x11a2;
        internal const short CPNT_SECMGRNM = 0x1196;
        internal const short CPNT_SECTKN = 0x11dc;
        internal const short CPNT_SECTKNOVR = 0x190B;
        internal const short CPNT_SPVNAM = 0x115d;
        internal const short CPNT_SQLATTR = 0x2450;
        internal const short CPNT_SQLCSRHLD = 0x211F;
        internal const short CPNT_SQLOBJNAM = 0x243E;
        internal const short CPNT_SQLSTTNBR = 0x2117;
        internal const short CPNT_SRVCLSNM = 0x1147;
        internal const short CPNT_SRVDGN = 0x1153;
        internal const short CPNT_SRVLCNT = 0x244C;
        internal const short CPNT_SRVLSRV = 0x244D;
        internal const short CPNT_SRVLST = 0x244E;
        internal const short CPNT_SRVNAM = 0x116D;
        internal const short CPNT_SRVPRTY = 0x244F;
        internal const short CPNT_SRVRLSLV = 0x115A;
        internal const short CPNT_STGLMT = 0x1409;
        internal const short CPNT_STRDELAP = 0x2426;
        internal const short CPNT_STRDELDQ = 0x2427;
        internal const short CPNT_STTASMEUI = 0x2437;
        internal const short CPNT_STTDATFMT = 0x2122;
        internal const short CPNT_STTDECDEL = 0x2121;
        internal const short CPNT_STTSCCCLS = 0x2436;
        internal const short CPNT_STTSTRDEL = 0x2120;
        internal const short CPNT_STTTIMFMT = 0x2123;
        internal const short CPNT_SVCERRNO = 0x11b4;
        internal const short CPNT_SVRCOD = 0x1149;
        internal const short CPNT_SYNCTYPE = 0x1187;
        internal const short CPNT_SYNERRCD = 0x114A;
        internal const short CPNT_TCPHOST = 0x11dd;
        internal const short CPNT_TCPPORTHOST = 0x1912;
        internal const short CPNT_TIMEOUT = 0x1907;
        internal const short CPNT_TRGDFTRT = 0x213b;
        internal const short CPNT_TYPDEF = 0x0029;
        internal const short CPNT_TYPDEFMCH = 0x215A;
        internal const short CPNT_TYPDEFNAM = 0x002F;
        internal const short CPNT_TYPDEFOVR = 0x0035;
        internal const short CPNT_TYPFMLNM = 0x0030;
        internal const short CPNT_TYPSQLDA = 0x2146;
        internal const short CPNT_UOWDSP = 0x2115;
        internal const short CPNT_UOWID = 0x11AA;
        internal const short CPNT_UOWSTATE = 0x11AC;
        internal const short CPNT_USADATFMT = 0x242A;
        internal const short CPNT_USATIMFMT = 0x242F;
        internal const short CPNT_USRID = 0x11A0;
        internal const short CPNT_VRSNAM = 0x1144;
        internal const short CPNT_XAFLAGS = 0x1903;

        /// <summary>
        /// Zero means no flag bits are set. Testing it with a bitwise AND is always false, so it
        /// must be compared for equality instead.
        /// </summary>
        internal const int XAFLAGS_TMNOFLAGS = 0x00000000; //no flags value (TM_NOFLAGS) 
        internal const int XAFLAGS_TMDEFERED = 0x00020000;
        internal const int XAFLAGS_TMCHAINED = 0x00040000;
        internal const int XAFLAGS_TMRECOVER = 0x00080000; //TM_RECOVER   (x'00080000') 
        internal const int XAFLAGS_TMMIGRATE = 0x00100000; //TM_MIGRATE   (x'00100000') 
        internal const int XAFLAGS_TMJOIN = 0x00200000; //TM_JOIN   (x'00200000') 
        internal const int XAFLAGS_TMMULTIPLE = 0x00400000; //TM_MULTIPLE 
        internal const int XAFLAGS_TMLCS = 0x00800000;
        /// <summary>
        /// Has the same value as XAFLAGS_TMLCS, so the two cannot both appear as case labels in one
        /// switch, and a bit test cannot tell them apart.
        /// </summary>
        internal const int XAFLAGS_TMENDRSCAN = 0x00800000; //TM_ENDRSCAN  (x'00800000') 
        internal const int XAFLAGS_TMSTARTRSCAN = 0x01000000; //TM_STARTRSCAN(x'01000000') 
        internal const int XAFLAGS_TMSUSPEND = 0x02000000; //TM_SUSPEND   (x'02000000') 
        internal const int XAFLAGS_TMSUCCESS = 0x04000000; //TM_SUCCESS   (x'04000000') 
        internal const int XAFLAGS_TMRESUME = 0x08000000; //TM_RESUME (x'08000000') 
        internal const int XAFLAGS_TMLOCAL = 0x10000000; //identical to TM_NOWAIT  also used by XA_Open 
        /// <summary>
        /// Has the same value as XAFLAGS_TMLOCAL. A set bit 0x10000000 satisfies a test for either
        /// name.
        /// </summary>
        internal const int XAFLAGS_TMNOWAIT = 0x10000000; //TM_NOWAIT  (x'10000000') used by TM_StartEx 
        internal const int XAFLAGS_TMFAIL = 0x20000000; //TM_FAIL      (x'20000000') 
        internal const int XAFLAGS_TMONEPHASE = 0x40000000; //TM_ONEPHASE  (x'40000000') 
        /// <summary>
        /// Declared as uint because 0x80000000 is larger than Int32.MaxValue, so a const int with
        /// this value would not compile. Combining it with the int flags needs a cast or a widening
        /// to a larger type.
        /// </summary>
        internal const uint XAFLAGS_TMASYNC = 0x80000000; //TM_ASYNC     (x'80000000') 

        internal const short CPNT_XID = 0x1801;
        internal const short CPNT_XIDCNT = 0x1906;
        internal const short CPNT_XIDSHR = 0x1802;
        internal const short CPNT_XARETVAL = 0x1904;
        internal const short CPNT_YMDBLKDATFMT = 0x2454;
        internal const short CPNT_YMDCMADATFMT = 0x2455;
        internal const short CPNT_YMDHPNDATFMT = 0x2456;
        internal const short CPNT_YMDPRDDATFMT = 0x2457;
        internal const short CPNT_YMDSLHDATFMT = 0x2458;

        // AGENT
        internal const short CPNT_AGENT = 0x1403;
        // CCSIDMGR
        internal const short CPNT_CCSIDMGR = 0X14CC;
        // CMNAPPC
        internal const short CPNT_CMNAPPC = 0x1444;
        // CMNMGR
        internal const short CPNT_CMNMGR = 0x1408;
        // CMNSYNCPT
        internal const short CPNT_CMNSYNCPT = 0X147C;
        // CMNTCPIP
        internal const short CPNT_CMNTCPIP = 0X1474;
        // RDB
        internal const short CPNT_RDB = 0x240F;
        // RSYNCMGR*(C)
        internal const short CPNT_RSYNCMGR = 0x14C1;
        // SECMGR
        internal const short CPNT_SECMGR = 0x1440;
        // SERVER
        internal const short CPNT_SERVER = 0x1448;
        // SQLAM
        internal const short CPNT_SQLAM = 0x2407;
        // SUPERVISOR
        internal const short CPNT_SUPERVISOR = 0x143C;
        // SYNCPTMGR*(C)
        internal const short CPNT_SYNCPTMGR = 0x14C0;
        // XAMGR       
        internal const short CPNT_XAMGR = 0x1C01;

        // Code Point Constants - l,L,s or S
        internal const short CPNT_ACCRDB = 0x2001;
        /// <summary>
        /// Request command code points. Each is a unique value in this group.
        /// </summary>
        internal const short CPNT_ACCSEC = 0x106D;
        internal const short CPNT_BGNATMCHN = 0x1803;
        internal const short CPNT_BGNBND = 0x2002;
        internal const short CPNT_BNDSQLSTT = 0x2004;
        internal const short CPNT_CLSQRY = 0x2005;
        internal const short CPNT_CNTQRY = 0x2006;
        internal const short CPNT_DRPPKG = 0x2007;
        internal const short CPNT_DSCSQLSTT = 0x2008;
        internal const short CPNT_DSCRDBTBL = 0x2012;
        internal const short CPNT_ENDATMCHN = 0x1804;
        internal const short CPNT_ENDBND = 0x2009;
        internal const short CPNT_EXCSAT = 0x1041;
        internal const short CPNT_EXCSQLIMM = 0x200A;
        internal const short CPNT_EXCSQLSET = 0x2014;
        internal const short CPNT_EXCSQLSTT = 0x200B;
        internal const short CPNT_INTRDBRQS = 0x2003;
        internal const short CPNT_OPNQRY = 0x200C;
        internal const short CPNT_PRPSQLSTT = 0x200D;
        internal const short CPNT_RDBCMM = 0x200E;
        internal const short CPNT_RDBRLLBCK = 0x200F;
        internal const short CPNT_REBIND = 0x2010;
        internal const short CPNT_SECCHK = 0x106E;
        internal const short CPNT_SNDPKT = 0x1805;
        internal const short CPNT_SYNCCTL = 0x1055;
        internal const short CPNT_SYNCRSY = 0x1069;

        // DRDA Reply Messages (Replies) and Associated Code Points 

        internal const short CPNT_ACCSECRD = 0x14AC;
        /// <summary>
        /// Reply object code points. The reply reader dispatches on these values.
        /// </summary>
        internal const short CPNT_EXCSATRD = 0x1443;
        internal const short CPNT_EXTDTA = 0x146c;//(C) CALLABLE REPLY DATA
        internal const short CPNT_FDODSC = 0x0010;
        internal const short CPNT_FDODTA = 0x147A;
        internal const short CPNT_MONITORRD = 0x1C00;
        internal const short CPNT_SQLCARD = 0x2408;
        internal const short CPNT_SQLCINRD = 0x240B;
        internal const short CPNT_SQLDARD = 0x2411;
        internal const short CPNT_SQLDTA = 0x2412;//(C)
        internal const short CPNT_SQLDTARD = 0x2413;//(C)
        internal const short CPNT_SQLRSLRD = 0x240E;
        internal const short CPNT_SQLSTT = 0x2414;//(C)
        internal const short CPNT_SQLSTTVRB = 0x2419;
        internal const short CPNT_SYNCCRD = 0x1248;
        internal const short CPNT_SYNCLOG = 0x106F;
        internal const short CPNT_SYNCRRD = 0x126D;

        // Error Messages   '. . .RM'.RM refers to "RESOURCE MANAGER" MESSAGE CATEGORY.
        internal const short CPNT_ABNUOWRM = 0x220D;
        /// <summary>
        /// Reply message code points, checked against values read from the stream.
        /// </summary>
        internal const short CPNT_ACCRDBRM = 0x2201;
        internal const short CPNT_AGNPRMRM = 0x1232;
        internal const short CPNT_BGNBNDRM = 0x2208;
        internal const short CPNT_CMDATHRM = 0x121C;
        internal const short CPNT_CMDCHKRM = 0x1254;
        internal const short CPNT_CMDCMPRM = 0x124B;
        internal const short CPNT_CMDNSPRM = 0x1250;
        internal const short CPNT_CMDVLTRM = 0x221D;
        internal const short CPNT_CMMRQSRM = 0x2225;
        internal const short CPNT_DSCINVRM = 0x220A;
        internal const short CPNT_DTAMCHRM = 0x220E;
        internal const short CPNT_ENDQRYRM = 0x220B;
        internal const short CPNT_ENDUOWRM = 0x220C;
        internal const short CPNT_INTTKNRM = 0x2210;
        internal const short CPNT_MGRDEPRM = 0x1218;
        internal const short CPNT_MGRLVLRM = 0x1210;
        internal const short CPNT_OBJNSPRM = 0x1253;
        internal const short CPNT_OPNQFLRM = 0x2212;
        internal const short CPNT_OPNQRYRM = 0x2205;
        internal const short CPNT_PKGBNARM = 0x2206;
        internal const short CPNT_PKGBPARM = 0x2209;
        internal const short CPNT_PRCCNVRM = 0x1245;
        internal const short CPNT_PRMNSPRM = 0x1251;
        internal const short CPNT_QRYNOPRM = 0x2202;
        internal const short CPNT_QRYPOPRM = 0x220F;
        internal const short CPNT_RDBACCRM = 0x2207;
        internal const short CPNT_RDBAFLRM = 0x221A;
        internal const short CPNT_RDBATHRM = 0x2203;
        internal const short CPNT_RDBNACRM = 0x2204;
        /// <summary>
        /// Its value is 0x2211, distinct from the other reply message codes.
        /// </summary>
        internal const short CPNT_RDBNFNRM = 0x2211; // @P2A value change
        internal const short CPNT_RDBUPDRM = 0x2218;
        internal const short CPNT_RSCLMTRM = 0x1233;
        internal const short CPNT_RSLSETRM = 0x2219;
        internal const short CPNT_SECCHKRM = 0x1219;
        internal const short CPNT_SQLERRRM = 0x2213;
        internal const short CPNT_SYNTAXRM = 0x124C;
        internal const short CPNT_TRGNSPRM = 0x125F;
        internal const short CPNT_VALNSPRM = 0x1252;

        /// <summary>
        /// Generator and prime lengths are in bytes. The exponent size is in bits, so 255 is one
        /// bit less than the 256 bits of a 32-byte prime.
        /// </summary>
        internal const int DHGeneratorLen = 32;
        internal const int DHPrimeLen = 32;
        internal const int DHExponentBits = 255;

        // Common Parameter Length(CPL) Constants

        internal const short CPNT_SBMSYSCMD = 0x1053;
        /// <summary>
        /// The command, its message and its reply use separate code points and must not be confused
        /// when dispatching.
        /// </summary>
        internal const short CPNT_SYSCMD = 0x11B8;
        internal const short CPNT_SYSCMDMSG = 0x11BC;
        internal const short CPNT_SYSCMDRM = 0x1203;

        /// <summary>
        /// These two are static fields, not const, so code can reassign them at runtime and the
        /// change affects every connection in the process. Each string is 64 hex digits, which is
        /// 32 bytes, matching DHGeneratorLen and DHPrimeLen.
        /// </summary>
        internal static String DHGenerator = "4690fa1f7b9e1d4442c86c9114603fdecf071edcec5f626e21e256aed9ea34e4";
        internal static String DHPrime = "c62112d73ee613f0947ab31f0f6846a1bff5b3a4ca0d60bc1e4c7a0d8c16b3e3";

        /// <summary>
        /// {0} is replaced with the catalog library through String.Format before the statement is
        /// prepared. The two ? markers are bound in order: table schema first, then table name.
        /// </summary>
        internal const String SQL_PRIMARYKEYS_AS400 = "SELECT " + // QAS
       "CST.TABLE_SCHEMA, " +
       "CST.TABLE_NAME, " +
       "KC.COLUMN_NAME, " +
       "CAST(KC.ORDINAL_POSITION AS SMALLINT) " +
       "FROM {0}.SYSCST CST, " +    //iSeries: Metadata  Choose between 
       "{0}.SYSKEYCST KC " +      //QSYS and SYSIBM
       "WHERE " +
       "CST.CONSTRAINT_NAME = KC.CONSTRAINT_NAME " +
       "AND CST.CONSTRAINT_SCHEMA = KC.CONSTRAINT_SCHEMA " +
       "AND CST.TABLE_SCHEMA = ? " +
       "AND CST.TABLE_NAME = ? " +
       "AND CST.CONSTRAINT_TYPE = 'PRIMARY KEY' " +
       "ORDER BY 1, 2, 4";

        // SQL_PRIMARYKEYS_MVS - Defines the column descendingly by 
        // order of their sequence they appear in an ordered KEYSEQ index 
        // with a table label.
        internal const String SQL_PRIMARYKEYS_MVS = "SELECT " +     //iSeries: Metadata - U
                                                   "CO.TBCREATOR, " +
                                                    "CO.TBNAME, " +
                                                    "CO.NAME, " +
                                                    "CO.KEYSEQ " +
                                                    "FROM {0}.SYSCOLUMNS CO " + //iSeries: Metadata  Choose between 
                                                                                // QSYS and SYSIBM
                                                    "WHERE CO.KEYSEQ  >= 1 " +
                                                    "AND CO.TBCREATOR = ? " +
                                                    "AND CO.TBNAME= ? " +
                                                    "ORDER BY CO.TBCREATOR, CO.TBNAME, CO.KEYSEQ";

        //@P1C added v7 version of SQL
        internal const String SQL_PRIMARYKEYS_MVSV7 = "SELECT " +    //iSeries: Metadata - U
                                                         " CO.TBCREATOR, " +
                                                         "CO.TBNAME, " +
                                                         "CO.NAME, " +
                                                         "CO.KEYSEQ " +
                                                         "FROM {0}.SYSCOLUMNS CO LEFT OUTER JOIN " +
                                                         "TABLE(SELECT * FROM {0}.SYSTABCONST WHERE TYPE = 'P') K ON " +
                                                         "CO.TBCREATOR = K.TBCREATOR AND " +
                                                         "CO.TBNAME = K.TBNAME " +
                                                         "WHERE CO.KEYSEQ >= 1 " +
                                                         "AND CO.TBCREATOR = ? " +
                                                         "AND CO.TBNAME = ? " +
                                                         "ORDER BY CO.TBCREATOR, CO.TBNAME, CO.KEYSEQ";


        /// <summary>
        /// Only indexes whose UNIQUERULE is 'P' are joined, which limits the rows to the
        /// primary-key index. COLSEQ gives each column's position in that index. As with the other
        /// key queries, {0} is the catalog schema and the two ? markers are schema then table.
        /// </summary>
        internal const String SQL_PRIMARYKEYS_UDB =
           "SELECT IX.TABSCHEMA, " +
           "IX.TABNAME,  " +
           "IC.COLNAME, " +
           "IC.COLSEQ " +
           "FROM {0}.INDEXES IX, " +		//iSeries - {0}.SYSINDEXES IX, 
          "{0}.INDEXCOLUSE IC " +		//iSeries - {0}.SYSKEYS IC 
          "WHERE IC.INDSCHEMA = IX.INDSCHEMA " +
          "AND IC.INDNAME = IX.INDNAME AND " +
          "IX.TABSCHEMA = ? " +
          "AND IX.TABNAME = ? " +
          "AND IX.UNIQUERULE = 'P' " +
          "ORDER BY IX.TABSCHEMA, IX.TABNAME, IC.COLSEQ";


        /// //////////////////////////////////////////////////////
        ///    VARIABLE LENGTH DATATYPE CONVERTERS  
        /// //////////////////////////////////////////////////////

        //'CAST(? AS BLOB(2G)) FOR READ ONLY;' has syntax error
        //on 910 but does not have any problems on .NET. The consequences
        //of sending the encoding information is unknown
        internal const String SQL_READBLOB_COMPLETE =
           "SELECT " +
           "CAST(? AS BLOB(2G)) " +
           "FROM SYSIBM.SYSDUMMY1 " +
           "FOR FETCH ONLY";

        /// <summary>
        /// The first marker is the LOB value. The second is a 1-based start position and the third
        /// is the chunk length. Reading bytes 1 to 16384 therefore binds 1 and 16384, and the next
        /// chunk starts at 16385.
        /// </summary>
        internal const String SQL_READBLOB_PART =
           "SELECT " +
           "SUBSTR(" +
           "CAST(? AS BLOB(2G))" +
           ",?" +//blob start position, 1-based
           ",?" +// chunk length
           ") " +
           "FROM " +
           "SYSIBM.SYSDUMMY1 " +
           "FOR FETCH ONLY";

        /// <summary>
        /// Returns the byte length of the bound BLOB as one row. A caller can use it to size
        /// chunked reads made with the partial query.
        /// </summary>
        internal const String SQL_READBLOB_LENGTH =
           "SELECT " +
           "LENGTH(" +
           "CAST(? AS BLOB(2G))" +
           ") " +
           "FROM " +
           "SYSIBM.SYSDUMMY1 " +
           "FOR FETCH ONLY";

        //@HDD changed to read complete...tested extensively -
        // performance was slightly better than character-by-character
        //access.
        internal const String SQL_READCLOB_COMPLETE =
           "SELECT " +
           "CAST(? AS CLOB(2G)) " +
           "FROM SYSIBM.SYSDUMMY1 " +
           "FOR FETCH ONLY";

        //@HLD stops hangs on 26 only! Tested all others and they are fine
        // Cast to Dbclob(2G inclusive) causes problems in recieving Exception, so Changed _to (1G)		   
        internal const String SQL_READDBCLOB_COMPLETE =
           "SELECT CAST(? AS DBCLOB(1G)) FROM SYSIBM.SYSDUMMY1 FOR FETCH ONLY";

        // QAS uses a separate table QSYS2.QSQPTABL (instaed of SYSIBM.SYSDUMMY1) with just one row
        // to return a result set with current path.
        internal const String SQL_GET_CURRENT_PATH_AS400 =
                      "SELECT CURRENT_PATH FROM QSYS2.QSQPTABL FOR FETCH ONLY";

        /**
		 * SQL statement to return current path for Database server.
		 */

        internal const String SQL_GET_CURRENT_PATH =
                      "SELECT CURRENT_PATH FROM SYSIBM.SYSDUMMY1 FOR FETCH ONLY";

        /// <summary>
        /// Counts procedure rows for one schema and specific name. The schema and name are placed
        /// inside quotes through String.Format placeholders rather than bound as parameters. The
        /// result is 0 when no such procedure exists.
        /// </summary>
        internal const String SQL_COUNT_SP_MVS =
            "SELECT COUNT(*) " +
                "FROM SYSIBM.SYSROUTINES " +
                "WHERE ROUTINETYPE = 'P' " +
                "AND SCHEMA = '{0}' " +
                "AND SPECIFICNAME = '{1}'";

        /// <summary>
        /// Same contract as the other count queries: {0} is the schema and {1} the specific name,
        /// both placed inside single quotes. A single row holding the count comes back.
        /// </summary>
        internal const String SQL_COUNT_SP_AS400 =
           "SELECT COUNT(*) " +
               "FROM QSYS2.SYSPROCS " +
               "WHERE SPECIFIC_SCHEMA = '{0}' AND SPECIFIC_NAME = '{1}'";

        /// <summary>
        /// Same contract as the other count queries, but matched on procedure schema and procedure
        /// name. An overloaded name can therefore count more than 1.
        /// </summary>
        internal const String SQL_COUNT_SP_UDB =
            "SELECT COUNT(*) " +
                "FROM SYSCAT.PROCEDURES " +
                "WHERE PROCSCHEMA = '{0}' AND PROCNAME = '{1}'";

        /// <summary>
        /// The RIGHT JOIN puts parameter rows on the preserved side, but the WHERE clause tests
        /// routine columns. So only parameters whose routine row matches the type, schema and name
        /// are returned, ordered by SPP.ORDINAL.
        /// </summary>
        internal const String SQL_GET_SP_PARAMS_MVS =
                   "SELECT SPP.PARMNAME, " +
                  "CASE WHEN SPP.SOURCETYPEID = 0 THEN SPP.DATATYPEID " +
                  "ELSE SPP.SOURCETYPEID END AS TYPE_ID, " +
                  "CASE WHEN SP.PARAMETER_STYLE = 'D' THEN 1 " +
                  "WHEN SP.PARAMETER_STYLE = 'N' THEN 1 " +
                  "WHEN SP.PARAMETER_STYLE = 'J' THEN 1 " +
                  "WHEN SP.PARAMETER_STYLE = 'G' THEN 0 " +
                  "ELSE -1 END AS NULLABLE, " +
                  "CASE WHEN SPP.ROWTYPE = 'P' THEN 'I' " +
                  "WHEN SPP.ROWTYPE = 'O' THEN 'O' " +
                  "WHEN SPP.ROWTYPE = 'B' THEN 'IO' " +
                  "ELSE '' END AS DIRECTION, " +
                 "CAST (CASE WHEN SPP.TYPENAME = 'INTEGER' THEN 10 " +
                 "WHEN SPP.TYPENAME = 'SMALLINT' THEN 5 " +
                 "WHEN SPP.TYPENAME = 'FLOAT' AND LENGTH = 4 THEN 21 " +
                 "WHEN SPP.TYPENAME = 'FLOAT' AND LENGTH = 8 THEN 53 " +
                 "WHEN SPP.TYPENAME = 'REAL' THEN 21 " +
                 "WHEN SPP.TYPENAME = 'DOUBLE' THEN 53 " +
                 "WHEN SPP.TYPENAME = 'FLOAT' AND LENGTH = 4 THEN 7 " +
                 "WHEN SPP.TYPENAME = 'FLOAT' AND LENGTH = 8 THEN 15 " +
                 "WHEN SPP.TYPENAME = 'REAL' THEN 7 " +
                 "WHEN SPP.TYPENAME = 'DOUBLE' THEN 15 " +
                 "WHEN SPP.TYPENAME = 'DATE' THEN 10 " +
                 "WHEN SPP.TYPENAME = 'TIME' THEN 8 " +
                 "WHEN SPP.TYPENAME = 'TIMESTAMP' THEN 26 " +
                 "ELSE SPP.LENGTH END AS SMALLINT) AS PRECISION, "+
                 "CAST (CASE WHEN SPP.TYPENAME = 'DECIMAL' THEN SPP.SCALE " +
                 "WHEN SPP.TYPENAME = 'INTEGER' THEN 0 " +
                 "WHEN SPP.TYPENAME = 'SMALLINT' THEN 0 " +
                 "WHEN SPP.TYPENAME = 'TIME' THEN 0 " +
                 "WHEN SPP.TYPENAME = 'TIMESTAMP' THEN 6 " +
                 "ELSE 0 END AS SMALLINT) AS SCALE, " +
                 "CAST (CASE WHEN SPP.TYPENAME = 'INTEGER' THEN 4 " +
                 "WHEN SPP.TYPENAME = 'SMALLINT' THEN 2 " +
                 "WHEN SPP.TYPENAME = 'CHAR' THEN SPP.LENGTH " +
                 "WHEN SPP.TYPENAME = 'VARCHAR' THEN SPP.LENGTH " +
                 "WHEN SPP.TYPENAME = 'DECIMAL' THEN SPP.LENGTH+2 " +
                 "WHEN SPP.TYPENAME = 'GRAPHIC' THEN SPP.LENGTH " +
                 "WHEN SPP.TYPENAME = 'VARG' THEN SPP.LENGTH*2 " +
                 "WHEN SPP.TYPENAME = 'VARGAPHIC' THEN SPP.LENGTH " +
                 "WHEN SPP.TYPENAME = 'LONG VARGRAPHIC' THEN SPP.LENGTH " +
                 "WHEN SPP.TYPENAME = 'BLOB' THEN SPP.LENGTH " +
                 "WHEN SPP.TYPENAME = 'CLOB' THEN SPP.LENGTH " +
                 "WHEN SPP.TYPENAME = 'DBCLOB' THEN SPP.LENGTH " +
                 "WHEN SPP.TYPENAME = 'DATE' THEN 10 " +
                 "WHEN SPP.TYPENAME = 'TIME' THEN 8 " +
                 "WHEN SPP.TYPENAME = 'TIMESTAMP' THEN 26 " +
                 "WHEN SPP.TYPENAME = 'ROWID' THEN SPP.LENGTH " +
                 "ELSE SPP.LENGTH END AS INTEGER) AS SIZE, " +
                 "SPP.SUBTYPE AS CHARTYPE, SPP.TYPENAME AS TYPENAME " +
                 "FROM SYSIBM.SYSROUTINES SP " +
                 "RIGHT JOIN SYSIBM.SYSPARMS SPP ON " +
                 "SP.ROUTINEID = SPP.ROUTINEID " +
                 "WHERE SP.ROUTINETYPE = 'P' AND " +
                 "SP.SCHEMA = '{0}' AND " +
                 "SP.SPECIFICNAME = '{1}' " +
                 "ORDER BY SPP.ORDINAL";

        /// <summary>
        /// This query takes its columns from one parameter table with no join, filtered by specific
        /// schema and specific name. Its output column names and order match the other families'
        /// parameter queries. TYPE_ID is a fixed number for each DATA_TYPE text, and any type not
        /// listed yields 0.
        /// </summary>
        internal const String SQL_GET_SP_PARAMS_AS400 =
         "SELECT SPP.PARAMETER_NAME, " +
         "CAST (CASE " +
         "WHEN SPP.DATA_TYPE = 'INTEGER' THEN 496 " +
         "WHEN SPP.DATA_TYPE = 'SMALLINT' THEN 500 " +
         "WHEN SPP.DATA_TYPE = 'BIGINT' THEN 492 " +
         "WHEN SPP.DATA_TYPE = 'DECIMAL' THEN 484 " +
         "WHEN SPP.DATA_TYPE = 'NUMERIC' THEN 488 " +
         "WHEN SPP.DATA_TYPE = 'DOUBLE PRECISION' THEN 480 " +
         "WHEN SPP.DATA_TYPE = 'REAL' THEN 480 " +
         "WHEN SPP.DATA_TYPE = 'BINARY LARGE OBJECT' THEN 404 " +
         "WHEN SPP.DATA_TYPE = 'BINARY LARGE OBJECT LOCATOR' THEN 960 " +
         "WHEN SPP.DATA_TYPE = 'CHARACTER' THEN 452 " +
         "WHEN SPP.DATA_TYPE = 'CHARACTER VARYING' THEN 448 " +
         "WHEN SPP.DATA_TYPE = 'CHARACTER LARGE OBJECT' THEN 408 " +
         "WHEN SPP.DATA_TYPE = 'CHARACTER LARGE OBJECT LOCATOR' THEN 964 " +
         "WHEN SPP.DATA_TYPE = 'GRAPHIC' THEN 468 " +
         "WHEN SPP.DATA_TYPE = 'GRAPHIC VARYING' THEN 464 " +
         "WHEN SPP.DATA_TYPE = 'DOUBLE-BYTE CHARACTER LARGE OBJECT' THEN 412 " +
         "WHEN SPP.DATA_TYPE = 'DOUBLE-BYTE CHARACTER LARGE OBJECT LOCATOR' THEN 968 " +
         "WHEN SPP.DATA_TYPE = 'DATE' THEN 384 " +
         "WHEN SPP.DATA_TYPE = 'TIME' THEN 388 " +
         "WHEN SPP.DATA_TYPE = 'TIMESTAMP' THEN 392 " +
         "WHEN SPP.DATA_TYPE = 'DATALINK' THEN 396 " +
         "ELSE 0 END AS INTEGER) AS TYPE_ID, " +
         "CASE WHEN SPP.IS_NULLABLE = 'YES' THEN 1 ELSE 0 END AS NULLABLE, " +
         "CASE WHEN SPP.PARAMETER_MODE = 'INOUT' THEN 'IO' " +
         "WHEN SPP.PARAMETER_MODE = 'OUT' THEN 'O' " +
         "WHEN SPP.PARAMETER_MODE = 'IN' THEN 'I' " +
         "ELSE '' END AS DIRECTION, " +
         "CAST (VALUE( SPP.NUMERIC_PRECISION, 0) AS SMALLINT) AS PRECISION, " +
         "CAST (VALUE( SPP.NUMERIC_SCALE, 0) AS SMALLINT) AS SCALE,  " +
         "CAST (CASE " +
         "WHEN SPP.DATA_TYPE = 'INTEGER' THEN 4 " +
         "WHEN SPP.DATA_TYPE = 'SMALLINT' THEN 2 " +
         "WHEN SPP.DATA_TYPE = 'BIGINT' THEN 8 " +
         "WHEN SPP.DATA_TYPE = 'DECIMAL' THEN (SPP.NUMERIC_PRECISION/2) +1 " +
         "WHEN SPP.DATA_TYPE = 'NUMERIC' THEN SPP.NUMERIC_PRECISION " +
         "WHEN SPP.DATA_TYPE = 'DOUBLE PRECISION' THEN 8 " +
         "WHEN SPP.DATA_TYPE = 'REAL' THEN 4 " +
         "WHEN SPP.DATA_TYPE = 'BINARY LARGE OBJECT' THEN SPP.CHARACTER_MAXIMUM_LENGTH " +
         "WHEN SPP.DATA_TYPE = 'BINARY LARGE OBJECT LOCATOR' THEN 4 " +
         "WHEN SPP.DATA_TYPE = 'CHARACTER' THEN SPP.CHARACTER_MAXIMUM_LENGTH " +
         "WHEN SPP.DATA_TYPE = 'CHARACTER VARYING' THEN SPP.CHARACTER_MAXIMUM_LENGTH " +
         "WHEN SPP.DATA_TYPE = 'CHARACTER LARGE OBJECT' THEN SPP.CHARACTER_MAXIMUM_LENGTH " +
         "WHEN SPP.DATA_TYPE = 'CHARACTER LARGE OBJECT LOCATOR' THEN 4 " +
         "WHEN SPP.DATA_TYPE = 'GRAPHIC' THEN SPP.CHARACTER_OCTET_LENGTH " +
         "WHEN SPP.DATA_TYPE = 'GRAPHIC VARYING' THEN SPP.CHARACTER_OCTET_LENGTH " +
         "WHEN SPP.DATA_TYPE = 'DOUBLE-BYTE CHARACTER LARGE OBJECT' THEN SPP.CHARACTER_OCTET_LENGTH " +
         "WHEN SPP.DATA_TYPE = 'DOUBLE-BYTE CHARACTER LARGE OBJECT LOCATOR' THEN 4 " +
         "WHEN SPP.DATA_TYPE = 'DATE' THEN 10 " +
         "WHEN SPP.DATA_TYPE = 'TIME' THEN 8 " +
         "WHEN SPP.DATA_TYPE = 'TIMESTAMP' THEN 26 " +
         "WHEN SPP.DATA_TYPE = 'DATALINK' THEN 254 " +
         "ELSE SPP.CHARACTER_OCTET_LENGTH END AS INTEGER) AS SIZE, " +
         "CAST (CASE " +
         "WHEN SPP.DATA_TYPE = 'CHARACTER' AND SPP.CCSID = 0 THEN 'B' " +
         "WHEN SPP.DATA_TYPE = 'CHARACTER VARYING' AND SPP.CCSID = 0 THEN 'B' " +
         "WHEN SPP.DATA_TYPE = 'CHARACTER' AND SPP.CCSID IS NULL THEN 'B' " +
         "WHEN SPP.DATA_TYPE = 'CHARACTER VARYING' AND SPP.CCSID IS NULL THEN 'B' " +
         "ELSE ' ' END AS CHAR(1))AS CHARTYPE, " +
         "SPP.DATA_TYPE AS TYPENAME " +
         "FROM QSYS2.SYSPARMS SPP " +
         "WHERE SPP.SPECIFIC_SCHEMA = '{0}' AND " +
         "SPP.SPECIFIC_NAME = '{1}' " +
         "ORDER BY SPP.ORDINAL_POSITION";

        /// <summary>
        /// Each type test matches on a leading substring, and a CASE returns the first branch that
        /// matches. So the 'TIMESTAMP' tests must stay ahead of the 'TIME' tests, because
        /// SUBSTR(TYPENAME,1,4) = 'TIME' is also true for TIMESTAMP. A TIMESTAMP parameter
        /// therefore gets precision 26 and scale 6, not 8 and 0. A four-character 'CHAR' test also
        /// matches any type name that begins with CHAR.
        /// </summary>
        internal const String SQL_GET_SP_PARAMS_UDB =
            "SELECT SPP.PARMNAME, " +
            "CAST(VALUE( SPP.SOURCETYPEID, SPP.TYPEID) AS INTEGER) AS TYPE_ID, " +
            "CASE WHEN SPP.NULLS = 'Y' THEN 1 ELSE 0 END AS NULLABLE, " +
            "CASE WHEN SPP.PARM_MODE = 'INOUT' THEN 'IO' " +
            "WHEN SUBSTR(SPP.PARM_MODE,1,3) = 'OUT' THEN 'O' " +
            "WHEN SUBSTR(SPP.PARM_MODE,1,2) = 'IN' THEN 'I' ELSE '' END AS DIRECTION, " +

            "CAST( CASE WHEN SUBSTR(SPP.TYPENAME,1,7) = 'INTEGER' THEN 10 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,8) = 'SMALLINT' THEN 5 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,6) = 'BIGINT' THEN 19 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,5) = 'FLOAT' AND LENGTH = 4 THEN 21 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,5) = 'FLOAT' AND LENGTH = 8 THEN 53 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,4) = 'REAL' THEN 21 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,6) = 'DOUBLE' THEN 53 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,5) = 'FLOAT' AND LENGTH = 4 THEN 7 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,5) = 'FLOAT' AND LENGTH = 8 THEN 15 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,4) = 'REAL' THEN 7 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,6) = 'DOUBLE' THEN 15 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,4) = 'DATE' THEN 10 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,9) = 'TIMESTAMP' THEN 26 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,4) = 'TIME' THEN 8 " +
            "ELSE SPP.LENGTH END AS SMALLINT) AS PRECISION, " +

            "CAST (CASE WHEN SUBSTR(SPP.TYPENAME,1,7) = 'DECIMAL' THEN SPP.SCALE " +
            "WHEN SUBSTR(SPP.TYPENAME,1,7) = 'INTEGER' THEN 0 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,8) = 'SMALLINT' THEN 0 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,6) = 'BIGINT' THEN 0 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,9) = 'TIMESTAMP' THEN 6 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,4) = 'TIME' THEN 0 " +
            "ELSE 0 END AS SMALLINT) AS SCALE, " +
            "CAST (CASE WHEN SUBSTR(SPP.TYPENAME,1,7) = 'INTEGER' THEN 4 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,8) = 'SMALLINT' THEN 2 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,6) = 'BIGINT' THEN 8 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,4) = 'CHAR' THEN SPP.LENGTH " +
            "WHEN SUBSTR(SPP.TYPENAME,1,6) = 'VARCHAR' THEN SPP.LENGTH " +
            "WHEN SUBSTR(SPP.TYPENAME,1,7) = 'DECIMAL' THEN SPP.LENGTH+2 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,7) = 'GRAPHIC' THEN SPP.LENGTH*2 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,4) = 'VARG' THEN SPP.LENGTH*2 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,15) = 'LONG VARGRAPHIC' THEN SPP.LENGTH " +
            "WHEN SUBSTR(SPP.TYPENAME,1,4) = 'BLOB' THEN SPP.LENGTH " +
            "WHEN SUBSTR(SPP.TYPENAME,1,4) = 'CLOB' THEN SPP.LENGTH " +
            "WHEN SUBSTR(SPP.TYPENAME,1,6) = 'DBCLOB' THEN SPP.LENGTH " +
            "WHEN SUBSTR(SPP.TYPENAME,1,4) = 'DATE' THEN 10 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,9) = 'TIMESTAMP' THEN 26 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,4) = 'TIME' THEN 8 " +
            "WHEN SUBSTR(SPP.TYPENAME,1,5) = 'ROWID' THEN SPP.LENGTH " +
            //every server sends v16 length calculations...the DRDAType_Ri.JAVA file
            // writes length-2!                                                              
            "ELSE SPP.LENGTH END AS INTEGER) AS SIZE, " +
            "CAST (CASE WHEN SUBSTR(SPP.TYPENAME,1,4) = 'CHAR' AND SPP.CODEPAGE = 0 THEN 'B' " +
            "WHEN SUBSTR(SPP.TYPENAME,1,7) = 'VARCHAR' AND SPP.CODEPAGE = 0 THEN 'B' ELSE ' ' END AS CHAR(1))AS CHARTYPE, " +
            "SPP.TYPENAME AS TYPENAME FROM SYSCAT.PROCPARMS SPP " +
            "WHERE SPP.PROCSCHEMA = '{0}' AND SPP.PROCNAME = '{1}' ORDER BY SPP.ORDINAL";

        /*
		 * CALL procedure
		 */

        internal const String SQL_CALL_PROC = "CALL :H";

        /*	
		 * CALL USING DESCRIPTOR SQLDA;
		 */

        internal const String SQL_CALL_PROC_USING =
            "CALL :H USING DESCRIPTOR :H";

        /*
		 * VALUES ( :H ) INTO :HOST
		 */

        internal const String SQL_READ_CLOB = "VALUES (:H) INTO :H :H";

        /*
		 * VALUES ( LENGTH( :H ) ) INTO :HOST
		 */

        internal const String SQL_READ_CLOB_LENGTH = "VALUES LENGTH(:H) INTO :H :H";

        /*
		 * VALUES( VARBINARY( :H ) INTO :HOST
		 */

        internal const String SQL_READ_BLOB = "VALUES (:H) INTO :H :H";

        /**
		 * 	
		 * VALUES( LENGTH( VARBINARY( :H ) )INTO :HOST
		 */

        internal const String SQL_READ_BLOB_LENGTH = "VALUES LENGTH(:H) INTO :H :H";

        /*
		 * VALUES ( :H ) INTO :HOST
		 */

        internal const String SQL_READ_DBCLOB = "VALUES (:H) INTO :H :H";

        /*
		 * VALUES ( LENGTH( :H ) ) INTO :HOST
		 */

        internal const String SQL_READ_DBCLOB_LENGTH = "VALUES LENGTH(:H) INTO :H :H"; 
    }
}
