using System;
using System.Collections;
using System.Text;
using System.Data;
using System.EnterpriseServices;
using JalroNia.Oracle.Wire;
using JalroNia.Oracle.TNS;
using JalroNia.MiviTra.Common;


namespace JalroNia.Oracle
{
  // Work Arounds IDs
  //   not an enumeration because it's API
  internal class OracleConnectionImpl : CommonConnectionImpl
  {
    // WA_ALWAYS_BIND_LOBS_AS_LOBS:
    //   Method: TTIFUN_REPARSE
    //   Server Versions: Unknown
    //   Drivers: ADO.NET
    //   Problem Statement: Oracle will bind a null string parameter to a LOB instead of NULL.
    //   Scenarios: 1 and 2
    //   Remarks: No other known strings bind to LOBs
    internal const int WA_ALWAYS_BIND_LOBS_AS_LOBS = 1;

    // Useful for debugging, logs most of the internal data packets
    internal const int WA_USE_O3LOG = 2;
    internal const int WA_USE_UTF8 = 4;

    // connection string keywords used by setConnectionString
    private const string CON_FETCH_ARRAY_SIZE = "Fetch Array Size";
    private const string CON_PACKET_BUFFER_SIZE = "Packet Buffer Size";
    private const string CON_WORK_AROUNDS = "Work Arounds";
    private const string CON_SID = "SID";
    private const string CON_SERVICE_NAME = "Service Name";
    private const string CON_SERVER_NAME = "Server Name";
    private const string CON_DATA_SOURCE = "Data Source";
    private const string CON_SERVER_TYPE = "Server Type";
    private const string CON_TNSNAMES_FILE = "TNSNames File";
    private const string CON_CURSOR_DESCRIPTION_CACHE = "Cursor Description Cache";
    private const string CON_NUMBER_AS_DOUBLE = "Number As Double";
    private const string CON_CONNECTION_RETRY_COUNT = "Connection Retry Count";
    private const string CON_CONNECTION_RETRY_DELAY = "Connection Retry Delay";
    private const string CON_ALTERNATE_SERVERS = "Alternate Servers";
    private const string CON_LOAD_BALANCING = "Load Balancing";

    // Default connection string settings
    private const int c_defaultFetchArraySize = 64000;
    private const int c_defaultPacketBufferSize = 16000;
    private const int c_defaultWorkArounds = 0;
    private const bool c_defaultCursorDescriptionCache = true;
    private const bool c_defaultNumberAsDouble = false;
    private const int c_defaultConnectionTimeout = 15;
    private const int c_defaultConnectionRetryCount = 0;
    private const int c_defaultConnectionRetryDelay = 3;


    static OracleConnectionImpl()
    {
      m_licenseProviderType = JalroNia.MiviTra.License.LicProviderType.Oracle;
      CommonTrace.DefaultTraceFile = "OracleTrace.txt";
      m_options0 = createDefaultOptions();
      m_cid = new TnsCID();
      m_seed = 0;
    }


    internal OracleConnectionImpl(OracleConnection connection, string connectionString)
    {
      m_connection = connection;
      setConnectionString(connectionString);
    }


    internal OracleConnection Connection
    {
        get { return (OracleConnection)m_connection; }

        set { m_connection = (OracleConnection)value; }
    }

    internal int Port
    {
      get { return CurrentConnectDescriptor.Address.Port; }
    }

    internal string Host
    {
      get { return CurrentConnectDescriptor.Address.Host; }
    }

    internal string SID
    {
      get { return CurrentConnectDescriptor.ConnectData.SID; }
    }

    internal string ServiceName
    {
      get { return CurrentConnectDescriptor.ConnectData.ServiceName; }
    }

    internal string TNSNamesFile
    {
      // With no file set, the path comes from the registry on every read.
      get { return (m_tnsnamesFile == null) ? TnsFile.GetTNSNamesPathFromRegistry() : m_tnsnamesFile; }
    }

    internal string ServerName
    {
      get { return m_serverName; }
    }

    internal bool CursorDescriptionCache
    {
      get { return m_cursorDescriptionCache; }
    }

    internal bool NumberAsDouble
    {
      get { return m_numberAsDouble; }
    }

    internal int FetchArraySize
    {
      get { return m_arraySize; }
    }

    internal int PacketBufferSize
    {
      get { return m_packetBufferSize; }
    }

    internal int ConnectionTimeout
    {
      get { return m_connectionTimeout; }
    }

    internal string DatabaseCharacterSetName
    {
      get
      {
        string IANAname = string.Empty;

        // Charset names are reported only while open, since the charset fields hold values from
        // the last negotiation.
        if (m_state != ConnectionState.Closed) // not in closed state only
          IANAname = MapOracleCharsetToIANA(m_databaseCharSet);

        return IANAname;
      }
    }

    internal string NationalCharacterSetName
    {
      get
      {
        string IANAname = string.Empty;

        if (m_state != ConnectionState.Closed) // not in closed state only
          IANAname = MapOracleCharsetToIANA(m_nationalCharSet);

        return IANAname;
      }
    }

    // WaorkAround-specific functions
    internal bool IsWorkAroundOn(int workAroundId)
    {
      // True only when every bit in workAroundId is set. IsWorkAroundOff needs every bit clear, so
      // for multi-bit IDs both can be false.
      return ((m_workArounds & workAroundId) == workAroundId) ? true : false;
    }

    internal bool IsWorkAroundOff(int workAroundId)
    {
      return ((m_workArounds & workAroundId) == 0) ? true : false;
    }


    internal bool SuccessfulSend
    {
      get { return m_successfulSend; }
      set { m_successfulSend = value; }
    }

    internal string ServerVersionInfo
    {
      get
      {
        // Version text exists only after logon, so reading it while closed throws instead of
        // returning stale or empty data.
        if (m_state == ConnectionState.Closed) // not in closed state only
        {
          throw OracleException.create(OracleExceptionReason.ORACLE_NOT_CONNECTED);
        }

        return m_serverVersionInfo;
      }
    }

    internal string ServerVersion
    {
      get
      {
        if (m_state == ConnectionState.Closed) // not in closed state only
        {
          throw OracleException.create(OracleExceptionReason.ORACLE_NOT_CONNECTED);
        }

        return m_serverVersion;
      }
    }

    internal int ServerMajorVersionNumber
    {
      get { return m_serverMajorVersionNumber; }
    }

    internal int ServerVersionNumber
    {
      get { return m_serverVersionNumber; }
    }

    internal bool ServerIsBigEndian
    {
      get { return m_serverIsBigEndian; }
    }

    protected override CommonTransactionImpl doBeginTransaction(IsolationLevel level)
    {
      OracleTransaction xact;

      // Create OracleTransaction instance
      try
      {
        xact = new OracleTransaction(Connection, level);
      }
      catch (System.IO.IOException)
      {
        // Only an I/O failure triggers one reconnect attempt; if that fails, the original
        // IOException propagates.
        if (Reconnect())
        {
          xact = new OracleTransaction(Connection, level);
        }
        else
        {
          throw;
        }
      }

      return xact.TransactionImpl;
    }

