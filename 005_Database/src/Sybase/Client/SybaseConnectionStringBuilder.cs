using System;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;

namespace Sybase.Client
{
	/// <summary>
	/// Builds a connection string for SybaseConnection from typed properties, under the keywords
	/// SybaseConnectionStringOptions reads.
	/// </summary>
	[DefaultProperty("Host")]
	public sealed class SybaseConnectionStringBuilder : DbConnectionStringBuilder
	{
		public SybaseConnectionStringBuilder()
		{
		}

		public SybaseConnectionStringBuilder(string connectionString)
		{
			ConnectionString = connectionString;
		}

		[DisplayName("Host")]
		public string Host
		{
			get { return GetString(SybaseConnectionStringOptions.HostKey); }
			set { this[SybaseConnectionStringOptions.HostKey] = value; }
		}

		[DisplayName("Port")]
		public int Port
		{
			get { return GetInt(SybaseConnectionStringOptions.PortKey, 5000); }
			set { this[SybaseConnectionStringOptions.PortKey] = value; }
		}

		[DisplayName("Database Name")]
		public string DatabaseName
		{
			get { return GetString(SybaseConnectionStringOptions.DatabaseNameKey); }
			set { this[SybaseConnectionStringOptions.DatabaseNameKey] = value; }
		}

		[DisplayName("User ID")]
		public string UserID
		{
			get { return GetString("user id"); }
			set { this["user id"] = value; }
		}

		[DisplayName("Password")]
		[PasswordPropertyText(true)]
		public string Password
		{
			get { return GetString("password"); }
			set { this["password"] = value; }
		}

		[DisplayName("Persist Security Info")]
		public bool PersistSecurityInfo
		{
			get { return GetBool("persist security info", false); }
			set { this["persist security info"] = value; }
		}

		[DisplayName("Pooling")]
		public bool Pooling
		{
			get { return GetBool("pooling", true); }
			set { this["pooling"] = value; }
		}

		[DisplayName("Min Pool Size")]
		public int MinPoolSize
		{
			get { return GetInt("min pool size", 0); }
			set { this["min pool size"] = value; }
		}

		[DisplayName("Max Pool Size")]
		public int MaxPoolSize
		{
			get { return GetInt("max pool size", 100); }
			set { this["max pool size"] = value; }
		}

		[DisplayName("Connection Timeout")]
		public int ConnectionTimeout
		{
			get { return GetInt("connection timeout", 15); }
			set { this["connection timeout"] = value; }
		}

		[DisplayName("Packet Size")]
		public int PacketSize
		{
			get { return GetInt(SybaseConnectionStringOptions.PacketSizeKey, 512); }
			set { this[SybaseConnectionStringOptions.PacketSizeKey] = value; }
		}

		[DisplayName("Application Name")]
		public string ApplicationName
		{
			get { return GetString("application name"); }
			set { this["application name"] = value; }
		}

		[DisplayName("License Path")]
		public string LicensePath
		{
			get { return GetString("license path"); }
			set { this["license path"] = value; }
		}

		private string GetString(string keyword)
		{
			object value;
			return TryGetValue(keyword, out value) ? Convert.ToString(value, CultureInfo.InvariantCulture) : string.Empty;
		}

		private int GetInt(string keyword, int defaultValue)
		{
			object value;
			return TryGetValue(keyword, out value) ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		private bool GetBool(string keyword, bool defaultValue)
		{
			object value;
			return TryGetValue(keyword, out value) ? MiviTra.Common.CommonUtility.ConvertToBoolean(value) : defaultValue;
		}
	}
}
