namespace JalroNia.SQLServer.Tds
{
	using System;
	using System.Collections;
	using System.Text;
	using System.Transactions;
	using MiviTra.Common;

	/// <summary>
	/// SQLServerTDS Version Class
	/// </summary>
	internal class SQLServerTDS
	{
		internal const String footprint = "$Revision:   1.7  $";

		// Message Types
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

		// Message Status Flags
		internal const int TDS_STATUS_FLAG_ENDOFMESSAGE = 0x1;
		internal const int TDS_STATUS_FLAG_ATTENTIONACK = 0x2;
		internal const int TDS_STATUS_FLAG_IGNOREEVENT = 0x2;
		internal const int TDS_STATUS_FLAG_PARTOFBATCH = 0x4;

		// Message Tokens
		internal const byte NOTOKEN = 0x0;
		internal const byte ALTMETADATA = 0X88;
		internal const byte ALTROW = 0XD3;
		internal const byte COLINFO = 0XA5;
		internal const byte COLMETADATA = 0X81;
		internal const byte DONE = 0XFD;
		internal const byte DONEPROC = 0XFE;
		internal const byte DONEINPROC = 0XFF;
		internal const byte ENVCHANGE = 0XE3;
		internal const byte ERROR = 0XAA;
		internal const byte LOGINACK = 0XAD;
		internal const byte INFO = 0XAB;
		internal const byte OFFSET = 0X78;
		internal const byte ORDER = 0XA9;
		internal const byte RETURNVALUE = 0XAC;
		internal const byte RETURNSTATUS = 0x79;
		internal const byte ROW = 0XD1;
		internal const byte TABNAME = 0XA4;
		internal const byte SSPI = 0XED;

		// ENV_CHANGE type codes
		internal const int ENVCHANGE_DATABASE = 1;
		internal const int ENVCHANGE_LANG = 2;
		internal const int ENVCHANGE_CHARSET = 3;
		internal const int ENVCHANGE_PACKETSIZE = 4;
		internal const int ENVCHANGE_UNICODELCID = 5;
		internal const int ENVCHANGE_UNICODECOMP = 6;
		internal const int ENVCHANGE_SQLCOLLATION = 7;

		// Column bit flags in the TDS 4.2 token COLFMT
		internal const int NULLABLE_BIT = 0x1;
		internal const int CASESENSITIVE_BIT = 0x2;
		internal const int UPDATABLE_BITS = 0xC;
		internal const int IDENTITY_BIT = 0x10;
		internal const int COMPUTED_BIT = 0x20;
		internal const int RESERVED_ODBC_BITS = 0xC0;

		// Values for updatability
		internal const int READONLY = 0x0;
		internal const int READWRITE = 0x4;
		internal const int READWRITEUNKNOWN = 0x8;

		// Datatypes
		internal const byte TDS_BIGBINARY = 0xAD;
		internal const byte TDS_BIGCHAR = 0xAF;
		internal const byte TDS_BIGINT = 0x7F;
		internal const byte TDS_BIGVARBINARY = 0xA5;
		internal const byte TDS_BIGVARCHAR = 0xA7;
		internal const byte TDS_BINARY = 0x2D;
		internal const byte TDS_BIT = 0x32;
		internal const byte TDS_BITN = 0x68;
		internal const byte TDS_CHAR = 0x2F;
		internal const byte TDS_DATETIME = 0x3D;
		internal const byte TDS_DATETIMEN = 0x6F;
		internal const byte TDS_DECIMAL = 0x37;
		internal const byte TDS_DECIMALN = 0x6A;
		internal const byte TDS_FLT8 = 0x3E;
		internal const byte TDS_FLTN = 0x6D;
		internal const byte TDS_IMAGE = 0x22;
		internal const byte TDS_INT1 = 0x30;
		internal const byte TDS_INT2 = 0x34;
		internal const byte TDS_INT4 = 0x38;
		internal const byte TDS_INT8 = 0x7F;
		internal const byte TDS_INTN = 0x26;
		internal const byte TDS_MONEY = 0x3C;
		internal const byte TDS_MONEYN = 0x6E;
		internal const byte TDS_NUMERIC = 0x3F;
		internal const byte TDS_NUMERICN = 0x6C;
		internal const byte TDS_NCHAR = 0xEF;
		internal const byte TDS_NTEXT = 0x63;
		internal const byte TDS_NVARCHAR = 0xE7;
		internal const byte TDS_SMALLDATETIME = 0x3A;
		internal const byte TDS_SMALLFLOAT = 0x3B;
		internal const byte TDS_SMALLMONEY = 0x7A;
		internal const byte TDS_SQLVARIANT = 0x62;
		internal const byte TDS_TEXT = 0x23;
		internal const byte TDS_UNIQUEID = 0x24;
		internal const byte TDS_VARBINARY = 0x25;
		internal const byte TDS_VARCHAR = 0x27;
		internal const byte TDS_VOID = 0x1F;

