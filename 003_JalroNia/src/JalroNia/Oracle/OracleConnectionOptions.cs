//
// OracleConnectionOptions
//

using System;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;

using MiviTra.Common;
using JalroNia.Oracle.TNS;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Turns an Oracle connection string into typed settings and a TnsDescriptionList once, when
	/// the object is built. The getters below only return what ValidateConnectionString stored.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class OracleConnectionOptions : CommonConnectionOptions
	{
		internal const string footprint = "$Revision:   1.5  $";

		private int					m_fetchArraySize;
		private int					m_packetBufferSize;
		private bool				m_cursorDescriptionCache;
		private bool				m_procedureDescriptionCache;
		private bool				m_numberAsDouble;
		private int					m_workArounds;
		private string				m_dataSource;
		private string				m_tnsnamesFile;
		private string				m_initializationString;
		private int					m_wireProtocolMode;
		private int					m_sessionDataUnit;
		private TnsDescriptionList	m_descriptionList;
		private OracleBatchUpdateBehavior m_batchUpdateBehavior;
		private string				m_newPassword;

		/// <summary>
		/// Registers every keyword this class accepts. It also registers "server name" and "sdu" as
		/// synonyms of "data source" and "session data unit", so either spelling is read into the
		/// same option.
		/// </summary>
		static OracleConnectionOptions()
		{
			// Create sorted array of valid keys.
			AddKey(OracleConnectionOptions.KeyName.AlternateServers);
			AddKey(OracleConnectionOptions.KeyName.BatchUpdateBehavior);
			AddKey(OracleConnectionOptions.KeyName.CursorDescriptionCache);
			AddKey(OracleConnectionOptions.KeyName.DataSource);
			AddKey(OracleConnectionOptions.KeyName.FetchArraySize);
			AddKey(OracleConnectionOptions.KeyName.Host);
			AddKey(OracleConnectionOptions.KeyName.InitializationString);
			AddKey(OracleConnectionOptions.KeyName.LoadBalancing);
			AddKey(OracleConnectionOptions.KeyName.NumberAsDouble);
			AddKey(OracleConnectionOptions.KeyName.PacketBufferSize);
			AddKey(OracleConnectionOptions.KeyName.Port);
			AddKey(OracleConnectionOptions.KeyName.ProcedureDescriptionCache);
			AddKey(OracleConnectionOptions.KeyName.ServerType);
			AddKey(OracleConnectionOptions.KeyName.SessionDataUnit);
			AddKey(OracleConnectionOptions.KeyName.ServiceName);
			AddKey(OracleConnectionOptions.KeyName.SID);
			AddKey(OracleConnectionOptions.KeyName.TNSNamesFile);
			AddKey(OracleConnectionOptions.KeyName.WorkArounds);
			AddKey(OracleConnectionOptions.KeyName.WireProtocolMode);

			// Create sorted list of synonym dictionaries.
			AddSynonym("server name",   KeyName.DataSource);
			AddSynonym("sdu",			KeyName.SessionDataUnit);
		}

		internal OracleConnectionOptions(string connectionString) : base(connectionString)
		{
			// Every check below throws from the constructor, so no instance is ever returned with
			// options that failed validation.
			ValidateConnectionString();
		}

		override protected void ValidateConnectionString()
		{
			// The base checks run first, and they hold ConnectionRetryCount and
			// ConnectionRetryDelay, which are used at the end of this method.
			base.ValidateConnectionString();

			// If 'data source' is defined, it is an error for any of these
			// keywords to occur in the connection string:
			//
			//		host, port, service name, sid, server type, alternate servers, load balancing
			string	host				= ConvertValueToString	(KeyName.Host,					null);
			string	port				= ConvertValueToString	(KeyName.Port,					null);
			string	sid					= ConvertValueToString	(KeyName.SID,					null);
			string	serviceName			= ConvertValueToString	(KeyName.ServiceName,			null);
			string	serverType			= ConvertValueToString	(KeyName.ServerType,			null);
			string	dataSourceKeyword	= ConvertValueToString	(KeyName.DataSource,			null);
			string	loadBalancing		= ConvertValueToString	(KeyName.LoadBalancing,			null);
			string	alternateServers	= ConvertValueToString	(KeyName.AlternateServers,		null);
			
			// Convert other options
			m_fetchArraySize				= ConvertValueToInt32	(KeyName.FetchArraySize,		Default.FetchArraySize);
			m_packetBufferSize				= ConvertValueToInt32	(KeyName.PacketBufferSize,		Default.PacketBufferSize);
			m_cursorDescriptionCache		= ConvertValueToBoolean	(KeyName.CursorDescriptionCache,Default.CursorDescriptionCache);
			m_procedureDescriptionCache		= ConvertValueToBoolean	(KeyName.ProcedureDescriptionCache,Default.ProcedureDescriptionCache);
			m_numberAsDouble				= ConvertValueToBoolean	(KeyName.NumberAsDouble,		Default.NumberAsDouble);
			m_workArounds					= ConvertValueToInt32	(KeyName.WorkArounds,			Default.WorkArounds);
			m_tnsnamesFile					= ConvertValueToString	(KeyName.TNSNamesFile,			Default.TNSNamesFile);
			m_initializationString			= ConvertValueToString	(KeyName.InitializationString,	Default.InitializationString);

			m_batchUpdateBehavior			= ConvertValueToBatchUpdateBehavior();
			m_wireProtocolMode				= ConvertValueToInt32(KeyName.WireProtocolMode, Default.WireProtocolMode);
			m_sessionDataUnit				= ConvertValueToInt32(KeyName.SessionDataUnit, Default.SessionDataUnit);
			// The mode must equal exactly the Thin or the OCI value; any other integer is
			// rejected. The default is Thin, so a string without this keyword passes.
			if ( m_wireProtocolMode != (int)JalroNia.Oracle.WireProtocolMode.Thin && m_wireProtocolMode != (int)JalroNia.Oracle.WireProtocolMode.OCI )
				throw CEM.CreateInvalidConnectionOption(KeyName.WireProtocolMode);

			// Crosscheck ConnectionOptions.
			if ( m_fetchArraySize < 0)
				throw CEM.CreateInvalidConnectionOption(KeyName.FetchArraySize);
			if ( m_packetBufferSize < 0)
				throw CEM.CreateInvalidConnectionOption(KeyName.PacketBufferSize);
			// The bounds are inclusive: 512 and 32767 pass, while 511 or 65535 throw. The default
			// of 8192 is inside the range.
			if ( m_sessionDataUnit < 512 || m_sessionDataUnit > 32767)
				throw CEM.CreateInvalidConnectionOption(KeyName.SessionDataUnit);

			// Create TnsConnectDescriptors
			if ( dataSourceKeyword != null )
			{
				// With a data source, any explicit address keyword is a conflict, even one that
				// repeats a default. For example, "data source=X;port=1521" throws
				// ConflictAddress.
				if ( host			!= null || 
					 port			!= null || 
					 sid			!= null || 
					 serviceName	!= null || 
					 serverType		!= null || 
					 alternateServers != null || 
					 loadBalancing	!= null)
					throw OEM.ConflictAddress();
			}
			// This check applies whether or not a data source is given. Without one it is the only
			// rule on the address keywords, and any or all of them may stay null.
			if ( sid != null && serviceName != null)
				throw OEM.ConflictSID();

			if ( dataSourceKeyword == null )
			{
				// DataSource reads as an empty string in this branch, never null.
				m_dataSource			= String.Empty;
				m_descriptionList		= new TnsDescriptionList(host, port, serviceName, sid, serverType, alternateServers, loadBalancing);
			}
			else
			{
				m_dataSource			= dataSourceKeyword;
				// The data source name is resolved through TnsFile, using the tnsnames file option
				// and the base retry settings. That is why m_tnsnamesFile has to be converted
				// above, before this branch runs.
				m_descriptionList		= TnsFile.CreateDescriptorList (dataSourceKeyword, m_tnsnamesFile, ConnectionRetryCount, ConnectionRetryDelay);
			}
		}

		// The option's text names a behavior (in any case) or gives its number.
		private OracleBatchUpdateBehavior ConvertValueToBatchUpdateBehavior()
		{
			// When the keyword is absent, the default "ArrayBindWhenPossible" is parsed like any
			// other text.
			string text = ConvertValueToString(KeyName.BatchUpdateBehavior, Default.BatchUpdateBehavior);
			try
			{
				// Enum.Parse with ignoreCase also accepts numeric text and returns a value even
				// when no member has that number. IsDefined rejects such values: for example, "99"
				// parses but is not a member, so control falls through to the throw. An unknown
				// name makes Parse throw ArgumentException, which is caught so that both failures
				// end in the same invalid-option error.
				object value = Enum.Parse(typeof(OracleBatchUpdateBehavior), text, true);
				if (Enum.IsDefined(typeof(OracleBatchUpdateBehavior), value))
					return (OracleBatchUpdateBehavior)value;
			}
			catch (ArgumentException)
			{
			}
			throw CEM.CreateInvalidConnectionOption(KeyName.BatchUpdateBehavior);
		}

		protected internal override PermissionSet CreatePermissionSet()
		{
			// The set starts with no permissions, so the OraclePermission built from these options
			// is the only one it holds.
			PermissionSet	permissionSet = new PermissionSet(PermissionState.None);

			permissionSet.AddPermission(new OraclePermission(this));

			return permissionSet;
		}

		//
		// Fields taken directly from the connection string.  Access is indirect
		// through accessors.
		//

		internal int FetchArraySize
		{
			get { return m_fetchArraySize; }
		}
		internal int PacketBufferSize
		{
			get { return m_packetBufferSize; }
		}
		internal bool CursorDescriptionCache 
		{
			get { return m_cursorDescriptionCache; }
		}
		internal bool ProcedureDescriptionCache
		{
			get { return m_procedureDescriptionCache; }
		}
		internal bool NumberAsDouble
		{
			get { return m_numberAsDouble; }
		}
		internal int WorkArounds
		{
			get { return m_workArounds; }
		}
		/// <summary>
		/// Holds the data source keyword's text, or an empty string when the address came from the
		/// separate keywords.
		/// </summary>
		internal string DataSource
		{
			get { return m_dataSource; }
		}
		internal string TNSNamesFile
		{
			get { return m_tnsnamesFile; }
		}
		internal int WireProtocolMode
		{
			get { return m_wireProtocolMode; }
		}
		internal OracleBatchUpdateBehavior BatchUpdateBehavior
		{
			get { return m_batchUpdateBehavior; }
		}

		/// <summary>
		/// The password the logon changes to (OpenWithNewPassword, on its own copy of the
		/// options); null for a plain logon.
		/// </summary>
		internal string NewPassword
		{
			get { return m_newPassword; }
		}

		/// <summary>
		/// Sets the new password; the session opened with it never goes to a pool, so no later
		/// Open that expects the old password is handed it.
		/// </summary>
		internal void SetNewPassword(string newPassword)
		{
			m_newPassword = newPassword;
			// Pooling is turned off even when newPassword is null.
			m_pooling = false;
		}

		internal string InitializationString
		{
			get { return m_initializationString; }
		}

		//
		// Accessors for public methods
		//
		internal TnsDescriptionList DescriptionList
		{
			get { return m_descriptionList; }
		}

		/// <summary>
		/// Gets the first TnsConnectDescriptor collected from the description list.
		/// </summary>
		internal TnsConnectDescriptor TempConnectDescriptor
		{
			get 
			{
				// A new list is built on every read, so each call collects again from
				// m_descriptionList.
				System.Collections.ArrayList descriptors = new System.Collections.ArrayList();
				// Asks for at most one descriptor for m_dataSource. If none is collected, the
				// indexing on the next line throws.
				m_descriptionList.CollectConnectDescriptors(1, descriptors, m_dataSource);
				TnsConnectDescriptor	d = (TnsConnectDescriptor)descriptors[0];
				return d;
			}
		}

		///<summary>
		/// Default values for connection string options.
		/// </summary>
		internal sealed class Default
		{
			/// <summary>
			/// These are the values used when a keyword is missing. FetchArraySize 64000,
			/// PacketBufferSize 16000, SessionDataUnit 8192 and WireProtocolMode Thin all pass the
			/// checks in ValidateConnectionString.
			/// </summary>
			internal const string	AlternateServers		= "";
			internal const string	BatchUpdateBehavior		= "ArrayBindWhenPossible";
			internal const bool		CursorDescriptionCache	= true; 
			internal const string	DataSource				= "";
			internal const int		FetchArraySize			= 64000;
			internal const string	Host					= "";
			internal const string	InitializationString    = "";
			internal const bool		LoadBalancing			= false;
			internal const bool		NumberAsDouble			= false;
			internal const int		PacketBufferSize		= 16000;
			internal const int		Port					= 1521;
			internal const bool		ProcedureDescriptionCache = true; 
			internal const string	ServerType				= "";
			internal const int		SessionDataUnit			= 8192;
			internal const string	ServiceName				= "";
			internal const string	SID						= "";
			internal const string	TNSNamesFile			= "";
			internal const int		WorkArounds				= 0;
			internal const int      WireProtocolMode        = (int)JalroNia.Oracle.WireProtocolMode.Thin;
		}

		///<summary>
		/// String name of each connection string keyword
		/// </summary>
		internal sealed class KeyName
		{
			/// <summary>
			/// These are the lower-case keyword strings that the static constructor registers and
			/// that ValidateConnectionString looks up. A new option needs its constant here, an
			/// AddKey call and a conversion in ValidateConnectionString.
			/// </summary>
			internal const string AlternateServers			= "alternate servers";
			internal const string BatchUpdateBehavior		= "batch update behavior";
			internal const string CursorDescriptionCache	= "cursor description cache";
			internal const string DataSource				= "data source";
			internal const string FetchArraySize			= "fetch array size";
			internal const string Host						= "host";
			internal const string InitializationString      = "initialization string";
			internal const string LoadBalancing				= "load balancing";
			internal const string NumberAsDouble			= "number as double";
			internal const string PacketBufferSize			= "packet buffer size";
			internal const string Port						= "port";
			internal const string ProcedureDescriptionCache = "procedure description cache";
			internal const string ServerType				= "server type";
			internal const string SessionDataUnit			= "session data unit";
			internal const string ServiceName				= "service name";
			internal const string SID						= "sid";
			internal const string TNSNamesFile				= "tnsnames file";
			internal const string WorkArounds				= "work arounds";
			internal const string WireProtocolMode            = "wire protocol mode";
		}
	}
}
