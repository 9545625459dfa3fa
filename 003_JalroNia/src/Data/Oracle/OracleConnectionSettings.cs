/*
 * Turns a parsed connection string into typed Oracle provider settings and works out where to
 * connect. The static constructor registers the recognized keywords and their alternate spellings
 * with the ConnectionStringOptions base. The string constructor and each later
 * ParseConnectionString call run the base parse and then ApplyOptionValues. ApplyOptionValues
 * reads each option with a default and throws on values out of range or on conflicting
 * combinations. It then builds a TnsEntry, either from explicit address keys or from a tnsnames
 * lookup by data source name, and keeps the first connect descriptor. The remaining members read
 * back the fields that pass fills or test bits in the work-around mask.
 */
using System;
using System.Data.Common;

using System.Collections;

using System.IO;

using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;

using System.Transactions;

using MiviTra.Common;

namespace JalroNia.Oracle
{
	internal sealed class OracleConnectionSettings : ConnectionStringOptions
	{
        /// <summary>
        /// Runs once before the type is first used, so the base parser knows these keys and
        /// spellings before any instance parses a string.
        /// </summary>
        static OracleConnectionSettings()
        {
            // Sets the base class's static default schema-options text, so it applies through the
            // base type rather than per instance; the text is the same string as
            // DefaultSettings.DefaultWorkAroundsHex.
            ConnectionStringOptions.defaultSchemaOptions = "0x40";

            RegisterKeyword(SettingKeys.AlternateServersKey);
            RegisterKeyword(SettingKeys.ArraySendSizeKey);
            RegisterKeyword(SettingKeys.AuthenticationMethodKey);
            RegisterKeyword(SettingKeys.BatchUpdateBehaviorKey);
            RegisterKeyword(SettingKeys.CertificateStoreLocationKey);
            RegisterKeyword(SettingKeys.CodePageOverrideKey);
            RegisterKeyword(SettingKeys.CommitBehaviorKey);
            RegisterKeyword(SettingKeys.CredentialsCacheKey);
            RegisterKeyword(SettingKeys.CursorDescriptionCacheKey);
            RegisterKeyword(SettingKeys.DataSourceKey);
            RegisterKeyword(SettingKeys.EnableServerResultCacheKey);
            RegisterKeyword(SettingKeys.EncryptionMethodKey);
            RegisterKeyword(SettingKeys.FetchArraySizeKey);
            RegisterKeyword(SettingKeys.FloatingPointParameterBehaviorKey);
            RegisterKeyword(SettingKeys.GssClientKey);
            RegisterKeyword(SettingKeys.HostKey);
            RegisterKeyword(SettingKeys.InitializationStringKey);
            RegisterKeyword(SettingKeys.Kerberos4b16Key);
            RegisterKeyword(SettingKeys.LoadBalancingKey);
            RegisterKeyword(SettingKeys.MaxLobChunkSizeKey);
            RegisterKeyword(SettingKeys.NumberAsDoubleKey);
            RegisterKeyword(SettingKeys.PacketBufferSizeKey);
            RegisterKeyword(SettingKeys.PortKey);
            RegisterKeyword(SettingKeys.ProcedureDescriptionCacheKey);
            RegisterKeyword(SettingKeys.RefCursorModeKey);
            RegisterKeyword(SettingKeys.SessionDataUnitKey);
            RegisterKeyword(SettingKeys.ServerTypeKey);
            RegisterKeyword(SettingKeys.ServiceNameKey);
            RegisterKeyword(SettingKeys.SidKey);
            RegisterKeyword(SettingKeys.SupportLinksKey);
            RegisterKeyword(SettingKeys.TnsNamesFileKey);
            RegisterKeyword(SettingKeys.UserIdPrivilegeKey);
            RegisterKeyword(SettingKeys.WorkAroundsKey);
            RegisterKeyword(SettingKeys.WireProtocolModeKey);
            RegisterKeyword(SettingKeys.WireProtocolVersionKey);

            // Synonyms map other spellings onto a canonical key: "servername" and "server name"
            // both resolve to "data source", and user id privilege also accepts the dba privilege
            // and login role spellings.
            RegisterSynonym("server name", SettingKeys.DataSourceKey);
            RegisterSynonym("servername", SettingKeys.DataSourceKey);
            RegisterSynonym("dba privilege", SettingKeys.UserIdPrivilegeKey);
            RegisterSynonym("dbaprivilege", SettingKeys.UserIdPrivilegeKey);
            RegisterSynonym("login role", SettingKeys.UserIdPrivilegeKey);
            RegisterSynonym("loginrole", SettingKeys.UserIdPrivilegeKey);
            RegisterSynonym("sdu", SettingKeys.SessionDataUnitKey);
            RegisterSynonym("alternateservers", SettingKeys.AlternateServersKey);
            RegisterSynonym("arraysendsize", SettingKeys.ArraySendSizeKey);
            RegisterSynonym("authenticationmethod", SettingKeys.AuthenticationMethodKey);
            RegisterSynonym("batchupdatebehavior", SettingKeys.BatchUpdateBehaviorKey);
            RegisterSynonym("certificatestorelocation", SettingKeys.CertificateStoreLocationKey);
            RegisterSynonym("codepageoverride", SettingKeys.CodePageOverrideKey);
            RegisterSynonym("commitbehavior", SettingKeys.CommitBehaviorKey);
            RegisterSynonym("credentialscache", SettingKeys.CredentialsCacheKey);
            RegisterSynonym("cursordescriptioncache", SettingKeys.CursorDescriptionCacheKey);
            RegisterSynonym("enableserverresultcache", SettingKeys.EnableServerResultCacheKey);
            RegisterSynonym("encryptionmethod", SettingKeys.EncryptionMethodKey);
            RegisterSynonym("datasource", SettingKeys.DataSourceKey);
            RegisterSynonym("fetcharraysize", SettingKeys.FetchArraySizeKey);
            RegisterSynonym("floatingpointparameterbehavior", SettingKeys.FloatingPointParameterBehaviorKey);
            RegisterSynonym("gssclient", SettingKeys.GssClientKey);
            RegisterSynonym("initializationstring", SettingKeys.InitializationStringKey);
            RegisterSynonym("loadbalancing", SettingKeys.LoadBalancingKey);
            RegisterSynonym("maxlobchunksize", SettingKeys.MaxLobChunkSizeKey);
            RegisterSynonym("numberasdouble", SettingKeys.NumberAsDoubleKey);
            RegisterSynonym("packetbuffersize", SettingKeys.PacketBufferSizeKey);
            RegisterSynonym("proceduredescriptioncache", SettingKeys.ProcedureDescriptionCacheKey);
            RegisterSynonym("refcursormode", SettingKeys.RefCursorModeKey);
            RegisterSynonym("sessiondataunit", SettingKeys.SessionDataUnitKey);
            RegisterSynonym("servertype", SettingKeys.ServerTypeKey);
            RegisterSynonym("servicename", SettingKeys.ServiceNameKey);
            RegisterSynonym("supportlinks", SettingKeys.SupportLinksKey);
            RegisterSynonym("tnsnamesfile", SettingKeys.TnsNamesFileKey);
            RegisterSynonym("useridprivilege", SettingKeys.UserIdPrivilegeKey);
            RegisterSynonym("workarounds", SettingKeys.WorkAroundsKey);
            RegisterSynonym("wireprotocolmode", SettingKeys.WireProtocolModeKey);
            RegisterSynonym("wireprotocolversion", SettingKeys.WireProtocolVersionKey);
        }

