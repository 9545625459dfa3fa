/*
 * Builds schema collections for DB2 connections. Each collection name is routed to an
 * MVS-specific, AS400-specific or generic query class, chosen from the server platform of the
 * session in use. PrepareCollection first stores the session, because ServerType reads it. It then
 * initializes the chosen collection, reads its table and always disposes it. The remaining
 * overrides adjust shared metadata from the same session. They fill in version, host, schema and
 * parameter-marker details, and they let the XML data type row depend on the SQLAM level and on
 * how XML is described.
 */
using System;
using System.Data;
using System.Data.Common;
using MiviTra.Common;
using MiviTra.Parser;
using JalroNia.DB2.DRDA;

namespace JalroNia.DB2
{
    /// <summary>
    /// Provides a mechanism for deriving DB2 schema tables from the underlying source
    /// </summary>
    internal class DB2MetaDataFactory : CommonMetaDataFactory
	{
		/// <summary>
		/// Passes the metadata file name straight to the base factory; nothing else is set up here.
		/// </summary>
		internal DB2MetaDataFactory(String metaDataFile) : base(metaDataFile) {}

        /// <summary>
        /// Falls back to UNKNOWN when there is no session or no communication object. UNKNOWN is
        /// neither MVS nor AS400, so every collection then uses its generic class.
        /// </summary>
        protected JalroNia.DB2.DRDA.DRDAPlatform ServerType { get { return (Session != null && Session.Communication != null ? Session.Communication.ServerType : JalroNia.DB2.DRDA.DRDAPlatform.UNKNOWN); } }

        /// <summary>
        /// Holds the session stored by the most recent PrepareCollection call; ServerType reads it.
        /// </summary>
        protected DB2Session Session { get { return m_session; } set { m_session = value; } }

