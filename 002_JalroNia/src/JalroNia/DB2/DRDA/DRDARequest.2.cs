/*
 * Sends a request over a DRDA connection, waits for the reply with a per-call timeout, and walks
 * the reply as a chain of length-prefixed code point objects. processReply reads each 4-byte
 * header and passes the body to processCodePoint. That method discards the body, stores a field,
 * throws a DB2Exception, or parses an SQLCA through processSQLCA, processSQLCAX and
 * processSQLDIAG. SQLCA parsing fills the sqlCode, sqlState and sqlErrMsg fields, row counts,
 * array row statuses and return-value parameters, and raises warnings as connection info-message
 * events. Subclasses supply continueQuery and closeCursor; ensureBytes chains continueQuery,
 * submitRequest and processReply to pull more reply data.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Net.Sockets;
using JalroNia.DB2;
using MiviTra.Utility;

namespace JalroNia.DB2.DRDA
{
  /// <summary> DRDARequest is an abstract class that defines methods for <br>
  /// <br> adding encoding specific override information (split or ccsid422) <br>
  /// <br> sending request <br>
  /// <br> processing reply <br>
  /// <br> continuing open query if necessary <br>
  /// <br> closing open cursor <br>
  /// <br> fetching next row <br>
  /// </summary>
  internal abstract class DRDARequest : DRDAConstants
  {
    //-------------------------member data ---------------------------------------------

    private const string footprint = "$Revision:   1.36  $";

    /// <summary>
    /// Connection-level protocol state consulted during parsing: server encoding, byte order, SQLAM
    /// level, server type and the override reset called before most error and discard cases.
    /// </summary>
    internal DRDACommunication comm;
    internal DB2ConnectionImpl connImpl;

    /// <summary>
    /// Filled from code point 0x1149 when it appears in a reply; read as a 2-byte value.
    /// </summary>
    internal int severityCode;
    internal bool isCursorHeldOpen;
    /// <summary>
    /// Filled from code point 0x1153, reading the whole object body as a string.
    /// </summary>
    internal string serverDiagnostics;
    /// <summary>
    /// Set by processSQLCAX when an execute-statement request gets a non-negative row count. While
    /// it is set, processCodePoint keeps reading after an SQLCA, and processReply clears it at the
    /// end of the reply if the result is still RESULT_ROWS_AFFECTED.
    /// </summary>
    protected bool checkingForAdditionalUpdateCounts;
    protected bool continuingQuery;
    internal bool useOUTOVRlob;
    internal bool alreadySentOUTOVRlob = false;
    //sqlca info 
    internal string sqlErrMsg = null;
    /// <summary>
    /// Reset and refilled by each processSQLCA call. processCodePoint declares a local of the same
    /// name, so assignments there do not touch this field.
    /// </summary>
    internal int sqlCode = 0;
    internal string sqlState = null;
    internal string sqlErrProc = null;
    /// <summary>
    /// Counts the SQLCAs parsed by this request and is incremented at the start of each one.
    /// UpdateMultiRowStatus maps it to parameter-array rows, and processSQLCA compares it with
    /// ArrayBindCount to find the last SQLCA of an array execution.
    /// </summary>
    internal int sqlCASequenceNr = 0;
    /// <summary>
    /// Holds the first per-row error of an array execution so the remaining rows can still be read;
    /// processSQLCA throws it once the final SQLCA has arrived.
    /// </summary>
    internal System.Exception firstException = null;

    //  const
    // needed for processsReply()
    internal const short PROCESS_UNTIL_ROW_OR_UPDATECOUNT = 0;
    internal const short PROCESS_UNTIL_ROW = 1;
    /// <summary>
    /// Of these modes, processCodePoint tests only PROCESS_UNTIL_ROW_OR_UPDATECOUNT, when an SQLCA
    /// arrives; the other values do not change what the base methods here do.
    /// </summary>
    internal const short PROCESS_UNTIL_END = 2;
    internal const short PROCESS_DESC_ONLY = 3;  // only process descriptors, if not already processed (used by execute immediate) 
    internal const short PROCESS_PARAM_INFO = 4;  // used by describeInput to avoid setting Statement Member data

    /// <summary>
    /// Starts as RESULT_TYPE_UNKNOWN. Becomes RESULT_ROWS_AFFECTED when an SQLCA reports a row
    /// count, and RESULT_NO_MORE_RESULTS when the reply runs out or the reader reports no more
    /// data.
    /// </summary>
    protected DRDAResultType m_resultType;
    /// <summary>
    /// Cleared when an SQLCA carries sqlCode 100.
    /// </summary>
    internal bool isCursorOpen;

    // row affected count
    protected int m_numRowsAffected;
    /// <summary>
    /// Exposed through SPReturnValue; the members here only set it to zero, in the constructor.
    /// </summary>
    protected int spRetVal;

    // Mode to use when processing the reply
    internal int processMode;

    // streams to be used for sending requests to and receiving reply from server
    internal DRDAByteOrderedDataReader reader;
    /// <summary>
    /// The writer buffers the outgoing request until send(). The reader holds the received reply
    /// and keeps the read position, byte order, timeout and the byte cache used by ensureBytes.
    /// </summary>
    internal DRDAByteOrderedDataWriter writer;

    // information for continue query   only used for individual request objects that allow continue query
    private DRDAPkgNamCsn m_packageConsistencyToken;

    // is this an cached execution ie no prepareXXXXXR
    internal bool isCachedRequest;
    /// <summary>
    /// Used as the detail text when the server rejects the database as not found, not authorized or
    /// not accessible.
    /// </summary>
    protected string m_database; // database name

    //utility to aid logging
    internal System.Text.StringBuilder sb;
    //-------------------------interface methods ---------------------------------------

    internal virtual DRDAResultType ResultType
    {
      get
      {
        return m_resultType;
      }

    }
    /// <summary>
    /// -1 means no count has been reported yet; processReply sets it to -1 before each parse.
    /// </summary>
    internal virtual int NumRowsAffected
    {
      get
      {
        return m_numRowsAffected;
      }

      set
      {
        m_numRowsAffected = value;
      }

    }
    internal virtual int SPReturnValue
    {
      get
      {
        return spRetVal;
      }

    }
    internal virtual DRDAPkgNamCsn PackageConsistencyToken
    {
      get
      {
        return m_packageConsistencyToken;
      }

      set
      {
        m_packageConsistencyToken = value;
      }

    }
    internal virtual string DataBase
    {
      get
      {
        return m_database;
      }

      set
      {
        m_database = value;
      }

    }

    //-------------------------constructors/finalizer---------------------------------

    internal DRDARequest(DB2ConnectionImpl connImpl, DRDACommunication commObj, DRDAByteOrderedDataReader reader, DRDAByteOrderedDataWriter writer)
    {
      // Starts every request in the default state: no result type, no open cursor, no package
      // token, and the reply mode that stops at the first row or update count.
      comm = commObj;
      m_numRowsAffected = 0;
      PackageConsistencyToken = null;
      m_resultType = DRDAResultType.RESULT_TYPE_UNKNOWN;
      isCursorOpen = false;
      // Copied from the connection's HoldCursor when the request is built, so later changes to
      // that setting do not reach this request.
      isCursorHeldOpen = connImpl.HoldCursor;

      processMode = PROCESS_UNTIL_ROW_OR_UPDATECOUNT;
      this.reader = reader;
      this.writer = writer;
      isCachedRequest = false;

      sb = new System.Text.StringBuilder();
      this.connImpl = connImpl;

      checkingForAdditionalUpdateCounts = false;
      continuingQuery = false;
      useOUTOVRlob = false;
      spRetVal = 0;

      sqlCASequenceNr = 0;
      firstException = null;
    }

    //-------------------------helpers-------------------------------------------------

    internal void ensureBytes(int length)
    {
      // Makes at least length bytes readable, fetching another reply from the server if the
      // buffered data is too short. Example: length 10 with 4 bytes left caches those 4 bytes,
      // runs continueQuery, submitRequest(-1) and processReply, then adds the missing 6 bytes to
      // the cache and switches the reader to read from that cache.
      try
      {
        long available = reader.RemainingBytes;
        if (available < length)
        {
          // With no bytes left there is nothing to join, so the new reply is read straight from
          // the stream with no cache.
          if (available != 0)
            reader.cacheRemainingBytes();
          continueQuery();
          submitRequest(-1);
          processReply();
          if (available != 0)
          {
            reader.addBytesToCache((int)(length - available));
            reader.ReadFromByteArray = true;
          }
        }
        else
        {
          // Enough bytes are already buffered, so reads come from the stream, not the cache.
          reader.ReadFromByteArray  = false;
        }
      }
      catch (UtilException e)
      {
        // Running out of reply data ends the result set instead of failing; every other reader
        // error is rethrown.
        if (e.Reason != UtilExceptionReason.NO_MORE_DATA_TO_READ)
          throw e;
        m_resultType = DRDAResultType.RESULT_NO_MORE_RESULTS;
      }
    }

    //-------------------------DRDAObject methods --------------------------------------

    /// <summary> sends the request to the DRDA server with the encoding specific override info</summary>
    internal virtual bool submitRequest(int timeout)
    {
      // Returns true once a reply has been received. It returns false after a successful
      // reconnect, with RedoCommand set on the connection so the caller sends the command again.
      // The login check compares the exact type, so subclasses of DRDALoginRequest do not count as
      // logins.
      int defaultTimeout = 0;
      bool loginRequested = false;

      // record if this request is a login request
      if (GetType() == typeof(DRDALoginRequest)) loginRequested = true;
    
      // send
      try
      {
        // Clears leftover reply bytes so that the following receive sees only this request's
        // reply.
        reader.empty();
        writer.send();
      }
      catch (IOException e)
      {
        // Only socket-level send failures try a reconnect; any other I/O failure becomes
        // UNEXPECTED_PROVIDER_ERROR.
        if (e.InnerException is SocketException)
        {
          if (connImpl.reconnect())
          {
            connImpl.RedoCommand = true;
            return false;
          }
          throw DB2Exception.createSQLCommunicationException(connImpl, "send", e);
        }
        else
        {
          throw DB2Exception.create(DB2ExceptionReason.UNEXPECTED_PROVIDER_ERROR);
        }
      }
      // receive
      try
      {
        // A negative timeout selects 90, so ensureBytes' call with -1 waits 90.
        if (timeout < 0) timeout = 90;
        // Reset timeout if different
        defaultTimeout = reader.TimeOutValue;
        // The reader timeout is only changed when it differs, and the finally block puts the
        // previous value back under the same condition.
        if (defaultTimeout != timeout) reader.TimeOutValue = timeout;
        reader.receive();
        // After a successful receive, the connection is barred from reconnecting.
        connImpl.allowReconnect = false;
      }
      catch (IOException e)
      {
        if (e.InnerException is SocketException)
        {
          SocketException socketEx = (SocketException)e.InnerException;
          int code = socketEx.ErrorCode;
          // code == 10060 = WSAETIMEDOUT
          // If a known timeout happened -> cancel query
          if (code == 10060)
          {
            // If login pass it through
            if (loginRequested) throw DB2Exception.create(DB2ExceptionReason.RECEIVE_TIMEOUT);

            // reset the timeout to wait for an answer from the agent
            // and wait for response
            reader.TimeOutValue = 0;
            // A non-login timeout switches to an unlimited wait, asks the connection to cancel,
            // and reads the server's answer to that cancel before reporting RECEIVE_TIMEOUT.
            connImpl.doCancel();
            reader.receive();

            // The cancel was completed so now throw the timeout exception
            throw DB2Exception.create(DB2ExceptionReason.RECEIVE_TIMEOUT);
          }
          // didn't time out
          throw DB2Exception.createSQLCommunicationException(connImpl, "receive", e);
        }
        else throw;
      }
      catch (DB2Exception e)
      {
        // Try redoing the request in case of a communication error
        if (e.Number == -30081 && connImpl.reconnect())
        {
          // SQLCODE -30081 counts as a communication failure; if reconnecting succeeds, the
          // command is flagged for a redo instead of failing.
          connImpl.RedoCommand = true;
          return false;
        }
        throw;
      }
      catch (UtilException)
      {
        // Reader-level errors during receive are reported as UNEXPECTED_PROVIDER_ERROR.
        throw DB2Exception.create(DB2ExceptionReason.UNEXPECTED_PROVIDER_ERROR);
      }
      finally
      {
        // reset the default read timeout
        if (defaultTimeout != timeout) reader.TimeOutValue = defaultTimeout;
      }
      return true;
    }

    /// <summary> sends the request to the DRDA server with the encoding specific override info</summary>
    internal virtual void submitTimedRequest(int timeout)
    {
      // Sends and receives with the given timeout as is, with no replacement for negative values.
      // Any failure is swallowed after discarding whatever the writer still holds, so the caller
      // gets no signal that the exchange failed.
      int defaultTimeout = 0;
      try
      {
        //empty the receive cache before sending the data
        reader.empty();

        //reset the timeout
        defaultTimeout = reader.TimeOutValue;

        reader.TimeOutValue = timeout;

        //send the data
        writer.send();

        //receive reply
        reader.receive();
      }
      catch (Exception)
      {
        //ignore exception
        try
        {
          // A NO_MORE_DATA_TO_READ error from emptying the writer is ignored; any other reason is
          // rethrown.
          writer.empty();
        }
        catch (UtilException ex)
        {
          if (ex.Reason != UtilExceptionReason.NO_MORE_DATA_TO_READ)
            throw ex;
        }
      }
      finally
      {
        // reset the default read timeout
        if (defaultTimeout != timeout) reader.TimeOutValue = defaultTimeout;
      }
    }

    /// <summary> continues to fetch more rows and completes the result set</summary>
    internal virtual void continueQuery()
    {
    }

    /// <summary> closes the cursor</summary>
    internal virtual void closeCursor()
    {
    }

    // Process reply data based on current mode
    // mode = PROCESS_UNTIL_ROW_OR_UPDATECOUNT processes until either a row of data is read or update count is processed
    // mode = PROCESS_UNTIL_ROW processes until a row of data is read; if call does not return data update counts * update status
    // mode = PROCESS_UNTIL_END processes until all data is read
    internal virtual void processReply()
    {
      bool processMore = true;

      try
      {
        // read the reply to get the descriptors and the first row
        m_numRowsAffected = -1;
        // The row count was just reset to -1 so that processCodePoint can tell whether an SQLCA in
        // this reply reported a count.
        while (processMore)
        {
          // Headers are read big-endian on every pass, whatever byte order the previous object's
          // parsing used.
          reader.interpretAsBigEndian = true;
          // A header needs more than 4 bytes left; with 4 or fewer the reply counts as exhausted.
          if (reader.RemainingBytes > 4)
          {
            short length = reader.readInt16();
            short codePoint = reader.readInt16();
            // The length includes the 4-byte header, so a header length of 10 leaves 6 body bytes
            // for processCodePoint.
            length -= 4;
            processMore = processCodePoint(length, codePoint);
          }
          else
          {
            processMore = false;
            // If the reply ends while extra update counts are being checked and a count was found,
            // RESULT_ROWS_AFFECTED is kept and only the flag is cleared; otherwise no more results
            // remain.
            if (checkingForAdditionalUpdateCounts && m_resultType == DRDAResultType.RESULT_ROWS_AFFECTED)
              checkingForAdditionalUpdateCounts = false;
            else
              m_resultType = DRDAResultType.RESULT_NO_MORE_RESULTS;
          }
        }
      }
      catch (UtilException e)
      {
        // Character-conversion table errors become DB2Exceptions with the same message; other
        // reader errors pass through unchanged.
        switch (e.Reason)
        {
          case UtilExceptionReason.TRANSLITERATION_TABLE_NOT_FOUND:
          case UtilExceptionReason.ICU_TRANSLITERATION_TABLE_FORMAT_ERROR:
          case UtilExceptionReason.ICU_MAPTYPE_NOT_SUPPORTED:
          case UtilExceptionReason.TRANSLITERATION_DATA_FORMAT_ERROR:
            throw DB2Exception.create(e.Message);

          default:
            throw e;
        }
      }
      finally
      {
      }
    }

    internal virtual bool processCodePoint(short length, short codePoint)
    {
      // Handles one reply object whose body is length bytes long. The return value tells
      // processReply whether to keep looping, and many cases end by throwing instead.
      // transactionState and the local sqlCode are filled only by the 0x2225 case.
      string transactionState = null;
      int sqlCode = 0;
      string exception = null;

      try
      {
        switch (codePoint)
        {
          // This code point consumes no bytes.
          case 0x1248:
            break;

          case 0x1904:
            // A non-zero 4-byte value becomes an XA_EXCEPTION whose detail is the value in
            // decimal.
            int svcErrno = reader.readInt32();
            if (svcErrno != 0)
            {
              exception = svcErrno.ToString();
              throw DB2Exception.create(DB2ExceptionReason.XA_EXCEPTION, exception);
            }
            break;

          case 0x2213:
            // These cases reset the connection's overrides and skip the object body; some then
            // carry on and others throw a specific reason.
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            break;

          case 0x220D:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            throw DB2Exception.create(DB2ExceptionReason.ABNORMAL_EUOW);

          case 0x1149:
            // SEVERITY : short
            severityCode = reader.readInt16();
            break;

          case 0x1153:
            serverDiagnostics = reader.readString(length);
            break;

          case 0x2110:
            reader.readAndDiscardBytes(length);
            break;

          case 0x1232:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            throw DB2Exception.create(DB2ExceptionReason.PERMANENT_AGENT_ERROR);

          case 0x121C:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            throw DB2Exception.create(DB2ExceptionReason.NOT_AUTH_TO_COMMAND);

          case 0x1254:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            throw DB2Exception.create(DB2ExceptionReason.COMMAND_CHECK_ERROR);

          case 0x1250:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            throw DB2Exception.create(DB2ExceptionReason.COMMAND_NOT_SUPPORTED);

          case 0x1218:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            throw DB2Exception.create(DB2ExceptionReason.MANAGER_DEPENDENCY_ERROR);

          case 0x1210:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            throw DB2Exception.create(DB2ExceptionReason.MANAGER_LEVEL_CONFLICT);

          case 0x1245:
            comm.ResetOverrides();
            // Walks the nested objects inside the body up to dataPos. A nested 0x113F yields its
            // one byte as two hex digits (5 gives "0x05"); if none is found the detail stays
            // "0x00". continue inside do/while jumps to the loop condition, so scanning resumes
            // with the next nested header.
            int dataPos = reader.CurrentReadPosition + length;
            exception = "0x00";
            int CP;
            do
            {
              short ll = reader.readInt16();
              short cp = reader.readInt16();
              ll -= 4;
              CP = (cp);
              if (CP == 0x113F)
              {
                exception = "0x" + reader.readInt8().ToString("X2");
                continue;
              }
              reader.readAndDiscardBytes(ll);
            }
            while (reader.CurrentReadPosition < dataPos && reader.CurrentReadPosition != 0);
            throw DB2Exception.create(DB2ExceptionReason.PROTOCOL_ERROR, exception);

          case 0x1251:
            comm.ResetOverrides();
            // Same nested scan: a 0x000C item holds a 2-byte code point, which is turned into its
            // short name for the PARAMETER_NOT_SUPPORTED detail.
            dataPos = reader.CurrentReadPosition + length;
            exception = "";
            do
            {
              short ll = reader.readInt16();
              short cp = reader.readInt16();
              ll -= 4;
              CP = (cp);
              if (CP == 0x000C)
              {
                exception = DRDAUtil.GetCodePointShortName(reader.readInt16());
                continue;
              }
              reader.readAndDiscardBytes(ll);
            }
            while (reader.CurrentReadPosition < dataPos && reader.CurrentReadPosition != 0);
            throw DB2Exception.create(DB2ExceptionReason.PARAMETER_NOT_SUPPORTED, exception);

          case 0x1233:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            throw DB2Exception.create(DB2ExceptionReason.RESOURCE_LIMITS_REACHED);

          case 0x124C:
            // attempt to tell the client the code point in error
            comm.ResetOverrides();
            // Gathers two nested items: 0x114A gives a one-byte reason mapped to a message, and
            // 0x000C gives the code point at fault. Reason values 28, 0 and anything above 29 map
            // to NO_DETAILED_INFORMATION.
            dataPos = reader.CurrentReadPosition + length;
            exception = "";
            short eCCC = 0;
            do
            {
              short ll = reader.readInt16();
              short cp = reader.readInt16();
              ll -= 4;
              CP = cp;
              switch (CP)
              {
              case 0x1149:
                reader.readAndDiscardBytes(ll);
                break;
              case 0x114A:
                // Only one byte of this nested object is read.
                int syntaxErr = reader.readInt8();
                CP = syntaxErr;
                switch (CP)
                {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.DSS_HEADER_INCORRECT);
                  break;

                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.OBJECT_LENGTH_INCORRECT);
                  break;

                case 12:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.LOB_EXTENT_LENGTH_INCORRECT);
                  break;

                case 13:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.OBJECT_CPINDEX_NOT_SUPPORTED);
                  break;

                case 14:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.REQUIRED_OBJECT_NOT_FOUND);
                  break;

                case 15:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.TOO_MANY_COMMAND_OBJECTS);
                  break;

                case 16:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.MUTUALLY_EXCLUSIVE_OBJECTS);
                  break;

                case 17:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.TOO_FEW_COMMAND_OBJECTS);
                  break;

                case 18:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.DUPLICATE_OBJECT_PRESENT);
                  break;

                case 19:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.INVALID_REQUEST_CORRELATOR);
                  break;

                case 20:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.REQUIRED_VALUE_NOT_FOUND);
                  break;

                case 21:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.RESERVED_VALUE_SET);
                  break;

                case 22:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.DSS_CONTINUATION_ERROR);
                  break;

                case 23:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.OBJECTS_NOT_IN_ORDER);
                  break;

                case 24:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.DSS_CHAIN_NOT_CORRECT);
                  break;

                case 25:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.DIFFERENT_REQUEST_CORRELATORS);
                  break;

                case 26:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.ERROR_CONTINUATION_NOT_ALLOWED);
                  break;

                case 27:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.MUTUALLY_EXCLUSIVE_PARAMS);
                  break;

                case 29:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.NOT_A_VALID_COMMAND);
                  break;

                default:
                  exception = DB2Exception.getReasonMessage(DB2ExceptionReason.NO_DETAILED_INFORMATION);
                  break;
                }
                break;
              case 0x000C:
                eCCC = reader.readInt16();
                break;
              default:
                reader.readAndDiscardBytes(ll);
                break;
              }
            }

            while (reader.CurrentReadPosition < dataPos && reader.CurrentReadPosition != 0);

            // With a code point found, it is appended as four hex digits, so 0x1234 adds
            // "(codepoint 0x1234)"; otherwise only the reason message is used.
            if (eCCC != 0)
              throw DB2Exception.create(DB2ExceptionReason.DATA_STREAM_SYNTAX_ERROR, exception + "(codepoint 0x" + eCCC.ToString("X4") + ")");
            else
              throw DB2Exception.create(DB2ExceptionReason.DATA_STREAM_SYNTAX_ERROR, exception);

          case 0x125F:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);

            throw DB2Exception.create(DB2ExceptionReason.TARGET_NOT_SUPPORTED);

          case 0x1252:
            comm.ResetOverrides();
            // Same nested scan as 0x1251, but the error raised is PARAMETER_VALUE_NOT_SUPPORTED.
            dataPos = reader.CurrentReadPosition + length;
            exception = "";
            do
            {
              short ll = reader.readInt16();
              short cp = reader.readInt16();
              ll -= 4;
              CP = (cp);
              if (CP == 0x000C)
              {
                exception = DRDAUtil.GetCodePointShortName(reader.readInt16());
                continue;
              }
              reader.readAndDiscardBytes(ll);
            }
            while (reader.CurrentReadPosition < dataPos && reader.CurrentReadPosition != 0);

            throw DB2Exception.create(DB2ExceptionReason.PARAMETER_VALUE_NOT_SUPPORTED, exception);

          case 0x2211:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);

            // The database name from the DataBase property is the exception detail.
            throw DB2Exception.create(DB2ExceptionReason.DATABASE_NOT_FOUND, DataBase);

          case 0x2203:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);

            throw DB2Exception.create(DB2ExceptionReason.DATABASE_AUTH_FAILED, DataBase);

          case 0x2204:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);

            throw DB2Exception.create(DB2ExceptionReason.DATABASE_ACCESS_FAILED, DataBase);

          case 0x221A:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            break;

          case 0x1253:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            throw DB2Exception.create(DB2ExceptionReason.OBJECT_NOT_SUPPORTED);

          case 0x220E:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            throw DB2Exception.create(DB2ExceptionReason.DATA_DESCRIPTOR_MISMATCH);

          case 0x220A:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            throw DB2Exception.create(DB2ExceptionReason.INVALID_DATA_DESCRIPTOR);

          // These five code points are skipped without resetting overrides.
          case 0x1144:
          case 0x2112:
          case 0x2113:
          case 0x2150:
          case 0x215F:
            reader.readAndDiscardBytes(length);
            break;

          case 0x2218:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            break;

          case 0x124B:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            break;

          case 0x221D:
            comm.ResetOverrides();
            reader.readAndDiscardBytes(length);
            throw DB2Exception.create(DB2ExceptionReason.COMMAND_VIOLATION);

          case 0x2225:
            comm.ResetOverrides();
            // Scans for a nested 0x2143 byte: 1 selects the commit SQLSTATE and SQLCODE, any other
            // value selects rollback. With no such item, the exception gets code 0 and a null
            // state.
            dataPos = reader.CurrentReadPosition + length;
            do
            {
              short ll = reader.readInt16();
              short cp = reader.readInt16();
              ll -= 4;
              CP = (cp);
              if (CP == 0x2143)
              {
                int commitState = reader.readInt8();
                if (commitState == 1)
                {
                  transactionState = DYN_COMMIT_SQLSTATE;
                  sqlCode = DRDAConstants.DYN_COMMIT_SQLCODE;
                }
                else
                {
                  transactionState = DYN_RLLBAK_SQLSTATE;
                  sqlCode = DRDAConstants.DYN_RLLBAK_SQLCODE;
                }
                continue;
              }
              reader.readAndDiscardBytes(ll);
            }
            while (reader.CurrentReadPosition < dataPos && reader.CurrentReadPosition != 0);
            throw DB2Exception.create(DB2ExceptionReason.CMMRQS_RETURNED_SQLCODE, sqlCode.ToString(), transactionState);

          case 0x2408:
            processSQLCA();
            // In the default mode, an SQLCA that reported a count makes the result
            // RESULT_ROWS_AFFECTED and stops the reply loop, unless more update counts are being
            // checked. In the other modes parsing continues.
            if (processMode == PROCESS_UNTIL_ROW_OR_UPDATECOUNT && NumRowsAffected != -1)
            {
              m_resultType = DRDAResultType.RESULT_ROWS_AFFECTED;
              if (checkingForAdditionalUpdateCounts)
                return true;
              return false;
            }
            return true;

          default:
            // An unknown code point has its body skipped before UNHANDLED_CODEPOINT is thrown,
            // naming the code point by its short name.
            reader.readAndDiscardBytes(length);
            string cpShortName = DRDAUtil.GetCodePointShortName(codePoint);
            throw DB2Exception.create(DB2ExceptionReason.UNHANDLED_CODEPOINT, cpShortName);
        }
      }
      catch (UtilException e)
      {
        throw e;
      }
      return true;
    }

    // Discard all the data sent as reply for the request.
    public virtual void discardReplyBytes()
    {
      // Reader errors while emptying are ignored, so the method ends quietly even when no data
      // remains.
      try
      {
        reader.empty();
      }
      catch (UtilException)
      {
      }
    }

    internal void processSQLCARD()
    {
      // Parses an SQLCA in the server's byte order, then restores the reader's previous setting.
      bool saveInterpretAsBigEndian = reader.interpretAsBigEndian;
      reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
      processSQLCA();
      reader.interpretAsBigEndian = saveInterpretAsBigEndian;
    }

    internal bool UpdateMultiRowStatus(bool success)
    {
      // Records a row outcome only for an exact DRDAExecuteStatementRequest with a parameter
      // array. SQLCA sequence numbers 2 through parmArraySize+1 map to rows 0 onward: with
      // parmArraySize 3, SQLCAs 2, 3 and 4 update rows 0, 1 and 2, while 1 and 5 update nothing
      // and return false.
      bool returnVal = false;
      if (GetType() == typeof(DRDAExecuteStatementRequest))
      {
        DRDAExecuteStatementRequest execRequestObj = (DRDAExecuteStatementRequest)this;
        if (execRequestObj.parmArraySize > 0)
        {
          if (execRequestObj.sqlCASequenceNr > 1 && execRequestObj.sqlCASequenceNr < (execRequestObj.parmArraySize+2))
          {
            // update rowStatus
            execRequestObj.cmdImpl.SetRowStatus(execRequestObj.sqlCASequenceNr - 2, success);
            returnVal = true;
          }
        }
      }
      return returnVal;
    }

    public void processSQLCA()
    {
      // Per-SQLCA fields are cleared and the sequence number advanced before any byte is read, so
      // even an empty SQLCA counts toward the row mapping.
      sqlErrMsg = null;
      sqlCode = 0;
      sqlState = null;
      sqlErrProc = null;
      sqlCASequenceNr++;

      // A leading byte of 255 takes the short branch that reads nothing more.
      if (reader.readUInt8() != 255)
      {
        bool saveInterpretAsBigEndian = reader.interpretAsBigEndian;
        reader.interpretAsBigEndian = comm.ServerUsesBigEndian;
        // Only the 4-byte SQLCODE uses the server's byte order. The 5-character SQLSTATE and
        // 8-character procedure name are decoded with the server encoding.
        sqlCode = reader.readInt32();
        reader.interpretAsBigEndian = saveInterpretAsBigEndian;
        sqlState = reader.readEncodedString(5, comm.ServerEncoding);
        sqlErrProc = reader.readEncodedString(8, comm.ServerEncoding);

        processSQLCAX();

        // At SQLAM level 7 and above, a diagnostics group follows the SQLCAX and has to be read
        // too.
        if (comm.SQLAMLevel >= 7)
          processSQLDIAG();
        
        if (sqlCode > 0)
        {
          // SQLCODE 100 closes the cursor and marks the row as a success. Any other positive code
          // raises an info-message warning, writes a trace entry and also counts as success.
          if (sqlCode == 100)
          {
            isCursorOpen = false;
            UpdateMultiRowStatus(true);
          }
          else
          {
            string warningTextStr = DB2Exception.getSQLMessage(connImpl, sqlCode, sqlState, sqlErrMsg);
            fireWarning(warningTextStr, sqlCode, sqlState);
            DB2Trace.writeError(warningTextStr);
            UpdateMultiRowStatus(true);
          }

        }
        else if (sqlCode < 0)
        {
          System.Exception exception = null;

          switch (sqlCode)
          {

            // SQLCODE -805 AND SQLSTATE 51002 : DB2 indicates that the plan for SQL could not be found 
            // -> generate default packages
            case -805:

              // tokenize error message (atm no other way to obtain collection, completename and version)
              char[] delimiter = new char[] { '.', 'ÿ' };
              // The message tokens are split on '.' and 'ÿ'. On MVS the collection and package sit
              // at token indexes 1 and 2, on other servers at 0 and 1.
              string[] errTokens = sqlErrMsg.Split(delimiter);

              bool result = false;

                switch (comm.ServerType)
                {
                case DRDAPlatform.MVS:
                  // A match needs the collection to equal the connection's CollectionId and the
                  // package token to start with PACK_PREFIX, with PACK_VERSION starting one
                  // character after the prefix. A mismatch, or too few tokens, ends the parse with
                  // an exception.
                  if ((errTokens[1].Trim() == connImpl.CollectionId) && (errTokens[2].StartsWith(PACK_PREFIX) && (errTokens[2].Substring(PACK_PREFIX.Length+1,PACK_VERSION.Length) == PACK_VERSION)))
                  result = true;
                  break;
                default:
                  if ((errTokens[0].Trim() == connImpl.CollectionId) && (errTokens[1].StartsWith(PACK_PREFIX) && (errTokens[1].Substring(PACK_PREFIX.Length+1,PACK_VERSION.Length) == PACK_VERSION)))
                  result = true;
                  
                  break;
              }

              // Change method for generating packages
              if (result)
              {
                // On a match, the packages are created and the command is flagged for a redo; no
                // exception is thrown for this SQLCA.
                connImpl.createAllPackages();
                connImpl.RedoCommand = true;
                break;
              }
                
                throw DB2Exception.createSQLException(connImpl, sqlCode, sqlState, sqlErrMsg);

            default:
              // Inside a parameter array, the error is stored as firstException (the first one
              // only) and parsing continues; outside an array it is thrown at once.
              exception = DB2Exception.createSQLException(connImpl, sqlCode, sqlState, sqlErrMsg);

              if (UpdateMultiRowStatus(false))
              {
                if (firstException == null)
                  firstException = exception;
                  }
                else
                {
                throw exception;
                }

              break;
          }
        }
        else
        {
          // A zero SQLCODE still raises a warning when the first two SQLSTATE characters equal
          // DEFAULT_VERNAME_PROP.
          if (String.Compare(sqlState.Substring(0,2),DEFAULT_VERNAME_PROP) == 0)
          {
            string warningTextStr = DB2Exception.getSQLMessage(connImpl, sqlCode, sqlState, sqlErrMsg);
            fireWarning(warningTextStr, sqlCode, sqlState);
            DB2Trace.writeError(warningTextStr);
          }
          UpdateMultiRowStatus(true);
        }
      }
      else
      {
        // An empty SQLCA counts as a row success and sets any return-value parameter to zero in
        // its DbType, with "0" for strings.
        UpdateMultiRowStatus(true);
        if (GetType() == typeof(DRDAExecuteStatementRequest))
        {
          DRDAExecuteStatementRequest executeRequestObj = (DRDAExecuteStatementRequest)this;
          if (executeRequestObj.cmdImpl != null)
          {
            // A negative index means the command has no return-value parameter.
            int indexOfRetVal = executeRequestObj.cmdImpl.Parameters.IndexOfRetVal();
            if (indexOfRetVal >= 0)
            {
              switch (executeRequestObj.cmdImpl.Parameters[indexOfRetVal].DbType)
              {
                case DbType.Int32:
                  executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = 0;
                  break;
                case DbType.Int64:
                  executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = (Int64)0;
                  break;
                case DbType.Int16:
                  executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = (Int16)0;
                  break;
                case DbType.SByte:
                  executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = (sbyte)0;
                  break;
                case DbType.Decimal:
                  executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = new decimal(0);
                  break;
                case DbType.Double:
                  executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = (Double)0;
                  break;
                case DbType.String:
                case DbType.StringFixedLength:
                  executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = "0";
                  break;
                default:
                  executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = 0;
                  break;
              }
            }
          }
        }
      }

      if (GetType() == typeof(DRDAExecuteStatementRequest))
      {
        DRDAExecuteStatementRequest executeRequestObj = (DRDAExecuteStatementRequest)this;
        if (executeRequestObj.cmdImpl != null &&  executeRequestObj.cmdImpl.ArrayBindCount > 0)
        {
          if (executeRequestObj.firstException != null)
          {
            // The stored array error is thrown only at SQLCA number ArrayBindCount+1: with
            // ArrayBindCount 3, the fourth SQLCA throws it.
            if ((executeRequestObj.cmdImpl.ArrayBindCount + 1) == executeRequestObj.sqlCASequenceNr)
            {
              throw executeRequestObj.firstException;
            }
          }
        }
      }
    }

    public void processSQLDIAG()
    {
      // Only the empty form, a leading 255 byte, is accepted; any other byte throws a plain
      // Exception.
      if (reader.readUInt8() != 255) throw new System.Exception("A SQLDIAGGRP was sent, but cannot be processed!");
    }

    public void processSQLCAX()
    {
      String sqlErrorStr = null;
      // With a leading 255 byte nothing more is read, and sqlErrMsg stays null as processSQLCA
      // left it.
      if (reader.readUInt8() != 255)
      {
        bool saveInterpretAsBigEndian = reader.interpretAsBigEndian;
        // Numeric fields use the server's byte order, and the previous order is restored after the
        // message tokens.
        reader.interpretAsBigEndian = comm.ServerUsesBigEndian;

        if (comm.SQLAMLevel < 7)
          reader.readAndDiscardBytes(18); // 18 if server does not support release 7.4 or later. else 22

        // Six 4-byte values in a row. For execute-statement requests, ERD2 becomes the
        // rows-affected count and ERD0 the stored procedure return code.
        int ERD0 = reader.readInt32(); //SQLERRD(1)
        int ERD1 = reader.readInt32(); //SQLERRD(2)
        int ERD2 = reader.readInt32(); //SQLERRD(3)
        int ERD3 = reader.readInt32(); //SQLERRD(4)
        int ERD4 = reader.readInt32(); //SQLERRD(5)
        int ERD5 = reader.readInt32(); //SQLERRD(6)


        int W0 = reader.readInt8();
        int W1 = reader.readInt8();
        int W2 = reader.readInt8();
        int W3 = reader.readInt8();
        int W4 = reader.readInt8();
        int W5 = reader.readInt8();
        int W6 = reader.readInt8();
        int W7 = reader.readInt8();
        int W8 = reader.readInt8();
        int W9 = reader.readInt8();
        int WA = reader.readInt8();

        if (GetType() == typeof(DRDAExecuteStatementRequest))
        {
          DRDAExecuteStatementRequest executeRequestObj = (DRDAExecuteStatementRequest)this;
          if (executeRequestObj.cmdImpl != null)
          {
            // update number of rows processed
            if ((executeRequestObj.cmdImpl.IsProcedure == false) && (ERD2 >= 0))
            {
              executeRequestObj.m_numRowsAffected = ERD2;
              executeRequestObj.m_resultType = DRDAResultType.RESULT_ROWS_AFFECTED;
              executeRequestObj.checkingForAdditionalUpdateCounts = true;
            }

            if (executeRequestObj.cmdImpl.IsProcedure == true)
            {
              if (executeRequestObj.cmdImpl.Parameters != null)
              {
                int indexOfRetVal = executeRequestObj.cmdImpl.Parameters.IndexOfRetVal();
                if (indexOfRetVal >= 0)
                {
                  // With EnableStoredProcRC, ERD0 is converted to the parameter's DbType;
                  // otherwise the value is 0. Convert.ToInt16 and Convert.ToSByte throw
                  // OverflowException when ERD0 is out of range, for example 300 for an SByte
                  // parameter.
                  if (comm.EnableStoredProcRC == true)
                  {
                    switch (executeRequestObj.cmdImpl.Parameters[indexOfRetVal].DbType)
                    {
                      case DbType.Int32:
                        executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = ERD0;
                        break;
                      case DbType.Int64:
                        executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = (Int64)ERD0;
                        break;
                      case DbType.Int16:
                        executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = Convert.ToInt16(ERD0);
                        break;
                      case DbType.SByte:
                        executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = Convert.ToSByte(ERD0);
                        break;
                      case DbType.Decimal:
                        executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = Convert.ToDecimal(ERD0);
                        break;
                      case DbType.Double:
                        executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = Convert.ToDouble(ERD0);
                        break;
                      case DbType.String:
                      case DbType.StringFixedLength:
                        executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = Convert.ToString(ERD0);
                        break;
                      default:
                        executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = 0;
                        break;
                    }
                  }
                  else
                  {
                    executeRequestObj.cmdImpl.Parameters[indexOfRetVal].Value = 0;
                  }
                }
              }
            }
          }
        }

        if (comm.SQLAMLevel >= 7)
        {
          // At level 7 and above this length-prefixed string comes first, so it must be read for
          // the token string below to line up.
          String sqlStatementElementNameStr = reader.readEncodedStringWithLen16(comm.ServerEncoding);
        }

        // The error tokens become sqlErrMsg, which processSQLCA uses for the -805 package check
        // and for building exceptions and warnings.
        sqlErrorStr = reader.readEncodedMutExTokenStringWithLen16(null);
        sqlErrMsg = sqlErrorStr;
        reader.interpretAsBigEndian = saveInterpretAsBigEndian;
      }
    }

    internal void fireWarning(string warningText)
    {
      // Raises a single warning on the connection's info-message event with number 0 and SQLSTATE
      // 01000.
      DB2Error dB2Error = new DB2Error();
      DB2ErrorCollection dB2ErrorCollection = new DB2ErrorCollection();
      dB2Error.m_message = warningText;
      dB2Error.m_number = 0;
      dB2Error.m_errorPosition = 0;
      dB2Error.m_sqlstate = "01000";
      // warning
      dB2ErrorCollection.Add(dB2Error);
      DB2InfoMessageEventArgs dB2InfoMessageEventArgs = new DB2InfoMessageEventArgs(dB2ErrorCollection);
      connImpl.sendInfoMessageEvent(dB2InfoMessageEventArgs);
    }

    internal void fireWarning(string warningText, int sqlcode)
    {
      // Same as the one-argument form, except that the error number is the given SQLCODE.
      DB2Error dB2Error = new DB2Error();
      DB2ErrorCollection dB2ErrorCollection = new DB2ErrorCollection();
      dB2Error.m_message = warningText;
      dB2Error.m_number = sqlcode;
      dB2Error.m_errorPosition = 0;
      dB2Error.m_sqlstate = "01000";
      // warning
      dB2ErrorCollection.Add(dB2Error);
      DB2InfoMessageEventArgs dB2InfoMessageEventArgs = new DB2InfoMessageEventArgs(dB2ErrorCollection);
      connImpl.sendInfoMessageEvent(dB2InfoMessageEventArgs);
    }

    internal void fireWarning(string warningText, int sqlcode, string sqlstate)
    {
      // Takes the SQLSTATE from the caller; processSQLCA uses this form for positive and zero-code
      // warnings.
      DB2Error dB2Error = new DB2Error();
      DB2ErrorCollection dB2ErrorCollection = new DB2ErrorCollection();
      dB2Error.m_message = warningText;
      dB2Error.m_number = sqlcode;
      dB2Error.m_errorPosition = 0;
      dB2Error.m_sqlstate = sqlstate;
      // warning
      dB2ErrorCollection.Add(dB2Error);
      DB2InfoMessageEventArgs dB2InfoMessageEventArgs = new DB2InfoMessageEventArgs(dB2ErrorCollection);
      connImpl.sendInfoMessageEvent(dB2InfoMessageEventArgs);
    }


  }
}