		// User defined data types
		internal const byte UDT_TIMESTAMP = 0x50;

		// RPC Parameter Fields
		internal const int PARAM_IS_FOR_OUTPUT = 0x01;
		internal const int USE_DEFAULT_PARAM_VALUE = 0x02;

		// Done Flags
		internal const int DONE_MORE = 0x1;
		internal const int DONE_ERROR = 0x2;
		internal const int DONE_INXACT = 0x4;
		internal const int DONE_PROC = 0x8;
		internal const int DONE_COUNT = 0x10;
		internal const int DONE_ATTN = 0x20;
		internal const int DONE_INPROC = 0x40;
		internal const int DONE_RPCINBATCH = 0x80;

		// Cursor flags for desired access and cursor features
		internal const int CURS_KEYSET_DRIVEN = 0x1;
		internal const int CURS_DYNAMIC = 0x2;
		internal const int CURS_FORWARD_ONLY = 0x4;
		internal const int CURS_INSENSITIVE = 0x8;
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
		// Cursor flags for returned cursor type
		internal const int CURS_READONLY = 0x1;
		internal const int CURS_LOCKCC = 0x2;
		internal const int CURS_OPTCC = 0x4;
		internal const int CURS_OPTCCVAL = 0x8;
		internal const int CURS_OPEN_ON_ANY_SQL = 0x2000;
		internal const int CURS_UPDATE_KEYSET_INPLACE = 0x4000;
		internal const int CURS_READ_ONLY_ACCEPTABLE = 0x10000;
		internal const int CURS_LOCKS_ACCEPTABLE = 0x20000;
		internal const int CURS_OPTIMISTIC_ACCEPTABLE = 0x40000;
		// Cursor Text ptr options
		internal const int CURS_TEXTPTR_ONLY = 0x1;
		internal const int CURS_CURSOR_NAME = 0x2;
		internal const int CURS_TEXTDATA = 0x3;
		// Cursor modification table flags
		internal const int CURS_UPDATE = 0x1;
		internal const int CURS_DELETE = 0x2;
		internal const int CURS_INSERT = 0x4;
		internal const int CURS_REFRESHPOS = 0x8;
		internal const int CURS_LOCK = 0x10;
		// Cursor fetch Flags
		internal const int CURS_SETPOSITION = 0x20; //various client cursor inPlace options
		internal const int CURS_SETABSOLUTE = 0x40; //fetch type to allow setting of absolute position (server only)
		internal const int CURS_FIRST = 0x1;
		internal const int CURS_NEXT = 0x2;
		internal const int CURS_PREV = 0x4;
		internal const int CURS_LAST = 0x8;
		internal const int CURS_ABSOLUTE = 0x10;
		internal const int CURS_RELATIVE = 0x20;
		internal const int CURS_BY_VALUE = 0x40; //fetch types
		internal const int CURS_REFRESH = 0x80;
		internal const int CURS_INFO = 0x100;
		internal const int CURS_PREV_NOADJUST = 0x200;
		internal const int CURS_SKIP_UPDT_CNCY = 0x400;
		// Column colinfo bits
		internal const int COLINFO_EXPRESSION = 0x04;
		internal const int COLINFO_KEY = 0x08;
		internal const int COLINFO_HIDDEN = 0x10;
		internal const int COLINFO_DIFFERENT_NAME = 0x20;

		// RPC Request Options
		internal const int RPC_OPTION_NONE = 0x00;
		internal const int RPC_OPTION_SENT_WITH_RECOMPILE = 0x01;
		internal const int RPC_OPTION_NO_METADATA_RETURNED = 0x02;

