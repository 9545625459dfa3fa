/*
 * Holds the state of one client connection to a DRDA database server: the TCP socket, the buffer,
 * reader and writer that work on it, and the code pages, encodings and feature flags learned from
 * the server. The constructors or refreshConnection open the socket by walking the connection's
 * server list until one host accepts. initialize then sets socket options, client code pages and
 * the default timeout. Once server attributes are filled in, setServerInfo chooses the platform,
 * catalog queries and features. The Sec* members carry out a Diffie-Hellman exchange and derive a
 * DES key and initial vector from its bytes.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;

using MiviTra.Utility;

namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// This class is used for accessing DRDA server thru network.
	/// </summary>
	internal class DRDACommunication
	{
        /// <summary>
        /// Source revision information.
        /// </summary>
        internal const String footprint = "$Revision:   1.40  $";

		#region Private Variables
		internal DRDATcpClient Socket
		{
			get { return m_tcpClient; }
		}
	    internal const int DefaultTimeOutValue = 90;
	    /// <summary>
	    /// The socket keeps its receive timeout in milliseconds and this property works in whole
	    /// seconds, so the getter truncates: 90500 ms reads as 90. With no socket the getter
	    /// returns -1 and the setter does nothing, which is why initialize assigns the socket
	    /// before setting this.
	    /// </summary>
	    internal int	TimeOutValue 
		{
		    get 
		    { 
				if (m_tcpClient != null)
				{
					int timeout = m_tcpClient.ReceiveTimeout;
			        if (timeout != 0) timeout = timeout/1000;
				    return timeout;
				}
				else
					return -1;
			}
			set 
			{ 
				if (m_tcpClient != null)
					m_tcpClient.ReceiveTimeout = value * 1000;
			}
		}

        internal Encoding EbcdicEncoding
        {
            get{return m_ebcdicEncoding;}
            set{m_ebcdicEncoding=value;}
        }
        internal Encoding ClientEncoding
        {
            get{return m_clientEncoding;}
            set{m_clientEncoding=value;}
        }

        internal Encoding ClientDBCSEncoding
        {
            get{return m_clientDBCSEncoding;}
            set{m_clientDBCSEncoding=value;}
        }

        internal Encoding ClientMBCSEncoding
        {
            get{return m_clientMBCSEncoding;}
            set{m_clientMBCSEncoding=value;}
        }

        /// <summary>
        /// Resolved on first read from the ServerSBCS code page and cached. While the code page is
        /// 0 the result stays null. The setter or ResetOverrides can replace the cached value. The
        /// other server encoding getters below follow the same pattern with their own code page.
        /// </summary>
        internal Encoding ServerEncoding
        {
            get
            {
                if (m_serverEncoding == null && ServerSBCS > 0)
                    m_serverEncoding = UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(ServerSBCS));
                return m_serverEncoding;
            }
            set{m_serverEncoding=value;}
        }
        /// <summary>
        /// Built from the server's default single-byte code page. ResetOverrides copies this field
        /// back into the active server encoding.
        /// </summary>
        internal Encoding ServerDefaultEncoding
        {
            get
            {
                if (m_serverDefaultEncoding == null && ServerDefaultSBCS > 0)
                    m_serverDefaultEncoding = UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(ServerDefaultSBCS));
                return m_serverDefaultEncoding;
            }
            // This setter assigns the default-encoding field read by the getter.
            set{m_serverDefaultEncoding=value;}
        }
        internal Encoding ServerMBCSEncoding
        {
            get
            {
                if (m_serverMBCSEncoding == null && ServerMBCS > 0)
                    m_serverMBCSEncoding = UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(ServerMBCS));
                return m_serverMBCSEncoding;
            }
            set{m_serverMBCSEncoding=value;}
        }
        internal Encoding ServerDefaultMBCSEncoding
        {
            get
            {
                if (m_serverDefaultMBCSEncoding == null && ServerDefaultMBCS > 0)
                    m_serverDefaultMBCSEncoding = UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(ServerDefaultMBCS));
                return m_serverDefaultMBCSEncoding;
            }
            set{m_serverDefaultMBCSEncoding=value;}
        }
        internal Encoding ServerDBCSEncoding
        {
            get
            {
                if (m_serverDBCSEncoding == null && ServerDBCS > 0)
                    m_serverDBCSEncoding = UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(ServerDBCS));
                return m_serverDBCSEncoding;
            }
            set{m_serverDBCSEncoding=value;}
        }

        internal Encoding ServerDefaultDBCSEncoding
        {
            get
            {
                if (m_serverDefaultDBCSEncoding == null && ServerDefaultDBCS > 0)
                    m_serverDefaultDBCSEncoding = UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(ServerDefaultDBCS));
                return m_serverDefaultDBCSEncoding;
            }
            set{m_serverDefaultDBCSEncoding=value;}
        }

        /// <summary>
        /// Uses the connection's CharsetFor65535 setting rather than a code page number, and stays
        /// null while that setting is empty.
        /// </summary>
        internal Encoding ServerBitDataEncoding
        {
            get{
                if (m_BitDataEncoding == null && ConnectionImpl.CharsetFor65535.Length > 0)
                    m_BitDataEncoding = UtilTransliterator.GetEncoding(ConnectionImpl.CharsetFor65535);
                return m_BitDataEncoding;
            }
            set{m_BitDataEncoding=value;}
        }

        internal string PrimaryKeyStatementTemplate
        {
            get{return m_primaryKeyStmtTemplate;}
        }

        internal string UniqueIndexStatementTemplate
        {
            get{return m_uniqueIndexStmtTemplate;}
        }

        internal string ServerCatalogSchema
        {
            get{return m_catalogSchema;}
        }

		/// <summary>
		/// Recreated by initialize and refreshConnection, so callers should read it through this
		/// property rather than keep their own reference across a reconnect.
		/// </summary>
		internal DRDAByteOrderedDataWriter Writer
		{
			get{ return m_writer;}
		}

		internal  DB2ConnectionImpl ConnectionImpl
		{
			get{return m_connection;}
			set{m_connection = value;}
		}
		
        internal DRDAByteOrderedDataReader Reader
		{
			get{return m_reader;}
		}

		/// <summary>
		/// Manager levels. They stay 0 until set outside this class, except that setServerInfo
		/// forces SQLAMLevel to 5 for older servers.
		/// </summary>
		internal int DDMAgentLevel = 0;
		internal int SQLAMLevel = 0;
		internal int SYNCPTMGRLevel = 0;
		internal int RSYNCMGRLevel = 0;
		internal int CCSIDMGRLevel = 0;
		internal int SECMGRLevel = 0;
		internal int CMNTCPIPLevel = 0;
		internal int RDBLevel = 0;
		internal int XAMGRLevel = 0;

		internal string ServerExternalName = null;
		internal string ServerClassName = null;
		internal string ServerName = null;
		internal string ServerReleaseLevel = null;
		internal string ServerProductID = null;
		internal string ServerDefaultTypDefname = null;
		internal string ServerTypDefname = null;

		/// <summary>
		/// When true, ResetOverrides restores the active server code pages, encodings and type
		/// definition name from their default counterparts.
		/// </summary>
		internal bool OverridesAreInUse = false;
		internal bool FailoverOccurred = false;

		/// <summary>
		/// Set by setServerInfo from ServerClassName. Any class name it does not recognise ends up
		/// as NT.
		/// </summary>
		internal DRDAPlatform ServerType = default(DRDAPlatform);
		internal bool ServerIsOldUDB = false;

		internal int ServerDBCS
		{
			get {return m_serverDBCS;}
			set {m_serverDBCS = value;}
		}
		internal int ServerMBCS
		{
			get {return m_serverMBCS;}
			set {m_serverMBCS = value;}
		}
		internal int ServerSBCS
		{
			get {return m_serverSBCS;}
			set {m_serverSBCS = value;}
		}
		internal int ServerDefaultDBCS
		{
			get {return m_serverDefaultDBCS;}
			set {m_serverDefaultDBCS = value;}
		}
		internal int ServerDefaultMBCS
		{
			get {return m_serverDefaultMBCS;}
			set {m_serverDefaultMBCS = value;}
		}
		internal int ServerDefaultSBCS
		{
			get {return m_serverDefaultSBCS;}
			set {m_serverDefaultSBCS = value;}
		}
		internal int ClientSBCS
		{
			get {return m_clientSBCS;}
			set {m_clientSBCS = value;}
		}
		internal int ClientMBCS
		{
			get {return m_clientMBCS;}
			set {m_clientMBCS = value;}
		}
		internal int ClientDBCS
		{
			get {return m_clientDBCS;}
			set {m_clientDBCS = value;}
		}
		internal int ServerMajorVersion = 0;
		internal int ServerMinorVersion = 0;

		internal bool EnableFullSizeLobs = false;
		internal bool EnableDescribeParam = false;
		internal bool EnableRealStoredProcPrepare = false;
		internal bool EnableRealBigint = false;
		internal bool EnableStoredProcRC = true;
		internal bool EnableArrayBinding = false;

		internal bool EnableLobStreamingAtSQLAM6 = false;

		/// <summary>
		/// Captured once from the current culture's currency decimal separator when the object is
		/// constructed.
		/// </summary>
		internal string ClientDecPoint = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;

		internal BigInteger SecDHGenerator
		{
			get {return m_SecDHGenerator;}
		}
		/// <summary>
		/// When the active type definition name differs from the default one, only QTDSQLX86 or
		/// QTDSQLVAX (compared without case) count as little-endian. Otherwise the result is the
		/// cached default endianness, which stays false until setServerInfo or
		/// ServerDefaultEndianness has run.
		/// </summary>
		internal bool ServerUsesBigEndian
		{
			get
			{
				if (ServerDefaultTypDefname != ServerTypDefname)
					if (ServerTypDefname.ToUpper().Equals("QTDSQLX86") || ServerTypDefname.ToUpper().Equals("QTDSQLVAX"))
						return false;
					else
						return true;
				else
					return m_ServerDefaultEndianness;
			}
		}
		/// <summary>
		/// Recomputes and caches the default endianness on each read. A null default type
		/// definition name counts as big-endian.
		/// </summary>
		internal bool ServerDefaultEndianness
		{
			get
			{
				if (ServerDefaultTypDefname == null)
					m_ServerDefaultEndianness = true;
				else if (ServerDefaultTypDefname.ToUpper().Equals("QTDSQLX86") || ServerDefaultTypDefname.ToUpper().Equals("QTDSQLVAX"))
					m_ServerDefaultEndianness = false;
				else
					m_ServerDefaultEndianness = true;

				return m_ServerDefaultEndianness;
			}
		}

		internal BigInteger SecDHPrime
		{
			get {return m_SecDHPrime;}
		}


		/// <summary>
		/// Diffie-Hellman working values. A zero SecServerSessionKey means the server has not
		/// supplied its key, and SecDHCalculateSharedSessionKey rejects that case.
		/// </summary>
		internal BigInteger SecClientPrivateKey = (BigInteger) (0);
		internal BigInteger SecClientSessionKey = (BigInteger) (0);
		internal BigInteger SecServerSessionKey = (BigInteger) (0);
		internal BigInteger SecSharedSessionKey = (BigInteger) (0);

	    private int m_serverDBCS = 0;
		private int m_serverMBCS = 0;
		private int m_serverSBCS = 0;
		private int m_serverDefaultDBCS = 0;
		private int m_serverDefaultMBCS = 0;
		private int m_serverDefaultSBCS = 0;
		private int m_clientDBCS = 0;
		private int m_clientMBCS = 0;
		private int m_clientSBCS = 0;

		private DRDATcpClient m_tcpClient = null;
		private Encoding m_ebcdicEncoding;
		private Encoding m_clientEncoding;
        private Encoding m_clientDBCSEncoding;
        private Encoding m_clientMBCSEncoding;
		private Encoding m_serverEncoding;
        private Encoding m_serverDefaultEncoding;
		private Encoding m_serverMBCSEncoding;
        private Encoding m_serverDefaultMBCSEncoding;
		private Encoding m_serverDBCSEncoding;
        private Encoding m_serverDefaultDBCSEncoding;
        private Encoding m_BitDataEncoding;

		private string m_primaryKeyStmtTemplate;
		private string m_uniqueIndexStmtTemplate;
		private string m_catalogSchema;

		private DRDAByteOrderedDataWriter m_writer;
		private DB2ConnectionImpl m_connection;

        private DRDAByteOrderedDataReader m_reader;

		/// <summary>
		/// Allocated to the connection's SocketBufferSize and reallocated on refresh, so its length
		/// always follows the setting that was current at the last connect.
		/// </summary>
		internal byte[] socketBuffer;
		internal int socketBufferSize;

		private bool m_ServerDefaultEndianness;

		/// <summary>
		/// Parsed once from hexadecimal constants and shared by all instances, since every exchange
		/// uses the same generator and prime.
		/// </summary>
		private static BigInteger m_SecDHGenerator = new BigInteger(DRDAConstants.DHGenerator, 16);
		private static BigInteger m_SecDHPrime = new BigInteger(DRDAConstants.DHPrime, 16);

		/// <summary>
		/// Set by SecDeriveDESKey and SecDeriveDESInitVector, each holding 8 bytes.
		/// </summary>
		internal byte[] SecDESInitVector;
		internal byte[] SecDESKey;
		#endregion


		#region Public methods

		/// <summary>
		/// Wraps a socket that is already open. No server list is walked, so FailoverOccurred keeps
		/// its initial false value.
		/// </summary>
		internal DRDACommunication(
			DB2ConnectionImpl connection, 
			DRDATcpClient tcpClient)
		{
			m_connection = connection;
			m_ebcdicEncoding = UtilTransliterator.GetEncoding("IBM500");
			initialize(tcpClient);
		}

		/// <summary>
		/// Connects by trying each server in the connection's failover list in turn, starting from
		/// the first.
		/// </summary>
		internal DRDACommunication(DB2ConnectionImpl connection)
		{
			m_connection = connection;
			m_ebcdicEncoding = UtilTransliterator.GetEncoding("IBM500");

			m_connection.getFirstServer();
			FailoverOccurred = false;
			DRDATcpClient tcpClient;

			// Example: with three servers where the first two refuse, the loop ends connected to
			// the third with FailoverOccurred true.
			while(true)
			{				
				try
				{
					tcpClient = new DRDATcpClient(m_connection.currentHost, m_connection.currentPort);
				}
				catch (Exception)
				{
					// When no server is left, the error tells apart a list that was walked (no
					// servers available) from a single failed host, which is reported with its
					// host and port.
					if(m_connection.getNextServer())
					{
						FailoverOccurred = true;
						continue;
					}
					else if(FailoverOccurred)
						throw DB2Exception.create(DB2ExceptionReason.NO_SERVERS_AVAILABLE);
					else
						throw DB2Exception.create(DB2ExceptionReason.NO_SOCKET, m_connection.currentHost, m_connection.currentPort.ToString());
				}
				break; 
			} // Exit loop when we are either connected or aborted.

			initialize(tcpClient); 
		}

		/// <summary>
		/// Reconnects and rebuilds the socket buffer, writer and reader. Unlike initialize, it
		/// leaves the client code pages, feature flags and server attributes as they were.
		/// </summary>
		internal void refreshConnection()
		{
			// At this point, we have a socket but no DRDA layer, the passed in socket may not be the first in the failover list,
			// and the socket may be closed (if passed in), also we can't know if failover occurred to help the user
			// out with retry steps.
			
			m_connection.getFirstServer();
			FailoverOccurred = false;

			try
			{
				// You may attempt to reconnect to the same socket, so close it first
				m_tcpClient.Close();
			}
            catch {} // If the socket got closed somewhere else, just ignore it.
			
			// Same failover walk as the list-walking constructor, but the result replaces
			// m_tcpClient directly.
			while(true)
			{				
				try
				{
					m_tcpClient = new DRDATcpClient(m_connection.currentHost, m_connection.currentPort);
				}
				catch (Exception)
				{
					if(m_connection.getNextServer())
					{
						FailoverOccurred = true;
						continue;
					}
					else if(FailoverOccurred)
						throw DB2Exception.create(DB2ExceptionReason.NO_SERVERS_AVAILABLE);
					else
						throw DB2Exception.create(DB2ExceptionReason.NO_SOCKET, m_connection.currentHost, m_connection.currentPort.ToString());
				}
				break; 
			} // Exit loop when we are either connected or aborted.

			// warning if this function ever gets called from another place mid-connection (then there is more to do)
			socketBufferSize = m_connection.SocketBufferSize;
			// The writer and reader are rebuilt after the buffer so that both are bound to this
			// object's new socket state.
			socketBuffer  = new Byte[(int)(uint)socketBufferSize];
			m_writer = new DRDAByteOrderedDataWriter(this, m_ebcdicEncoding);
			m_reader = new DRDAByteOrderedDataReader(this, m_ebcdicEncoding);

			// Set the socket options for our use	
			m_tcpClient.ReceiveBufferSize = m_connection.SocketBufferSize;
			m_tcpClient.SendBufferSize = m_connection.SocketBufferSize;
			m_tcpClient.NoDelay = true;
		}

		/// <summary>
		/// Shared setup for both constructors. The socket must be assigned before the TimeOutValue
		/// setter runs, because that setter ignores a null socket.
		/// </summary>
		private void initialize(DRDATcpClient tcpClient)
		{
			m_tcpClient = tcpClient;

			// Set the socket options for our use
			m_tcpClient.ReceiveBufferSize = m_connection.SocketBufferSize;
			m_tcpClient.SendBufferSize = m_connection.SocketBufferSize;
			m_tcpClient.NoDelay = true; 

			socketBufferSize = m_connection.SocketBufferSize;
			socketBuffer  = new Byte[(int)(uint)socketBufferSize];
			m_writer = new DRDAByteOrderedDataWriter(this, m_ebcdicEncoding);
			m_reader = new DRDAByteOrderedDataReader(this, m_ebcdicEncoding);

			// Fixed client code page numbers. The three client encodings below are resolved from
			// them by IANA name.
			this.m_clientSBCS = 1208;
			this.m_clientDBCS = 1200;
			this.m_clientMBCS = 1208; 

			this.m_clientEncoding = UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(m_clientSBCS));
			this.m_clientMBCSEncoding = UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(m_clientMBCS));
			this.m_clientDBCSEncoding = UtilTransliterator.GetEncoding(DRDAUtil.GetCodePageIANAName(m_clientDBCS));

			EnableFullSizeLobs = false;
			EnableDescribeParam = false;
			EnableRealStoredProcPrepare = false;
			EnableRealBigint = false;

			// Resets four feature flags. EnableStoredProcRC, EnableArrayBinding and
			// EnableLobStreamingAtSQLAM6 keep their field initial values.
			TimeOutValue = DefaultTimeOutValue;
		}

		#endregion

		#region Internal methods
		/// <summary>
		/// Unlike the shared Reader, which decodes with the EBCDIC encoding, this reader decodes
		/// with the server's single-byte encoding, and reading it may trigger that encoding's lazy
		/// resolution.
		/// </summary>
		internal DRDAByteOrderedDataReader createReader()
		{
			return new DRDAByteOrderedDataReader(this, ServerEncoding);
		}

		/// <summary>
		/// Same as the overload above, but reads length bytes from a paged temporary buffer instead
		/// of the socket.
		/// </summary>
		internal DRDAByteOrderedDataReader createReader(
			UtilPagedTempBuffer tempBuffer, 
			int length)
		{
			return new DRDAByteOrderedDataReader(this, 
				ServerEncoding, 
				tempBuffer, 
				length);
		}

		/// <summary>
		/// Requires ServerClassName and ServerDefaultTypDefname to be non-null, since both are
		/// upper-cased. Each primary key template keeps a {0} placeholder for the catalog schema
		/// chosen alongside it.
		/// </summary>
		internal void setServerInfo()
		{
			// Example: class "qdb2/6000" at major version 7 matches the AIX branch
			// case-insensitively, keeps the features off, forces SQLAMLevel to 5 and sets
			// ServerIsOldUDB.
			if (ServerClassName.ToUpper().Equals("QDB2/LINUX"))
			{
				ServerType = DRDAPlatform.LINUX;
				m_primaryKeyStmtTemplate = "SELECT IX.TABSCHEMA, IX.TABNAME,  IC.COLNAME, IC.COLSEQ FROM {0}.INDEXES IX, {0}.INDEXCOLUSE IC WHERE IC.INDSCHEMA = IX.INDSCHEMA AND IC.INDNAME = IX.INDNAME AND IX.TABSCHEMA = ? AND IX.TABNAME = ? AND IX.UNIQUERULE = 'P' ORDER BY IX.TABSCHEMA, IX.TABNAME, IC.COLSEQ";
				m_catalogSchema = "SYSCAT";
				if (ServerMajorVersion >= 8)
				{
					EnableFullSizeLobs = true;
					EnableDescribeParam = true;
					EnableRealStoredProcPrepare = true;
					EnableRealBigint = true;
					EnableArrayBinding = true;
				}
				else
				{	
					// Below version 8 these servers are treated as old: the SQLAM level is capped
					// at 5 and no features are enabled. The LINUX390 branch leaves both untouched.
					SQLAMLevel = 5;
					ServerIsOldUDB = true;
				}
			}

			else if (ServerClassName.ToUpper().Equals("QDB2/LINUX390"))
			{
				ServerType = DRDAPlatform.LINUX390;
				m_primaryKeyStmtTemplate = "SELECT IX.TABSCHEMA, IX.TABNAME,  IC.COLNAME, IC.COLSEQ FROM {0}.INDEXES IX, {0}.INDEXCOLUSE IC WHERE IC.INDSCHEMA = IX.INDSCHEMA AND IC.INDNAME = IX.INDNAME AND IX.TABSCHEMA = ? AND IX.TABNAME = ? AND IX.UNIQUERULE = 'P' ORDER BY IX.TABSCHEMA, IX.TABNAME, IC.COLSEQ";
				m_catalogSchema = "SYSCAT";
				if (ServerMajorVersion >= 8)
				{
					EnableFullSizeLobs = true;
					EnableDescribeParam = true;
					EnableRealStoredProcPrepare = true;
					EnableRealBigint = true;
				}
			}

			else if (ServerClassName.ToUpper().Equals("QDB2/6000"))
			{
				ServerType = DRDAPlatform.AIX;
				m_primaryKeyStmtTemplate = "SELECT IX.TABSCHEMA, IX.TABNAME,  IC.COLNAME, IC.COLSEQ FROM {0}.INDEXES IX, {0}.INDEXCOLUSE IC WHERE IC.INDSCHEMA = IX.INDSCHEMA AND IC.INDNAME = IX.INDNAME AND IX.TABSCHEMA = ? AND IX.TABNAME = ? AND IX.UNIQUERULE = 'P' ORDER BY IX.TABSCHEMA, IX.TABNAME, IC.COLSEQ";
				m_catalogSchema = "SYSCAT";
				if (ServerMajorVersion >= 8)
				{
					EnableFullSizeLobs = true;
					EnableDescribeParam = true;
					EnableRealStoredProcPrepare = true;
					EnableRealBigint = true;
					EnableArrayBinding = true;
				}
				else
				{	
					SQLAMLevel = 5;
					ServerIsOldUDB = true;
				}
			}

			else if (ServerClassName.ToUpper().Equals("QDB2/SUN"))
			{
				ServerType = DRDAPlatform.SUN;
				m_primaryKeyStmtTemplate = "SELECT IX.TABSCHEMA, IX.TABNAME,  IC.COLNAME, IC.COLSEQ FROM {0}.INDEXES IX, {0}.INDEXCOLUSE IC WHERE IC.INDSCHEMA = IX.INDSCHEMA AND IC.INDNAME = IX.INDNAME AND IX.TABSCHEMA = ? AND IX.TABNAME = ? AND IX.UNIQUERULE = 'P' ORDER BY IX.TABSCHEMA, IX.TABNAME, IC.COLSEQ";
				m_catalogSchema = "SYSCAT";
				if (ServerMajorVersion >= 8)
				{
					EnableFullSizeLobs = true;
					EnableDescribeParam = true;
					EnableRealStoredProcPrepare = true;
					EnableRealBigint = true;
                    EnableArrayBinding = true;
				}
				else
				{	
					SQLAMLevel = 5;
					ServerIsOldUDB = true;
				}
			}

			else if (ServerClassName.ToUpper().Equals("QDB2/HPUX"))
			{
				ServerType = DRDAPlatform.HPUX;
				m_primaryKeyStmtTemplate = "SELECT IX.TABSCHEMA, IX.TABNAME,  IC.COLNAME, IC.COLSEQ FROM {0}.INDEXES IX, {0}.INDEXCOLUSE IC WHERE IC.INDSCHEMA = IX.INDSCHEMA AND IC.INDNAME = IX.INDNAME AND IX.TABSCHEMA = ? AND IX.TABNAME = ? AND IX.UNIQUERULE = 'P' ORDER BY IX.TABSCHEMA, IX.TABNAME, IC.COLSEQ";
				m_catalogSchema = "SYSCAT";
				if (ServerMajorVersion >= 8)
				{
					EnableFullSizeLobs = true;
					EnableDescribeParam = true;
					EnableRealStoredProcPrepare = true;
					EnableRealBigint = true;
					EnableArrayBinding = true;
				}
				else
				{	
					SQLAMLevel = 5;
					ServerIsOldUDB = true;
				}
			}

			else if (ServerClassName.ToUpper().Equals("QDB2"))
			{
				// Full-size LOBs and parameter description are on at every version here, while
				// stored procedure return codes are switched off.
				ServerType = DRDAPlatform.MVS;
				EnableFullSizeLobs = true;
				EnableDescribeParam = true;
				EnableStoredProcRC = false;
				m_catalogSchema = "SYSIBM";
				// From version 7 the template joins against SYSTABCONST. Version 8 and later also
				// enables real BIGINT.
				if (ServerMajorVersion >= 7)
				{
					m_primaryKeyStmtTemplate = "SELECT  CO.TBCREATOR, CO.TBNAME, CO.NAME, CO.KEYSEQ FROM {0}.SYSCOLUMNS CO LEFT OUTER JOIN TABLE(SELECT * FROM {0}.SYSTABCONST WHERE TYPE = 'P') K ON CO.TBCREATOR = K.TBCREATOR AND CO.TBNAME = K.TBNAME WHERE CO.KEYSEQ >= 1 AND CO.TBCREATOR = ? AND CO.TBNAME = ? ORDER BY CO.TBCREATOR, CO.TBNAME, CO.KEYSEQ";
					
					if (ServerMajorVersion >= 8)
						EnableRealBigint = true;
				}
				else
					m_primaryKeyStmtTemplate = "SELECT CO.TBCREATOR, CO.TBNAME, CO.NAME, CO.KEYSEQ FROM {0}.SYSCOLUMNS CO WHERE CO.KEYSEQ  >= 1 AND CO.TBCREATOR = ? AND CO.TBNAME= ? ORDER BY CO.TBCREATOR, CO.TBNAME, CO.KEYSEQ";
			}

			else if (ServerClassName.ToUpper().Equals("QAS"))
			{
				// Real BIGINT is enabled at every version on this platform.
				ServerType = DRDAPlatform.AS400;
				m_primaryKeyStmtTemplate = "SELECT CST.TABLE_SCHEMA, CST.TABLE_NAME, KC.COLUMN_NAME, CAST(KC.ORDINAL_POSITION AS SMALLINT) FROM {0}.SYSCST CST, {0}.SYSKEYCST KC WHERE CST.CONSTRAINT_NAME = KC.CONSTRAINT_NAME AND CST.CONSTRAINT_SCHEMA = KC.CONSTRAINT_SCHEMA AND CST.TABLE_SCHEMA = ? AND CST.TABLE_NAME = ? AND CST.CONSTRAINT_TYPE = 'PRIMARY KEY' ORDER BY 1, 2, 4";
				m_catalogSchema = "QSYS2";
				if (ServerMajorVersion >= 5)
					EnableRealStoredProcPrepare = true;

				// Needs major version exactly 5 with minor above 1: 5.2 gets these three flags,
				// while 5.1 and 6.0 do not, although both still get the stored procedure prepare
				// from the check above.
				if(ServerMajorVersion == 5 & ServerMinorVersion > 1)
				{
					EnableDescribeParam = true;
					EnableFullSizeLobs = true;
					EnableLobStreamingAtSQLAM6 = true;
				}
				EnableRealBigint = true;
			}

			else
			{
				// Fallback for any unmatched class name. It uses the same catalog queries and
				// version rules as the Unix-like platforms.
				ServerType = DRDAPlatform.NT;
				m_primaryKeyStmtTemplate = "SELECT IX.TABSCHEMA, IX.TABNAME,  IC.COLNAME, IC.COLSEQ FROM {0}.INDEXES IX, {0}.INDEXCOLUSE IC WHERE IC.INDSCHEMA = IX.INDSCHEMA AND IC.INDNAME = IX.INDNAME AND IX.TABSCHEMA = ? AND IX.TABNAME = ? AND IX.UNIQUERULE = 'P' ORDER BY IX.TABSCHEMA, IX.TABNAME, IC.COLSEQ";
				m_catalogSchema = "SYSCAT";
				if (ServerMajorVersion >= 8)
				{
					EnableFullSizeLobs = true;
					EnableDescribeParam = true;
					EnableRealStoredProcPrepare = true;
					EnableRealBigint = true;			
					EnableArrayBinding = true;
				}
				else
				{	
					SQLAMLevel = 5;
					ServerIsOldUDB = true;
				}
			}
			
			// Caches the default endianness that ServerUsesBigEndian falls back to when no
			// override type definition name is in effect.
			if (ServerDefaultTypDefname.ToUpper().Equals("QTDSQLX86") || ServerDefaultTypDefname.ToUpper().Equals("QTDSQLVAX"))
				m_ServerDefaultEndianness = false;
			else
				m_ServerDefaultEndianness = true;
		}
		
		/// <summary>
		/// Only IOException is absorbed. After this, TimeOutValue reads -1 and its setter does
		/// nothing.
		/// </summary>
		internal void close()
		{
			try
			{
				m_tcpClient.Close();
			}
			catch(System.IO.IOException) {}

			m_tcpClient = null;
		}

		/// <summary>
		/// Leaves OverridesAreInUse unchanged, and the MBCS default code page is not copied into
		/// the DBCS slot.
		/// </summary>
		internal void ResetOverrides()
		{
			if (OverridesAreInUse)
			{
				// A default encoding that was never read may still be null. Copying it is harmless
				// because the lazy getter re-resolves it from the code page restored on the next
				// line pair.
				this.m_serverMBCSEncoding = this.m_serverDefaultMBCSEncoding;
				this.m_serverMBCS = this.m_serverDefaultMBCS;
				this.m_serverEncoding = this.m_serverDefaultEncoding;
				this.m_serverSBCS = this.m_serverDefaultSBCS;
				this.m_serverDBCSEncoding = this.m_serverDefaultDBCSEncoding;
				this.m_serverDBCS = this.m_serverDefaultDBCS;
				this.ServerTypDefname = this.ServerDefaultTypDefname;
			}
		}

		/// <summary>
		/// Must run before SecDHCalculateSharedSessionKey, because it stores the private exponent
		/// that the shared key reuses.
		/// </summary>
		internal BigInteger SecDHCalculateClientSessionKey()
		{
			SecClientPrivateKey = new BigInteger();
			// A fresh 255-bit private exponent is drawn from the cryptographic generator on every
			// call.
			SecClientPrivateKey.genRandomBits(255, new CryptoRandom());

			SecClientSessionKey = SecDHGenerator.modPow(SecClientPrivateKey, SecDHPrime);
			return SecClientSessionKey;
		}
		
		/// <summary>
		/// Raises the shared key to the same power: the server's public value to the client's
		/// private exponent, modulo the common prime.
		/// </summary>
		internal BigInteger SecDHCalculateSharedSessionKey()
		{
			// A server key still at 0 means the server sent none, which is reported as an
			// unsupported security mechanism.
			if (SecServerSessionKey == 0)
				throw DB2Exception.create(DB2ExceptionReason.SECMEC_NOT_SUPPORTED);

			SecSharedSessionKey = SecServerSessionKey.modPow(SecClientPrivateKey, SecDHPrime);
			return SecSharedSessionKey;
		}

		/// <summary>
		/// Reads bytes 12 to 19 of initValue, so the input needs at least 20 bytes. Each key byte
		/// keeps its top seven bits and gets a low bit chosen to make the count of one bits odd.
		/// </summary>
		internal byte[] SecDeriveDESKey(byte[] initValue)
		{
			byte[] desKey = new byte[8];
			
			for (int i = 0; i < 8; i++)
			{
				byte currByte = initValue[i+12];
				byte parityBit;
				
				int bitCount = 0;
				// Counts the one bits among the top seven bits by shifting each into the high
				// position. The lowest bit is never examined because it is replaced.
				for (int j = 0; j < 7; j++)
				{
					if ((byte)(currByte & ((byte) 128)) == 128)
						bitCount++;
					currByte <<=1;
				}

				// Example: 0x03 has one high bit set (odd), so its parity bit is 0 and it stays
				// 0x02. 0x06 has two (even), so it becomes 0x07.
				if ((bitCount & 1) == 1)
					parityBit = (byte)(0);
				else
					parityBit = (byte)(1);

				desKey[i] = (byte)((initValue[i+12] & (byte)(254)) | parityBit);
			}

			SecDESKey = desKey;
			return SecDESKey;
		}

		/// <summary>
		/// Short inputs are zero-padded to 8 bytes. Longer inputs contribute the 8 bytes centred on
		/// their midpoint.
		/// </summary>
		internal byte[] SecDeriveDESInitVector(byte[] initValue)
		{
			byte[] initVector = new byte[8];
			int initLength = initValue.Length;
			
			if (initLength < 8)
			{
				for (int i = 0; i < 8; i++)
					if (i <= initLength - 1)
						initVector[i] = initValue[i];
					else
						initVector[i] = 0;
			}
			else
			{
				// Example: a 32-byte input gives start 12, using bytes 12 to 19. Lengths 8 and 9
				// both give start 0.
				int startPosition = initLength / 2 - 4;
				for (int i = 0; i < 8; i++)
					initVector[i] = (byte) initValue[i+startPosition];
			}

			SecDESInitVector = initVector;
			return SecDESInitVector;
		}
		#endregion

		/// <summary>
		/// Random source backed by a cryptographic generator, for key material.
		/// </summary>
		private sealed class CryptoRandom : Random
		{
			private readonly RandomNumberGenerator m_rng = RandomNumberGenerator.Create();

			/// <summary>
			/// Builds the unsigned 32-bit value from four generator bytes in the platform's byte
			/// order.
			/// </summary>
			private uint NextUInt32()
			{
				byte[] bytes = new byte[4];
				m_rng.GetBytes(bytes);
				return BitConverter.ToUInt32(bytes, 0);
			}

			/// <summary>
			/// Dividing by 2^32 keeps the result in [0, 1): 0x80000000 gives 0.5. Random members
			/// that rely on Sample, such as NextDouble, therefore draw from the cryptographic
			/// generator.
			/// </summary>
			protected override double Sample()
			{
				return NextUInt32() / 4294967296.0;
			}

			/// <summary>
			/// Clearing the sign bit gives 0 to int.MaxValue, and the modulo folds int.MaxValue to
			/// 0, so results stay below int.MaxValue.
			/// </summary>
			public override int Next()
			{
				return (int)((NextUInt32() & 0x7FFFFFFF) % int.MaxValue);
			}

			/// <summary>
			/// The range is computed as a long so that extreme bounds cannot overflow: min
			/// int.MinValue with max int.MaxValue gives 4294967295. Results lie in [minValue,
			/// maxValue), and equal bounds return minValue.
			/// </summary>
			public override int Next(int minValue, int maxValue)
			{
				if (minValue > maxValue)
					throw new ArgumentOutOfRangeException("minValue");
				long range = (long)maxValue - minValue;
				return (int)((long)(Sample() * range) + minValue);
			}

			/// <summary>
			/// Fills the whole buffer straight from the cryptographic generator rather than going
			/// through Sample.
			/// </summary>
			public override void NextBytes(byte[] buffer)
			{
				m_rng.GetBytes(buffer);
			}
		}

	}
}
