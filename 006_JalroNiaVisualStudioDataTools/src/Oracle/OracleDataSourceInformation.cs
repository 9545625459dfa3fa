using System;
using Microsoft.VisualStudio.Data;
using JalroNia.VisualStudio.DataTools.Common;

// OracleDataSourceInformation exists to provide a way to expose static or computed information about the 
// underlying data source represented by an instance of OracleConnection.

namespace JalroNia.VisualStudio.DataTools.Oracle
{
	// @doc INTERNAL
    // @class OracleDataSourceInformation | Class that defines data source information for the
    // .NET Framework Data Provider for Oracle.
    internal class OracleDataSourceInformation : CommonDataSourceInformation
    {
		internal const string SID = "SID";
		internal const string ServiceName = "ServiceName";
		
		// @doc INTERNAL
        // @mfunc constructor
        // @ rvalue | OracleDataSourceInformation | OracleDataSourceInformation | |
        public OracleDataSourceInformation(DataConnection connection) : base(connection)
        {
            AddProperty("IdentifierPartsStorageCase", "U"); // uppercase;
            AddProperty("SupportsQuotedIdentifierParts", true);
            AddProperty("IdentifierOpenQuote", "\"");
            AddProperty("IdentifierCloseQuote", "\"");
            AddProperty("SchemaSupported", true);
            AddProperty("SchemaSupportedInDml", true);
            // SID and ServiceName are registered without values, so they are read through
            // RetrieveValue.
            AddProperty(SID);
            AddProperty(ServiceName);
        }

        // @doc INTERNAL
        // @mfunc object | OracleDataSourceInformation | RetrieveValue | Retrieves the value of the 
        // specified property | 
        // Retrieves the value of the specified property. The <c>propertyName</c> parameter specifies the name 
        // of the property to retrieve. The @rvalue is the value of the specified property.
        protected override object RetrieveValue(string propertyName)
        {
			// Both SID and ServiceName come from the first row of the data-source information
			// table, so that row must exist.
			if(propertyName.Equals(SID, StringComparison.InvariantCultureIgnoreCase))
                return DataSourceInformation.Rows[0][SID];
            if (propertyName.Equals(ServiceName, StringComparison.InvariantCultureIgnoreCase))
                return DataSourceInformation.Rows[0][ServiceName];
            return base.RetrieveValue(propertyName);
        }
    }
}
