namespace MiviTra.Common {
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Reflection;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// <para>
    /// An instance of this class is usually constructed by a data provider's <b>DbConnection</b>
    /// subclass.  The constructor parses the MetaDataCollections XML file to retrieve the
    /// definition of each collection, including:
    /// </para>
    /// <list type="bullet">
    /// <item><description>
    ///     The number of restrictions in the collection,
    /// </description></item>
    /// <item><description>
    ///     The minimum and maximum provider version supported,
    /// </description></item>
    /// <item><description>
    ///     The method by which the collection is populated.
    /// </description></item>
    /// </list>
    /// </summary>

    internal class CommonMetaDataFactory {

        internal const string footprint = "$Revision:   1.10  $";

        //----------------------------------------------------------------------
        // DataSet, DataTables, and DataColumns for the MetaDataCollections XML file:
        //

        private DataSet     m_metaDataCollectionsDataSet;
        private DataTable   m_metaDataTable;
        private DataColumn  m_metaDataCollectionNameColumn;
        private DataColumn  m_populationMechanismColumn;

        //----------------------------------------------------------------------
        // For validating restrictions:
        //

        protected DataTable   m_restrictionsTable;		// allow subclasses to see it
        private DataColumn  m_restrictionsCollectionNameColumn;
        private DataColumn  m_restrictionsIsRequiredColumn;
        private DataColumn  m_restrictionsRestrictionNameColumn;
        /// <summary>
        /// Restriction strings longer than this are rejected with NotSupportedException before any
        /// query is built; subclasses may change the limit.
        /// </summary>
        protected int       m_maxRestrictionLength = 4096; 

        /// <summary>
        /// Reads the named resource assuming it is an XML file holding the meta
        /// data collection definitions.
        /// </summary>

        internal CommonMetaDataFactory(string metaDataXmlResourceName)
        {
            //------------------------------------------------------------------
            // DataSet and Column Management:
            //

            // Allocate a new DataSet.
            m_metaDataCollectionsDataSet = new DataSet();
            // Invariant culture keeps the DataSet's sorting and string comparisons the same
            // whatever the thread culture of the calling application.
            m_metaDataCollectionsDataSet.Locale = CultureInfo.InvariantCulture;

            // Read the string resource into the DataSet. It is embedded in the provider, the
            // assembly of the derived factory.
            Stream  streamResource = GetType().Assembly.GetManifestResourceStream(metaDataXmlResourceName);
            // The resource must hold the schema inline, since every table and column looked up
            // below is fetched by name and comes back null if the XML did not define it.
            m_metaDataCollectionsDataSet.ReadXml(streamResource);

            // Get the table and some columns that are mentioned in the base class code.
            m_metaDataTable = m_metaDataCollectionsDataSet.Tables
                [DbMetaDataCollectionNames.MetaDataCollections];
            // These column references are cached once so that every later row lookup reads by
            // DataColumn and skips a name search.
            m_metaDataCollectionNameColumn = m_metaDataTable.Columns
                [DbMetaDataColumnNames.CollectionName];
            m_populationMechanismColumn = m_metaDataTable.Columns
                ["PopulationMechanism"];
            
            // Get the Restrictions table and columns that we use in this class.
            m_restrictionsTable = m_metaDataCollectionsDataSet.Tables
                [DbMetaDataCollectionNames.Restrictions];
            m_restrictionsCollectionNameColumn = m_restrictionsTable.Columns
                [DbMetaDataColumnNames.CollectionName];
            m_restrictionsIsRequiredColumn = m_restrictionsTable.Columns
                ["IsRequired"];
            m_restrictionsRestrictionNameColumn = m_restrictionsTable.Columns
                ["RestrictionName"];
        }

        //----------------------------------------------------------------------
        // Exported Functions
        //

