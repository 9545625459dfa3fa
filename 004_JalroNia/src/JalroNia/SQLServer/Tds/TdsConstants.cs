/*
 * Defines the named numeric codes used to speak the TDS wire protocol: message types and status
 * flags for packet headers, token bytes for server responses, environment-change types, column
 * flag bits, data type codes, DONE status bits, cursor and RPC option bits, transaction manager
 * requests and encryption settings. There is no logic and no instance state, only constants and
 * one static array of procedure names. TdsValueReader derives from this class, so it and other
 * subclasses can use these names without qualifying them.
 */
namespace JalroNia.SQLServer.Tds {
  /// <summary>
  /// The class is neither static nor sealed, which is what lets classes such as TdsValueReader
  /// inherit it to reach the constants by their bare names.
  /// </summary>
  internal class TdsConstants {
    
    internal const string ConstantsRevision = "$Revision:   1.10.4.0  $";
    /// <summary>
    /// 65535 is 2^16 - 1, the largest value a ushort can hold.
    /// </summary>
    internal const int MaxUInt16Value = 65535;
    internal const long NegativeOneLong = -1L;
    internal const long NegativeTwoLong = -2L;
    internal const int TDS_MESSAGE_HEADER_SIZE = 8;
    internal const int TDS_MESSAGE_TYPE_SQLBATCH = 1;
    internal const int TDS_MESSAGE_TYPE_PRETDS7LOGIN = 2;
    internal const int TDS_MESSAGE_TYPE_RPC = 3;
    internal const int TDS_MESSAGE_TYPE_TABLERESPONSE = 4;
    internal const int TDS_MESSAGE_TYPE_ATTENTION = 6;
    internal const int TDS_MESSAGE_TYPE_BULKLOADDATA = 7;
    internal const int TDS_MESSAGE_TYPE_PROTOCOLERROR = 10;
    internal const int TDS_MESSAGE_TYPE_LOGOUT = 13;
    internal const int TDS_MESSAGE_TYPE_DTCREQUEST = 14;
    internal const int TDS_MESSAGE_TYPE_TDS7LOGIN = 16;
    internal const int TDS_MESSAGE_TYPE_SSPIMESSAGE = 17;
    internal const int TDS_MESSAGE_TYPE_PRELOGIN = 18;
    internal const int Constant18 = 0;
    /// <summary>
    /// Status values are single bits and are combined with OR and tested with AND.
    /// TDS_STATUS_FLAG_ATTENTIONACK and TDS_STATUS_FLAG_IGNOREEVENT both equal 2, so the bit alone
    /// cannot tell them apart, and code must know which meaning applies.
    /// </summary>
    internal const int TDS_STATUS_FLAG_ENDOFMESSAGE = 1;
    internal const int TDS_STATUS_FLAG_ATTENTIONACK = 2;
    internal const int TDS_STATUS_FLAG_IGNOREEVENT = 2;
    internal const int TDS_STATUS_FLAG_PARTOFBATCH = 4;
    /// <summary>
    /// Token bytes are a separate set of values from the TDS_* data type codes below and overlap
    /// with them: LOGINACK (0xad) equals TDS_BIGBINARY, and COLINFO (0xa5) equals TDS_BIGVARBINARY.
    /// A byte must be compared against the group that matches where it was read.
    /// </summary>
    internal const byte NOTOKEN = 0x00;
    internal const byte ALTMETADATA = 0x88;
    internal const byte ALTROW = 0xd3;
    internal const byte COLINFO = 0xa5;
    internal const byte COLMETADATA = 0x81;
    internal const byte DONE = 0xfd;
    internal const byte DONEPROC = 0xfe;
    internal const byte DONEINPROC = 0xff;
    internal const byte ENVCHANGE = 0xe3;
    internal const byte ERROR = 0xaa;
    internal const byte LOGINACK = 0xad;
    internal const byte INFO = 0xab;
    internal const byte OFFSET = 0x78;
    internal const byte ORDER = 0xa9;
    internal const byte RETURNVALUE = 0xac;
    internal const byte RETURNSTATUS = 0x79;
    internal const byte ROW = 0xd1;
    internal const byte TABNAME = 0xa4;
    internal const byte SSPI = 0xed;
    /// <summary>
    /// ENVCHANGE type codes are plain sequential numbers, not bits, so they are compared with ==
    /// rather than masked.
    /// </summary>
    internal const int ENVCHANGE_DATABASE = 0x01;
    internal const int ENVCHANGE_LANG = 0x02;
    internal const int ENVCHANGE_CHARSET = 0x03;
    internal const int ENVCHANGE_PACKETSIZE = 0x04;
    internal const int ENVCHANGE_UNICODELCID = 0x05;
    internal const int ENVCHANGE_UNICODECOMP = 0x06;
    internal const int ENVCHANGE_SQLCOLLATION = 0x07;
    internal const int Constant49 = 0x08;
    internal const int Constant50 = 0x09;
    internal const int Constant51 = 0x0a;
    internal const int Constant52 = 0x0b;
    internal const int Constant53 = 0x0c;
    internal const int Constant54 = 0x0d;
    internal const int Constant55 = 0x0f;
    internal const int Constant56 = 0x10;
    internal const int Constant57 = 0x11;
    internal const int Constant58 = 0x12;
    internal const int Constant59 = 0x13;
    /// <summary>
    /// Column flags pack single bits together with a two-bit field. UPDATABLE_BITS (0xc) masks bits
    /// 2 and 3, and the result is one of READONLY, READWRITE or READWRITEUNKNOWN. For example,
    /// flags 0x15 gives 0x15 &amp; 0xc = 4 (READWRITE), 0x15 &amp; NULLABLE_BIT = 1 and 0x15 &amp;
    /// IDENTITY_BIT = 0x10.
    /// </summary>
    internal const int NULLABLE_BIT = 1;
    internal const int CASESENSITIVE_BIT = 2;
    internal const int UPDATABLE_BITS = 0xc;
    internal const int IDENTITY_BIT = 0x10;
    internal const int COMPUTED_BIT = 0x20;
    internal const int RESERVED_ODBC_BITS = 0x00c0;
    internal const int READONLY = 0;
    internal const int READWRITE = 4;
    internal const int READWRITEUNKNOWN = 8;
    /// <summary>
    /// TDS_BIGINT and TDS_INT8 share the value 0x7f, so a C# switch on the type byte cannot list
    /// both as case labels, because duplicate labels do not compile.
    /// </summary>
    internal const byte TDS_BIGBINARY = 0xad;
    internal const byte TDS_BIGCHAR = 0xaf;
    internal const byte TDS_BIGINT = 0x7f;
    internal const byte TDS_BIGVARBINARY = 0xa5;
    internal const byte TDS_BIGVARCHAR = 0xa7;
    internal const byte TDS_BINARY = 0x2d;
    internal const byte TDS_BIT = 0x32;
    internal const byte TDS_BITN = 0x68;
    internal const byte TDS_CHAR = 0x2f;
    internal const byte TDS_DATETIME = 0x3d;
    internal const byte TDS_DATETIMEN = 0x6f;
    internal const byte TDS_DECIMAL = 0x37;
    internal const byte TDS_DECIMALN = 0x6a;
    internal const byte TDS_FLT8 = 0x3e;
    internal const byte TDS_FLTN = 0x6d;
    internal const byte TDS_IMAGE = 0x22;
    internal const byte TDS_INT1 = 0x30;
    internal const byte TDS_INT2 = 0x34;
    internal const byte TDS_INT4 = 0x38;
    internal const byte TDS_INT8 = 0x7f;
    internal const byte TDS_INTN = 0x26;
    internal const byte TDS_MONEY = 0x3c;
    internal const byte TDS_MONEYN = 0x6e;
    internal const byte TDS_NUMERIC = 0x3f;
    internal const byte TDS_NUMERICN = 0x6c;
    internal const byte TDS_NCHAR = 0xef;
    internal const byte TDS_NTEXT = 0x63;
    /// <summary>
    /// TdsValueReader.LoadValue compares its DataType with the literal 231, which is this value
    /// (0xe7), and with 241 (0xf1, the value of Constant105). For either one it resets Encoding to
    /// Unicode before reading.
    /// </summary>
    internal const byte TDS_NVARCHAR = 0xe7;
    internal const byte TDS_SMALLDATETIME = 0x3a;
    internal const byte TDS_SMALLFLOAT = 0x3b;
    internal const byte TDS_SMALLMONEY = 0x7a;
    internal const byte TDS_SQLVARIANT = 0x62;
    internal const byte TDS_TEXT = 0x23;
    internal const byte TDS_UNIQUEID = 0x24;
    internal const byte TDS_VARBINARY = 0x25;
    internal const byte TDS_VARCHAR = 0x27;
    internal const byte Constant105 = 0xf1;
    internal const byte Constant106 = 0xf0;
    internal const byte TDS_VOID = 0x1f;
    internal const byte UDT_TIMESTAMP = 0x50;
    internal const int PARAM_IS_FOR_OUTPUT = 0x01;
    internal const int USE_DEFAULT_PARAM_VALUE = 0x02;
    /// <summary>
    /// DONE status values are bits that may appear together. For example, a status of 0x11 is
    /// DONE_MORE | DONE_COUNT, and each bit is tested separately with AND.
    /// </summary>
    internal const int DONE_MORE = 0x01;
    internal const int DONE_ERROR = 0x02;
    internal const int DONE_INXACT = 0x04;
    internal const int DONE_PROC = 0x08;
    internal const int DONE_COUNT = 0x10;
    internal const int DONE_ATTN = 0x20;
    internal const int DONE_INPROC = 0x40;
    internal const int DONE_RPCINBATCH = 0x80;
    /// <summary>
    /// Scroll option bits sit in the low bits, and the *_ACCEPTABLE bits start at 0x10000. This
    /// keeps the two groups apart, so a requested type and the types that are accepted can be ORed
    /// into one int.
    /// </summary>
    internal const int CURS_KEYSET_DRIVEN = 0x01;
    internal const int CURS_DYNAMIC = 0x02;
    internal const int CURS_FORWARD_ONLY = 0x04;
    internal const int CURS_INSENSITIVE = 0x08;
    internal const int CURS_FAST_FORWARD_ONLY = 0x10;
    internal const int CURS_PARAMETERIZED_SQL = 0x1000;
    internal const int CURS_AUTO_FETCH = 0x2000;
    internal const int CURS_AUTO_CLOSE = 0x4000;
    internal const int CURS_CHECK_ACCEPTED_TYPES = 0x8000;
    internal const int CURS_KEYSET_ACCEPTABLE = 0x10000;
    internal const int CURS_DYNAMIC_ACCEPTABLE = 0x20000;
    internal const int CURS_FORWARD_ONLY_ACCEPTABLE = 0x40000;
    internal const int CURS_STATIC_ACCEPTABLE = 0x80000;
    internal const int CURS_FAST_FORWARD_ACCEPTABLE = 0x100000;
    /// <summary>
    /// Concurrency options reuse the same small values as the scroll options (0x01 to 0x08), so
    /// they belong in a separate field and must never be ORed into the scroll value.
    /// </summary>
    internal const int CURS_READONLY = 0x01;
    internal const int CURS_LOCKCC = 0x02;
    internal const int CURS_OPTCC = 0x04;
    internal const int CURS_OPTCCVAL = 0x08;
    internal const int CURS_OPEN_ON_ANY_SQL = 0x2000;
    internal const int CURS_UPDATE_KEYSET_INPLACE = 0x4000;
    internal const int CURS_READ_ONLY_ACCEPTABLE = 0x10000;
    internal const int CURS_LOCKS_ACCEPTABLE = 0x20000;
    internal const int CURS_OPTIMISTIC_ACCEPTABLE = 0x40000;
    /// <summary>
    /// CURS_TEXTDATA (0x3) is numerically CURS_TEXTPTR_ONLY | CURS_CURSOR_NAME, so these three are
    /// distinct codes rather than independent bits.
    /// </summary>
    internal const int CURS_TEXTPTR_ONLY = 0x1;
    internal const int CURS_CURSOR_NAME = 0x2;
    internal const int CURS_TEXTDATA = 0x3;
    internal const int CURS_UPDATE = 0x1;
    internal const int CURS_DELETE = 0x2;
    internal const int CURS_INSERT = 0x4;
    internal const int CURS_REFRESHPOS = 0x8;
    internal const int CURS_LOCK = 0x10;
    internal const int CURS_SETPOSITION = 0x20;
    internal const int CURS_SETABSOLUTE = 0x40;
    /// <summary>
    /// Fetch types are single bits from 0x0001 to 0x0400, each one doubling the last.
    /// </summary>
    internal const int CURS_FIRST = 0x0001;
    internal const int CURS_NEXT = 0x0002;
    internal const int CURS_PREV = 0x0004;
    internal const int CURS_LAST = 0x0008;
    internal const int CURS_ABSOLUTE = 0x0010;
    internal const int CURS_RELATIVE = 0x0020;
    internal const int CURS_BY_VALUE = 0x0040;
    internal const int CURS_REFRESH = 0x0080;
    internal const int CURS_INFO = 0x0100;
    internal const int Constant161 = 0x0200;
    internal const int CURS_SKIP_UPDT_CNCY = 0x0400;
    internal const int COLINFO_EXPRESSION = 0x4;
    internal const int COLINFO_KEY = 0x8;
    internal const int COLINFO_HIDDEN = 0x10;
    internal const int COLINFO_DIFFERENT_NAME = 0x20;
    internal const int RPC_OPTION_NONE = 0;
    internal const int RPC_OPTION_SENT_WITH_RECOMPILE = 0x01;
    internal const int RPC_OPTION_NO_METADATA_RETURNED = 0x02;
    internal const int Constant170 = 128;
    internal const int Constant171 = 0x00ff;
    /// <summary>
    /// CURS_FETCH_ENDOFRESULTS (0x0C) contains the CURS_FETCH_ENDOFKEYSET bit (0x04). Testing
    /// status &amp; 0x04 therefore also matches end of results, so test (status &amp; 0x0C) == 0x0C
    /// first.
    /// </summary>
    internal const int CURS_FETCH_SUCCEEDED = 0x0001;
    internal const int CURS_FETCH_MISSING = 0x0002;
    internal const int CURS_FETCH_ENDOFKEYSET = 0x0004;
    internal const int CURS_FETCH_ENDOFRESULTS = 0x000C;
    internal const int CURS_FETCH_ADDED = 0x0010;
    internal const int CURS_FETCH_UPDATED = 0x0020;
    /// <summary>
    /// 0x423A is 16954 in decimal.
    /// </summary>
    internal const int INFO_EXECUTING_SQL_DIRECTLY_NO_CURSOR = 0x423A;
    /// <summary>
    /// SQL statement codes are plain numbers, not bits, and are not in numeric order.
    /// </summary>
    internal const int SQLCREATETABLE = 198;
    internal const int SQLDROPTABLE = 199;
    internal const int SQLCREATEPROCEDURE = 222;
    internal const int SQLDROPPROCEDURE = 223;
    internal const int SQLCURSOR = 224;
    internal const int SQLFETCHCURSOR = 33;
    internal const int SQLSELECT = 193;
    internal const int SQLALTERTABLE = 216;
    internal const int SQLPOSUPDATE = 125;
    internal const int SQLPOSDELETE = 126;
    /// <summary>
    /// Transaction manager requests are sequential codes from 0 to 4.
    /// </summary>
    internal const int TM_GET_DTC_ADDRESS = 0;
    internal const int TM_PROPAGATE_XACT = 1;
    internal const int TM_PREPAREREQ = 2;
    internal const int TM_COMMITREQ = 3;
    internal const int TM_ABORTREQ = 4;
    /// <summary>
    /// The SSL_* values run from 0 to 3 as an enumeration. Masking with ENCRYPTION_ENABLED_MASK
    /// (0x01) gives 1 for both SSL_CLIENT_FENCRYPTION and SSL_SERVER_FENCRYPTION, and 0 for
    /// SSL_LOGIN_ENCRYPTION and SSL_NO_ENCRYPTION.
    /// </summary>
    internal const int ENCRYPTION_ENABLED_MASK = 0x01;
    internal const byte SSL_LOGIN_ENCRYPTION = 0x00;
    internal const byte SSL_CLIENT_FENCRYPTION = 0x01;// 1
    internal const byte SSL_NO_ENCRYPTION = 0x02;// 2
    internal const byte SSL_SERVER_FENCRYPTION = 0x03;
    internal const int Constant199 = 0x01;
    internal const int Constant200 = 0x02;
    internal const int Constant201 = 0x03;
    internal const int Constant202 = 1;

    
    internal const int Constant203 = 2;
    internal const int Constant204 = 3;
    internal const int Constant205 = 4;
    internal const int Constant206 = 5;
    internal const int Constant207 = 6;
    internal const int Constant208 = 7;
    internal const int Constant209 = 8;
    internal const int Constant210 = 9;
    internal const int Constant211 = 10;
    internal const int Constant212 = 11;
    internal const int Constant213 = 12;
    internal const int Constant214 = 13;
    internal const int Constant215 = 14;
    internal const int Constant216 = 15;
    /// <summary>
    /// Holds 15 names at indexes 0 ("sp_cursor") through 14 ("sp_unprepare"). The array is static,
    /// so one instance is shared by every caller and any change to an element is seen everywhere.
    /// </summary>
    internal static string[] CursorProcedureNames = new string[]{
                                          "sp_cursor",
                                          "sp_cursoropen",
                                          "sp_cursorprepare",
                                          "sp_cursorexecute",
                                          "sp_cursorprepexec",
                                          "sp_cursorunprepare",
                                          "sp_cursorfetch",
                                          "sp_cursoroption",
                                          "sp_cursorclose",
                                          "sp_executesql",
                                          "sp_prepare",
                                          "sp_execute",
                                          "sp_prepexec",
                                          "sp_prepexecrpc",
                                          "sp_unprepare"};
  }
}
