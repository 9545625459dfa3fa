using System;
using System.Security;
using Database.Common;
using MiviTra.Common;

namespace Sybase.Client
{
	/// <summary>
	/// The connection options of the Sybase provider: the common keywords of the shared
	/// ConnectionStringOptions and the server's own (host, port, database, packet size ...).
	/// </summary>
	internal sealed class SybaseConnectionStringOptions : ConnectionStringOptions
	{
		internal const String HostKey = "host";
		internal const String PortKey = "port";
		internal const String DatabaseNameKey = "database name";
		internal const String ServerNameKey = "server name";
		internal const String PacketSizeKey = "packet size";
		internal const String TextSizeKey = "text size";
		internal const String InitializationStringKey = "initialization string";
		internal const String CloneConnectionIfNeededKey = "clone connection if needed";
		internal const String FetchBufferSizeKey = "fetch buffer size";
		internal const String SelectMethodKey = "select method";

		private String m_host;
		private Int32 m_port;
		private String m_databaseName;
		private String m_serverName;
		private Int32 m_packetSize;
		private Int32 m_textSize;
		private String m_initializationString;

		static SybaseConnectionStringOptions()
		{
			RegisterKeyword(HostKey);
			RegisterKeyword(PortKey);
			RegisterKeyword(DatabaseNameKey);
			RegisterKeyword(ServerNameKey);
			RegisterKeyword(PacketSizeKey);
			RegisterKeyword(TextSizeKey);
			RegisterKeyword(InitializationStringKey);
			RegisterKeyword(CloneConnectionIfNeededKey);
			RegisterKeyword(FetchBufferSizeKey);
			RegisterKeyword(SelectMethodKey);
			RegisterSynonym("server", HostKey);
			RegisterSynonym("data source", HostKey);
			RegisterSynonym("database", DatabaseNameKey);
			RegisterSynonym("initial catalog", DatabaseNameKey);
			RegisterSynonym("databasename", DatabaseNameKey);
			RegisterSynonym("servername", ServerNameKey);
			RegisterSynonym("packetsize", PacketSizeKey);
			RegisterSynonym("textsize", TextSizeKey);
			RegisterSynonym("initializationstring", InitializationStringKey);
			RegisterSynonym("cloneconnectionifneeded", CloneConnectionIfNeededKey);
			RegisterSynonym("fetchbuffersize", FetchBufferSizeKey);
			RegisterSynonym("selectmethod", SelectMethodKey);
		}

		internal SybaseConnectionStringOptions()
		{
		}

		internal SybaseConnectionStringOptions(String connectionString)
		{
			ParseConnectionString(connectionString);
		}

		/// <summary>
		/// The values are read into the options once the text is parsed.
		/// </summary>
		internal override void ParseConnectionString(String connectionString)
		{
			base.ParseConnectionString(connectionString);
			ApplyOptionValues();
		}

		protected override void ApplyOptionValues()
		{
			base.ApplyOptionValues();
			m_host = GetStringValue(HostKey, "");
			m_port = GetIntValue(PortKey, 5000);
			m_databaseName = GetStringValue(DatabaseNameKey, "");
			m_serverName = GetStringValue(ServerNameKey, "");
			m_packetSize = GetIntValue(PacketSizeKey, 512);
			m_textSize = GetIntValue(TextSizeKey, 0);
			m_initializationString = GetStringValue(InitializationStringKey, "");
			if (m_port < 0 || m_port > 65535)
				throw ExceptionFactory.CreateInvalidConnectionOption(PortKey);
			if (m_packetSize < 0)
				throw ExceptionFactory.CreateInvalidConnectionOption(PacketSizeKey);
		}

		protected internal override PermissionSet GetPermissionSet()
		{
			PermissionSet permissions = new PermissionSet(null);
			SybasePermission permission = new SybasePermission(System.Security.Permissions.PermissionState.None);
			permission.Add(GetConnectionString(true), null, System.Data.KeyRestrictionBehavior.AllowOnly);
			permissions.AddPermission(permission);
			return permissions;
		}

		internal String Host { get { return m_host; } }
		internal Int32 Port { get { return m_port; } }
		internal String DatabaseName { get { return m_databaseName; } }
		internal String ServerName { get { return m_serverName; } }
		internal Int32 PacketSize { get { return m_packetSize; } }
		internal Int32 TextSize { get { return m_textSize; } }
		internal String InitializationString { get { return m_initializationString; } }
	}
}