        /// <summary>
        /// This is the protocol callback routine to GetSchema.  For a given
        /// collection named "<c>A</c>", the collection is evaluated as follows.
        /// 
        /// <para>If the population mechanism is "DataTable", then we clone the
        /// data table named "<c>A</c>" from the metadata XML file after
        /// removing hidden columns.</para>
        /// 
        /// <para>If the population mechanism is "SQLCommand", then the
        /// embedded query is executed with the restrictions substituted.</para>
        /// 
        /// <para>Otherwise we call virtual method "PrepareCollection" to
        /// execute the collection.  The default behavior is to throw
        /// <c>NotSupportedException</c>.  Derived classes can override the
        /// method to handle these collections.</para>
        /// </summary>

        //..................................................................
        virtual internal DataTable GetSchema (
        //..................................................................
            string                      collectionName,
            string[]                    restrictions,
            DbConnection                connection,
            CommonSession				session)
        {
            //------------------------------------------------------------------
            // Get the Collection Metadata
            //
            DataRow                 metaDataRow                 = null;
            DataTable               implementationDataTable     = null;

            // Get the metadata row matching the collectionName and db version.
            //
            metaDataRow = GetMetaDataRow(collectionName, 
				session);

            // Get the actual collection name from the metadata row, in case the
            // passed in name is a synonym or is not properly capitalized. We
            // can't modify the passed-in name, since it may be a restriction,
            // which would get clobbered.
            //
            string              actualCollectionName            = metaDataRow[m_metaDataCollectionNameColumn, DataRowVersion.Current] as string;

            //------------------------------------------------------------------
            // Validate Collection Restrictions
            //

            // The ADO.NET specifications requires that a NotSupportedException
            // be thrown when the length of a collection restriction is too
            // long.
            if (restrictions != null &&
                    restrictions.Length > 0)
            {
                // A null entry is allowed here and means "no restriction at this position", so
                // only non-null entries are checked for length.
                for (int i = 0; i < restrictions.Length; i++)
                {
                    if (restrictions[i] != null &&
                            restrictions[i].Length > m_maxRestrictionLength)
                    {
                        throw CEM.CreateNotSupported();
                    }
                }
            }

            // Verify number of restrictions as specified in metadata.
            DataColumn numberOfRestrictionsColumn = m_metaDataTable.Columns
                [DbMetaDataColumnNames.NumberOfRestrictions];
            // NumberOfRestrictions must be stored as Int32 in the XML, or this unboxing cast
            // throws InvalidCastException.
            Int32               restrictionCount = (Int32) metaDataRow[numberOfRestrictionsColumn, DataRowVersion.Current];

            // Fewer restrictions than the declared count is accepted; missing positions are filled
            // with defaults or checked as required further on.
            if (restrictions != null &&
                    restrictions.Length > restrictionCount)
            {
                throw CEM.CreateTooManyRestrictions(actualCollectionName);
            }

            // Check whether the required restrictions are specified.
            EnsureRequiredRestrictionsSpecified(collectionName, restrictions);

            //------------------------------------------------------------------
            // Ask derived class to handle collection creation

            string  populationMechanism = metaDataRow[m_populationMechanismColumn,
                                                DataRowVersion.Current]
                                                as string;
				// delegate treatment of selected collections to user classes
				if (populationMechanism == "DataTable")
				{
					// Select the columns from the embeded data table that we
					// want to return. The MetaDataCollections table will have
					// the PopulationMechanism and PopulationString columns
					// removed. Then do the copy.
					String[]		hiddenColumnNames;

					// Only the MetaDataCollections table hides its population columns, because
					// those columns describe how this factory works internally.
					if (actualCollectionName == DbMetaDataCollectionNames.MetaDataCollections)
					{
						// Selct columns that are external to the user
						hiddenColumnNames = new String[] {"PopulationMechanism", "PopulationString"};
					}
					else
					{
						hiddenColumnNames = null;
					}

					// if any restrictions were specified, throw.
                    if (restrictions != null && restrictions.Length > 0)
                    {
						// Embedded tables are returned whole and cannot be filtered, so any
						// restriction at all is treated as one too many.
						throw CEM.CreateTooManyRestrictions(actualCollectionName);
                    }

					implementationDataTable = CloneAndFilterEmbeddedTable
                            (
                            actualCollectionName,
                            hiddenColumnNames,
							session
                            );

                    // Certain columns of DataSourceInformation table are provider specific, so fix them up based upon the connection instance.
                if (actualCollectionName == DbMetaDataCollectionNames.DataSourceInformation)
                {
                        // The embedded row holds placeholder version values; the server version of
                        // the live session replaces them here.
                        FixUpDataSourceInformation(implementationDataTable, session);
                    }
                }
            else if (populationMechanism == "SQLCommand")
            {
                // This is the only branch that uses the connection, so the connection must be open
                // and non-null for SQLCommand collections.
                implementationDataTable = ExecuteCommand(metaDataRow, restrictions, connection, session);
            }
            else
            {
                //--------------------------------------------------------------
                // Ask a derived class to handle collection
                // computation to our user.
                //
                implementationDataTable = PrepareCollection
                    (
                    actualCollectionName,
                    restrictions,
                    connection,
					session								   
                    );
            }

            // Return the collection
            return (implementationDataTable);
        }

