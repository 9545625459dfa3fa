using System;
using Microsoft.VisualStudio.Data;
using JalroNia.VisualStudio.DataTools.Common;

namespace JalroNia.VisualStudio.DataTools.DB2
{
    internal class DB2ConnectionProperties : CommonConnectionProperties
    {
        private const string c_providerName = "JalroNia.DB2";

        public DB2ConnectionProperties()
            : base(c_providerName)
        {
        }

        public DB2ConnectionProperties(string connectionString)
            : base(c_providerName, connectionString)
        {
        }

        // Note: Be sure to update the sets in the functions below whenever
        // this function is changed.
        public override String[] GetBasicProperties()
        {
            return new String[]
            {
                "Authentication Method",
                "Host",
                "Port",
                "User ID",
                "Password",
                "Database Name",
                "Package Collection",
            };
        }

        internal string PackageCollection
        {
            get
            {
                return (string)this["Package Collection"];
            }
            set
            {
                // Values are stored trimmed; a null value throws here.
                this["Package Collection"] = value.Trim();
            }
        }

        // The logic of whether the server connection is complete in a general
        // sense, so should not really account for the supported authentication
        // types. So really a good name for this would be "AreServerParametersSet".
        // The naming was left in the 1.1.0.15 convention to preserve compatibility.
        public override bool IsComplete
        {
            get
            {
                // Host and database name are always required; the user ID is required only for
                // authentication methods that need one.
                if (!IsStringValueSet("Host"))
                    return false;
                if (!IsStringValueSet("Database Name"))
                    return false;
                if (this.IsUserIdRequired && !IsStringValueSet("User ID"))
                    return false;
                return true;
            }
        }

        // Note: Be sure to update the sets in the functions below whenever
        // this function is changed.
        // Also note that if you modify this function to add new connection
        // parameters then you should also consider the option to make this
        // function driver-aware. That is, keep a list of known parameters
        // which do not require being shown here for the driver's
        // operation. That way the dialog boxes will continue to work with
        // older drivers while still displaying any new features of the
        // driver.
        public override bool EquivalentTo(DataConnectionProperties connectionProperties)
        {
            // Check that same object type.
            if (connectionProperties == null || !(connectionProperties is DB2ConnectionProperties))
            {
                return false;
            }

            // Authentication Method
            if (!IsStringOptionEqual("Authentication Method", connectionProperties))
            {
                return false;
            }

            // User ID
            if (!IsStringOptionEqual("User ID", connectionProperties))
            {
                return false;
            }

            // Host
            if (!IsStringOptionEqual("Host", connectionProperties))
            {
                return false;
            }

            // Database
            if (!IsStringOptionEqual("Database Name", connectionProperties))
            {
                return false;
            }

            // Package Collection
            if (!IsStringOptionEqual("Package Collection", connectionProperties))
            {
                return false;
            }

            // Port
            if (!IsIntegerOptionEqual("Port", connectionProperties))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Kerberos and Client authentication, matched ignoring case, need no user ID; any other
        /// value, including none, does.
        /// </summary>
        internal bool IsUserIdRequired
        {
            get
            {
                string authValue = this.AuthenticationMethod;
                if (StringComparer.InvariantCultureIgnoreCase.Equals(authValue, "Kerberos") ||
                    StringComparer.InvariantCultureIgnoreCase.Equals(authValue, "Client"))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
    }
}
