using System;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using MiviTra.Common;

namespace JalroNia.DB2
{
	/// <summary>
	/// Builds and reads connection strings of <see cref="DB2Connection"/> with typed properties
	/// for the keywords DB2ConnectionOptions and the common options read.
	/// </summary>
	public sealed class DB2ConnectionStringBuilder : DbConnectionStringBuilder
	{
		public DB2ConnectionStringBuilder()
		{
		}

		public DB2ConnectionStringBuilder(string connectionString)
		{
			ConnectionString = connectionString;
		}

		private string GetString(string keyword, string defaultValue)
		{
			object value;
			return TryGetValue(keyword, out value) ? Convert.ToString(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		[DisplayName("Host")]
		public string Host
		{
			get { return GetString(DB2ConnectionOptions.KeyName.Host, DB2ConnectionOptions.Default.Host); }
			set { this[DB2ConnectionOptions.KeyName.Host] = value; }
		}

		[DisplayName("Port")]
		public int Port
		{
			get
			{
				object value;
				return TryGetValue(DB2ConnectionOptions.KeyName.Port, out value)
					? Convert.ToInt32(value, CultureInfo.InvariantCulture) : DB2ConnectionOptions.Default.Port;
			}
			set { this[DB2ConnectionOptions.KeyName.Port] = value; }
		}

		[DisplayName("Database Name")]
		public string DatabaseName
		{
			get { return GetString(DB2ConnectionOptions.KeyName.DatabaseName, DB2ConnectionOptions.Default.DatabaseName); }
			set { this[DB2ConnectionOptions.KeyName.DatabaseName] = value; }
		}

		[DisplayName("User ID")]
		public string UserID
		{
			get { return GetString("user id", String.Empty); }
			set { this["user id"] = value; }
		}

		[DisplayName("Password")]
		[PasswordPropertyText(true)]
		public string Password
		{
			get { return GetString("password", String.Empty); }
			set { this["password"] = value; }
		}

		[DisplayName("Persist Security Info")]
		public bool PersistSecurityInfo
		{
			get
			{
				object value;
				return TryGetValue(CommonConnectionOptions.KeyName.PersistSecurityInfo, out value)
					? CommonUtility.ConvertToBoolean(value) : CommonConnectionOptions.Default.PersistSecurityInfo;
			}
			set { this[CommonConnectionOptions.KeyName.PersistSecurityInfo] = value; }
		}
	}
}
