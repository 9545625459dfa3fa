/*
 * Parses a connection string of key/value pairs into a table of raw option values keyed by
 * canonical keyword, then turns those values into typed, range-checked settings that the getter
 * methods expose. A static registry maps each accepted keyword and synonym to its canonical name.
 * The shared keys live in one table that the static constructor fills, and other assemblies that
 * call the registration methods get their own table for their own keys. ParseConnectionString
 * walks the text pair by pair, rejects unknown or restricted keywords, stores non-empty values and
 * builds a copy of the text without sensitive pairs. ApplyOptionValues must run afterwards to fill
 * the typed fields with defaults, conflict checks and range checks; until it runs, the getters
 * return the fields' type defaults.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Net.Security;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Text;
using MiviTra.Common;
using Database.Common;


namespace MiviTra.Common
{
    [DefaultMember("Item")]
    abstract class ConnectionStringOptions
    {
        internal const string RevisionString = "$Revision:   1.49.2.0  $";

        internal sealed class UnusedOptions
        {
        }

        internal sealed class PortLimits
        {
            internal const int MaxPortNumber = 65535;
        }

        /// <summary>
        /// Option fallbacks kept as constants. The Parse methods near the end compare their input
        /// with the string constants here so that the default spelling skips Enum.Parse. The
        /// private constructor keeps the holder from being instantiated.
        /// </summary>
        internal sealed class DefaultValues
        {
            internal const string DefaultAccountingInfo = "";

            internal const string DefaultApplicationName = "";

            internal const string DefaultBulkLoadProtocol = "Auto";

            internal const string DefaultClientHostName = "";

            internal const string DefaultClientUser = "";

            internal const int DefaultCommonWorkArounds = 0;

            internal const string DefaultConnectionPoolBehavior = "LeastRecentlyUsed";

            internal const bool DefaultConnectionReset = false;

            internal const int DefaultConnectionRetryCount = 0;

            internal const int DefaultConnectionRetryDelay = 3;

            internal const int DefaultConnectionTimeout = 15;

            internal const string DefaultSchemaRestriction = "";

            internal const int DefaultEnableTrace = 0;

            internal const bool DefaultEnableXa = true;

            internal const bool DefaultEnlist = false;

            internal const string DefaultHostNameInCertificate = "";

            internal const int DefaultInitialCommandTimeout = 30;

            internal const string DefaultLicensePath = "";

            internal const int DefaultLoadBalanceTimeout = 0;

            internal const int DefaultMaxPoolSize = 100;

            internal const string DefaultMaxPoolSizeBehavior = "HardCap";

            internal const int DefaultMaxStatementCacheSize = 10;

            internal const int DefaultMinPoolSize = 0;

            internal const string DefaultParameterMode = "ANSI";

            internal const string DefaultPassword = "";

            internal const bool DefaultPersistSecurityInfo = false;

            internal const bool DefaultPooling = true;

            internal const string DefaultProgramId = "";

            internal const bool DefaultReauthenticationEnabled = false;

            internal const string DefaultStatementCacheMode = "ExplicitOnly";

            internal const int DefaultSchemaCollectionTimeout = 120;

            internal const bool DefaultShowVsCollections = false;

            internal const int DefaultSocketReceiveBufferSize = 0;

            internal const int DefaultSocketSendBufferSize = 0;

            internal const bool DefaultSynchronizeConnection = false;

            internal const bool DefaultTcpNoDelay = true;

            internal const bool DefaultUseCurrentSchema = true;

            internal const string DefaultTraceFile = "";

            /// <summary>
            /// A value of -1 is the sentinel that ApplyOptionValues replaces with the connection
            /// timeout.
            /// </summary>
            internal const int DefaultTransactionTimeout = -1;

            internal const bool DefaultValidateServerCertificate = false;

            internal const string DefaultUserId = "";

            internal const bool DefaultOverridesAllowed = true;

            private DefaultValues()
            {
            }
        }

        /// <summary>
        /// Canonical keyword spellings, all lowercase with single spaces between words. After a
        /// synonym is resolved, values are stored and read under these names, so every lookup in
        /// values must use one of them.
        /// </summary>
        internal sealed class KeywordNames
        {
            internal const string AccountingInfoKey = "accounting info";

            internal const string ApplicationNameKey = "application name";

            internal const string BulkLoadProtocolKey = "bulk load protocol";

            internal const string ClientHostNameKey = "client host name";

            internal const string ClientUserKey = "client user";

            internal const string CommonWorkAroundsKey = "common work arounds";

            internal const string ConnectionPoolBehaviorKey = "connection pool behavior";

            internal const string ConnectionResetKey = "connection reset";

            internal const string ConnectionRetryCountKey = "connection retry count";

            internal const string ConnectionRetryDelayKey = "connection retry delay";

            internal const string ConnectionTimeoutKey = "connection timeout";

            internal const string DefaultSchemaRestrictionKey = "default schema restriction";

            internal const string EnableTraceKey = "enable trace";

            internal const string EnableXaKey = "enable xa";

            internal const string EnlistKey = "enlist";

            internal const string HostNameInCertificateKey = "host name in certificate";

            internal const string InitialCommandTimeoutKey = "initial command timeout";

            internal const string LicensePathKey = "license path";

            internal const string LoadBalanceTimeoutKey = "load balance timeout";

            internal const string MaxNumberOfPoolsKey = "max number of pools";

            internal const string MaxPoolSizeKey = "max pool size";

            internal const string MaxPoolSizeBehaviorKey = "max pool size behavior";

            internal const string MaxStatementCacheSizeKey = "max statement cache size";

            internal const string MinPoolSizeKey = "min pool size";

            internal const string ParameterModeKey = "parameter mode";

            internal const string PasswordKey = "password";

            internal const string PersistSecurityInfoKey = "persist security info";

            internal const string PoolingKey = "pooling";

            internal const string ProgramIdKey = "program id";

            internal const string ReauthenticationEnabledKey = "reauthentication enabled";

            internal const string StatementCacheModeKey = "statement cache mode";

            internal const string SchemaCollectionTimeoutKey = "schema collection timeout";

            internal const string SchemaOptionsKey = "schema options";

            internal const string ShowVsCollectionsKey = "show vs collections";

            internal const string SocketReceiveBufferSizeKey = "socket receive buffer size";

            internal const string SocketSendBufferSizeKey = "socket send buffer size";

            internal const string SynchronizeConnectionKey = "synchronize connection";

            internal const string TcpNoDelayKey = "tcp no delay";

            internal const string ThrottleCollectionsDataKey = "throttle collections data";

            internal const string TraceFileKey = "trace file";

            internal const string TransactionTimeoutKey = "transaction timeout";

            internal const string UseCurrentSchemaKey = "use current schema";

            internal const string UserIdKey = "user id";

            internal const string ValidateServerCertificateKey = "validate server certificate";

            private KeywordNames()
            {
            }
        }

        /// <summary>
        /// Static field initializers run before this body, so keywordMap and providerKeywordMaps
        /// already exist when registration starts. Because this class is the caller, every name
        /// registered here lands in keywordMap. Each canonical keyword maps to itself, and each
        /// synonym maps to one canonical keyword. For example, 'pwd' resolves to 'password' and
        /// 'connection lifetime' resolves to 'load balance timeout'.
        /// </summary>
        static ConnectionStringOptions()
        {
            RegisterKeyword(KeywordNames.AccountingInfoKey);
            RegisterKeyword(KeywordNames.ApplicationNameKey);
            RegisterKeyword(KeywordNames.BulkLoadProtocolKey);
            RegisterKeyword(KeywordNames.ClientHostNameKey);
            RegisterKeyword(KeywordNames.ClientUserKey);
            RegisterKeyword(KeywordNames.CommonWorkAroundsKey);
            RegisterKeyword(KeywordNames.ConnectionPoolBehaviorKey);
            RegisterKeyword(KeywordNames.ConnectionResetKey);
            RegisterKeyword(KeywordNames.ConnectionRetryCountKey);
            RegisterKeyword(KeywordNames.ConnectionRetryDelayKey);
            RegisterKeyword(KeywordNames.ConnectionTimeoutKey);
            RegisterKeyword(KeywordNames.DefaultSchemaRestrictionKey);
            RegisterKeyword(KeywordNames.EnableTraceKey);
            RegisterKeyword(KeywordNames.EnableXaKey);
            RegisterKeyword(KeywordNames.EnlistKey);
            RegisterKeyword(KeywordNames.HostNameInCertificateKey);
            RegisterKeyword(KeywordNames.InitialCommandTimeoutKey);
            RegisterKeyword(KeywordNames.LicensePathKey);
            RegisterKeyword(KeywordNames.LoadBalanceTimeoutKey);
            RegisterKeyword(KeywordNames.MaxNumberOfPoolsKey);
            RegisterKeyword(KeywordNames.MaxStatementCacheSizeKey);
            RegisterKeyword(KeywordNames.MaxPoolSizeKey);
            RegisterKeyword(KeywordNames.MaxPoolSizeBehaviorKey);
            RegisterKeyword(KeywordNames.MinPoolSizeKey);
            RegisterKeyword(KeywordNames.ParameterModeKey);
            RegisterKeyword(KeywordNames.PasswordKey);
            RegisterKeyword(KeywordNames.PersistSecurityInfoKey);
            RegisterKeyword(KeywordNames.PoolingKey);
            RegisterKeyword(KeywordNames.ProgramIdKey);
            RegisterKeyword(KeywordNames.ReauthenticationEnabledKey);
            RegisterKeyword(KeywordNames.StatementCacheModeKey);
            RegisterKeyword(KeywordNames.SchemaCollectionTimeoutKey);
            RegisterKeyword(KeywordNames.SchemaOptionsKey);
            RegisterKeyword(KeywordNames.ShowVsCollectionsKey);
            RegisterKeyword(KeywordNames.SocketReceiveBufferSizeKey);
            RegisterKeyword(KeywordNames.SocketSendBufferSizeKey);
            RegisterKeyword(KeywordNames.SynchronizeConnectionKey);
            RegisterKeyword(KeywordNames.TcpNoDelayKey);
            RegisterKeyword(KeywordNames.ThrottleCollectionsDataKey);
            RegisterKeyword(KeywordNames.TraceFileKey);
            RegisterKeyword(KeywordNames.TransactionTimeoutKey);
            RegisterKeyword(KeywordNames.UseCurrentSchemaKey);
            RegisterKeyword(KeywordNames.UserIdKey);
            RegisterKeyword(KeywordNames.ValidateServerCertificateKey);
            // Synonyms share one table with the keywords, so a synonym must not reuse any
            // registered name.
            RegisterSynonym("connection lifetime", KeywordNames.LoadBalanceTimeoutKey);
            RegisterSynonym("pwd", KeywordNames.PasswordKey);
            RegisterSynonym("uid", KeywordNames.UserIdKey);
            // Several spellings may point at one keyword: both forms of 'metadata options' and
            // 'schemaoptions' all end up as 'schema options'.
            RegisterSynonym("metadata options", KeywordNames.SchemaOptionsKey);
            RegisterSynonym("metadataoptions", KeywordNames.SchemaOptionsKey);
            RegisterSynonym("maximum statement cache size", KeywordNames.MaxStatementCacheSizeKey);
            RegisterSynonym("maximumstatementcachesize", KeywordNames.MaxStatementCacheSizeKey);
            RegisterSynonym("accountinginfo", KeywordNames.AccountingInfoKey);
            RegisterSynonym("applicationname", KeywordNames.ApplicationNameKey);
            RegisterSynonym("bulkloadprotocol", KeywordNames.BulkLoadProtocolKey);
            RegisterSynonym("clienthostname", KeywordNames.ClientHostNameKey);
            RegisterSynonym("clientuser", KeywordNames.ClientUserKey);
            RegisterSynonym("commonworkarounds", KeywordNames.CommonWorkAroundsKey);
            RegisterSynonym("connectionpoolbehavior", KeywordNames.ConnectionPoolBehaviorKey);
            RegisterSynonym("connectionreset", KeywordNames.ConnectionResetKey);
            RegisterSynonym("connectionretrycount", KeywordNames.ConnectionRetryCountKey);
            RegisterSynonym("connectionretrydelay", KeywordNames.ConnectionRetryDelayKey);
            RegisterSynonym("connectiontimeout", KeywordNames.ConnectionTimeoutKey);
            RegisterSynonym("defaultschemarestriction", KeywordNames.DefaultSchemaRestrictionKey);
            RegisterSynonym("hostnameincertificate", KeywordNames.HostNameInCertificateKey);
            RegisterSynonym("initialcommandtimeout", KeywordNames.InitialCommandTimeoutKey);
            RegisterSynonym("licensepath", KeywordNames.LicensePathKey);
            RegisterSynonym("loadbalancetimeout", KeywordNames.LoadBalanceTimeoutKey);
            RegisterSynonym("maxpoolsize", KeywordNames.MaxPoolSizeKey);
            RegisterSynonym("maxpoolsizebehavior", KeywordNames.MaxPoolSizeBehaviorKey);
            RegisterSynonym("maxstatementcachesize", KeywordNames.MaxStatementCacheSizeKey);
            RegisterSynonym("minpoolsize", KeywordNames.MinPoolSizeKey);
            RegisterSynonym("parametermode", KeywordNames.ParameterModeKey);
            RegisterSynonym("persistsecurityinfo", KeywordNames.PersistSecurityInfoKey);
            RegisterSynonym("programid", KeywordNames.ProgramIdKey);
            RegisterSynonym("reauthenticationenabled", KeywordNames.ReauthenticationEnabledKey);
            RegisterSynonym("statementcachemode", KeywordNames.StatementCacheModeKey);
            RegisterSynonym("schemacollectiontimeout", KeywordNames.SchemaCollectionTimeoutKey);
            RegisterSynonym("schemaoptions", KeywordNames.SchemaOptionsKey);
            RegisterSynonym("showvscollections", KeywordNames.ShowVsCollectionsKey);
            RegisterSynonym("socketreceivebuffersize", KeywordNames.SocketReceiveBufferSizeKey);
            RegisterSynonym("socketsendbuffersize", KeywordNames.SocketSendBufferSizeKey);
            RegisterSynonym("synchronizeconnection", KeywordNames.SynchronizeConnectionKey);
            RegisterSynonym("tcpnodelay", KeywordNames.TcpNoDelayKey);
            RegisterSynonym("throttlecollectionsdata", KeywordNames.ThrottleCollectionsDataKey);
            RegisterSynonym("transactiontimeout", KeywordNames.TransactionTimeoutKey);
            RegisterSynonym("usecurrentschema", KeywordNames.UseCurrentSchemaKey);
            RegisterSynonym("userid", KeywordNames.UserIdKey);
            RegisterSynonym("validateservercertificate", KeywordNames.ValidateServerCertificateKey);
        }

        /// <summary>
        /// Leaves values null, so ParseConnectionString must run before GetValue, SetValue or
        /// ApplyOptionValues touch the table.
        /// </summary>
        internal ConnectionStringOptions()
        {
            isParsed = false;
        }

        /// <summary>
        /// Parsing runs inside the constructor. A parse failure is recorded and then propagates out
        /// of the constructor.
        /// </summary>
        internal ConnectionStringOptions(string connectionStringText)
        {
            ParseConnectionString(connectionStringText);
        }

        /// <summary>
        /// Each call rebuilds all parsed state: the raw text, a new values table and the sanitized
        /// copy. Reparsing therefore never mixes in pairs from an earlier string. The typed fields
        /// stay as they were until ApplyOptionValues runs again.
        /// </summary>
        internal virtual void ParseConnectionString(string connectionStringText)
        {
            try
            {
                // A null input is treated like an empty string, so connectionString is never null
                // after this point.
                if (connectionStringText == null)
                {
                    connectionStringText = "";
                }
                connectionString = connectionStringText;
                values = new Hashtable();
                // An empty string skips the parser, produces no values, gives an empty sanitized
                // text and still counts as parsed.
                if (connectionStringText.Length == 0)
                {
                    sanitizedConnectionString = "";
                }
                else
                {
                    CommonConnectionOptionsParser parser = new CommonConnectionOptionsParser(connectionString);
                    // The sanitized text only drops spans, so it never needs more room than the
                    // original length.
                    StringBuilder builder = new StringBuilder(connectionString.Length);
                    int position = 0;
                    while (position < connectionString.Length)
                    {
                        bool isSensitive = false;
                        // The parser reports how many characters the pair at position spans. That
                        // same span is either copied to the sanitized text or skipped, and
                        // position then advances by it.
                        int length = parser.ParseNextKeyValuePair(position);
                        string name;
                        // An empty key adds nothing to values, but its span is still copied to the
                        // sanitized text.
                        if ((name = parser.CurrentKey).Length != 0)
                        {
                            // Names are looked up in the keyword maps (the shared keys, then the
                            // provider's), so a synonym resolves to its canonical keyword here and
                            // values are always stored under the canonical name.
                            string keyword = (string)(keywordMap[name] ?? KeysOf(GetType().Assembly)[name]);
                            // An unknown name throws with the spelling the caller wrote, not a
                            // canonical keyword.
                            if (keyword == null)
                            {
                                throw ExceptionFactory.CreateKeywordNotSupported(name);
                            }
                            // A registered keyword can still be refused by a subclass through
                            // IsKeyRestricted, and the error reads the same as for an unknown
                            // name.
                            if (IsKeyRestricted(keyword))
                            {
                                throw ExceptionFactory.CreateKeywordNotSupported(name);
                            }
                            // The check uses the canonical name, so a pair written as 'pwd' is
                            // dropped from the sanitized text just like 'password'.
                            isSensitive = IsSensitiveKey(keyword);
                            string value;
                            // An empty value is not stored, so the option falls back to its
                            // default in ApplyOptionValues. For example, 'pooling=' behaves as if
                            // pooling were absent.
                            if ((value = parser.CurrentValue).Length != 0)
                            {
                                // SetValue decides what happens when the same keyword appears
                                // again.
                                SetValue(keyword, value);
                            }
                        }
                        if (!isSensitive)
                        {
                            builder.Append(connectionString, position, length);
                        }
                        position += length;
                    }
                    sanitizedConnectionString = builder.ToString();
                }
                // The flag is set only after the whole string has been walked without an
                // exception.
                isParsed = true;
            }
            catch (Exception ex)
            {
                // The exception is kept for GetParseException and the flag is cleared before
                // rethrowing. Values may already hold the pairs that came before the failing one.
                parseException = ex;
                isParsed = false;
                throw ex;
            }
        }

        /// <summary>
        /// Order matters here. The two conflict checks run before any field is written. Every field
        /// is then assigned, and only after that are ranges checked, so a range failure leaves the
        /// fields already overwritten. Subclasses can override this method to add their own
        /// options.
        /// </summary>
        protected virtual void ApplyOptionValues()
        {
            // The throttle value is read only for this conflict check and is not turned into a
            // field here.
            object throttleCollectionsData = GetValue("throttle collections data");
            object schemaOptionsValue = GetValue("schema options");
            // Giving both options, under any of their spellings, throws, because both are stored
            // under their canonical names.
            if (schemaOptionsValue != null && throttleCollectionsData != null)
            {
                throw ExceptionFactory.CreateSupersededOptionsConflict("throttle collections data", "schema options");
            }
            object useCurrentSchemaValue = GetValue("use current schema");
            object defaultSchemaRestrictionValue = GetValue("default schema restriction");
            // Both options only need to be present to conflict; their values are not inspected, so
            // 'use current schema=false' still clashes with a schema restriction.
            if (useCurrentSchemaValue != null && defaultSchemaRestrictionValue != null)
            {
                throw ExceptionFactory.CreateMutuallyExclusiveOptions("use current schema", "default schema restriction");
            }
            accountingInfo = GetStringValue("accounting info", "");
            applicationName = GetStringValue("application name", "");
            // The text is resolved through ParseBulkLoadProtocol, which throws for a name the enum
            // does not define.
            bulkLoadProtocol = ParseBulkLoadProtocol(GetStringValue("bulk load protocol", "Auto"));
            clientHostName = GetStringValue("client host name", "");
            clientUser = GetStringValue("client user", "");
            commonWorkArounds = GetIntValue("common work arounds", 0);
            connectionPoolBehavior = ParseConnectionPoolBehavior(GetStringValue("connection pool behavior", "LeastRecentlyUsed"));
            connectionReset = GetBoolValue("connection reset", false);
            connectionRetryCount = GetIntValue("connection retry count", 0);
            connectionRetryDelay = GetIntValue("connection retry delay", 3 );
            connectionTimeout = GetIntValue(ConnectionStringOptions.KeywordNames.ConnectionTimeoutKey, 15);
            defaultSchemaRestriction = GetStringValue("default schema restriction", "");
            enableTrace = GetIntValue("enable trace", 0);
            enableXa = GetBoolValue("enable xa", true);
            enlist = GetBoolValue("enlist", false);
            hostNameInCertificate = GetStringValue("host name in certificate", "");
            initialCommandTimeout = GetIntValue("initial command timeout", 30);
            licensePath = GetStringValue("license path", "");
            loadBalanceTimeout = GetIntValue("load balance timeout", 0);
            maxPoolSize = GetIntValue("max pool size", 100);
            maxPoolSizeBehavior = ParseMaxPoolSizeBehavior(GetStringValue("max pool size behavior", "HardCap"));
            maxStatementCacheSize = GetIntValue("max statement cache size", 10);
            minPoolSize = GetIntValue("min pool size", 0);
            // Unlike the other enum-like options, parameter mode accepts only the fixed spellings
            // checked in ValidateParameterMode.
            parameterMode = ValidateParameterMode(GetStringValue("parameter mode", "ANSI"));
            password = GetStringValue("password", "");
            persistSecurityInfo = GetBoolValue("persist security info", false);
            pooling = GetBoolValue("pooling", true);
            programId = GetStringValue("program id", "");
            reauthenticationEnabled = GetBoolValue("reauthentication enabled", false);
            statementCacheMode = ParseStatementCacheMode(GetStringValue("statement cache mode", "ExplicitOnly"));
            schemaCollectionTimeout = GetIntValue("schema collection timeout", 120);
            // The fallback comes from the static defaultSchemaOptions, which holds "0" unless
            // changed, so no schema options means a value of zero.
            schemaOptions = ParseSchemaOptions(GetStringValue("schema options", defaultSchemaOptions));
            showVsCollections = GetBoolValue("show vs collections", false);
            socketReceiveBufferSize = GetIntValue("socket receive buffer size", 0);
            socketSendBufferSize = GetIntValue("socket send buffer size", 0);
            synchronizeConnection = GetBoolValue("synchronize connection", false);
            tcpNoDelay = GetBoolValue("tcp no delay", true);
            traceFile = GetStringValue("trace file", "");
            transactionTimeout = GetIntValue("transaction timeout", -1);
            useCurrentSchema = GetBoolValue("use current schema", false);
            userId = GetStringValue("user id", "");
            validateServerCertificate = GetBoolValue("validate server certificate", true);
            // The range checks start here. Each failure names the offending canonical keyword.
            if (commonWorkArounds < 0)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("common work arounds");
            }
            if (connectionTimeout < 0)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption(ConnectionStringOptions.KeywordNames.ConnectionTimeoutKey);
            }
            if (initialCommandTimeout < 0)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("initial command timeout");
            }
            if (schemaCollectionTimeout < 0)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("schema collection timeout");
            }
            // Load balance timeout must lie from 0 to 65535 inclusive; for example, 70000 throws.
            if (loadBalanceTimeout < 0 || loadBalanceTimeout > 65535)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("load balance timeout");
            }
            // The pool must allow at least one connection. Together with the check below, min pool
            // size=10 with max pool size=5 throws, while equal values pass.
            if (maxPoolSize < 1)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("max pool size");
            }
            if (maxStatementCacheSize < 0)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("max statement cache size");
            }
            if (minPoolSize < 0)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("min pool size");
            }
            if (maxPoolSize < minPoolSize)
            {
                throw ExceptionFactory.CreateInvalidMinMaxPoolSize();
            }
            if (connectionRetryCount < 0)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("connection retry count");
            }
            // For both socket buffer sizes, -1 is the lowest value accepted, and the default is 0.
            if (socketReceiveBufferSize < -1)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("socket receive buffer size");
            }
            if (socketSendBufferSize < -1)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("socket send buffer size");
            }
            // For transaction timeout, -1 is the lowest value accepted. With no transaction
            // timeout given and connection timeout=20, transactionTimeout becomes 20, while an
            // explicit 0 is kept.
            if (transactionTimeout < -1)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("transaction timeout");
            }
            if (transactionTimeout == -1)
            {
                transactionTimeout = connectionTimeout;
            }
        }

        /// <summary>
        /// The sanitized form is the text rebuilt during parsing without sensitive pairs. For a
        /// user id pair followed by a pwd pair, only the user id span remains.
        /// </summary>
        internal string GetConnectionString(bool sanitized)
        {
            if (sanitized)
            {
                return sanitizedConnectionString;
            }
            return connectionString;
        }

        /// <summary>
        /// Expects a canonical keyword; synonyms are not resolved here. A missing key yields null
        /// from the Hashtable, and every typed getter treats null as 'use the default'.
        /// </summary>
        [SpecialName]
        internal string GetValue(string keyword)
        {
            return (string)values[keyword];
        }

        /// <summary>
        /// The first value for a keyword is always stored. A repeat of 'authentication method'
        /// always throws. For other keywords, a false overridesAllowed lets the later value replace
        /// the earlier one, and a true overridesAllowed keeps the first.
        /// </summary>
        [SpecialName]
        internal void SetValue(string keyword, string value)
        {
            if (values[keyword] == null)
            {
                values.Add(keyword, value);
                return;
            }
            if (keyword == "authentication method")
            {
                // The error message shows the keyword in title case, 'Authentication Method'.
                throw ExceptionFactory.CreateCannotSpecifyOptionAgain(CapitalizeKeyword(keyword));
            }
            if (!overridesAllowed)
            {
                values.Remove(keyword);
                values.Add(keyword, value);
            }
        }

        /// <summary>
        /// Returns the stored value exactly as stored and never applies any parsing.
        /// </summary>
        internal string GetStringValue(string keyword, string defaultValue)
        {
            string text;
            if ((text = GetValue(keyword)) == null)
            {
                return defaultValue;
            }
            return text;
        }

        /// <summary>
        /// Accepts only true, yes, false or no, in any letter case under the invariant culture. For
        /// example, 'Yes' gives true, while '1' or 'on' throws an invalid-option error.
        /// </summary>
        internal bool GetBoolValue(string keyword, bool defaultValue)
        {
            string result;
            if ((result = GetValue(keyword)) == null)
            {
                return defaultValue;
            }
            StringComparer invariantCultureIgnoreCase = StringComparer.InvariantCultureIgnoreCase;
            if (invariantCultureIgnoreCase.Equals(result, "true") || invariantCultureIgnoreCase.Equals(result, "yes"))
            {
                return true;
            }
            if (!invariantCultureIgnoreCase.Equals(result, "false") && !invariantCultureIgnoreCase.Equals(result, "no"))
            {
                throw ExceptionFactory.CreateInvalidConnectionOption(keyword);
            }
            return false;
        }

        /// <summary>
        /// Parses with NumberStyles.Integer under the invariant culture, so ' +30 ' gives 30. A
        /// value like '3.5' or one beyond the int range is wrapped in an invalid-option error that
        /// keeps the original exception as its inner exception.
        /// </summary>
        internal int GetIntValue(string keyword, int defaultValue)
        {
            string value;
            if ((value = GetValue(keyword)) == null)
            {
                return defaultValue;
            }
            int result;
            try
            {
                result = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
            catch (FormatException innerException)
            {
                throw ExceptionFactory.CreateInvalidConnectionOptionWithInner(keyword, innerException);
            }
            catch (OverflowException innerException2)
            {
                throw ExceptionFactory.CreateInvalidConnectionOptionWithInner(keyword, innerException2);
            }
            return result;
        }

        /// <summary>
        /// Called with the canonical name. By default only the password is dropped from the
        /// sanitized text, and subclasses may mark more keys.
        /// </summary>
        protected virtual bool IsSensitiveKey(string keyword)
        {
            return keyword == "password";
        }

        /// <summary>
        /// Hook for subclasses to refuse keywords that are registered; the base refuses none.
        /// </summary>
        protected virtual bool IsKeyRestricted(string keyword)
        {
            return false;
        }

        /// <summary>
        /// Supplies the permission set that DemandPermission checks; the base returns null.
        /// </summary>
        protected internal virtual PermissionSet GetPermissionSet()
        {
            return null;
        }

        /// <summary>
        /// The set is fetched once per instance and cached in permissionSet, and every call then
        /// demands it.
        /// </summary>
        internal void DemandPermission()
        {
            if (permissionSet == null)
            {
                permissionSet = GetPermissionSet();
            }
            permissionSet.Demand();
        }

        /// <summary>
        /// Uses the same two-table lookup as parsing: the shared map first, then the map of the
        /// concrete subclass's assembly. Null or empty input returns null, as does a name that
        /// neither table knows.
        /// </summary>
        protected string GetCanonicalKeyword(string keyword)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                return null;
            }
            return (string)(keywordMap[keyword] ?? KeysOf(GetType().Assembly)[keyword]);
        }

        /// <summary>
        /// The getters from here on return the typed fields that ApplyOptionValues fills, and they
        /// do no lookup of their own.
        /// </summary>
        [SpecialName]
        internal string GetAccountingInfo()
        {
            return accountingInfo;
        }

        [SpecialName]
        internal string GetApplicationName()
        {
            return applicationName;
        }

        [SpecialName]
        internal CommonBulkLoadProtocol GetBulkLoadProtocol()
        {
            return bulkLoadProtocol;
        }

        [SpecialName]
        internal string GetClientHostName()
        {
            return clientHostName;
        }

        [SpecialName]
        internal string GetClientUser()
        {
            return clientUser;
        }

        [SpecialName]
        internal int GetCommonWorkArounds()
        {
            return commonWorkArounds;
        }

        [SpecialName]
        internal CommonConnectionPoolBehavior GetConnectionPoolBehavior()
        {
            return connectionPoolBehavior;
        }

        [SpecialName]
        internal bool GetConnectionReset()
        {
            return connectionReset;
        }

        [SpecialName]
        internal int GetConnectionRetryCount()
        {
            return connectionRetryCount;
        }

        [SpecialName]
        internal int GetConnectionRetryDelay()
        {
            return connectionRetryDelay;
        }

        [SpecialName]
        internal int GetConnectionTimeout()
        {
            return connectionTimeout;
        }

        [SpecialName]
        internal string GetDefaultSchemaRestriction()
        {
            return defaultSchemaRestriction;
        }

        [SpecialName]
        internal int GetEnableTrace()
        {
            return enableTrace;
        }

        /// <summary>
        /// Virtual so that a subclass can report a different value from the parsed one.
        /// </summary>
        [SpecialName]
        internal virtual bool GetEnableXa()
        {
            return enableXa;
        }

        [SpecialName]
        internal virtual bool GetEnlist()
        {
            return enlist;
        }

        [SpecialName]
        internal string GetHostNameInCertificate()
        {
            return hostNameInCertificate;
        }

        [SpecialName]
        internal int GetInitialCommandTimeout()
        {
            return initialCommandTimeout;
        }

        /// <summary>
        /// The base reports false whatever the string held, because 'max number of pools' is
        /// registered but never read into a field here.
        /// </summary>
        [SpecialName]
        internal virtual bool GetLegacyMaxNumberOfPools()
        {
            return false;
        }

        [SpecialName]
        internal string GetLicensePath()
        {
            return licensePath;
        }

        [SpecialName]
        internal int GetLoadBalanceTimeout()
        {
            return loadBalanceTimeout;
        }

        [SpecialName]
        internal int GetMaxPoolSize()
        {
            return maxPoolSize;
        }

        [SpecialName]
        internal CommonMaxPoolSizeBehavior GetMaxPoolSizeBehavior()
        {
            return maxPoolSizeBehavior;
        }

        [SpecialName]
        internal int GetMaxStatementCacheSize()
        {
            return maxStatementCacheSize;
        }

        [SpecialName]
        internal int GetMinPoolSize()
        {
            return minPoolSize;
        }

        [SpecialName]
        internal CommonSslMode GetParameterMode()
        {
            return parameterMode;
        }

        [SpecialName]
        internal string GetPassword()
        {
            return password;
        }

        [SpecialName]
        internal bool GetPersistSecurityInfo()
        {
            return persistSecurityInfo;
        }

        [SpecialName]
        internal bool GetPooling()
        {
            return pooling;
        }

        /// <summary>
        /// Overrides the parsed value, but a later ApplyOptionValues call writes the parsed value
        /// back.
        /// </summary>
        [SpecialName]
        internal void SetPooling(bool value)
        {
            pooling = value;
        }

        [SpecialName]
        internal string GetProgramId()
        {
            return programId;
        }

        [SpecialName]
        internal bool GetReauthenticationEnabled()
        {
            return reauthenticationEnabled;
        }

        [SpecialName]
        internal CommonStatementCacheMode GetStatementCacheMode()
        {
            return statementCacheMode;
        }

        [SpecialName]
        internal int GetSchemaCollectionTimeout()
        {
            return schemaCollectionTimeout;
        }

        [SpecialName]
        internal CommonSchemaOptions GetSchemaOptions()
        {
            return schemaOptions;
        }

        /// <summary>
        /// True only when every bit of option is set in schemaOptions. For example, with
        /// schemaOptions 0x3, option 0x2 gives true and option 0x4 gives false, while an option of
        /// 0 always gives true.
        /// </summary>
        internal bool SupportsSchemaOption(CommonSchemaOptions option)
        {
            return (option & schemaOptions) == option;
        }

        [SpecialName]
        internal bool GetShowVsCollections()
        {
            return showVsCollections;
        }

        [SpecialName]
        internal int GetSocketReceiveBufferSize()
        {
            return socketReceiveBufferSize;
        }

        [SpecialName]
        internal int GetSocketSendBufferSize()
        {
            return socketSendBufferSize;
        }

        [SpecialName]
        internal bool GetSynchronizeConnection()
        {
            return synchronizeConnection;
        }

        [SpecialName]
        internal bool GetTcpNoDelay()
        {
            return tcpNoDelay;
        }

        [SpecialName]
        internal string GetTraceFile()
        {
            return traceFile;
        }

        /// <summary>
        /// After ApplyOptionValues completes, this is never -1, since that sentinel is replaced by
        /// the connection timeout.
        /// </summary>
        [SpecialName]
        internal int GetTransactionTimeout()
        {
            return transactionTimeout;
        }

        [SpecialName]
        internal bool GetUseCurrentSchema()
        {
            return useCurrentSchema;
        }

        [SpecialName]
        internal string GetUserId()
        {
            return userId;
        }

        [SpecialName]
        internal bool GetValidateServerCertificate()
        {
            return validateServerCertificate;
        }

        /// <summary>
        /// Upper-cases the first character and the character after each space, so 'authentication
        /// method' becomes 'Authentication Method'.
        /// </summary>
        private string CapitalizeKeyword(string keyword)
        {
            char[] array = keyword.ToCharArray();
            array[0] = char.ToUpper(array[0]);
            for (int i = 1; i < array.Length; i++)
            {
                if (array[i] == ' ')
                {
                    i++;
                    array[i] = char.ToUpper(array[i]);
                }
            }
            return new string(array);
        }

        /// <summary>
        /// Registration writes to a static map of the registering assembly (the providers share this
        /// class, compiled once, and each registers its own keys); registering the same name twice
        /// throws because Hashtable.Add rejects duplicate keys.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected static void RegisterKeyword(string keyword)
        {
            KeysOf(System.Reflection.Assembly.GetCallingAssembly()).Add(keyword, keyword);
        }

        /// <summary>
        /// Maps an extra spelling to an existing canonical keyword in the caller's table; the
        /// keyword itself is not checked for registration. NoInlining keeps GetCallingAssembly
        /// pointing at the real caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected static void RegisterSynonym(string synonym, string keyword)
        {
            KeysOf(System.Reflection.Assembly.GetCallingAssembly()).Add(synonym, keyword);
        }

        /// <summary>
        /// Chooses the keyword table for an assembly. This class's own assembly always gets
        /// keywordMap, and any other assembly gets its own table, created empty on first request.
        /// </summary>
        private static Hashtable KeysOf(System.Reflection.Assembly provider)
        {
            // The shared table is returned without taking the lock.
            if (provider == typeof(ConnectionStringOptions).Assembly)
                return keywordMap;
            // The lock guards only the lookup and creation of per-assembly tables in
            // providerKeywordMaps.
            lock (providerKeywordMaps)
            {
                Hashtable keys = (Hashtable)providerKeywordMaps[provider];
                if (keys == null)
                {
                    keys = new Hashtable();
                    providerKeywordMaps[provider] = keys;
                }
                return keys;
            }
        }

        /// <summary>
        /// Kept only as a forwarder; the attribute raises a compiler warning, not an error, at call
        /// sites.
        /// </summary>
        [Obsolete("Use correct spelled ValidateParameterMode", false)]
        internal static CommonSslMode ValidateParameterModeObsolete(string mode)
        {
            return ConnectionStringOptions.ValidateParameterMode(mode);
        }

        /// <summary>
        /// The input is lowercased first, so matching ignores case. 'ANSI' gives Mode0, the two
        /// by-ordinal spellings give Mode1, and the two by-name spellings give Mode2; any other
        /// text throws an unsupported-mode error.
        /// </summary>
        internal static CommonSslMode ValidateParameterMode(string mode)
        {
            mode = mode.ToLower(CultureInfo.InvariantCulture);
            if (StringComparer.InvariantCulture.Equals(mode, "ansi"))
            {
                return CommonSslMode.Mode0;
            }
            if (StringComparer.InvariantCulture.Equals(mode, "bindbyname") || StringComparer.InvariantCulture.Equals(mode, "nativebyname"))
            {
                return CommonSslMode.Mode2;
            }
            if (!StringComparer.InvariantCulture.Equals(mode, "bindbyordinal") && !StringComparer.InvariantCulture.Equals(mode, "nativebyordinal"))
            {
                throw ExceptionFactory.CreateUnsupportedParameterMode();
            }
            return CommonSslMode.Mode1;
        }

        /// <summary>
        /// Only the exact default spelling takes the shortcut. Other text goes through Enum.Parse,
        /// which ignores case and also accepts numeric strings; text that fails to parse becomes an
        /// invalid-option error.
        /// </summary>
        internal static CommonStatementCacheMode ParseStatementCacheMode(string value)
        {
            if (value == ConnectionStringOptions.DefaultValues.DefaultStatementCacheMode)
            {
                return CommonStatementCacheMode.ExplicitOnly;
            }
            CommonStatementCacheMode result;
            try
            {
                result = (CommonStatementCacheMode)Enum.Parse(typeof(CommonStatementCacheMode), value, true);
            }
            catch (ArgumentException)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("statement cache mode");
            }
            return result;
        }

        /// <summary>
        /// Parsing works as in ParseStatementCacheMode, and two results are then remapped, so
        /// 'unspecified' yields LeastRecentlyUsed and 'lifo' yields MostRecentlyUsed.
        /// </summary>
        internal static CommonConnectionPoolBehavior ParseConnectionPoolBehavior(string value)
        {
            if (value == ConnectionStringOptions.DefaultValues.DefaultConnectionPoolBehavior)
            {
                return CommonConnectionPoolBehavior.LeastRecentlyUsed;
            }
            CommonConnectionPoolBehavior commonConnectionPoolBehavior;
            try
            {
                commonConnectionPoolBehavior = (CommonConnectionPoolBehavior)Enum.Parse(typeof(CommonConnectionPoolBehavior), value, true);
                if (commonConnectionPoolBehavior == CommonConnectionPoolBehavior.Unspecified)
                {
                    commonConnectionPoolBehavior = CommonConnectionPoolBehavior.LeastRecentlyUsed;
                }
                if (commonConnectionPoolBehavior == CommonConnectionPoolBehavior.Lifo)
                {
                    commonConnectionPoolBehavior = CommonConnectionPoolBehavior.MostRecentlyUsed;
                }
            }
            catch (ArgumentException)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("connection pool behavior");
            }
            return commonConnectionPoolBehavior;
        }

        /// <summary>
        /// Same pattern as ParseStatementCacheMode: an exact match on the default skips Enum.Parse,
        /// and a failure becomes an invalid-option error naming 'max pool size behavior'.
        /// </summary>
        internal static CommonMaxPoolSizeBehavior ParseMaxPoolSizeBehavior(string value)
        {
            if (value == ConnectionStringOptions.DefaultValues.DefaultMaxPoolSizeBehavior)
            {
                return CommonMaxPoolSizeBehavior.HardCap;
            }
            CommonMaxPoolSizeBehavior result;
            try
            {
                result = (CommonMaxPoolSizeBehavior)Enum.Parse(typeof(CommonMaxPoolSizeBehavior), value, true);
            }
            catch (ArgumentException)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("max pool size behavior");
            }
            return result;
        }

        /// <summary>
        /// Same pattern again, with a failure named as 'bulk load protocol'.
        /// </summary>
        internal static CommonBulkLoadProtocol ParseBulkLoadProtocol(string value)
        {
            if (value == ConnectionStringOptions.DefaultValues.DefaultBulkLoadProtocol)
            {
                return CommonBulkLoadProtocol.Auto;
            }
            CommonBulkLoadProtocol result;
            try
            {
                result = (CommonBulkLoadProtocol)Enum.Parse(typeof(CommonBulkLoadProtocol), value, true);
            }
            catch (ArgumentException)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("bulk load protocol");
            }
            return result;
        }

        /// <summary>
        /// Three forms are tried in order: a decimal integer cast directly, so '5' gives 5; then a
        /// lowercase '0x' prefix with hex digits, so '0x1F' gives 31; then enum names through
        /// Enum.Parse, ignoring case, which also combines a comma-separated list of names.
        /// </summary>
        internal static CommonSchemaOptions ParseSchemaOptions(string text)
        {
            int value;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return (CommonSchemaOptions)value;
            }
            // If the digits after '0x' are not valid hex, the text falls through to Enum.Parse and
            // ends in an invalid-option error.
            if (text.StartsWith("0x"))
            {
                string hex = text.Substring(2);
                if (int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    return (CommonSchemaOptions)value;
                }
            }
            CommonSchemaOptions result;
            try
            {
                result = (CommonSchemaOptions)Enum.Parse(typeof(CommonSchemaOptions), text, true);
            }
            catch (ArgumentException)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("schema options");
            }
            return result;
        }

        /// <summary>
        /// True only after the most recent ParseConnectionString call finished without an
        /// exception.
        /// </summary>
        [SpecialName]
        internal bool GetIsParsed()
        {
            return isParsed;
        }

        [SpecialName]
        internal Exception GetParseException()
        {
            return parseException;
        }

        /// <summary>
        /// Shared table, filled by the static constructor, that maps each name and synonym of this
        /// class's assembly to its canonical keyword. Reads and writes to it take no lock.
        /// </summary>
        private static Hashtable keywordMap = new Hashtable();

        // Each provider's own keys, by its assembly.
        private static readonly Hashtable providerKeywordMaps = new Hashtable();

        /// <summary>
        /// Static, so one setting governs repeated keywords for every instance and subclass; it
        /// starts false, so a later value replaces an earlier one.
        /// </summary>
        protected static bool overridesAllowed = false;

        /// <summary>
        /// Static fallback text for schema options, parsed by ParseSchemaOptions when the
        /// connection string gives none.
        /// </summary>
        protected static string defaultSchemaOptions = "0";

        private string accountingInfo;

        private string applicationName;

        private CommonBulkLoadProtocol bulkLoadProtocol;

        private string clientHostName;

        private string clientUser;

        private int commonWorkArounds;

        private CommonConnectionPoolBehavior connectionPoolBehavior;

        private bool connectionReset;

        private int connectionRetryCount;

        private int connectionRetryDelay;

        private int connectionTimeout;

        private string defaultSchemaRestriction;

        private int enableTrace;

        private bool enableXa;

        private bool enlist;

        private string hostNameInCertificate;

        private int initialCommandTimeout;

        private string licensePath;

        private int loadBalanceTimeout;

        private int maxPoolSize;

        private CommonMaxPoolSizeBehavior maxPoolSizeBehavior;

        private int maxStatementCacheSize;

        private int minPoolSize;

        private CommonSslMode parameterMode;

        private string password;

        private bool persistSecurityInfo;

        /// <summary>
        /// Protected so that subclasses can adjust the value after ApplyOptionValues; SetPooling
        /// writes it too.
        /// </summary>
        protected bool pooling;

        private string programId;

        protected bool reauthenticationEnabled;

        private CommonStatementCacheMode statementCacheMode;

        private int schemaCollectionTimeout;

        protected CommonSchemaOptions schemaOptions;

        private bool showVsCollections;

        private int socketReceiveBufferSize;

        private int socketSendBufferSize;

        private bool synchronizeConnection;

        private bool tcpNoDelay;

        private string traceFile;

        private int transactionTimeout;

        private bool useCurrentSchema;

        private string userId;

        private bool validateServerCertificate;

        private string connectionString;

        private string sanitizedConnectionString;

        /// <summary>
        /// Raw value text keyed by canonical keyword; only non-empty values are stored. It is
        /// recreated on every parse and is null before the first one.
        /// </summary>
        private Hashtable values;

        /// <summary>
        /// Cached result of GetPermissionSet, fetched once per instance by DemandPermission.
        /// </summary>
        private PermissionSet permissionSet;

        private bool isParsed;

        /// <summary>
        /// The exception from the most recent failed parse. A later successful parse does not clear
        /// it.
        /// </summary>
        private Exception parseException;
    }
}
