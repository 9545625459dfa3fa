/*
 * Builds a DataTable for one named metadata collection by running one or more provider queries and
 * reshaping their rows. Initialize stores the collection name, restrictions, connection and
 * session. GetSchemaTable then runs a fixed pipeline: the subclass's InitializeCommand fills
 * m_queries, CreateSchemaTable makes an empty table, and AddSchemaTableColumns adds the fixed
 * column set for a known collection name. ExecuteQueries reads every query and appends rows, and
 * SortCollection may reorder them. Subclasses adapt a source through the IncludeRow, MapRowValues
 * and SortCollection hooks and through each query's ColumnMapping. Dispose closes any open reader
 * and drops the shared references.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace MiviTra.Common {
  internal abstract class CommonMetaDataCollection : IDisposable {

    internal const string footprint = "$Revision:   1.13  $";

    /// <summary>
    /// Also selects the column set in AddSchemaTableColumns and becomes the DataTable's name.
    /// </summary>
    protected string m_collectionName;
    /// <summary>
    /// Read by position through GetRestriction, which tolerates a null array or a short one.
    /// </summary>
    protected string[] m_restrictions;
    protected DbConnection m_connection;

    /// <summary>
    /// Supplies SchemaCollectionTimeout to every query in ExecuteQueries, so it must be set
    /// whenever m_queries holds any query.
    /// </summary>
    protected CommonSession m_session = null;
    /// <summary>
    /// Filled by InitializeCommand, for example through CreateSingleQuery. Left null,
    /// GetSchemaTable returns a table with only the fixed columns and no rows.
    /// </summary>
    protected CommonCollectionQuery[] m_queries = null;
    /// <summary>
    /// Replaced on every GetSchemaTable call by CreateSchemaTable; the caller receives this same
    /// instance.
    /// </summary>
    protected DataTable m_schemaTable = null;
    /// <summary>
    /// Open only while one query's rows are read. It is kept in a field so that Dispose can close a
    /// reader that is still open.
    /// </summary>
    protected DbDataReader m_dataReader = null;
    /// <summary>
    /// True by default. A subclass sets it false to leave out every catalog-level column; for
    /// example, Tables then gets 6 columns instead of 7.
    /// </summary>
    protected bool m_supportsCatalog = true;

  //*****************************************************************************************************************************
  // Implementations of public members of the following methods must be send to the protected methods for the driver-specific class

    protected CommonMetaDataCollection()
    {
    }

    //****************************************************************
    internal virtual void Initialize(string collectionName, string[] restrictions, DbConnection connection, CommonSession session)
    // 
    // Purpose :    Sets the class members to the params
    //
    // Inputs  :    collectionName  The name of the collection
    // Inputs  :    restrictions    The collection restrictions from the user
    // Inputs  :    connection      The connection to be used in getting the schema collection
    // Inputs  :    session         CommonSession supplying the schema collection timeout.
    //
    // Output  :    None
    // 
    //****************************************************************
    {
        // Only stores its arguments; nothing runs until GetSchemaTable, whose steps read these
        // fields.
        m_collectionName = collectionName;
        m_restrictions   = restrictions;
        m_connection     = connection;
        m_session        = session;
    }

    /// <summary>
    /// Must build m_queries from the restrictions and connection. It runs first in GetSchemaTable,
    /// before CreateSchemaTable replaces m_schemaTable.
    /// </summary>
    internal abstract void InitializeCommand();

    //****************************************************************
    // Get the collection schema table.
    //
    // Inputs:  none
    // Returns: DataTable - the resulting schema table
    //****************************************************************
    internal virtual DataTable GetSchemaTable() {
      // The order is required. Columns must exist before ExecuteQueries, which sizes each output
      // row from the column count and infers columns only when there are none. Sorting comes last
      // so it sees the rows from every query.
      InitializeCommand();
      CreateSchemaTable();
      AddSchemaTableColumns();
      ExecuteQueries();
      SortCollection();
      return m_schemaTable;
    }
    
    //*****************************************************************************************************************************
    // IDisposable Interface

    //****************************************************************
    public void Dispose() {
    // Purpose: Release Dispose resources
    //
    // Inputs:  None    
    //
    // Outputs: None    
    //
    //****************************************************************
      Dispose(true);
    }

    //*****************************************************************************************************************************
    // Overridable Methods

    //****************************************************************
    protected virtual void Dispose(bool disposing) {
    // Purpose: Release Dispose resources
    //
    // Inputs:  disposing - whether being called from Dispose or destructor
    //
    // Outputs: None    
    //
    //****************************************************************
      if(disposing) {
        // Cleanup managed objects by calling Dispose
        if(m_dataReader != null) {
          // Setting the field to null after Close makes a second Dispose call skip the reader.
          // When disposing is false, nothing is released.
          m_dataReader.Close();
          m_dataReader = null;
        }
        // The queries and their commands are only released here, not disposed.
        m_queries = null;
        // The connection is only dereferenced; this class never closes or disposes it.
        m_connection = null;
        m_schemaTable = null;
      }
    }

    //****************************************************************
    protected virtual bool IncludeRow(object[] dataValues, CommonCollectionQuery query)
    // 
    // Purpose :    Determines whether the current row from the master query should be included in the output
    //
    // Inputs  :    dataValues  The values from an execute reader query.
    // Inputs  :    query       The query being executed which may also have an inclusion condition,
    //              primarily for the inclusion of views with tables.
    //
    // Output  :    bool        Whether the row should be included in the output
    // 
    //****************************************************************
    {
      // The default keeps every row. An override receives the raw reader values, in the query's
      // own field order, before any mapping is applied.
      return true;
    }
    
    //****************************************************************
    protected virtual void MapRowValues(object[] readerValues, object[] mappedValues, CommonCollectionQuery query)
    //
    // This function allows the mapping of a source query that does not yield an ADO.NET-compatible result to an
    // ADO.NET-compatible output row. If the query has null ColumnMapping object, this function simply
    // copies the values from the source to destination.
    //
    // Inputs  :    readerValues    The raw values from the execute reader of the query.
    // Outputs :    mappedValues    The mapped values from source to destination.
    // Inputs  :    query           The query containing the column mappings.
    {
      // Fills one value per output column. With ColumnMapping {2, -1, 0} and reader values [a, b,
      // c], the result is [c, DBNull, a]. Reader fields that no entry names are ignored.
      for (int i = 0, ilen = mappedValues.Length; i < ilen; i++) {
        if (query.ColumnMapping == null) {
          // A null mapping copies by position, so the reader must return at least as many fields
          // as the table has columns.
          mappedValues[i] = readerValues[i];
        }
        else if (query.ColumnMapping[i] >= 0) {
          mappedValues[i] = readerValues[query.ColumnMapping[i]];
        }
        else {
          // A negative entry marks an output column the source can't supply; it gets DBNull rather
          // than a value.
          mappedValues[i] = DBNull.Value;
        }
      }
    }

    //****************************************************************
    // Sorts the output if that is needed.
    //
    // Inputs:  none
    // Outputs:  sorted schema table
    protected virtual void SortCollection() {
    // Default behaviour is to do nothing if there was no need to sort.
    }
    
    //****************************************************************
    protected virtual void ExecuteQueries() {
    // Purpose: Executes queries to create the schema table contents
    //
    // Inputs: None
    // Outputs: None
    // Schema table must be created and columns added before calling
    //****************************************************************
      if(m_queries == null) {
        // With no queries, the table keeps only the columns added by AddSchemaTableColumns.
        return;
      }
      
      // Queries run in array order and their rows are appended in that order; SortCollection can
      // reorder them afterwards.
      foreach(CommonCollectionQuery query in m_queries) {

        object[] readerValues, mappedValues;
        DataTable dt;
        
        try {
          try {
            // The timeout is set on each command just before execution; CommandTimeout is measured
            // in seconds.
            query.Command.CommandTimeout = m_session.Options.SchemaCollectionTimeout;
            m_dataReader = query.Command.ExecuteReader();
          }
          catch (Exception e) {
            // Errors that CEM.IsNotFatal rejects are rethrown unchanged. Every other error is
            // replaced by the exception CEM.QueryFailed builds from the collection name and the
            // cause.
            if (false == CEM.IsNotFatal(e)) {
              throw;
            }
            
            // An error while executing a schema collection query is reported
            // as a failure of that collection.
            throw CEM.QueryFailed(m_collectionName, e);
          }
          
          // This happens only when AddSchemaTableColumns added nothing, for example for an
          // unrecognised collection name. The first query's fields then define the columns, and
          // later queries reuse them.
          if (m_schemaTable.Columns.Count == 0) {// Add the columns to the schema table if there are none already
            dt = m_dataReader.GetSchemaTable();
            
            foreach (DataRow dataRow in dt.Rows) {
              // The reader's schema table has one row per field, so the columns keep field order
              // and each field's reported .NET type.
              m_schemaTable.Columns.Add(dataRow["ColumnName"] as string, (Type)dataRow["DataType"]);
            }
          }
          
          // The reader values are put in a different array so that the raw query source model
          // can be mapped to the schema table column model.
          
          readerValues = new object[m_dataReader.FieldCount];
          // Sized to the output columns rather than the reader fields. Both arrays are reused for
          // every row of this query.
          mappedValues = new object[m_schemaTable.Columns.Count];

          while (m_dataReader.Read()) {
            // The array is sized to FieldCount, so every field of the current row is copied.
            m_dataReader.GetValues(readerValues);
            if (IncludeRow(readerValues, query)) {
              MapRowValues(readerValues, mappedValues, query);
              // Rows.Add builds a new row from the array's current values, so refilling
              // mappedValues for the next row is harmless. A value that doesn't fit its column's
              // type makes Add throw and ends the collection.
              m_schemaTable.Rows.Add(mappedValues);
            }
          }
        }
        finally {
          // Runs even when execution or reading fails. Setting the field to null keeps Dispose
          // from closing the reader again.
          if(m_dataReader != null) {
            m_dataReader.Close();
            m_dataReader = null;
          }
        }
      }
    }

    //****************************************************************
    // Creates the empty schema table
    protected virtual void CreateSchemaTable() {

      // A fresh table on every call, so a repeated GetSchemaTable starts with no rows or columns.
      m_schemaTable = new DataTable(m_collectionName);
      // An invariant locale makes the table's string comparisons and sorting independent of the
      // current thread's culture.
      m_schemaTable.Locale = CultureInfo.InvariantCulture;
    }

    //****************************************************************
    protected virtual void AddSchemaTableColumns() {
    // Purpose: Add columns to schema table instance based on collection name.
    //  All supported metadata collections allowed
    //  if a new collection is to be supported add another
    //  else if to call the new Add method.
    //
    // Inputs: None
    // Outputs: None
    // Must call CreateSchemaTable first

    //*********************
      if (m_collectionName == CommonMetaDataCollectionNames.Catalogs) {
        // String == compares values ordinally and case-sensitively, so "columns" matches nothing.
        // Each branch adds one set and returns. No match leaves zero columns, and ExecuteQueries
        // then infers the columns from the reader.
        AddCatalogsColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.CheckConstraints) {
        AddCheckConstraintsColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.ColumnPrivileges) {
        AddColumnPrivilegesColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.Columns) {
        AddColumnsColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.ConstraintColumnUsage) {
        AddConstraintColumnUsageColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.ConstraintTableUsage) {
        AddConstraintTableUsageColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.ForeignKeys) {
        AddForeignKeysColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.Indexes) {
        AddIndexesColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.KeyColumnUsage) {
        AddKeyColumnUsageColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.Parameters) {
        AddParametersColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.PrimaryKeys) {
        AddPrimaryKeysColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.Procedures) {
        AddProceduresColumns();
        return;
      }
    
      if (m_collectionName == CommonMetaDataCollectionNames.ProcedureParameters) {
        AddProcedureParametersColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.ReferentialConstraints) {
        AddReferentialConstraintsColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.Routines) {
        AddRoutinesColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.Schemata) {
        AddSchemataColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.TableConstraints) {
        AddTableConstraintsColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.TablePrivileges) {
        AddTablePrivilegesColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.Tables) {
        AddTablesColumns();
        return;
      }

      if (m_collectionName == CommonMetaDataCollectionNames.Views) {
        AddViewsColumns();
        return;
      }
    }
    
    //****There is one AddColumns method for each metadata collection.
    // Usually, one AddColumns method can be used by more than one source query.

    //****************************************************************
    protected void AddCatalogsColumns() {
    
      // Always 2 columns; CATALOG_NAME is added here even when m_supportsCatalog is false.
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CatalogName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Description, typeof(string));
    }

    //****************************************************************
    protected void AddCheckConstraintsColumns() {

      // 4 columns with catalog support, 3 without.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CheckClause, typeof(string));
    }

    //****************************************************************
    protected void AddColumnPrivilegesColumns() {

      // 8 columns with catalog support, 7 without; IS_GRANTABLE is bool, the rest are strings.
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Grantor, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Grantee, typeof(string));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ColumnName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PrivilegeType, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsGrantable, typeof(bool));
    }

    //****************************************************************
    protected void AddColumnsColumns() {

      // 23 columns with catalog support, 20 without. MapRowValues and ColumnMapping fill them by
      // this position order.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ColumnName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.OrdinalPosition,typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ColumnDefault, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsNullable, typeof(bool));
      // Declared as object, so it accepts any value type, unlike Parameters and Routines, where
      // DATA_TYPE is a string column.
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DataType, typeof(object));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterMaximumLength, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterOctetLength, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecision, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecisionRadix, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericScale, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DatetimePrecision, typeof(int));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterSetCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterSetSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterSetName, typeof(string));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CollationCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CollationSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CollationName, typeof(string));
      // The three provider type columns close the list: two int codes and a string native type
      // name.
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProviderDefinedType, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProviderGenericType, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NativeDataType, typeof(string));
    }

    //****************************************************************
    protected void AddConstraintColumnUsageColumns() {

      // 7 columns with catalog support, 5 without.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ColumnName, typeof(string));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintName, typeof(string));
    }

    //****************************************************************
    protected void AddConstraintTableUsageColumns() {

      // 6 columns with catalog support, 4 without.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintName, typeof(string));
    }

    //****************************************************************
    protected void AddForeignKeysColumns() {

      // 14 columns with catalog support, 12 without; ORDINAL is the only int column.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PkTableCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PkTableSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PkTableName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PkColumnName, typeof(string));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.FkTableCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.FkTableSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.FkTableName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.FkColumnName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Ordinal,typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.UpdateRule, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DeleteRule, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PkName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.FkName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Deferrability, typeof(string));

    }

    //****************************************************************
    protected void AddIndexesColumns() {

      // 23 columns with catalog support, 21 without. CARDINALITY is the one long column, and
      // several flags are bool.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IndexCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IndexSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IndexName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PrimaryKey, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Unique, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Clustered, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Type, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.FillFactor, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.InitialSize, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Nulls, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.SortBookmarks, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.AutoUpdate, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NullCollation, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.OrdinalPosition, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ColumnName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Collation, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Cardinality, typeof(long));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Pages, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.FilterCondition, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Integrated, typeof(bool));
    }

    //****************************************************************
    protected void AddKeyColumnUsageColumns() {

      // 8 columns with catalog support, 6 without.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintName, typeof(string));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ColumnName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.OrdinalPosition, typeof(int));
    }

    //****************************************************************
    protected void AddParametersColumns() {

      // 21 columns with catalog support, 18 without. Collation columns come before character-set
      // columns here, the reverse of the Columns collection.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.SpecificCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.SpecificSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.SpecificName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.OrdinalPosition, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ParameterMode, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsResult, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.AsLocator, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ParameterName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DataType, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterMaximumLength, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterOctetLength, typeof(int));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CollationCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CollationSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CollationName, typeof(string));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterSetCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterSetSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterSetName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecision, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecisionRadix, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericScale, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DatetimePrecision, typeof(int));
    }

    //****************************************************************
    protected void AddPrimaryKeysColumns() {

      // 6 columns with catalog support, 5 without.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ColumnName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Ordinal, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PkName, typeof(string));
    }

    //****************************************************************
    protected void AddProceduresColumns() {

      // 8 columns with catalog support, 7 without; the two date columns are DateTime.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureType, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureDefinition, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Description, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DateCreated, typeof(DateTime));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DateModified, typeof(DateTime));
    }

    //****************************************************************
    protected void AddProcedureParametersColumns() {

      // 19 columns with catalog support, 18 without.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProcedureName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ParameterName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.OrdinalPosition, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ParameterType, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ParameterHasDefault, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ParameterDefault, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsNullable, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DataType, typeof(object));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterMaximumLength, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterOctetLength, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecision, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecisionRadix, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericScale, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Description, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProviderDefinedType, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ProviderGenericType, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NativeDataType, typeof(string));
    }

    //****************************************************************
    protected void AddReferentialConstraintsColumns() {

      // 9 columns with catalog support, 7 without.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintName, typeof(string));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.UniqueConstraintCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.UniqueConstraintSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.UniqueConstraintName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.MatchOption, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.UpdateRule, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DeleteRule, typeof(string));
    }

    //****************************************************************
    protected void AddRoutinesColumns() {

      // 31 columns with catalog support, 27 without, the largest set here.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.SpecificCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.SpecificSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.SpecificName, typeof(string));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.RoutineCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.RoutineSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.RoutineName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.RoutineType, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DataType, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterMaximumLength, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterOctetLength, typeof(int));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CollationCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CollationSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CollationName, typeof(string));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterSetCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterSetSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CharacterSetName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecision, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericPrecisionRadix, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.NumericScale, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DatetimePrecision, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.RoutineBody, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.RoutineDefinition, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsDeterministic, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.SqlDataAccess, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsNullCall, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.SchemaLevelRoutine, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.MaxDynamicResultSets, typeof(int));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsUserDefinedCast, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsImplicitlyInvocable, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Created, typeof(DateTime));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.LastAltered, typeof(DateTime));
    }

    //****************************************************************
    protected void AddSchemataColumns() {

      // 6 columns with catalog support, 4 without. CATALOG_NAME is conditional here, unlike in
      // Catalogs.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CatalogName, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.SchemaName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.SchemaOwner, typeof(string));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DefaultCharacterSetCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DefaultCharacterSetSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DefaultCharacterSetName, typeof(string));
    }

    //****************************************************************
    protected void AddTableConstraintsColumns() {

      // 9 columns with catalog support, 7 without.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintName, typeof(string));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ConstraintType, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsDeferrable, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.InitiallyDeferred, typeof(bool));
    }

    //****************************************************************
    protected void AddTablePrivilegesColumns() {

      // 7 columns with catalog support, 6 without.
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Grantor, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Grantee, typeof(string));
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.PrivilegeType, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsGrantable, typeof(bool));
    }

    //****************************************************************
    protected void AddTablesColumns() {

      // 7 columns with catalog support, 6 without.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableType, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Description, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DateCreated, typeof(DateTime));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DateModified, typeof(DateTime));
    }

    //****************************************************************
    protected void AddViewsColumns() {

      // 9 columns with catalog support, 8 without; CHECK_OPTION and IS_UPDATABLE are bool.
      if (m_supportsCatalog) {
        m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableCatalog, typeof(string));
      }
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ViewDefinition, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CheckOption, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsUpdatable, typeof(bool));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.Description, typeof(string));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DateCreated, typeof(DateTime));
      m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DateModified, typeof(DateTime));
    }

    //*****************************************************************************************************************************
    // Protected Methods

    //****************************************************************
    protected CommonCollectionQuery CreateSingleQuery() {
      // create the query with a command.
      m_queries = new CommonCollectionQuery[1];
      // Replaces any earlier query array with one entry. The command comes from m_connection, so
      // Initialize must have run. The caller then configures the command and, if needed,
      // ColumnMapping.
      CommonCollectionQuery query = new CommonCollectionQuery();
      m_queries[0] = query;
      query.Command = m_connection.CreateCommand();
      return query;
    }

    //****************************************************************
    protected string GetRestriction(int resIndex) {
      // Returns null when there are no restrictions or the index is past the end; for example,
      // {"dbo"} with index 1 gives null. A null entry also gives null, so the two cases look
      // alike.
      if(m_restrictions == null || resIndex >= m_restrictions.Length) {
        return null;
      }
      else {
        return m_restrictions[resIndex];
      }
    }
  }
}
