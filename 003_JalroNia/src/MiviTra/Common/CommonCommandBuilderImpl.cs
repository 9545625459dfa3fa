using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

namespace MiviTra.Common
{
	/// <summary>
	/// Abstract class to the implementation of a DataAdapter.
	/// </summary>
	internal abstract class CommonCommandBuilderImpl
	{
		#region Footprint

		internal const string footprint = "$Revision:   1.10  $";
		#endregion

		#region Variables

		// -------------------------------------------
		//	Protected Variables
		// -------------------------------------------
		protected IDbDataAdapter m_adapter				= null;
		protected IDbCommand	 m_deleteCommand		= null;
		protected IDbCommand	 m_insertCommand		= null;
		protected IDbCommand     m_updateCommand		= null;
		protected bool			 m_disposed				= false;
		protected DataTable		 m_schemaInfo			= null;
		protected string		 m_quotePrefix			= "";
		protected string		 m_quoteSuffix			= "";
		protected bool			 m_allowUpdateWithoutKey= false;
		protected bool			 m_useNullExpression	= true;
		#endregion

		#region Handle Implementation Object Functions

		/// <summary>
		/// Initializes a new instance of the CommonCommandBuilderImpl class Object.
		/// </summary>
		protected CommonCommandBuilderImpl()
		{
		}

		/// <summary>
		/// Create a the appropriate derived parameter class when creating
		/// parameters for DeleteCommand, InsertCommand or UpdateCommand.
		/// </summary>
		protected abstract IDbDataParameter createParameter(int paramNumber, DataRow schemaRow, DataRowVersion version);

		/// <summary>
		/// Attaches the row updating event handlers to the DataAdapter.
		/// </summary>
		protected abstract void addEventHandlers();

		/// <summary>
		/// Detaches the row updating event handlers from the DataAdapter.
		/// </summary>
		protected abstract void removeEventHandlers();

		/// <summary>
		/// Check if a column can be used as a search criteria
		/// </summary>
		/// <param name="row">DataRow from SchemaTable representing a column</param>
		/// <returns>true if column can be used as a search criteria</returns>
		protected abstract bool isColumnSearchable(DataRow row);

		#endregion

		#region IDataAdapter

		/// <summary>
		/// Gets or sets a DataAdapter for which SQL statements are automatically generated.
		/// </summary>
		internal IDbDataAdapter DataAdapter
		{
			get
			{
				return m_adapter;
			}
			set
			{
				// A disposed builder rejects a new adapter, but the getter still works.
				checkDisposed();

				// Setting the same adapter again does nothing, so the cached schema and generated
				// commands stay. A new adapter drops both, and they are regenerated on the next
				// request.
				if (m_adapter != value)
				{
					removeEventHandlers();
					releaseSchemaInfo();
					m_adapter = value;
					addEventHandlers();
				}
			}
		}
		#endregion

		#region Get Command and Properties

		/// <summary>
		///Gets or sets the beginning character or characters to use when specifying database object names.
		/// </summary>
		internal string QuotePrefix
		{
			set
			{
				if(value == null)
					m_quotePrefix = "";
				else
					m_quotePrefix = value;
			}

			get
			{
				return m_quotePrefix;
			}
		}

		/// <summary>
		///Gets or sets the ending character or characters to use when specifying database object names.
		/// </summary>
		internal string QuoteSuffix
		{
			set
			{
				if(value == null)
					m_quoteSuffix = "";
				else
					m_quoteSuffix = value;
			}

			get
			{
				return m_quoteSuffix;
			}
		}

		/// <summary>
		/// Gets or sets whether update should be allowed even if the Select does not contain
		/// a primary key columns If no PrimaryKeyInfo is found in the SelectStatement the
		/// command builder will not be able to create Insert Update and Delete statement.  If this
		///  option is turned on the resulting statement will contain every column and will update every row.
		/// </summary>
		internal bool AllowUpdateWithoutKey
		{
			set { m_allowUpdateWithoutKey = value; }
			get { return m_allowUpdateWithoutKey; }
		}

