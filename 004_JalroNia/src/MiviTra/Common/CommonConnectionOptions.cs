/*
 * Parses a connection string into a table of canonical option names and values, then turns those
 * values into typed, range-checked settings that derived provider classes read through properties.
 * The static constructor registers the shared keywords and synonyms. Derived classes add their own
 * through AddKey and AddSynonym, which KeysOf routes to a table per calling assembly. The
 * constructor maps each parsed key to its canonical name, rejects unknown keys, keeps one value
 * per name and builds a copy of the string without security options. ValidateConnectionString must
 * then be called to fill the typed fields from those values or from the Default constants.
 */
namespace MiviTra.Common {
	using System;
	using System.Collections;
	using System.Globalization;
	using System.Security;
	using System.Security.Permissions;
	using System.Text;

	internal abstract class CommonConnectionOptions {
		internal const string footprint = "$Revision:   1.28  $";

		/// <summary>
		/// Canonical option names. They match the names registered in the static constructor and
		/// are the keys under which values are stored in m_values.
		/// </summary>
		internal sealed class KeyName {
			internal const string ConnectionReset = "connection reset";
            internal const string ConnectionRetryCount = "connection retry count";
            internal const string ConnectionRetryDelay = "connection retry delay";
            internal const string ConnectionTimeout = "connection timeout";
            internal const string EnableTrace = "enable trace";
            internal const string Enlist = "enlist";
            internal const string HostNameInCertificate = "host name in certificate";
			internal const string LicensePath = "license path";
			internal const string LoadBalanceTimeout = "load balance timeout";
			internal const string MaxNumberOfPools = "max number of pools";
			internal const string MaxPoolSize = "max pool size";
			internal const string MinPoolSize = "min pool size";
            internal const string ParameterMode = "parameter mode";
			internal const string Password = "password";
			internal const string PersistSecurityInfo = "persist security info";
			internal const string Pooling = "pooling";
			internal const string ReauthenticationEnabled = "reauthentication enabled";
			internal const string SchemaCollectionTimeout = "schema collection timeout";
			internal const string ShowVSCollections = "show vs collections";
			internal const string TCPNoDelay = "tcp no delay";
			internal const string ThrottleCollectionsData = "throttle collections data";
            internal const string TraceFile = "trace file";
            internal const string UserID = "user id";
            internal const string ValidateServerCertificate = "validate server certificate";
			private KeyName() {
            }
		}

		/// <summary>
		/// Fallback values that ValidateConnectionString uses when an option is absent or was given
		/// an empty value, since the constructor drops empty values.
		/// </summary>
		internal sealed class Default {
			internal const bool ConnectionReset = false;
			internal const int ConnectionRetryCount = 0;
			internal const int ConnectionRetryDelay = 3;
			internal const int ConnectionTimeout = 15;
			internal const int EnableTrace = 0;
            internal const bool Enlist = false;
            internal const string HostNameInCertificate = "";
			internal const string LicensePath = "";
			internal const int LoadBalanceTimeout = 0;
			internal const int MaxPoolSize = 100;
			internal const int MinPoolSize = 0;
			internal const string ParameterMode = "ANSI";
			internal const string Password = "";
			internal const bool PersistSecurityInfo = false;
			internal const bool Pooling = true;
			internal const bool ReauthenticationEnabled = false;
			internal const int SchemaCollectionTimeout = 120;
			internal const bool ShowVSCollections = false;
			internal const bool TCPNoDelay = true;
			internal const bool ThrottleCollectionsData = true;
			internal const string TraceFile = "";
			internal const string UserID = "";
			internal const bool ValidateServerCertificate = true;
			private Default() {
            }
		}

		/// <summary>
		/// Upper bounds checked in ValidateConnectionString: load balance timeout must lie between
		/// 0 and 65535 inclusive.
		/// </summary>
		internal sealed class Maximum {
			internal const int LoadBalanceTimeout = 65535;

			public Maximum() {
			}
		}

		internal sealed class Minimum {
			public Minimum() {
			}
		}

