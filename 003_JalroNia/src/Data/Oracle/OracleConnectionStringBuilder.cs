using System;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Builds and reads connection strings of <see cref="OracleConnection"/> with typed
	/// properties for its keywords (as OracleConnectionOptions and the common options read them).
	/// </summary>
	public sealed class OracleConnectionStringBuilder : DbConnectionStringBuilder
	{
		public OracleConnectionStringBuilder()
		{
		}

		public OracleConnectionStringBuilder(string connectionString)
		{
			ConnectionString = connectionString;
		}

		private string GetString(string keyword)
		{
			object value;
			return TryGetValue(keyword, out value) ? Convert.ToString(value, CultureInfo.InvariantCulture) : String.Empty;
		}

		private int GetInt32(string keyword, int defaultValue)
		{
			object value;
			return TryGetValue(keyword, out value) ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		private bool GetBoolean(string keyword, bool defaultValue)
		{
			object value;
			return TryGetValue(keyword, out value) ? Convert.ToBoolean(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		[DisplayName("Host")]
		public string Host
		{
			get { return GetString(OracleConnectionOptions.KeyName.Host); }
			set { this[OracleConnectionOptions.KeyName.Host] = value; }
		}

		[DisplayName("Port")]
		public int Port
		{
			get { return GetInt32(OracleConnectionOptions.KeyName.Port, OracleConnectionOptions.Default.Port); }
			set { this[OracleConnectionOptions.KeyName.Port] = value; }
		}

		[DisplayName("SID")]
		public string SID
		{
			get { return GetString(OracleConnectionOptions.KeyName.SID); }
			set { this[OracleConnectionOptions.KeyName.SID] = value; }
		}

		[DisplayName("Service Name")]
		public string ServiceName
		{
			get { return GetString(OracleConnectionOptions.KeyName.ServiceName); }
			set { this[OracleConnectionOptions.KeyName.ServiceName] = value; }
		}

		[DisplayName("Data Source")]
		public string DataSource
		{
			get { return GetString(OracleConnectionOptions.KeyName.DataSource); }
			set { this[OracleConnectionOptions.KeyName.DataSource] = value; }
		}

		[DisplayName("User ID")]
		public string UserID
		{
			get { return GetString("user id"); }
			set { this["user id"] = value; }
		}

		[DisplayName("Password"), PasswordPropertyText(true)]
		public string Password
		{
			get { return GetString("password"); }
			set { this["password"] = value; }
		}

		[DisplayName("Persist Security Info")]
		public bool PersistSecurityInfo
		{
			get { return GetBoolean("persist security info", false); }
			set { this["persist security info"] = value; }
		}

		[DisplayName("Pooling")]
		public bool Pooling
		{
			get { return GetBoolean("pooling", true); }
			set { this["pooling"] = value; }
		}

		[DisplayName("Connection Timeout")]
		public int ConnectionTimeout
		{
			get { return GetInt32("connection timeout", 15); }
			set { this["connection timeout"] = value; }
		}

		[DisplayName("License Path")]
		public string LicensePath
		{
			get { return GetString("license path"); }
			set { this["license path"] = value; }
		}

		[DisplayName("Wire Protocol Mode"), TypeConverter(typeof(OracleWireProtocolModeConverter))]
		public int WireProtocolMode
		{
			get { return GetInt32(OracleConnectionOptions.KeyName.WireProtocolMode, OracleConnectionOptions.Default.WireProtocolMode); }
			set { this[OracleConnectionOptions.KeyName.WireProtocolMode] = value; }
		}
	}
}