    protected override CommonCommandImpl doCreateCommand()
    {
      OracleCommand oracleCommand = new OracleCommand(string.Empty, Connection);
      return oracleCommand.CommandImpl;
    }

    protected override void doOpen()
    {
      OracleSession pooledSession = null;
      byte svrFlags = 0;

      // A stored session exists only after a pooled close. Reusing it skips the socket,
      // negotiation and logon, restoring the cached state instead.
      if (m_fPooling && m_session != null)
        pooledSession = (OracleSession)m_session;

      if (pooledSession != null)
      {
        // Restore state from OracleSession
        m_comm = pooledSession.Communication;
        m_columnCache = pooledSession.ColumnInfoCache;

        // Set the global variables
        m_connectionCharSet = pooledSession.ConnectionCharSet;
        m_connectionEncoding = pooledSession.ConnectionEncoding;

        // Set the global variables
        m_databaseCharSet    = pooledSession.DatabaseCharSet;
        m_nationalCharSet    = pooledSession.NationalCharSet;
        m_nationalCharSetOnServer = pooledSession.NationalCharSetOnServer;
        m_nationalEncoding   = pooledSession.NationalEncoding;
        m_serverVersionInfo  = pooledSession.ServerVersionInfo;
        m_serverVersion = pooledSession.ServerVersion;
        m_serverMajorVersionNumber = pooledSession.ServerMajorVersionNumber;
        m_serverVersionNumber = pooledSession.ServerVersionNumber;
        m_serverIsBigEndian = pooledSession.ServerIsBigEndian;

        m_connectDescriptorList = pooledSession.ConnectDescriptorList;
        m_currentDescriptorIndex = pooledSession.CurrentDescriptorIndex;

        // A reopened pooled connection has not sent anything yet, so Reconnect may try again if
        // the first send fails.
        m_successfulSend = false;
      }
      else // first open
      {
        // We want a new column cache for each ODP... connection, not per file connection (we
        // can share the schema!)
        m_columnCache = new OracleColumnInfoCache();

        // make the connection
        makeConnection();
      }

      // must exist for any communication with the ODP packet wrappers
      m_NSPTDAPacket = new OracleNSPTDAPacket(this, m_comm);

      // Protocol negotiation must complete before the character set is chosen, since the server
      // reports its database charset in this reply.
      if (pooledSession == null) // first open
      {
        // TTC Initialize TTI packet (TTIPRO) (Two Task Interface Protocol Negotiation)
        TTIPRODataPacket proPacket = new TTIPRODataPacket(8); // initial

        // add it to the buffer to be transported
        m_NSPTDAPacket.appendTTISubPacket(proPacket);

        // submit the request packet header and buffered data, receive reply, and process the TTI Response packet
        m_NSPTDAPacket.submit(m_connectionTimeout);

        TTIPacketCode packetCode = m_NSPTDAPacket.getNextTTCCode();
        if (packetCode != TTIPacketCode.TTIPRO) // unexpected response
        {
          throw OracleException.create(OracleExceptionReason.NET8_PROTOCOL_ERROR);
        }

        // get the subpacket, now that we verified that it's the expected one
        m_NSPTDAPacket.getNextNextTTISubpacket(proPacket);

        m_databaseCharSet = (short)proPacket.srvCharSet; // the server default
        svrFlags = (byte)proPacket.srvFlags; // server defined flags

        string IANAdbname = MapOracleCharsetToIANA(m_databaseCharSet); // unsupported charset is okay here for now

        // We try to use the server's database character set for all data communicated (without conversion
        //  if possible). If that fails, or the UTF-8 work around is on, we use UTF8 instead.
        m_connectionCharSet = m_databaseCharSet; // save for checking later

        // Encoding.GetEncoding throws for names it does not know, including the "ORAnnn"
        // placeholders, so any unmapped charset falls back to UTF-8.
        try
        {
          if (IsWorkAroundOn(WA_USE_UTF8))
          {
            m_connectionEncoding = Encoding.UTF8;
            m_connectionCharSet = 871; // UTF8
          }
          else
          {
            m_connectionEncoding = Encoding.GetEncoding(IANAdbname); // default connection encoding to the one specified as the database charset            
          }
        }
        catch (Exception)
        {
          // fall back to UTF-8 on failure
          m_connectionEncoding = Encoding.UTF8;
          m_connectionCharSet = 871; // UTF8
        }

        m_nationalCharSetOnServer = proPacket.NationalCharset; // just keep track of the server's national charset setting

        // Map the national charset now and try to create an encoder with it, falling back to UTF-8 on failure
        //
        string IANAncname = MapOracleCharsetToIANA(m_nationalCharSetOnServer);

        try
        {
          m_nationalEncoding = Encoding.GetEncoding(IANAncname); // try OSNCS for NCHAR/NVARCHAR data
          m_nationalCharSet = m_nationalCharSetOnServer; // try the server's national charset
        }
        catch (Exception)
        {
          // default fallback
          m_nationalEncoding = Encoding.UTF8; // (Remember: conversion impacts performance!)
          m_nationalCharSet = 871; // UTF8, for wire msg that is sent later
        }
      }

      // The reader and writer encodings are set on both paths, because a pooled communication
      // object may carry the encoding from the previous user.
      m_comm.Reader.Encoding = m_connectionEncoding;
      m_comm.Writer.Encoding = m_connectionEncoding;

      if (pooledSession == null) // first open
      {
        // Set Language and Territory packet (TTIDTY)
        TTIDTYDataPacket dtyPacket = new TTIDTYDataPacket();

        // Set the server's view of the wire's (client's) character set.
        dtyPacket.cliRIn = m_connectionCharSet; // We want to affect the wire's (client's) char encoding, so regardless
        dtyPacket.cliRout = m_connectionCharSet; //  of the server side char encoding (OSNCS/DDCS), we set both here

        // Multilingual database conversion flags
        if (m_databaseCharSet != m_connectionCharSet)
        {
          svrFlags = 2; // do conversion
        }
        else if (m_connectionCharSet == 871) // UTF8
        {
          svrFlags = 1; // do conversion UTF8
        }

        dtyPacket.flags = svrFlags;

        // add it to the buffer to be transported
        m_NSPTDAPacket.appendTTISubPacket(dtyPacket);

        // submit the request packet header and buffered data, receive reply, and process the TTI Response packet
        m_NSPTDAPacket.submit(m_connectionTimeout);

        TTIPacketCode packetCode = m_NSPTDAPacket.getNextTTCCode();
        if (packetCode != TTIPacketCode.TTIDTY) // unexpected response
        {
          throw OracleException.create(OracleExceptionReason.NET8_PROTOCOL_ERROR);
        }

        // get the subpacket, now that we verified that it's the expected one (we don't need)
        m_NSPTDAPacket.getNextNextTTISubpacket(dtyPacket);

        // Get server's version information (must do before we connect because valid connect parameters
        //  depend on server revision level)

        /* Append a TTIFUN packet to the ODP data packet (TTIFUN_OVERSION) and receive reply */
        m_serverVersionInfo = getOracleVersionInfo(); // perform an OVERSION function
        
        /* parse version info to grab version */
        string versionString = m_serverVersionInfo;
        // Adding 8 skips past "Release " so the substring starts at the version digits. The
        // version ends at the next " -".
        int releasePos = versionString.IndexOf("Release ");
        releasePos = (releasePos < 0) ? 0 : releasePos + 8;
        int endReleasePos = versionString.IndexOf(" -", releasePos);

        if (releasePos > 0 && endReleasePos > 0 && endReleasePos > releasePos)
        {
          m_serverVersion = versionString.Substring(releasePos, endReleasePos - releasePos);
        }
        else // someone changed format of response, use 8.0.0.0.0 as the default
        {
          // When the banner cannot be parsed, the major version becomes 8. This also makes
          // setTimeZone skip the ALTER SESSION.
          m_serverVersion = "8.0.0.0.0";
        }

        // Parse to find out major version number
        m_serverMajorVersionNumber = int.Parse(m_serverVersion.Substring(0, m_serverVersion.IndexOf('.')));

        string[] versionNumbers = m_serverVersion.Split(new char[] { '.' });
        try
        {
          // Packs the five dotted parts into one comparable integer with decimal weights. For
          // example, "9.2.0.1.0" gives 9*100000 + 2*10000 + 0*1000 + 1*100 + 0 = 920100. Fewer
          // than five parts, or a non-numeric part, throws and falls back to 800000.
          m_serverVersionNumber = int.Parse(versionNumbers[0]) * 100000 +
            int.Parse(versionNumbers[1]) * 10000 +
            int.Parse(versionNumbers[2]) * 1000 +
            int.Parse(versionNumbers[3]) * 100 +
            int.Parse(versionNumbers[4]);
        }
        catch (Exception)
        {
          // use a really old version as the default
          m_serverVersionNumber = 800000;
        }

        // Both logon variants are two round trips: the first reply supplies the key used to
        // encrypt the password, and the second sends it.
        if (IsWorkAroundOn(WA_USE_O3LOG)) // logon variant chosen by work around
        {
          // OLogon packet phase 1 (TTIFUN_O3LOG)
          TTIFUN_O3LOG o3logPacket = new TTIFUN_O3LOG(false, m_userID, string.Empty, WireCSMatchesOracleCS);

          // add it to the buffer to be transported
          m_NSPTDAPacket.appendTTISubPacket(o3logPacket);

          // submit the packet
          m_NSPTDAPacket.submit(m_connectionTimeout);

          // get the subpacket
          m_NSPTDAPacket.processReply(o3logPacket, true);

          // Encrypt users password with the encryption key that we got back
          string szPassword = Encoding.ASCII.GetString(encryptPassword(m_userID, m_password, o3logPacket.getEncryptionKey()));

          // OLogon packet phase 3 (TTIFUN_O3LOG)
          o3logPacket = new TTIFUN_O3LOG(true, m_userID, szPassword, WireCSMatchesOracleCS);

          // add it to the buffer to be transported
          m_NSPTDAPacket.appendTTISubPacket(o3logPacket);

          // submit the packet
          m_NSPTDAPacket.submit(m_connectionTimeout);

          // get the subpacket
          m_NSPTDAPacket.processReply(o3logPacket, true);
        }
        else
        {
          // OLogonAuthenticate packet (TTIFUN_OAUTHENTICATE)
          TTIFUN_OAUTHENTICATE oauthPacket = new TTIFUN_OAUTHENTICATE(m_userID, m_comm.TcpClient.LocalIpAddress, WireCSMatchesOracleCS);

          // add it to the buffer to be transported
          m_NSPTDAPacket.appendTTISubPacket(oauthPacket);

          // submit the packet
          m_NSPTDAPacket.submit(m_connectionTimeout);

          // get the subpacket
          m_NSPTDAPacket.processReply(oauthPacket, true);

          // Encrypt users password with the encryption key that we got back
          oauthPacket.EncryptedPassword = Encoding.ASCII.GetString(encryptPassword(m_userID, m_password, oauthPacket.EncryptionKey));

          // add it to the buffer to be transported
          m_NSPTDAPacket.appendTTISubPacket(oauthPacket);

          // submit the packet
          m_NSPTDAPacket.submit(m_connectionTimeout);

          // get the subpacket
          m_NSPTDAPacket.processReply(oauthPacket, true);
        }

        // istantiate a member cursor to save open/close cursor roundtrips
        m_cursor = OracleCursor.Create(this);
        // The primary cursor is opened once here and marked primary, so ReleaseCursor keeps it for
        // reuse instead of closing it.
        m_cursor.OpenCursorHandle();
        m_cursor.PrimaryCursor = true;

        // turn off the manual transactions
        stopManualTransactionMode();

        // set the time zone to match that of the client
        setTimeZone();
      }
      else
      {
        // first try to reuse the primary cursor (if it exists)
        m_cursor = OracleCursor.Create(this);
        // -1 marks a pooled session closed without a primary cursor, so a new handle must be
        // opened.
        if (pooledSession.CursorHandle == -1) // unassigned cursor
          m_cursor.OpenCursorHandle();
        else
          m_cursor.CursorHandle = pooledSession.CursorHandle;
        m_cursor.PrimaryCursor = true;
      }
    }

