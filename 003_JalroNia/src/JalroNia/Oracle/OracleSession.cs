/*
 * Runs one physical Oracle session over the TNS/TTI wire protocol for the shared session base
 * class. Connect walks a list of connect descriptors with retry and failover, then negotiates the
 * protocol, character sets and data types, reads the server version and authenticates. Activate
 * prepares the session each time it is handed out, and Deactivate tidies it when it comes back.
 * Transaction state is kept locally as AutoCommit, ManualCommit or LocalStarted and is changed by
 * simple TTI function calls, while distributed work goes through an XA resource enlisted via DTC.
 * Helper queries borrow the single primary cursor through GetCursor and ReleaseCursor, and a
 * communication failure leads to at most one Reconnect per call site.
 */
namespace JalroNia.Oracle
{
using System;
using System.Data;
using System.Collections;
using System.Text;
using System.IO;

using System.Transactions;
using System.EnterpriseServices;

using MiviTra.Common;

using JalroNia.Oracle.Wire;
using JalroNia.Oracle.TNS;

//-----------------------------------------------------------------------------

    internal sealed class OracleSession : CommonSession 
    {
        /// <summary>The file version.</summary>
        internal const string footprint = "$Revision:   1.31  $";
        /// <summary>Work around for bad driving software. Determines whether or not parameters bound as LONG or LOBs will cause the parameter to be bound as a lob</summary>
        internal const int WA_ALWAYS_BIND_LOBS_AS_LOBS = 1;

        /// <summary>Work around for bad server software. Logs on with the O3LOG sequence.</summary>
        internal const int WA_USE_O3LOG = 2;

        /// <summary>Work around for bad server software. Uses UTF-8 as the connection character set.</summary>
        internal const int WA_USE_UTF8 = 4;

        /// <summary>Work around for bad network equipment. TCP stripping bug NODELAY solution</summary>
        internal const int WA_NO_DELAY = 8;

        /// <summary>Work around for bad server software. XAresource class receives a few extraneous bytes.</summary>
        internal const int WA_USE_JAVA_XA = 32;

        /// <summary>Work around for bad server software. XAresource class gets authentication failure for the database user.</summary>
        internal const int WA_DISABLE_XA_AUTHENTICATION = 64;

        /// <summary>Wire protocol mode OALL7.</summary>
        internal const int WPM_OALL7 = 1;

        /// <summary>Wire protocol mode OALL8.</summary>
        internal const int WPM_OALL8 = 2;

        /// <summary>
        /// ORA_COMM_FAILURE is the server error number that Activate, BeginTransaction and
        /// DefaultSchema test for before trying Reconnect. The charset numbers are compared with
        /// the ids that the TTIPRO reply reports.
        /// </summary>
        private const int   ORA_COMM_FAILURE          = 3113;
        private const short ORA_CHARSET_UTF8          = 871;
        private const short ORA_CHARSET_JA16EUC       = 830;
        private const short ORA_CHARSET_JA16SJIS      = 832;
        /// <summary>
        /// These two values are flag bytes sent in the TTIDTY packet. Connect picks TTS_XCNVSTMT
        /// when the wire charset differs from the database charset, and TTS_UTF8 when both are
        /// UTF-8.
        /// </summary>
        private const byte  TTS_UTF8                  = 1;
        private const byte  TTS_XCNVSTMT              = 2;
        /// <summary>
        /// Connect starts the character-parameter threshold at this value. It divides the value by
        /// the database charset's widest character when the charsets differ on an older server.
        /// </summary>
        private const int   MAX_LOB_BIND_SIZE         = 4000;
        /// <summary>
        /// ExecuteAlterSession adds the timestamp formats and TIME_ZONE only when the server's
        /// major version is above this value.
        /// </summary>
        private const int   NON_ANSI_SERVER_VERSION   = 8;

        /// <summary>
        /// These are function codes for executeSimpleFunction and Disconnect. Each is sent as a
        /// bare TTIFUN packet and its reply is processed at once.
        /// </summary>
        private const byte  TTI_LOGOFF                = 9;
        private const byte  TTI_STOP_MANUAL_TRANSACT  = 12;
        private const byte  TTI_START_MANUAL_TRANSACT = 13;
        private const byte  TTI_COMMIT_TRANSACTION    = 14;
        private const byte  TTI_ROLLBACK_TRANSACTION  = 15;

        /// <summary>
        /// These are the packet types that makeConnectionHelper can get back from a connect packet.
        /// NSP_HDR_LSBF is compared with the byte order in the accept packet.
        /// </summary>
        private const int   NSPT_ACCEPT               = 2;
        private const int   NSPT_ACK                  = 3;
        private const int   NSPT_REFUSE               = 4;
        private const int   NSPT_REDIRECT             = 5;
        private const int   NSPT_RESEND               = 11;
        private const int   NSP_HDR_LSBF              = 1;

        /// <summary>
        /// This is the network link, created in makeConnectionHelper. A redirect replaces it, and
        /// Disconnect closes it and clears it.
        /// </summary>
        private OracleCommunication     m_comm;
        /// <summary>
        /// This is the packet that every TTI exchange goes through: append a subpacket, submit with
        /// the connection timeout, then read the reply. It only exists between a successful
        /// makeConnection and Disconnect.
        /// </summary>
        private OracleNSPTDAPacket      m_NSPTDAPacket;
        /// <summary>
        /// This field holds the primary cursor while it is not lent out. GetCursor takes it and
        /// sets the field to null, and ReleaseCursor puts it back.
        /// </summary>
        private OracleCursor            m_cursor;
        /// <summary>
        /// This is a weak reference, so the session does not keep a user's OracleTransaction alive.
        /// A collected target is what RollbackDeadTransaction treats as a dead transaction.
        /// </summary>
        private WeakReference           m_transaction;
        private OracleTransactionState  m_transactionState;
        private OracleXAResource        m_xaResource;            // non-null if it is enlisted in a transaction
        /// <summary>
        /// Activate resets this flag and other code sets it through SuccessfulSend. When it is
        /// true, Reconnect declines to rebuild the session.
        /// </summary>
        private bool                    m_successfulSend;

        /// <summary>
        /// This becomes true only after authentication succeeds. Disconnect sends a logoff only
        /// while it is true.
        /// </summary>
        private bool                    m_connected;
        /// <summary>
        /// Connect sets this, and it makes the next Activate run ActivateOperations even without
        /// ConnectionReset.
        /// </summary>
        private bool                    m_fresh;

        private short                   m_connectionCharSet;
        private Encoding                m_connectionEncoding;
        private short                   m_databaseCharSet;
        private short                   m_nationalCharSet;
        private short                   m_nationalCharSetOnServer;
        private Encoding                m_nationalEncoding;
        /// <summary>
        /// This is the limit exposed as WriteCharParamAtEndOfRXDThreshold. Its value comes from
        /// MAX_LOB_BIND_SIZE and may be divided by the database's bytes per character.
        /// </summary>
        private int                     m_writeCharParamAtEndOfRXDThreshold;