		// CursorFetch returncode flags
		internal const int CURS_FETCH_SUCCEEDED = 0x1;
		internal const int CURS_FETCH_MISSING = 0x2;
		internal const int CURS_FETCH_ENDOFKEYSET = 0x4; //fetch result from current row in key set
		internal const int CURS_FETCH_ENDOFRESULTS = 0xC; //fetch was after end of result set after possible result set query
		internal const int CURS_FETCH_ADDED = 0x10; //newly inserted row
		internal const int CURS_FETCH_UPDATED = 0x20; //updated row from another user

		// Information Messages
		internal const int INFO_EXECUTING_SQL_DIRECTLY_NO_CURSOR = 16954;  //The procedure ''{0}'' is executing as an individual statement without cursor optimization.

		// Sql options
		internal const int SQLCREATETABLE = 0xC6;
		internal const int SQLDROPTABLE = 0xC7;
		internal const int SQLCREATEPROCEDURE = 0xDE;
		internal const int SQLDROPPROCEDURE = 0xDF;
		internal const int SQLCURSOR = 0xE0;
		internal const int SQLFETCHCURSOR = 0x21;
		internal const int SQLSELECT = 0xC1;
		internal const int SQLALTERTABLE = 0xD8;
		internal const int SQLPOSUPDATE = 0x7D;
		internal const int SQLPOSDELETE = 0x7E;

		// Transaction Manager Types
		internal const int TM_GET_DTC_ADDRESS = 0;
		internal const int TM_PROPAGATE_XACT = 1;
		internal const int TM_PREPAREREQ = 2;
		internal const int TM_COMMITREQ = 3;
		internal const int TM_ABORTREQ = 4;

		// 
		// TDS 8.0 PreLogin Constants
		// 

		// Encryption Flags
		internal const int ENCRYPTION_ENABLED_MASK = 0x01;

		// 
		// SSL Login Constants
		// 

		// Encryption Flags
		internal const byte SSL_LOGIN_ENCRYPTION = 0;
		internal const byte SSL_CLIENT_FENCRYPTION = 1;
		internal const byte SSL_NO_ENCRYPTION = 2;
		internal const byte SSL_SERVER_FENCRYPTION = 3;
	}

	/// <summary>
	/// Represents a TDS request
	/// </summary>
	internal class SQLServerTDSRequest : SQLServerTDS
	{
		internal const String footprint = "$Revision:   1.35  $";
		protected internal SQLServerTDSCommunication comm;
		protected int messageType;
		protected SQLServerSession m_session;

		protected SQLServerTDSReader reader;
		protected SQLServerTDSWriter writer;

		protected internal String sql;
		protected internal SQLServerParameterCollection parameters;

		/*
		 * Meta Data result
		 */
		protected internal SQLServerColumnCollection columns;

		/* proc name or sql text's table name */
		protected internal bool isProcedureName;

		// Server errors and warnings
		protected SQLServerErrorCollection errors,
		                                   warnings;

		/* proc state */
		internal ProcessMode processMode;

		/* # of rows affected: -1 == ignore this value */
		internal int numRowsAffected;

		/* total number of rows read so far */
		internal int m_totalRowsFetched;

		/* Return Status from Stored Procedure */
		internal int returnStatus;

		internal SQLServerRowStatus[] rowStatus;

		/* Database string returned by the server */
		internal String database;

		/* Indicates whether server has returned any metadata. */
		bool m_hasMetaInfoToken;

		/* Copy of command timeout for use when query is cancelled. */
		internal int timeout;

		// Used to filter out trigger operations from rows affected
		internal bool filterTriggerResults;

		// The number of output parameters handled since the last parameter was acquired.
		int m_numOutParams;

		/// <summary>
		/// The reader and writer take the session encoding once, at creation; later session
		/// encoding changes reach them only through a new request.
		/// </summary>
		internal SQLServerTDSRequest(SQLServerTDSCommunication comm, int messageTypeArg)
		{
			this.messageType = messageTypeArg;

			this.sql = String.Empty;
			this.numRowsAffected = -1;
			this.m_totalRowsFetched = 0;
			this.returnStatus = 0;

			this.parameters = null;
			this.processMode = ProcessMode.Full;

			this.m_hasMetaInfoToken = false;
			this.isProcedureName = false;

			this.database = String.Empty;

			this.errors = null;
			this.warnings = null;
			this.rowStatus = null;
			// Default timeout in seconds, passed to comm.setTimeout after the request is sent.
			this.timeout = 30;
			this.m_numOutParams = 0;

			this.comm = comm;
			m_session = comm.m_session;

			reader = comm.getReader();
			writer = comm.Writer;

			reader.Encoding = comm.m_session.Encoding;
			writer.Encoding = comm.m_session.Encoding;
		}