        //----------------------------------------------------------------------
        // Getters
        //

        /// <summary>
        /// Public to allow native data provider to determine if a metadata
        /// row is valid for the current server.
        /// </summary>
        internal DataRow GetMetaDataRow(string collectionName, CommonSession session)
        {
            // Iterate the rows containing the metadata collections.
            // If we find a row with a collection named "collectionName", then...
            //      it cannot be supported if its minimum version is newer than the server's.
            //      it cannot be supported if its maximum version is older than the server's.
            bool foundNamedCollection = false;
            // Several rows may share one collection name, each covering a different server version
            // range; the first row whose range fits the server wins.
            foreach (DataRow row in m_metaDataTable.Rows)
            {
                string targetCollectionName = row
                    [m_metaDataCollectionNameColumn, DataRowVersion.Current]
                    as string;
                // Matching ignores case, so "tables" finds "Tables"; the caller then reads the
                // row's own spelling of the name.
                if (StringComparer.CurrentCultureIgnoreCase.Equals(targetCollectionName, collectionName))
                {
                    foundNamedCollection = true;

                    if (IsRowSupportedByCurrentVersion(m_metaDataTable, row, session))
                    {
                        return (row);
                    }
                }
            }
            if (foundNamedCollection)
            {
                // The exception created here is not thrown, so a name that exists but fits no
                // version range ends in the same UndefinedCollection error as an unknown name.
                CEM.CreateUnsupportedVersion(collectionName);
            }
            throw CEM.CreateUndefinedCollection(collectionName);
        }
        
        /// <summary>
        /// Iterate restrictions table and make sure that all required columns have corresponding restrictions specified.
        /// </summary>
        /// <param name="collectionName">Name of the collection</param>
        /// <param name="restrictions">Restrictions for the collection</param>
        internal void EnsureRequiredRestrictionsSpecified(String collectionName, String[] restrictions)
        {
            // Counts only the restriction rows of this collection, so the value follows the order
            // those rows appear in the XML, not any RestrictionNumber column. For example, the
            // third row for the collection is checked against restrictions[2].
            int             requiredColumnPosition = 0;

            foreach (DataRow row in m_restrictionsTable.Rows)
            {
                string      restrictionCollectionName = row[m_restrictionsCollectionNameColumn, DataRowVersion.Current] as string;
                if (StringComparer.CurrentCultureIgnoreCase.Equals(restrictionCollectionName, collectionName))
                {
                    bool                isRequired  = false;

                    // Check whether this restriction is required.
                    if (m_restrictionsIsRequiredColumn != null)
                    {
                        object          isRequiredObject = row[m_restrictionsIsRequiredColumn, DataRowVersion.Current];

                        // A DBNull IsRequired value counts as optional.
                        if (isRequiredObject != DBNull.Value)
                        {
                            isRequired = (bool) isRequiredObject;
                        }
                    }

                    // Throw exception if the required restriction is not specified.
                    if (isRequired == true && 
                        (restrictions == null || requiredColumnPosition >= restrictions.Length || restrictions[requiredColumnPosition] == null))
                    {
                        string      requiredRestrictionName = row[m_restrictionsRestrictionNameColumn, DataRowVersion.Current] as string;
                        throw CEM.CreateRequiredRestrictionNotSpecified(requiredRestrictionName);
                    }

                    // Advanced for every row of the collection, required or not, so that positions
                    // stay lined up with the restriction array.
                    requiredColumnPosition++;
                }
            }
        }