		/// <summary>
		/// Typed settings are filled only by ValidateConnectionString; until it runs, the
		/// properties return zero, false or null rather than the Default constants.
		/// </summary>
		private bool m_connectionReset;
		private int m_connectionRetryCount;
		private int m_connectionRetryDelay;
		private int m_connectionTimeout;		
		private int m_enableTrace;
		private bool m_enlist;
		private string m_hostNameInCertificate;
		private string m_licensePath;
		private int m_loadBalanceTimeout;
		private int m_maxPoolSize;
		private int m_maxStatementCacheSize;
		private int m_minPoolSize;
		private CommonParameterMode m_parameterMode;
		private string m_password;
		private bool m_persistSecurityInfo;
		protected bool m_pooling;
		protected bool m_reauthenticationEnabled;
		private int m_schemaCollectionTimeout;
		private bool m_showVSCollections;
		private Database.Common.CommonStatementCacheMode m_statementCacheMode;
		private bool m_tcpNoDelay;
		private bool m_throttleCollectionsData;
		private string m_traceFile;
		private string m_userID;
		private bool m_validateServerCertificate;

		/// <summary>
		/// Raw string as given, with null replaced by an empty string.
		/// </summary>
		private readonly string m_connectionString;
        /// <summary>
        /// The same text minus every key/value segment whose canonical key IsSecurityOption flags.
        /// </summary>
        private readonly string m_secureConnectionString;

		/// <summary>
		/// Maps each canonical option name to its raw value string; it holds only keys that
		/// appeared with a non-empty value.
		/// </summary>
		private Hashtable m_values;
		/// <summary>
		/// Created once by DemandPermission and reused on later calls.
		/// </summary>
		private System.Security.PermissionSet m_permissionSet;

        /// <summary>
        /// Canonical names and synonyms registered from this class's own assembly, each mapped to
        /// its canonical name; a canonical name maps to itself.
        /// </summary>
        private static Hashtable s_validKeys;

		// The providers share this class in one assembly; each provider's own keys go to a table of
		// its assembly, so two providers in one process don't add the same key twice.
		private static readonly Hashtable s_providerKeys = new Hashtable();

		/// <summary>
		/// When false, a repeated option keeps its last value; when true, it keeps the first.
		/// Because the field is static, the setting applies to every instance in the process.
		/// </summary>
		protected static bool s_useFirstOccurrence = false;

		/// <summary>
		/// s_validKeys must exist before the AddKey calls, because KeysOf returns it for this
		/// assembly. Registering the same name twice throws from Hashtable.Add.
		/// </summary>
		static CommonConnectionOptions() {
			s_validKeys = new Hashtable();
			AddKey("connection reset");
			AddKey("connection retry count");
			AddKey("connection retry delay");
			AddKey("connection timeout");
			AddKey("enable trace");
			AddKey("enlist");
			AddKey("host name in certificate");
			AddKey("license path");
			AddKey("load balance timeout");
			AddKey("max number of pools");
			AddKey("max pool size");
			AddKey(ConnectionStringOptions.KeywordNames.MaxStatementCacheSizeKey);
			AddKey("min pool size");
            AddKey("parameter mode");
			AddKey("password");
			AddKey("persist security info");
			AddKey("pooling");
			AddKey("reauthentication enabled");
			AddKey("schema collection timeout");
			AddKey("show vs collections");
			AddKey(ConnectionStringOptions.KeywordNames.StatementCacheModeKey);
			AddKey("tcp no delay");
			AddKey("throttle collections data");
			AddKey("trace file");
            AddKey("user id");
            AddKey("validate server certificate");

            // A synonym maps a second spelling to a canonical name. For example, "pwd" and
            // "password" both end up stored under "password", so giving both counts as a repeat.
            AddSynonym("connection lifetime", "load balance timeout");
			// password = pwd
            AddSynonym("pwd", "password");
            // user id = uid
            AddSynonym("uid", "user id");

			// Key to SDS name synonyms
		    AddSynonym("connectionreset", "connection reset");
		    AddSynonym("connectionretrycount", "connection retry count");
		    AddSynonym("connectionretrydelay", "connection retry delay");
		    AddSynonym("connectiontimeout", "connection timeout");
            AddSynonym("hostnameincertificate", "host name in certificate");
		    AddSynonym("licensepath", "license path");
		    AddSynonym("loadbalancetimeout", "load balance timeout");
		    AddSynonym("maxpoolsize", "max pool size");
		    AddSynonym("maxstatementcachesize", ConnectionStringOptions.KeywordNames.MaxStatementCacheSizeKey);
		    AddSynonym("maximum statement cache size", ConnectionStringOptions.KeywordNames.MaxStatementCacheSizeKey);
		    AddSynonym("minpoolsize", "min pool size");
            AddSynonym("parametermode", "parameter mode");
			AddSynonym("persistsecurityinfo", "persist security info");
		    AddSynonym("reauthenticationenabled", "reauthentication enabled");
		    AddSynonym("schemacollectiontimeout", "schema collection timeout");
		    AddSynonym("showvscollections", "show vs collections");
		    AddSynonym("statementcachemode", ConnectionStringOptions.KeywordNames.StatementCacheModeKey);
		    AddSynonym("tcpnodelay", "tcp no delay");
			AddSynonym("throttlecollectionsdata", "throttle collections data");
			AddSynonym("userid", "user id");
			AddSynonym("validateservercertificate", "validate server certificate");
		}