        /// <summary>
        /// This constructor does no work of its own; the string constructor and
        /// ParseConnectionString are the paths in this class that call ApplyOptionValues.
        /// </summary>
        internal OracleConnectionSettings() : base()
		{
		}

        /// <summary>
        /// The base constructor takes the string first, and ApplyOptionValues then derives the
        /// typed fields, so construction throws if an option is invalid or conflicting.
        /// </summary>
        internal OracleConnectionSettings(string connectionString) : base(connectionString)
		{
			ApplyOptionValues();
		}

        /// <summary>
        /// Re-parsing recomputes every option field and the TNS resolution from scratch; sessionTag
        /// is not set by ApplyOptionValues, so a tag set earlier survives.
        /// </summary>
        internal override void ParseConnectionString(string connectionString)
		{
			base.ParseConnectionString(connectionString);
			ApplyOptionValues();
		}

        /// <summary>
        /// Only the exact lowercase text "default schema restriction" is reported as restricted;
        /// the comparison is ordinal and case-sensitive, so any other spelling, and null, returns
        /// false.
        /// </summary>
        protected override bool IsKeyRestricted(string key)
		{
				string text = key;
            if (text != null && text == "default schema restriction")
            {
				return true;
			}
			return false;
		}

        /// <summary>
        /// The base pass runs first so the base class finishes its own step before the
        /// Oracle-specific values are read and checked below.
        /// </summary>
        protected override void ApplyOptionValues()
		{
			base.ApplyOptionValues();

            // Address-related keys are read with a null default so the checks below can tell an
            // absent key from a given one; the raw strings, not parsed values, are later handed to
            // TnsEntry.
            string text = this.GetStringValue("host", null);
            string text2 = this.GetStringValue("port", null);
            string text3 = this.GetStringValue("sid", null);
            string text4 = this.GetStringValue("service name", null);
            string text5 = this.GetStringValue("server type", null);
            string text6 = this.GetStringValue("data source", null);
            string text7 = this.GetStringValue("load balancing", null);
            string text8 = this.GetStringValue("alternate servers", null);
            string text9 = this.GetStringValue("encryption method", null);
            string text10 = this.GetStringValue("session data unit", null);
            // The fallback literals here match the constants in DefaultSettings but are written
            // out again, so changing a default means editing both places.
            this.arraySendSize = this.GetIntValue("array send size", 4096);
            // Enum-valued options go through the Parse helpers below, which throw a provider
            // exception for an unknown name, so a bad name fails here before any range check runs.
            this.authenticationMethod = OracleConnectionSettings.ParseAuthenticationMethod(this.GetStringValue("authentication method", "UserIDPassword"));
            this.batchUpdateBehavior = OracleConnectionSettings.ParseBatchUpdateBehavior(this.GetStringValue("batch update behavior", "ArrayBindWhenPossible"));
			
            this.certificateStoreLocation = OracleConnectionSettings.ParseCertificateStoreLocation(this.GetStringValue("certificate store location", "CurrentUser"));
            
            this.enableServerResultCache = this.GetBoolValue("enable server result cache", false);
            this.fetchArraySize = this.GetIntValue("fetch array size", 64000);
            this.floatingPointParameterBehavior = OracleConnectionSettings.ParseFloatingPointBehavior(this.GetStringValue("floating point parameter behavior", "Default"));
            this.gssClient = this.GetStringValue("gss client", "");
            this.kerberos4b16 = this.GetIntValue("kerberos4b16", -1);
            this.packetBufferSize = this.GetIntValue("packet buffer size", 16000);
            this.codePageOverride = OracleConnectionSettings.ParseCodePageOverride(this.GetStringValue("code page override", "None"));
            this.commitBehavior = OracleConnectionSettings.ParseCommitBehavior(this.GetStringValue("commit behavior", "ServerDefault"));
            this.credentialsCache = this.GetStringValue("credentials cache", "");
            this.cursorDescriptionCache = this.GetBoolValue("cursor description cache", true);
            this.procedureDescriptionCache = this.GetBoolValue("procedure description cache", true);
            this.maxLobChunkSize = this.GetIntValue("max lob chunk size", 1048576);
            this.numberAsDouble = this.GetBoolValue("number as double", false);
            this.workArounds = this.GetIntValue("work arounds", 0);
            this.tnsNamesFile = this.GetStringValue("tnsnames file", "");
            this.initializationString = this.GetStringValue("initialization string", "");
            this.refCursorMode = OracleConnectionSettings.ParseRefCursorMode(this.GetStringValue("ref cursor mode", "Implicit"));
            this.supportLinks = this.GetBoolValue("support links", false);
            this.userIdPrivilege = OracleConnectionSettings.ParseUserIdPrivilege(this.GetStringValue("user id privilege", "None"));
			
            // Mode may only be 1 or 2, and version only 8, 10 or 11; any other value throws an
            // invalid-option exception that names the key.
            this.wireProtocolMode = this.GetIntValue("wire protocol mode", 1);
            this.wireProtocolVersion = this.GetIntValue("wire protocol version", 8);

            if (this.wireProtocolMode != 1 && this.wireProtocolMode != 2)
			{
				throw ExceptionFactory.CreateInvalidConnectionOption("wire protocol mode");
			}

            if (this.wireProtocolVersion != 8 && this.wireProtocolVersion != 10 && this.wireProtocolVersion != 11)
			{
				throw ExceptionFactory.CreateInvalidConnectionOption("wire protocol version");
			}
            // Any version other than 8 rules out both O3Logon methods: version 11 with O3Logon
            // passes the range check above but throws here.
            if (this.wireProtocolVersion != 8)
            {
                if (this.authenticationMethod == OracleAuthenticationMethod.ClientO3Logon || this.authenticationMethod == OracleAuthenticationMethod.O3Logon)
                {
                    throw OracleExceptionFactory.WireProtocolVersionNotSupportedForAuthentication();
                }
            }

            // Lower bounds only: LOB chunk size must be at least 32768 (the 1048576 default
            // passes), and fetch array and packet buffer sizes must not be negative, so zero is
            // accepted for both.
            if (this.maxLobChunkSize < 32768)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("max lob chunk size");
            }