		// Accessor Methods
		internal int getNumParameters()
		{
			if (parameters == null || parameters.tdsParams == null)
				return 0;
			return parameters.tdsParams.Length;
		}

		/// <summary>
		/// Executes the TDSRequest with the SQLServerCommand being given.
		/// </summary>
		/// <param name="cmd">SQLServerCommand processing the request</param>
		internal virtual void execute(SQLServerCommand cmd)
		{
		}

		/// <summary>
		/// Called between result sets: metadata must be read again before rows are handed out, and
		/// row counts start over for the new result.
		/// </summary>
		internal void resetForNextResult()
		{
			m_hasMetaInfoToken = false;
			processMode = ProcessMode.ResultSet;

			// Reset total rows fetched for new result.  Do not reset total rows affected
			// because this packet may already have contained sucessful row count
			// information.
			m_totalRowsFetched = 0;
		}

		protected virtual void submitRequest(SQLServerCommand cmd)
		{
			// The lock on comm keeps clearing the channel, writing the request and setting the
			// timeout in one piece against other users of the same connection.
			lock (comm)
			{
				if (cmd != null)
				{
					if (cmd.ThrowCancelException)
					{
						throw SEM.UserCancelOperation();
					}
				}

				// Must run before formulateRequest: it clears leftover replies and claims the
				// connection for this reader, and throws ConnectionBusy if another reader holds
				// it.
				clearReplyChannel();                                                                                 
				formulateRequest();
				writer.send();
				comm.setTimeout(timeout);
				if (cmd != null)
				{
					// Application cancels are allowed only once the request is on the wire.
					cmd.AllowApplicationCancel = true;
				}
			}

			try
			{
				reader.receive();
			}
			catch (SQLServerException e)
			{
				// On a socket timeout the server may still be running the query, so an attention
				// is sent for command-type requests before the exception goes on.
				if (e.Number == SQLServerException.SocketTimeout)
				{
					if (this is SQLServerTDSExecuteRequest
						|| this is SQLServerTDSRPCRequest
						|| this is SQLServerTDSCursorRequest
						|| this is SQLServerTDSBatchRequest)
					{
						// cancel pending query if it is not registered
						comm.cancel(cmd, false);
					}
				}
				throw;
			}
		}


		/// <summary>
		/// Process the next reply in the request's input buffer.
		/// When a result is sent back from the server, it calls processReply() to read
		/// the content of this result.
		/// </summary>
		internal bool processReply()
		{
			// Set only when processing stops in front of a row or DONE token in result-set mode,
			// so the caller reads that token next.
			bool row = false;
			byte token;
			// Only errors are cleared here; warnings are cleared once they have been raised.
			errors = null; // every time we process a new batch, clear errors/warnings

			try
			{
				while (true)
				{
					token = readToken();
					if (token == NOTOKEN)
						return false;

					// Once metadata has arrived for the current result, rows and DONE tokens are
					// left in the stream for the caller to read one at a time.
					if (processMode == ProcessMode.ResultSet && m_hasMetaInfoToken)
					{
						switch (token)
						{
							case DONE:
							case DONEPROC:
							case DONEINPROC:
							case ROW:
								{
									// The token is pushed back so that getRow, hasRows or the next
									// processReply reads it again.
									reader.unReadByte();
									row = true;
									break;
								}
							default:
								processReplyToken(token); // process token "normally"
								break;
						}
						if (row)
							break;
					}
					else
					{
						processReplyToken(token); // process token "normally"
					}

				}
			}
			finally
			{
				if (errors != null)
				{
					throw new SQLServerException(errors);
				}
				if (warnings != null)
				{
					SQLServerInfoMessageEventArgs args =
						new SQLServerInfoMessageEventArgs(warnings);
					warnings = null;
					m_session.SendInfoMessageEvent(args);
				}
			}
			return row;
		}