    internal override CommonSession openNewSession()
    {
      // Under load balancing, clearing the list makes the next makeConnection build a fresh
      // ordering from a new seed instead of reusing the last server.
      if (m_descriptionList.LoadBalance)
      {
        m_connectDescriptorList = null;
        m_currentDescriptorIndex = 0;
      }

      return base.openNewSession();
    }

    /// <summary>
    /// Performs post-open initialization on the driver.
    /// Called outside connection locks.
    /// </summary>
    protected override void doPostOpen()
    {
      string sEnlist = m_options.Get(CommonConnectionImpl.CON_ENLIST);
      // Enlistment is on unless the connection string explicitly says false; any value other than
      // true or false makes bool.Parse throw.
      bool fEnlist = (sEnlist == null || (bool.Parse(sEnlist)));

      if (fEnlist && System.EnterpriseServices.ContextUtil.IsInTransaction)
      {
        EnlistDistributedTransaction((ITransaction)System.EnterpriseServices.ContextUtil.Transaction);
      }
    }

    protected override int doEnlistDistributedTransaction(ITransaction transact)
    {
      xaResource = new OracleXAResource(this);
      return xaResource.enlist(transact);
    }

    protected override void doClose()
    {
      short prevCursorHandle = -1; // unassigned cursor
      if (m_cursor != null)
      {
        // When pooling, the cursor handle is kept open on the server and stored in the session for
        // the next open. Otherwise it is closed explicitly.
        if (m_fPooling)
          prevCursorHandle = m_cursor.CursorHandle;
        else
          m_cursor.CloseCursorHandle();
        m_cursor = null;
      }

      if (xaResource != null)
      {
        handleCloseForXA();
        xaResource = null;
      }

      // m_comm is null when the connection was never opened or was already closed, so there is
      // nothing to log off or pool.
      if (m_comm == null) // doConnect implicitly sets comm, user has just called close
      {
      }
      else if (m_fPooling)
      {
        // stash the ODP.NET state info
        if (m_session == null) // first close, alloc OracleSession and stash info
        {
          OracleSession pooledSession = new OracleSession(m_comm.TcpClient);
          pooledSession.Communication = m_comm;
          pooledSession.ColumnInfoCache = m_columnCache;
          pooledSession.ConnectionCharSet = m_connectionCharSet;
          pooledSession.ConnectionEncoding = m_connectionEncoding;
          pooledSession.DatabaseCharSet = m_databaseCharSet;
          pooledSession.NationalCharSet = m_nationalCharSet;
          pooledSession.NationalCharSetOnServer = m_nationalCharSetOnServer;
          pooledSession.NationalEncoding = m_nationalEncoding;
          pooledSession.ServerVersionInfo = m_serverVersionInfo;
          pooledSession.ServerVersion = m_serverVersion;
          pooledSession.ServerMajorVersionNumber = m_serverMajorVersionNumber;
          pooledSession.ServerVersionNumber = m_serverVersionNumber;
          pooledSession.ServerIsBigEndian = m_serverIsBigEndian;
          pooledSession.ConnectDescriptorList = m_connectDescriptorList;
          pooledSession.CurrentDescriptorIndex = m_currentDescriptorIndex;
          pooledSession.CursorHandle = prevCursorHandle;

          m_session = pooledSession;
        }
        else // not the first close, find the OracleSession and clobber existing info
        {
          // Negotiated state does not change across pooled reuse, so only the cursor handle needs
          // refreshing.
          OracleSession pooledSession = (OracleSession)m_session;

          pooledSession.CursorHandle = prevCursorHandle;
        }
      }
      else
      {
        // always do full logoff and close, of course
        TTIFUNDataPacket packetO11 = new TTIFUNDataPacket(9); // OLOGOFF

        // add it to the buffer to be transported
        m_NSPTDAPacket.appendTTISubPacket(packetO11);

        // submit the request packet header and buffered data, receive reply, and process the TTI Response packet
        m_NSPTDAPacket.submit(m_connectionTimeout);

        m_NSPTDAPacket.processReply(packetO11, true);

        // close the Oracle end point
        m_comm.close();
      }

      // reset, as doClose can be called more than once
      m_comm = null;
      m_NSPTDAPacket = null;
    }