		/// <summary>
		/// Gets generated IDbCommand (DeleteCommand) object for a DataAdapter based upon
		/// the SelectStatement for the adapter.
		/// </summary>
		internal IDbCommand GetDeleteCommand()
		{
			checkState();

			// Regenerate DeleteCommand as necessary
			if (m_deleteCommand == null || regenerateWhereClause)
				generateDeleteCommand(null, true);

			return m_deleteCommand;
		}

		/// <summary>
		/// Gets generated IDbCommand (InsertCommand) object for a DataAdapter based upon
		/// the SelectStatement for the adapter.
		/// </summary>
		internal IDbCommand GetInsertCommand()
		{
			checkState();

			// Regenerate InsertCommand as necessary
			if (m_insertCommand == null)
				generateInsertCommand(true);

			return m_insertCommand;
		}

		/// <summary>
		/// Gets generated IDbCommand (UpdateCommand) object for a DataAdapter based upon
		/// the SelectStatement for the adapter.
		/// </summary>
		internal IDbCommand GetUpdateCommand()
		{
			checkState();

			// Regenerate UpdateCommand as necessary
			if (m_updateCommand == null || regenerateWhereClause)
				generateUpdateCommand(null, true);

			return m_updateCommand;
		}

		#endregion

		#region Generate Command Methods

		/// <summary>
		/// Generates a delete command when the user has not specified one.
		/// </summary>
		protected virtual void generateDeleteCommand(RowUpdatingEventArgs args, bool closeConnection)
		{
			gatherSchemaInfo(closeConnection);
			// Deletion needs a unique column, such as a key, identity or row version, unless
			// AllowUpdateWithoutKey is set. Without one, the WHERE clause could match several
			// rows.
			if(!verifySelectListIsUnique())
			{
				throw CEM.create(CEMR.CANNOT_GENERATE_DELETE);
			}

			StringBuilder sql= new StringBuilder();
			int paramNumber= 0;

			// create new delete command + w/ appropriate CommandTimeout
			sql.Append("DELETE FROM ");
			sql.Append(getTableName());
			// createCommand copies the select command's connection, transaction and timeout.
			m_deleteCommand= createCommand();
			buildWhereClause(args,paramNumber,m_deleteCommand,true,sql);

			m_deleteCommand.CommandText= sql.ToString();
		}

		/// <summary>
		/// Generates a insert command when the user has not specified one.
		/// </summary>
		protected virtual void generateInsertCommand(bool closeConnection)
		{
			gatherSchemaInfo(closeConnection);
			StringBuilder columns= new StringBuilder();
			StringBuilder values= new StringBuilder();
			int paramNumber= 0;

			// create new insert command + w/ appropriate CommandTimeout
			m_insertCommand= createCommand();
			columns.Append("INSERT INTO ");
			columns.Append(getTableName());
			values.Append(") VALUES (");

			foreach (DataRow row in m_schemaInfo.Rows)
			{
				if (!isColumnInsertable(row))
					continue;

				IDbDataParameter parameter= createParameter(paramNumber, row, DataRowVersion.Current);
				if (paramNumber!=0)
				{
					columns.Append(", ");
					values.Append(", ");
				}
				else
					columns.Append(" (");    // first time through

				appendObjectName(columns, parameter.SourceColumn);
				values.Append("?");
				m_insertCommand.Parameters.Add(parameter);
				paramNumber++;
			}
			// If no column is insertable, the statement becomes "INSERT INTO t DEFAULT VALUES"
			// instead of an empty column list.
			if(paramNumber != 0)
			{
				values.Append(")");
				columns.Append(values.ToString());
			}
			else
				columns.Append(" DEFAULT VALUES");
			m_insertCommand.CommandText = columns.ToString();
		}