		/// <summary>
		/// Process a single TDS token from the response packet
		/// </summary>
		/// <param name="token">a byte token read from teh response packet</param>
		/// <returns>true once the token has been processed</returns>
		internal virtual bool processReplyToken(byte token)
		{
			int size = 0,
			    status, currentCmd, count;

			switch (token)
			{
				case COLMETADATA:
					m_hasMetaInfoToken = true;
					processColMetaData();
					break;

				case TABNAME:
					processTabName();
					break;

				case COLINFO:
					processColInfo();
					break;

				// An ORDER token carries a 2-byte length and its body is skipped.
				case ORDER:
					size = reader.readUInt16();
					reader.skipBytes(size);
					break;

				case ERROR:
					processError();
					break;

				case INFO:
					processInfo();
					break;

				case RETURNVALUE:
					processReturnValue();
					break;

				case RETURNSTATUS:
					processReturnStatus();
					break;

				case DONE:
				case DONEPROC:
				case DONEINPROC:
					status = reader.readUInt16();
					currentCmd = reader.readUInt16();
					count = reader.readInt32();
					processDoneToken(status, currentCmd, count);
					break;

				case ROW:
					processRow();
					break;

				case ENVCHANGE:
					processEnvChange();
					break;

				// Unknown tokens have no length the code can rely on, so the stream cannot be
				// resynchronised.
				default:
					// Message Routing may not go to all types of request objects.
					// If we are encountering a message we are not expecting, we have
					// an out of sync input stream with the server which we can't recover
					// from.  (RPC, SQLBatch and Attn Messages) should not get here.
					m_session.IsDoomed = true;
					if (token == ALTMETADATA || token == ALTROW)
					{
						throw SEM.ComputeByNotSupported();
					}
					throw SEM.UnhandledTokenType(token);
			}

			return true;
		}

		internal void discardNextToken()
		{
			byte token = reader.readUInt8();

			// Calculate size of this message
			int size;
			// DONE-family tokens have a fixed body of status (2), current command (2) and count
			// (4), which is 8 bytes; every other token here starts with a 2-byte length.
			if (token == DONE || token == DONEINPROC || token == DONEPROC)
				size = 2 + 2 + 4;
			else
				size = reader.readUInt16();

			reader.skipBytes(size);
		}

		/// <summary>
		/// Checks for one pending row without using it up: the token is pushed back after it is
		/// read.
		/// </summary>
		internal bool hasRows()
		{
			// If rows have already been fetched, return true
			if (m_totalRowsFetched != 0)
				return true;

			// No meta data has been received from the server yet
			if (!m_hasMetaInfoToken)
				return false;

			byte token = readToken();
			if (token == NOTOKEN)
				return false;

			reader.unReadByte();
			return (token == ROW);
		}

		protected void processError()
		{
			int size, number;
			byte state;
			byte errorClass;
			String message;
			String procName;
			int lineNumber;
			SQLServerError error;

			// The size is read only to step past it; the fields that follow are read one by one.
			size = reader.readUInt16();

			number = reader.readInt32();

			state = reader.readUInt8();

			errorClass = reader.readUInt8();

			message = reader.readUCS2String16();

			// The server name is read and dropped so the stream stays in step.
			reader.readUCS2String8();			// Read sql server name

			procName = reader.readUCS2String8();	// Read proc name

			lineNumber = reader.readUInt16();

			error = new SQLServerError(number, message, errorClass,
			                           lineNumber, procName);

			if (CommonTrace.EnableTrace > 0)
			{
				SQLServerTrace.writeError(error);
			}


			if (errors == null)
				errors = new SQLServerErrorCollection();

			errors.Add(error);
		}

		protected void processInfo()
		{
			int size, number;
			byte state;
			byte errorClass;
			String message;
			String procName;
			int lineNumber;
			SQLServerError error;

			size = reader.readUInt16();
			number = reader.readInt32();
			state = reader.readUInt8();
			errorClass = reader.readUInt8();
			message = reader.readUCS2String16();
			reader.readUCS2String8();
			procName = reader.readUCS2String8();	// Read proc name
			lineNumber = reader.readUInt16();

			error = new SQLServerError(number, message,
			                           errorClass, lineNumber, procName);
			if (CommonTrace.EnableTrace > 0)
			{
				SQLServerTrace.writeError(error);
			}

			if (warnings == null)
				warnings = new SQLServerErrorCollection();

			warnings.Add(error);
		}