    protected override CommonConnectionImpl doClone()
    {
      OracleConnection con = new OracleConnection(m_sConnString);
      return con.ConnectionImpl;
    }

    protected override void sendStateChangeEvent(ConnectionState oldState, ConnectionState newState)
    {
      Connection.sendStateChangeEvent(oldState, newState);
    }

    internal bool Reconnect()
    {
      // Clears cached session state so that doOpen takes the first-open path and builds a new
      // socket and logon.
      m_session = null;
      m_cursor = null;
      m_comm = null;
      m_columnCache = null;

      bool result = false;
      // A reconnect is attempted only when nothing has been sent yet. Resending after a successful
      // send could repeat work on the server. Any failure returns false rather than throwing.
      if (!m_successfulSend)
      {
        try
        {
          doOpen();
          result = true;
        }
        catch (Exception)
        {}
      }

      return result;
    }

    internal void sendInfoMessageEvent(OracleInfoMessageEventArgs e)
    {
      Connection.sendInfoMessageEvent(e);
    }

    internal void stopManualTransactionMode()
    {
      // AUTO_COMMIT_ON Function Code TNS_FUNC_SET_AUTOCOMMIT_ON = 12
      executeSimpleFunction(12);
      m_txnActive = false;
    }

    internal void startManualTransactionMode()
    {
      // AUTO_COMMIT_OFF Function Code TNS_FUNC_SET_AUTOCOMMIT_OFF = 13
      executeSimpleFunction(13);
      m_txnActive = true;
    }

    internal bool IsTransactionActive
    {
      get { return m_txnActive; }
    }

    internal void commitTransaction()
    {
      // Function Code TNS_FUNC_COMMIT = 14
      executeSimpleFunction(14);
    }

    internal void rollbackTransaction()
    {
      // Function Code TNS_FUNC_ROLLBACK = 15
      executeSimpleFunction(15);
    }

    internal void setIsolationLevel(IsolationLevel level)
    {
      // Change if we must
      if (level != m_level)
      {
        string stmtText = null;
        switch (level)
        {
          case IsolationLevel.ReadCommitted:
            stmtText = "set transaction isolation level read committed";
            break;
          case IsolationLevel.Serializable:
            stmtText = "set transaction isolation level serializable";
            break;
          // Only ReadCommitted and Serializable are accepted.
          default:
            throw OracleException.create(OracleExceptionReason.ORACLE_BAD_ISOLATION_LEVEL);
        }
        ExecuteNonQuery(stmtText);
        m_level = level;
      }
    }

    internal int ExecuteNonQuery(string commandText)
    {
      int result;

      // get the primary cursor
      OracleCursor cursor = GetCursor();
      cursor.Timeout = m_connectionTimeout;

      try
      {
        result = cursor.Execute(commandText);
      }
      finally
      {
        // Cleared in finally so the primary cursor goes back to the pool without a pending cancel,
        // even when Execute throws.
        cursor.NeedsCursorCancel = false;
        ReleaseCursor(cursor);
      }

      return result;
    }

    // internal accessors
    internal OracleCommunication Communication
    {
      get { return m_comm; }
    }

    internal OracleNSPTDAPacket NSPTDAPacket
    {
      get { return m_NSPTDAPacket; }
    }

    internal short CurrentCharset
    {
      get { return m_connectionCharSet; }
    }

    internal Encoding Encoding
    {
      get { return m_connectionEncoding; }
    }

    internal short DatabaseCharset
    {
      get { return m_databaseCharSet; }
    }

    internal short NationalCharset
    {
      get { return m_nationalCharSet; }
    }

    internal short NationalCharSetOnServer
    {
      get { return m_nationalCharSetOnServer; }
    }

    internal Encoding NationalEncoding
    {
      get { return m_nationalEncoding; }
    }

    internal bool WireCSMatchesOracleCS
    {
      // When the wire and database charsets match, the server sends text without conversion;
      // packets are told which case applies.
      get { return (m_databaseCharSet == m_connectionCharSet) ? true : false; }
    }