		/// <summary>
		/// Generate a Update Command.
		/// </summary>
		protected virtual void generateUpdateCommand(RowUpdatingEventArgs args, bool closeConnection)
		{
			gatherSchemaInfo(closeConnection);
			//determine if there are an primary key corresponding to the select statement
			if(!verifySelectListIsUnique())
			{
				throw CEM.create(CEMR.CANNOT_GENERATE_UPDATE);
			}

			// verify that at least one column is updatable
			if(!verifySelectListContainsUpdatable())
			{
				throw CEM.create(CEMR.CANNOT_GENERATE_UPDATE2);
			}

			StringBuilder sql= new StringBuilder();
			int paramNumber= 0;

			//create new update command w/ appropriate CommandTimeout
			sql.Append("UPDATE ");
			sql.Append(getTableName());
			sql.Append(" SET ");
			m_updateCommand= createCommand();

			foreach (DataRow row in m_schemaInfo.Rows)
			{
				if(!isColumnUpdatable(row))
					continue;

				IDbDataParameter parameter= createParameter(paramNumber, row , DataRowVersion.Current);
				if(paramNumber != 0)
					sql.Append(", ");
				appendObjectName(sql, parameter.SourceColumn);
				sql.Append(" = ?");
				m_updateCommand.Parameters.Add(parameter);
				paramNumber++;
			}

			// paramNumber carries on from the SET list, so WHERE parameters are numbered after the
			// SET ones. With 3 updatable columns, the first WHERE parameter is number 3.
			buildWhereClause(args,paramNumber,m_updateCommand,false,sql);

			m_updateCommand.CommandText = sql.ToString();
		}

		#endregion

		#region Build Where Clause

		/// <summary>
		/// When true, the WHERE clause is regenerated each time a Delete or Update
		/// command is requested.
		/// </summary>
		protected virtual bool regenerateWhereClause
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Builds a where clause for the command based on the command type
		/// and any updated information from the RowUpdatingEventArgs.
		/// </summary>
		protected virtual void buildWhereClause(RowUpdatingEventArgs args, int paramNumber, IDbCommand command, bool forDelete, StringBuilder sql)
		{
			bool first = true;

			sql.Append(" WHERE ( ");
			foreach (DataRow row in m_schemaInfo.Rows)
			{
				if(!useColumnInWhereClause(row, forDelete))
					continue;

				bool nullable= isColumnNullable(row);

				// the AND logical operator seperates the difference comparisions
				if (!first)
					sql.Append(" AND ");

				sql.Append("(");

				// sample expression
				// ({column} IS NULL AND @{value} IS NULL) OR ({column} = {value})
				if (nullable && m_useNullExpression)
					buildNullExpression(args, ref paramNumber, row, command, sql);

				// Parameters are added in the same order as their '?' markers are appended. The
				// markers are positional, so the order of Parameters must match the order in the
				// SQL text.
				buildCompareExpression(args, ref paramNumber, row, command, sql);
				if (nullable && m_useNullExpression)
					sql.Append(")");

				sql.Append(")");

				first = false;
			}
			sql.Append(" )");
		}

		protected virtual void buildNullExpression(RowUpdatingEventArgs args, ref int paramNumber, DataRow schemaRow, IDbCommand command, StringBuilder sql)
		{
			sql.Append("(");

			// This placeholder and the one from buildCompareExpression both bind the original
			// value of the same column. So each nullable searchable column uses two parameters,
			// e.g. (((c IS NULL AND ? IS NULL) OR (c = ?))).
			IDbDataParameter parameter= createParameter(paramNumber++, schemaRow, DataRowVersion.Original);
			command.Parameters.Add(parameter);

			// {column} IS NULL AND @{value} IS NULL
			appendObjectName(sql, parameter.SourceColumn);
			sql.Append(" IS NULL AND ? IS NULL) OR (");

		}

		protected virtual void buildCompareExpression(RowUpdatingEventArgs args, ref int paramNumber, DataRow schemaRow, IDbCommand command, StringBuilder sql)
		{
			IDbDataParameter parameter= createParameter(paramNumber++, schemaRow, DataRowVersion.Original);
			command.Parameters.Add(parameter);

			// {column} = {value}
			appendObjectName(sql, parameter.SourceColumn);
			sql.Append(" = ?");

		}
		#endregion