        private string                  m_serverVersionInfo;
        private string                  m_serverVersion;
        private string                  m_serverVersionNormalized;
        private int                     m_serverMajorVersionNumber;
        /// <summary>
        /// This holds the five version parts packed as a*100000 + b*10000 + c*1000 + d*100 + e.
        /// Connect compares it with 920400.
        /// </summary>
        private int                     m_serverVersionNumber;
        private bool                    m_serverIsBigEndian;
        private string                  m_defaultSchema;

        /// <summary>
        /// This starts from the options and is forced to WPM_OALL8 in Connect when the wire charset
        /// differs from the database charset.
        /// </summary>
        private int                     m_wireProtocolMode;
        /// <summary>
        /// These hold the session time zone's offset from the database time zone, split by
        /// computeTimeZoneHoursAndMinutes. The minutes carry the same sign as the hours.
        /// </summary>
        private int                     m_timeZoneHours;
        private int                     m_timeZoneMinutes;

        private OracleProcedureCache        m_procedureCache;
        private OracleColumnInfoCache       m_columnCache;

        /// <summary>
        /// This holds the descriptors gathered from the options' description list, built lazily by
        /// makeConnection or CurrentConnectDescriptor. Disconnect clears it, but Reconnect keeps
        /// it.
        /// </summary>
        private ArrayList               m_connectDescriptorList;
        /// <summary>
        /// This is the index of the descriptor that last connected. Host, Port, SID and ServiceName
        /// read from that descriptor.
        /// </summary>
        private int                     m_currentDescriptorIndex;

        /// <summary>
        /// These are grow-only scratch buffers shared by every caller on this session. A later call
        /// can overwrite what an earlier caller got back.
        /// </summary>
        private byte[]                  m_bytesBuffer;
        private char[]                  m_charsBuffer;

        /// <summary>
        /// These are static, so every session in the process shares them. m_seed is passed on and
        /// then incremented each time a descriptor list is collected.
        /// </summary>
        private static TnsCID           m_cid = new TnsCID();
        private static int              m_seed = 0;

    //-------------------------------------------------------------------------

        internal OracleSession(OracleConnectionOptions options)
            : base(OracleSessionFactory.SingletonInstance, options)
        {
            // This is only the starting mode; Connect can still raise it to OALL8.
            m_wireProtocolMode = options.WireProtocolMode;
        }

    //-------------------------------------------------------------------------

        protected override void Connect()
        {
            // Any failure anywhere in the handshake ends in the catch below. That catch tears the
            // half-built session down and rethrows the original exception.
            try
            {
                byte serverFlags = 0;

                // The column cache is created before the link exists, because Disconnect sets it
                // back to null.
                m_columnCache     = new OracleColumnInfoCache();
                makeConnection();
                m_NSPTDAPacket = new OracleNSPTDAPacket(this, m_comm);

                // The protocol negotiation must come first. Its reply carries the database
                // charset, the national charset and the server flags that later steps use.
                TTIPRODataPacket tpro = new TTIPRODataPacket(8);
                m_NSPTDAPacket.appendTTISubPacket(tpro);
                m_NSPTDAPacket.submit(m_options.ConnectionTimeout);
                // This checks the packet code before parsing, so an unexpected reply type surfaces
                // as a wire protocol error rather than a misread packet.
                if (m_NSPTDAPacket.getNextTTCCode() != TTIPacketCode.TTIPRO)
                    throw OEM.WireProtocolError();
                m_NSPTDAPacket.getNextNextTTISubpacket(tpro);
                m_databaseCharSet = (short)tpro.srvCharSet;
                serverFlags = (byte)tpro.srvFlags;

                string oracleCharsetName = OracleUtility.MapOracleCharsetToIANA(m_databaseCharSet);
                // The wire charset defaults to the database charset. Both the UTF-8 workaround and
                // the catch below replace it with UTF-8, and that change makes
                // WireCSMatchesOracleCS false from then on.
                m_connectionCharSet = m_databaseCharSet;
                try
                {
                    if (IsWorkAroundOn(WA_USE_UTF8))
                    {
                        m_connectionEncoding = Encoding.UTF8;
                        m_connectionCharSet  = ORA_CHARSET_UTF8;
                    }
                    else
                    {
                        m_connectionEncoding = Encoding.GetEncoding(oracleCharsetName);
                    }
                }
                catch (Exception)
                {
                    m_connectionEncoding = Encoding.UTF8;
                    m_connectionCharSet = ORA_CHARSET_UTF8;
                }

                m_nationalCharSetOnServer  = tpro.NationalCharset;
                oracleCharsetName = OracleUtility.MapOracleCharsetToIANA(m_nationalCharSetOnServer);
                // The national charset is handled on its own. NationalCharSetOnServer keeps the
                // server's value even when the encoding falls back to UTF-8 here.
                try
                {
                    m_nationalEncoding       = Encoding.GetEncoding(oracleCharsetName);
                    m_nationalCharSet        = m_nationalCharSetOnServer;
                }
                catch (Exception)
                {
                    m_nationalEncoding       = Encoding.UTF8;
                    m_nationalCharSet        = ORA_CHARSET_UTF8;
                }

                // The reader and writer must switch to the negotiated encoding before the TTIDTY
                // exchange sends any text.
                m_comm.Reader.Encoding      = m_connectionEncoding;
                m_comm.Writer.Encoding      = m_connectionEncoding;

                TTIDTYDataPacket dty = new TTIDTYDataPacket();
                dty.cliRIn = m_connectionCharSet;
                dty.cliRout = m_connectionCharSet;
                // Serverflags defaults to the byte the server sent. It is replaced by
                // TTS_XCNVSTMT, together with forcing OALL8, when charsets differ, or by TTS_UTF8
                // when both sides use UTF-8.
                if (m_databaseCharSet != m_connectionCharSet)
                {
                    serverFlags = TTS_XCNVSTMT;
                    m_wireProtocolMode = WPM_OALL8;
                }
                else if (m_connectionCharSet == ORA_CHARSET_UTF8)
                {
                    serverFlags = TTS_UTF8;
                }
                dty.flags = serverFlags;
                m_NSPTDAPacket.appendTTISubPacket(dty);
                m_NSPTDAPacket.submit(m_options.ConnectionTimeout);
                if (m_NSPTDAPacket.getNextTTCCode() != TTIPacketCode.TTIDTY)
                    throw OEM.WireProtocolError();
                m_NSPTDAPacket.getNextNextTTISubpacket(dty);

                // The version query must run after data type negotiation and before
                // authentication, because the threshold check below uses ServerVersionNumber.
                SetOracleVersionInfo();

                // Take 920400, which under SetOracleVersionInfo's packing is version 9.2.0.4.0. On
                // a server below that, with differing charsets and a database whose widest
                // character is 3 bytes, the threshold becomes 4000/3 = 1333.
                m_writeCharParamAtEndOfRXDThreshold = MAX_LOB_BIND_SIZE;
                if ((m_databaseCharSet != m_connectionCharSet) && (ServerVersionNumber < 920400))
                {
                    m_writeCharParamAtEndOfRXDThreshold = MAX_LOB_BIND_SIZE / OracleUtility.MaxBytesPerChar(m_databaseCharSet);
                }

                // Both logon paths take two round trips. The first sends the user and receives an
                // encryption key, and the second sends the password encrypted with that key.
                if (IsWorkAroundOn(WA_USE_O3LOG))
                {
                    // The first O3LOG packet carries an empty password and only fetches the key.
                    // The second packet is a new object built with the encrypted password.
                    TTIFUN_O3LOG o3log = new TTIFUN_O3LOG(false, m_options.UserID, string.Empty, WireCSMatchesOracleCS);
                    m_NSPTDAPacket.appendTTISubPacket(o3log);
                    m_NSPTDAPacket.submit(m_options.ConnectionTimeout);
                    m_NSPTDAPacket.processReply(o3log, true);
                    string encryptedPassword = GetString(Encoding.ASCII, encryptPassword(m_options.UserID, m_options.Password, o3log.getEncryptionKey()));
                    o3log = new TTIFUN_O3LOG(true, m_options.UserID, encryptedPassword, WireCSMatchesOracleCS);
                    m_NSPTDAPacket.appendTTISubPacket(o3log);
                    m_NSPTDAPacket.submit(m_options.ConnectionTimeout);
                    m_NSPTDAPacket.processReply(o3log, true);
                }
                else
                {
                    // This is true when the WA_DISABLE_XA_AUTHENTICATION bit is clear in the
                    // options.
                    bool optOutForJavaXA = IsWorkAroundOff(WA_DISABLE_XA_AUTHENTICATION);
                    // The same oauth object is reused for both round trips. It keeps the
                    // EncryptionKey from the first reply and carries the encrypted passwords in
                    // the second.
                    TTIFUN_OAUTHENTICATE oauth = new TTIFUN_OAUTHENTICATE(m_options.UserID, m_comm.TcpClient.LocalIpAddress, WireCSMatchesOracleCS, optOutForJavaXA);
                    m_NSPTDAPacket.appendTTISubPacket(oauth);
                    m_NSPTDAPacket.submit(m_options.ConnectionTimeout);
                    m_NSPTDAPacket.processReply(oauth, true);
                    oauth.EncryptedPassword = GetString(Encoding.ASCII, encryptPassword(m_options.UserID, m_options.Password, oauth.EncryptionKey));
                    // When a new password is supplied, it is encrypted with a key derived from the
                    // current password. It is sent in the same second round trip.
                    if (Options.NewPassword != null)
                        oauth.EncryptedNewPassword = GetString(Encoding.ASCII, encryptPassword(m_options.UserID, m_options.Password, oauth.EncryptionKey, Options.NewPassword));
                    m_NSPTDAPacket.appendTTISubPacket(oauth);
                    m_NSPTDAPacket.submit(m_options.ConnectionTimeout);
                    m_NSPTDAPacket.processReply(oauth, true);
                }

                // m_connected turns true only here. A failure before this point makes Disconnect
                // skip the logoff and just close the link.
                m_connected   = true;

                // Each session owns one primary cursor that is created here. ReleaseCursor keeps
                // it for reuse instead of closing it.
                m_cursor = new OracleCursor(this, 0);
                m_cursor.PrimaryCursor = true;

                // A new session starts in ManualCommit. The first Activate switches it to
                // AutoCommit through StopManualTransactionModeIfNeeded.
                m_transactionState = OracleTransactionState.ManualCommit;

                m_fresh = true;     // we've just connected, so we need to do stuff like logon trigger initialization.
            }
            catch (Exception)
            {
                // Cleanup errors are swallowed so that the caller sees the error that broke the
                // connect, not a secondary one.
                try
                {
                    Disconnect();
                }
                catch (Exception) {}

                throw;
            }
        }