		/// <summary>
		/// Closes SQLServerTDSRequest and clears any remaining data waiting to be streamed in from server.
		/// </summary>
		internal virtual void close()
		{
			if (comm.CancelPendingCommand != null)
			{
				// When cancel command exists, cancel processing will finish reading all
				// cancel results until it receives final response packet.  The network
				// reader will take care of clearing whole TDS stream but the command
				// must be told to stop listening.
				comm.CancelPendingCommand.ClearCancelReply();
			}
			else
			{
				reader.empty();
			}

			// Close all LOB objects
			if (columns != null && columns.tdsColumns != null)
			{
				foreach (SQLServerTDSData e in columns.tdsColumns)
				{
					if (e.m_lob != null)
					{
						e.m_lob.close();
					}
				}
			}

			// Must Release Network stream after cancels are completed
			comm.returnReader(reader);
		}

		/*
		 * internal class utilities
		 */
		internal String getNameForTokenType(byte token)
		{
			switch (token)
			{
				case ALTROW:
					return ("ALTROW");
				case COLINFO:
					return ("COLINFO");
				case DONE:
					return ("DONE");
				case DONEPROC:
					return ("DONEPROC");
				case DONEINPROC:
					return ("DONEINPROC");
				case ENVCHANGE:
					return ("ENVCHANGE");
				case ERROR:
					return ("ERROR");
				case INFO:
					return ("INFO");
				case LOGINACK:
					return ("LOGINACK");
				case OFFSET:
					return ("OFFSET");
				case RETURNVALUE:
					return ("RETURNVALUE");
				case RETURNSTATUS:
					return ("RETURNSTATUS");
				case ROW:
					return ("ROW");
				case TABNAME:
					return ("TABNAME");
				default:
					return ("Unknown token: 0x" + CommonUtility.ByteToHex(token));
			}
		}

		/// <summary>
		/// A DONE token with the attention flag set means a cancel acknowledgement reached a
		/// request that did not expect one.
		/// </summary>
		internal void processDoneToken(int status, int currentCmd, int count)
		{
			// An attention acknowledgement is not expected here
			if ((status & DONE_ATTN) != 0)
			{
				throw new Exception("Unexpected cancel Ack");
			}

			// only process count if there is one
			if ((status & DONE_COUNT) != 0)
			{
				switch (currentCmd)
				{
					// Only insert, delete and update command codes add to the affected-row count;
					// other counts are ignored.
					case 0xC3: // insert
					case 0xC4: // delete
					case 0xC5: // update
						// Only the server use the first non-negative number.  This
						// is to cover stored procedures where multiple DMLs return
						// invalid values which should be ignored.
						if (this.numRowsAffected == -1)
						{
							this.numRowsAffected = count;
						}
						else if (filterTriggerResults)
						{
							// For toplevel triggers, do not add count to rows affected.  This is
							// the only case where we wipe out the count from the server,
							// since the DML statement should be configured to not return a count.
							this.numRowsAffected = count;
						}
						else
						{
							this.numRowsAffected += count;
						}
						break;

					default:
						break;
				}
			}
		}

		/// <summary>
		/// Process an ENVCHANGE token from the response packet.
		/// </summary>
		void processEnvChange()
		{
			String str = null;
			// The token's 2-byte length is skipped; each type case reads its own fields.
			reader.readUInt16();
			int type = reader.readUInt8();
			int newLen;
			byte[] newCollation;

			switch (type)
			{
				case ENVCHANGE_LANG:
					str = reader.readUCS2String8();
					reader.readUCS2String8();
					break;
				case ENVCHANGE_CHARSET:
					str = reader.readUCS2String8();
					reader.readUCS2String8();
					string charsetName = str;
					// Both branches pick code page 1252, so every charset name gives the same
					// encoding.
					if (charsetName == "iso-1")
						m_session.Encoding = Encoding.GetEncoding(1252);
					else
						m_session.Encoding = Encoding.GetEncoding(1252);
					break;
				case ENVCHANGE_PACKETSIZE:
					str = reader.readUCS2String8();
					reader.readUCS2String8();
					// Int32.Parse throws if the server sends a packet size that is not a number.
					comm.ActualPacketSize = Int32.Parse(str);
					break;
				case ENVCHANGE_DATABASE:
					str = reader.readUCS2String8();
					reader.readUCS2String8();
					this.database = str;
					break;
				case ENVCHANGE_SQLCOLLATION:
					// Collation values are length-prefixed byte blobs, not strings. The old value
					// after the new one is skipped.
					newLen = reader.readUInt8();
					newCollation = new byte[newLen];
					reader.readBytes(newCollation, 0, newLen);
					m_session.Collation = newCollation;
					m_session.Encoding = SQLServerTDSData.getEncoding(newCollation);
					newLen = reader.readUInt8();
					reader.skipBytes(newLen);
					break;
				default:
					// just cut off the new value
					str = reader.readUCS2String8();
					reader.readUCS2String8();
					break;
			}
		}