    internal bool JapaneseCharsetAsUTF8
    {
      // 832 = JA16SJIS, 830 = JA16EUC, 871 = UTF8
      get { return (m_databaseCharSet == 832 || m_databaseCharSet == 830) && m_connectionCharSet == 871; }
    }

    internal OracleColumnInfoCache ColumnInfoCache
    {
      get { return m_columnCache; }
    }

    internal OracleCursor GetCursor()
    {
      OracleCursor primary;

      // Hands out the cached primary cursor at most once at a time. A concurrent caller gets a
      // new, non-primary cursor, which ReleaseCursor closes.
      if (m_cursor != null)
      {
        primary = m_cursor;
        m_cursor = null;
      }
      else
      {
        primary = OracleCursor.Create(this);
        primary.OpenCursorHandle();
      }

      return primary;
    }

    internal void ReleaseCursor(OracleCursor cursor)
    {
      if (cursor.PrimaryCursor)
      {
        // Clean up any bind information that the cursor accumulated. If this is not
        // done now then it will get passed to the next execution of the cursor which
        // could cause problems.
        cursor.CancelCursor();
        m_cursor = cursor;
      }
      else
        cursor.CloseCursorHandle();
    }

    // private methods
    private byte[] encryptPassword(string uid, string pwd, byte[] key)
    {
      // calculate padding to make a multiple of 8 characters is required
      int len = pwd.Length;
      // Rounds the password length up to a multiple of 8. For example, length 5 gives pad 3, so c3
      // is 8 bytes, and length 16 gives pad 0. The padding bytes stay zero because new arrays are
      // zero-filled.
      int pad = (len % 8) > 0 ? 8 - (len % 8) : 0;

      bool isSun = false;

      // we must use ASCII for the password
      ASCIIEncoding ascii = new ASCIIEncoding();

      // verifier computed from user name and password
      LogonPasswordCipher cipher = new LogonPasswordCipher();
      byte[] verifier = cipher.DeriveUserKey(uid, pwd, isSun);

      // c2 = session key decrypted with the verifier
      byte[] c2 = cipher.DecryptSessionKey(verifier, key);

      // c3 = padded password with fill = pad
      byte[] c3 = new byte[len + pad];
      System.Array.Copy(ascii.GetBytes(pwd), 0, c3, 0, len);

      // c4 = Encrypted binary form of c3
      byte[] c4 = cipher.Encrypt(c2, c3);

      // Each encrypted byte becomes two hex characters, plus one trailing character for the pad
      // count. An 8-byte c3 gives a 17-byte result.
      byte[] hexPasswd = new byte[2 * c3.Length + 1];
      // Guards against c4 coming back longer than c3, which would overrun the hex buffer in the
      // loop below.
      if (hexPasswd.Length < 2 * c4.Length)
        throw OracleException.create(OracleExceptionReason.NET8_PWDENCRYPTION_ERROR);

      // convert raw bytes aka nibbles to hex nibble pairs in ASCII
      for (int i = 0; i < c4.Length; i++)
      {
        hexPasswd[i * 2] = nibbleToHex((byte)((c4[i] & 0xF0) >> 4));
        hexPasswd[(i * 2) + 1] = nibbleToHex((byte)(c4[i] & 0xF));
      }

      // store amount of padding as hex in last byte
      hexPasswd[hexPasswd.Length - 1] = nibbleToHex((byte)pad);

      return hexPasswd;
    }

    private byte nibbleToHex(byte nibbleVal) // ascii only
    {
      // Masking keeps the value within 0..15, so the result is always one hex character.
      nibbleVal &= 15; // just incase

      // Maps 0..9 to '0'..'9' (48+n) and 10..15 to uppercase 'A'..'F' (65+n-10). For example, 11
      // becomes 'B'.
      return (byte)((nibbleVal >= 10) ? ((nibbleVal - 10) + 65) : (nibbleVal + 48));
    }

    private void makeConnection()
    {
      OracleErrorCollection errors = null;
      int retries = 0;

      // The list is built once per connection string, or once per new session under load
      // balancing, and reused across reconnects. Each build advances m_seed so that successive
      // lists are ordered differently.
      if(m_connectDescriptorList == null)
      {
        m_connectDescriptorList = new ArrayList();
        // m_seed is not thread safe, but it doesn't really matter;
        // its only purpose is to randomize the descriptors.
        m_descriptionList.CollectConnectDescriptors(m_seed ++, m_connectDescriptorList, m_serverName);
        m_currentDescriptorIndex = 0;
      }

      // Each pass tries every descriptor in order and stops at the first that connects. With retry
      // count N there are at most N+1 passes, separated by m_connectionRetryDelay seconds.
      while (true)
      {
        for (int i = 0; i < m_connectDescriptorList.Count; i++)
        {
          TnsConnectDescriptor connectDescriptor = (TnsConnectDescriptor)m_connectDescriptorList[i];
          try
          {
            makeConnectionHelper(connectDescriptor);
            // Recording the index lets Host, Port, SID and ServiceName report the descriptor
            // actually connected to, and lets a pooled session restore it.
            m_currentDescriptorIndex = i;
            // Reaching success after any earlier failure raises an info message carrying those
            // failures, so callers can see that failover occurred.
            if(errors != null)
            {
              string sMsg = OracleException.getReasonMessage(OracleExceptionReason.CONNECT_FAILOVER_OCCURRED);
              OracleInfoMessageEventArgs evtargs = new OracleInfoMessageEventArgs(sMsg, errors);
              sendInfoMessageEvent(evtargs);
            }
          }
          catch (Exception e)
          {
            // With a single address and no retries, the original exception propagates unchanged
            // rather than being wrapped in an error collection.
            if (m_connectDescriptorList.Count == 1 && m_connectionRetryCount == 0)
              throw;
            else
            {
              if(errors == null)
                errors = new OracleErrorCollection();
              // Errors are collected only on the first pass, so retries do not add duplicate
              // entries for the same addresses.
              if (retries == 0)
                errors.Add(new OracleError(e));
              continue;
            }
          }
          return; // success
        }

        // retry?
        retries++;
        if (retries > m_connectionRetryCount)
        {
          break;
        }

        System.Threading.Thread.Sleep(m_connectionRetryDelay * 1000);
      }
      // Reached only after all passes have failed. errors is non-null here because every failing
      // path above creates it.
      throw OracleException.create(errors);
    }

