/*
 * Turns a parsed connection string into typed, validated settings. A static table maps every
 * accepted spelling, either a canonical keyword or an alias such as "pwd" or "maxpoolsize", to one
 * canonical keyword, and GetCanonicalKey reads it. The per-instance table behind the indexer holds
 * the raw string values, keyed by canonical keyword. LoadSettings reads each option through
 * GetStringOrDefault, GetBoolOrDefault, GetIntOrDefault or one of the static Parse methods,
 * falling back to the DefaultValues constants, and then enforces cross-option rules and ranges.
 * The typed properties only return what LoadSettings stored, so they hold null, 0 or false until
 * it has run.
 */
using System;
using System.Collections;
using System.Globalization;

namespace Database.Common
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
	internal abstract partial class ConnectionStringOptions
	{
		internal const String OptionsRevision = "$Revision:   1.46.1.3  $";

		private String m_accountingInfo;
		private String m_applicationName;
		private CommonBulkLoadProtocol m_bulkLoadProtocol;
		private String m_clientHostName;
		private String m_clientUser;
		private Int32 m_commonWorkArounds;
		private CommonConnectionPoolBehavior m_connectionPoolBehavior;
		private Boolean m_connectionReset;
		private Int32 m_connectionRetryCount;
		private Int32 m_connectionRetryDelay;
		private Int32 m_connectionTimeout;
		private String m_defaultSchemaRestriction;
		private Int32 m_enableTrace;
		private Boolean m_enableXA;
		private Boolean m_enlist;
		private String m_hostNameInCertificate;
		private Int32 m_initialCommandTimeout;
		private String m_licensePath;
		private Int32 m_loadBalanceTimeout;
		private Int32 m_maxPoolSize;
		private CommonMaxPoolSizeBehavior m_maxPoolSizeBehavior;
		private Int32 m_maxStatementCacheSize;
		private Int32 m_minPoolSize;
		private CommonSslMode m_parameterMode;
		private String m_password;
		private Boolean m_persistSecurityInfo;
		/// <summary>
		/// Protected rather than private so subclasses can read or change it; the Pooling setter
		/// also writes it after LoadSettings has run.
		/// </summary>
		protected Boolean PoolingEnabled;
		private String m_programId;
		protected Boolean ReauthenticationEnabled;
		private CommonStatementCacheMode m_statementCacheMode;
		private Int32 m_schemaCollectionTimeout;
		/// <summary>
		/// Flag value that LoadSettings parsed from "schema options"; HasSchemaOption tests bits
		/// against it.
		/// </summary>
		protected CommonSchemaOptions ParsedSchemaOptions;
		private Boolean m_showVSCollections;
		private Int32 m_socketReceiveBufferSize;
		private Int32 m_socketSendBufferSize;
		private Boolean m_synchronizeConnection;
		private Boolean m_tcpNoDelay;
		private String m_traceFile;
		private Int32 m_transactionTimeout;
		private Boolean m_useCurrentSchema;
		private String m_userID;
		private Boolean m_validateServerCertificate;
		private String m_connectionString;
		private String m_connectionStringWithPassword;

		/// <summary>
		/// Raw option values for this instance, keyed by canonical keyword. The indexer reads and
		/// writes this table and LoadSettings only reads it, so it must be filled before
		/// LoadSettings runs.
		/// </summary>
		private Hashtable m_Hashtable;

		/// <summary>
		/// Created on the first Demand call and reused after that.
		/// </summary>
		private System.Security.PermissionSet m_Permissions = null;

		/// <summary>
		/// Shared map from each accepted spelling to its canonical keyword, filled once by the
		/// static constructor. Canonical keywords map to themselves, so a single lookup yields the
		/// canonical form for keywords and aliases alike.
		/// </summary>
		static private Hashtable _Hashtable;
		/// <summary>
		/// Static, so it changes indexer behaviour for every instance. While false, setting a
		/// keyword that is already present replaces its value; while true, the first value is kept.
		/// The one exception is "authentication method", which throws on a repeat either way.
		/// </summary>
		static protected bool AllowUpdates = false;

        /// <summary>
        /// Default text for "schema options". ParseSchemaOptions reads "0" as an empty flag set,
        /// and a subclass may replace this text before LoadSettings runs.
        /// </summary>
        static protected string DefaultSchemaOptionsText = "0";

        /// <summary>
        /// Set false by the parameterless constructor and exposed through IsInitialized;
        /// InitializationException exposes m_InitException next to it.
        /// </summary>
        private Boolean m_Init;
        private System.Exception m_InitException;

        /// <summary>
        /// Runs once, before the type is first used. Hashtable.Add throws on a repeated key, so
        /// every spelling below must be unique across keywords and aliases. Each alias points
        /// straight at a canonical keyword, never at another alias.
        /// </summary>
        static ConnectionStringOptions()
        {
            _Hashtable = new Hashtable();
            AddKeyword("accounting info");
            AddKeyword("application name");
            AddKeyword("bulk load protocol");
            AddKeyword("client host name");
            AddKeyword("client user");
            AddKeyword("common work arounds");
            AddKeyword("connection pool behavior");
            AddKeyword("connection reset");
            AddKeyword("connection retry count");
            AddKeyword("connection retry delay");
            AddKeyword("connection timeout");
            AddKeyword("default schema restriction");
            AddKeyword("enable trace");
            AddKeyword("enable xa");
            AddKeyword("enlist");
            AddKeyword("host name in certificate");
            AddKeyword("initial command timeout");
            AddKeyword("license path");
            AddKeyword("load balance timeout");
            AddKeyword("max number of pools");
            AddKeyword("max statement cache size");
            AddKeyword("max pool size");
            AddKeyword("max pool size behavior");
            AddKeyword("min pool size");
            AddKeyword("parameter mode");
            AddKeyword("password");
            AddKeyword("persist security info");
            AddKeyword("pooling");
            AddKeyword("program id");
            AddKeyword("reauthentication enabled");
            AddKeyword("statement cache mode");
            AddKeyword("schema collection timeout");
            AddKeyword("schema options");
            AddKeyword("show vs collections");
            AddKeyword("socket receive buffer size");
            AddKeyword("socket send buffer size");
            AddKeyword("synchronize connection");
            AddKeyword("tcp no delay");
            AddKeyword("throttle collections data");
            AddKeyword("trace file");
            AddKeyword("transaction timeout");
            AddKeyword("use current schema");
            AddKeyword("user id");
            AddKeyword("validate server certificate");

            // Synonyms that use different wording: for example "uid" resolves to "user id" and
            // "connection lifetime" resolves to "load balance timeout".
            AddAlias("connection lifetime", "load balance timeout");
            AddAlias("pwd", "password");
            AddAlias("uid", "user id");
            AddAlias("metadata options", "schema options");
            AddAlias("metadataoptions", "schema options");
            AddAlias("maximum statement cache size", "max statement cache size");
            AddAlias("maximumstatementcachesize", "max statement cache size");

            // Space-free forms of the keywords, so "maxpoolsize" resolves to "max pool size". The
            // default Hashtable comparer is case-sensitive, so "MaxPoolSize" finds nothing unless
            // the caller lowers it first.
            AddAlias("accountinginfo", "accounting info");
            AddAlias("applicationname", "application name");
            AddAlias("bulkloadprotocol", "bulk load protocol");
            AddAlias("clienthostname", "client host name");
            AddAlias("clientuser", "client user");
            AddAlias("commonworkarounds", "common work arounds");
            AddAlias("connectionpoolbehavior", "connection pool behavior");
            AddAlias("connectionreset", "connection reset");
            AddAlias("connectionretrycount", "connection retry count");
            AddAlias("connectionretrydelay", "connection retry delay");
            AddAlias("connectiontimeout", "connection timeout");
            AddAlias("defaultschemarestriction", "default schema restriction");
            AddAlias("hostnameincertificate", "host name in certificate");
            AddAlias("initialcommandtimeout", "initial command timeout");
            AddAlias("licensepath", "license path");
            AddAlias("loadbalancetimeout", "load balance timeout");
            AddAlias("maxpoolsize", "max pool size");
            AddAlias("maxpoolsizebehavior", "max pool size behavior");
            AddAlias("maxstatementcachesize", "max statement cache size");
            AddAlias("minpoolsize", "min pool size");
            AddAlias("parametermode", "parameter mode");
            AddAlias("persistsecurityinfo", "persist security info");
            AddAlias("programid", "program id");
            AddAlias("reauthenticationenabled", "reauthentication enabled");
            AddAlias("statementcachemode", "statement cache mode");
            AddAlias("schemacollectiontimeout", "schema collection timeout");
            AddAlias("schemaoptions", "schema options");
            AddAlias("showvscollections", "show vs collections");
            AddAlias("socketreceivebuffersize", "socket receive buffer size");
            AddAlias("socketsendbuffersize", "socket send buffer size");
            AddAlias("synchronizeconnection", "synchronize connection");
            AddAlias("tcpnodelay", "tcp no delay");
            AddAlias("throttlecollectionsdata", "throttle collections data");
            AddAlias("transactiontimeout", "transaction timeout");
            AddAlias("usecurrentschema", "use current schema");
            AddAlias("userid", "user id");
            AddAlias("validateservercertificate", "validate server certificate");
        }

        /// <summary>
        /// Maps a keyword to itself so it resolves in one lookup, just as an alias does. Subclasses
        /// can call it too; a keyword that is already registered makes Add throw ArgumentException.
        /// </summary>
        static protected void AddKeyword(String keyword)
        {
            _Hashtable.Add(keyword, keyword);
        }

        /// <summary>
        /// Registers synonym as another spelling of keyword. The target should already be
        /// canonical, because GetCanonicalKey performs only one lookup.
        /// </summary>
        static protected void AddAlias(String synonym, String keyword)
        {
            _Hashtable.Add(synonym, keyword);
        }

        [Obsolete("Use correct spelled ValidateParameterMode", false)]
        static internal CommonSslMode ParseParameterMode(String value)
        {
            // Forwards unchanged to ValidateParameterMode.
            return ValidateParameterMode(value);
        }

        /// <summary>
        /// Maps parameter-mode text to a CommonSslMode value after lower-casing it with the
        /// invariant culture, so "ANSI" (the default) and "ansi" both give Mode0. "bindbyname" and
        /// "nativebyname" give Mode2; "bindbyordinal" and "nativebyordinal" give Mode1. Any other
        /// text throws the unsupported-parameter-mode error.
        /// </summary>
        static internal CommonSslMode ValidateParameterMode(String value)
        {
            value = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);

            if (System.StringComparer.InvariantCulture.Equals(value, "ansi"))
                return CommonSslMode.Mode0;

            if (System.StringComparer.InvariantCulture.Equals(value, "bindbyname") ||
                System.StringComparer.InvariantCulture.Equals(value, "nativebyname"))
                return CommonSslMode.Mode2;

            if (System.StringComparer.InvariantCulture.Equals(value, "bindbyordinal") ||
                System.StringComparer.InvariantCulture.Equals(value, "nativebyordinal"))
                return CommonSslMode.Mode1;

            throw ExceptionFactory.CreateUnsupportedParameterMode();
        }

        /// <summary>
        /// The exact text "ExplicitOnly", which is the default, is returned without calling
        /// Enum.Parse. Other text is parsed case-insensitively, so "explicitonly" gives the same
        /// member, and Enum.Parse also accepts numeric text. An unknown name raises
        /// ArgumentException, which is rethrown as an invalid-option error naming the keyword.
        /// </summary>
        static internal CommonStatementCacheMode ParseStatementCacheMode(String value)
        {
            if (value == "ExplicitOnly")
                return CommonStatementCacheMode.ExplicitOnly;
            try
            {
                return (CommonStatementCacheMode)Enum.Parse(typeof(CommonStatementCacheMode), value, true);
            }
            catch (System.ArgumentException)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("statement cache mode");
            }
        }

        /// <summary>
        /// Uses the same shortcut and case-insensitive parse as ParseStatementCacheMode, then
        /// applies two remappings.
        /// </summary>
        static internal CommonConnectionPoolBehavior ParseConnectionPoolBehavior(String value)
        {
            if (value == "LeastRecentlyUsed")
                return CommonConnectionPoolBehavior.LeastRecentlyUsed;
            try
            {
                CommonConnectionPoolBehavior retval = (CommonConnectionPoolBehavior)
                    Enum.Parse(typeof(CommonConnectionPoolBehavior), value, true);
                // A result whose numeric value is 0, for example from the text "0", is replaced by
                // LeastRecentlyUsed.
                if (retval == 0)
                    retval = CommonConnectionPoolBehavior.LeastRecentlyUsed;
                // Lifo is folded into MostRecentlyUsed, so this method never returns Lifo.
                if (retval == CommonConnectionPoolBehavior.Lifo)
                    retval = CommonConnectionPoolBehavior.MostRecentlyUsed;
                return retval;
            }
            catch (System.ArgumentException)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("connection pool behavior");
            }
        }

        /// <summary>
        /// Same pattern: the exact text "HardCap" short-circuits, and any other text is parsed
        /// ignoring case.
        /// </summary>
        static internal CommonMaxPoolSizeBehavior ParseMaxPoolSizeBehavior(String value)
        {
            if (value == "HardCap")
                return CommonMaxPoolSizeBehavior.HardCap;
            try
            {
                return (CommonMaxPoolSizeBehavior)Enum.Parse(typeof(CommonMaxPoolSizeBehavior), value, true);
            }
            catch (System.ArgumentException)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("max pool size behavior");
            }
        }

        /// <summary>
        /// Same pattern, with "Auto" as the shortcut.
        /// </summary>
        static internal CommonBulkLoadProtocol ParseBulkLoadProtocol(String value)
        {
            if (value == "Auto")
                return CommonBulkLoadProtocol.Auto;
            try
            {
                return (CommonBulkLoadProtocol)Enum.Parse(typeof(CommonBulkLoadProtocol), value, true);
            }
            catch (System.ArgumentException)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("bulk load protocol");
            }
        }

        /// <summary>
        /// Tries three forms in order. A decimal integer such as "12" is cast straight to the flags
        /// type. Text starting with lower-case "0x" is read as hex, so "0x1F" becomes 31. Anything
        /// else goes to Enum.Parse, which also accepts comma-separated member names. Numbers are
        /// cast without checking them against the defined flags.
        /// </summary>
        static internal CommonSchemaOptions ParseSchemaOptions(String value)
        {
            Int32 retval;
            if (Int32.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out retval))
            {
                return (CommonSchemaOptions)retval;
            }
            else if (value.StartsWith("0x"))
            {
                String newValue = value.Substring(2);
                // If the hex digits don't parse, as with "0xZZ", control falls through to
                // Enum.Parse, which rejects the text with the invalid-option error.
                if (Int32.TryParse(newValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out retval))
                {
                    return (CommonSchemaOptions)retval;
                }
            }
            try
            {
                return (CommonSchemaOptions)Enum.Parse(typeof(CommonSchemaOptions), value, true);
            }
            catch (System.ArgumentException)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("schema options");
            }
        }

        internal Boolean IsInitialized
        {
            get { return m_Init; }
        }

        internal System.Exception InitializationException
        {
            get { return m_InitException; }
        }

        /// <summary>
        /// Loads nothing; IsInitialized reports false.
        /// </summary>
        internal ConnectionStringOptions()
        {
            m_Init = false;
        }

        internal ConnectionStringOptions(String connectionString)
        {
            // SetConnection runs inside the base constructor, before any derived constructor body
            // has run.
            this.SetConnection(connectionString);
        }

        /// <summary>
        /// Precondition: the instance table is filled. Virtual so subclasses can extend it. The
        /// exclusivity checks look only at raw presence (a non-null value), so setting both keys
        /// throws even when one value is "false" or empty.
        /// </summary>
        virtual protected void LoadSettings()
        {
            // "throttle collections data" is read here only to detect this conflict; its value is
            // not stored.
            object tcd = this["throttle collections data"];
            object so = this["schema options"];
            if (so != null && tcd != null)
                throw ExceptionFactory.CreateSupersededOptionsConflict("throttle collections data", "schema options");
            object ucs = this["use current schema"];
            object dsr = this["default schema restriction"];
            if (ucs != null && dsr != null)
                throw ExceptionFactory.CreateMutuallyExclusiveOptions("use current schema", "default schema restriction");

            // Each option is read with its default. A value that fails to parse throws here,
            // before any of the range checks below run.
            m_accountingInfo = GetStringOrDefault("accounting info", DefaultValues.DefaultAccountingInfo);
            m_applicationName = GetStringOrDefault("application name", DefaultValues.DefaultApplicationName);
            m_bulkLoadProtocol = ParseBulkLoadProtocol(GetStringOrDefault("bulk load protocol", DefaultValues.DefaultBulkLoadProtocol));
            m_clientHostName = GetStringOrDefault("client host name", DefaultValues.DefaultClientHostName);
            m_clientUser = GetStringOrDefault("client user", DefaultValues.DefaultClientUser);
            m_commonWorkArounds = GetIntOrDefault("common work arounds", DefaultValues.DefaultCommonWorkArounds);
            m_connectionPoolBehavior = ParseConnectionPoolBehavior(GetStringOrDefault("connection pool behavior", DefaultValues.DefaultConnectionPoolBehavior));
            m_connectionReset = GetBoolOrDefault("connection reset", DefaultValues.DefaultConnectionReset);
            m_connectionRetryCount = GetIntOrDefault("connection retry count", DefaultValues.DefaultConnectionRetryCount);
            m_connectionRetryDelay = GetIntOrDefault("connection retry delay", DefaultValues.DefaultConnectionRetryDelay);
            m_connectionTimeout = GetIntOrDefault("connection timeout", DefaultValues.DefaultConnectionTimeout);
            m_defaultSchemaRestriction = GetStringOrDefault("default schema restriction", DefaultValues.DefaultSchemaRestriction);
            m_enableTrace = GetIntOrDefault("enable trace", DefaultValues.DefaultEnableTrace);
            m_enableXA = GetBoolOrDefault("enable xa", DefaultValues.DefaultEnableXa);
            m_enlist = GetBoolOrDefault("enlist", DefaultValues.DefaultEnlist);
            m_hostNameInCertificate = GetStringOrDefault("host name in certificate", DefaultValues.DefaultHostNameInCertificate);
            m_initialCommandTimeout = GetIntOrDefault("initial command timeout", DefaultValues.DefaultInitialCommandTimeout);
            m_licensePath = GetStringOrDefault("license path", DefaultValues.DefaultLicensePath);
            m_loadBalanceTimeout = GetIntOrDefault("load balance timeout", DefaultValues.DefaultLoadBalanceTimeout);
            m_maxPoolSize = GetIntOrDefault("max pool size", DefaultValues.DefaultMaxPoolSize);
            m_maxPoolSizeBehavior = ParseMaxPoolSizeBehavior(GetStringOrDefault("max pool size behavior", DefaultValues.DefaultMaxPoolSizeBehavior));
            m_maxStatementCacheSize = GetIntOrDefault("max statement cache size", DefaultValues.DefaultMaxStatementCacheSize);
            m_minPoolSize = GetIntOrDefault("min pool size", DefaultValues.DefaultMinPoolSize);
            m_parameterMode = ValidateParameterMode(GetStringOrDefault("parameter mode", DefaultValues.DefaultParameterMode));
            m_password = GetStringOrDefault("password", DefaultValues.DefaultPassword);
            m_persistSecurityInfo = GetBoolOrDefault("persist security info", DefaultValues.DefaultPersistSecurityInfo);
            PoolingEnabled = GetBoolOrDefault("pooling", DefaultValues.DefaultPooling);
            m_programId = GetStringOrDefault("program id", DefaultValues.DefaultProgramId);
            ReauthenticationEnabled = GetBoolOrDefault("reauthentication enabled", DefaultValues.DefaultReauthenticationEnabled);
            m_statementCacheMode = ParseStatementCacheMode(GetStringOrDefault("statement cache mode", DefaultValues.DefaultStatementCacheMode));
            m_schemaCollectionTimeout = GetIntOrDefault("schema collection timeout", DefaultValues.DefaultSchemaCollectionTimeout);
            // Uses DefaultSchemaOptionsText rather than a DefaultValues constant, so a subclass
            // change to that static text applies here.
            ParsedSchemaOptions = ParseSchemaOptions(GetStringOrDefault("schema options", DefaultSchemaOptionsText));
            m_showVSCollections = GetBoolOrDefault("show vs collections", DefaultValues.DefaultShowVsCollections);
            m_socketReceiveBufferSize = GetIntOrDefault("socket receive buffer size", DefaultValues.DefaultSocketReceiveBufferSize);
            m_socketSendBufferSize = GetIntOrDefault("socket send buffer size", DefaultValues.DefaultSocketSendBufferSize);
            m_synchronizeConnection = GetBoolOrDefault("synchronize connection", DefaultValues.DefaultSynchronizeConnection);
            m_tcpNoDelay = GetBoolOrDefault("tcp no delay", DefaultValues.DefaultTcpNoDelay);
            m_traceFile = GetStringOrDefault("trace file", DefaultValues.DefaultTraceFile);
            m_transactionTimeout = GetIntOrDefault("transaction timeout", DefaultValues.DefaultTransactionTimeout);
            m_useCurrentSchema = GetBoolOrDefault("use current schema", DefaultValues.DefaultUseCurrentSchema);
            m_userID = GetStringOrDefault("user id", DefaultValues.DefaultUserId);
            m_validateServerCertificate = GetBoolOrDefault("validate server certificate", DefaultValues.DefaultValidateServerCertificate);

            // These range checks run only after every option has been parsed. Zero is allowed for
            // each timeout and count checked here; only max pool size must be at least 1.
            if (m_commonWorkArounds < 0)
                throw ExceptionFactory.CreateInvalidConnectionOption("common work arounds");
            if (m_connectionTimeout < 0)
                throw ExceptionFactory.CreateInvalidConnectionOption("connection timeout");
            if (m_initialCommandTimeout < 0)
                throw ExceptionFactory.CreateInvalidConnectionOption("initial command timeout");
            if (m_schemaCollectionTimeout < 0)
                throw ExceptionFactory.CreateInvalidConnectionOption("schema collection timeout");
            // Bounded by LimitValues.MaxPortValue: values from 0 to 65535 are accepted, and 65536
            // throws.
            if (m_loadBalanceTimeout < 0 || m_loadBalanceTimeout > LimitValues.MaxPortValue)
                throw ExceptionFactory.CreateInvalidConnectionOption("load balance timeout");
            if (m_maxPoolSize < 1)
                throw ExceptionFactory.CreateInvalidConnectionOption("max pool size");
            if (m_maxStatementCacheSize < 0)
                throw ExceptionFactory.CreateInvalidConnectionOption("max statement cache size");
            if (m_minPoolSize < 0)
                throw ExceptionFactory.CreateInvalidConnectionOption("min pool size");
            // Cross-check after the single-value bounds: min 10 with max 5 throws the min/max
            // error even though each value is valid on its own.
            if (this.m_maxPoolSize < this.m_minPoolSize)
                throw ExceptionFactory.CreateInvalidMinMaxPoolSize();
            if (m_connectionRetryCount < 0)
                throw ExceptionFactory.CreateInvalidConnectionOption("connection retry count");
            // -1 is allowed for both buffer sizes; -2 and below throw.
            if (m_socketReceiveBufferSize < -1)
                throw ExceptionFactory.CreateInvalidConnectionOption("socket receive buffer size");
            if (m_socketSendBufferSize < -1)
                throw ExceptionFactory.CreateInvalidConnectionOption("socket send buffer size");
            if (m_transactionTimeout < -1)
                throw ExceptionFactory.CreateInvalidConnectionOption("transaction timeout");
            // -1, the default, means inherit: with a connection timeout of 15 and no transaction
            // timeout given, TransactionTimeout becomes 15.
            if (m_transactionTimeout == -1)
                m_transactionTimeout = this.m_connectionTimeout;
        }

        internal String GetConnectionString(Boolean includePassword)
        {
            // Chooses between the two stored forms of the connection string, with and without the
            // password.
            return includePassword ? m_connectionStringWithPassword : m_connectionString;
        }

        /// <summary>
        /// IndexerName gives the indexer the CLR name "Item". Keys are canonical keywords. A
        /// missing key returns null, which the Get...OrDefault helpers treat as not set.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Item")]
        internal String this[String keyword]
        {
            get
            {
                return (String)m_Hashtable[keyword];
            }
            set
            {
                // The first value for a keyword is added. A repeat of "authentication method"
                // always throws, with the keyword title-cased by ParameterKeywordString. Any other
                // repeat replaces the old value only while AllowUpdates is false; otherwise it is
                // ignored.
                if (m_Hashtable[keyword] == null)
                    m_Hashtable.Add(keyword, value);
                else if (keyword == "authentication method")
                {
                    throw ExceptionFactory.CreateCannotSpecifyOptionAgain(this.ParameterKeywordString(keyword));
                }
                else if (!ConnectionStringOptions.AllowUpdates)  // Just overwrite whatever the previous setting was
                {
                    // Remove comes first because Hashtable.Add throws on a key that already
                    // exists.
                    m_Hashtable.Remove(keyword);  // Clear previous
                    m_Hashtable.Add(keyword, value);
                }
            }
        }

        /// <summary>
        /// Null from the indexer means not set. An empty string that was set explicitly is returned
        /// as is and is not replaced by the default.
        /// </summary>
        internal String GetStringOrDefault(String keyword, String defaultValue)
        {
            String ltmp = this[keyword];
            return ltmp != null ? ltmp : defaultValue;
        }

        /// <summary>
        /// Only "true", "yes", "false" and "no" are accepted, ignoring case. So "YES" gives true,
        /// while "1" or "on" throws the invalid-option error for keyword.
        /// </summary>
        internal Boolean GetBoolOrDefault(String keyword, Boolean defaultValue)
        {
            String value = this[keyword];
            if (value == null)
                return defaultValue;
            else
            {
                StringComparer comparer = StringComparer.InvariantCultureIgnoreCase;
                if (comparer.Equals(value, "true") || comparer.Equals(value, "yes"))
                    return true;
                if (comparer.Equals(value, "false") || comparer.Equals(value, "no"))
                    return false;

                throw ExceptionFactory.CreateInvalidConnectionOption(keyword);
            }
        }

        /// <summary>
        /// Parses with the invariant culture and NumberStyles.Integer, so surrounding spaces and a
        /// sign are allowed ("-1" gives -1). "15.5" and "2147483648" fail. Both FormatException and
        /// OverflowException are rethrown as invalid-option errors that carry the original as the
        /// inner exception.
        /// </summary>
        internal Int32 GetIntOrDefault(String keyword, Int32 defaultValue)
        {
            String value = this[keyword];
            if (value == null)
                return defaultValue;
            try
            {
                return Int32.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
            catch (System.FormatException e)
            {
                throw ExceptionFactory.CreateInvalidConnectionOptionWithInner(keyword, e);
            }
            catch (System.OverflowException e)
            {
                throw ExceptionFactory.CreateInvalidConnectionOptionWithInner(keyword, e);
            }
        }

        /// <summary>
        /// In this class only "password" counts as secret. The comparison is exact and
        /// case-sensitive, so an alias such as "pwd" returns false unless it is resolved to its
        /// canonical key first.
        /// </summary>
        virtual protected Boolean IsSecretKey(String keyword)
        {
            if (keyword == "password")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This class masks no keyword; the method is virtual so subclasses can say otherwise.
        /// </summary>
        virtual protected Boolean ShouldMask(String keyword)
        {
            return false;
        }

        /// <summary>
        /// Supplies the permission set that Demand checks; this class returns none, and subclasses
        /// override it.
        /// </summary>
        protected internal virtual System.Security.PermissionSet CreatePermissionSet()
        {
            return null;
        }

        /// <summary>
        /// Builds the permission set on the first call, caches it in m_Permissions, then demands
        /// it; later calls reuse the cached set.
        /// </summary>
        internal void Demand()
        {
            if(m_Permissions == null)
                m_Permissions = CreatePermissionSet();
            m_Permissions.Demand();
        }

        /// <summary>
        /// Maps any registered spelling to its canonical keyword, for example "pwd" to "password".
        /// Null, empty or unregistered text gives null.
        /// </summary>
        protected String GetCanonicalKey(String keyword)
        {
            if (string.IsNullOrEmpty(keyword))
                return null;

            return (String)_Hashtable[keyword];
        }

        internal String AccountingInfo
        {
            get { return this.m_accountingInfo; }
        }

        internal String ApplicationName
        {
            get { return this.m_applicationName; }
        }

        internal CommonBulkLoadProtocol BulkLoadProtocol
        {
            get { return this.m_bulkLoadProtocol; }
        }

        internal String ClientHostName
        {
            get { return this.m_clientHostName; }
        }

        internal String ClientUser
        {
            get { return this.m_clientUser; }
        }

        internal Int32 CommonWorkArounds
        {
            get { return this.m_commonWorkArounds; }
        }

        internal CommonConnectionPoolBehavior ConnectionPoolBehavior
        {
            get { return this.m_connectionPoolBehavior; }
        }

        internal Boolean ConnectionReset
        {
            get { return this.m_connectionReset; }
        }

        internal Int32 ConnectionRetryCount
        {
            get { return this.m_connectionRetryCount; }
        }

        internal Int32 ConnectionRetryDelay
        {
            get { return this.m_connectionRetryDelay; }
        }

        internal Int32 ConnectionTimeout
        {
            get { return this.m_connectionTimeout; }
        }

        internal String DefaultSchemaRestriction
        {
            get { return this.m_defaultSchemaRestriction; }
        }

        internal Int32 EnableTrace
        {
            get { return this.m_enableTrace; }
        }

        internal virtual Boolean EnableXA
        {
            get { return this.m_enableXA; }
        }

        internal virtual Boolean Enlist
        {
            get { return this.m_enlist; }
        }

        internal String HostNameInCertificate
        {
            get { return this.m_hostNameInCertificate; }
        }

        internal Int32 InitialCommandTimeout
        {
            get { return this.m_initialCommandTimeout; }
        }

        internal virtual Boolean SupportsExtendedFeatures
        {
            get { return false; }
        }

        internal String LicensePath
        {
            get { return this.m_licensePath; }
        }

        internal Int32 LoadBalanceTimeout
        {
            get { return this.m_loadBalanceTimeout; }
        }

        internal Int32 MaxPoolSize
        {
            get { return this.m_maxPoolSize; }
        }

        internal CommonMaxPoolSizeBehavior MaxPoolSizeBehavior
        {
            get { return this.m_maxPoolSizeBehavior; }
        }

        internal Int32 MaxStatementCacheSize
        {
            get { return this.m_maxStatementCacheSize; }
        }

        internal Int32 MinPoolSize
        {
            get { return this.m_minPoolSize; }
        }

        internal CommonSslMode ParameterMode
        {
            get { return this.m_parameterMode; }
        }

        internal String Password
        {
            get { return this.m_password; }
        }

        internal Boolean PersistSecurityInfo
        {
            get { return this.m_persistSecurityInfo; }
        }

        /// <summary>
        /// The only option property with a setter; it overwrites the value LoadSettings read from
        /// "pooling".
        /// </summary>
        internal Boolean Pooling
        {
            get { return this.PoolingEnabled; }
            set { this.PoolingEnabled = value; }
        }

        internal String ProgramId
        {
            get { return this.m_programId; }
        }

        internal CommonStatementCacheMode StatementCacheMode
        {
            get { return this.m_statementCacheMode; }
        }

        internal Int32 SchemaCollectionTimeout
        {
            get { return this.m_schemaCollectionTimeout; }
        }

        internal CommonSchemaOptions SchemaOptions
        {
            get { return this.ParsedSchemaOptions; }
        }

        /// <summary>
        /// True only when every bit of option is set. With parsed flags 5, option 4 gives 4 &amp; 5
        /// = 4, which is true; option 6 gives 6 &amp; 5 = 4, which is false. Option 0 is always
        /// true.
        /// </summary>
        internal Boolean HasSchemaOption(CommonSchemaOptions option)
        {
            return option == (option & this.ParsedSchemaOptions);
        }

        internal Int32 SocketReceiveBufferSize
        {
            get { return this.m_socketReceiveBufferSize; }
        }

        internal Int32 SocketSendBufferSize
        {
            get { return this.m_socketSendBufferSize; }
        }

        internal String TraceFile
        {
            get { return this.m_traceFile; }
        }

        internal Int32 TransactionTimeout
        {
            get { return this.m_transactionTimeout; }
        }

        internal String UserId
        {
            get { return this.m_userID; }
        }

        /// <summary>
        /// Title-cases a keyword for error messages by upper-casing the first character and each
        /// character that follows a space, so "authentication method" becomes "Authentication
        /// Method".
        /// </summary>
        private String ParameterKeywordString(String keyword)
        {
            //Capitilize the first letter of every word
            Char[] keyChars = keyword.ToCharArray();
            keyChars[0] = Char.ToUpper(keyChars[0]);

            for (int i = 1; i < keyChars.Length; i++)
            {
                if (keyChars[i] == ' ')
                {
                    // Steps onto the character after the space so that character gets capitalized;
                    // the loop's own increment then moves past it.
                    i++; // skip over the space
                    keyChars[i] = Char.ToUpper(keyChars[i]);
                }
            }

            return new string(keyChars);
        }

		/// <summary>
		/// Canonical keyword strings, identical to those registered in the static constructor; the
		/// private constructor blocks instantiation.
		/// </summary>
		internal sealed class KeywordNames
		{
			internal const String AccountingInfoKey = "accounting info";
			internal const String ApplicationNameKey = "application name";
			internal const String BulkLoadProtocolKey = "bulk load protocol";
			internal const String ClientHostNameKey = "client host name";
			internal const String ClientUserKey = "client user";
			internal const String CommonWorkAroundsKey = "common work arounds";
			internal const String ConnectionPoolBehaviorKey = "connection pool behavior";
			internal const String ConnectionResetKey = "connection reset";
			internal const String ConnectionRetryCountKey = "connection retry count";
			internal const String ConnectionRetryDelayKey = "connection retry delay";
			internal const String ConnectionTimeoutKey = "connection timeout";
			internal const String DefaultSchemaRestrictionKey = "default schema restriction";
			internal const String EnableTraceKey = "enable trace";
			internal const String EnableXaKey = "enable xa";
			internal const String EnlistKey = "enlist";
			internal const String HostNameInCertificateKey = "host name in certificate";
			internal const String InitialCommandTimeoutKey = "initial command timeout";
			internal const String LicensePathKey = "license path";
			internal const String LoadBalanceTimeoutKey = "load balance timeout";
			internal const String MaxNumberOfPoolsKey = "max number of pools";
			internal const String MaxPoolSizeKey = "max pool size";
			internal const String MaxPoolSizeBehaviorKey = "max pool size behavior";
			internal const String MaxStatementCacheSizeKey = "max statement cache size";
			internal const String MinPoolSizeKey = "min pool size";
			internal const String ParameterModeKey = "parameter mode";
			internal const String PasswordKey = "password";
			internal const String PersistSecurityInfoKey = "persist security info";
			internal const String PoolingKey = "pooling";
			internal const String ProgramIdKey = "program id";
			internal const String ReauthenticationEnabledKey = "reauthentication enabled";
			internal const String StatementCacheModeKey = "statement cache mode";
			internal const String SchemaCollectionTimeoutKey = "schema collection timeout";
			internal const String SchemaOptionsKey = "schema options";
			internal const String ShowVsCollectionsKey = "show vs collections";
			internal const String SocketReceiveBufferSizeKey = "socket receive buffer size";
			internal const String SocketSendBufferSizeKey = "socket send buffer size";
			internal const String SynchronizeConnectionKey = "synchronize connection";
			internal const String TcpNoDelayKey = "tcp no delay";
			internal const String ThrottleCollectionsDataKey = "throttle collections data";
			internal const String TraceFileKey = "trace file";
			internal const String TransactionTimeoutKey = "transaction timeout";
			internal const String UseCurrentSchemaKey = "use current schema";
			internal const String UserIdKey = "user id";
			internal const String ValidateServerCertificateKey = "validate server certificate";

			private KeywordNames()
			{
			}
		}

		/// <summary>
		/// Fallbacks that LoadSettings uses when a keyword is absent. Text defaults for enum
		/// options must be names that the matching Parse method accepts.
		/// </summary>
		internal sealed class DefaultValues
		{
			internal const String DefaultAccountingInfo = "";
			internal const String DefaultApplicationName = "";
			internal const String DefaultBulkLoadProtocol = "Auto";
			internal const String DefaultClientHostName = "";
			internal const String DefaultClientUser = "";
			internal const int DefaultCommonWorkArounds = 0;
			internal const String DefaultConnectionPoolBehavior = "LeastRecentlyUsed";
			internal const bool DefaultConnectionReset = false;
			internal const int DefaultConnectionRetryCount = 0;
			internal const int DefaultConnectionRetryDelay = 3;
			internal const int DefaultConnectionTimeout = 15;
			internal const String DefaultSchemaRestriction = "";
			internal const int DefaultEnableTrace = 0;
			internal const bool DefaultEnableXa = true;
			internal const bool DefaultEnlist = false;
			internal const String DefaultHostNameInCertificate = "";
			internal const int DefaultInitialCommandTimeout = 30;
			internal const String DefaultLicensePath = "";
			internal const int DefaultLoadBalanceTimeout = 0;
			internal const int DefaultMaxPoolSize = 100;
			internal const String DefaultMaxPoolSizeBehavior = "HardCap";
			internal const int DefaultMaxStatementCacheSize = 10;
			internal const int DefaultMinPoolSize = 0;
			internal const String DefaultParameterMode = "ANSI";
			internal const String DefaultPassword = "";
			internal const bool DefaultPersistSecurityInfo = false;
			internal const bool DefaultPooling = true;
			internal const String DefaultProgramId = "";
			internal const bool DefaultReauthenticationEnabled = false;
			internal const String DefaultStatementCacheMode = "ExplicitOnly";
			internal const int DefaultSchemaCollectionTimeout = 120;
			internal const bool DefaultShowVsCollections = false;
			internal const int DefaultSocketReceiveBufferSize = 0;
			internal const int DefaultSocketSendBufferSize = 0;
			internal const bool DefaultSynchronizeConnection = false;
			internal const bool DefaultTcpNoDelay = true;
			internal const bool DefaultThrottleCollectionsData = true;
			internal const String DefaultTraceFile = "";
			/// <summary>
			/// -1 means take the connection timeout, as applied at the end of LoadSettings.
			/// </summary>
			internal const int DefaultTransactionTimeout = -1;
			internal const bool DefaultUseCurrentSchema = false;
			internal const String DefaultUserId = "";
			internal const bool DefaultValidateServerCertificate = true;

			private DefaultValues()
			{
			}
		}

		internal sealed class LimitValues
		{
			/// <summary>
			/// Upper bound that LoadSettings enforces for load balance timeout.
			/// </summary>
			internal const int MaxPortValue = 65535;

			public LimitValues()
			{
			}
		}

		internal sealed class ReservedHelper
		{
			public ReservedHelper()
			{
			}
		}
    }
}