		#region RowUpdatedEvent

		protected void updateRow(RowUpdatingEventArgs args)
		{
			try
			{
				if (args.Status == UpdateStatus.Continue)
				{
					if (args.Command != null)
					{
						IDbCommand command= null;

						switch (args.StatementType)
						{
							case StatementType.Delete:
								command = m_deleteCommand;
								break;
							case StatementType.Insert:
								command = m_insertCommand;
								break;
							case StatementType.Update:
								command = m_updateCommand;
								break;
						}
						// A command the user set on the adapter is left alone. Parameters are
						// filled only when the command in use is one this builder generated.
						if (command != args.Command)
							return;
					}
					else
					{
						switch (args.StatementType)
						{
							case StatementType.Delete:
								if (m_deleteCommand == null || regenerateWhereClause)
									generateDeleteCommand(args, false);
								args.Command = m_deleteCommand;
								break;
							// INSERT has no per-row WHERE clause, so the cached command is reused
							// even when regenerateWhereClause is true.
							case StatementType.Insert:
								// InsertCommand doesn't need where clause, so it can be reused.
								if (m_insertCommand == null)
									generateInsertCommand(false);
								args.Command = m_insertCommand;
								break;
							case StatementType.Update:
								if (m_updateCommand == null || regenerateWhereClause)
									generateUpdateCommand(args, false);
								args.Command = m_updateCommand;
								break;
							default:
								break;
						}
					}
					// If StatementType is none of the three cases, args.Command stays null here.
					// The NullReferenceException that follows is caught and recorded on args.
					IDataParameterCollection ParameterCollection = args.Command.Parameters;
					parameterInput(ParameterCollection, args);
				}
			}
			catch (Exception e)
			{
                args.Status = UpdateStatus.ErrorsOccurred;
                // Errors are recorded on the event args, not rethrown. The adapter then applies
                // its own error handling, such as ContinueUpdateOnError, for this row.
                args.Errors = e;
            }
		}
#pragma warning disable 219
		private void parameterInput(IDataParameterCollection parameters, RowUpdatingEventArgs args)
		{
			DataRow row = args.Row;
			DataTableMapping mapping = args.TableMapping;
			// Any action other than Passthrough is treated as Error. A missing table or column
			// mapping then throws, and the catch in updateRow records that error.
			MissingMappingAction mappingAction = (m_adapter.MissingMappingAction == MissingMappingAction.Passthrough) ? MissingMappingAction.Passthrough : MissingMappingAction.Error;

			int fieldCount = parameters.Count;
			for (int i = 0; i < fieldCount; i++)
			{
				IDataParameter parameter = (IDataParameter)parameters[i];
				// Uses a bitwise test, so InputOutput parameters are filled as well as Input ones.
				// Output-only and return-value parameters are skipped.
				if (0 != (ParameterDirection.Input & parameter.Direction))
				{
					DataColumnMapping columnMapping = null;
					DataColumn dataColumn = null;

					columnMapping = mapping.GetColumnMappingBySchemaAction(parameter.SourceColumn, mappingAction);
					if (null != columnMapping)
					{
						dataColumn = columnMapping.GetDataColumnBySchemaAction(row.Table, null, MissingSchemaAction.Error);
						if (null != dataColumn)
						{
							// Reads the row version that the parameter was created with. Current
							// is used for INSERT and SET values, and Original for WHERE values, so
							// the row matches as it was first read.
							parameter.Value = row[dataColumn, parameter.SourceVersion];
						}
					}
				}
			}
		}
#pragma warning restore 219
		#endregion

		#region Predicate Methods

		/// <summary>
		/// Check if a column can be updated in an SQL statement
		/// </summary>
		/// <param name="row">DataRow from SchemaTable representing a column</param>
		/// <returns>true if column can be updated</returns>
		protected virtual bool isColumnUpdatable(DataRow row)
		{
			Boolean isUpdatable = true;

			// Read-only, expression, hidden, auto-increment, identity and row-version columns are
			// left out of the SET list. The server supplies or protects these values.
			if (isColumnReadOnly(row))
				isUpdatable = false;
			else if (isColumnExpression(row))
				isUpdatable = false;
			else if (isColumnHidden(row))
				isUpdatable = false;
			else if (isColumnAutoIncrement(row))
				isUpdatable = false;
			else if (isColumnIdentity(row))
				isUpdatable = false;
			else if (isColumnRowVersion(row))
				isUpdatable = false;

			return isUpdatable;
		}