    private void makeConnectionHelper(TnsConnectDescriptor connectDescriptor)
    {
      // calculate length of connection string that the TNS Listener expects
      //  and setup TNSCONNECT packet using the server,instance,and global database name
      string sConnectStr = connectDescriptor.GetConnectString(m_cid);

      string hostName = connectDescriptor.Address.Host;
      int portNum = connectDescriptor.Address.Port;

      // open a socket (we have to directly perform the i/o here because responses seen here are not packet-wrapped)
      m_comm = new OracleCommunication(this, hostName, portNum);

      // loop until we reach the final destination
      bool bHandshakeResolved = false;
      // A redirect or resend loops back and sends a new connect request. Only accept or
      // acknowledge ends the handshake; refuse and unknown codes throw.
      while (!bHandshakeResolved)
      {
        // connect request (NSPTCN - NetSVCPacketTypeCode.NSPTCN)
        OracleNSPTCNPacket packetC1 = new OracleNSPTCNPacket(m_comm, sConnectStr);

        // submit the request packet contents and receive reply
        switch(packetC1.submit(m_connectionTimeout))
        {
          case 4: // Refuse (NSPTRF)
            // get the refuse response
            OracleNSPTRFPacket packetA = new OracleNSPTRFPacket(m_comm);
            packetA.receiveReply();
            int connectionRefuseErrorCode = packetA.userReason;

            // check subcodes - only the first one encountered
            int reasonPos = packetA.errorString.IndexOf("ERR=") + 4;
            int endReasonPos = packetA.errorString.IndexOf(')', reasonPos);

            if (reasonPos > 0 && endReasonPos > reasonPos)
            {
              connectionRefuseErrorCode = int.Parse(packetA.errorString.Substring(reasonPos, endReasonPos - reasonPos));
            }

            // must be a pretty bad connect request if they get refused
            throw OracleException.CreateTnsException(connectionRefuseErrorCode);
          case 5: // Redirect (NSPTRD)
            // get the redirect data
            OracleNSPTRDPacket packetC = new OracleNSPTRDPacket(m_comm);
            packetC.receiveReply();

            // force a reconnect
            m_comm.close();

            // inefficient, but this shouldn't happen too often (allocates entire expanded connect descriptor once in a blue moon)
            connectDescriptor = new TnsConnectDescriptor(connectDescriptor, packetC.conString);
            sConnectStr = connectDescriptor.GetConnectString(m_cid);

            hostName = connectDescriptor.Address.Host;
            portNum = connectDescriptor.Address.Port;

            m_comm = new OracleCommunication(this, hostName, portNum);

            break;
          case 2: // Accept (NSPTAC)
            // receive the accept response
            OracleNSPTACPacket packetB = new OracleNSPTACPacket(m_comm);
            packetB.receiveReply();
            // The accept packet tells the server's byte order; it is kept for later binary
            // decoding and copied into pooled sessions.
            m_serverIsBigEndian = (packetB.byteOrder == 1) ? true : false;
            bHandshakeResolved = true;
            break;
          case 3: // Acknowledge (NSPTAK)
            bHandshakeResolved = true;
            break;
          case 11: // Resend, send the connect request again
            {
              break;
            }
          default: // unknown packet type code
            throw OracleException.create(OracleExceptionReason.NET8_PROTOCOL_ERROR);
        }
      }
    }

    private void executeSimpleFunction(byte functionCode)
    {
      // SIMPLE Function Packet
      TTIFUNDataPacket packetSIMPLE = new TTIFUNDataPacket(functionCode);

      // add it to the buffer to be transported
      m_NSPTDAPacket.appendTTISubPacket(packetSIMPLE);

      // submit the packet
      m_NSPTDAPacket.submit(m_connectionTimeout);

      // get the subpacket (SIMPLE)
      m_NSPTDAPacket.processReply(packetSIMPLE, true);
    }

    private string getOracleVersionInfo()
    {
      // Oracle Version Function Packet
      TTIFUN_OVERSION o8versionPacket = new TTIFUN_OVERSION(WireCSMatchesOracleCS);

      // add it to the buffer to be transported
      m_NSPTDAPacket.appendTTISubPacket(o8versionPacket);

      // submit the packet
      m_NSPTDAPacket.submit(m_connectionTimeout);

      // get the subpacket
      m_NSPTDAPacket.processReply(o8versionPacket, true);

      return o8versionPacket.RdbmsVersion;
    }

    private static string MapOracleCharsetToIANA(short oracleCharsetNumber)
    {
      string IANAname;

      switch (oracleCharsetNumber)
      {
        case 1: // US7ASCII
          IANAname = "us-ascii";
          break;
        case 31: // WE8ISO8859P1
          IANAname = "ISO_8859-1";
          break;
        case 32: // EE8ISO8859P2
          IANAname = "ISO_8859-2";
          break;
        case 33: // SE8ISO8859P3
          IANAname = "ISO_8859-3";
          break;
        case 34: // NEE8ISO8859P4
          IANAname = "ISO_8859-4";
          break;
        case 35: // CL8ISO8859P5
          IANAname = "ISO_8859-5";
          break;
        case 36: // AR8ISO8859P6
          IANAname = "ISO_8859-6";
          break;
        case 37: // EL8ISO8859P7
          IANAname = "ISO_8859-7";
          break;
        case 38: // IW8ISO8859P8
          IANAname = "ISO_8859-8";
          break;
        case 39: // WE8ISO8859P9
          IANAname = "ISO_8859-9";
          break;
        case 40: // NE8ISO8859P10
          IANAname = "ISO_8859-10";
          break;
        case 41: // TH8TISASCII
          IANAname = "TIS-620";
          break;
        case 45: // VN8MSWIN1258
          IANAname = "windows-1258";
          break;
        case 170: // EE8MSWIN1250
          IANAname = "windows-1250";
          break;
        case 171: // CL8MSWIN1251
          IANAname = "windows-1251";
          break;
        case 174: // EL8MSWIN1253
          IANAname = "windows-1253";
          break;
        case 175: // IW8MSWIN1255
          IANAname = "windows-1255";
          break;
        case 177: // TR8MSWIN1254
          IANAname = "windows-1254";
          break;
        case 178: // WE8MSWIN1252
          IANAname = "windows-1252";
          break;
        case 179: // BLT8MSWIN1257
          IANAname = "windows-1257";
          break;
        case 560: // AR8MSWIN1256
          IANAname = "windows-1256";
          break;
        case 830: // JA16EUC
          IANAname = "EUC-JP";
          break;
        case 832: // JA16SJIS
          IANAname = "Shift_JIS";
          break;
        case 840: // KO16KSC5601
          IANAname = "KS_C_5601-1987";
          break;
        case 846: // KO16MSWIN949
          IANAname = "EUC-KR";
          break;
        case 852: // ZHS16GBK
          IANAname = "GB2312";
          break;
        case 867: // ZHT16MSWIN950
          IANAname = "Big5";
          break;
        // Both UTF-8 variants map to the same .NET encoding.
        case 871: // UTF8
        case 873: // AL32UTF8
          IANAname = "utf-8";
          break;
        case 2000: // AL16UTF16
          IANAname = "UTF-16BE";
          break;
        default: // unsupported
          // Unmapped numbers yield "ORA" plus the number. Encoding lookup rejects this, which
          // triggers the UTF-8 fallback in doOpen.
          IANAname = "ORA" + oracleCharsetNumber.ToString();
          break;
      }

      return IANAname;
    }

