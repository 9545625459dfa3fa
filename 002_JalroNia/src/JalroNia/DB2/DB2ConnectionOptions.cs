/*
 * Reads the DB2-specific part of a connection string and turns its raw keyword values into typed
 * settings that the driver reads through internal getters. The static constructor registers every
 * canonical keyword and its synonyms with the base options class. After the base class parses the
 * string, ApplyOptionValues reads each value in a fixed order, derives host and port, the DRDA
 * security mechanism and the isolation level, and passes each result through ValidateOptionValue.
 * The order matters: the security mechanism depends on the new password and the password, the
 * descriptor list needs the resolved host, port, database and alternate servers, and DBEncryption
 * rewrites the security mechanism already chosen.
 */
using System;
using System.Data;
using System.Globalization;
using System.Security;
using System.Security.Permissions;

using MiviTra.Common;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
	// sealed because ctor does validation
	sealed internal class DB2ConnectionOptions : ConnectionStringOptions
	{
		internal const string footprint = "$Revision:   1.17  $";

		/// <summary>
		/// Runs once before the type is first used, so every keyword and synonym is registered
		/// before any connection string is parsed through this class.
		/// </summary>
		static DB2ConnectionOptions ()
		{
			// Canonical names come from KeyName and are lowercase words separated by spaces.
			RegisterKeyword (DB2ConnectionOptions.KeyName.AlternateServers);
			RegisterKeyword (DB2ConnectionOptions.KeyName.CatalogIncludesSynonyms);
			RegisterKeyword (DB2ConnectionOptions.KeyName.CatalogSchema);
			RegisterKeyword(DB2ConnectionOptions.KeyName.CharsetFor65535);
			RegisterKeyword (DB2ConnectionOptions.KeyName.CreatePackage);
			RegisterKeyword(DB2ConnectionOptions.KeyName.CurrentFunctionPath);
			RegisterKeyword (DB2ConnectionOptions.KeyName.CurrentSchema);
			RegisterKeyword (DB2ConnectionOptions.KeyName.CursorDescriptionCache);
			RegisterKeyword (DB2ConnectionOptions.KeyName.CursorsWithHold);
			RegisterKeyword (DB2ConnectionOptions.KeyName.DatabaseName);
			RegisterKeyword (DB2ConnectionOptions.KeyName.DefaultQualifier);
			RegisterKeyword (DB2ConnectionOptions.KeyName.DeferPrepare);
			RegisterKeyword (DB2ConnectionOptions.KeyName.DynamicSections);
			RegisterKeyword(DB2ConnectionOptions.KeyName.EncryptionMethod);
			RegisterKeyword(DB2ConnectionOptions.KeyName.Grantee);
			RegisterKeyword(DB2ConnectionOptions.KeyName.GrantExecute);
			RegisterKeyword (DB2ConnectionOptions.KeyName.Host);
			RegisterKeyword (DB2ConnectionOptions.KeyName.IsolationLevel);
			RegisterKeyword(DB2ConnectionOptions.KeyName.LoadBalancing);
			RegisterKeyword (DB2ConnectionOptions.KeyName.NewPassword);
			RegisterKeyword (DB2ConnectionOptions.KeyName.PackageCollection);
			RegisterKeyword (DB2ConnectionOptions.KeyName.PackageOwner);
			RegisterKeyword (DB2ConnectionOptions.KeyName.Port);
			RegisterKeyword (DB2ConnectionOptions.KeyName.AuthenticationMethod);
			RegisterKeyword (DB2ConnectionOptions.KeyName.Server);
			RegisterKeyword (DB2ConnectionOptions.KeyName.SocketBufferSize);
			RegisterKeyword (DB2ConnectionOptions.KeyName.UseColumnLabels);
			RegisterKeyword (DB2ConnectionOptions.KeyName.WorkArounds);
			RegisterKeyword (DB2ConnectionOptions.KeyName.InitializationString);
			RegisterKeyword (DB2ConnectionOptions.KeyName.ProtocolAccountingValues);
			RegisterKeyword (DB2ConnectionOptions.KeyName.XmlDescribeType);
			RegisterKeyword (DB2ConnectionOptions.KeyName.ProtocolVersion);
			RegisterKeyword (DB2ConnectionOptions.KeyName.TcpIpLevel);
			// Synonyms map other spellings onto a canonical key, so both "cache column info" and
			// "cachecolumninfo" set the cursor description cache.
			RegisterSynonym ("cache column info", DB2ConnectionOptions.KeyName.CursorDescriptionCache);
			RegisterSynonym ("cachecolumninfo", DB2ConnectionOptions.KeyName.CursorDescriptionCache);
			RegisterSynonym ("collection", DB2ConnectionOptions.KeyName.PackageCollection);
			RegisterSynonym ("npwd", DB2ConnectionOptions.KeyName.NewPassword);

			// Most synonyms from here on are the canonical name without spaces, so
			// "isolationlevel" and "isolation level" set the same option.
			RegisterSynonym ("database", DB2ConnectionOptions.KeyName.DatabaseName);
			RegisterSynonym ("databasename", DB2ConnectionOptions.KeyName.DatabaseName);
			RegisterSynonym ("current functionpath", DB2ConnectionOptions.KeyName.CurrentFunctionPath);
			RegisterSynonym ("currentfunctionpath", DB2ConnectionOptions.KeyName.CurrentFunctionPath);
			RegisterSynonym ("socketbuffersize", DB2ConnectionOptions.KeyName.SocketBufferSize);
			RegisterSynonym ("isolationlevel", DB2ConnectionOptions.KeyName.IsolationLevel);
			// Both spellings of security mechanism set the authentication method, whose accepted
			// values are listed in ValidateOptionValue.
			RegisterSynonym ("security mechanism", DB2ConnectionOptions.KeyName.AuthenticationMethod);
			RegisterSynonym ("securitymechanism", DB2ConnectionOptions.KeyName.AuthenticationMethod);

			RegisterSynonym ("alternateservers", DB2ConnectionOptions.KeyName.AlternateServers);
			RegisterSynonym ("catalogincludessynonyms", DB2ConnectionOptions.KeyName.CatalogIncludesSynonyms);
			RegisterSynonym ("catalogschema", DB2ConnectionOptions.KeyName.CatalogSchema);
			RegisterSynonym ("charsetfor65535", DB2ConnectionOptions.KeyName.CharsetFor65535);
			RegisterSynonym ("createpackage", DB2ConnectionOptions.KeyName.CreatePackage);
			RegisterSynonym ("currentschema", DB2ConnectionOptions.KeyName.CurrentSchema);
			RegisterSynonym ("cursordescriptioncache", DB2ConnectionOptions.KeyName.CursorDescriptionCache);
			RegisterSynonym ("cursorswithhold", DB2ConnectionOptions.KeyName.CursorsWithHold);
			RegisterSynonym ("defaultqualifier", DB2ConnectionOptions.KeyName.DefaultQualifier);
			RegisterSynonym ("deferprepare", DB2ConnectionOptions.KeyName.DeferPrepare);
			RegisterSynonym ("dynamicsections", DB2ConnectionOptions.KeyName.DynamicSections);
			RegisterSynonym ("encryptionmethod", DB2ConnectionOptions.KeyName.EncryptionMethod);
			RegisterSynonym ("grantexecute", DB2ConnectionOptions.KeyName.GrantExecute);
			RegisterSynonym ("loadbalancing", DB2ConnectionOptions.KeyName.LoadBalancing);
			RegisterSynonym ("newpassword", DB2ConnectionOptions.KeyName.NewPassword);
			RegisterSynonym ("packagecollection", DB2ConnectionOptions.KeyName.PackageCollection);
			RegisterSynonym ("packageowner", DB2ConnectionOptions.KeyName.PackageOwner);
			RegisterSynonym ("authenticationmethod", DB2ConnectionOptions.KeyName.AuthenticationMethod);
			RegisterSynonym ("usecolumnlabels", DB2ConnectionOptions.KeyName.UseColumnLabels);
			RegisterSynonym ("workarounds", DB2ConnectionOptions.KeyName.WorkArounds);
			RegisterSynonym ("initializationstring", DB2ConnectionOptions.KeyName.InitializationString);
			RegisterSynonym ("protocolaccountingvalues", DB2ConnectionOptions.KeyName.ProtocolAccountingValues);
			RegisterSynonym ("xmldescribetype", DB2ConnectionOptions.KeyName.XmlDescribeType);
			RegisterSynonym ("protocolversion", DB2ConnectionOptions.KeyName.ProtocolVersion);
			RegisterSynonym ("tcpiplevel", DB2ConnectionOptions.KeyName.TcpIpLevel);
		}
		
		/// <summary>
		/// Parsing happens in the base constructor, and ApplyOptionValues then derives and
		/// validates the DB2 settings, so a bad value makes construction throw.
		/// </summary>
		internal DB2ConnectionOptions(string connectionString) : base(connectionString)
		{
			this.ApplyOptionValues();
        }

		// The pool manager creates the options empty and parses the string afterwards.
		internal DB2ConnectionOptions() : base()
		{
		}

		/// <summary>
		/// This path follows the parameterless constructor; until ApplyOptionValues runs here,
		/// every DB2 field holds its type default.
		/// </summary>
		internal override void ParseConnectionString(string connectionString)
		{
			base.ParseConnectionString(connectionString);
			this.ApplyOptionValues();
		}

		/// <summary>
		/// ValidateOptionValue switches on key.ToLower(), so these constants must stay lowercase or
		/// their cases will never match.
		/// </summary>
		sealed internal class KeyName
		{
			internal const string AlternateServers = "alternate servers";
			internal const string CatalogIncludesSynonyms = "catalog includes synonyms";
			internal const string CatalogSchema = "catalog schema";
			internal const string CharsetFor65535 = "charset for 65535";
			internal const string CurrentFunctionPath = "current function path";
			internal const string CurrentSchema = "current schema";
			internal const string CreatePackage = "create package";
			internal const string CursorDescriptionCache = "cursor description cache";
			internal const string CursorsWithHold = "cursors with hold";
			internal const string DatabaseName = "database name";
			internal const string DefaultQualifier = "default qualifier";
			internal const string DeferPrepare = "defer prepare";
			internal const string DynamicSections = "dynamic sections";
			internal const string EncryptionMethod = "encryption method";
			internal const string Grantee = "grantee";
			internal const string GrantExecute = "grant execute";
			internal const string Host = "host";
			internal const string IsolationLevel = "isolation level";
			internal const string LoadBalancing = "load balancing";
			internal const string NewPassword = "new password";
			internal const string PackageCollection = "package collection";
			internal const string PackageOwner = "package owner";
			internal const string Port = "port";
			internal const string AuthenticationMethod = "authentication method";
			internal const string Server = "server";
			internal const string SocketBufferSize = "socket buffer size";
			internal const string UseColumnLabels = "use column labels";
			internal const string WorkArounds = "work arounds";
			internal const string InitializationString = "initialization string";
			internal const string ProtocolAccountingValues = "protocol accounting values";
			internal const string XmlDescribeType = "xml describe type";
			internal const string ProtocolVersion = "protocol version";
			internal const string TcpIpLevel = "tcpip level";
		}

		/// <summary>
		/// Fallback values passed to the Get*Value calls in ApplyOptionValues when a keyword is not
		/// set.
		/// </summary>
		sealed internal class Default
		{
			internal const string AlternateServers = "";
			internal const string CatalogSchema = "";
			internal const string CharsetFor65535 = "";
			internal const string CurrentFunctionPath = "";
			internal const bool CatalogIncludesSynonyms = false;
			internal const string CurrentSchema = "";
			internal const bool CursorDescriptionCache = true;
			internal const bool CursorsWithHold = true;
			internal const bool CreatePackage = false;
			internal const string DatabaseName = "";
			internal const string DefaultQualifier = "";
			internal const bool DeferPrepare = true;
			internal const int DynamicSections = 200;
			internal const string EncryptionMethod = "NoEncryption";
			internal const string Grantee = "PUBLIC";
			internal const bool GrantExecute = true;
			internal const string Host = "localhost";
			internal const string IsolationLevel = "ReadCommitted";
			internal const bool LoadBalancing = false;
			internal const string NewPassword = "";
			/// <summary>
			/// The package collection used when the Package Collection keyword is absent.
			/// </summary>
			internal const string PackageCollection = "NULLID";
			internal const string PackageOwner = "";
			internal const int Port = 446;
			internal const string AuthenticationMethod = "ClearText";
			/// <summary>
			/// When Server is not given this fallback is parsed like any server string, so it
			/// yields host localhost and port 446.
			/// </summary>
			internal const string Server = "localhost:446";
			/// <summary>
			/// Must stay within 1 to 2048, the range that ValidateOptionValue enforces for this
			/// key.
			/// </summary>
			internal const int SocketBufferSize = 32;
			internal const bool UseColumnLabels = false;
			internal const int WorkArounds = 0;
			internal const string InitializationString = "";
			internal const string ProtocolAccountingValues = "";
			internal const string XmlDescribeType = "String";
			internal const int ProtocolVersion = 8;
			internal const int TcpIpLevel = 8;
		}

		internal string AlternateServers { get { return this.m_alternateServers; } }

		internal bool CatalogIncludesSynonyms { get { return this.m_catalogIncludesSynonyms; } }

		internal string CatalogSchema { get { return this.m_catalogSchema; } }

		internal string CharsetFor65535 { get { return this.m_charsetFor65535; } }

		internal string CurrentFunctionPath { get { return this.m_currentFunctionPath; } }

		internal string CurrentSchema { get { return this.m_currentSchema; } }

		internal bool CursorDescriptionCache { get { return this.m_cursorDescriptionCache; } }

		internal bool CursorsWithHold { get { return this.m_cursorsWithHold; } }

		internal bool CreatePackage { get { return this.m_createPackage; } }

		/// <summary>
		/// Holds the name after upper-casing, so "sample" is returned as "SAMPLE".
		/// </summary>
		internal string Database { get { return this.m_databaseName; } }

		internal string DefaultQualifier { get { return this.m_defaultQualifier; } }

		internal bool DeferPrepare { get { return this.m_deferPrepare; } }

		/// <summary>
		/// Built at the end of the connection part of ApplyOptionValues from host, port, database,
		/// alternate servers, load balancing and the base retry settings.
		/// </summary>
		internal JalroNia.DB2.DB2ConnectionDescriptorList DescriptorList {	get {return this.m_descriptorList;}	}

		internal int DynamicSections { get { return this.m_dynamicSections; } }

		internal string Grantee { get { return this.m_grantee; } }

		internal bool GrantExecute { get { return this.m_grantExecute; } }
		
		internal string Host { get { return this.m_host; } }

		/// <summary>
		/// The isolation text after surrounding double quotes are trimmed, kept beside the enum
		/// that IsolationLevel returns.
		/// </summary>
		internal string IsolationLevelAsString { get {return this.m_isolationLevel;} }

		/// <summary>
		/// Derived from IsolationLevelAsString; "none", "nocommit" and "no commit" all map to
		/// Unspecified.
		/// </summary>
		internal IsolationLevel IsolationLevel { get { return this.m_isolLvl; } }

		internal bool LoadBalancing { get { return this.m_loadBalancing; } }

		internal string NewPassword { get { return this.m_newPassword; } }

		internal string PackageCollection { get { return this.m_packageCollection; } }

		internal string PackageOwner { get { return this.m_packageOwner; } }

		internal int Port { get { return this.m_port; } }

		/// <summary>
		/// The lowercased, trimmed text given for the authentication method, or "ClearText" when
		/// none was given.
		/// </summary>
		internal string AuthenticationMethodAsString { get { return this.m_authenticationMethod; } }

		/// <summary>
		/// The DRDA security mechanism derived from the authentication method, the passwords and
		/// the encryption method, and not simply a copy of the text.
		/// </summary>
		internal DRDASecMec AuthenticationMethod { get { return this.m_secMec; } }

		internal int SocketBufferSize { get { return this.m_socketBufferSize; } }

		internal bool UseColumnLabels { get { return this.m_useColumnLabels; } }

		internal int WorkArounds { get { return this.m_workArounds; } }

		internal string InitializationString { get { return this.m_initializationString; } }

		internal string ProtocolAccountingValues { get { return this.m_protocolAccountingValues; } }

		// Return the accounting values in an array.
		internal string[] ProtocolAccountingValuesArray 
		{ 
			get 
			{ 
				// An empty value gives a zero-length array instead of one empty item; otherwise
				// the split keeps empty entries, so "a;b;" gives three items and the last is
				// empty.
				if (this.ProtocolAccountingValues == string.Empty)
					return new String[0];
				else
				{
					String[] values;
					char[] delim = {';'};
					values = this.ProtocolAccountingValues.Split(delim);
					return values;
				}
			} 
		}

		/// <summary>
		/// True only when the derived mechanism is KERSEC, which only the Kerberos authentication
		/// method sets.
		/// </summary>
		internal bool IntegratedSecurity { get { return (this.AuthenticationMethod == DRDASecMec.KERSEC); } }

		internal DB2EncryptionMethod EncryptionMethod { get { return this.m_encryptionMethod; } }

		internal string EncryptionMethodAsString 
		{
			get 
			{
				// ApplyOptionValues sets only these two values, so every case other than
				// DBEncryption reports "NoEncryption".
				if( this.m_encryptionMethod == DB2EncryptionMethod.DBEncryption )
					return "DBEncryption";
				else if( this.m_encryptionMethod == DB2EncryptionMethod.NoEncryption )
					return "NoEncryption";
				else
					return "NoEncryption";
			}
		}

		/// <summary>
		/// "String" or "Clob" in any case gives Clob; "Binary", "Blob" or an empty value gives
		/// Blob, so the default "String" describes XML as Clob.
		/// </summary>
		internal DB2DbType XmlDescribeType { get { if (this.m_xmlDescribeType != null) if (this.m_xmlDescribeType.Equals("Clob",StringComparison.InvariantCultureIgnoreCase)  || this.m_xmlDescribeType.Equals("String", StringComparison.InvariantCultureIgnoreCase))  return DB2DbType.Clob;  return DB2DbType.Blob; } }
		internal int ProtocolVersion { get { return this.m_protocolVersion; } }
		internal int TcpIpLevel { get { return this.m_tcpIpLevel; } }

		/// <summary>
		/// Static, so it takes the key and a boxed value and not the instance fields; value must be
		/// boxed with the type each case casts to, or the cast throws InvalidCastException. Keys
		/// that have no case, such as alternate servers, accept any value.
		/// </summary>
		internal static void ValidateOptionValue (string key, object value)
		{
			bool throwInvalidValue = false;
			bool throwRequired = false;

			// The key is lowercased before it is matched, so mixed-case keys reach the same cases
			// as the lowercase KeyName constants.
			switch (key.ToLower())
			{
				case DB2ConnectionOptions.KeyName.Host:
					break;

				// Accepts 0 through 65535 inclusive; a port of 70000 parsed from a Server string
				// is rejected here.
				case DB2ConnectionOptions.KeyName.Port:
					if ((int) value < 0 || (int) value > 65535)
						throwInvalidValue = true;
					break;

				case DB2ConnectionOptions.KeyName.Server:
					break;

				// Null and empty both count as missing, and the error reports the key as a
				// required property instead of an invalid one.
				case DB2ConnectionOptions.KeyName.DatabaseName:
					if (value == null || ((string) value).Length == 0)
						throwRequired = true;
					break;
				
				// The user id is checked under this literal key only when the security mechanism
				// needs it, which ApplyOptionValues decides.
				case "user id":
					if (value == null || ((string) value).Length == 0)
						throwRequired = true;
					break;
				
				case DB2ConnectionOptions.KeyName.NewPassword:
					break;

				// Values of 0 or 1 throw at once with the "2 or more" hint, and the default of 200
				// passes.
				case DB2ConnectionOptions.KeyName.DynamicSections:
					if ((int)value < 2)
						throw DB2Exception.CreateReasonException(DB2ExceptionReason.CONNECTION_PROP_INVALID, key, "2 or more");
					break;

				// Both the descriptive spellings and the short names are accepted, compared
				// without regard to case; an empty value is allowed because ApplyOptionValues then
				// stores "ClearText".
				case DB2ConnectionOptions.KeyName.AuthenticationMethod:
					if (value == null || ((string) value).Length == 0
						|| ((string) value).Equals("no encryption", StringComparison.InvariantCultureIgnoreCase)
						|| ((string) value).Equals("encrypt password", StringComparison.InvariantCultureIgnoreCase)
						|| ((string) value).Equals("encrypt userid and password", StringComparison.InvariantCultureIgnoreCase)
						|| ((string) value).Equals("ClearText", StringComparison.InvariantCultureIgnoreCase)
						|| ((string) value).Equals("Client", StringComparison.InvariantCultureIgnoreCase)
						|| ((string) value).Equals("EncryptedPassword", StringComparison.InvariantCultureIgnoreCase)
						|| ((string) value).Equals("EncryptedUIDPassword", StringComparison.InvariantCultureIgnoreCase)
						|| ((string) value).Equals("Kerberos", StringComparison.InvariantCultureIgnoreCase))
					{
						// valid values
					}
					else
						throw DB2Exception.CreateReasonException(DB2ExceptionReason.SECMEC_INVALID);
					break;

				// The comparison ignores case but not spaces inside the text, so " serializable"
				// with a leading space is rejected.
				case DB2ConnectionOptions.KeyName.IsolationLevel:
					// The list must match the mapping in ApplyOptionValues. A value
					// accepted here but not mapped there would leave the enum at its previous
					// value.
					if (((string) value).Equals("readuncommitted", StringComparison.InvariantCultureIgnoreCase) ||
						((string)value).Equals("readcommitted", StringComparison.InvariantCultureIgnoreCase) ||
						((string)value).Equals("repeatableread", StringComparison.InvariantCultureIgnoreCase) ||
						((string)value).Equals("serializable", StringComparison.InvariantCultureIgnoreCase) ||
						((string)value).Equals("none", StringComparison.InvariantCultureIgnoreCase) ||
						((string)value).Equals("nocommit", StringComparison.InvariantCultureIgnoreCase) ||
						((string)value).Equals("no commit", StringComparison.InvariantCultureIgnoreCase))
					{
						// valid values
					}
					else
						throw DB2Exception.CreateReasonException(DB2ExceptionReason.INVALID_TRANSACTION_LEVEL, (string)value);
					break;

				// Throws directly with the range hint instead of setting the shared invalid-value
				// flag.
				case DB2ConnectionOptions.KeyName.SocketBufferSize:
					if ((int) value < 1 || (int) value > 2048)
						throw DB2Exception.CreateReasonException(DB2ExceptionReason.CONNECTION_PROP_INVALID, key, "1 to 2048 (Kb)");
					break;

				// Null and empty are accepted; the XmlDescribeType property then returns Blob for
				// them.
				case DB2ConnectionOptions.KeyName.XmlDescribeType:
					string xmldescribetype = (string)value;
					if (xmldescribetype == null || xmldescribetype.Length == 0
						|| xmldescribetype.Equals("Binary", StringComparison.InvariantCultureIgnoreCase)
						|| xmldescribetype.Equals("String", StringComparison.InvariantCultureIgnoreCase)
						|| xmldescribetype.Equals("Blob", StringComparison.InvariantCultureIgnoreCase)
						|| xmldescribetype.Equals("Clob", StringComparison.InvariantCultureIgnoreCase))
					{
						// valid values
					}
					else
						throwInvalidValue = true;
					break;

				// Only 6, 7 and 8 are accepted, and 8 is the default.
				case DB2ConnectionOptions.KeyName.ProtocolVersion:
					int protocolversion = (int)value ;
					if (((int)protocolversion == 6) || (protocolversion == 7) || (protocolversion == 8))
					{
						// valid values
					}
					else
						throwInvalidValue = true;
					break;

				// Only 8 and 17 are accepted; any other level sets the invalid-value flag.
				case DB2ConnectionOptions.KeyName.TcpIpLevel:
					int tcpiplevel = (int)value ;
					if ((tcpiplevel == 8) || (tcpiplevel == 17))
					{
						// valid values
					}
					else
						throwInvalidValue = true;
					break;
			}
			// Flag-based failures are raised here, after the switch, while the dynamic section,
			// authentication, isolation and socket buffer checks throw from inside their cases.
			if (throwInvalidValue)
				throw CEM.CreateInvalidConnectionOption(key);
			if (throwRequired)
				throw DB2Exception.CreateReasonException(DB2ExceptionReason.CONNECTION_PROP_REQUIRED, key);
		}
		
		/// <summary>
		/// Calls the base first so that shared values such as the password, user id, pooling and
		/// retry settings are available before the DB2 settings that depend on them are derived.
		/// </summary>
		protected override void ApplyOptionValues()
		{
			base.ApplyOptionValues();
			// get values of non-key/value settable options
			// Host
			string host = this.GetStringValue(DB2ConnectionOptions.KeyName.Host, null);
			// Host and Port use null fallbacks so a null result shows the key was not given, while
			// Server falls back to "localhost:446".
			string port = this.GetStringValue(DB2ConnectionOptions.KeyName.Port, null);
			string server = this.GetStringValue(DB2ConnectionOptions.KeyName.Server, 
				DB2ConnectionOptions.Default.Server);

			// Host and Port take priority over Server: with Port 50000 and no Host, the host
			// becomes localhost and any Server value is ignored.
			if (host != null || port != null)
			{
				if (host == null)
					this.m_host = "localhost";
				else
					this.m_host = host;
				// The port is read again as an integer only when Port was given; otherwise the
				// default of 446 is used.
				if (port == null)
					this.m_port = DB2ConnectionOptions.Default.Port;
				else
					this.m_port = this.GetIntValue(DB2ConnectionOptions.KeyName.Port, DB2ConnectionOptions.Default.Port);
			}
			else if (server.Length > 0)
			{
				//parse "the host:port" string
				int pos = server.IndexOf(':');
				// A Server value of "db2srv:50000" splits at the first colon into host "db2srv"
				// and port 50000.
				if (pos != -1)
				{
					this.m_host = server.Substring(0, pos);
					int srvport;
					try
					{
						// Invariant culture and NumberStyles.Integer allow a sign and surrounding
						// spaces, so "-1" parses and is then rejected by the port range check.
						srvport = Int32.Parse(server.Substring(pos + 1), NumberStyles.Integer, CultureInfo.InvariantCulture);
					}
					catch (FormatException e)
					{
						// A value such as "db2srv:abc" is reported as an invalid Server option,
						// with the parse error kept as the inner exception.
						throw CEM.CreateInvalidConnectionOptionWithInner(DB2ConnectionOptions.KeyName.Server, e);
					}
					catch (OverflowException e)
					{
						throw CEM.CreateInvalidConnectionOptionWithInner(DB2ConnectionOptions.KeyName.Server, e);
					}
					this.m_port = srvport;
				}
				else
				{
					// Without a colon the whole value is the host name and the default port of 446
					// is used.
					this.m_host = server;
					this.m_port = DB2ConnectionOptions.Default.Port;
				}
			}
			else
				// Exception to state either 'Host' or 'Server' keyword should be present
				throw DB2Exception.CreateReasonException(DB2ExceptionReason.CONNECTION_PROP_REQUIRED, "host");
			// Validation runs after derivation, so the range check applies to the port however it
			// was obtained.
			ValidateOptionValue(DB2ConnectionOptions.KeyName.Host, m_host);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.Port, m_port);

			// Database name
			this.m_databaseName = this.GetStringValue(DB2ConnectionOptions.KeyName.DatabaseName, DB2ConnectionOptions.Default.DatabaseName);
			// The empty default makes a missing database name fail here as a required property.
			ValidateOptionValue(DB2ConnectionOptions.KeyName.DatabaseName, m_databaseName);
			// Upper-casing happens only after validation, so the validation above sees the value
			// as it was typed.
			this.m_databaseName = m_databaseName.ToUpper();

			// NewPassword
			this.m_newPassword = this.GetStringValue(DB2ConnectionOptions.KeyName.NewPassword, DB2ConnectionOptions.Default.NewPassword);
			// When the pooling keyword is absent, giving a new password turns pooling off; when
			// pooling is given and true, a new password throws NPWD_NOT_SUPPORTED_FOR_POOLING.
			if (this.GetValue("pooling") == null)
			{
				if ((this.m_newPassword != null) && (this.m_newPassword != String.Empty))
					this.pooling = false;
			}
			else
			{
				if (((this.m_newPassword != null) && (this.m_newPassword != String.Empty)) && this.pooling)
					throw DB2Exception.CreateReasonException(DB2ExceptionReason.NPWD_NOT_SUPPORTED_FOR_POOLING);
			}
			ValidateOptionValue(DB2ConnectionOptions.KeyName.NewPassword, m_newPassword);

			// AuthenticationMethod
			string authenticationMethod = this.GetStringValue(DB2ConnectionOptions.KeyName.AuthenticationMethod, null);
			// A null or empty value leads to the default branch below, which derives the mechanism
			// from the passwords alone.
			if (authenticationMethod != null && authenticationMethod.Length > 0)
			{
				// Normalizes input such as ' "ClearText" ' to "cleartext", so the plain Equals
				// checks for the spaced spellings work without ignoring case.
				authenticationMethod = authenticationMethod.ToLower().Trim().Trim(new char[]{'\"'});
				if (authenticationMethod.Equals("ClearText", StringComparison.InvariantCultureIgnoreCase) ||
					authenticationMethod.Equals("no encryption"))
				{
					// For ClearText the mechanism depends on which secrets are present: a new
					// password gives USRIDNWPWD, else a password gives USRIDPWD, else USRIDONL.
					if (this.m_newPassword != null && this.m_newPassword.Length > 0) //NewPassword is set
						this.m_secMec = DRDASecMec.USRIDNWPWD;
					else if (this.GetPassword() != null && this.GetPassword().Length > 0)
						this.m_secMec = DRDASecMec.USRIDPWD;
					else
						this.m_secMec = DRDASecMec.USRIDONL;
				}
				else if (authenticationMethod.Equals("EncryptedPassword", StringComparison.InvariantCultureIgnoreCase) ||
						 authenticationMethod.Equals("encrypt password")) 
				{
					// EncryptedPassword starts as USRENCPWD and becomes EUSRIDNWPWD when a new
					// password is present.
					this.m_secMec = DRDASecMec.USRENCPWD;
					if (this.m_newPassword != null && this.m_newPassword.Length > 0)
						this.m_secMec = DRDASecMec.EUSRIDNWPWD;
				} 
				else if (authenticationMethod.Equals("EncryptedUIDPassword", StringComparison.InvariantCultureIgnoreCase) ||
						 authenticationMethod.Equals("encrypt userid and password"))
				{
					if (this.m_newPassword != null && this.m_newPassword.Length > 0)
						this.m_secMec = DRDASecMec.EUSRIDNWPWD;
					else
						this.m_secMec = DRDASecMec.EUSRIDPWD;
				} 
				else if (authenticationMethod.Equals("Kerberos", StringComparison.InvariantCultureIgnoreCase))
				{
					// Kerberos needs no user id, as the check after validation shows.
					this.m_secMec = DRDASecMec.KERSEC;
				}
				else if (authenticationMethod.Equals("Client", StringComparison.InvariantCultureIgnoreCase))
				{
					// Client gives USRIDONL, so the user id check below is skipped for it.
					this.m_secMec = DRDASecMec.USRIDONL;
				}
				// An unrecognised method reaches this line without setting the mechanism, and the
				// validation call that follows then throws SECMEC_INVALID.
				this.m_authenticationMethod = authenticationMethod;
			}
			else
			{
				// Mirrors the ClearText branch, so leaving the option empty behaves like choosing
				// ClearText.
				if (this.m_newPassword != null && this.m_newPassword.Length > 0)
					this.m_secMec = DRDASecMec.USRIDNWPWD;
				else if (this.GetPassword() != null && this.GetPassword().Length > 0)
					this.m_secMec = DRDASecMec.USRIDPWD;
				else
					this.m_secMec = DRDASecMec.USRIDONL;
				this.m_authenticationMethod = DB2ConnectionOptions.Default.AuthenticationMethod;
			}
			ValidateOptionValue(DB2ConnectionOptions.KeyName.AuthenticationMethod, m_authenticationMethod);
			// A user id is required for every mechanism except KERSEC and USRIDONL; with ClearText
			// and a password, for example, an empty user id throws.
			if (m_secMec != DRDASecMec.KERSEC && m_secMec != DRDASecMec.USRIDONL)
			{
				ValidateOptionValue("user id", this.GetUserId());
			}

			// DynamicSections
			this.m_dynamicSections = this.GetIntValue(DB2ConnectionOptions.KeyName.DynamicSections, DB2ConnectionOptions.Default.DynamicSections);
			// Rejects values below 2; the default of 200 passes.
			ValidateOptionValue(DB2ConnectionOptions.KeyName.DynamicSections, m_dynamicSections);

			// IsolationLevel
			this.m_isolationLevel = this.GetStringValue(DB2ConnectionOptions.KeyName.IsolationLevel, DB2ConnectionOptions.Default.IsolationLevel);
			// Only double quotes are trimmed, so the text is matched case-insensitively but
			// otherwise as given.
			this.m_isolationLevel = m_isolationLevel.Trim(new char[]{'\"'});
			// A value matching none of these branches leaves the enum unchanged, and the
			// validation below then throws INVALID_TRANSACTION_LEVEL.
			if (m_isolationLevel.ToLower().Equals("readuncommitted")) 
				this.m_isolLvl = IsolationLevel.ReadUncommitted;
			else if (m_isolationLevel.ToLower().Equals("readcommitted")) 
				this.m_isolLvl = IsolationLevel.ReadCommitted;
			else if (m_isolationLevel.ToLower().Equals("repeatableread")) 
				this.m_isolLvl = IsolationLevel.RepeatableRead;
			else if (m_isolationLevel.ToLower().Equals("serializable")) 
				this.m_isolLvl = IsolationLevel.Serializable;
			else if (m_isolationLevel.ToLower().Equals("none") || m_isolationLevel.ToLower().Equals("nocommit")
				|| m_isolationLevel.ToLower().Equals("no commit")) 
				this.m_isolLvl = IsolationLevel.Unspecified;
			ValidateOptionValue(DB2ConnectionOptions.KeyName.IsolationLevel, m_isolationLevel);

			// SocketBufferSize
			this.m_socketBufferSize = this.GetIntValue(DB2ConnectionOptions.KeyName.SocketBufferSize, DB2ConnectionOptions.Default.SocketBufferSize);
			// Rejects sizes outside 1 to 2048.
			ValidateOptionValue(DB2ConnectionOptions.KeyName.SocketBufferSize, m_socketBufferSize);

			// Alternate servers
			this.m_alternateServers = this.GetStringValue(DB2ConnectionOptions.KeyName.AlternateServers, DB2ConnectionOptions.Default.AlternateServers);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.AlternateServers, this.m_alternateServers);
			// These are read here because the descriptor list built next needs them, together with
			// host, port and database, all of which must already be resolved.
			this.m_loadBalancing = this.GetBoolValue(DB2ConnectionOptions.KeyName.LoadBalancing, DB2ConnectionOptions.Default.LoadBalancing);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.LoadBalancing, m_loadBalancing);

			// Initialise the collection containing all the descriptors, indexed by priority number
			m_descriptorList = new DB2ConnectionDescriptorList(this.m_host,this.m_port,this.m_databaseName,this.m_alternateServers,this.m_loadBalancing,GetConnectionRetryCount(),GetConnectionRetryDelay());

			// DefaultQualifier
			this.m_defaultQualifier = this.GetStringValue(DB2ConnectionOptions.KeyName.DefaultQualifier, GetUserId().ToUpper());
			// The fallback is the upper-cased user id, and GetUserId is called even when the
			// Default Qualifier keyword is given.
			ValidateOptionValue(DB2ConnectionOptions.KeyName.DefaultQualifier, this.m_defaultQualifier);
			
			// PackageOwner
			this.m_packageOwner = this.GetStringValue(DB2ConnectionOptions.KeyName.PackageOwner, GetUserId().ToUpper());
			// Like the default qualifier, the fallback is the upper-cased user id.
			ValidateOptionValue(DB2ConnectionOptions.KeyName.PackageOwner, this.m_packageOwner);
			
			// CatalogIncludesSynonyms
			this.m_catalogIncludesSynonyms = this.GetBoolValue(DB2ConnectionOptions.KeyName.CatalogIncludesSynonyms, DB2ConnectionOptions.Default.CatalogIncludesSynonyms);
			// ValidateOptionValue has no case for this key or for the keys validated after it up
			// to the accounting values, so these calls accept any value.
			ValidateOptionValue(DB2ConnectionOptions.KeyName.CatalogIncludesSynonyms, this.m_catalogIncludesSynonyms);

			// CatalogSchema
			this.m_catalogSchema = this.GetStringValue(DB2ConnectionOptions.KeyName.CatalogSchema, DB2ConnectionOptions.Default.CatalogSchema);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.CatalogSchema, this.m_catalogSchema);
			
			// CharsetFor65535
			this.m_charsetFor65535 = this.GetStringValue(DB2ConnectionOptions.KeyName.CharsetFor65535, DB2ConnectionOptions.Default.CharsetFor65535);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.CharsetFor65535, this.m_charsetFor65535);
			
			// CurrentFunctionPath
			this.m_currentFunctionPath = this.GetStringValue(DB2ConnectionOptions.KeyName.CurrentFunctionPath, DB2ConnectionOptions.Default.CurrentFunctionPath);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.CurrentFunctionPath, this.m_currentFunctionPath);
			
			// CurrentSchema
			this.m_currentSchema = this.GetStringValue(DB2ConnectionOptions.KeyName.CurrentSchema, DB2ConnectionOptions.Default.CurrentSchema);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.CurrentSchema, this.m_currentSchema);

			// CursorDescriptionCache 
			this.m_cursorDescriptionCache = this.GetBoolValue(DB2ConnectionOptions.KeyName.CursorDescriptionCache, DB2ConnectionOptions.Default.CursorDescriptionCache);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.CursorDescriptionCache, this.m_cursorDescriptionCache);
			
			// CursorsWithHold
			this.m_cursorsWithHold = this.GetBoolValue(DB2ConnectionOptions.KeyName.CursorsWithHold, DB2ConnectionOptions.Default.CursorsWithHold);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.CursorsWithHold, this.m_cursorsWithHold);

			// CreatePackage
			this.m_createPackage = this.GetBoolValue(DB2ConnectionOptions.KeyName.CreatePackage, DB2ConnectionOptions.Default.CreatePackage);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.CreatePackage, this.m_createPackage);

			// DeferPrepare
			this.m_deferPrepare = this.GetBoolValue(DB2ConnectionOptions.KeyName.DeferPrepare, DB2ConnectionOptions.Default.DeferPrepare);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.DeferPrepare, this.m_deferPrepare);

			// Grantee
			this.m_grantee = this.GetStringValue(DB2ConnectionOptions.KeyName.Grantee, DB2ConnectionOptions.Default.Grantee);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.Grantee, this.m_grantee);

			// GrantExecute
			this.m_grantExecute = this.GetBoolValue(DB2ConnectionOptions.KeyName.GrantExecute, DB2ConnectionOptions.Default.GrantExecute);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.GrantExecute, this.m_grantExecute);

			// PackageCollection
			this.m_packageCollection = this.GetStringValue(DB2ConnectionOptions.KeyName.PackageCollection, DB2ConnectionOptions.Default.PackageCollection);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.PackageCollection, this.m_packageCollection);
			
			// UseColumnLabels
			this.m_useColumnLabels = this.GetBoolValue(DB2ConnectionOptions.KeyName.UseColumnLabels, DB2ConnectionOptions.Default.UseColumnLabels);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.UseColumnLabels, this.m_useColumnLabels);
			
			// WorkArounds
			this.m_workArounds = this.GetIntValue(DB2ConnectionOptions.KeyName.WorkArounds, DB2ConnectionOptions.Default.WorkArounds);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.WorkArounds, this.m_workArounds);
			
			// InitializationString
			this.m_initializationString = this.GetStringValue(DB2ConnectionOptions.KeyName.InitializationString, DB2ConnectionOptions.Default.InitializationString);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.InitializationString, this.m_initializationString);
			
			// ProtocolAccountingValues
			this.m_protocolAccountingValues = this.GetStringValue(DB2ConnectionOptions.KeyName.ProtocolAccountingValues, DB2ConnectionOptions.Default.ProtocolAccountingValues);
			ValidateOptionValue(DB2ConnectionOptions.KeyName.ProtocolAccountingValues, this.m_protocolAccountingValues);

			// EncryptionMethod
			string encMethod = this.GetStringValue(DB2ConnectionOptions.KeyName.EncryptionMethod, DB2ConnectionOptions.Default.EncryptionMethod);
			// Only "DBEncryption" in any case selects data encryption; every other text quietly
			// means NoEncryption.
			if (encMethod.Equals("DBEncryption",StringComparison.InvariantCultureIgnoreCase))
				this.m_encryptionMethod = DB2EncryptionMethod.DBEncryption;
			else
				this.m_encryptionMethod = DB2EncryptionMethod.NoEncryption;
			ValidateOptionValue(DB2ConnectionOptions.KeyName.EncryptionMethod, this.m_encryptionMethod);

			// DBEncryption upgrades the mechanism already chosen: EncryptedUIDPassword and
			// EncryptedPassword become EUSRPWDDTA, ClearText with a password becomes EUSRIDDTA,
			// and a new password with encryption becomes EUSRNPWDDTA. Kerberos, Client, ClearText
			// without a password and ClearText with a new password throw.
			if( this.m_encryptionMethod == DB2EncryptionMethod.DBEncryption )
			{
				if( this.m_secMec == DRDASecMec.EUSRIDPWD ) this.m_secMec = DRDASecMec.EUSRPWDDTA;
				else if( this.m_secMec == DRDASecMec.USRENCPWD ) this.m_secMec = DRDASecMec.EUSRPWDDTA;
				else if( this.m_secMec == DRDASecMec.USRIDPWD ) this.m_secMec = DRDASecMec.EUSRIDDTA;
				else if( this.m_secMec == DRDASecMec.EUSRIDNWPWD ) this.m_secMec = DRDASecMec.EUSRNPWDDTA;
				else throw DB2Exception.CreateInternalException("Cannot use DBEncryption unless Authentication Method is set either to EncryptedUIDPassword, EncryptedPassword or ClearText");
			}

			// XmlDescribeType
			m_xmlDescribeType = this.GetStringValue(DB2ConnectionOptions.KeyName.XmlDescribeType, DB2ConnectionOptions.Default.XmlDescribeType);
			// Accepted values are Binary, String, Blob, Clob or empty; the getter later reduces
			// them to Clob or Blob.
			ValidateOptionValue(DB2ConnectionOptions.KeyName.XmlDescribeType, m_xmlDescribeType);

			// ProtocolVersion
			this.m_protocolVersion = this.GetIntValue(DB2ConnectionOptions.KeyName.ProtocolVersion, DB2ConnectionOptions.Default.ProtocolVersion);
			// Only protocol versions 6, 7 and 8 pass.
			ValidateOptionValue(DB2ConnectionOptions.KeyName.ProtocolVersion, m_protocolVersion);

			// TcpIpLevel
			this.m_tcpIpLevel = this.GetIntValue(DB2ConnectionOptions.KeyName.TcpIpLevel, DB2ConnectionOptions.Default.TcpIpLevel);
			// Only TCP/IP levels 8 and 17 pass.
			ValidateOptionValue(DB2ConnectionOptions.KeyName.TcpIpLevel, m_tcpIpLevel);
		}

		/// <summary>
		/// Starts from an empty permission set and adds one DB2Permission built from these options.
		/// </summary>
		protected internal override PermissionSet GetPermissionSet()
		{
			PermissionSet permset = new PermissionSet(PermissionState.None);
			permset.AddPermission(new DB2Permission(this));
			return permset;
		}
		
		/// <summary>
		/// Marks the new password as sensitive along with whatever the base class treats as
		/// sensitive; the match is exact against the lowercase canonical name.
		/// </summary>
		protected override bool IsSensitiveKey(string keyName)
		{
			if (keyName == DB2ConnectionOptions.KeyName.NewPassword)
				return true;
			return base.IsSensitiveKey(keyName);
		}
		
		private string m_alternateServers;
		private bool m_catalogIncludesSynonyms;
		private string m_catalogSchema;
		private string m_charsetFor65535;
		private string m_currentFunctionPath;
		private string m_currentSchema;
		private bool m_cursorDescriptionCache;
		private bool m_cursorsWithHold;
		private bool m_createPackage;
		private string m_databaseName;
		private string m_defaultQualifier;
		private bool m_deferPrepare;
		private int m_dynamicSections;
		private string m_grantee;
		private bool m_grantExecute; 
		private string m_host;
		/// <summary>
		/// The raw isolation text, kept beside the enum field derived from it.
		/// </summary>
		private string m_isolationLevel;
		/// <summary>
		/// Stays at its type default when the isolation text matches no branch, but validation
		/// throws in that case.
		/// </summary>
		private IsolationLevel m_isolLvl;
		private bool m_loadBalancing;
		private string m_newPassword;
		private string m_packageCollection;
		private string m_packageOwner;
		private int m_port;
		/// <summary>
		/// Set by the authentication branches and then possibly replaced by the DBEncryption
		/// upgrade.
		/// </summary>
		private DRDASecMec m_secMec;
		/// <summary>
		/// Stored lowercased, which is why the validation compares without regard to case.
		/// </summary>
		private string m_authenticationMethod;
		private int m_socketBufferSize;
		private bool m_useColumnLabels;
		private int m_workArounds;
		private string m_initializationString;
		private string m_protocolAccountingValues;
		private DB2EncryptionMethod m_encryptionMethod;
		private	string m_xmlDescribeType;
		private	int m_protocolVersion;
		private	int m_tcpIpLevel;

		/// <summary>
		/// Replaced with a new list each time ApplyOptionValues runs.
		/// </summary>
		private DB2ConnectionDescriptorList m_descriptorList;
	}
}