    //-------------------------------------------------------------------------

        internal override void Activate(System.Transactions.Transaction transaction) 
        {
            // Each activation starts with no recorded send, which is what allows Reconnect to run
            // if ActivateOperations hits a communication failure.
            m_successfulSend = false;
            if (m_fresh || m_options.ConnectionReset)
            {
                try
                {
                    ActivateOperations();
                }
                catch (OracleException ex)
                {
                    // A successful Reconnect calls Connect and then Activate(null) itself, and
                    // that inner call already runs ActivateOperations on the fresh link. Any other
                    // error, or a failed reconnect, propagates.
                    if (ex.Number != ORA_COMM_FAILURE || !Reconnect()) // We only reconnect if we have a 3113
                        throw;
                }
                m_fresh = false;
            }

            // Enlistment is skipped when the transaction is already the one enlisted. A different
            // transaction while one is active makes Enlist throw, through HasTransaction.
            if ((transaction != null) && m_options.Enlist)
            {
                if (EnlistedTransaction != null && transaction.Equals(EnlistedTransaction)) 
                {
                    return;
                }
                Enlist(transaction);
            }
        }

    //-------------------------------------------------------------------------

        // Setup connection operations that are dependant on session attributes

        private void ActivateOperations()
        {
            // These steps must run in this order. Auto-commit mode is set first, then the date and
            // time formats and time zone, then the user's initialization SQL, and last the server
            // time zone offsets, read after the session time zone is set.
            StopManualTransactionModeIfNeeded();
            ExecuteAlterSession();
            if (Options.InitializationString != string.Empty)
            {
                ExecuteNonQuery(Options.InitializationString);
            }

            GetLocalTimeZoneOffsetsFromServer();
        }

    //-------------------------------------------------------------------------

        internal override void Deactivate() 
        {
            // Only a local transaction still open when the session is returned is rolled back. A
            // rollback that fails marks the session doomed instead of throwing.
            if (!HasEnlistedTransaction && OracleTransactionState.LocalStarted == TransactionState)
            {
                // Rollback local transaction, non-pooled connections really need this, but 
                // they don't implement reset, so we do it for all connections.
                try
                {
                    RollbackTransaction();
                }
                catch (Exception) 
                {
                    IsDoomed = true;
                }
            }
        }


    //-----------------------------------------------------------------------------

        protected override void Disconnect()
        {
            // The logoff and the cursor close only go out while logged on. Their errors are traced
            // and not thrown, so the link below is always closed.
            if (m_connected)
            {
                try
                {
                    if (m_cursor != null)
                    {
                        m_cursor.CloseCursorHandle();
                        m_cursor = null;
                    }

                    TTIFUNDataPacket fun = new TTIFUNDataPacket(TTI_LOGOFF);
                    m_NSPTDAPacket.appendTTISubPacket(fun);
                    m_NSPTDAPacket.submit(m_options.ConnectionTimeout);
                    m_NSPTDAPacket.processReply(fun, true);
                }
                catch (Exception ex)
                {
                    CommonTrace.TraceExceptionWithoutRethrow(ex);
                }
            }

            try 
            {
                if (m_comm != null) 
                {
                    m_comm.close();
                }
            }
            catch (Exception ex)
            {
                CommonTrace.TraceExceptionWithoutRethrow(ex);
            }

            // Clearing the descriptor list here means the next Connect collects descriptors again
            // with a new seed. The schema and the caches are also reset, because they belong to
            // the old server session.
            m_connected         = false;
            m_comm              = null;
            m_NSPTDAPacket      = null;
            m_connectDescriptorList  = null;
            m_columnCache       = null;
            m_procedureCache    = null;
            m_bytesBuffer       = null;
            m_charsBuffer       = null;
            m_defaultSchema     = null;
        }

