/*
 * Parses and validates SQL Server connection string options and supplies the types that go with
 * them: value converters, a counters singleton, a localized description attribute, an exception
 * factory and schema metadata helpers. The options class's static constructor registers every key
 * and synonym with the shared base table before any instance exists. Each instance hands the
 * string to the base parser, then re-reads the values through the base Convert helpers, checks
 * their ranges and builds the primary and alternate server list. Validation failures are raised
 * with exceptions built by SEM. The metadata collection types turn schema restrictions into SQL
 * text or command parameters and map returned type names to enum and CLR types.
 */
using System;
using System.Data.Common;
using System.Transactions;
using MiviTra.Common;
using Database.Common;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace JalroNia.SQLServer
{
	internal sealed class SQLServerConnectionOptions : CommonConnectionOptions
	{
		/// <summary>
		/// Runs once, before the first instance is created. Each canonical key is registered, then
		/// alternate spellings are mapped onto it, so "databasename=x" and "database=x" both set
		/// "database name". Single-word keys such as host, port and server need no space-less
		/// synonym.
		/// </summary>
		static SQLServerConnectionOptions()
		{
				CommonConnectionOptions.AddKey(KeyName.AlternateServers);
				CommonConnectionOptions.AddKey(KeyName.AlwaysReportTriggerResults);
				CommonConnectionOptions.AddKey(KeyName.AuthenticationMethod);
				CommonConnectionOptions.AddKey(KeyName.ApplicationName);
				CommonConnectionOptions.AddKey(KeyName.CloneConnectionIfNeeded);
				CommonConnectionOptions.AddKey(KeyName.DatabaseName);
				CommonConnectionOptions.AddKey(KeyName.EncryptionMethod);
				CommonConnectionOptions.AddKey(KeyName.FetchBufferSize);
				CommonConnectionOptions.AddKey(KeyName.Host);
				CommonConnectionOptions.AddKey(KeyName.InitializationString);
				CommonConnectionOptions.AddKey(KeyName.LoadBalancing);
				CommonConnectionOptions.AddKey(KeyName.PacketSize);
				CommonConnectionOptions.AddKey(KeyName.Port);
				CommonConnectionOptions.AddKey(KeyName.ReaderCloseBehavior);
				CommonConnectionOptions.AddKey(KeyName.SelectMethod);
				CommonConnectionOptions.AddKey(KeyName.Server);
				CommonConnectionOptions.AddKey(KeyName.TextSize);
				CommonConnectionOptions.AddKey(KeyName.WorkstationID);

				CommonConnectionOptions.AddSynonym("database", KeyName.DatabaseName);
				// Integrated security values go through ValidateAuthenticationMethod like any
				// authentication method, so "integrated security=true" becomes NTLM and "false"
				// becomes UserIDPassword.
				CommonConnectionOptions.AddSynonym("integrated security", KeyName.AuthenticationMethod);

				CommonConnectionOptions.AddSynonym("alternateservers", KeyName.AlternateServers);
				CommonConnectionOptions.AddSynonym("alwaysreporttriggerresults", KeyName.AlwaysReportTriggerResults);
				CommonConnectionOptions.AddSynonym("applicationname", KeyName.ApplicationName);
				CommonConnectionOptions.AddSynonym("authenticationmethod", KeyName.AuthenticationMethod);
				CommonConnectionOptions.AddSynonym("cloneconnectionifneeded", KeyName.CloneConnectionIfNeeded);
				CommonConnectionOptions.AddSynonym("databasename", KeyName.DatabaseName);
				CommonConnectionOptions.AddSynonym("encryptionmethod", KeyName.EncryptionMethod);
				CommonConnectionOptions.AddSynonym("fetchbuffersize", KeyName.FetchBufferSize);
				CommonConnectionOptions.AddSynonym("initializationstring", KeyName.InitializationString);
				CommonConnectionOptions.AddSynonym("integratedsecurity", KeyName.AuthenticationMethod);
				CommonConnectionOptions.AddSynonym("loadbalancing", KeyName.LoadBalancing);
				CommonConnectionOptions.AddSynonym("packetsize", KeyName.PacketSize);
				CommonConnectionOptions.AddSynonym("readerclosebehavior", KeyName.ReaderCloseBehavior);
				CommonConnectionOptions.AddSynonym("selectmethod", KeyName.SelectMethod);
				CommonConnectionOptions.AddSynonym("textsize", KeyName.TextSize);
				CommonConnectionOptions.AddSynonym("workstationid", KeyName.WorkstationID);
		}

		internal const string footprint = "$Revision:   1.19  $";

		private bool m_alwaysReportTriggerResults;
		private SQLServerAuthenticationMethod m_authenticationMethod;
		private string m_applicationName;
		private bool m_cloneConnectionIfNeeded;
		private string m_databaseName;
		private SQLServerEncryptionMethod m_encryptionMethod;
		private int m_fetchBufferSize;
		private string m_initializationString;
		private bool m_loadBalancing;
		private int m_packetSize;
		private int m_readerCloseBehavior;
		private string m_selectMethod;
		private int m_textSize;
		private string m_workstationID;
		/// <summary>
		/// Slot 0 holds the primary address from the top-level Server or Host/Port keys. Slots 1..n
		/// hold the "alternate servers" entries in their written order.
		/// </summary>
		private SQLServerAlternateServer[] m_alternateServers;

		/// <summary>
		/// Values used when a key is absent. The authentication and encryption defaults are spelled
		/// exactly like enum member names, so their validators return through the exact-match
		/// shortcut.
		/// </summary>
		internal sealed class Default
		{
			internal const string AlternateServers = "";
			internal const string AuthenticationMethod = "UserIDPassword";
			internal const bool AlwaysReportTriggerResults = false;
			internal const string ApplicationName = "";
			internal const bool CloneConnectionIfNeeded = false;
			internal const string DatabaseName = "";
			internal const string EncryptionMethod = "NoEncryption";
			internal const int FetchBufferSize = 1024;
			internal const string Host = "";
			internal const string InitializationString = "";
			internal const bool LoadBalancing = false;
			internal const int PacketSize = 0;
			internal const int Port = 1433;
			internal const int ReaderCloseBehavior = 0;
			internal const string SelectMethod = "Direct";
			internal const string Server = "";
			internal const int TextSize = 1048576;
			internal const string WorkstationID = "";
		}

		/// <summary>
		/// Inclusive lower bounds enforced in ValidateConnectionString. Packet size may be -1, and
		/// the default 0 lies inside the -1..64 range.
		/// </summary>
		internal sealed class Minimum
		{
			internal const int FetchBufferSize = 1;
			internal const int PacketSize = -1;
			internal const int TextSize = 1;
		}

		internal sealed class Maximum
		{
			internal const int PacketSize = 64;
		}

		/// <summary>
		/// Canonical keys are lowercase. The alternate-server parser lowercases names and compares
		/// them against Host, Port and Server with ordinal equality, so these three must stay
		/// lowercase.
		/// </summary>
		internal sealed class KeyName
		{
			internal const string AlternateServers = "alternate servers";
			internal const string AuthenticationMethod = "authentication method";
			internal const string AlwaysReportTriggerResults = "always report trigger results";
			internal const string ApplicationName = "application name";
			internal const string CloneConnectionIfNeeded = "clone connection if needed";
			internal const string DatabaseName = "database name";
			internal const string EncryptionMethod = "encryption method";
			internal const string FetchBufferSize = "fetch buffer size";
			internal const string Host = "host";
			internal const string InitializationString = "initialization string";
			internal const string LoadBalancing = "load balancing";
			internal const string PacketSize = "packet size";
			internal const string Port = "port";
			internal const string ReaderCloseBehavior = "reader close behavior";
			internal const string SelectMethod = "select method";
			internal const string Server = "server";
			internal const string TextSize = "text size";
			internal const string WorkstationID = "workstation id";
		}

		/// <summary>
		/// The base constructor parses the string first, so every value read during validation
		/// comes from the already-parsed table.
		/// </summary>
		internal SQLServerConnectionOptions(string connectionString)
			: base(connectionString)
		{
			ValidateConnectionString();
		}

		/// <summary>
		/// Stores each option in its field and throws at the first rule that fails, in the order
		/// written. For example, a bad text size is reported even when the packet size is also out
		/// of range.
		/// </summary>
		protected override void ValidateConnectionString()
		{
			base.ValidateConnectionString();

			// A null default lets a missing key be told apart from one set to an empty value. The
			// Server versus Host/Port conflict check depends on this.
			string host = ConvertValueToString(KeyName.Host, null);
			string port = ConvertValueToString(KeyName.Port, null);
			string server = ConvertValueToString(KeyName.Server, null);
			string alternateServers = ConvertValueToString(KeyName.AlternateServers, null);
			object authenticationMethod = this[KeyName.AuthenticationMethod];

			m_alwaysReportTriggerResults = ConvertValueToBoolean(KeyName.AlwaysReportTriggerResults, Default.AlwaysReportTriggerResults);
			m_applicationName = ConvertValueToString(KeyName.ApplicationName, Default.ApplicationName);
			m_authenticationMethod = ValidateAuthenticationMethod(ConvertValueToString(KeyName.AuthenticationMethod, Default.AuthenticationMethod));
			m_cloneConnectionIfNeeded = ConvertValueToBoolean(KeyName.CloneConnectionIfNeeded, Default.CloneConnectionIfNeeded);
			m_databaseName = ConvertValueToString(KeyName.DatabaseName, Default.DatabaseName);
			m_encryptionMethod = ValidateEncryptionMethod(ConvertValueToString(KeyName.EncryptionMethod, Default.EncryptionMethod));
			m_fetchBufferSize = ConvertValueToInt32(KeyName.FetchBufferSize, Default.FetchBufferSize);
			m_initializationString = ConvertValueToString(KeyName.InitializationString, Default.InitializationString);
			m_loadBalancing = ConvertValueToBoolean(KeyName.LoadBalancing, Default.LoadBalancing);
			m_packetSize = ConvertValueToInt32(KeyName.PacketSize, Default.PacketSize);
			m_readerCloseBehavior = ConvertValueToInt32(KeyName.ReaderCloseBehavior, Default.ReaderCloseBehavior);
			m_selectMethod = ConvertValueToString(KeyName.SelectMethod, Default.SelectMethod);
			m_textSize = ConvertValueToInt32(KeyName.TextSize, Default.TextSize);
			m_workstationID = ConvertValueToString(KeyName.WorkstationID, Default.WorkstationID);

			// The comparison ignores case, but the value is stored as written. "CURSOR" passes and
			// SelectMethod then returns "CURSOR".
			if (!StringComparer.InvariantCultureIgnoreCase.Equals(m_selectMethod, "direct")
				&& !StringComparer.InvariantCultureIgnoreCase.Equals(m_selectMethod, "cursor"))
			{
				throw CEM.CreateInvalidConnectionOption(KeyName.SelectMethod);
			}
			if (m_textSize < SQLServerConnectionOptions.Minimum.TextSize)
			{
				throw CEM.CreateInvalidConnectionOption(KeyName.TextSize);
			}
			if (m_readerCloseBehavior != 0 && m_readerCloseBehavior != 1)
			{
				throw CEM.CreateInvalidConnectionOption(KeyName.ReaderCloseBehavior);
			}
			if (m_packetSize < SQLServerConnectionOptions.Minimum.PacketSize || m_packetSize > SQLServerConnectionOptions.Maximum.PacketSize)
			{
				throw CEM.CreateInvalidConnectionOption(KeyName.PacketSize);
			}
			if (m_fetchBufferSize < SQLServerConnectionOptions.Minimum.FetchBufferSize)
			{
				throw CEM.CreateInvalidConnectionOption(KeyName.FetchBufferSize);
			}
			// Entries are separated by commas. For example, "host=a;port=1,server=b" gives n = 2
			// and a 3-slot array.
			int n = 0;
			string[] alternateStrings = null;
			if (alternateServers != null)
			{
				alternateStrings = alternateServers.Split(',');
				n = alternateStrings.Length;
			}
			m_alternateServers = new SQLServerAlternateServer[n + 1];
			// A Server value excludes Host and Port. If Server is given together with either, the
			// address is ambiguous and the code throws. The Server form also passes the base
			// ConnectionTimeout; the Host/Port form passes both strings unchanged, even when they
			// are null.
			if (server != null)
			{
				if (host != null || port != null)
				{
					throw SEM.ConflictAddress();
				}
				m_alternateServers[0] = new SQLServerAlternateServer(server, ConnectionTimeout);
			}
			else
			{
				m_alternateServers[0] = new SQLServerAlternateServer(host, port);
			}
			// Each entry is a semicolon list of name=value pairs. Names are trimmed and
			// lowercased, but values are kept untrimmed. Blank parts, parts without '=' and
			// unknown names are skipped, and a repeated name overwrites the earlier one. Only the
			// text between the first and second '=' is kept, so "server=a=b" yields "a".
			for (int i = 1; i <= n; i++)
			{
				string aString = alternateStrings[i-1];
				string[] parts = aString.Split(';');
				// Cleared per entry so one alternate's values never carry into the next. The same
				// Server/Host/Port exclusion rule then applies to each entry.
				host = null;
				port = null;
				server = null;
				foreach (string part in parts)
				{
					if (part.Trim() == string.Empty)
					{
						continue;
					}
					string[] nameValue = part.Split('=');
					if (nameValue.Length < 2)
					{
						continue;
					}
					string name = nameValue[0].Trim().ToLower();
					if (name == KeyName.Host)
					{
						host = nameValue[1];
					}
					else if (name == KeyName.Port)
					{
						port = nameValue[1];
					}
					else if (name == KeyName.Server)
					{
						server = nameValue[1];
					}
				}
				if (server != null)
				{
					if (host != null || port != null)
					{
						throw SEM.ConflictAddress();
					}
					m_alternateServers[i] = new SQLServerAlternateServer(server, ConnectionTimeout);
				}
				else
				{
					m_alternateServers[i] = new SQLServerAlternateServer(host, port);
				}
			}

			// Only an empty string triggers this check, and only when authentication is by user ID
			// and password. NTLM and Kerberos need no user ID.
			if (UserID == String.Empty && m_authenticationMethod == SQLServerAuthenticationMethod.UserIDPassword)
			{
				throw SEM.NeedUserID();
			}
			// m_reauthenticationEnabled comes from the base options. Cloning connections and
			// reauthentication cannot both be on.
			if (m_reauthenticationEnabled && m_cloneConnectionIfNeeded)
			{
				throw SEM.CantCloneWithImpersonation();
			}
		}

        /// <summary>
        /// Starts from an empty set (PermissionState.None) and grants a single SQLServerPermission
        /// built from these options.
        /// </summary>
        protected internal override PermissionSet CreatePermissionSet()
        {
            PermissionSet permissionSet = new PermissionSet(PermissionState.None);
            permissionSet.AddPermission(new SQLServerPermission(this));

            return permissionSet;
        }

        /// <summary>
        /// An exact match on "UserIDPassword" skips parsing. Anything else is parsed
        /// case-insensitively by Enum.Parse, which also accepts numeric strings. The boolean-style
        /// members True and False are folded to NTLM and UserIDPassword, so only real methods are
        /// stored. An unrecognised name makes Enum.Parse throw ArgumentException, which is replaced
        /// by the driver's own unsupported-method error.
        /// </summary>
        internal static SQLServerAuthenticationMethod ValidateAuthenticationMethod(string authenticationString)
		{
			if (authenticationString == SQLServerAuthenticationMethod.UserIDPassword.ToString())
			{
				return SQLServerAuthenticationMethod.UserIDPassword;
			}
			SQLServerAuthenticationMethod authenticationMethod;
			try
			{
				authenticationMethod = (SQLServerAuthenticationMethod) Enum.Parse(typeof(SQLServerAuthenticationMethod), authenticationString, true);
				if (authenticationMethod == SQLServerAuthenticationMethod.True)
				{
					authenticationMethod = SQLServerAuthenticationMethod.NTLM;
				}
				else if (authenticationMethod == SQLServerAuthenticationMethod.False)
				{
					authenticationMethod = SQLServerAuthenticationMethod.UserIDPassword;
				}
			}
			catch (ArgumentException)
			{
				throw SEM.UnsupportedAuthenticationMethod();
			}
			return authenticationMethod;
		}

		/// <summary>
		/// Same pattern as the authentication check: an exact-match shortcut, then a
		/// case-insensitive Enum.Parse, with ArgumentException replaced by the driver's
		/// unsupported-encryption error. No folding is done here.
		/// </summary>
		internal static SQLServerEncryptionMethod ValidateEncryptionMethod(string encryptionString)
		{
			if (encryptionString == SQLServerEncryptionMethod.NoEncryption.ToString())
			{
				return SQLServerEncryptionMethod.NoEncryption;
			}
			try
			{
				return (SQLServerEncryptionMethod) Enum.Parse(typeof(SQLServerEncryptionMethod), encryptionString, true);
			}
			catch (ArgumentException)
			{
				throw SEM.UnsupportedEncryptionMethod();
			}
		}

		/// <summary>
		/// Returns the array itself, not a copy, so every caller shares the same instance.
		/// </summary>
		internal SQLServerAlternateServer[] AlternateServers
		{
			get
			{
				return m_alternateServers;
			}
		}

		internal bool AlwaysReportTriggerResults
		{
			get
			{
				return m_alwaysReportTriggerResults;
			}
		}

		internal string ApplicationName
		{
			get
			{
				return m_applicationName;
			}
		}

		internal SQLServerAuthenticationMethod AuthenticationMethod
		{
			get
			{
				return m_authenticationMethod;
			}
		}

		internal bool CloneConnectionIfNeeded
		{
			get
			{
				return m_cloneConnectionIfNeeded;
			}
		}

		internal string DatabaseName
		{
			get
			{
				return m_databaseName;
			}
		}

		internal SQLServerEncryptionMethod EncryptionMethod
		{
			get
			{
				return m_encryptionMethod;
			}
		}

		internal int FetchBufferSize
		{
			get
			{
				return m_fetchBufferSize;
			}
		}

		internal string InitializationString
		{
			get
			{
				return m_initializationString;
			}
		}

		/// <summary>
		/// True only for Kerberos and NTLM. Because "true" was folded to NTLM during parsing,
		/// "integrated security=true" reports true here.
		/// </summary>
		internal override bool IntegratedSecurity
		{
			get
			{
				switch (m_authenticationMethod)
				{
					case SQLServerAuthenticationMethod.Kerberos:
					case SQLServerAuthenticationMethod.NTLM:
						return true;
					default:
						return false;
				}
			}
		}

		internal bool LoadBalancing
		{
			get
			{
				return m_loadBalancing;
			}
		}

		internal int PacketSize
		{
			get
			{
				return m_packetSize;
			}
		}

		internal int ReaderCloseBehavior
		{
			get
			{
				return m_readerCloseBehavior;
			}
		}

		internal string SelectMethod
		{
			get
			{
				return m_selectMethod;
			}
		}

		internal int TextSize
		{
			get
			{
				return m_textSize;
			}
		}

		internal string WorkstationID
		{
			get
			{
				return m_workstationID;
			}
		}

	}

	/// <summary>
	/// Lists the values offered for the authentication option. True and False are not listed, yet
	/// ValidateAuthenticationMethod still accepts them.
	/// </summary>
	internal sealed class SQLServerAuthenticationMethodConverter : CommonStringConverter
	{
		public SQLServerAuthenticationMethodConverter()
			: base(new string[] {
				"UserIDPassword",
				SQLServerAuthenticationMethod.Kerberos.ToString(),
				SQLServerAuthenticationMethod.NTLM.ToString()
			})
		{
		}
	}

	internal sealed class SQLServerEncryptionMethodConverter : CommonStringConverter
	{
		public SQLServerEncryptionMethodConverter()
			: base(new string[] {
				SQLServerEncryptionMethod.NoEncryption.ToString(),
				SQLServerEncryptionMethod.SSL.ToString(),
				SQLServerEncryptionMethod.LoginSSL.ToString()
			})
		{
		}
	}

	/// <summary>
	/// The two values match the only reader close behaviours that ValidateConnectionString allows.
	/// </summary>
	internal sealed class SQLServerReaderCloseBehaviorConverter : CommonStringConverter
	{
		public SQLServerReaderCloseBehaviorConverter()
			: base(new string[] {
				"0",
				"1"
			})
		{
		}
	}

	/// <summary>
	/// Offers the two select methods that the case-insensitive check in ValidateConnectionString
	/// accepts.
	/// </summary>
	internal sealed class SQLServerSelectMethodConverter : CommonStringConverter
	{
		public SQLServerSelectMethodConverter()
			: base(new string[] {
				"Direct",
				"Cursor"
			})
		{
		}
	}

	/// <summary>
	/// A single shared instance is created by the static constructor. The private constructor keeps
	/// other code from making more.
	/// </summary>
	internal sealed class SQLServerCounters : CommonCounters
	{
		public static readonly SQLServerCounters SingletonInstance;

        static SQLServerCounters()
		{
			SingletonInstance = new SQLServerCounters();
		}

        private SQLServerCounters()
		{
			InitCounters(SQLServerStrings.SOURCE_NAME, SQLServerStrings.COUNTER_CATEGORY_DESCRIPTION);
		}
	}

    /// <summary>
    /// Specifies the description for a property or event.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SQLServerDescriptionAttribute : DescriptionAttribute
    {
		/// <summary>
		/// Set on the first read of Description. That read passes the stored text to
		/// GetLocalizedString and replaces DescriptionValue with the result; later reads return the
		/// replaced text directly.
		/// </summary>
		bool m_replaced;

        /// <summary>
        /// Initializes a new instance of the class, using the specified description.
        /// </summary>
        /// <param name="description">The description text. </param>
        public SQLServerDescriptionAttribute(string description)
            : base(description)
        {
        }

        /// <summary>
        /// The description stored in this attribute.
        /// </summary>
        public override string Description
        {
            get
            {
                if (!m_replaced)
                {
                    m_replaced = true;
                    DescriptionValue = SQLServerUtility.GetLocalizedString(base.Description);
                }
                return base.Description;
            }
        }
    }

	/// <summary>
	/// Each method returns an exception rather than throwing it, so callers write "throw SEM.X()".
	/// The Native helpers also trace every SQLServerException they create.
	/// </summary>
	internal sealed class SEM : CEM
	{
		private static SQLServerException Native(string resString)
		{
			SQLServerException e = new SQLServerException(resString, null);
			CommonTrace.TraceException(e);
			return e;
		}

		private static SQLServerException Native(string resString, Exception innerException)
		{
			SQLServerException e = new SQLServerException(resString, innerException);
			CommonTrace.TraceException(e);
			return e;
		}

		/// <summary>
		/// Sets the error number and SQL state on the first entry of Errors. This relies on the
		/// SQLServerException constructor creating at least one error entry.
		/// </summary>
		private static SQLServerException Native(string resString, int number, string sqlState, Exception innerException)
		{
			SQLServerException e = new SQLServerException(resString, innerException);
			e.Errors[0].SetNumber(number);
			e.Errors[0].SetSqlState(sqlState);
			CommonTrace.TraceException(e);
			return e;
		}

        internal static InvalidOperationException NeedUserID()
        {
            return CreateInvalidOperationWithMessage(SQLServerStrings.NEED_USER_ID);
        }
        
        internal static InvalidOperationException NoServiceInstance()
        {
            return CreateInvalidOperationWithMessage(SQLServerStrings.NO_SERVER_INSTANCE);
        }

        internal static InvalidOperationException NoSspiInstallation(Exception innerException)
        {
            return CreateInvalidOperationWithInner(SQLServerStrings.NO_SSPI_INSTALLATION, null, innerException);
        }

        internal static InvalidOperationException NoSspiInstallation()
        {
            return CreateInvalidOperationWithMessage(SQLServerStrings.NO_SSPI_INSTALLATION);
        }

        internal static InvalidOperationException BadIsolationLevel()
        {
            return CreateInvalidOperationWithMessage(SQLServerStrings.BAD_ISOLATION_LEVEL);
        }

        internal static InvalidOperationException ParametersNotEnough()
        {
            return CreateInvalidOperationWithMessage(SQLServerStrings.PARAMETERS_NOT_ENOUGH);
        }

        internal static InvalidOperationException UnsupportedTypeForBlob()
        {
            return CreateInvalidOperationWithMessage(SQLServerStrings.UNSUPPORTED_TYPE_FOR_BLOB);
        }

		internal static InvalidOperationException ConflictAddress()
		{
			return CreateInvalidOperationWithMessage(SQLServerStrings.CONFLICT_ADDRESS);
		}

		internal static SQLServerException CannotEstablishConnection(Exception innerException)
		{
			return Native(SQLServerStrings.CANNOT_ESTABLISH_CONNECTION, innerException);
		}

		internal static SQLServerException ConnectionBusy()
		{
			return Native(SQLServerStrings.CONNECTION_BUSY);
		}

		internal static SQLServerException UserCancelOperation()
		{
			return Native(SQLServerStrings.USER_CANCEL_OPERATION, 0, "HY008", null);
		}


		internal static SQLServerException TimeOut(Exception innerException)
		{
			return Native(SQLServerStrings.TIME_OUT, SQLServerException.SocketTimeout, "HYT00", innerException);
		}

		internal static SQLServerException UnhandledTokenType(byte token)
		{
			// The token is shown with a "0x" prefix in front of the text returned by
			// CommonUtility.ByteToHex.
			return Native(String.Format(SQLServerStrings.UNHANDLED_TOKEN_TYPE, "0x" + CommonUtility.ByteToHex(token)), 0, "08006", null);
		}

		internal static SQLServerException UnhandledDataType(int dataType)
		{
			// Casting the int to byte in the default unchecked context keeps only the low eight
			// bits. For example, 421 (0x1A5) is reported as the byte 0xA5.
			return Native(String.Format(SQLServerStrings.UNHANDLED_DATA_TYPE, "0x" + CommonUtility.ByteToHex((byte) dataType)), 0, "08006", null);
		}

		internal static SQLServerException CommunicationLinkFailure(Exception innerException)
		{
			return Native(SQLServerStrings.COMMUNICATION_LINK_FAILURE, SQLServerException.CommLinkFailureNumber, "08S01", innerException);
		}

		internal static SQLServerException ComputeByNotSupported()
		{
			return Native(SQLServerStrings.COMPUTE_BY_NOT_SUPPORTED);
		}

        internal static InvalidOperationException CantCloneWithActiveTransaction()
        {
            return CreateInvalidOperationWithMessage(SQLServerStrings.CANT_CLONE_WITH_ACTIVE_TRANSACTION);
        }

		internal static SQLServerException CantEstablishSSLConnection()
		{
			return Native(SQLServerStrings.CANT_ESTABLISH_SSL_CONNECTION);
		}

		internal static ArgumentException UnsupportedEncryptionMethod()
		{
			return CreateArgumentWithMessage(SQLServerStrings.UNSUPPORTED_ENCRYPTION_METHOD);
		}

		internal static ArgumentException UnsupportedAuthenticationMethod()
		{
			return CreateArgumentWithMessage(SQLServerStrings.UNSUPPORTED_AUTHENTICATION_METHOD);
		}

		internal static SQLServerException InvalidOrInactiveInstance(Exception innerException)
		{
			return Native(SQLServerStrings.INVALID_OR_INACTIVE_INSTANCE, 0, "08001", innerException);
		}

		internal static InvalidOperationException ImpersonationNotAllowed()
		{
			return CreateInvalidOperationWithMessage(SQLServerStrings.IMPERSONATION_NOT_ALLOWED);
		}

		internal static InvalidOperationException CantCloneWithImpersonation()
		{
			return CreateInvalidOperationWithMessage(SQLServerStrings.CANT_CLONE_AND_IMPERSONATE);
		}

		internal static SQLServerException SslHandshakeFailed(Exception innerException)
		{
			return Native(SQLServerStrings.SSL_HANDSHAKE_FAILED, 0, "08001", innerException);
		}
	}

	internal abstract class SQLServerMetaDataCollection : CommonMetaDataCollection
	{
		/// <summary>
		/// Strips a "()" suffix, or the text from the character before "IDENTITY" onward. For
		/// example, "int identity" finds IDENTITY at 4, end becomes 3, and the result is "int". If
		/// neither marker is found, end becomes -2 and the name is left whole. Unknown names become
		/// NVarChar when they are "sysname" and VarChar otherwise. maxLength must be DBNull.Value
		/// or a boxed int, or the unboxing cast throws.
		/// </summary>
		internal static void ParseTypeName(out SQLServerDbType dbType, ref string typeName, object maxLength)
		{
			int end = typeName.IndexOf("()");
			if (end == -1)
			{
				end = typeName.IndexOf("IDENTITY", StringComparison.InvariantCultureIgnoreCase);
				end--;
			}
			if (end > 0)
				typeName = typeName.Substring(0, end);

			try
			{
				dbType = (SQLServerDbType)Enum.Parse(typeof(SQLServerDbType), typeName, true);
			}
			catch (ArgumentException)
			{
				if (StringComparer.InvariantCultureIgnoreCase.Equals(typeName, "sysname"))
					dbType = SQLServerDbType.NVarChar;
				else
					dbType = SQLServerDbType.VarChar;
			}

			// A max length of -1 upgrades VarChar, NVarChar and VarBinary to their Max forms and
			// appends "(max)". For example, "nvarchar" becomes NVarCharMax with "nvarchar(max)".
			if (maxLength != DBNull.Value && (int)maxLength == -1)
			{
				if (dbType == SQLServerDbType.VarChar)
				{
					dbType = SQLServerDbType.VarCharMax;
					typeName = typeName + "(max)";
					return;
				}
				if (dbType == SQLServerDbType.NVarChar)
				{
					dbType = SQLServerDbType.NVarCharMax;
					typeName = typeName + "(max)";
					return;
				}
				if (dbType == SQLServerDbType.VarBinary)
				{
					dbType = SQLServerDbType.VarBinaryMax;
					typeName = typeName + "(max)";
				}
			}
		}

		/// <summary>
		/// Builds a quoted SQL literal, or the bare word null for a null input. Apostrophes are
		/// doubled. When pattern matching is allowed, % and _ are bracketed so LIKE matches them
		/// literally. For example, "a_b's" with true gives "'a[_]b''s'".
		/// </summary>
		protected static string FormatParameter(string str, bool patternMatchingAllowed)
		{
			if (str == null)
				return "null";

			string r = "";
			int N = str.Length;
			for (int i = 0;i < N;i++)
			{
				char c = str[i];
				if (patternMatchingAllowed && (c == '%' || c == '_'))
				{
					r = r + "[" + c + "]";
				}
				else if (c == '\'')
				{
					r += "''";
				}
				else
				{
					r += c;
				}
			}
			return "'" + r + "'";
		}

		/// <summary>
		/// A supplied restriction is quoted with its apostrophes doubled. Otherwise
		/// restrictionDefault is returned exactly as given, so the caller must pass it as ready SQL
		/// text.
		/// </summary>
		protected string GetDefaultRestriction(int restrictionNumber, string restrictionDefault)
		{
			string restriction = GetRestriction(restrictionNumber);
			if (restriction != null)
			{
				return "'" + restriction.Replace("'", "''") + "'";
			}
			return restrictionDefault;
		}

		/// <summary>
		/// One query a statement, each given restrictions 1 and 0 (the table's name and schema, a
		/// missing one as null) as parameters, marked {0} and {1} in the statement, in that order:
		/// @table and @schema by name, or ? by position unless the connection marks them by name.
		/// The mapping picks the reader fields of the schema table's columns.
		/// </summary>
		protected void CreateTableQueries(int[] columnMapping, params string[] statements)
		{
			string[] names = { "@table", "@schema" };
			// Casts m_connection to SQLServerConnection, which throws InvalidCastException for any
			// other connection type.
			bool byName = ((SQLServerConnection)m_connection).ParameterMode == CommonParameterMode.NativeByName;
			m_queries = new CommonCollectionQuery[statements.Length];
			for (int i = 0; i < statements.Length; i++)
			{
				m_queries[i] = new CommonCollectionQuery();
				m_queries[i].ColumnMapping = columnMapping;
				m_queries[i].Command = m_connection.CreateCommand();
				// The string[] names binds directly as Format's params object[] through array
				// covariance, so {0} becomes @table and {1} becomes @schema.
				m_queries[i].Command.CommandText = byName ? String.Format(statements[i], names) : String.Format(statements[i], "?", "?");
				// Counts down so restriction 1 (the table) is added first as @table, then
				// restriction 0 as @schema. In positional mode, the first ? therefore receives the
				// table name.
				for (int restriction = 1; restriction >= 0; restriction--)
				{
					DbParameter parameter = m_queries[i].Command.CreateParameter();
					parameter.ParameterName = names[1 - restriction];
					parameter.DbType = System.Data.DbType.String;
					// A missing restriction is sent as DBNull.Value, because ADO.NET parameters
					// represent SQL NULL with DBNull rather than null.
					parameter.Value = (object)GetRestriction(restriction) ?? DBNull.Value;
					m_queries[i].Command.Parameters.Add(parameter);
				}
			}
		}

		/// <summary>
		/// Trims "()" and IDENTITY suffixes like ParseTypeName. Any unparsable name becomes
		/// VarChar, with no sysname case and no max-length upgrade.
		/// </summary>
		internal static SQLServerDbType GetSQLServerTypeFromNativeTypeName(string nativeTypeName)
		{
			SQLServerDbType sqlServerType;
			int n = nativeTypeName.IndexOf("()");
			if (n == -1)
			{
				n = nativeTypeName.IndexOf("IDENTITY", StringComparison.InvariantCultureIgnoreCase);
				n--;
			}
			if (n > 0)
			{
				nativeTypeName = nativeTypeName.Substring(0, n);
			}
			try
			{
				sqlServerType = (SQLServerDbType) Enum.Parse(typeof(SQLServerDbType), nativeTypeName, true);
			}
			catch (ArgumentException)
			{
				sqlServerType = SQLServerDbType.VarChar;
			}
			return sqlServerType;
		}

		/// <summary>
		/// Maps each listed native type to its CLR type. Any enum value not named in a case returns
		/// typeof(Object).
		/// </summary>
		internal static Type GetFrameworkTypeFromNativeType(SQLServerDbType SQLServerType)
		{
			switch (SQLServerType)
			{
				case SQLServerDbType.Bit:
					return typeof(Boolean);
				case SQLServerDbType.Binary:
				case SQLServerDbType.Image:
				case SQLServerDbType.Timestamp:
				case SQLServerDbType.VarBinary:
					return typeof(Byte[]);
				case SQLServerDbType.Char:
				case SQLServerDbType.NChar:
				case SQLServerDbType.NVarChar:
				case SQLServerDbType.Text:
				case SQLServerDbType.VarChar:
					return typeof(String);
				case SQLServerDbType.DateTime:
				case SQLServerDbType.SmallDateTime:
					return typeof(DateTime);
				case SQLServerDbType.Decimal:
				case SQLServerDbType.Money:
				case SQLServerDbType.Numeric:
				case SQLServerDbType.SmallMoney:
					return typeof(Decimal);
				case SQLServerDbType.Float:
					return typeof(Double);
				case SQLServerDbType.Real:
					return typeof(Single);
				case SQLServerDbType.BigInt:
					return typeof(Int64);
				case SQLServerDbType.Int:
					return typeof(Int32);
				case SQLServerDbType.SmallInt:
					return typeof(Int16);
				case SQLServerDbType.TinyInt:
					return typeof(Byte);
				default:
					return typeof(Object);
			}
		}
	}

	internal sealed class SQLServerTablePrivilegesCollection : SQLServerMetaDataCollection
	{
		/// <summary>
		/// Restriction 1 fills the first argument and restriction 0 the second. Each is made into a
		/// literal by FormatParameter without pattern escaping, so a missing restriction becomes
		/// the bare word NULL. The third argument is always NULL.
		/// </summary>
		private const string c_sql = "sp_table_privileges {0}, {1}, NULL";

		internal override void InitializeCommand()
		{
			string table = GetRestriction(0);
			string tableSchema = GetRestriction(1);
			CommonCollectionQuery query = CreateSingleQuery();
			// Output column i takes reader column ColumnMapping[i]. For example, TABLE_NAME at
			// output 2 reads reader column 0.
			query.ColumnMapping = new int[] {
				3, // TABLE_CATALOG
				4, // TABLE_SCHEMA
				0, // TABLE_NAME
				1, // GRANTOR
				2, // GRANTEE
				5, // PRIVILEGE
				6  // IS_GRANTABLE
			};
			query.Command.CommandText = String.Format(c_sql,
				SQLServerMetaDataCollection.FormatParameter(tableSchema, false),
				SQLServerMetaDataCollection.FormatParameter(table, false)
				);
		}

		/// <summary>
		/// Copies each value through the column mapping but converts the IsGrantable value to a
		/// Boolean with CommonUtility.ConvertToBoolean. The loop runs over readerValues.Length, so
		/// mappedValues and ColumnMapping must be at least that long.
		/// </summary>
		protected override void MapRowValues(object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
		{
			int n = readerValues.Length;
			// The IsGrantable ordinal comes from m_dataReader and is compared with the output
			// position i. It is looked up again for every row.
			int isGrantableIndex = m_dataReader.GetOrdinal(CommonMetaDataColumnNames.IsGrantable);
			for (int i = 0;i < n;i++)
			{
				if (i != isGrantableIndex)
				{
					mappedValues[i] = readerValues[query.ColumnMapping[i]];
				}
				else
				{
					mappedValues[i] = CommonUtility.ConvertToBoolean(readerValues[query.ColumnMapping[i]]);
				}
			}
		}
	}

}