    /* Function: void setTimeZone()
      *
      * Params: none
      *
      * Return: void
      *
      * Desc: This function sets the session timezone difference between the client side
      *       and server side.
      *
      * NOTE: This method is called internally by doOpen() and will
      * therefore rethrow any exceptions generated when running the ALTER command.
      */
    private void setTimeZone()
    {
      if (ServerMajorVersionNumber > 8) // ignore for versions prior to 9i
      {
        // The offset is taken for today's date so the current daylight-saving state is included.
        // Minutes use the absolute value and the sign comes from Hours; -5:30 becomes "-5:30". An
        // offset of -0:30 would lose its sign, since Hours is 0.
        System.TimeSpan zone = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now.Date);
        
        System.Text.StringBuilder alterCmd = new System.Text.StringBuilder();
        alterCmd.Append("ALTER SESSION SET TIME_ZONE = '");
        alterCmd.Append(zone.Hours);
        alterCmd.Append(":");
        alterCmd.Append(Math.Abs(zone.Minutes));
        alterCmd.Append("'");

        ExecuteNonQuery(alterCmd.ToString());
      }
    }

    private bool UsePrimaryCharsetAsConnectionCharset
    {
      get
      {
        return false; // disabled now that connection encoding support works
      }
    }

    // a rather ugly way to handle two reference issues related to xa
    private void handleCloseForXA()
    {
      // Only a pending XA branch needs the connection kept alive past close. Otherwise the caller
      // just drops xaResource and the normal close path runs.
      if (!xaResource.pending)
        return;

      // make a wondeful little clone that works like a real connection, minus the weird session pooling
      OracleConnection clonedCon = new OracleConnection(m_sConnString);
      // MemberwiseClone copies every field, so the clone takes over this object's wire connection,
      // session and cursor references. Clearing m_session and m_comm below then keeps this
      // instance's close from logging off or pooling the connection the pending XA work still
      // needs.
      OracleConnectionImpl clonedConImpl = (OracleConnectionImpl)this.MemberwiseClone();
      clonedCon.ConnectionImpl = clonedConImpl;
      clonedConImpl.Connection = clonedCon;

      // The clone must not carry the resource itself, or closing the clone would re-enter this XA
      // hand-off.
      clonedConImpl.xaResource = null;
      xaResource.implConn = clonedConImpl;
      xaResource.conn = clonedConImpl.Connection;
      // autoClose hands ownership of the cloned connection to the XA resource.
      xaResource.autoClose = true;

      // do not sever current connection
      m_session = null;
      // Without this null, the rest of doClose would reach the pooling or logoff branch for a
      // connection the clone now owns.
      m_comm = null;
    }

    internal bool CancelExecute()
    {
      bool isCanceled = false;

      // A break marker is sent only while a reply is being read. When the reader is idle there is
      // nothing to cancel, and false is returned.
      if (!m_NSPTDAPacket.IsReaderIdle)
      {
        m_comm.Writer.SendBreakMarkerPacket();
        isCanceled = true;
      }

      return isCanceled;
    }

    /// <summary>
    /// Sets the connection string after checking a list of valid keywords and their values.
    ///
    /// If the assignment fails, it rolls back and restores all instance variables and the ConnectionString
    /// to the last valid settings.
    /// </summary>
    /// <param name="connectionString"></param>
    protected override void setConnectionString(string connectionString)
    {
      // in case it fails...
      string prevConn = m_sConnString;

      // reset since these change on new connection string
      m_connectDescriptorList = null;
      m_currentDescriptorIndex = 0;

      try
      {
        base.setConnectionString(connectionString);

        // m_info is set by the base class when it supplies already-parsed settings; those are
        // copied as-is, without re-validation.
        if (m_info != null)
        {
          OracleConnectionInfo mapConnInfo = (OracleConnectionInfo)m_info;

          m_userID = mapConnInfo.UserID;
          m_password = mapConnInfo.Password;
          m_arraySize = mapConnInfo.FetchArraySize;
          m_packetBufferSize = mapConnInfo.PacketBufferSize;
          m_cursorDescriptionCache = mapConnInfo.CursorDescriptionCache;
          m_numberAsDouble = mapConnInfo.NumberAsDouble;
          m_workArounds = mapConnInfo.WorkArounds;
          m_serverName = mapConnInfo.ServerName;
          m_tnsnamesFile = mapConnInfo.TNSNamesFile;
          m_connectionTimeout = mapConnInfo.ConnectionTimeout;
          m_descriptionList = mapConnInfo.DescriptionList;
          m_connectionRetryCount = mapConnInfo.ConnectionRetryCount;
          m_connectionRetryDelay = mapConnInfo.ConnectionRetryDelay;
        }
        else if (connectionString == null || connectionString == string.Empty)
        {
          m_userID = string.Empty;
          m_password = string.Empty;
          m_arraySize = c_defaultFetchArraySize;
          m_packetBufferSize = c_defaultPacketBufferSize;
          m_cursorDescriptionCache = c_defaultCursorDescriptionCache;
          m_numberAsDouble = c_defaultNumberAsDouble;
          m_workArounds = c_defaultWorkArounds;
          m_serverName = string.Empty;
          m_tnsnamesFile = string.Empty;
          m_connectionTimeout = c_defaultConnectionTimeout;
          m_connectionRetryCount = c_defaultConnectionRetryCount;
          m_connectionRetryDelay = c_defaultConnectionRetryDelay;
          m_descriptionList = new TnsDescriptionList();
        }
        else
        {
          //validate options
          string sHost = m_options.Get(CON_HOST);
          string sSid = m_options.Get(CON_SID);
          string sServiceName = m_options.Get(CON_SERVICE_NAME);
          string sServerName = m_options.Get(CON_SERVER_NAME);
          string sDataSource = m_options.Get(CON_DATA_SOURCE);
          string sPort = m_options.Get(CON_PORT);
          string sServerType = m_options.Get(CON_SERVER_TYPE);
          string sUserId = m_options.Get(CON_USER_ID);
          string sPassword = m_options.Get(CON_PASSWORD);
          string sAltServers = m_options.Get(CON_ALTERNATE_SERVERS);
          string sLoadBalancing = m_options.Get(CON_LOAD_BALANCING);

          // we don't care about UID, as it is subordinate to User ID

          if (sServerName != null && sDataSource != null)
            throw OracleException.create(OracleExceptionReason.CONFLICT_DATA_SOURCE);

          if (sDataSource != null)
            sServerName = sDataSource;

          if (sServerName != null)
          {
            if (sHost != null || sPort != null || sSid != null || sServiceName != null || sServerType != null
              || sAltServers != null || sLoadBalancing != null)
              throw OracleException.create(OracleExceptionReason.CONFLICT_ADDRESS);
          }

          // SID and Service Name identify the database in two different ways, so only one may be
          // given.
          if (sSid != null && sServiceName != null)
            throw OracleException.create(OracleExceptionReason.CONFLICT_SID);

          // User ID and Password take precedence over UID and PWD, which are read only when the
          // longer forms are absent.
          if (sUserId == null)
            sUserId = m_options.Get(CON_UID);

          if (sPassword == null)
            sPassword = m_options.Get(CON_PWD);

          m_userID = (sUserId == null) ? string.Empty : sUserId;
          m_password = (sPassword == null) ? string.Empty : sPassword;

          m_tnsnamesFile = m_options.Get(CON_TNSNAMES_FILE);

          if (sServerName == null)
          {
            m_serverName = string.Empty;
            m_descriptionList = new TnsDescriptionList(
              sHost, sPort, sServiceName, sSid, sServerType, sAltServers, sLoadBalancing);
          }
          else
          {
            m_serverName = sServerName;
            m_descriptionList = TnsFile.CreateDescriptorList(sServerName, m_tnsnamesFile);
          }

          string sFetch = m_options.Get(CON_FETCH_ARRAY_SIZE);
          // int.Parse and bool.Parse throw on malformed values; the catch below then restores the
          // previous string.
          m_arraySize = (sFetch == null) ? c_defaultFetchArraySize : int.Parse(sFetch);

          string sPacket = m_options.Get(CON_PACKET_BUFFER_SIZE);
          m_packetBufferSize = (sPacket == null) ? c_defaultPacketBufferSize : int.Parse(sPacket);

          string sWorkArounds = m_options.Get(CON_WORK_AROUNDS);
          m_workArounds = (sWorkArounds == null) ? c_defaultWorkArounds : int.Parse(sWorkArounds);

          // Cursor Description Cache
          string sDescCache = m_options.Get(CON_CURSOR_DESCRIPTION_CACHE);
          m_cursorDescriptionCache = (sDescCache == null) ? c_defaultCursorDescriptionCache : bool.Parse(sDescCache);

          // Number As Double
          string sNumberAsDouble = m_options.Get(CON_NUMBER_AS_DOUBLE);
          m_numberAsDouble = (sNumberAsDouble == null) ? c_defaultNumberAsDouble : bool.Parse(sNumberAsDouble);

          // Connection Timeout
          string sTimeout = m_options.Get(CON_CONNECTION_TIMEOUT);
          m_connectionTimeout = (sTimeout == null) ? c_defaultConnectionTimeout : int.Parse(sTimeout);

          // Connection Retry Count
          string sConnRetryCount = m_options.Get(CON_CONNECTION_RETRY_COUNT);
          m_connectionRetryCount = (sConnRetryCount == null) ? c_defaultConnectionRetryCount : int.Parse(sConnRetryCount);

          // Connection Retry Delay
          string sConnRetryDelay = m_options.Get(CON_CONNECTION_RETRY_DELAY);
          m_connectionRetryDelay = (sConnRetryDelay == null) ? c_defaultConnectionRetryDelay : int.Parse(sConnRetryDelay);
        }
      }
      catch (Exception)
      {
        // back out on error (rethrow after doing so)
        setConnectionString(prevConn);
        throw;
      }
    }