    //-----------------------------------------------------------------------------
    
        internal bool Reconnect()
        {
            // The old session state is dropped before Connect so that the cursor, caches and
            // schema are rebuilt. m_connectDescriptorList is kept, so the same descriptors are
            // reused.
            m_cursor          = null;
            m_comm            = null;
            m_columnCache     = null;
            m_procedureCache  = null;
            m_connected       = false;
            m_defaultSchema   = null;

            bool connected = false;
            // A reconnect is attempted only when no distributed transaction is enlisted and
            // nothing has been marked as successfully sent since Activate. In any other case the
            // session is just doomed.
            if ((!HasEnlistedTransaction) && !m_successfulSend)
            {
                try 
                {
                    Connect();
                    Activate(null);
                    connected = true;
                }
                catch (Exception)
                {
                }
            }
            // Every path that does not reconnect, whether refused or failed, marks the session
            // doomed, and the caller gets false.
            if (!connected)
            {
                IsDoomed = true;
            }
            return connected;
        }

    //-----------------------------------------------------------------------------

        public System.Data.Common.DbTransaction BeginTransaction(OracleConnection connection, System.Data.IsolationLevel level)
        {
            // Only one transaction at a time is allowed, whether it is a local one already started
            // or an enlisted distributed one.
            if (m_transactionState == OracleTransactionState.LocalStarted || HasEnlistedTransaction)
                throw CEM.CreateNoParallelTransactions();

            // this is correct, since the user is explicitly creating the transaction, we shouldn't "RollbackDeadTransaction"
            OracleTransaction transaction;
            // Creating the transaction may talk to the server. On a communication failure the
            // session reconnects once and retries the creation, and any second failure propagates.
            try
            {
                transaction = new OracleTransaction(connection, level);
            }
            catch (OracleException oe)
            {
                if (oe.Number == ORA_COMM_FAILURE && Reconnect())
                    transaction = new OracleTransaction(connection, level);
                else
                    throw;
            }

            // The transaction is stored through a weak reference by the Transaction setter.
            this.Transaction = transaction;
            return (System.Data.Common.DbTransaction)transaction;
            
        }

        /// <summary>
        /// A local transaction whose object has been collected is rolled back first, so that its
        /// leftover state does not make Enlist refuse with a transaction-present error.
        /// </summary>
        internal void EnlistTransaction(System.Transactions.Transaction transaction)
        {
            RollbackDeadTransaction();
            Enlist(transaction);
        }

        /// <summary>
        /// This enlists through DTC. The result codes -1 and -2 from the XA resource, and a missing
        /// file, are mapped to the two errors below; any other result counts as success.
        /// </summary>
        private void Enlist(System.Transactions.Transaction transaction)
        {
            if (HasTransaction)
                throw CEM.CreateTransactionPresent();
            m_xaResource = new OracleXAResource(this);
            IDtcTransaction dtcTransaction = TransactionInterop.GetDtcTransaction(transaction);
            int result = 0;
            try
            {
                result = m_xaResource.Enlist(dtcTransaction);
            }
            catch (FileNotFoundException)
            {
                throw CEM.CreateNoDtcInstallation();
            }

            if (result == -1)
            {
                throw CEM.CreateNoDtcInstallation();
            }
            if (result == -2)
            {
                throw CEM.CreateEnlistFailed();
            }

            EnlistedTransaction = transaction;
        }

        /// <summary>
        /// The XA resource is dropped when the distributed transaction ends, and that is what
        /// HasEnlistedTransaction-based checks rely on for the next enlistment.
        /// </summary>
        protected override void TransactionCompleted(System.Transactions.Transaction transaction)
        {
            m_xaResource = null;
        }

    //-----------------------------------------------------------------------------

        internal string XAConnectionString
        {
            // This uses SID when the current descriptor has one, and otherwise its service name.
            // It builds host=H;SID=S;port=P;user id=U;password=W from the current descriptor and
            // the options.
            get
            {
                string sidText;
                if (SID == "")
                {
                    sidText = string.Format("Service Name={0}", ServiceName);
                }
                else
                {
                    sidText = string.Format("SID={0}", SID);
                }
                return string.Format("host={0};{1};port={2};user id={3};password={4}", Host, sidText, Port, m_options.UserID, m_options.Password);
            }
        }

    //-----------------------------------------------------------------------------

        internal OracleConnection OwningConnection
        {
            get
            {
                // This returns null when the session has no owner or the owner is not an
                // OracleConnection. Info messages are then dropped.
                object owner = Owner;
                if (owner is OracleConnection)
                {
                    return (OracleConnection)owner;
                }
                else
                {
                    return null;
                }
            }
        }

    //------------------------------------------------------------------------------------------

        internal override string ServerVersionNormalized
        {
            get { return m_serverVersionNormalized; }
        }

        internal override string ServerVersion
        {
            get { return m_serverVersionInfo; }
        }

