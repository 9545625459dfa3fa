using System;
using System.Data;
using Microsoft.VisualStudio.Data;
using System.Data.Common;
using JalroNia.VisualStudio.DataTools.Common;

namespace JalroNia.VisualStudio.DataTools.SQLServer
{
	// @doc INTERNAL
	// @class SQLServerConnectionProperties | Manages the connection descriptive properties for the 
	// SQL Server Provider. This class is meant to most closely match the JalroNia.SQLServer connection
	// source string, including the use of the same property names.
	internal class SQLServerConnectionProperties : CommonConnectionProperties
    {
        private const string c_providerName = "JalroNia.SQLServer";    

		// @doc INTERNAL
		// @mfunc void | SQLServerConnectionProperties | SQLServerConnectionProperties |
		public SQLServerConnectionProperties() : base(c_providerName)
		{}
		
		// @doc INTERNAL
		// @mfunc void | SQLServerConnectionProperties | SQLServerConnectionProperties |
		public SQLServerConnectionProperties(string connectionString) : base(c_providerName, connectionString)
		{}
		
		internal DataTable GetDataSources()
		{
			DataTable dataSources = null;
			
			try
			{
                System.Data.Common.DbDataSourceEnumerator instance =
                    System.Data.Sql.SqlDataSourceEnumerator.Instance;
                // Any failure while browsing the network returns null, so callers must handle a
                // null table.
                dataSources = instance.GetDataSources();
			}
			catch(Exception)
			{
			}
						
			return dataSources;			
		}
		
		// @doc INTERNAL
		// @mfunc string[] | SQLServerConnectionProperties | GetBasicProperties | Gets an array of basic property names for the connection | 
		public override string[] GetBasicProperties()
		{
			return new string[]
			{
				"Host",
				"Port",
				"User ID",
				"Password",
				"Database Name",
                "Authentication Method",
                "Server"
			};
		}
		
		internal string Server
		{
			get
			{
				return (string)this["Server"];
			}
			set
			{
				// Setting null throws, because the value is trimmed first.
				this["Server"] = value.Trim();
			}
		}
		
		internal bool GetServerParts(out string host, out string instance)
		{
			bool foundIt = false;
			
			host = "";
			instance = "";
			string server = Server;
			// Only a backslash marks an instance. For example, "HOST\SQLEXPRESS" gives host "HOST"
			// and instance "SQLEXPRESS". Text after a second backslash is ignored.
			string[] serverParts = server.Split(new char[] { '\\' } );
			if(serverParts.Length > 1)
			{
				host = serverParts[0];
				instance = serverParts[1];
				foundIt = true;
			}
			
			return foundIt;
		}
		
		internal void SetServerFromParts(string host, string instance)
		{
            Server = host.Trim() + "\\" + instance.Trim();
		}
		
		internal void ClearServer()
		{
			Server = "";
		}
		
		// @doc INTERNAL
		// @mfunc bool | SQLServerConnectionProperties | IsComplete | Tests for completeness of the connection properties | 
		// Determine whether the connection properties are complete. That is, all properties necessary to establish
		// a connection to SQL Server have been supplied.
		public override bool IsComplete
		{
			get
			{
				// For SQL Server, we need the following values to connect:
				// "Host" or "Server", and "User ID" when the authentication method requires it
				// Check Host first
				if (!IsStringValueSet("Host") && !IsStringValueSet("Server"))
					return false;
				// Kerberos, NTLM and "true" authentication need no User ID. Every other method,
				// including none, needs one.
				if (IsUserIdRequired && !IsStringValueSet("User ID"))
					return false;
				return true;
			}
		}

		// @doc EXTERNAL
		// @mfunc bool | SQLServerConnectionProperties | EquivalentTo | Test for equivalency in connection properties | 
		// Call to determine if this instance of the connection properties and the provided instance of the connection 
		// properties is equivalent, such that they would result in the same connection at ConnectionSupport connection
		// time.
		public override bool EquivalentTo(DataConnectionProperties connectionProperties)
		{
			if (connectionProperties == null || !(connectionProperties is SQLServerConnectionProperties))
				return false;
			
			// The password is not compared, so properties that differ only in password count as
			// equivalent.
			if(!IsStringOptionEqual("User ID", connectionProperties))
				return false;
			if (!IsStringOptionEqual("Host", connectionProperties))
				return false;
			if (!IsStringOptionEqual("Database Name", connectionProperties))
				return false;
			if (!IsStringOptionEqual("Server", connectionProperties))
				return false;
			if (!IsIntegerOptionEqual("Port", connectionProperties))
				return false;
            if (!IsStringOptionEqual("Authentication Method", connectionProperties))
                return false;

			return true;
		}

		// return true if this authentication method requires a user ID.
		internal bool IsUserIdRequired
		{
			get
			{
				string authenticationMethod = AuthenticationMethod;
				if (StringComparer.InvariantCultureIgnoreCase.Equals(authenticationMethod, "Kerberos") ||
					StringComparer.InvariantCultureIgnoreCase.Equals(authenticationMethod, "true") || 
					StringComparer.InvariantCultureIgnoreCase.Equals(authenticationMethod, "NTLM"))
					return false;
				return true;
			}
		}
	}
}