    protected override CommonConnectionInfo createConnectionInfo()
    {
      OracleConnectionInfo info = new OracleConnectionInfo();

      info.UserID = m_userID;
      info.Password = m_password;
      info.FetchArraySize = m_arraySize;
      info.PacketBufferSize = m_packetBufferSize;
      info.CursorDescriptionCache = m_cursorDescriptionCache;
      info.NumberAsDouble = m_numberAsDouble;
      info.WorkArounds = m_workArounds;
      info.ServerName = m_serverName;
      info.TNSNamesFile = m_tnsnamesFile;
      info.DescriptionList = m_descriptionList;
      info.ConnectionTimeout = m_connectionTimeout;
      info.ConnectionRetryCount = m_connectionRetryCount;
      info.ConnectionRetryDelay = m_connectionRetryDelay;

      return info;
    }

    private TnsConnectDescriptor CurrentConnectDescriptor
    {
      get
      {
        if(m_connectDescriptorList == null)
        {
          m_connectDescriptorList = new ArrayList();

          // m_seed is not thread safe, but it doesn't really matter;
          // its only purpose is to randomize the descriptors.
          m_descriptionList.CollectConnectDescriptors(m_seed ++, m_connectDescriptorList, m_serverName);
          m_currentDescriptorIndex = 0;
        }

        // Building the list here lets the address properties answer before any connect. It uses
        // the same seed increment as makeConnection.
        return (TnsConnectDescriptor)m_connectDescriptorList[m_currentDescriptorIndex];
      }
    }

    #region private data
    private IsolationLevel m_level = IsolationLevel.ReadCommitted; // READ COMMITTED, by Oracle default
    private OracleXAResource xaResource = null;
    private bool m_successfulSend = false;

    private OracleCommunication m_comm; // the wire connection
    private OracleNSPTDAPacket m_NSPTDAPacket; // data packet wrapper over m_comm

    private OracleCursor m_cursor; // prevent extra roundtrip on CURSOR open/close

    private bool m_txnActive;

    // connection string parts
    private string m_userID;
    private string m_password;
    private int m_arraySize;
    private int m_packetBufferSize;
    private bool m_cursorDescriptionCache;
    private bool m_numberAsDouble;
    private int m_workArounds;
    private string m_serverName;
    private string m_tnsnamesFile;
    private TnsDescriptionList m_descriptionList;
    private int m_connectionTimeout;
    private int m_connectionRetryCount;
    private int m_connectionRetryDelay;

    // connection character set/encoding used on the wire
    private short m_connectionCharSet;
    private Encoding m_connectionEncoding; // mapped from charset

    // Client-side Oracle server properties
    private short m_databaseCharSet; // the database charset received at protocol negotiation.  All chars use DDCS.
    private short m_nationalCharSet; // the national charset for new strings and fallbacks.  All nchars use OSNCS.
    private short m_nationalCharSetOnServer; // used to determine what charset NCHAR/NVARCHAR data comes back in
    private Encoding m_nationalEncoding;

    // these need to be recomputed upon each non-pooled connection
    private string m_serverVersionInfo;  // 8i v8.1.6.0.0, etc.
    private string m_serverVersion; // a dotted version like "8.1.6.0.0"
    private int m_serverMajorVersionNumber; // for sanity checking
    private int m_serverVersionNumber; // for sanity checking
    private bool m_serverIsBigEndian;
    #endregion

    // column attribute cache, stored in connection since DESCRIBE_SELECT only offers describe attributes at execute time
    OracleColumnInfoCache m_columnCache;

    private ArrayList m_connectDescriptorList;
    private int m_currentDescriptorIndex;

    // counter for connect descriptors in sequential mode
    private static int m_seed;
    private static TnsCID m_cid;
  }
}
