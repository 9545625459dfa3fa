/*
 * Holds connection properties for the Sybase provider on top of the common base class, naming the
 * provider and the properties shown as basic. A property set is complete when it has a Host or a
 * Server Name and, unless Kerberos authentication is chosen, a User ID. Two sets are equivalent
 * when both are Sybase and they agree on authentication method, service principal name, user ID,
 * host, database name, server name and port.
 */
using System;
using System.Data.Common;
using Microsoft.VisualStudio.Data;
using JalroNia.VisualStudio.DataTools.Common;

namespace JalroNia.VisualStudio.DataTools.Sybase
{
    class SybaseConnectionProperties : CommonConnectionProperties
    {
        private const string c_providerName = "JalroNia.Sybase";

        public SybaseConnectionProperties() : base(c_providerName) { }

        public SybaseConnectionProperties(string connectionString)
            : base(c_providerName, connectionString)
        {
        }

        public override string[] GetBasicProperties()
        {
            return new string[] { "Authentication Method", "Service Principal Name", "Host", "Port", "User ID", "Password", "Database Name", "Server Name", };
        }

        internal string ServerName
        {
            get { return (string)this["Server Name"]; }
            // Values are trimmed before being stored, so the stored value has no surrounding
            // spaces.
            set { this["Server Name"] = value.Trim(); }
        }
        internal string InterfacesFile
        {
            get { return (string)this["Interfaces File"]; }
            set { this["Interfaces File"] = value.Trim(); }
        }

        internal string ServicePrincipalName
        {
            get { return (string)this["Service Principal Name"]; }
            set { this["Service Principal Name"] = value.Trim(); }
        }

        public override bool IsComplete
        {
            get
            {
                if (!IsStringValueSet("Host") && !IsStringValueSet("Server Name"))
                    return false;
                if (IsUserIdRequired && !IsStringValueSet("User ID"))
                    return false;
                return true;
            }
        }

        public override bool EquivalentTo(DataConnectionProperties connectionProperties)
        {
            if (null == connectionProperties || connectionProperties is SybaseConnectionProperties == false)
                return false;

            // Password and Interfaces File are not compared, so two sets that differ only there
            // count as equivalent.
            if (!IsStringOptionEqual("Authentication Method", connectionProperties))
                return false;
            if (!IsStringOptionEqual("Service Principal Name", connectionProperties))
                return false;
            if (!IsStringOptionEqual("User ID", connectionProperties))
                return false;
            if (!IsStringOptionEqual("Host", connectionProperties))
                return false;
            if (!IsStringOptionEqual("Database Name", connectionProperties))
                return false;
            if (!IsStringOptionEqual("Server Name", connectionProperties))
                return false;
            // Port is compared as an integer rather than as text.
            if (!IsIntegerOptionEqual("Port", connectionProperties))
                return false;

            return true;
        }

        // User name is not needed when Kerberos authentication is specified.
        internal bool IsUserIdRequired
        {
            get
            {
                string method = this.AuthenticationMethod;
                // The comparison ignores case, so "kerberos" also waives the User ID. A null
                // method or any other method requires it.
                if (StringComparer.InvariantCultureIgnoreCase.Equals(method, "Kerberos"))
                    return false;
                else
                    return true;
            }
        }

    }
}
