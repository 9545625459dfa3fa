using System;
using System.ComponentModel;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	/// <summary>
	/// Builds connection strings from the options that SQLServerConnectionOptions reads, under
	/// the same key names.
	/// </summary>
	[DefaultProperty("Host")]
	public sealed class SQLServerConnectionStringBuilder : DbConnectionStringBuilder
	{
		public SQLServerConnectionStringBuilder()
		{
		}

		public SQLServerConnectionStringBuilder(string connectionString)
		{
			ConnectionString = connectionString;
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_AlwaysReportTriggerResults")]
		public bool AlwaysReportTriggerResults
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.AlwaysReportTriggerResults, out value) ? CommonUtility.ConvertToBoolean(value) : SQLServerConnectionOptions.Default.AlwaysReportTriggerResults;
			}
			set { base[SQLServerConnectionOptions.KeyName.AlwaysReportTriggerResults] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_ApplicationName")]
		public string ApplicationName
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.ApplicationName, out value) ? CommonUtility.ConvertToString(value) : SQLServerConnectionOptions.Default.ApplicationName;
			}
			set { base[SQLServerConnectionOptions.KeyName.ApplicationName] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_AuthenticationMethod")]
		public string AuthenticationMethod
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.AuthenticationMethod, out value) ? CommonUtility.ConvertToString(value) : SQLServerConnectionOptions.Default.AuthenticationMethod;
			}
			set { base[SQLServerConnectionOptions.KeyName.AuthenticationMethod] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_CloneConnectionIfNeeded")]
		public bool CloneConnectionIfNeeded
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.CloneConnectionIfNeeded, out value) ? CommonUtility.ConvertToBoolean(value) : SQLServerConnectionOptions.Default.CloneConnectionIfNeeded;
			}
			set { base[SQLServerConnectionOptions.KeyName.CloneConnectionIfNeeded] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_DatabaseName")]
		public string DatabaseName
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.DatabaseName, out value) ? CommonUtility.ConvertToString(value) : SQLServerConnectionOptions.Default.DatabaseName;
			}
			set { base[SQLServerConnectionOptions.KeyName.DatabaseName] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_EncryptionMethod")]
		public string EncryptionMethod
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.EncryptionMethod, out value) ? CommonUtility.ConvertToString(value) : SQLServerConnectionOptions.Default.EncryptionMethod;
			}
			set { base[SQLServerConnectionOptions.KeyName.EncryptionMethod] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_FetchBufferSize")]
		public int FetchBufferSize
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.FetchBufferSize, out value) ? CommonUtility.ConvertToInt32(value) : SQLServerConnectionOptions.Default.FetchBufferSize;
			}
			set { base[SQLServerConnectionOptions.KeyName.FetchBufferSize] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_Host")]
		public string Host
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.Host, out value) ? CommonUtility.ConvertToString(value) : SQLServerConnectionOptions.Default.Host;
			}
			set { base[SQLServerConnectionOptions.KeyName.Host] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_InitializationString")]
		public string InitializationString
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.InitializationString, out value) ? CommonUtility.ConvertToString(value) : SQLServerConnectionOptions.Default.InitializationString;
			}
			set { base[SQLServerConnectionOptions.KeyName.InitializationString] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_LoadBalancing")]
		public bool LoadBalancing
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.LoadBalancing, out value) ? CommonUtility.ConvertToBoolean(value) : SQLServerConnectionOptions.Default.LoadBalancing;
			}
			set { base[SQLServerConnectionOptions.KeyName.LoadBalancing] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_PacketSize")]
		public int PacketSize
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.PacketSize, out value) ? CommonUtility.ConvertToInt32(value) : SQLServerConnectionOptions.Default.PacketSize;
			}
			set { base[SQLServerConnectionOptions.KeyName.PacketSize] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_Password")]
		public string Password
		{
			get
			{
				object value;
				return TryGetValue(CommonConnectionOptions.KeyName.Password, out value) ? CommonUtility.ConvertToString(value) : CommonConnectionOptions.Default.Password;
			}
			set { base[CommonConnectionOptions.KeyName.Password] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		public bool PersistSecurityInfo
		{
			get
			{
				object value;
				return TryGetValue(CommonConnectionOptions.KeyName.PersistSecurityInfo, out value) ? CommonUtility.ConvertToBoolean(value) : CommonConnectionOptions.Default.PersistSecurityInfo;
			}
			set { base[CommonConnectionOptions.KeyName.PersistSecurityInfo] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_Port")]
		public int Port
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.Port, out value) ? CommonUtility.ConvertToInt32(value) : SQLServerConnectionOptions.Default.Port;
			}
			set { base[SQLServerConnectionOptions.KeyName.Port] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_ReaderCloseBehavior")]
		public int ReaderCloseBehavior
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.ReaderCloseBehavior, out value) ? CommonUtility.ConvertToInt32(value) : SQLServerConnectionOptions.Default.ReaderCloseBehavior;
			}
			set { base[SQLServerConnectionOptions.KeyName.ReaderCloseBehavior] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_SelectMethod")]
		public string SelectMethod
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.SelectMethod, out value) ? CommonUtility.ConvertToString(value) : SQLServerConnectionOptions.Default.SelectMethod;
			}
			set { base[SQLServerConnectionOptions.KeyName.SelectMethod] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_Server")]
		public string Server
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.Server, out value) ? CommonUtility.ConvertToString(value) : SQLServerConnectionOptions.Default.Server;
			}
			set { base[SQLServerConnectionOptions.KeyName.Server] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_TCPNoDelay")]
		public bool TCPNoDelay
		{
			get
			{
				object value;
				return TryGetValue(CommonConnectionOptions.KeyName.TCPNoDelay, out value) ? CommonUtility.ConvertToBoolean(value) : CommonConnectionOptions.Default.TCPNoDelay;
			}
			set { base[CommonConnectionOptions.KeyName.TCPNoDelay] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_TextSize")]
		public int TextSize
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.TextSize, out value) ? CommonUtility.ConvertToInt32(value) : SQLServerConnectionOptions.Default.TextSize;
			}
			set { base[SQLServerConnectionOptions.KeyName.TextSize] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_UserID")]
		public string UserID
		{
			get
			{
				object value;
				return TryGetValue(CommonConnectionOptions.KeyName.UserID, out value) ? CommonUtility.ConvertToString(value) : CommonConnectionOptions.Default.UserID;
			}
			set { base[CommonConnectionOptions.KeyName.UserID] = value; }
		}

		[SQLServerCategory("Category_Misc")]
		[SQLServerDescription("Description_WorkstationID")]
		public string WorkstationID
		{
			get
			{
				object value;
				return TryGetValue(SQLServerConnectionOptions.KeyName.WorkstationID, out value) ? CommonUtility.ConvertToString(value) : SQLServerConnectionOptions.Default.WorkstationID;
			}
			set { base[SQLServerConnectionOptions.KeyName.WorkstationID] = value; }
		}
	}
}
