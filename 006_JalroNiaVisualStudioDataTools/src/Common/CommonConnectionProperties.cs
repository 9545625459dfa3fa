using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

namespace JalroNia.VisualStudio.DataTools.Common
{
    /// <summary>
    /// Base class for all JalroNia data connection properties.
    /// </summary>
    internal class CommonConnectionProperties : AdoDotNetConnectionProperties
    {
        /// <summary>
        /// CommonConnectionProperties CTOR
        /// </summary>
        /// <param name="providerName">
        /// The ADO.NET provider name.
        /// </param>
        public CommonConnectionProperties(string providerName)
            : base(providerName)
        {
        }

        /// <summary>
        /// CommonConnectionProperties CTOR
        /// </summary>
        /// <param name="providerName">
        /// The ADO.NET provider name.
        /// </param>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        public CommonConnectionProperties(string providerName, string connectionString)
            : base(providerName, connectionString)
        {
        }

        /// <summary>
        /// Determines whether a specified data connection property has been set by the user.
        /// </summary>
        /// <param name="propertyName">
        /// The property to be evaluated.
        /// </param>
        /// <returns>
        /// True if the value is not null or an empty string; False otherwise.
        /// </returns>
        internal bool IsStringValueSet(string propertyName)
        {
            // A null or empty value counts as not set; the cast throws if the stored value is not
            // a string.
            string propertyValue = (string)this[propertyName];
            if (propertyValue == null || propertyValue.Length == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares a connection property value, specified by name, with that of another connection 
        /// properties object, ignoring case differences.
        /// </summary>
        /// <param name="optionName">
        /// The connection property name.
        /// </param>
        /// <param name="connectionProperties">
        /// Another connection properties object.
        /// </param>
        internal bool IsStringOptionEqual(string optionName, DataConnectionProperties connectionProperties)
        {
            // The "as" casts turn non-string values into null, so two missing or non-string values
            // compare as equal.
            string optionValue1 = this[optionName] as string;
            string optionValue2 = connectionProperties[optionName] as string;

            // String.Compare treats null as less than any string, so a null against an empty
            // string is unequal.
            if (String.Compare(optionValue1, optionValue2, 
                StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares a connection property value, specified by name, with that of another connection 
        /// properties object.
        /// </summary>
        /// <param name="optionName">
        /// The connection property name.
        /// </param>
        /// <param name="connectionProperties">
        /// Another connection properties object.
        /// </param>
        internal bool IsIntegerOptionEqual(string optionName, DataConnectionProperties connectionProperties)
        {
            // Unboxing throws if either value is null or not a boxed int, so only call this for
            // integer options that always hold a value.
            int optionValue1 = (int)this[optionName];
            int optionValue2 = (int)connectionProperties[optionName];

            if (optionValue1 != optionValue2)
            {
                return false;
            }
            return true;
        }

        //
        // Data Connection Properties
        //

        /// <summary>
        /// Authentication Method Property
        /// </summary>
        internal string AuthenticationMethod
        {
            get
            {
                // The cast throws if the stored value is not a string.
                return (string)this[Names.AuthenticationMethod];
            }
            set
            {
                // Trimming happens before storing, so a null value throws here rather than
                // clearing the property.
                this[Names.AuthenticationMethod] = value.Trim();
            }
        }

        /// <summary>
        /// User Property
        /// </summary>
        internal string UserID
        {
            get
            {
                return (string)this[Names.UserID];
            }
            set
            {
                // Leading and trailing spaces are removed before the ID is stored; a null value
                // throws.
                this[Names.UserID] = value.Trim();
            }
        }

        /// <summary>
        /// Password Property
        /// </summary>
        internal string Password
        {
            get
            {
                return (string)this[Names.Password];
            }
            set
            {
                // The password is stored exactly as given, without trimming, because spaces may be
                // part of it.
                this[Names.Password] = value;
            }
        }

        /// <summary>
        /// Data Source Property
        /// </summary>
        internal string DataSource
        {
            get
            {
                return (string)this[Names.DataSource];
            }
            set
            {
                // A null value throws because Trim is called before storing.
                this[Names.DataSource] = value.Trim();
            }
        }

        /// <summary>
        /// Database Name Property
        /// </summary>
        internal string DatabaseName
        {
            get
            {
                return (string)this[Names.DatabaseName];
            }
            set
            {
                this[Names.DatabaseName] = value.Trim();
            }
        }

        /// <summary>
        /// Database Type Property (DB2 Driver Only)
        /// </summary>
        internal string DatabaseType
        {
            get
            {
                return (string)this[Names.DatabaseType];
            }
            set
            {
                this[Names.DatabaseType] = value.Trim();
            }
        }

        /// <summary>
        /// Subsystem Name Property (DB2 Driver Only)
        /// </summary>
        internal string SubsystemName
        {
            get
            {
                return (string)this[Names.SubsystemName];
            }
            set
            {
                this[Names.SubsystemName] = value.Trim();
            }
        }

        /// <summary>
        /// Host Property
        /// </summary>
        internal string Host
        {
            get
            {
                return (string)this[Names.Host];
            }
            set
            {
                this[Names.Host] = value.Trim();
            }
        }

        /// <summary>
        /// Port Property
        /// </summary>
        internal string Port
        {
            get
            {
                // The getter unboxes an int while the setter stores a string or null, so reading
                // back a value set through this property relies on the base properties object
                // converting it.
                return ((int)this[Names.Port]).ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                //
                // Change empty strings to null.
                //
                string trimmedValue = value.Trim();
                // An all-blank port is stored as null rather than an empty string, so it reads as
                // unset.
                if (trimmedValue.Length == 0)
                {
                    trimmedValue = null;
                }
                this[Names.Port] = trimmedValue;
            }
        }

        /// <summary>
        /// Persist Security Info Property
        /// </summary>
        internal bool PersistSecurityInfo
        {
            get
            {
                return (bool)this[Names.PersistSecurityInfo];
            }
            set
            {
                this[Names.PersistSecurityInfo] = value;
            }
        }

        /// <summary>
        /// Defines the connection property names for the Common assembly.
        /// </summary>
        internal class Names
        {
            /// <summary>
            /// These strings are the keys used to index the connection properties, so changing one
            /// changes which setting is read and written.
            /// </summary>
            internal const string AuthenticationMethod  = "Authentication Method";
            internal const string DataSource            = "Data Source";
            internal const string Host                  = "Host";
            internal const string Port                  = "Port";
            internal const string UserID                = "User ID";
            internal const string Password              = "Password";
            internal const string DatabaseName          = "Database Name";
            internal const string PersistSecurityInfo   = "Persist Security Info";
            internal const string Server                = "Server";
            internal const string ServerName            = "Server Name";
            internal const string SID                   = "SID";
            internal const string ServiceName           = "Service Name";
            internal const string InterfacesFile        = "Interfaces File";
            internal const string PackageCollection     = "Package Collection";
            internal const string ServicePrincipalName  = "Service Principal Name";
            internal const string DatabaseType          = "Database Type";
            internal const string SubsystemName         = "Subsystem Name";
        }
    }
}
