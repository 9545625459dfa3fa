/*
 * Turns a connection string into a table of options keyed by canonical lowercase names, and builds
 * a copy of the string with the security-option pairs cut out. The constructor drives
 * CommonConnectionOptionsParser one pair at a time. It maps each key through the static
 * s_validKeys table of names and synonyms and rejects unknown keys. ValidateConnectionString then
 * converts the stored text into typed fields, with defaults and range checks, and the read-only
 * properties expose those fields. Subclasses can add keys through AddKey and AddSynonym, mark more
 * keys as secret through IsSecurityOption, and supply permissions through CreatePermissionSet.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Security;
using System.Security.Permissions;
using System.Text;


namespace MiviTra.Common
{
    internal abstract class CommonConnectionOptions
    {
        internal const string footprint = "$Revision:   1.10  $";
        /// <summary>
        /// The string as given, with null turned into empty; UsersConnectionString(false) returns
        /// it.
        /// </summary>
        private readonly string m_connectionString;
        /// <summary>
        /// The same string with each security-option pair and its trailing separator removed.
        /// </summary>
        private readonly string m_secureConnectionString;
        /// <summary>
        /// Raw option text keyed by canonical key name; only non-empty values are stored.
        /// </summary>
        private Hashtable m_values;
        /// <summary>
        /// Filled lazily by DemandPermission.
        /// </summary>
        private PermissionSet m_permissionSet;
        private bool m_connectionReset;
        private int m_connectionRetryCount;
        private int m_connectionRetryDelay;
        private int m_connectionTimeout;
        private int m_enableTrace;
        private bool m_enlist;
        private string m_licensePath;
        private int m_loadBalanceTimeout;
        private int m_maxPoolSize;
        private int m_minPoolSize;
        private string m_password;
        private bool m_persistSecurityInfo;
        protected bool m_pooling;
        protected bool m_showVSCollections;
        private int m_schemaCollectionTimeout;
        private string m_traceFile;
        private string m_userID;
        /// <summary>
        /// Canonical key names, all lowercase. The parser lowercases keys before lookup, and the
        /// Hashtable compares strings case-sensitively.
        /// </summary>
        internal sealed class KeyName
        {
            internal const string ConnectionReset = "connection reset";
            internal const string ConnectionRetryCount = "connection retry count";
            internal const string ConnectionRetryDelay = "connection retry delay";
            internal const string ConnectionTimeout = "connection timeout";
            internal const string EnableTrace = "enable trace";
            internal const string Enlist = "enlist";
            internal const string LicensePath = "license path";
            internal const string LoadBalanceTimeout = "load balance timeout";
            internal const string MaxNumberOfPools = "max number of pools";
            internal const string MaxPoolSize = "max pool size";
            internal const string MinPoolSize = "min pool size";
            internal const string Password = "password";
            internal const string PersistSecurityInfo = "persist security info";
            internal const string Pooling = "pooling";
            internal const string SchemaCollectionTimeout = "schema collection timeout";
            internal const string ShowVSCollections = "show vs collections";
            internal const string TraceFile = "trace file";
            internal const string UserID = "user id";
        }

        /// <summary>
        /// Values that ValidateConnectionString uses when a key is absent or was given an empty
        /// value.
        /// </summary>
        internal sealed class Default
        {
            internal const bool ConnectionReset = false;
            internal const int ConnectionRetryCount = 0;
            internal const int ConnectionRetryDelay = 3;
            internal const int ConnectionTimeout = 15;
            internal const int EnableTrace = 0;
            internal const bool Enlist = false;
            internal const string LicensePath = "";
            internal const int LoadBalanceTimeout = 0;
            internal const int MaxPoolSize = 100;
            internal const int MinPoolSize = 0;
            internal const string Password = "";
            internal const bool PersistSecurityInfo = false;
            internal const bool Pooling = true;
            internal const int SchemaCollectionTimeout = 120;
            internal const bool ShowVSCollections = false;
            internal const string TraceFile = "";
            internal const string UserID = "";
        };

        /// <summary>
        /// Maps every accepted key, whether canonical name or synonym, to its canonical name, so a
        /// synonym and its canonical name share one slot in m_values.
        /// </summary>
        private static Hashtable s_validKeys;
        /// <summary>
        /// When true, the first non-empty value for a repeated key wins; when false, the last one
        /// does.
        /// </summary>
        protected static bool s_useFirstOccurrence = false;

        static CommonConnectionOptions()
        {
            s_validKeys = new Hashtable();

            AddKey(KeyName.ConnectionReset);
            AddKey(KeyName.ConnectionRetryCount);
            AddKey(KeyName.ConnectionRetryDelay);
            AddKey(KeyName.ConnectionTimeout);
            AddKey(KeyName.EnableTrace);
            AddKey(KeyName.Enlist);
            AddKey(KeyName.LicensePath);
            AddKey(KeyName.LoadBalanceTimeout);
            AddKey(KeyName.MaxNumberOfPools);
            AddKey(KeyName.MaxPoolSize);
            AddKey(KeyName.MinPoolSize);
            AddKey(KeyName.Password);
            AddKey(KeyName.PersistSecurityInfo);
            AddKey(KeyName.Pooling);
            AddKey(KeyName.SchemaCollectionTimeout);
            AddKey(KeyName.ShowVSCollections);
            AddKey(KeyName.TraceFile);
            AddKey(KeyName.UserID);

            // Example: "uid=sa" is stored under "user id", and a later "User ID=x" replaces it
            // unless s_useFirstOccurrence is set.
            AddSynonym("connection lifetime", KeyName.LoadBalanceTimeout);
            AddSynonym("pwd", KeyName.Password);
            AddSynonym("uid", KeyName.UserID);

        }

        /// <summary>
        /// Hashtable.Add throws if the name is already registered, so each key or synonym can be
        /// added only once.
        /// </summary>
        protected static void AddKey(string keyName)
        {
            s_validKeys.Add(keyName, keyName);
        }

        protected static void AddSynonym(string synonym, string keyName)
        {
            s_validKeys.Add(synonym, keyName);
        }

        /// <summary>
        /// Parses eagerly, so an unknown key throws here, before any validation. A null or empty
        /// string gives no options and an empty string for both stored forms.
        /// </summary>
        internal CommonConnectionOptions(string connectionString)
        {
            if (null == connectionString)
            {
                connectionString = "";
            }
            m_connectionString = connectionString;

            m_values = new Hashtable();

            if (connectionString == "")
            {
                m_secureConnectionString = "";
                return;
            }

            CommonConnectionOptionsParser parser = new CommonConnectionOptionsParser(m_connectionString);
            StringBuilder secureConnectionString = new StringBuilder(m_connectionString.Length);

            // Each pass consumes one pair, including its trailing semicolon. The parser returns
            // how many characters it used, which is both the count to copy and the step to
            // advance.
            int currentPosition = 0;
            while (currentPosition < m_connectionString.Length)
            {
                bool useValue = false;
                int nextStartPosition = parser.ParseNextKeyValuePair(currentPosition);
                string keyname = parser.CurrentKey;
                // An empty key comes from runs of semicolons or white space at the end of the
                // string; that text is copied unchanged.
                if (keyname != "")
                {
                    string realkeyname = (string)s_validKeys[keyname];
                    if (null == realkeyname)
                    {
                        throw CEM.CreateKeywordNotSupported(keyname);
                    }
                    // Decided from the canonical name, so "pwd" and "password" are both treated as
                    // security options.
                    useValue = IsSecurityOption(realkeyname);
                    string value = parser.CurrentValue;
                    // Empty values are dropped, so "max pool size=;" leaves the default in force.
                    if (value != "")
                    {
                        // Hashtable's indexer returns null for a missing key, which marks the
                        // first occurrence.
                        if (null == m_values[realkeyname])
                        {
                            m_values.Add(realkeyname, value);
                        }
                        else if (!s_useFirstOccurrence)
                        {
                            m_values.Remove(realkeyname);
                            m_values.Add(realkeyname, value);
                        }

                    }
                }
                if (false == useValue)
                {
                    // The third argument of Append is a length, not an end index. Example: for
                    // "uid=a;pwd=b" the first pass copies the 6 characters "uid=a;". The second
                    // pass consumes 5 characters for the password pair and copies nothing, which
                    // leaves "uid=a;".
                    secureConnectionString.Append(m_connectionString, currentPosition, nextStartPosition);
                }
                currentPosition += nextStartPosition;
            }
            m_secureConnectionString = secureConnectionString.ToString();
        }

        /// <summary>
        /// The typed properties read fields that are set only here, and the constructor here does
        /// not call this method. Until it runs, they hold the fields' zero values instead of the
        /// Default constants. Timeouts and MinPoolSize must be non-negative, MaxPoolSize at least
        /// 1, and MaxPoolSize not below MinPoolSize; "min pool size=10;max pool size=5" throws.
        /// </summary>
        protected virtual void ValidateConnectionString()
        {
            m_userID = ConvertValueToString(KeyName.UserID, Default.UserID);
            m_password = ConvertValueToString(KeyName.Password, Default.Password);
            m_enlist = ConvertValueToBoolean(KeyName.Enlist, Default.Enlist);
            m_loadBalanceTimeout = ConvertValueToInt32(KeyName.LoadBalanceTimeout, Default.LoadBalanceTimeout);
            m_pooling = ConvertValueToBoolean(KeyName.Pooling, Default.Pooling);
            m_maxPoolSize = ConvertValueToInt32(KeyName.MaxPoolSize, Default.MaxPoolSize);
            m_minPoolSize = ConvertValueToInt32(KeyName.MinPoolSize, Default.MinPoolSize);
            m_connectionRetryCount = ConvertValueToInt32(KeyName.ConnectionRetryCount, Default.ConnectionRetryCount);
            m_connectionRetryDelay = ConvertValueToInt32(KeyName.ConnectionRetryDelay, Default.ConnectionRetryDelay);
            m_connectionReset = ConvertValueToBoolean(KeyName.ConnectionReset, Default.ConnectionReset);
            m_connectionTimeout = ConvertValueToInt32(KeyName.ConnectionTimeout, Default.ConnectionTimeout);
            m_licensePath = ConvertValueToString(KeyName.LicensePath, Default.LicensePath);
            m_persistSecurityInfo = ConvertValueToBoolean(KeyName.PersistSecurityInfo, Default.PersistSecurityInfo);
            m_schemaCollectionTimeout = ConvertValueToInt32(KeyName.SchemaCollectionTimeout, Default.SchemaCollectionTimeout);
            m_showVSCollections = ConvertValueToBoolean(KeyName.ShowVSCollections, Default.ShowVSCollections);
            m_enableTrace = ConvertValueToInt32(KeyName.EnableTrace, Default.EnableTrace);
            m_traceFile = ConvertValueToString(KeyName.TraceFile, Default.TraceFile);

            if (m_connectionTimeout < 0)
            {
                throw CEM.CreateInvalidConnectionOption(KeyName.ConnectionTimeout);
            }
            if (m_schemaCollectionTimeout < 0)
            {
                throw CEM.CreateInvalidConnectionOption(KeyName.SchemaCollectionTimeout);
            }
            if (m_loadBalanceTimeout < 0)
            {
                throw CEM.CreateInvalidConnectionOption(KeyName.LoadBalanceTimeout);
            }
            if (m_maxPoolSize < 1)
            {
                throw CEM.CreateInvalidConnectionOption(KeyName.MaxPoolSize);
            }
            if (m_minPoolSize < 0)
            {
                throw CEM.CreateInvalidConnectionOption(KeyName.MinPoolSize);
            }
            if (m_maxPoolSize < m_minPoolSize)
            {
                throw CEM.CreateInvalidMinMaxPoolSize();
            }
        }

        /// <summary>
        /// true returns the copy without security-option pairs; false returns the text exactly as
        /// supplied.
        /// </summary>
        internal string UsersConnectionString(bool hidePassword)
        {
            if (hidePassword)
            {
                return m_secureConnectionString;
            }
            else
            {
                return m_connectionString;
            }
        }

        /// <summary>
        /// Takes a canonical name; synonyms are not resolved here. Returns null when the key was
        /// absent or was given only an empty value.
        /// </summary>
        internal string this[string keyName]
        {
            get
            {
                return (string)m_values[keyName];
            }
        }

        internal string ConvertValueToString(string keyName, string defaultValue)
        {
            string value = this[keyName];
            return ((null != value) ? value : defaultValue);
        }

        /// <summary>
        /// Accepts true, yes, false or no in any letter case. Anything else, such as "1", throws an
        /// invalid-option error naming the key.
        /// </summary>
        internal bool ConvertValueToBoolean(string keyName, bool defaultValue)
        {
            string value = this[keyName];
            if (value == null)
            {
                return defaultValue;
            }
            StringComparer c = StringComparer.InvariantCultureIgnoreCase;
            if (c.Equals(value, "true") || c.Equals(value, "yes"))
            {
                return true;
            }
            else if (c.Equals(value, "false") || c.Equals(value, "no"))
            {
                return false;
            }
            throw CEM.CreateInvalidConnectionOption(keyName);
        }

        /// <summary>
        /// NumberStyles.Integer allows surrounding white space and a leading sign, so " -5 " parses
        /// to -5 and is caught afterwards only for keys that have a range check. Text that is not a
        /// number, or lies outside the Int32 range, is rethrown as an invalid-option error that
        /// keeps the original exception.
        /// </summary>
        internal int ConvertValueToInt32(string keyName, int defaultValue)
        {
            string value = this[keyName];
            try
            {
                return ((null != value) ? int.Parse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture) : defaultValue);
            }
            catch (FormatException e)
            {
                throw CEM.CreateInvalidConnectionOptionWithInner(keyName, e);
            }
            catch (OverflowException e)
            {
                throw CEM.CreateInvalidConnectionOptionWithInner(keyName, e);
            }
        }

        /// <summary>
        /// The base marks only the password. Pairs for any key that returns true are left out of
        /// the secure copy.
        /// </summary>
        protected virtual bool IsSecurityOption(string keyName)
        {
            if (keyName == KeyName.Password)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The base supplies no permission set.
        /// </summary>
        protected internal virtual PermissionSet CreatePermissionSet()
        {
            // no-connection string demand
            return null;
        }

        /// <summary>
        /// While m_permissionSet is null, asks CreatePermissionSet for one and keeps it for later
        /// calls, then demands it.
        /// </summary>
        internal void DemandPermission()
        {
            if (null == m_permissionSet)
            {
                m_permissionSet = CreatePermissionSet();
            }
            m_permissionSet.Demand();
        }


        /// <summary>
        /// These getters return the converted values stored by ValidateConnectionString, not the
        /// raw text.
        /// </summary>
        internal string UserID
        {
            get { return m_userID; }
        }

        internal string Password
        {
            get { return m_password; }
        }

        internal bool PersistSecurityInfo
        {
            get { return m_persistSecurityInfo; }
        }

        internal int ConnectionTimeout
        {
            get { return m_connectionTimeout; }
        }

        internal int ConnectionRetryCount
        {
            get { return m_connectionRetryCount; }
        }

        internal int ConnectionRetryDelay
        {
            get { return m_connectionRetryDelay; }
        }

        internal bool ConnectionReset
        {
            get { return m_connectionReset; }
        }

        internal virtual bool Enlist
        {
            get { return m_enlist; }
        }

        internal int LoadBalanceTimeout
        {
            get { return m_loadBalanceTimeout; }
        }

        internal bool Pooling
        {
            get { return m_pooling; }
        }

        internal int MinPoolSize
        {
            get { return m_minPoolSize; }
        }

        internal int MaxPoolSize
        {
            get { return m_maxPoolSize; }
        }

        /// <summary>
        /// Always false in the base; only a subclass can report otherwise.
        /// </summary>
        internal virtual bool IntegratedSecurity
        {
            get { return false; }
        }

        internal string LicensePath
        {
            get { return m_licensePath; }
        }

        internal int EnableTrace
        {
            get { return m_enableTrace; }
        }
        internal int SchemaCollectionTimeout
        {
            get { return m_schemaCollectionTimeout; }
        }
        internal bool ShowVSCollections
        {
            get { return m_showVSCollections; }
        }
        internal string TraceFile
        {
            get { return m_traceFile; }
        }
    }
}
