/*
 * Serves ADO.NET schema collections from an XML metadata description embedded as a resource.
 * GetSchema finds the collection row whose name matches and whose version limits include the
 * server, checks the caller's restrictions, may fill the schema slot from the connection options,
 * and checks required restrictions. It then builds the result according to the row's
 * PopulationMechanism: a copy of a static table for "DataTable", a formatted SQL query for
 * "SQLCommand", or GetCustomSchema for anything else. One version test filters collection rows,
 * static table rows and restriction defaults, and derived readers can replace it and other steps
 * through the virtual methods. DbExceptions are rethrown or mapped to provider exceptions by
 * SQLSTATE.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Reflection;
using Database.Common;
namespace MiviTra.Common
{
	internal class SchemaReader
	{
		internal const string SourceRevision = "$Revision:   1.13.5.0  $";
		/// <summary>
		/// Any single restriction longer than this many characters makes GetSchema throw
		/// NotSupported before any query is built.
		/// </summary>
		protected int maxRestrictionLength = 4096;
		private DataSet schemaSet;
		private DataTable collectionsTable;
		private DataColumn collectionNameColumn;
		private DataColumn populationMechanismColumn;
		protected DataTable restrictionsTable;
		private DataColumn restrictionCollectionColumn;
		private DataColumn isRequiredColumn;
		private DataColumn restrictionNameColumn;
		internal SchemaReader(string resourceName)
		{
			this.schemaSet = new DataSet();
			this.schemaSet.Locale = System.Globalization.CultureInfo.InvariantCulture;
			// The resource is embedded in the provider, the assembly of the derived reader.
			Stream manifestResourceStream = this.GetType().Assembly.GetManifestResourceStream(resourceName);
			this.schemaSet.ReadXml(manifestResourceStream);
			// The resource must provide these tables and columns; only IsRequired is treated as
			// optional, by ValidateRestrictions.
			this.collectionsTable = this.schemaSet.Tables["MetaDataCollections"];
			this.collectionNameColumn = this.collectionsTable.Columns["CollectionName"];
			this.populationMechanismColumn = this.collectionsTable.Columns["PopulationMechanism"];
			this.restrictionsTable = this.schemaSet.Tables["Restrictions"];
			this.restrictionCollectionColumn = this.restrictionsTable.Columns["CollectionName"];
			this.isRequiredColumn = this.restrictionsTable.Columns["IsRequired"];
			this.restrictionNameColumn = this.restrictionsTable.Columns["RestrictionName"];
		}
		internal virtual DataTable GetSchema(string collectionName, string[] restrictions, DbConnection connection, PooledConnection pooledConnection)
		{
			DataTable result = null;
			try
			{
				DataRow collectionRow = null;
				string name = null;
				collectionRow = this.FindCollectionRow(collectionName, pooledConnection);
				// The name is taken from the row rather than the argument because the row was
				// matched ignoring case, while every later comparison is exact. For example, if
				// the row holds "DataTypes", a request for "datatypes" continues as "DataTypes".
				name = (collectionRow[this.collectionNameColumn, DataRowVersion.Current] as string);
				if (restrictions != null && restrictions.Length > 0)
				{
					for (int i = 0; i < restrictions.Length; i++)
					{
						if (restrictions[i] != null && restrictions[i].Length > this.maxRestrictionLength)
						{
							throw ExceptionFactory.CreateNotSupported();
						}
					}
				}
				DataColumn dataColumn = this.collectionsTable.Columns["NumberOfRestrictions"];
				// NumberOfRestrictions must be stored as an int; the check counts array length, so
				// trailing nulls count too.
				int restrictionCount = (int)collectionRow[dataColumn, DataRowVersion.Current];
				if (restrictions != null && restrictions.Length > restrictionCount)
				{
					throw ExceptionFactory.CreateTooManyRestrictions(name);
				}
				// A configured default schema restriction takes precedence; only when it is null
				// or empty does UseCurrentSchema apply, passing the value of GetServerVersion().
				if (pooledConnection.GetOptions().GetDefaultSchemaRestriction() != null && pooledConnection.GetOptions().GetDefaultSchemaRestriction().Length > 0)
				{
					restrictions = this.ApplyDefaultSchema(name, restrictions, pooledConnection, pooledConnection.GetOptions().GetDefaultSchemaRestriction());
				}
				else
				{
					if (pooledConnection.GetOptions().GetUseCurrentSchema())
					{
						restrictions = this.ApplyDefaultSchema(name, restrictions, pooledConnection, pooledConnection.GetServerVersion());
					}
				}
				// Runs after the default is applied, so a required schema slot can be filled by
				// the option instead of the caller.
				this.ValidateRestrictions(name, restrictions);
				string populationMechanism = collectionRow[this.populationMechanismColumn, DataRowVersion.Current] as string;
				if (populationMechanism == "DataTable")
				{
					string[] exclude;
					if (name == "MetaDataCollections")
					{
						exclude = new string[]
						{
							"PopulationMechanism",
							"PopulationString"
						};
					}
					else
					{
						exclude = null;
					}
					// Static tables take no restrictions at all; any non-empty array, even one
					// holding only nulls, throws here.
					if (restrictions != null && restrictions.Length > 0)
					{
						throw ExceptionFactory.CreateTooManyRestrictions(name);
					}
					result = this.BuildCollection(name, exclude, pooledConnection);
					// DataSourceInformation is the only static table patched with live values.
					if (name == "DataSourceInformation")
					{
						this.SetVersionColumns(result, pooledConnection);
					}
				}
				else
				{
					if (populationMechanism == "SQLCommand")
					{
						result = this.ExecuteSchemaCommand(collectionRow, restrictions, connection, pooledConnection);
					}
					else
					{
						result = this.GetCustomSchema(name, restrictions, connection, pooledConnection);
					}
				}
			}
			catch (DbException ex)
			{
				string sqlState = ExceptionFactory.GetSqlState(ex);
				if (sqlState != null)
				{
					// This state is passed on as the original exception.
					if (sqlState == "08SO1")
					{
						throw;
					}
					// HYT00 becomes a timed-out error for the requested name, passing the original
					// exception along.
					if (sqlState == "HYT00")
					{
						throw ExceptionFactory.CreateCollectionTimedOut(collectionName, ex);
					}
				}
				// Every other DbException, including one with no SQLSTATE, is reported as a failed
				// query under the name as the caller wrote it; exceptions of other types are not
				// caught.
				throw ExceptionFactory.CreateQueryFailed(collectionName, ex);
			}
			return result;
		}
		internal DataRow FindCollectionRow(string collectionName, PooledConnection pooledConnection)
		{
			// Records whether the name exists at all, to tell an unsupported server version apart
			// from an unknown collection.
			bool found = false;
			foreach (DataRow dataRow in this.collectionsTable.Rows)
			{
				string rowName = dataRow[this.collectionNameColumn, DataRowVersion.Current] as string;
				// Matching ignores case under the current culture. Rows are tested in table order
				// and the first one whose version range fits is returned, so several rows can
				// describe one collection for different server versions.
				if (StringComparer.CurrentCultureIgnoreCase.Equals(rowName, collectionName))
				{
					found = true;
					if (this.IsVersionInRange(this.collectionsTable, dataRow, pooledConnection))
					{
						return dataRow;
					}
				}
			}
			if (found)
			{
				throw ExceptionFactory.CreateUnsupportedVersion(collectionName);
			}
			throw ExceptionFactory.CreateUndefinedCollection(collectionName);
		}
		internal void ValidateRestrictions(string collectionName, string[] restrictions)
		{
			// The position of the restriction among this collection's rows in the Restrictions
			// table, in table order. Example: if the third row for a collection is required and
			// two restrictions are passed, index 2 is not below length 2, so the exception names
			// that row's RestrictionName.
			int index = 0;
			foreach (DataRow dataRow in this.restrictionsTable.Rows)
			{
				string rowName = dataRow[this.restrictionCollectionColumn, DataRowVersion.Current] as string;
				// Unlike FindCollectionRow this comparison is exact, so it relies on GetSchema
				// passing the canonical name.
				if (StringComparer.InvariantCulture.Equals(rowName, collectionName))
				{
					bool isRequired = false;
					if (this.isRequiredColumn != null)
					{
						object value = dataRow[this.isRequiredColumn, DataRowVersion.Current];
						if (value != DBNull.Value)
						{
							isRequired = (bool)value;
						}
					}
					if (isRequired)
					{
						if (restrictions == null || index >= restrictions.Length || restrictions[index] == null)
						{
							string restrictionName = dataRow[this.restrictionNameColumn, DataRowVersion.Current] as string;
							throw ExceptionFactory.CreateRequiredRestrictionNotSpecified(restrictionName);
						}
					}
					index++;
				}
			}
		}
		/// <summary>
		/// Gives the restriction position where a default schema goes: -1 turns defaulting off for
		/// the fixed collections listed, and 0 uses the first slot. Derived readers can override it
		/// for their own layouts.
		/// </summary>
		protected virtual int GetRestrictionOffset(string collectionName)
		{
			if (collectionName != null)
			{
				if (collectionName == "DataSourceInformation" || collectionName == "DataTypes" || collectionName == "MetaDataCollections" || collectionName == "ReservedWords" || collectionName == "Restrictions" || collectionName == CommonMetaDataCollectionNames.Catalogs)
				{
					return -1;
				}
			}
			return 0;
		}
		protected virtual DataTable GetCustomSchema(string collectionName, string[] restrictions, DbConnection connection, PooledConnection pooledConnection)
		{
			// Reached for any PopulationMechanism other than DataTable and SQLCommand, unless a
			// derived reader overrides it.
			throw ExceptionFactory.CreateNotSupported();
		}
		protected DataTable BuildCollection(string collectionName, string[] excludedColumns, PooledConnection pooledConnection)
		{
			DataTable dataTable = this.schemaSet.Tables[collectionName];
			DataTable dataTable2 = new DataTable(collectionName);
			dataTable2.Locale = System.Globalization.CultureInfo.InvariantCulture;
			DataColumnCollection columns = dataTable2.Columns;
			bool hideVsCollections = false;
			// Unless ShowVsCollections is set, rows whose CollectionName starts with "VS." are
			// left out of the MetaDataCollections and Restrictions listings.
			if (!pooledConnection.GetOptions().GetShowVsCollections())
			{
				if (collectionName == "MetaDataCollections" || collectionName == "Restrictions")
				{
					hideVsCollections = true;
				}
			}
			DataColumn[] sourceColumns = this.CreateColumns(dataTable, excludedColumns, columns);
			foreach (DataRow dataRow in dataTable.Rows)
			{
				if (this.IsVersionInRange(dataTable, dataRow, pooledConnection))
				{
					if (hideVsCollections)
					{
						// A direct cast, so every row of these two tables needs a non-null
						// CollectionName.
						string rowName = (string)dataRow[DbMetaDataColumnNames.CollectionName];
						if (rowName.StartsWith("VS."))
						{
							continue;
						}
					}
					DataRow dataRow2 = dataTable2.NewRow();
					for (int i = 0; i < columns.Count; i++)
					{
						// sourceColumns[i] lines up with columns[i] because CreateColumns adds
						// both in the same order.
						dataRow2[columns[i]] = this.GetColumnValue(sourceColumns[i], dataRow, dataTable, pooledConnection);
					}
					dataTable2.Rows.Add(dataRow2);
					// AcceptChanges leaves each row Unchanged rather than Added.
					dataRow2.AcceptChanges();
				}
			}
			return dataTable2;
		}
		protected virtual object GetColumnValue(DataColumn sourceColumn, DataRow sourceRow, DataTable sourceTable, PooledConnection pooledConnection)
		{
			return sourceRow[sourceColumn, DataRowVersion.Current];
		}
		public void Dispose()
		{
			this.DisposeResources(true);
		}
		protected virtual void DisposeResources(bool disposing)
		{
			if (disposing)
			{
				this.collectionsTable.Dispose();
				this.collectionNameColumn.Dispose();
				this.populationMechanismColumn.Dispose();
				this.schemaSet.Dispose();
			}
		}
		private DataTable ExecuteSchemaCommand(DataRow collectionRow, string[] restrictions, DbConnection connection, PooledConnection pooledConnection)
		{
			DataColumn dataColumn = this.collectionsTable.Columns["PopulationString"];
			DataColumn dataColumn2 = this.collectionsTable.Columns["NumberOfRestrictions"];
			IDbCommand dbCommand = connection.CreateCommand();
			string commandFormat = collectionRow[dataColumn, DataRowVersion.Current] as string;
			int restrictionCount = (int)collectionRow[dataColumn2, DataRowVersion.Current];
			string collectionName = collectionRow[this.collectionNameColumn, DataRowVersion.Current] as string;
			// One argument per declared restriction, so the placeholders in PopulationString must
			// fit within NumberOfRestrictions.
			string[] arguments = new string[restrictionCount];
			for (int i = 0; i < arguments.Length; i++)
			{
				if (restrictions != null && restrictions.Length > i && restrictions[i] != null)
				{
					// Caller values become quoted literals with embedded quotes doubled; for
					// example, a'b becomes 'a''b'.
					arguments[i] = "'" + restrictions[i].Replace("'", "''") + "'";
				}
				else
				{
					// A missing value takes the resource default for position i + 1, since
					// RestrictionNumber counts from 1; the default is inserted as written, without
					// quoting.
					arguments[i] = this.GetRestrictionDefault(collectionName, i + 1, pooledConnection);
				}
			}
			// A null provider makes string.Format use the current culture.
			dbCommand.CommandText = string.Format(null, commandFormat, arguments);
			dbCommand.CommandTimeout = pooledConnection.GetOptions().GetSchemaCollectionTimeout();
			DataTable result;
			DataTable dataTable = null;
			IDataReader dataReader = null;
			try
			{
				dataReader = dbCommand.ExecuteReader();
				dataTable = new DataTable(collectionName);
				dataTable.Locale = System.Globalization.CultureInfo.InvariantCulture;
				DataTable schemaTable = dataReader.GetSchemaTable();
				foreach (DataRow dataRow in schemaTable.Rows)
				{
					// Columns follow the reader's schema table, taking ColumnName and DataType
					// from each row.
					dataTable.Columns.Add(dataRow["ColumnName"] as string, (Type)dataRow["DataType"]);
				}
				// One buffer serves every row, because Rows.Add copies the values into a new row.
				object[] values = new object[dataTable.Columns.Count];
				while (dataReader.Read())
				{
					dataReader.GetValues(values);
					dataTable.Rows.Add(values);
				}
			}
			finally
			{
				// The reader is closed even when reading fails, and the partly built table is then
				// lost along with the exception.
				if (dataReader != null)
				{
					dataReader.Dispose();
					dataReader = null;
				}
			}
			result = dataTable;
			return result;
		}
		private DataColumn[] CreateColumns(DataTable sourceTable, string[] excludedColumns, DataColumnCollection targetColumns)
		{
			// Works in two passes: the first counts the kept columns to size the array, and the
			// second adds new columns that copy only name and type while recording each source
			// column at the same index.
			int count = 0;
			foreach (DataColumn dataColumn in sourceTable.Columns)
			{
				if (!this.IsExcludedColumn(dataColumn, excludedColumns))
				{
					count++;
				}
			}
			DataColumn[] array = new DataColumn[count];
			int index = 0;
			foreach (DataColumn dataColumn2 in sourceTable.Columns)
			{
				if (!this.IsExcludedColumn(dataColumn2, excludedColumns))
				{
					DataColumn dataColumn3 = new DataColumn(dataColumn2.ColumnName, dataColumn2.DataType);
					targetColumns.Add(dataColumn3);
					array[index] = dataColumn2;
					index++;
				}
			}
			return array;
		}
		/// <summary>
		/// GetDataSource and GetServerName carry the server's version and its normalized form,
		/// whatever their names say: CompareVersion tests GetServerName against the version limits,
		/// and Oracle's reader (JalroNia.Oracle.cs) fills these columns the same way.
		/// </summary>
		protected virtual void SetVersionColumns(DataTable table, PooledConnection pooledConnection)
		{
			DataRow dataRow = table.Rows[0];
			dataRow[table.Columns[DbMetaDataColumnNames.DataSourceProductVersion]] = pooledConnection.GetDataSource();
			dataRow[table.Columns[DbMetaDataColumnNames.DataSourceProductVersionNormalized]] = pooledConnection.GetServerName();
			dataRow.AcceptChanges();
		}
		private string GetRestrictionDefault(string collectionName, int restrictionNumber, PooledConnection pooledConnection)
		{
			string text = null;
			DataTable dataTable = this.schemaSet.Tables["Restrictions"];
			DataColumn dataColumn = dataTable.Columns["CollectionName"];
			DataColumn dataColumn2 = dataTable.Columns["RestrictionDefault"];
			DataColumn dataColumn3 = dataTable.Columns["RestrictionNumber"];
			foreach (DataRow dataRow in dataTable.Rows)
			{
				// Matches the name exactly and RestrictionNumber as an int; the first row in range
				// wins, and if there is none MissingRestrictionDefault is thrown.
				if ((string)dataRow[dataColumn] == collectionName && (int)dataRow[dataColumn3] == restrictionNumber && this.IsVersionInRange(dataTable, dataRow, pooledConnection))
				{
					text = (string)dataRow[dataColumn2];
					break;
				}
			}
			if (text == null)
			{
				throw ExceptionFactory.CreateMissingRestrictionDefault();
			}
			return text;
		}
		private bool IsExcludedColumn(DataColumn column, string[] excludedColumns)
		{
			string columnName;
			// The version limit columns are always dropped, so output tables never contain
			// MinimumVersion or MaximumVersion.
			if ((columnName = column.ColumnName) != null && (columnName == "MinimumVersion" || columnName == "MaximumVersion"))
			{
				return true;
			}
			if (excludedColumns != null)
			{
				string[] array = excludedColumns;
				for (int i = 0; i < array.Length; i++)
				{
					string text = array[i];
					if (text == columnName)
					{
						return true;
					}
				}
			}
			return false;
		}
		protected virtual bool IsVersionInRange(DataTable table, DataRow row, PooledConnection pooledConnection)
		{
			// A row with no limit columns, or with null limits, always passes.
			return this.CompareVersion(row, "MinimumVersion", pooledConnection) >= 0 && this.CompareVersion(row, "MaximumVersion", pooledConnection) <= 0;
		}
		private int CompareVersion(DataRow row, string columnName, PooledConnection pooledConnection)
		{
			DataColumn dataColumn = row.Table.Columns[columnName];
			if (dataColumn != null)
			{
				object text = row[dataColumn];
				if (text != null && text != DBNull.Value)
				{
					// Versions compare as text under invariant culture, not as numbers, so limits
					// order correctly only when written in the same fixed-width form as
					// GetServerName's value.
					return StringComparer.InvariantCulture.Compare(pooledConnection.GetServerName(), (string)text);
				}
			}
			return 0;
		}
		private string[] ApplyDefaultSchema(string collectionName, string[] restrictions, PooledConnection pooledConnection, string defaultSchema)
		{
			// Schemata is left alone, so the schema list itself is never narrowed by the default.
			if (collectionName == CommonMetaDataCollectionNames.Schemata)
			{
				return restrictions;
			}
			int offset = this.GetRestrictionOffset(collectionName);
			if (offset == -1)
			{
				return restrictions;
			}
			if (restrictions == null)
			{
				restrictions = new string[0];
			}
			// A value the caller gave for the schema slot is never replaced.
			if (offset < restrictions.Length && restrictions[offset] != null)
			{
				return restrictions;
			}
			// Example with offset 0: null becomes { default }, and { null, "T" } becomes {
			// default, "T" }; the input array is not modified.
			int length = Math.Max(offset + 1, restrictions.Length);
			string[] array = new string[length];
			for (int i = 0; i < array.Length; i++)
			{
				if (i == offset)
				{
					array[i] = defaultSchema;
				}
				else
				{
					if (i < restrictions.Length)
					{
						array[i] = restrictions[i];
					}
				}
			}
			return array;
		}
	}
}
