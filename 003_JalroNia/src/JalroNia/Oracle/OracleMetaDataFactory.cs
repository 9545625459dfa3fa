/*
 * Builds schema-collection tables and fills server details into the data-source information table,
 * overriding two hooks of CommonMetaDataFactory, whose constructor is given the resource name
 * JalroNia.Oracle.OracleMetaData.xml. PrepareCollection maps a collection name to one collection
 * class, initializes it with the restrictions, connection and session, takes its schema table and
 * disposes it on every path. FixUpDataSourceInformation copies version, default schema, host and
 * connection identifiers from the OracleSession into the table's first row and accepts the change.
 */
using System.Data;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
    internal class OracleMetaDataFactory : CommonMetaDataFactory
    {
        internal const string footprint = "$Revision:   1.13  $";

        internal OracleMetaDataFactory()
            : base("JalroNia.Oracle.OracleMetaData.xml")
        {
        }
        #region CommonMetaDataFactory Members

        /// <summary>
        /// Names are compared with string ==, so matching is exact and case-sensitive; each
        /// recognized name yields exactly one collection class, and an unrecognized name throws the
        /// exception from CEM.CreateUndefinedCollection before any collection object is created.
        /// </summary>
        protected override DataTable PrepareCollection(string collectionName, string[] restrictions,
            DbConnection connection, CommonSession session)
        {
            OracleMetaDataCollection mdc;

            if (collectionName == OracleMetaDataCollectionNames.Columns)
            {
                mdc = new OracleColumnsCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.ForeignKeys)
            {
                mdc = new OracleForeignKeysCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.Indexes)
            {
                mdc = new OracleIndexesCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.PrimaryKeys)
            {
                mdc = new OraclePrimaryKeysCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.ProcedureParameters)
            {
                mdc = new OracleProcedureParametersCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.Procedures)
            {
                mdc = new OracleProceduresCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.Schemata)
            {
                mdc = new OracleSchemataCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.Sequences)
            {
                mdc = new OracleSequencesCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.Synonyms)
            {
                mdc = new OracleSynonymsCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.TablePrivileges)
            {
                mdc = new OracleTablePrivilegesCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.Tables)
            {
                mdc = new OracleTablesCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.Views)
            {
                mdc = new OracleViewsCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_Columns)
            {
                mdc = new OracleVSColumnsCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_ForeignKeyColumns)
            {
                mdc = new OracleVSForeignKeyColumnsCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_ForeignKeys)
            {
                mdc = new OracleVSForeignKeysCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_ScalarFunctions)
            {
                mdc = new OracleVSScalarFunctionsCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_IndexColumns)
            {
                mdc = new OracleVSIndexColumnsCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_Indexes)
            {
                mdc = new OracleVSIndexesCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_PackageParameters)
            {
                mdc = new OracleVSPackageParametersCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_PackageScalarFunctions)
            {
                mdc = new OracleVSPackageScalarFunctionsCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_PackageProcedures)
            {
                mdc = new OracleVSPackageProceduresCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_Parameters)
            {
                mdc = new OracleVSParametersCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_Procedures)
            {
                mdc = new OracleVSProceduresCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_Tables)
            {
                mdc = new OracleVSTablesCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_Triggers)
            {
                mdc = new OracleVSTriggersCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_UniqueKeys)
            {
                mdc = new OracleVSUniqueKeysCollection();
            }
            else if (collectionName == OracleMetaDataCollectionNames.VS_Views)
            {
                mdc = new OracleVSViewsCollection();
            }
            else
            {
                throw CEM.CreateUndefinedCollection(collectionName);
            }

            DataTable resultTable = null;

            // The finally block disposes the collection even when Initialize or GetSchemaTable
            // throws; the exception still reaches the caller and nothing is returned, otherwise
            // the table from GetSchemaTable is returned as produced.
            try
            {
                mdc.Initialize(collectionName, restrictions, connection, session);
                resultTable = mdc.GetSchemaTable();
            }
            finally
            {
                mdc.Dispose();
            }

            return resultTable;
        }

        /// <summary>
        /// Writes into row 0, so the table must already hold a row, and commonSession has to be an
        /// OracleSession for the property reads below to succeed.
        /// </summary>
        protected override void FixUpDataSourceInformation(DataTable dataSourceInfoTable, CommonSession commonSession)
        {
            OracleSession session = commonSession as OracleSession;
            DataRow row = dataSourceInfoTable.Rows[0];

            // The two version columns are found through DbMetaDataColumnNames constants; the
            // others by literal names the table must contain.
            row[dataSourceInfoTable.Columns[DbMetaDataColumnNames.DataSourceProductVersion]] = session.ServerVersion;
            row[dataSourceInfoTable.Columns[DbMetaDataColumnNames.DataSourceProductVersionNormalized]] = session.ServerVersionNormalized;
            row[dataSourceInfoTable.Columns["DefaultSchema"]] = session.DefaultSchema;
            row[dataSourceInfoTable.Columns["Host"]] = session.Host;
            // SID and ServiceName are written only when the session value is not the empty string;
            // otherwise the column keeps whatever it already held.
            if (session.SID != string.Empty)
                row[dataSourceInfoTable.Columns["SID"]] = session.SID;
            if (session.ServiceName != string.Empty)
                row[dataSourceInfoTable.Columns["ServiceName"]] = session.ServiceName;
            // Sets the row state to Unchanged, so the written values count as original data rather
            // than pending edits.
            row.AcceptChanges();
        }
        #endregion
    }
}