        /// <summary>
        /// Picks, fills and returns one schema collection. For example, Tables on an AS400 server
        /// runs DB2AS400TablesCollection, the same name on MVS runs DB2MVSTablesCollection, and any
        /// other platform gets DB2TablesCollection. An unrecognised name throws before any
        /// collection object is created.
        /// </summary>
        protected override System.Data.DataTable PrepareCollection(string collectionName, string[] restrictions, DbConnection connection, CommonSession session)
        {
            DB2MetaDataCollection collection = null;
            DataTable results = null;

            // This must happen before the first ServerType read below, or the platform would come
            // from the previous call's session. The cast throws InvalidCastException for a session
            // that is not a DB2Session.
            m_session = (DB2Session)session;
            
            // Each branch tests MVS first, then AS400, and defaults to the generic class, so a new
            // platform value falls to the generic query.
            if (collectionName == DB2MetaDataCollectionNames.VSTables)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSVSTablesCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400VSTablesCollection();
                else
                    collection = new DB2VSTablesCollection();
            }
            else if (collectionName == DB2MetaDataCollectionNames.VSColumns)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSVSColumnsCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400VSColumnsCollection();
                else
                    collection = new DB2VSColumnsCollection();
            }
            else if (collectionName == DB2MetaDataCollectionNames.VSForeignKeys)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSVSForeignKeysCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400VSForeignKeysCollection();
                else
                    collection = new DB2VSForeignKeysCollection();
            }
            else if (collectionName == DB2MetaDataCollectionNames.VSViews)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSVSViewsCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400VSViewsCollection();
                else
                    collection = new DB2VSViewsCollection();
            }
            else if (collectionName == DB2MetaDataCollectionNames.VSUniqueKeys)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSVSUniqueKeysCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400VSUniqueKeysCollection();
                else
                    collection = new DB2VSUniqueKeysCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.VSIndexes)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSVSIndexesCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400VSIndexesCollection();
                else
                    collection = new DB2VSIndexesCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.VSIndexColumns)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSVSIndexColumnsCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400VSIndexColumnsCollection();
                else
                    collection = new DB2VSIndexColumnsCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.VSProcedures)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSVSProceduresCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400VSProceduresCollection();
                else
                    collection = new DB2VSProceduresCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.VSScalarFunctions)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSVSScalarFunctionsCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400VSScalarFunctionsCollection();
                else
                    collection = new DB2VSScalarFunctionsCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.VSParameters)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSVSParametersCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400VSParametersCollection();
                else
                    collection = new DB2VSParametersCollection();
            }
            else if (collectionName == DB2MetaDataCollectionNames.VSForeignKeyColumns)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSVSForeignKeyColumnsCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400VSForeignKeyColumnsCollection();
                else
                    collection = new DB2VSForeignKeyColumnsCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.VSTriggers)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSVSTriggersCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400VSTriggersCollection();
                else
                    collection = new DB2VSTriggersCollection();
            }
            else if (collectionName == DB2MetaDataCollectionNames.Columns)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSColumnsCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400ColumnsCollection();
                else
                    collection = new DB2ColumnsCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.ForeignKeys)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSForeignKeysCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400ForeignKeysCollection();
                else
                    collection = new DB2ForeignKeysCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.Indexes)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSIndexesCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400IndexesCollection();
                else
                    collection = new DB2IndexesCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.PrimaryKeys)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSPrimaryKeysCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400PrimaryKeysCollection();
                else
                    collection = new DB2PrimaryKeysCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.Procedures)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSProceduresCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400ProceduresCollection();
                else
                    collection = new DB2ProceduresCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.ProcedureParameters)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSProcedureParametersCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400ProcedureParametersCollection();
                else
                    collection = new DB2ProcedureParametersCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.Schemata)
            {
                // Schemata has no MVS-specific class, so MVS servers get the generic
                // DB2SchemataCollection here.
                if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400SchemataCollection();
                else
                    collection = new DB2SchemataCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.Tables)
            {
                // Tables on AS400 resolves to DB2AS400TablesCollection, which classifies tables as
                // system or user from their schema and name.
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSTablesCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400TablesCollection();
                else
                    collection = new DB2TablesCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.TablePrivileges)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSTablePrivilegesCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400TablePrivilegesCollection();
                else
                    collection = new DB2TablePrivilegesCollection();

            }
            else if (collectionName == DB2MetaDataCollectionNames.Views)
            {
                if (ServerType == DRDAPlatform.MVS)
                    collection = new DB2MVSViewsCollection();
                else if (ServerType == DRDAPlatform.AS400)
                    collection = new DB2AS400ViewsCollection();
                else
                    collection = new DB2ViewsCollection();

            }
            else
                throw CEM.CreateUndefinedCollection(collectionName);

            // Initialize gets the caller's restrictions together with the inherited restrictions
            // table; GetSchemaTable then runs the query.
            try
            {
                collection.Initialize(collectionName, restrictions, connection, session, m_restrictionsTable);
                results = collection.GetSchemaTable();
            }
            finally
            {
                // Dispose runs even if Initialize or GetSchemaTable throws. In that case the
                // exception propagates and nothing is returned.
                collection.Dispose();
            }

            return results;
        }

        /// <summary>
        /// Overwrites the first row of the data source information table with values from the
        /// session. The table must already contain a row and the columns used here, including Host
        /// and DefaultSchema.
        /// </summary>
        protected override void FixUpDataSourceInformation(DataTable dataSourceInfoTable, CommonSession session)
        {
            // Rows[0] throws if the table is empty.
            DataRow dataSourceInfoRow = dataSourceInfoTable.Rows[0];
            dataSourceInfoRow[dataSourceInfoTable.Columns[DbMetaDataColumnNames.DataSourceProductVersion]] = session.ServerVersion;
            dataSourceInfoRow[dataSourceInfoTable.Columns[DbMetaDataColumnNames.DataSourceProductVersionNormalized]] = session.ServerVersionNormalized;
            dataSourceInfoRow[dataSourceInfoTable.Columns["Host"]] = ((DB2Session)session).Host;
            dataSourceInfoRow[dataSourceInfoTable.Columns["DefaultSchema"]] = ((DB2Session)session).DefaultSchema;

            // Only the DB2 parser dialect gets named markers. With the format "@{0}", a parameter
            // named id is written as @id. The pattern needs a letter, underscore, @ or # after the
            // @, and then whitespace or end of text after the name. So "@id" at the end of a
            // statement matches, but "@id," does not, because a comma follows. Other dialects keep
            // the values already in the table.
            if(((DB2Session)session).ParserDialect == SQLDialect.DB2)
            {
                dataSourceInfoRow[dataSourceInfoTable.Columns[DbMetaDataColumnNames.ParameterMarkerFormat]] = "@{0}";
                dataSourceInfoRow[dataSourceInfoTable.Columns[DbMetaDataColumnNames.ParameterMarkerPattern]] = "@[\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}_@#][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Lm}\\p{Nd}\\uff3f_@#\\$]*(?=\\s+|$)";
            }

            // Commits the edits so the row reads as unchanged afterwards.
            dataSourceInfoRow.AcceptChanges();
        }

        /// <summary>
        /// Decides whether a metadata row applies to the connected server. In the DataTypes
        /// collection the XML row is kept only when the SQLAM level is 8 or higher; for example,
        /// level 7 hides it. Every other row, and the XML row of any other collection, goes to the
        /// base check.
        /// </summary>
        protected override bool IsRowSupportedByCurrentVersion(System.Data.DataTable schemaTable, System.Data.DataRow requestedCollectionRow, CommonSession commonSession)
        {
            if (schemaTable.TableName.Equals(DbMetaDataCollectionNames.DataTypes))
            {
                DataColumn colTypeName = schemaTable.Columns[DbMetaDataColumnNames.TypeName];
                string typeName = (string)requestedCollectionRow[colTypeName];

                // The type name is compared without regard to case, so xml and XML both hit this
                // branch.
                if (typeName.Equals("XML", StringComparison.InvariantCultureIgnoreCase))
                {
                    DB2Session session = (DB2Session)commonSession;

                    return session.Communication.SQLAMLevel >= 8;
                }
            }

            return base.IsRowSupportedByCurrentVersion (schemaTable, requestedCollectionRow, commonSession);
        }

        /// <summary>
        /// Supplies per-session values for the XML row of DataTypes. When XmlDescribeType is Blob,
        /// DataType reports System.Byte[] and LiteralPrefix is X' for a hex literal. Otherwise they
        /// report System.String and a plain quote. Any other column of the XML row, and every other
        /// row, comes from the base.
        /// </summary>
        protected override object GetSchemaColumnValue(DataColumn schemaColumn, DataRow schemaRow, DataTable schemaTable, CommonSession session)
        {
            if (schemaTable.TableName == DbMetaDataCollectionNames.DataTypes)
            {
                DataColumn colTypeName = schemaTable.Columns[DbMetaDataColumnNames.TypeName];
                string typeName = (string)schemaRow[colTypeName];

                if (typeName.Equals("XML", StringComparison.InvariantCultureIgnoreCase))
                {
                    if(schemaColumn.ColumnName == DbMetaDataColumnNames.DataType)
                    {
                        if (((DB2Session)session).XmlDescribeType == DB2DbType.Blob)
                            return typeof(byte[]).FullName;
                        else
                            return typeof(string).FullName;
                    }
                    else if(schemaColumn.ColumnName == DbMetaDataColumnNames.LiteralPrefix)
                    {
                        if(((DB2Session)session).XmlDescribeType == DB2DbType.Blob)
                            return "X'";
                        else
                            return "'";
                    }
                }
            }

            return base.GetSchemaColumnValue (schemaColumn, schemaRow, schemaTable, session);
        }

		#region Member Variables
        /// <summary>
        /// Assigned on each PrepareCollection call and not cleared after it, so it keeps referring
        /// to the last session used.
        /// </summary>
        DB2Session                  m_session;
		#endregion // Member Variables

    }
}