        //----------------------------------------------------------------------
        // Virtual Method Stubs
        //

        /// <summary>
        /// This is a call-back routine for <c>GetSchema()</c>.
        /// </summary>
        virtual protected DataTable PrepareCollection (
            string                      collectionName, // Non-NULL, valid name
            string[]                    restrictions,   // Collection restrictions
            DbConnection                connection,     // Null allowed
			CommonSession				session
            )
        {
            // Collections whose mechanism is neither DataTable nor SQLCommand fail here unless a
            // subclass overrides this method.
            throw CEM.CreateNotSupported();
        }

        //----------------------------------------------------------------------
        // Method Helpers For Derived Classes
        //

        /// <summary>
        /// Takes the raw schema collection defined in the
        /// MetaDataCollections.xml file and processes it as follows:
        /// <list type="bullet">
        /// <item><description>
        /// Creates a collection of columns by copying the columns of the
        /// table that has the name "collectionName".
        /// </description></item>
        /// <item><description>
        /// Omits schema rows failing the version test.
        /// </description></item>
        /// <item><description>
        /// Omits columns with names "hiddenColumnNames".  This is necessary
        /// because the internal format of a metadata collection often contains
        /// private details for the consumption of helper classes.  The user
        /// does not want to see these.
        /// </description></item>
        /// </list>
        /// </summary>
        protected DataTable CloneAndFilterEmbeddedTable (
            string      collectionName,
            string[]    hiddenColumnNames,
			CommonSession session
            )
        {
            //------------------------------------------------------------------
            // Variables for the result of this method:
            //

            // The collection retrieved from the XML file.
            DataTable sourceTable = m_metaDataCollectionsDataSet.Tables[collectionName];

            // The processed table to be returned.
            DataTable destinationTable = new DataTable(collectionName);
            destinationTable.Locale = CultureInfo.InvariantCulture;

            // The schema (column) definitions of destinationTable.
            DataColumnCollection destinationColumns = destinationTable.Columns;

            bool doNotShowVSColumns = false;
                
            // Unless the session asks to see them, collection names starting with "VS." are left
            // out of the two tables that list collections.
            if (!session.Options.ShowVSCollections)
            {
                    if (collectionName == DbMetaDataCollectionNames.MetaDataCollections ||
                        collectionName == DbMetaDataCollectionNames.Restrictions)
                    {
                        doNotShowVSColumns = true;
                    }
                }

            //------------------------------------------------------------------
            // Create the columns and a mapping from source to destination columns.
            //
            DataColumn[] sourceColumns = CloneColumnsAndRemoveHidden
                (sourceTable, hiddenColumnNames, destinationColumns);

            //------------------------------------------------------------------
            // Iterate the source rows: skip if unsupported, clone row if supported
            //
            foreach (DataRow sourceRow in sourceTable.Rows)
            {
                //              If this row fails the minimum/maximum version
                //              tests, we don't want to put it into the
                //              currently constructed schema set.
                if (IsRowSupportedByCurrentVersion
                        (
                        sourceTable,
                        sourceRow,
						session
                        )
                )
                {
                    // skip rows that we don't support
                    if (doNotShowVSColumns)
                    {
                        String        destinationCollectionName =
                                    (String)sourceRow[
                                        DbMetaDataColumnNames.CollectionName];
                        // The cast assumes every row of these two tables has a non-null
                        // CollectionName.
                        if (destinationCollectionName.StartsWith("VS."))
                        {
                            continue;
                        }
                    }

                    DataRow destinationRow = destinationTable.NewRow();

                    // destinationColumns and sourceColumns share an index: column j of the result
                    // is copied from sourceColumns[j].
                    for (int j = 0; j < destinationColumns.Count; j++)
                    {
                        destinationRow[destinationColumns[j]] =
                            GetSchemaColumnValue(
                                sourceColumns[j],
                                sourceRow,
                                sourceTable,
								session);
                    }

                    destinationTable.Rows.Add (destinationRow);
                    // Accepting changes leaves the rows Unchanged, as if they had been loaded,
                    // rather than in the Added state.
                    destinationRow.AcceptChanges();
                }
            }

            return (destinationTable);
        }

