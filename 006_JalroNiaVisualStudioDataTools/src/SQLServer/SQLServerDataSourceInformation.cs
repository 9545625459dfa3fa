/*
 * Describes the SQL Server data source to the designer. Identifier parts are quoted with square
 * brackets, and schemas are separated by a dot and can be used in DML. InstanceName is registered
 * without a value and is read only when requested.
 */
using System;
using Microsoft.VisualStudio.Data;
using JalroNia.VisualStudio.DataTools.Common;

namespace JalroNia.VisualStudio.DataTools.SQLServer
{
    class SQLServerDataSourceInformation : CommonDataSourceInformation
    {
        //  Here are standard properties of DataSourceInformation.
        internal const string InstanceName = "InstanceName";  //  DataSourceInformation directly supports only this name.

        public SQLServerDataSourceInformation(DataConnection connection)
            : base(connection)
        {
            AddProperty("IdentifierPartsStorageCase", "M");
            base.AddProperty("SupportsQuotedIdentifierParts", true);
            base.AddProperty("IdentifierOpenQuote", "[");
            base.AddProperty("IdentifierCloseQuote", "]");
            AddProperty("SchemaSeparator", ".");
            AddProperty("SchemaSupported", true);
            AddProperty("SchemaSupportedInDml", true);
            AddProperty(InstanceName);
        }

        protected override object RetrieveValue(string propertyName)
        {
            if (propertyName.Equals(InstanceName, StringComparison.InvariantCultureIgnoreCase))
            {
                // Reads the first row of the DataSourceInformation table, so that table must hold
                // at least one row whenever InstanceName is requested.
                return DataSourceInformation.Rows[0][InstanceName];
            }
            else
            {
                return base.RetrieveValue(propertyName);
            }
        }
    }
}
