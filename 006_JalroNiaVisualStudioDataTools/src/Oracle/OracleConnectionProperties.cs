/*
 * Holds connection settings for the JalroNia.Oracle provider and judges them for the connection
 * dialog. A connection is complete when Data Source is set, or when Host plus SID or Service Name
 * is set. Unless the authentication method is Kerberos, Client or NTLM, a User ID is also needed.
 * EquivalentTo treats two property sets as the same connection when six string keys and the
 * integer Port match; Password is not compared. GetDataSources asks the registered provider
 * factory to enumerate servers.
 */
using System;
using Microsoft.VisualStudio.Data;
using System.Data.Common;
using System.Data;

namespace JalroNia.VisualStudio.DataTools.Oracle
{
    internal class OracleConnectionProperties : Common.CommonConnectionProperties
    {
        /// <summary>
        /// Invariant provider name, used both for the base class and for the DbProviderFactories
        /// lookup.
        /// </summary>
        const string c_providerName = "JalroNia.Oracle";

        public OracleConnectionProperties()
            : base(c_providerName)
        {
        }

        public OracleConnectionProperties(string connectionString)
            : base(c_providerName, connectionString)
        {
        }

        internal DataTable GetDataSources()
        {
            DataTable dataSources = null;

            // An unregistered provider or a null enumerator raises an exception that is swallowed
            // here. The method then returns null, so callers must handle null.
            try
            {
                DbProviderFactory factory = DbProviderFactories.GetFactory(c_providerName);
                DbDataSourceEnumerator dataSourceEnumerator = factory.CreateDataSourceEnumerator();

                dataSources = dataSourceEnumerator.GetDataSources();
            }
            catch (Exception)
            {
            }

            return dataSources;
        }

        internal string SID
        {
            get {
                return (string)this["SID"];
            }
            set {
                // Values are stored trimmed, so " ORCL " is saved as "ORCL"; Service Name below
                // does the same.
                this["SID"] = value.Trim();
            }
        }

        internal string ServiceName
        {
            get {
                return (string)this["Service Name"];
            }
            set {
                this["Service Name"] = value.Trim();
            }
        }

        public override string[] GetBasicProperties()
        {
            return
                new string[] { "Data Source", "Host", "Port", "SID", "Service Name", "User ID", "Password", "Authentication Method" };
        }

        public override bool IsComplete
        {
            get {
                // Example: Host "db1", Service Name "orcl", method "ntlm" and no User ID pass
                // every check and return true. With Data Source and Host both empty, the property
                // returns false at once.
                if (!IsStringValueSet("Data Source")) {
                    if (!IsStringValueSet("Host")) {
                        return false;
                    }
                    if (!IsStringValueSet("SID") && !IsStringValueSet("Service Name")) {
                        return false;
                    }
                }
                if (IsUserIdRequired && !IsStringValueSet("User ID")) {
                    return false;
                }
                return true;
            }
        }

        internal bool IsUserIdRequired
        {
            get {
                string auth = this.AuthenticationMethod;
                // Matched case-insensitively; any other value, including an unset one, requires a
                // User ID.
                if (StringComparer.InvariantCultureIgnoreCase.Equals(auth, "Kerberos") ||
                    StringComparer.InvariantCultureIgnoreCase.Equals(auth, "Client") ||
                    StringComparer.InvariantCultureIgnoreCase.Equals(auth, "NTLM")) {
                    return false;
                }
                return true;
            }
        }

        public override bool EquivalentTo(DataConnectionProperties connectionProperties)
        {
            // A different properties class never matches, even with identical strings.
            if (connectionProperties == null ||
                !(connectionProperties is OracleConnectionProperties)) {
                return false;
            }
            if (!IsStringOptionEqual("Data Source", connectionProperties)) {
                return false;
            }
            if (!IsStringOptionEqual("User ID", connectionProperties)) {
                return false;
            }
            if (!IsStringOptionEqual("Host", connectionProperties)) {
                return false;
            }
            if (!IsStringOptionEqual("SID", connectionProperties)) {
                return false;
            }
            if (!IsStringOptionEqual("Service Name", connectionProperties)) {
                return false;
            }
            if (!IsStringOptionEqual("Authentication Method", connectionProperties)) {
                return false;
            }
            if (!IsIntegerOptionEqual("Port", connectionProperties)) {
                return false;
            }
            return true;
        }
    }
}