		/// <summary>
		/// Check if a column can be inserted in an SQL statement
		/// </summary>
		/// <param name="row">DataRow from SchemaTable representing a column</param>
		/// <returns>true if column can be inserted</returns>
		protected virtual bool isColumnInsertable(DataRow row)
		{
			Boolean isInsertable = true;

			if (isColumnReadOnly(row))
				isInsertable = false;
			else if (isColumnExpression(row))
				isInsertable = false;
			else if (isColumnHidden(row))
				isInsertable = false;
			else if (isColumnAutoIncrement(row))
				isInsertable = false;
			else if (isColumnIdentity(row))
				isInsertable = false;
			else if (isColumnRowVersion(row))
				isInsertable = false;

			return isInsertable;
		}

		/// <summary>
		/// Check if a column should be used in SQL WHERE clause
		/// </summary>
		/// <param name="row">DataRow from SchemaTable representing a column</param>
		/// <returns>true if column should be used in WHERE clause</returns>
		protected virtual bool useColumnInWhereClause(DataRow row, bool forDelete)
		{
			// forDelete is not used here. DELETE and UPDATE use the same WHERE columns unless a
			// subclass overrides this method.
			Boolean useColumn = true;

			if(isColumnExpression(row))
				useColumn = false;
			else if(!isColumnSearchable(row))
				useColumn = false;

			return useColumn;
		}

		/// <summary>
		/// Check if a column is read only
		/// </summary>
		/// <param name="row">DataRow from SchemaTable representing a column</param>
		/// <returns>true if column is read only</returns>
		protected virtual bool isColumnReadOnly(DataRow row)
		{
			return getSchemaColumnValue(row, "IsReadOnly");
		}

		/// <summary>
		/// Check if a column is nullable
		/// </summary>
		/// <param name="row">DataRow from SchemaTable representing a column</param>
		/// <returns>true if column is nullable</returns>
		protected virtual bool isColumnNullable(DataRow row)
		{
			return getSchemaColumnValue(row, "AllowDBNull");
		}

		/// <summary>
		/// Check if a column is a key
		/// </summary>
		/// <param name="row">DataRow from SchemaTable representing a column</param>
		/// <returns>true if column is a key</returns>
		protected virtual bool isColumnKey(DataRow row)
		{
			return getSchemaColumnValue(row, "IsKey");
		}

		/// <summary>
		/// Check if a column is a row version
		/// </summary>
		/// <param name="row">DataRow from SchemaTable representing a column</param>
		/// <returns>true if column is a row version</returns>
		protected virtual bool isColumnRowVersion(DataRow row)
		{
			return getSchemaColumnValue(row, "IsRowVersion");
		}

		/// <summary>
		/// Check if a column is an identity
		/// </summary>
		/// <param name="row">DataRow from SchemaTable representing a column</param>
		/// <returns>true if column is an identity</returns>
		protected virtual bool isColumnIdentity(DataRow row)
		{
			return getSchemaColumnValue(row, "IsIdentity");
		}

		/// <summary>
		/// Check if a column is an expression
		/// </summary>
		/// <param name="row">DataRow from SchemaTable representing a column</param>
		/// <returns>true if column is an expression</returns>
		protected virtual bool isColumnExpression(DataRow row)
		{
			return getSchemaColumnValue(row, "IsExpression");
		}

		/// <summary>
		/// Check if a column is hidden
		/// </summary>
		/// <param name="row">DataRow from SchemaTable representing a column</param>
		/// <returns>true if column is hidden</returns>
		protected virtual bool isColumnHidden(DataRow row)
		{
			return getSchemaColumnValue(row, "IsHidden");
		}