        /// <summary>
        /// Subclasses can override this to rewrite a single cell value while it is being copied.
        /// </summary>
        virtual protected object GetSchemaColumnValue(DataColumn schemaColumn, DataRow schemaRow, DataTable schemaTable, CommonSession session)
        {
            return schemaRow[schemaColumn, DataRowVersion.Current];
        }

        //......................................................................
        public void Dispose()
        //......................................................................
        {
            Dispose(true);
        }

        //......................................................................
        protected virtual void Dispose(bool disposing)
        //......................................................................
        {
            if (disposing)
            {
                // Only the metadata table, two columns and the DataSet are disposed here; the
                // restriction table and its columns are not.
                m_metaDataTable.Dispose();
                m_metaDataCollectionNameColumn.Dispose();
                m_populationMechanismColumn.Dispose();
                m_metaDataCollectionsDataSet.Dispose();
            }
        }

        //----------------------------------------------------------------------
        // Private Methods
        //

        /// <summary>
        /// Compute the collection based on an embedded query in MetaData.xml.  Note that the restrictions need to be substituted into metadata's sql command because of potential column mismatch problems.
        /// </summary>
        private DataTable ExecuteCommand(DataRow requestedCollectionRow, string[] restrictions, DbConnection connection, CommonSession session)
        {
            // These are needed to pull data out of the metadata row.
            DataColumn collectionCommandTextColumn  = m_metaDataTable.Columns["PopulationString"];
            DataColumn numberOfRestrictionsColumn   = m_metaDataTable.Columns["NumberOfRestrictions"];

            // Create a command that we can fill in and execute.
            IDbCommand          command             = connection.CreateCommand();

            string              commandText         = requestedCollectionRow[collectionCommandTextColumn, DataRowVersion.Current] as string;
            int                 restrictionCount    = (int) requestedCollectionRow[numberOfRestrictionsColumn, DataRowVersion.Current];
            string              collectionName      = requestedCollectionRow[m_metaDataCollectionNameColumn, DataRowVersion.Current] as string;

            string[]            formatRestrictions  = new string[restrictionCount];

            // Get each restriction value into a special array format that can
            // be plugged into metadata's sql command.
            for (int ii = 0; ii < formatRestrictions.Length; ii++)
            {
                if (restrictions != null && restrictions.Length > ii && restrictions[ii] != null)
                {
                    // Single quotes are doubled so that the value stays inside a SQL string
                    // literal, for example O'Brien becomes 'O''Brien'.
                    formatRestrictions[ii] = "'" + restrictions[ii].Replace("'", "''") + "'";
                }
                else
                {
                    // Restriction numbers in the XML start at 1, so array position ii is looked up
                    // as number ii + 1.
                    formatRestrictions[ii] = GetRestrictionDefault(collectionName, ii + 1, session);
                }
            }

            // The population string uses {0}, {1}, ... placeholders, one per restriction. A null
            // provider gives current-culture formatting, which does not affect string arguments.
            command.CommandText = String.Format(null, commandText, formatRestrictions);

            command.CommandTimeout = session.Options.SchemaCollectionTimeout;
            DataTable			resultTable = null;
            IDataReader			reader = null;

            try
            {
                try
                {

                    reader = command.ExecuteReader();
                }
                catch (Exception e)
                {
                    // Exception types that are not catchable are rethrown unchanged; any other
                    // failure is wrapped with the collection name.
                    if (!CEM.IsNotFatal(e)) throw;
                    throw CEM.QueryFailed(collectionName, e);
                }

                resultTable = new DataTable(collectionName);
                resultTable.Locale = CultureInfo.InvariantCulture;

                //------------------------------------------------------------------
                // Create the columns using the result set's schema table
                //
                DataTable readerSchemaTable = reader.GetSchemaTable();
                
                foreach (DataRow row in readerSchemaTable.Rows)
                {
                    // The columns of the result table follow the order of the reader's schema
                    // table, which lines them up with the order GetValues returns.
                    resultTable.Columns.Add(row["ColumnName"] as string, (Type) row["DataType"]);
                }

                //------------------------------------------------------------------
                // Iterate result set adding all rows to resulttable
                //
                {
                    // This one buffer is reused for every row; Rows.Add copies the values out of
                    // it, so it can be overwritten on the next read.
                    object[]        rowValues   = new object[resultTable.Columns.Count];
                    while (reader.Read())
                    {
                        reader.GetValues(rowValues);
                        resultTable.Rows.Add(rowValues);
                    }
                }
            }
            finally
            {
                if (reader != null)
                {
                    // Disposing the reader in finally closes it even when reading or building the
                    // table throws.
                    reader.Dispose();
                    reader = null;
                }
            }

            return resultTable;
        }

