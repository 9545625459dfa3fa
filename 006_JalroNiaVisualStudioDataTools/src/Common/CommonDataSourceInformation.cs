using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace JalroNia.VisualStudio.DataTools.Common
{
    /// <summary>
    /// Defines an object that describes the common underlying characteristics of any 
    /// data source.
    /// </summary>
    internal class CommonDataSourceInformation : AdoDotNetDataSourceInformation
    {
        internal const String Host = "Host";

        const string c_productKeyName = @"Software\Progress TalraRa\Connect for ADO.NET 3.5";
        /// <summary>
        /// A per-instance cache of registry lookups, keyed without regard to case.
        /// </summary>
        Dictionary<string, object> m_customProperties = null;
        
        /// <summary>
        /// Common Data Source Information C'tor
        /// </summary>
        /// <param name="dataConnection"></param>
        internal CommonDataSourceInformation(DataConnection dataConnection)
            : base(dataConnection)
		{
			// These names must match what RetrieveValue handles below; a name not handled there
			// falls through to the base class.
			AddProperty("DefaultSchema");
			AddProperty("CommandPrepareSupport", "1,4");

            // For information on CommandDeriveParametersSupport see Microsoft.VisualStudio.Data.DataParameterInformation.DeriveParameters and
            // TR_VSDATA 413 - TR_VSDATA 418 in TR_VSDATA.doc.
            AddProperty("CommandDeriveParametersSupport", "4");

            // For information on CommandDeriveSchemaSupport see Microsoft.VisualStudio.Data.DataCommand.DeriveSchema and
            // TR_VSDATA 419 - TR_VSDATA 428 in TR_VSDATA.doc.
			AddProperty("CommandDeriveSchemaSupport", "1,4");

            // For information on CommandExecuteSupport see Microsoft.VisualStudio.Data.DataCommand.ExecuteReader, 
            // Microsoft.VisualStudio.Data.DataCommand.ExecuteWithoutResults, 
            // Microsoft.VisualStudio.Data.DataCommand.ExecuteWithResults, 
            // Microsoft.VisualStudio.Data.DataCommand.ExecuteXmlReader and 
            // TR_VSDATA 543 - TR_VSDATA 549 in TR_VSDATA.doc.
			AddProperty("CommandExecuteSupport", "1,4");

			AddProperty("SupportsAnsi92Sql", true);
			AddProperty("ParameterPrefix");
            AddProperty(Host);
        }

        /// <summary>
        /// Retrieves the specified property's value from the underlying provider using the 
        /// appropriate implementation for the specified data type.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property to retrieve.
        /// </param>
        /// <returns>
        /// The property's associated value.
        /// </returns>
        protected override object RetrieveValue(string propertyName)
        {
			if (propertyName.Equals("DefaultSchema", StringComparison.InvariantCultureIgnoreCase))
				return DataSourceInformation.Rows[0]["DefaultSchema"];

			if (propertyName.Equals(Host, StringComparison.InvariantCultureIgnoreCase))
				return DataSourceInformation.Rows[0][Host];

			if (propertyName.Equals("ParameterPrefix", StringComparison.InvariantCultureIgnoreCase))
			{
				string rowValue = (string)DataSourceInformation.Rows[0][DbMetaDataColumnNames.ParameterMarkerFormat];
				// A marker of "?" has no prefix, so it falls through to the base class.
				if (rowValue != "?")
				{
					// The ParameterMarkerFormat is of the form x{0} where x is the parameter prefix character.  We strip off the format characters.
					return rowValue[0];
				}
			}

			return base.RetrieveValue(propertyName);
		}

        /// <summary>
        /// Pattern which describes how a data source specifies quoted identifiers.
        /// </summary>
        internal string QuotedIdentifierPattern
        {
            get { return (string)DataSourceInformation.Rows[0][DbMetaDataColumnNames.QuotedIdentifierPattern]; }
        }

        /// <summary>
        /// The DataSourceProductVersion in the standard format major.minor.build.
        /// </summary>
        internal string DataSourceProductVersionNormalized
        {
            get { return (string)DataSourceInformation.Rows[0][DbMetaDataColumnNames.DataSourceProductVersionNormalized]; }
        }

        /// <summary>
        /// Gets the value of a custom data connection property.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the custom property as stored in the registry under c_productKeyName.
        /// </param>
        /// <param name="defaultValue">
        /// The default value to use if the value stored in the registry cannot be interpreted.
        /// The data type of defaultValue determines the data type of the value returned by this
        /// method.
        /// </param>
        /// <returns>
        /// The value of the custom property.
        /// </returns>
        private object GetCustomProperty(string propertyName, object defaultValue)
        {
            // The cache is created on first use.
            if (m_customProperties == null)
            {
                m_customProperties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            }

            object result;
            if (m_customProperties.ContainsKey(propertyName))
            {
                result = m_customProperties[propertyName];
            }
            else
            {
                result = defaultValue;
                try
                {
                    // The result is cached even when the key or value is missing or conversion
                    // fails, so the registry is read only once per name per instance.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(c_productKeyName);
                    if (key != null)
                    {
                        object value = key.GetValue(propertyName);
                        string strValue = value as string;
                        if (strValue != null)
                        {
                            // The type of defaultValue decides the converted type, so defaultValue
                            // must not be null.
                            Type resultType = defaultValue.GetType();
                            result = Convert.ChangeType(strValue, resultType, CultureInfo.InvariantCulture);
                        }
                    }
                }
                catch (Exception)
                {
                    // Ignore all errors and just use default values.
                }

                m_customProperties.Add(propertyName, result);
            }
            return result;
        }

        /// <summary>
        /// Gets the value of a custom data connection property.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the custom property as stored in the registry under c_productKeyName.
        /// </param>
        /// <param name="defaultValue">
        /// The default value to use if the value stored in the registry cannot be interpreted.
        /// </param>
        /// <returns>
        /// The value of the custom property.
        /// </returns>
        internal bool GetCustomBoolProperty(string propertyName, bool defaultValue)
        {
            // The cast is valid because the value is converted to the type of the bool default or
            // falls back to that default.
            return (bool)GetCustomProperty(propertyName, defaultValue);
        }
    }
}