		/// <summary>
		/// Check if a column is an autoincrement column
		/// </summary>
		/// <param name="row">DataRow from SchemaTable representing a column</param>
		/// <returns>true if column is autoincremented</returns>
		protected virtual bool isColumnAutoIncrement(DataRow row)
		{
			return getSchemaColumnValue(row, "IsAutoIncrement");
		}

		#endregion

		#region Dispose Implementation Object

		/// <summary>
		/// Releases resources and uses bDisposing.
		/// Release Used SchemaInfo
		/// Remove eventhandlers from DataAdapter
		/// Clear DataAdapter object.
		/// </summary>
		internal void Dispose(bool disposing)
		{
			if (!m_disposed)
			{
				// With disposing false, only the flag is set. The adapter and the generated
				// commands are not touched.
				if (disposing)
				{
					// Call these methods because they use the DataAdapter object.
					releaseSchemaInfo();
					removeEventHandlers();
					// This is the last time we have a reference to the DataAdapter so we
					// clear the object reference
					m_adapter = null;
				}
				m_disposed = true;
			}
		}
		#endregion

		#region Utils

		/// <summary>
		/// The adapter must have a SelectCommand, because the schema, connection, transaction and
		/// timeout all come from it.
		/// </summary>
		protected void checkState()
		{
			if ((m_adapter == null) || (m_adapter.SelectCommand == null))
				throw CEM.create(CEMR.NEED_ADAPTER);
		}

		protected void checkDisposed()
		{
			if (m_disposed)
				throw CEM.createDisposedException(this.ToString());
		}

		protected void appendObjectName(StringBuilder sql, string identifier)
		{
			sql.Append(m_quotePrefix);
			sql.Append(identifier);
			sql.Append(m_quoteSuffix);
		}

		/// <summary>
		/// Check if SchemaTable column value is true
		/// </summary>
		/// <param name="row">DataRow from SchemaTable representing a column</param>
		/// <param name="columnName">Name of Column to query</param>
		/// <returns>true if value is true</returns>
		protected bool getSchemaColumnValue(DataRow row, string columnName)
		{
			// The indexer gives null for a missing column name, so the schema table must contain
			// every flag column that is queried.
			DataColumn column = m_schemaInfo.Columns[columnName];
			// A DBNull flag counts as false. A non-null value is cast to Boolean, so the schema
			// column must hold bools.
			if ((!row.IsNull(column)) && ((Boolean)row[column] == true))
				return true;

			return false;
		}

		internal void releaseSchemaInfo()
		{
			if (m_adapter != null)
			{
				// The adapter's commands are cleared only if they are still this builder's
				// generated ones. Commands the user assigned are kept.
				if (m_adapter.InsertCommand == m_insertCommand)
					m_adapter.InsertCommand = null;

				if (m_adapter.DeleteCommand == m_deleteCommand)
					m_adapter.DeleteCommand = null;

				if (m_adapter.UpdateCommand == m_updateCommand)
					m_adapter.UpdateCommand = null;
			}

			if (m_deleteCommand != null)
			{
				((IDisposable) m_deleteCommand).Dispose();
				m_deleteCommand = null;
			}

			if (m_insertCommand != null)
			{
				((IDisposable) m_insertCommand).Dispose();
				m_insertCommand = null;
			}

			if (m_updateCommand != null)
			{
				((IDisposable) m_updateCommand).Dispose();
				m_updateCommand = null;
			}

			if (m_schemaInfo != null)
			{
				m_schemaInfo.Dispose();
				m_schemaInfo = null;
			}
		}
		#endregion

		#region Verify Rules for SQL Statements