        /// <summary>
        /// Takes a source table and set of named columns to remove.  Copies the
        /// source table's columns into a destination DataColumnCollection,
        /// omitting the specified columns.  Also returns an array that maps each
        /// clone to its original DataColumn.
        /// </summary>
        private DataColumn[] CloneColumnsAndRemoveHidden (
            DataTable               sourceTable,
            string[]                hiddenColumnNames,
            DataColumnCollection    destinationColumns
            )
        {
            //------------------------------------------------------------------
            // Build a list of the soureColumns, which don't include
            // hideen columns
            //
            
            // Determine how many relevant source columns there are.
            int             relevantSourceColumnCount = 0;
            // The first pass only sizes the array; the second pass must apply the same
            // hidden-column test so that the indexes match.
            foreach (DataColumn sourceColumn in sourceTable.Columns)
            {
                if (!IsHiddenColumn(sourceColumn, hiddenColumnNames))
                {
                    relevantSourceColumnCount++;
                }
            }

            //------------------------------------------------------------------
            // Iterate the sourceTable columns, adding corresponding column to
            // destinationTable and adding the column to the column array
            //
            DataColumn[]            sourceColumns = new DataColumn[relevantSourceColumnCount];

            {
                int                 j = 0;
                foreach (DataColumn sourceColumn in sourceTable.Columns)
                {
                    if (!IsHiddenColumn(sourceColumn, hiddenColumnNames))
                    {
                        // Only the name and type are copied. Constraints, defaults and expressions
                        // of the source column are not carried over.
                        DataColumn      destinationColumn = new DataColumn
                                            (sourceColumn.ColumnName, sourceColumn.DataType);
                        destinationColumns.Add(destinationColumn);
                        sourceColumns[j] = sourceColumn;
                        j++;
                    }
                }
                return(sourceColumns);
            }
        }

        /// <summary>
        /// Adjust target name and version in the DataSourceInformation table.
        /// </summary>
        protected virtual void FixUpDataSourceInformation(
                DataTable   dataSourceInfoTable,
				CommonSession session
                )
        {
            // Assumes the table has at least one row; an empty DataSourceInformation table throws
            // here.
            DataRow     row = dataSourceInfoTable.Rows[0];
            row[dataSourceInfoTable.Columns[DbMetaDataColumnNames.DataSourceProductVersion]] = session.ServerVersion;
            row[dataSourceInfoTable.Columns[DbMetaDataColumnNames.DataSourceProductVersionNormalized]] = session.ServerVersionNormalized;

            row.AcceptChanges();
        }