		/// <summary>
		/// NoInlining keeps this method as a real frame, so GetCallingAssembly reports the assembly
		/// of the code calling AddKey and not that caller's caller.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected static void AddKey(string keyName) {
			KeysOf(System.Reflection.Assembly.GetCallingAssembly()).Add(keyName, keyName);
		}

		/// <summary>
		/// Uses the same assembly routing as AddKey; a later lookup of the synonym yields keyName.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected static void AddSynonym(string synonym, string keyName) {
			KeysOf(System.Reflection.Assembly.GetCallingAssembly()).Add(synonym, keyName);
		}

		/// <summary>
		/// Returns s_validKeys for this class's own assembly; otherwise it returns the provider
		/// assembly's table, created empty on first request under a lock on s_providerKeys.
		/// </summary>
		private static Hashtable KeysOf(System.Reflection.Assembly provider) {
			if (provider == typeof(CommonConnectionOptions).Assembly)
				return s_validKeys;
			lock (s_providerKeys) {
				Hashtable keys = (Hashtable)s_providerKeys[provider];
				if (keys == null) {
					keys = new Hashtable();
					s_providerKeys[provider] = keys;
				}
				return keys;
			}
		}

		[Obsolete("Use correct spelled ValidateParameterMode")]
		internal static CommonParameterMode ValidatePrameterMode(string mode) {
			return ValidateParameterMode(mode);
		}

		/// <summary>
		/// Lower-cases the mode with the invariant culture and then matches exact names: "ansi"
		/// gives ANSI, "bindbyname" or "nativebyname" gives NativeByName, and "bindbyordinal" or
		/// "nativebyordinal" gives NativeByOrdinal. Anything else throws. For example, "BindByName"
		/// offered by CommonParameterModeConverter becomes "bindbyname" and so NativeByName.
		/// </summary>
		internal static CommonParameterMode ValidateParameterMode(string mode) {
			CommonParameterMode result = 0;
			mode = mode.ToLower(CultureInfo.InvariantCulture);
			if (StringComparer.InvariantCulture.Equals(mode, "ansi")) {
				result = CommonParameterMode.ANSI;
			} else if (StringComparer.InvariantCulture.Equals(mode, "bindbyname") || StringComparer.InvariantCulture.Equals(mode, "nativebyname")) {
				result = CommonParameterMode.NativeByName;
			} else if (StringComparer.InvariantCulture.Equals(mode, "bindbyordinal") || StringComparer.InvariantCulture.Equals(mode, "nativebyordinal")) {
				result = CommonParameterMode.NativeByOrdinal;
			} else {
				throw CEM.CreateUnsupportedParameterMode();
			}
			return result;
		}

		/// <summary>
		/// Only splits and records options; typed conversion and range checks wait for
		/// ValidateConnectionString.
		/// </summary>
		internal CommonConnectionOptions(string connectionString) {
			if (null == connectionString) {
				connectionString = "";
			}
			this.m_connectionString = connectionString;
			this.m_values = new Hashtable();

			StringBuilder secure = null;
			// An empty string skips parsing, so m_values stays empty and every option later takes
			// its default.
			if ("" == connectionString) {
				m_secureConnectionString = "";
			} else {
                CommonConnectionOptionsParser parser = new CommonConnectionOptionsParser(m_connectionString);

                // build hash stuff as well as interesting bits for CommonConnectionOptions Security class factory
                secure = new StringBuilder(m_connectionString.Length);
                // Each pass parses one key/value pair starting at i. The returned length advances
                // i, and the same span is copied to the secure string unless the key is a security
                // option.
                for (int i=0; i<m_connectionString.Length;) {
                    bool hold = false;
                    int keylength = parser.ParseNextKeyValuePair(i);
                    string key = parser.CurrentKey;

                    // An empty key skips the lookup, but its text still goes to the secure string.
                    if (0 < key.Length) {
                        // Checks the shared table first and then the table of the runtime type's
                        // assembly, so a derived provider's own keys and synonyms resolve here;
                        // the result is the canonical name.
                        string syvalue = (string)(s_validKeys[key] ?? KeysOf(GetType().Assembly)[key]);
                        if (null == syvalue) {
                            throw CEM.CreateKeywordNotSupported(key);
                        }
                        // IsSecurityOption is virtual and runs during construction, so a derived
                        // override executes before the derived constructor body and must not rely
                        // on that class's instance fields.
                        hold = IsSecurityOption(syvalue);
                        string value = parser.CurrentValue;
                        // Empty values are dropped, so "pooling=" leaves pooling at its default.
                        if (0 < value.Length) {
                            if (null == m_values[syvalue]) {
                                m_values.Add(syvalue, value);
                            } else {
                                // A repeated authentication method is rejected regardless of
                                // s_useFirstOccurrence; MakeMixedCase turns the name into
                                // "Authentication Method" for the message.
                                if (syvalue == "authentication method") {
                                    throw CEM.CreateCannotSpecifyOptionAgain(MakeMixedCase(syvalue));
                                }
                                // For example, "uid=a;user id=b" stores "b" under "user id" by
                                // default, and "a" when s_useFirstOccurrence is set.
                                if (!s_useFirstOccurrence) {
                                    m_values.Remove(syvalue);
                                    m_values.Add(syvalue, value);
                                }
                            }
                        }
                    }
                    if (!hold) {
                        secure.Append(m_connectionString, i, keylength);
                    }
                    i += keylength;
                }
                m_secureConnectionString = secure.ToString();
			}
		}

		/// <summary>
		/// Reads every typed field from m_values or its default, then checks ranges. A value that
		/// fails conversion throws an error naming its canonical key.
		/// </summary>
		protected virtual void ValidateConnectionString() {          

			m_connectionReset = ConvertValueToBoolean(KeyName.ConnectionReset, Default.ConnectionReset);
			m_connectionRetryCount = ConvertValueToInt32(KeyName.ConnectionRetryCount, Default.ConnectionRetryCount);
			m_connectionRetryDelay = ConvertValueToInt32(KeyName.ConnectionRetryDelay, Default.ConnectionRetryDelay);
			m_connectionTimeout = ConvertValueToInt32(KeyName.ConnectionTimeout, Default.ConnectionTimeout);
			m_enableTrace = ConvertValueToInt32(KeyName.EnableTrace, Default.EnableTrace);
			m_enlist = ConvertValueToBoolean(KeyName.Enlist, Default.Enlist);
			m_hostNameInCertificate = ConvertValueToString(KeyName.HostNameInCertificate, Default.HostNameInCertificate);
			m_licensePath = ConvertValueToString(KeyName.LicensePath, Default.LicensePath);
			m_loadBalanceTimeout = ConvertValueToInt32(KeyName.LoadBalanceTimeout, Default.LoadBalanceTimeout);
			m_maxPoolSize = ConvertValueToInt32(KeyName.MaxPoolSize, Default.MaxPoolSize);
			m_maxStatementCacheSize = ConvertValueToInt32(ConnectionStringOptions.KeywordNames.MaxStatementCacheSizeKey, ConnectionStringOptions.DefaultValues.DefaultMaxStatementCacheSize);
			m_minPoolSize = ConvertValueToInt32(KeyName.MinPoolSize, Default.MinPoolSize);
            // Parameter mode defaults to "ANSI" and is then matched by ValidateParameterMode,
            // which throws on an unknown mode.
            m_parameterMode = ValidateParameterMode(ConvertValueToString(KeyName.ParameterMode, Default.ParameterMode));
			m_password = ConvertValueToString(KeyName.Password, Default.Password);
			m_persistSecurityInfo = ConvertValueToBoolean(KeyName.PersistSecurityInfo, Default.PersistSecurityInfo);
			m_pooling = ConvertValueToBoolean(KeyName.Pooling, Default.Pooling);
			m_reauthenticationEnabled = ConvertValueToBoolean(KeyName.ReauthenticationEnabled, Default.ReauthenticationEnabled);
			m_schemaCollectionTimeout = ConvertValueToInt32(KeyName.SchemaCollectionTimeout, Default.SchemaCollectionTimeout);
			m_showVSCollections = ConvertValueToBoolean(KeyName.ShowVSCollections, Default.ShowVSCollections);
			m_statementCacheMode = ConnectionStringOptions.ParseStatementCacheMode(ConvertValueToString(ConnectionStringOptions.KeywordNames.StatementCacheModeKey, ConnectionStringOptions.DefaultValues.DefaultStatementCacheMode));
			m_tcpNoDelay = ConvertValueToBoolean(KeyName.TCPNoDelay, Default.TCPNoDelay);
			m_throttleCollectionsData = ConvertValueToBoolean(KeyName.ThrottleCollectionsData, Default.ThrottleCollectionsData);
			m_traceFile = ConvertValueToString(KeyName.TraceFile, Default.TraceFile);
			m_userID = ConvertValueToString(KeyName.UserID, Default.UserID);
			m_validateServerCertificate = ConvertValueToBoolean(KeyName.ValidateServerCertificate, Default.ValidateServerCertificate);				

			// validate values
			if (m_connectionTimeout < 0) {
				throw CEM.CreateInvalidConnectionOption(KeyName.ConnectionTimeout);
			}
			if (m_schemaCollectionTimeout < 0) {
				throw CEM.CreateInvalidConnectionOption(KeyName.SchemaCollectionTimeout);
			}
			if (m_loadBalanceTimeout < 0 || m_loadBalanceTimeout > Maximum.LoadBalanceTimeout) {
				throw CEM.CreateInvalidConnectionOption(KeyName.LoadBalanceTimeout);
			}
			// A pool must allow at least one connection, so zero is rejected here.
			if (m_maxPoolSize < 1) {
				throw CEM.CreateInvalidConnectionOption(KeyName.MaxPoolSize);
			}
			if (m_minPoolSize < 0) {
				throw CEM.CreateInvalidConnectionOption(KeyName.MinPoolSize);
			}
			// Checked after each size has passed on its own. For example, min pool size=5 with max
			// pool size=3 fails here with the min/max error rather than a single-option error.
			if (m_maxPoolSize < m_minPoolSize) {
				throw CEM.CreateInvalidMinMaxPoolSize();
			}
			if (m_connectionRetryCount < 0) {
				throw CEM.CreateInvalidConnectionOption(KeyName.ConnectionRetryCount);
			}
		}

		/// <summary>
		/// With hidePassword true, returns the text with security option segments removed; for
		/// example, "uid=a;pwd=b;" loses the segment parsed for pwd.
		/// </summary>
		internal string UsersConnectionString(bool hidePassword) {
			return hidePassword ? m_secureConnectionString : m_connectionString;
		}

		/// <summary>
		/// Keyed by canonical name only. It returns null for an option that was absent or empty,
		/// which the ConvertValueTo methods treat as a signal to use the default.
		/// </summary>
		internal string this[string keyName] {
			get { return (string)m_values[keyName]; }
		}

		internal string ConvertValueToString(string keyName, string defaultValue) {
			string value = this[keyName];
			return ((null != value) ? value : defaultValue);
		}

		/// <summary>
		/// Accepts only case-insensitive "true"/"yes" and "false"/"no"; "1", "on" or any other text
		/// throws an invalid option error for keyName.
		/// </summary>
		internal bool ConvertValueToBoolean(string keyName, bool defaultValue) {
			string value = this[keyName];
			if (null != value) {
				StringComparer comparer = StringComparer.InvariantCultureIgnoreCase;

				if (comparer.Equals(value, "true") || comparer.Equals(value, "yes")) {
					return true;
				}
				if (comparer.Equals(value, "false") || comparer.Equals(value, "no")) {
					return false;
				}
				throw CEM.CreateInvalidConnectionOption(keyName);
			}
			return defaultValue;
		}

		/// <summary>
		/// The invariant-culture integer parse allows surrounding whitespace and a leading sign.
		/// "15.5" raises a FormatException and "3000000000" an OverflowException, and each is
		/// wrapped in an invalid option error for keyName.
		/// </summary>
		internal int ConvertValueToInt32(string keyName, int defaultValue) {
			string value = this[keyName];
			if (null != value) {
				try {
					return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
				}
				catch (FormatException e) { // int.Parse
					throw CEM.CreateInvalidConnectionOptionWithInner(keyName, e);
				}
				catch (OverflowException e) { // int.Parse
					throw CEM.CreateInvalidConnectionOptionWithInner(keyName, e);
				}
			}
			return defaultValue;
		}

		/// <summary>
		/// The base class treats only the canonical password as a security option, which also
		/// covers "pwd", since lookup has already mapped it.
		/// </summary>
		protected virtual bool IsSecurityOption(string keyName) {
			// override with other provider security options
            if (keyName == KeyName.Password) {
                return true;
            }
			return false;
		}

		/// <summary>
		/// The base class returns no set; DemandPermission expects an override that returns one.
		/// </summary>
		protected internal virtual PermissionSet CreatePermissionSet() {
			return null;
		}

		/// <summary>
		/// Builds the permission set on the first call and demands it on every call.
		/// </summary>
		internal void DemandPermission() {
			if (null == m_permissionSet) {
				m_permissionSet = CreatePermissionSet();
			}
            m_permissionSet.Demand();
		}

		internal bool ConnectionReset {
			get { return m_connectionReset; }
		}

		internal int ConnectionRetryCount {
			get { return m_connectionRetryCount; }
		}

		internal int ConnectionRetryDelay {
			get { return m_connectionRetryDelay; }
		}

		internal int ConnectionTimeout {
			get { return m_connectionTimeout; }
		}

		internal int EnableTrace {
			get { return m_enableTrace; }
		}

        internal virtual bool Enlist {
            get { return m_enlist; }
        }

		internal string HostNameInCertificate {
			get { return m_hostNameInCertificate; }
		}

        /// <summary>
        /// The base class reports no integrated security; derived classes may override this.
        /// </summary>
        internal virtual bool IntegratedSecurity {
            get {
                return false;
            }
        }

		internal string LicensePath {
			get { return m_licensePath; }
		}

		internal int LoadBalanceTimeout {
			get { return m_loadBalanceTimeout; }
		}

		internal int MaxPoolSize {
			get { return m_maxPoolSize; }
		}

		internal int MinPoolSize {
			get { return m_minPoolSize; }
		}

		internal CommonParameterMode ParameterMode {
			get { return m_parameterMode; }
		}

		internal string Password {
			get { return m_password; }
		}

		internal bool PersistSecurityInfo {
			get { return m_persistSecurityInfo; }
		}

		internal bool Pooling {
			get { return m_pooling; }
		}

		internal bool ReauthenticationEnabled {
			get { return m_reauthenticationEnabled; }
		}

		internal int SchemaCollectionTimeout {
			get { return m_schemaCollectionTimeout; }
		}

		internal bool ShowVSCollections {
			get { return m_showVSCollections; }
		}

		internal bool TCPNoDelay {
			get { return m_tcpNoDelay; }
		}

		internal bool ThrottleCollectionsData {
			get { return m_throttleCollectionsData; }
		}

		internal string TraceFile {
			get { return m_traceFile; }
		}

		internal string UserID {
			get { return m_userID; }
		}

		internal bool ValidateServerCertificate {
			get { return m_validateServerCertificate; }
		}

		/// <summary>
		/// Upper-cases the first character and the character after each space, so "authentication
		/// method" becomes "Authentication Method". Within this class it is used only to name an
		/// option in an error message.
		/// </summary>
		private string MakeMixedCase(string value) {
			char[] array = value.ToCharArray();
			array[0] = char.ToUpper(array[0]);
			for (int i=1; i<array.Length; ++i) {
				if (' ' == array[i]) { 
					++i;
					array[i] = char.ToUpper(array[i]);
				}
			}
			return new string(array);
		}
	}
}