            if (this.fetchArraySize < 0)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("fetch array size");
            }

            if (this.packetBufferSize < 0)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("packet buffer size");
            }

            // Array send size must lie within 32..2097151 inclusive; the 4096 default is inside
            // that range.
            if (this.arraySendSize < OracleConnectionSettings.MinArraySendSize || this.arraySendSize > OracleConnectionSettings.MaxArraySendSize)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("array send size");
            }

            // kerberos4b16 accepts -1, its default, or 0..255; -2 or 256 throws.
            if (this.kerberos4b16 < -1 || this.kerberos4b16 > 255)
            {
                throw ExceptionFactory.CreateInvalidConnectionOption("kerberos4b16");
            }

            // A data source name excludes every explicit address key. With data source set, giving
            // any of these throws the address-conflict error: host, port, sid, service name,
            // server type, alternate servers, load balancing, encryption method or session data
            // unit.
            if (text6 != null)
            {
                if (text == null && text2 == null && text3 == null && text4 == null && text5 == null && text8 == null && text7 == null && text9 == null && text10 == null)
                {
                    //we are good
                }
                else
                {
                    //inconsistent set of properties specified
                    throw OracleExceptionFactory.ConflictAddressError();
                }
            }
            
            // Both keys can only reach this check together when no data source is given, because
            // the check above already rejects either one alongside a data source.
            if (text3 != null && text4 != null)
            {
                throw OracleExceptionFactory.ConflictSidError();
            }

            int num = 0;

            // The port is range-checked only when the key is present: port=70000 throws, while an
            // absent port skips the check and TnsEntry receives null for it.
            if (text2 != null)
            {
				num = this.GetIntValue("port", 1521);

				if (num < 0 || num > 65535)
				{
					throw ExceptionFactory.CreateInvalidConnectionOption("port");
				}
            }

			// Link support cannot be combined with enlistment, and enlistment on its own also
			// requires XA to be enabled; enlist with XA off throws even when support links is
			// false.
			if (this.supportLinks && this.GetEnlist())
            {
                throw OracleExceptionFactory.LinksEnlistConflictError();
            }

            if (!this.GetEnableXa() && this.GetEnlist())
            {
                throw OracleExceptionFactory.UnsupportedEnlistBehaviorError();
            }

            // A non-empty gss client must be rooted as judged by Path.IsPathRooted; the empty
            // default skips the check.
            if (this.gssClient.Length != 0)
            {
                if (!System.IO.Path.IsPathRooted(this.gssClient))
                {
                    throw OracleExceptionFactory.GssClientNotRootedError();
                }
            }

            // The password-based methods KerberosUserIDPassword, UserIDPassword and O3Logon need a
            // non-empty user id, while the others pass without one. Because UserIDPassword is the
            // default, a string with no authentication key still requires a user id.
            switch (this.authenticationMethod)
            {
                case OracleAuthenticationMethod.KerberosUserIDPassword:
                case OracleAuthenticationMethod.UserIDPassword:
                case OracleAuthenticationMethod.O3Logon:
                    if (ExceptionFactory.IsNullOrEmpty(this.GetUserId()))
                    {
                        throw OracleExceptionFactory.UidAndPwdRequiredError();
                    }
                    break;
            }

			int num2;

            // Explicit address path: session data unit is checked against 512..32767 (default
            // 8192), the data source name is stored as empty, and a TnsEntry is built from the raw
            // key strings; sdu 256 throws before any entry is built.
            if (text6 == null)
			{
				num2 = this.GetIntValue("session data unit", 8192);
                
				if (num2 < OracleConnectionSettings.MinSessionDataUnit || num2 > OracleConnectionSettings.MaxSessionDataUnit)
				{
					throw ExceptionFactory.CreateInvalidConnectionOption("session data unit");
				}
                
				this.dataSourceName = string.Empty;
                
				this.tnsEntry = new JalroNia.Oracle.TNS.TnsEntry(text, text2, text4, text3, text5, text8, text7, text9, num2);
            }
			else
			{
				// Named path: the name is kept for GetDataSourceName and resolved through
				// TnsNamesReader with the configured tnsnames file and the base retry count and
				// delay; session data unit is not read on this path.
				this.dataSourceName = text6;
                this.tnsEntry = JalroNia.Oracle.TNS.TnsNamesReader.Lookup(text6, this.tnsNamesFile, this.GetConnectionRetryCount(), this.GetConnectionRetryDelay());
			}

			// Whichever path ran, connect descriptors are collected into a list and only the first
			// is kept for GetTnsResult; the indexing needs the entry to yield at least one,
			// otherwise ArrayList throws ArgumentOutOfRangeException.
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
            this.tnsEntry.CollectConnectDescriptors(1, arrayList, this.dataSourceName);
            this.connectDescriptor = (JalroNia.Oracle.TNS.ConnectDescriptor)arrayList[0];
		}

        /// <summary>
        /// Starts from an empty permission set and grants only an OraclePermission built from these
        /// settings.
        /// </summary>
        protected internal override PermissionSet GetPermissionSet()
		{
            PermissionSet permissionSet = new PermissionSet(PermissionState.None);

            permissionSet.AddPermission(new OraclePermission(this));

			return permissionSet;
		}

        /// <summary>
        /// Each Parse helper first compares the value with its default name, exact and
        /// case-sensitive, then falls back to case-insensitive Enum.Parse and turns an
        /// ArgumentException into a provider exception. Enum.Parse also accepts numeric text, so a
        /// value such as "3" converts even if no member has that number.
        /// </summary>
        internal static OracleCodePageOverride ParseCodePageOverride(string value)
		{
			if (value == "None")
			{
				return OracleCodePageOverride.None;
			}
			try
			{
				return (OracleCodePageOverride)System.Enum.Parse(typeof(OracleCodePageOverride), value, true);
			}
			catch (System.ArgumentException)
			{
				throw OracleExceptionFactory.UnsupportedCommitBehaviorError();
			}
		}

        /// <summary>
        /// "serverdefault" in other casing misses the exact shortcut but still maps to
        /// ServerDefault through the case-insensitive Enum.Parse.
        /// </summary>
        internal static OracleCommitBehavior ParseCommitBehavior(string value)
		{
			if (value == "ServerDefault")
			{
				return OracleCommitBehavior.ServerDefault;
			}
			try
			{
				return (OracleCommitBehavior)System.Enum.Parse(typeof(OracleCommitBehavior), value, true);
			}
			catch (System.ArgumentException)
			{
				throw OracleExceptionFactory.UnsupportedCommitBehaviorError();
			}
		}

        internal static OracleBatchUpdateBehavior ParseBatchUpdateBehavior(string value)
        {
            if (value == "ArrayBindWhenPossible")
            {
                return OracleBatchUpdateBehavior.ArrayBindWhenPossible;
            }
            try
            {
                return (OracleBatchUpdateBehavior)System.Enum.Parse(typeof(OracleBatchUpdateBehavior), value, true);
            }
            catch (System.ArgumentException)
            {
                throw OracleExceptionFactory.UnsupportedBatchUpdateBehaviorError();
            }
        }

        internal static OracleUserIDPrivilege ParseUserIdPrivilege(string value)
		{
			if (value == "None")
			{
				return OracleUserIDPrivilege.None;
			}
			try
			{
				return (OracleUserIDPrivilege)System.Enum.Parse(typeof(OracleUserIDPrivilege), value, true);
			}
			catch (System.ArgumentException)
			{
				throw OracleExceptionFactory.UnsupportedUserIdPrivilegeError();
			}
		}

        internal static OracleAuthenticationMethod ParseAuthenticationMethod(string value)
		{
			if (value == "UserIDPassword")
			{
				return OracleAuthenticationMethod.UserIDPassword;
			}
			try
			{
				return (OracleAuthenticationMethod)System.Enum.Parse(typeof(OracleAuthenticationMethod), value, true);
			}
			catch (System.ArgumentException)
			{
				throw OracleExceptionFactory.UnsupportedAuthenticationMethodError();
			}
		}

        /// <summary>
        /// Follows the same shortcut-then-Enum.Parse pattern, with NoEncryption as the shortcut
        /// name.
        /// </summary>
        internal static OracleEncryptionMethod ParseEncryptionMethod(string value)
		{
			if (value == "NoEncryption")
			{
				return OracleEncryptionMethod.NoEncryption;
			}
			try
			{
				return (OracleEncryptionMethod)System.Enum.Parse(typeof(OracleEncryptionMethod), value, true);
			}
			catch (System.ArgumentException)
			{
				throw OracleExceptionFactory.UnsupportedEncryptionMethodError();
			}
		}

        /// <summary>
        /// Parses into the framework's X509 StoreLocation enum, so the accepted names are
        /// CurrentUser and LocalMachine in any casing.
        /// </summary>
        internal static StoreLocation ParseCertificateStoreLocation(string value)
        {
            if (value == "CurrentUser")
            {
                return StoreLocation.CurrentUser;
            }
            try
            {
                return (StoreLocation)System.Enum.Parse(typeof(StoreLocation), value, true);
            }
            catch (System.ArgumentException)
            {
                throw OracleExceptionFactory.UnsupportedCertificateStoreLocationError();
            }
        }

        /// <summary>
        /// A failed parse here is reported through the generic invalid-option exception that names
        /// the ref cursor mode key.
        /// </summary>
        internal static OracleRefCursorMode ParseRefCursorMode(string value)
        {
            if (value == "Implicit")
            {
                return OracleRefCursorMode.Implicit;
            }
            try
            {
                return (OracleRefCursorMode)System.Enum.Parse(typeof(OracleRefCursorMode), value, true);
            }
            catch (System.ArgumentException)
            {
                throw MiviTra.Common.ExceptionFactory.CreateInvalidConnectionOption("ref cursor mode");
            }
        }

        /// <summary>
        /// Enum.Parse is called without the ignore-case flag, so names must match member casing
        /// exactly; the bare catch turns any exception from the parse into the provider's
        /// floating-point error.
        /// </summary>
        internal static OracleFloatingPointParameterBehavior ParseFloatingPointBehavior(string value)
        {
            if (value == "Default")
            {
                return OracleFloatingPointParameterBehavior.Default;
            }
            try
            {
                return (OracleFloatingPointParameterBehavior)System.Enum.Parse(typeof(OracleFloatingPointParameterBehavior), value);
            }
            catch
            {
                throw OracleExceptionFactory.UnsupportedFloatingPointParameterBehaviorError();
            }
        }

        internal int GetArraySendSize()
        {
            return this.arraySendSize;
        }

        internal OracleAuthenticationMethod GetAuthenticationMethod()
        {
            return this.authenticationMethod;
        }

        internal OracleBatchUpdateBehavior GetBatchUpdateBehavior()
        {
            return this.batchUpdateBehavior;
        }

        internal StoreLocation GetCertificateStoreLocation()
        {
            return this.certificateStoreLocation;
        }

        internal string GetCredentialsCache()
        {
            return this.credentialsCache;
        }

        internal bool IsServerResultCacheEnabled()
        {
            return this.enableServerResultCache;
        }

        internal int GetFetchArraySize()
        {
            return this.fetchArraySize;
        }

        internal OracleFloatingPointParameterBehavior GetFloatingPointParameterBehavior()
        {
            return this.floatingPointParameterBehavior;
        }

        internal string GetGssClient()
        {
            return this.gssClient;
        }

        internal int GetMaxLobChunkSize()
        {
            return this.maxLobChunkSize;
        }

        internal int GetPacketBufferSize()
        {
            return this.packetBufferSize;
        }

        internal OracleCodePageOverride GetCodePageOverride()
        {
            return this.codePageOverride;
        }

        internal OracleCommitBehavior GetCommitBehavior()
        {
            return this.commitBehavior;
        }

        internal bool IsCursorDescriptionCacheEnabled()
        {
            return this.cursorDescriptionCache;
        }

        internal bool IsProcedureDescriptionCacheEnabled()
        {
            return this.procedureDescriptionCache;
        }

        /// <summary>
        /// sessionTag starts empty and changes only through SetSessionTag; it is not taken from the
        /// connection string.
        /// </summary>
        internal string GetSessionTag()
        {
            return this.sessionTag;
        }

        internal void SetSessionTag(string value)
        {
            this.sessionTag = value;
        }

        internal bool IsNumberAsDouble()
        {
            return this.numberAsDouble;
        }

        /// <summary>
        /// Empty string when the connection was given as explicit address keys; otherwise the data
        /// source name that was looked up.
        /// </summary>
        internal string GetDataSourceName()
        {
            return this.dataSourceName;
        }

        internal bool AreSupportLinksEnabled()
        {
            return this.supportLinks;
        }

        internal OracleRefCursorMode GetRefCursorMode()
        {
            return this.refCursorMode;
        }

        internal string GetTnsNamesFile()
        {
            return this.tnsNamesFile;
        }

        internal OracleUserIDPrivilege GetUserIdPrivilege()
        {
            return this.userIdPrivilege;
        }

        internal int GetWireProtocolMode()
        {
            return this.wireProtocolMode;
        }

        internal int GetWireProtocolVersion()
        {
            return this.wireProtocolVersion;
        }

        internal string GetInitializationString()
        {
            return this.initializationString;
        }

        internal int GetKerberos4b16()
        {
            return this.kerberos4b16;
        }

        /// <summary>
        /// Both TNS results are private fields set only at the end of ApplyOptionValues, so they
        /// stay null until it has completed once.
        /// </summary>
        internal JalroNia.Oracle.TNS.TnsEntry GetTnsConnection()
        {
            return this.tnsEntry;
        }

        internal JalroNia.Oracle.TNS.ConnectDescriptor GetTnsResult()
        {
            return this.connectDescriptor;
        }

        /// <summary>
        /// Returns true for Client, Kerberos, KerberosUserIDPassword, NTLM and ClientO3Logon;
        /// UserIDPassword, O3Logon and any other value fall through to false.
        /// </summary>
        internal override bool GetLegacyMaxNumberOfPools()
		{
			bool result;
            switch (this.authenticationMethod)
			{
			case OracleAuthenticationMethod.Client:
			case OracleAuthenticationMethod.Kerberos:
			case OracleAuthenticationMethod.KerberosUserIDPassword:
			case OracleAuthenticationMethod.NTLM:
			case OracleAuthenticationMethod.ClientO3Logon:
				result = true;
				return result;
			case OracleAuthenticationMethod.UserIDPassword:
			case OracleAuthenticationMethod.O3Logon:
				break;
			default:
				{
				}
				break;
			}
			result = false;
			return result;
		}

        /// <summary>
        /// True only when every bit in flags is set: with workArounds 0x41, flags 0x40 gives true
        /// and flags 0x42 gives false; flags 0 always gives true.
        /// </summary>
        internal bool HasWorkAround(int flags)
		{
			bool result;
			if ((this.workArounds & flags) == flags)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

        /// <summary>
        /// True when none of the bits in flags is set, so for multi-bit masks this is not the
        /// negation of HasWorkAround: with workArounds 0x41 and flags 0x42 both return false. flags
        /// 0 also gives true.
        /// </summary>
        internal bool LacksWorkAround(int flags)
		{
			bool result;
			if ((this.workArounds & flags) == 0)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

        internal const string RevisionTag = "$Revision:   1.39.1.0  $";

        /// <summary>
        /// Inclusive bounds for session data unit, checked only on the explicit address path.
        /// </summary>
        internal const int MinSessionDataUnit = 512;

        internal const int MaxSessionDataUnit = 32767;

        /// <summary>
        /// Inclusive bounds for array send size, checked on every ApplyOptionValues run.
        /// </summary>
        internal const int MinArraySendSize = 32;

        internal const int MaxArraySendSize = 2097151;

		/// <summary>
		/// These option fields are rewritten on each ApplyOptionValues run and read back through
		/// the accessors above.
		/// </summary>
		private int arraySendSize;

		private OracleAuthenticationMethod authenticationMethod;

		private OracleBatchUpdateBehavior batchUpdateBehavior;

        private StoreLocation certificateStoreLocation;

		private OracleCodePageOverride codePageOverride;

		private OracleCommitBehavior commitBehavior;

		private string credentialsCache;

		private bool enableServerResultCache;

		private int fetchArraySize;

		private OracleFloatingPointParameterBehavior floatingPointParameterBehavior;

		private string gssClient;

		private int kerberos4b16;

		private int packetBufferSize;

		private bool cursorDescriptionCache;

		private bool procedureDescriptionCache;

		private int maxLobChunkSize;

		private bool numberAsDouble;

		/// <summary>
		/// Integer bit mask from the work arounds key, default 0, queried with HasWorkAround and
		/// LacksWorkAround.
		/// </summary>
		private int workArounds;

		private string dataSourceName;

		private string tnsNamesFile;

		private string initializationString;

		private OracleRefCursorMode refCursorMode;

		private bool supportLinks;

		private OracleUserIDPrivilege userIdPrivilege;

		private int wireProtocolMode;

		private int wireProtocolVersion;

		private string sessionTag = string.Empty;

        /// <summary>
        /// The resolved address and the first connect descriptor it produced; both are replaced
        /// together at the end of a successful ApplyOptionValues.
        /// </summary>
        private JalroNia.Oracle.TNS.TnsEntry tnsEntry;

        private JalroNia.Oracle.TNS.ConnectDescriptor connectDescriptor;

		/// <summary>
		/// Canonical keyword names registered by the static constructor; ApplyOptionValues reads
		/// options by the same text, written again as literals.
		/// </summary>
		internal sealed class SettingKeys
		{
            public SettingKeys()
			{
			}

            internal const string AlternateServersKey = "alternate servers";

            internal const string ArraySendSizeKey = "array send size";

            internal const string AuthenticationMethodKey = "authentication method";

            internal const string BatchUpdateBehaviorKey = "batch update behavior";

            internal const string CertificateStoreLocationKey = "certificate store location";

			internal const string CodePageOverrideKey = "code page override";

			internal const string CommitBehaviorKey = "commit behavior";

			internal const string CredentialsCacheKey = "credentials cache";

			internal const string CursorDescriptionCacheKey = "cursor description cache";

            internal const string DataSourceKey = "data source";

			internal const string EnableServerResultCacheKey = "enable server result cache";

			internal const string EncryptionMethodKey = "encryption method";

			internal const string FetchArraySizeKey = "fetch array size";

			internal const string FloatingPointParameterBehaviorKey = "floating point parameter behavior";

            internal const string HostKey = "host";

			internal const string GssClientKey = "gss client";

			internal const string InitializationStringKey = "initialization string";

			internal const string Kerberos4b16Key = "kerberos4b16";

			internal const string LoadBalancingKey = "load balancing";

			internal const string MaxLobChunkSizeKey = "max lob chunk size";

			internal const string NumberAsDoubleKey = "number as double";

			internal const string PacketBufferSizeKey = "packet buffer size";

            internal const string PortKey = "port";

			internal const string ProcedureDescriptionCacheKey = "procedure description cache";

			internal const string RefCursorModeKey = "ref cursor mode";

			internal const string SessionDataUnitKey = "session data unit";

			internal const string ServerTypeKey = "server type";

			internal const string ServiceNameKey = "service name";

			internal const string SidKey = "sid";

			internal const string SupportLinksKey = "support links";

			internal const string TnsNamesFileKey = "tnsnames file";

			internal const string UserIdPrivilegeKey = "user id privilege";

			internal const string WorkAroundsKey = "work arounds";

			internal const string WireProtocolModeKey = "wire protocol mode";

			internal const string WireProtocolVersionKey = "wire protocol version";
		}

		/// <summary>
		/// Default values as constants; most match the fallbacks written as literals in
		/// ApplyOptionValues, and DefaultPort and DefaultSessionDataUnit match fallbacks read only
		/// on the explicit address path.
		/// </summary>
		internal sealed class DefaultSettings
		{
            public DefaultSettings()
			{
			}

			internal const string DefaultAlternateServers = "";

            internal const int DefaultArraySendSize = 4096;

            internal const string DefaultAuthenticationMethod = "UserIDPassword";

            internal const string DefaultBatchUpdateBehavior = "ArrayBindWhenPossible";

			internal const string DefaultCertificateStoreLocation = "CurrentUser";

			internal const string DefaultCodePageOverride = "None";

			internal const string DefaultCommitBehavior = "ServerDefault";

			internal const string DefaultCredentialsCache = "";

			internal const bool DefaultCursorDescriptionCache = true;

			internal const string DefaultGssClient = "";

			internal const bool DefaultEnableServerResultCache = false;

			internal const string DefaultEncryptionMethod = "NoEncryption";

			internal const int DefaultFetchArraySize = 64000;

			internal const string DefaultFloatingPointBehavior = "Default";

			internal const string DefaultInitializationString = "";

			internal const string DefaultTnsNamesFile = "";

			internal const string DefaultDataSource = "";

			internal const int DefaultKerberos4b16 = -1;

			internal const bool DefaultServerResultCacheFlag = false;

			internal const int DefaultMaxLobChunkSize = 1048576;

			internal const bool DefaultNumberAsDouble = false;

			internal const int DefaultPacketBufferSize = 16000;

            internal const int DefaultPort = 1521;

			internal const bool DefaultProcedureDescriptionCache = true;

			internal const string DefaultRefCursorMode = "Implicit";

			internal const string DefaultHost = "";

			internal const string DefaultServerType = "";

			/// <summary>
			/// Same text as the value the static constructor assigns to defaultSchemaOptions, and
			/// distinct from DefaultWorkArounds, the integer fallback for the work arounds key.
			/// </summary>
			internal const string DefaultWorkAroundsHex = "0x40";

            internal const int DefaultSessionDataUnit = 8192;

			internal const string DefaultServiceName = "";

			internal const bool DefaultSupportLinks = false;

			internal const string DefaultLoadBalancing = "";

			internal const string DefaultUserIdPrivilege = "None";

			internal const int DefaultWorkArounds = 0;

			internal const int DefaultWireProtocolMode = 1;

			internal const int DefaultWireProtocolVersion = 8;
		}
	}
}