		/// <summary>
		/// Process a row of a result set from the response packet.
		/// </summary>
		void processRow()
		{
			readDataValues(columns.tdsColumns);
		}

		void processColMetaData()
		{
			int numCols = reader.readUInt16();
			// A column count of 65535 means no metadata follows, and the previous column
			// collection stays in use.
			if (numCols != 65535 /*HACK TDS Version 7.0*/)
			{
				columns = new SQLServerColumnCollection(m_session,
				                                        readDataFormats(numCols));
			}
		}

		void processTabName()
		{
			int length = reader.readUInt16();

			if (length == 0)
			{
				return;
			}

			ArrayList list = new ArrayList();
			int cnt = 0;

			// Each entry is a 2-byte character count followed by UCS-2 text. For example, a name
			// of 5 characters uses 2+10 = 12 bytes of the length.
			while (cnt < length)
			{
				int theLen = reader.readUInt16() * 2;
				String name = reader.readUCS2String(theLen);
				list.Add(name);
				cnt += (2 + theLen);
			}

			columns.tdsTables = list;
		}

		void processColInfo()
		{
			int length = reader.readUInt16();

			if (length == 0)
			{
				return;
			}

			// One entry is read per known column, so COLMETADATA must already have arrived. The
			// first byte of each entry is skipped.
			for (int i = 1; i <= columns.tdsColumns.Length; i++)
			{
				reader.readUInt8();
				SQLServerTDSData spotCol = columns.tdsColumns[i - 1];

				int whichTab = reader.readUInt8();
				// Table numbers start at 1; 0 or a number outside the list gives an empty table
				// name.
				if (whichTab != 0 && whichTab <= columns.tdsTables.Count)
				{
					spotCol.m_table = (String) columns.tdsTables[whichTab - 1];
				}
				else
				{
					spotCol.m_table = String.Empty;
				}

				int status = reader.readUInt8();
				spotCol.m_status2 = status;
				if ((status & COLINFO_HIDDEN) != 0)
				{
					spotCol.m_isHidden = true;
				}
				if ((status & COLINFO_KEY) != 0)
				{
					spotCol.m_isKey = true;
				}
				if ((status & COLINFO_DIFFERENT_NAME) != 0)
				{
					// The first name is kept as the label before the base-column name replaces it.
					if (spotCol.m_label == null)
					{
						spotCol.m_label = spotCol.m_name;
					}
					int colNameLen = 2 * reader.readUInt8();
					spotCol.m_name = reader.readUCS2String(colNameLen);
				}
			}
		}

		/// <summary>
		/// Process the value of an output parameter from the response packet.
		/// </summary>
		internal virtual void processReturnValue()
		{
			SQLServerTDSData dataValue = new SQLServerTDSData(m_session);
			// The 2-byte ordinal and the parameter name are dropped; values are matched to
			// parameters by arrival order, not by name.
			reader.readUInt16();

			reader.readUCS2String8();
			reader.readUInt8();

			// Read value's format info
			dataValue.readFormat(reader);

			// Read value
			dataValue.readValue(reader);

			// Read actual return value and put in the right variable
			// The non-null param output is the result
			m_numOutParams++;
			int numActualOutput = 0;
			for (int i = 0, cParams = this.getNumParameters(); i < cParams; i++)
			{
				SQLServerTDSData tdsParam = parameters.tdsParams[i];
				SQLServerParameter pm = parameters[tdsParam.UserParamIndex];

				if (pm.IsOutput || pm.m_tdsReturnMadeOutput)
				{
					numActualOutput++;
					if (numActualOutput == m_numOutParams)
					{
						// convert the TDS format back to the Descriptors Tds Format
						dataValue.tdsToPar(pm);
						return;
					}
				}
			}

			// OK. The user doesn't specify any of the output, we will then
			// check to see if there was any return parameter;
			foreach (SQLServerParameter pm in parameters)
			{
				if (pm.IsReturn)
				{
					// convert the TDS format back to the Descriptors Tds Format
					dataValue.tdsToPar(pm);
					return;
				}
			}
		}