        /// <summary>
        /// Extract the default restriction value for the given collection name and restriction number.
        /// </summary>
        private string GetRestrictionDefault(string neededCollectionName, int neededRestrictionNumber, CommonSession session)
        {
            string              restrictionDefault      = null;

            // Find the metadata with the particular name and restriction number.
            DataTable           restrictionTable        = m_metaDataCollectionsDataSet.Tables[DbMetaDataCollectionNames.Restrictions];
            DataColumn          collectionNameColumn    = restrictionTable.Columns["CollectionName"];
            DataColumn          restrictionDefaultColumn= restrictionTable.Columns["RestrictionDefault"];
            DataColumn          restrictionNumberColumn = restrictionTable.Columns["RestrictionNumber"];
            foreach (DataRow row in restrictionTable.Rows)
            {
                // Unlike collection lookup, this name match is exact and case-sensitive; the name
                // passed in comes from the metadata row itself.
                if ((string) row[collectionNameColumn] == neededCollectionName &&
                    (int) row[restrictionNumberColumn] == neededRestrictionNumber &&
                    IsRowSupportedByCurrentVersion(restrictionTable, row, session))
                {
                    restrictionDefault = (string) row[restrictionDefaultColumn];
                    break;
                }
            }

            // Throw exception if there is no specified default value.
            if (restrictionDefault == null)
            {
                // A restriction position with neither a supplied value nor a default for this
                // server version cannot be substituted into the command, so the request fails.
                throw CEM.CreateMissingRestrictionDefault();
            }

            return restrictionDefault;
        }

        private bool IsHiddenColumn(DataColumn sourceColumn, string[] hiddenColumnNames)
        {
            string              columnName = sourceColumn.ColumnName;

            // The version columns are always hidden because they only control which rows are
            // selected.
            if (columnName == "MinimumVersion" || columnName == "MaximumVersion")
            {
                return true;
            }

            if (hiddenColumnNames != null)
            {
                foreach (string hiddenColumnName in hiddenColumnNames)
                {
                    if (hiddenColumnName == columnName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //......................................................................
        /// <summary>
        /// Checks that the collection row is valid for the current server
        /// version.
        /// </summary>
        //......................................................................
        protected virtual bool IsRowSupportedByCurrentVersion(
            DataTable       schemaTable,
            DataRow         requestedCollectionRow,
			CommonSession   session
            )
        {
            // If the server version is older than the minimum required for this row, return false
            if (CompareVersionColumn(requestedCollectionRow, "MinimumVersion", session) < 0)
            {
                return false;
            }

            // if the server version is newer than the maximum allowed for this row, return false
            if (CompareVersionColumn(requestedCollectionRow, "MaximumVersion", session) > 0)
            {
                return false;
            }
            return true;
        }

        // Returns 0 if there is no data to compare; otherwise a negative value if the server version is less than the row column, 0 if same, a positive value if greater.
        private int CompareVersionColumn(DataRow requestedCollectionRow, string versionColumnName, CommonSession session)
        {
            DataColumn      versionColumn = requestedCollectionRow.Table.Columns[versionColumnName];
            if (versionColumn != null)
            {
                object      versionColumnValue = requestedCollectionRow[versionColumn];
                if (versionColumnValue != null && versionColumnValue != DBNull.Value)
                {
                    // This is an ordinal-like string comparison, not a numeric one, so both
                    // versions must be normalized to a fixed width; for example "09.00" sorts
                    // below "10.00", while "9.0" would sort above "10.0".
                    return StringComparer.InvariantCulture.Compare(session.ServerVersionNormalized, (string) versionColumnValue);
                }
            }
            // A missing column or a null value means no limit, so the row is accepted on that
            // side.
            return 0;
        }
    }
}