        internal int Port
        {
            // Host, Port, SID and ServiceName all read the descriptor chosen by the last
            // makeConnection. They build the list lazily when it is absent, which is the case
            // after Disconnect.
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

        internal string ServerName
        {
            get { return Options.DataSource; }
        }

        internal bool CursorDescriptionCache
        {
            get { return Options.CursorDescriptionCache; }
        }

        internal bool NumberAsDouble
        {
            get { return Options.NumberAsDouble; }
        }

        internal int FetchArraySize
        {
            get { return Options.FetchArraySize; }
        }
        
        internal int PacketBufferSize
        {
            get { return Options.PacketBufferSize; }
        }

        internal int WireProtocolMode
        {
            get { return m_wireProtocolMode; }
        }

        internal OracleConnectionOptions Options
        {
            get { return m_options as OracleConnectionOptions; }
        }

        internal string DatabaseCharacterSetName
        {
            get { return OracleUtility.MapOracleCharsetToIANA(m_databaseCharSet); }
        }

        internal string NationalCharacterSetName
        {
            get { return OracleUtility.MapOracleCharsetToIANA(m_nationalCharSet); }
        }

        internal int WriteCharParamAtEndOfRXDThreshold
        {
            get { return m_writeCharParamAtEndOfRXDThreshold; }
        }

        /// <summary>
        /// This is true only when every bit of workAroundId is set. IsWorkAroundOff is true only
        /// when none is set, so for the single-bit WA_ constants the two are opposites.
        /// </summary>
        internal bool IsWorkAroundOn(int workAroundId)
        {
            if ((Options.WorkArounds & workAroundId) == workAroundId)
                return true;

            return false;
        }

        internal bool IsWorkAroundOff(int workAroundId)
        {
            if ((Options.WorkArounds & workAroundId) == 0)
                return true;

            return false;
        }

        /// <summary>
        /// This is set by code that sends requests. Reconnect reads it, and Activate clears it.
        /// </summary>
        internal bool SuccessfulSend
        {
            get { return m_successfulSend; }
            set { m_successfulSend = value; }
        }

        internal string DefaultSchema
        {
            get 
            { 
                // The schema is read once per server session and cached. Disconnect and Reconnect
                // set it back to null, and one communication failure gets one reconnect and retry.
                if (m_defaultSchema == null)
                {
                    try
                    {
                        m_defaultSchema = GetDefaultSchema();
                    }
                    catch (OracleException ex)
                    {
                        if (ex.Number == ORA_COMM_FAILURE && Reconnect())
                            m_defaultSchema = GetDefaultSchema();
                        else
                            throw;
                    }
                }
                return m_defaultSchema;
            }
        }

        private string GetDefaultSchema()
        {
            string defaultSchema = null;

            OracleCursor cursor = GetCursor();
            cursor.Timeout    = m_options.ConnectionTimeout;
            try
            {
                // The single USER column is described with width 30. If several rows came back the
                // last would win, and no rows leaves the result null.
                OracleColumnInfo[] bindInfo = {new OracleColumnInfo("USER", this, 30)};
                cursor.ExecuteQuery("SELECT USER FROM DUAL", bindInfo);
                while (cursor.Read())
                {
                    defaultSchema = cursor.Columns[0].getString();
                }
            }
            finally
            {
                ReleaseCursor(cursor);
            }
            return defaultSchema;
        }


    //-------------------------------------------------------------------------

        internal OracleTransaction Transaction
        {
            get 
            { 
                // This returns the transaction only while its object is alive and still attached
                // to a connection. A detached one is cleared from the reference so later checks
                // see none.
                if (m_transaction != null && m_transaction.IsAlive)
                {
                    if (null != ((OracleTransaction)m_transaction.Target).Connection)
                    {
                        return (OracleTransaction)m_transaction.Target;
                    }
                    else
                    {
                        m_transaction.Target = null;
                    }
                }
                return null;
            }

            set 
            { 
                // The setter reuses the existing WeakReference object rather than allocating a new
                // one. Setting null leaves it pointing at nothing.
                if (m_transaction != null)
                {
                    m_transaction.Target = value;
                }
                else
                {
                    m_transaction = new WeakReference(value);
                }
            }
        }

        internal bool HasTransaction
        {
            get 
            { 
                // A transaction counts as present when a local one is started or a distributed one
                // is enlisted. Being in ManualCommit alone does not count.
                return (OracleTransactionState.LocalStarted == TransactionState || HasEnlistedTransaction);
            }
        }

        internal OracleTransactionState TransactionState
        {
            get { return m_transactionState; }
        }

        //-----------------------------------------------------------------------------

        internal void StopManualTransactionModeIfNeeded() 
        {
            // This only leaves ManualCommit. AutoCommit and LocalStarted are left as they are.
            if (m_transactionState == OracleTransactionState.ManualCommit)
                StopManualTransactionMode();
        }

        internal void StopManualTransactionMode() 
        {
            executeSimpleFunction(TTI_STOP_MANUAL_TRANSACT);
            m_transactionState = OracleTransactionState.AutoCommit;
        }

        /// <summary>
        /// The session moves to ManualCommit only if it is in AutoCommit, then optionally runs the
        /// serializable statement, and always ends in LocalStarted. Commit and rollback bring it
        /// back to ManualCommit, not AutoCommit.
        /// </summary>
        internal void StartManualTransactionMode(bool serialize) 
        {
            if (m_transactionState == OracleTransactionState.AutoCommit) 
            {
                executeSimpleFunction(TTI_START_MANUAL_TRANSACT);
                m_transactionState = OracleTransactionState.ManualCommit;
            }
            if (serialize)
                ExecuteNonQuery("set transaction isolation level serializable");
            
            m_transactionState = OracleTransactionState.LocalStarted;
        }

        internal void CommitTransaction()
        {
            executeSimpleFunction(TTI_COMMIT_TRANSACTION);
            m_transactionState = OracleTransactionState.ManualCommit;
        }

        internal void RollbackTransaction()
        {
            // After rollback the weak reference is cleared as well, so Transaction returns null.
            // Commit leaves the reference as it is.
            executeSimpleFunction(TTI_ROLLBACK_TRANSACTION);
            m_transactionState = OracleTransactionState.ManualCommit;
            if (m_transaction != null)
            {
                m_transaction.Target = null;
            }
        }

        internal void RollbackDeadTransaction()
        {
            // This runs only when a transaction was recorded and its object is no longer alive,
            // meaning it was collected without being committed or rolled back.
            if (m_transaction != null && !m_transaction.IsAlive)
            {
                RollbackTransaction();
            }
        }

    //-----------------------------------------------------------------------------

        internal int ExecuteNonQuery(string commandText)
        {
            int rowsaffected;
            // This borrows the primary cursor when it is free, and otherwise a temporary one. The
            // connection timeout is used as the statement timeout.
            OracleCursor cursor = GetCursor();
            cursor.Timeout    = m_options.ConnectionTimeout;
            try
            {
                rowsaffected = cursor.Execute(commandText);
            }
            finally
            {
                // The flag is cleared before ReleaseCursor, which calls CancelCursor when this is
                // the primary cursor. The cursor is released even when Execute throws.
                cursor.NeedsCursorCancel = false;
                ReleaseCursor(cursor);            
            }
            return rowsaffected;
        }

    //-----------------------------------------------------------------------------

        internal OracleCommunication Communication
        {
            get { return m_comm; }
        }

        internal OracleNSPTDAPacket NSPTDAPacket
        {
            get { return m_NSPTDAPacket; }
        }

        /// <summary>
        /// The counters of the owning connection while its StatisticsEnabled is on, else null;
        /// the reader and writer of the link add to them.
        /// </summary>
        internal OracleStatistics Statistics
        {
            get { return m_statistics; }
            set { m_statistics = value; }
        }

        private OracleStatistics m_statistics;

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

        internal string ServerVersionInfo
        {
            get { return m_serverVersionInfo; }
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

        internal int TimeZoneHours
        {
            get { return m_timeZoneHours; }
        }

        internal int TimeZoneMinutes
        {
            get { return m_timeZoneMinutes; }
        }

        /// <summary>
        /// The buffer grows only when asked for more than it holds, so the array returned may be
        /// longer than maxLength. For example, asking for 10 after 100 returns the 100-byte array.
        /// </summary>
        internal byte[] GetBytesBuffer(int maxLength)
        {
            if (m_bytesBuffer == null || maxLength > m_bytesBuffer.Length)
            {
                m_bytesBuffer = new byte[maxLength];
            }
            return m_bytesBuffer;
        }

        internal char[] GetCharsBuffer(int maxLength)
        {
            if (m_charsBuffer == null || maxLength > m_charsBuffer.Length)
            {
                m_charsBuffer = new char[maxLength];
            }
            return m_charsBuffer;
        }

        /// <summary>
        /// These overloads all copy through the shared char buffer into a new string, so reusing
        /// the buffer does not change strings that were already returned.
        /// </summary>
        internal string GetString(Encoding encoding, byte[] bytes)
        {
            return GetString(encoding, bytes, 0, bytes.Length);
        }

        //This uses the current session encoding
        internal string GetString(byte[] bytes)
        {
            return GetString(Encoding, bytes, 0, bytes.Length);
        }

        //This uses the current session encoding
        internal string GetString(byte[] bytes, int byteIndex, int byteCount) 
        {
            return GetString(Encoding, bytes, byteIndex, byteCount);
        }

        internal string GetString(Encoding encoding, byte[] bytes, int byteIndex, int byteCount) 
        {
            // GetMaxCharCount gives an upper bound for any byteCount bytes, so GetChars cannot
            // overrun the buffer. Only the first charsCount chars are used.
            char[] chars = GetCharsBuffer(encoding.GetMaxCharCount(byteCount));
            int charsCount = encoding.GetChars(bytes, byteIndex, byteCount, chars, 0);
            return new string(chars, 0, charsCount);
        }

        internal bool WireCSMatchesOracleCS
        {
            get 
            { 
                // This becomes false when the UTF-8 workaround or an unsupported database charset
                // switched the wire to UTF-8. The TTIFUN packets receive this value.
                if (m_databaseCharSet != m_connectionCharSet)
                {
                    return false;
                }
                return true;
            }
        }

        internal bool JapaneseCharsetAsUTF8
        {
            get
            {
                // This is true when the database uses JA16SJIS or JA16EUC but the wire runs in
                // UTF-8, for example after the UTF-8 workaround.
                return (
                    ((m_databaseCharSet == ORA_CHARSET_JA16SJIS) ||
                     (m_databaseCharSet == ORA_CHARSET_JA16EUC)) &&
                    (m_connectionCharSet == ORA_CHARSET_UTF8)
                );
            }
        }

        internal OracleColumnInfoCache ColumnInfoCache
        {
            // This is created in Connect and is null after Disconnect or Reconnect, until the next
            // Connect.
            get { return m_columnCache; }
        }

        internal OracleProcedureCache ProcedureCache
        {
            get 
            { 
                // The procedure cache is created on first use with the options' description
                // setting. Disconnect and Reconnect drop it along with the old session.
                if (m_procedureCache == null)
                {
                    m_procedureCache = new OracleProcedureCache(this, Options.ProcedureDescriptionCache);
                }
                return m_procedureCache; 
            }
        }

    //-----------------------------------------------------------------------------

        internal OracleCursor GetCursor()
        {
            OracleCursor cursor;
            // Only one primary cursor exists. While it is lent out, each further request gets a
            // new non-primary cursor on id 0.
            if (m_cursor != null)
            {
                cursor = m_cursor;
                m_cursor = null;
            }
            else
            {
                cursor = new OracleCursor(this, 0);
            }
            return cursor;
        }

        internal void ReleaseCursor(OracleCursor cursor)
        {
            // The primary cursor is cancelled and kept for the next GetCursor. Any other cursor
            // has its handle closed, so it is not reused.
            if (cursor.PrimaryCursor)
            {
                cursor.CancelCursor();
                m_cursor = cursor;
            }
            else
            {
                cursor.CloseCursorHandle();
            }
        }

    //-----------------------------------------------------------------------------

        private byte[] encryptPassword(string uid, string pwd, byte[] key)
        {
            // Encrypting for logon means encrypting the current password itself.
            return encryptPassword(uid, pwd, key, pwd);
        }

        // The text (the password, or a new one) encrypted with the session key that the user's
        // password opens.
        private byte[] encryptPassword(string uid, string pwd, byte[] key, string text)
        {
            // The text is zero-padded up to a multiple of 8 bytes. For example, 10 characters give
            // padLength 6 and a 16-byte block, while 8 characters give padLength 0.
            int pwdLength = text.Length;
            int padLength = pwdLength % 8 > 0 ? (8 - pwdLength % 8) : 0;
            bool uid8bit = false;

            ASCIIEncoding e = new ASCIIEncoding();
            LogonPasswordCipher cipher = new LogonPasswordCipher();
            // The user key comes from the user id and the current password. It unlocks the session
            // key that the server sent, and that session key encrypts the padded text.
            byte[] fkey1 = cipher.DeriveUserKey(uid, pwd, uid8bit);
            byte[] rkey1 = cipher.DecryptSessionKey(fkey1, key);
            byte[] pwdBytesPad = new byte[pwdLength + padLength];

            // Characters outside ASCII become '?' under ASCIIEncoding. The copy assumes one byte
            // per character of text.
            System.Array.Copy(e.GetBytes(text), 0, pwdBytesPad, 0, pwdLength);

            byte[] encryptedPwd = cipher.Encrypt(rkey1, pwdBytesPad);

            //Create a buffer for the hex conversion. Its max size is twice the size of the encrypted binary plus one for padding char.
            //Round odd length lengths if needed.
            byte[] hex = new byte[2 * pwdBytesPad.Length + 1];

            // This throws when the cipher output is longer than the padded input, because the hex
            // form would not fit.
            if (hex.Length < 2 * encryptedPwd.Length)
                throw OEM.WirePasswordEncryptionError();

            for (int i = 0; i < encryptedPwd.Length; ++i)
            {
                // Each byte becomes two uppercase hex digits, high nibble first. For example, 0x3C
                // gives '3' then 'C'.
                hex[i * 2] = nibbleToHex((byte)((encryptedPwd[i]& 0xf0) >> 4));
                hex[i * 2 + 1] = nibbleToHex((byte)(encryptedPwd[i] & 0xf));
            }

            //In the event of odd lenght, add the padding character
            hex[hex.Length - 1] = nibbleToHex((byte)padLength);

            return hex;
        }

        private byte nibbleToHex(byte nibbleVal)
        {
            nibbleVal = (byte)(nibbleVal&0xF);
            // Values 0 to 9 map to '0' to '9' (48 + n), and 10 to 15 map to 'A' to 'F' (65 + n -
            // 10).
            return (byte)(nibbleVal >= 10 ? (nibbleVal - 10 + 65) : (nibbleVal + 48));
        }

    //-----------------------------------------------------------------------------

        private void makeConnection() 
        {
            OracleErrorCollection errors = null;
            int iterations = 0;

            // The list is collected once and kept across Reconnect. Collection uses the shared
            // seed and bumps it.
            if (m_connectDescriptorList == null)
            {
                m_connectDescriptorList = new ArrayList();
                Options.DescriptionList.CollectConnectDescriptors(m_seed++, m_connectDescriptorList, Options.DataSource);
                m_currentDescriptorIndex = 0;
            }

            // Each pass tries every descriptor in order and stops at the first that connects. The
            // number of passes is ConnectionRetryCount + 1, with ConnectionRetryDelay seconds
            // between them. For example, a retry count of 2 and 3 descriptors gives up to 9
            // attempts.
            while (true)
            {
                for (int i = 0; i < m_connectDescriptorList.Count; i++)
                {
                    TnsConnectDescriptor curConnectDescriptor = (TnsConnectDescriptor)m_connectDescriptorList[i];
                    try
                    {
                        makeConnectionHelper(curConnectDescriptor);
                        m_currentDescriptorIndex = i;

                        // When an earlier descriptor failed before this one succeeded, the owning
                        // connection receives a failover info message with the collected errors.
                        if (errors != null)
                        {
                            OracleInfoMessageEventArgs e = new OracleInfoMessageEventArgs(OracleStrings.CONNECT_FAILOVER_OCCURRED, errors);
                            sendInfoMessageEvent(e);
                        }

                        return;
                    }
                    catch (Exception ex)
                    {
                        // With a single descriptor and no retries, the original exception is
                        // rethrown unchanged instead of being wrapped in an error collection.
                        if (m_connectDescriptorList.Count == 1 && m_options.ConnectionRetryCount == 0)
                        {   // We only had 1 connection string ... don't run all the funky code below here
                            throw;
                        }

                        if (errors == null)
                        {
                            errors = new OracleErrorCollection();
                        }
                        // Only the first pass's failures are recorded, so retries do not add
                        // duplicate errors to the final exception.
                        if (iterations == 0)
                        {
                            errors.Add(new OracleError(ex));
                        }
                    }
                }

                iterations++;
                if (iterations > m_options.ConnectionRetryCount)
                {
                    break;
                }
                System.Threading.Thread.Sleep(m_options.ConnectionRetryDelay * 1000); // Delay in seconds
            }

            // After all passes fail, one exception carries the errors from the first pass.
            throw OEM.Native(errors);
        }


        private void makeConnectionHelper(TnsConnectDescriptor connectDescriptor) 
        {
            // The connect string embeds the static client identification m_cid.
            string            connectString = connectDescriptor.GetConnectString(m_cid);
            string            host   = connectDescriptor.Address.Host;
            int               port   = connectDescriptor.Address.Port;
            bool              done   = false;

            bool              needNoDelay = IsWorkAroundOn(WA_NO_DELAY);

            m_comm                   = new OracleCommunication(this, host, port, needNoDelay);

            // This keeps sending the same connect packet until the listener accepts or
            // acknowledges. A refuse or an unknown packet type ends the loop with an exception.
            while (!done) 
            {
                OracleNSPTCNPacket tcn = new OracleNSPTCNPacket(m_comm, connectString.ToString(), false);
                int type = tcn.submit(m_options.ConnectionTimeout);
                switch (type)
                {
                    case NSPT_REFUSE:
                        OracleNSPTRFPacket rf = new OracleNSPTRFPacket(m_comm);
                        rf.receiveReply();
                        int userReason = rf.userReason;
                        // When the refuse text contains a number between "ERR=" and the next ')',
                        // that number replaces userReason. For example, "(ERR=42)" yields 42.
                        int errorStart = rf.errorString.IndexOf("ERR=") + 4;
                        int errorEnd   = rf.errorString.IndexOf(')', errorStart);
                        if ((errorStart > 0) && (errorEnd > errorStart))
                        {
                            userReason = Int32.Parse(rf.errorString.Substring(errorStart, (errorEnd-errorStart)));
                        }
                        throw OEM.CreateTnsException(userReason, null);
                    case NSPT_REDIRECT:
                        // A redirect closes the current link and builds a new descriptor from the
                        // old one and the redirect string. It opens a link to the new host and
                        // port, and the loop then sends a fresh connect packet there.
                        OracleNSPTRDPacket rd = new OracleNSPTRDPacket(m_comm);
                        rd.receiveReply();
                        m_comm.close();
                        connectDescriptor = new TnsConnectDescriptor(connectDescriptor, rd.conString);
                        connectString     = connectDescriptor.GetConnectString(m_cid);
                        host              = connectDescriptor.Address.Host;
                        port              = connectDescriptor.Address.Port;
                        m_comm            = new OracleCommunication(this, host, port, needNoDelay);
                        break;
                    case NSPT_ACCEPT:
                        OracleNSPTACPacket ac = new OracleNSPTACPacket(m_comm);
                        ac.receiveReply();
                        // The endianness flag is set only from an accept packet. An ACK leaves it
                        // at its previous value.
                        m_serverIsBigEndian = (ac.byteOrder == NSP_HDR_LSBF) ? true : false;
                        done = true;
                        break;
                    case NSPT_ACK:
                        done = true;
                        break;
                    case NSPT_RESEND:
                        // A resend request goes around the loop and sends the connect packet again
                        // on the same link.
                        break;
                    default:
                        throw OEM.WireProtocolError();
                }
            }
        }

    //-----------------------------------------------------------------------------

        internal override void SendEventInfoMessage(string message)
        {
            OracleConnection owner = OwningConnection;
            if (owner != null)
            {
                // A plain message is wrapped with 0 for both extra arguments. Nothing is raised
                // when no OracleConnection owns the session.
                OracleInfoMessageEventArgs args = new OracleInfoMessageEventArgs(message, 0, 0);
                owner.RaiseInfoMessage(args);
            }
        }

        internal void sendInfoMessageEvent(OracleInfoMessageEventArgs e)
        {
            OracleConnection owner = OwningConnection;
            if (owner != null)
            {
                owner.RaiseInfoMessage(e);
            }
        }

        /// <summary>
        /// This is one round trip for a bare function code. Transaction mode changes, commit and
        /// rollback all use it, and errors come from processReply.
        /// </summary>
        private void executeSimpleFunction(byte functionCode)
        {
            TTIFUNDataPacket fun = new TTIFUNDataPacket(functionCode);
            m_NSPTDAPacket.appendTTISubPacket(fun);
            m_NSPTDAPacket.submit(m_options.ConnectionTimeout);
            m_NSPTDAPacket.processReply(fun, true);
        }

        private void SetOracleVersionInfo()
        {
            TTIFUN_OVERSION overs = new TTIFUN_OVERSION(WireCSMatchesOracleCS);
            m_NSPTDAPacket.appendTTISubPacket(overs);
            m_NSPTDAPacket.submit(m_options.ConnectionTimeout);
            m_NSPTDAPacket.processReply(overs, true);
            // RdbmsVersion is the full banner text. ServerVersion and ServerVersionInfo return it,
            // while ServerVersionNormalized returns the padded form built below.
            m_serverVersionInfo = overs.RdbmsVersion;

            //Parse out the rdbms version from Oracle Database 10g Enterprise Edition Release 10.1.0.2.0 - Production
            string oracleInfo = m_serverVersionInfo;
            // A missing "Release " leaves rdbmsStart 0, so the rdbmsStart > 0 test falls back to
            // the default version.
            int rdbmsStart = oracleInfo.IndexOf("Release ");
            // A found "Release " moves the start past its 8 characters, to the first digit of the
            // version.
            rdbmsStart = (rdbmsStart < 0) ? 0 : rdbmsStart + 8;
            int rdbmsEnd   = oracleInfo.IndexOf(" -", rdbmsStart);
            if (rdbmsStart > 0 && rdbmsEnd > 0 & rdbmsEnd > rdbmsStart)
            {
                m_serverVersion = oracleInfo.Substring(rdbmsStart, (rdbmsEnd-rdbmsStart));
            }
            else
            {
                m_serverVersion = "8.0.0.0.0"; //Assume a very old version.
            }
 
            // The major number is the text before the first dot. For example, "10.1.0.2.0" gives
            // 10.
            m_serverMajorVersionNumber = Int32.Parse(m_serverVersion.Substring(0, m_serverVersion.IndexOf('.')));

            //Compute the server version number.
            string[] versionNumbers = m_serverVersion.Split(new char[] {'.'});
            int[] versionIntegers = new Int32[5];
            // Fewer than five numeric parts, or a non-number, make the whole version fall back to
            // 8.0.0.0.0, while the major number from the line above is kept.
            try 
            {
                for (int i =0; i < 5; ++i)
                    versionIntegers[i] = Int32.Parse(versionNumbers[i]);
            }
            catch (Exception)
            {
                //Assume an old server, this happens on 8.x server with JDBC thin driver.
                versionIntegers[0] = 8;
                versionIntegers[1] = 0;
                versionIntegers[2] = 0;
                versionIntegers[3] = 0;
                versionIntegers[4] = 0;
            }

            // For example, 10.1.0.2.0 packs to 1000000 + 10000 + 0 + 200 + 0 = 1010200 and
            // normalizes to "10.01.00.02.00".
            m_serverVersionNumber = versionIntegers[0]*100000 + versionIntegers[1]*10000 + versionIntegers[2]*1000 + versionIntegers[3]*100 + versionIntegers[4];
            m_serverVersionNormalized = String.Format("{0:D2}.{1:D2}.{2:D2}.{3:D2}.{4:D2}", 
                versionIntegers[0], versionIntegers[1], versionIntegers[2], versionIntegers[3], versionIntegers[4]);
        }

        private void ExecuteAlterSession() 
        {
            // Every session gets the same date format. Servers above major version 8 also get the
            // timestamp formats and the client's time zone in the same statement.
            StringBuilder sb = new StringBuilder();            
            sb.Append("ALTER SESSION SET NLS_DATE_FORMAT = 'YYYY-MM-DD HH24:MI:SS'"); 
            if (ServerMajorVersionNumber > NON_ANSI_SERVER_VERSION)
            {
                sb.Append(" NLS_TIMESTAMP_FORMAT = 'YYYY-MM-DD HH24:MI:SSXFF' NLS_TIMESTAMP_TZ_FORMAT = 'YYYY-MM-DD HH24:MI:SSXFF TZR'");

                //Set the client's time zone in the server.
                TimeSpan timeSpan  = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now.Date);
                sb.Append(" TIME_ZONE = '");  //in Oracle, this corresponds to the operating system time zone.
                sb.Append(timeSpan.Hours);   //we just have one phase of daylight saving as we use current datetime time.
                sb.Append(":");
                sb.Append(Math.Abs(timeSpan.Minutes));
                sb.Append("'");
            }

            ExecuteNonQuery(sb.ToString());
        }

    //-----------------------------------------------------------------------------

        /// <summary>
        /// Cancel is used to asynchronously terminate the in execution of a query.
        /// </summary>
        internal bool CancelExecute() 
        {
            bool operationCanceled = false;
            // The break marker is sent only while the reply to the current request is still being
            // read. Otherwise there is nothing to cancel and false is returned.
            if (!m_NSPTDAPacket.IsReaderIdle)
            {
                // According to the documentation for OCIBreak, we always send an OCI_DATA_AT_EXEC marker,
                // as long as we haven't finished reading the request's reply.
                m_comm.Writer.SendBreakMarkerPacket();
                operationCanceled = true;
            }
            return operationCanceled;
        }

        //------------------------------------------------------------------------------------

        private TnsConnectDescriptor CurrentConnectDescriptor
        {
            // This rebuilds the descriptor list the same way makeConnection does when it is
            // absent, so the properties can be read before connecting or after Disconnect.
            get
            {
                if (m_connectDescriptorList == null)
                {
                    m_connectDescriptorList = new ArrayList();
                    Options.DescriptionList.CollectConnectDescriptors(m_seed++, m_connectDescriptorList, Options.DataSource);
                    m_currentDescriptorIndex = 0;
                }

                return (TnsConnectDescriptor)m_connectDescriptorList[m_currentDescriptorIndex];
            }
        }

        internal void GetLocalTimeZoneOffsetsFromServer()
        {
            // Servers below major version 9 are skipped, and the offsets then keep their earlier
            // values, which are zero on a new session.
            if (ServerMajorVersionNumber < 9)
            {
                return;
            }

            OracleCursor cursor = GetCursor();
            cursor.Timeout    = m_options.ConnectionTimeout;
            try
            {
                // The two columns are described with widths 6 and 75. Only the first row is used,
                // and no row leaves the offsets as they were.
                OracleColumnInfo[] bindInfo = {new OracleColumnInfo("DBTIMEZONE", this, 6),
                                              new OracleColumnInfo("SESSIONTIMEZONE", this, 75)};
                cursor.ExecuteQuery("SELECT DBTIMEZONE, SESSIONTIMEZONE FROM DUAL", bindInfo);
                if (cursor.Read())
                {
                    string dbtimezone   = cursor.Columns[0].getString();
                    string sessiontimezone = cursor.Columns[1].getString();

                    computeTimeZoneHoursAndMinutes(dbtimezone, sessiontimezone);
                }
            }
            finally
            {
                ReleaseCursor(cursor);
            }
        }

        // The difference between server's dbtimezone and client's sessiontimezone is required
        // for local time stamp (TIMESTAMP WITH LOCAL TIME ZONE) columns.
        private void computeTimeZoneHoursAndMinutes(string databaseTimeZone, string sessionTimeZone)
        {
            // Both strings must start with a sign character before HH and have MM after the colon.
            // The sign is read from the first character and the hours from what follows it.
            int index;

            // DB time zone format is +HH:MM / -HH:MM
            index = databaseTimeZone.IndexOf(':');

            // First, extract the hours sign
            string sign = databaseTimeZone.Substring(0, index);
            bool dbNegativeOffset = false;
            if (sign[0] == '-')
            {
                dbNegativeOffset = true;
            }

            // Next, extract the hours
            sign = sign.Substring(1);
            int hours = Int32.Parse(sign);

            // Finally, extract the minutes
            string minute = databaseTimeZone.Substring(index + 1);
            int minutes = Int32.Parse(minute);

            // Session time zone format is either +HH:MM / -HH:MM
            index = sessionTimeZone.IndexOf(':');

            // First, extract the hours sign
            sign = sessionTimeZone.Substring(0, index);
            bool sessionNegativeOffest = false;
            if (sign[0] == '-')
            {
                sessionNegativeOffest = true;
            }

            // Next, extract the hours
            sign = sign.Substring(1);
            int sessionHours = Int32.Parse(sign);

            // Finally, extract the minutes
            minute = sessionTimeZone.Substring(index + 1);
            int sessionMinutes = Int32.Parse(minute);

            // Each zone becomes signed minutes. For example, "-05:30" gives -(5*60) - 30 = -330,
            // and "+01:00" gives 60.
            int dbOffset = 0;
            if (dbNegativeOffset)
            {
                dbOffset = (-hours * 60) - minutes;
            }
            else
            {
                dbOffset = (hours * 60) + minutes;
            }

            int sessionOffset = 0;
            if (sessionNegativeOffest)
            {
                sessionOffset = (-sessionHours * 60) - sessionMinutes;
            }
            else
            {
                sessionOffset = (sessionHours * 60) + sessionMinutes;
            }

            // This is the session offset minus the database offset. For example, session "-05:30"
            // with database "+00:00" gives -330, so the hours become -5 and, by C#'s truncating %
            // operator, the minutes -30.
            int delta = sessionOffset - dbOffset;

            // This is the total number of minutes the session time zone is offset from the db time zone
            m_timeZoneHours = delta / 60;
            m_timeZoneMinutes = delta % 60;
        }
    }
}