		void processReturnStatus()
		{
			returnStatus = reader.readInt32();

			if (parameters == null)
				return;

			foreach (SQLServerParameter pm in parameters)
			{
				// A return parameter sent as an output takes its value from RETURNVALUE instead,
				// so it is skipped here.
				if (pm.IsReturn && !pm.m_tdsReturnMadeOutput)
				{
					// convert the TDS format back to the Descriptors Tds Format
					pm.Value = returnStatus;
					return;
				}
			}
		}

		internal virtual bool getRow()
		{
			// Non-row tokens are processed along the way. A DONE without a row ends the call and
			// raises any errors or warnings collected so far.
			byte token = readToken();

			// A packet may be sent back from the server like notification of
			// index creation where no ROW or E_DONE is returned (internal_run on a query)
			// The SQLServer driver we don't consider this an error

			while (token != ROW)
			{
				processReplyToken(token);

				// If a DONE token arrives without a data row, return false
				// now.
				if (token == DONE || token == DONEPROC || token == DONEINPROC)
				{
					if (errors != null)
					{
						throw new SQLServerException(errors);
					}
					if (warnings != null)
					{
						SQLServerInfoMessageEventArgs args =
							new SQLServerInfoMessageEventArgs(warnings);
						warnings = null;
						m_session.SendInfoMessageEvent(args);
					}

					return false;
				}
				token = readToken();
			}

			// The next input is a data row, so use TDS Column collection to read it.
			readDataValues(columns.tdsColumns);
			// Copy the newly read data into the TableRow collection.
			columns.tdsToCol();
			m_totalRowsFetched++;
			return true;
		}

		//
		// Utility methods for processing TDS packets.
		//
		SQLServerTDSData[] readDataFormats(int numCols)
		{
			SQLServerTDSData[] colArray = new SQLServerTDSData[numCols];

			for (int i = 0; i < numCols; i++)
			{
				colArray[i] = new SQLServerTDSData(m_session);

				// Read format token
				colArray[i].readFormat(reader);

				// Read column name
				colArray[i].m_name = reader.readUCS2String8();
			}
			return colArray;
		}

		void readDataValues(SQLServerTDSData[] dataArray)
		{
			foreach (SQLServerTDSData tdsData in dataArray)
			{
				// Read data Values
				tdsData.readValue(reader);
			}
		}

		/// <summary>
		/// Tests whether or not the request still has unread input in the reader's buffer.
		/// </summary>
		internal bool Pending
		{
			get
			{
				return reader.Pending;
			}
		}

		/// <summary>
		/// A reader that is still registered here means another request owns the connection; the
		/// current reader may register itself again.
		/// </summary>
		internal void clearReplyChannel()
		{
			if (comm.CancelPendingCommand != null)
			{
				comm.CancelPendingCommand.ClearCancelReply();
			}
			if (comm.CurrentlyRegisteredReader != null && comm.CurrentlyRegisteredReader != reader)
			{
				throw SEM.ConnectionBusy();
			}
			reader.empty();
			comm.CurrentlyRegisteredReader = reader;
		}

		internal void clearCancelReply()
		{
			reader.clearCancelReply();
		}

		internal virtual void formulateRequest()
		{
		}

		internal byte readToken()
		{
			bool timedOutCopy;

			// If a cancel has occurred, command will not be null.
			// Cancel does not block for busy sockets.
			SQLServerCommand command = comm.CancelPendingCommand;
			if (command != null)
			{
				if (command.ThrowCancelException)
				{
					throw SEM.UserCancelOperation();
				}
			}
			// A timed-out read is reported as NOTOKEN, which callers treat as the end of the
			// reply.
			byte token = reader.readByte(out timedOutCopy);
			if (timedOutCopy)
			{
				return NOTOKEN;
			}
			return token;
		}
	}
}