		/// <summary>
		/// Check if query contains a unique column
		/// </summary>
		/// <returns>true if query contains a unique column</returns>
		protected virtual bool verifySelectListIsUnique()
		{
			// With AllowUpdateWithoutKey, no key, identity or row-version column is required. The
			// WHERE clause then holds only the searchable columns.
			if(m_allowUpdateWithoutKey)
				return true;

			foreach (DataRow row in m_schemaInfo.Rows)
			{
				if(isColumnKey(row))
					return true;

				if(isColumnIdentity(row))
					return true;

				if(isColumnRowVersion(row))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Check if query contains at least one updatable column
		/// </summary>
		/// <returns>true if query contains a updatable column</returns>
		protected virtual bool verifySelectListContainsUpdatable()
		{
			foreach (DataRow row in m_schemaInfo.Rows)
			{
				if (isColumnUpdatable(row))
					return true;

			}

			return false;
		}
		#endregion

		#region Schema Info

		protected virtual string getTableName()
		{
			StringBuilder tableName= new StringBuilder();
			DataColumn	dataColumn = m_schemaInfo.Columns["BaseTableName"];

			foreach (DataRow row in m_schemaInfo.Rows)
			{
				// The name comes from the first schema row that has a BaseTableName. Catalog and
				// schema names are added as prefixes when they are present, e.g. [cat].[dbo].[t].
				if (!row.IsNull(dataColumn)) // just use the first non-null 
				{
					dataColumn = m_schemaInfo.Columns["BaseCatalogName"];
					if (!row.IsNull(dataColumn))
					{
						appendObjectName(tableName, row[dataColumn].ToString());
						tableName.Append(".");
					}
					dataColumn = m_schemaInfo.Columns["BaseSchemaName"];
					if (!row.IsNull(dataColumn))
					{
						appendObjectName(tableName, row[dataColumn].ToString());
						tableName.Append(".");
					}
					dataColumn = m_schemaInfo.Columns["BaseTableName"];
					appendObjectName(tableName, row[dataColumn].ToString());
					return tableName.ToString();
				}
			}
			// Reached when no column has a base table. This happens with an empty select list or
			// one with only computed columns.
			throw CEM.create(CEMR.CANNOT_UPDATE_JOIN);
		}

		protected virtual DataTable getSchemaTable(IDataReader reader)
		{
			// Get the schemaTable information from SELECT statement.
			return reader.GetSchemaTable();
		}

		protected virtual void gatherSchemaInfo(bool closeConnection)
		{
			// The schema is read once and cached. It is cleared only by releaseSchemaInfo, which
			// runs when the adapter changes or on Dispose.
			if (m_schemaInfo != null)
				return;

			IDbCommand selectCommand= m_adapter.SelectCommand;
			if(selectCommand.Connection == null)
				throw CEM.create(CEMR.CONNECTION_REQUIRED);

			// The connection is closed afterwards only if this method opened it. A connection the
			// caller had already opened is left open.
			if(selectCommand.Connection.State == ConnectionState.Closed)
				selectCommand.Connection.Open();
			else
				closeConnection= false;

			try
			{
				try
				{
					// SchemaOnly with KeyInfo returns column metadata, including key columns,
					// without fetching rows.
					IDataReader reader= selectCommand.ExecuteReader(CommandBehavior.SchemaOnly|CommandBehavior.KeyInfo);
					m_schemaInfo = getSchemaTable(reader);
					reader.Close();
				}
				finally
				{
					if (closeConnection)
						selectCommand.Connection.Close();
				}
			}
			catch (Exception)
			{
				// Any failure while reading the schema is reported as the same generic error, and
				// the inner exception is not kept.
				throw CEM.create(CEMR.CANNOT_GENERATE_COMMAND);
			}

			if (m_schemaInfo == null)
				throw CEM.create(CEMR.CANNOT_GENERATE_COMMAND);
		}
		#endregion

		#region Create Command

		internal IDbCommand createCommand()
		{
			IDbCommand command = m_adapter.SelectCommand.Connection.CreateCommand();
			command.Transaction= m_adapter.SelectCommand.Transaction;
			command.CommandTimeout= m_adapter.SelectCommand.CommandTimeout;
			// UpdatedRowSource None means results of the generated statement are not copied back
			// into the DataRow.
			command.UpdatedRowSource= UpdateRowSource.None;
			return command;
		}
		#endregion
	}
}
