/*
 * Describes DB2 data source traits to the designer: catalogs are unsupported, and schemas are
 * supported with a dot separator. Identifiers are stored uppercase and quoted with double quotes.
 * Every property is fixed at construction except Database, which RetrieveValue reads from the live
 * connection.
 */
using System;
using System.Data.OleDb;
using Microsoft.VisualStudio.Data;
using JalroNia.VisualStudio.DataTools.Common;

namespace JalroNia.VisualStudio.DataTools.DB2
{
    internal class DB2DataSourceInformation : CommonDataSourceInformation
    {
        internal const string Database = "Database";

        public DB2DataSourceInformation(DataConnection connection)
            : base(connection)
        {
            AddProperty("CatalogSupported", false);
            AddProperty("CatalogSupportedInDml", false);
            AddProperty("DefaultCatalog", "");
            AddProperty("IdentifierPartsStorageCase", "U");
            AddProperty("SupportsQuotedIdentifierParts", true);
            AddProperty("IdentifierOpenQuote", "\"");
            AddProperty("IdentifierCloseQuote", "\"");
            AddProperty("SchemaSeparator", ".");
            AddProperty("SchemaSupported", true);
            AddProperty("SchemaSupportedInDml", true);
            // Registered without a value; RetrieveValue supplies it.
            AddProperty(Database);
        }

        protected override object RetrieveValue(string propertyName)
        {
            // The match ignores case, so "database" also matches; other names go to the base
            // class.
            if (propertyName.Equals(Database, StringComparison.InvariantCultureIgnoreCase))
            {
                System.Data.Common.DbConnection cnn = ProviderObject as System.Data.Common.DbConnection;

                return cnn.Database;
            }
           
            return base.RetrieveValue(propertyName);
        }
    }
}
