/*
 * Loads a schema description from an embedded XML resource into a DataSet and caches its
 * MetaDataCollections and Restrictions tables and their key columns. Lookups walk those tables row
 * by row. Collections are found by name and filtered by server version through
 * IsRowInVersionRange. Required restrictions are checked by their position among a collection's
 * restriction rows, and an empty restriction slot can be filled with a default. Subclasses
 * override the virtual members to change the defaulted slot, table building, cell reading and
 * version checks. Every method reads the fields the constructor caches.
 */
namespace MiviTra.Common
{
    using System;
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// Schema metadata and restriction processor.
    /// </summary>
	internal partial class MetaDataSchema
	{
		internal const string SchemaRevisionTag = @"$Revision:   1.13.3.0  $";

		private DataSet	_schema = null;
		private DataTable _collections = null;
		private DataColumn _colCollection;
		private DataColumn _colMechanism;
		protected DataTable restrictionsTable = null;
		private DataColumn _colRestCollection;
		private DataColumn _colRestIsRequired;
		private DataColumn _colRestName;
		protected int bufferSize = 4096;

		// ctor
		internal MetaDataSchema(string resourceName)
		{
			
			this._schema	= new DataSet();
			// Invariant locale makes the DataSet's culture-sensitive comparisons give the same
			// results on every machine.
			this._schema.Locale = System.Globalization.CultureInfo.InvariantCulture;
			// The schema XML is embedded in this assembly, so resourceName must match one of its
			// manifest resource names.
			System.IO.Stream oStream = System.Reflection.Assembly.GetExecutingAssembly().
				GetManifestResourceStream(resourceName);
			this._schema.ReadXml(oStream);
			// Tables and columns are looked up once and cached here. A column name missing from
			// the XML leaves its field null, and ValidateRestrictions then treats a null
			// IsRequired column as making every restriction optional.
			this._collections = this._schema.Tables[DbMetaDataCollectionNames.MetaDataCollections];
			this._colCollection = this._collections.Columns[DbMetaDataColumnNames.CollectionName];
			this._colMechanism = this._collections.Columns["PopulationMechanism"];
			this.restrictionsTable = this._schema.Tables[DbMetaDataCollectionNames.Restrictions];
			this._colRestCollection = this.restrictionsTable.Columns[DbMetaDataColumnNames.CollectionName];
			this._colRestIsRequired = this.restrictionsTable.Columns["IsRequired"];
			this._colRestName = this.restrictionsTable.Columns["RestrictionName"];
		}

		// locate data collection's name in this data base schema
		internal DataRow FindCollectionRow(string collectionName, ConnectionBase manager)
		{
			// found records a name match even when the version check then rejects that row, so the
			// two exceptions below can be told apart.
			bool found = false;
			string name;				// this collection's name
			foreach (DataRow collectionRow in this._collections.Rows)
			{
				name = collectionRow[this._colCollection, DataRowVersion.Current] as string;
				// Names compare case-insensitively under the current culture, so a request for
				// "tables" matches a "Tables" row.
				if (!StringComparer.CurrentCultureIgnoreCase.Equals(name, collectionName))
					continue;
				found = true;
				if (!this.IsRowInVersionRange(this._collections, collectionRow, manager))
					continue;
				return collectionRow;
			}
			// Example: a "Views" row exists but IsRowInVersionRange rejects it for this server, so
			// the unsupported-version error is thrown. With no "Views" row at all, the
			// undefined-collection error follows instead.
			if (found)
			{
				// collection not supported by this server version
				throw ExceptionFactory.CreateUnsupportedVersionException(collectionName);
			}
			throw ExceptionFactory.CreateUndefinedCollectionException(collectionName);
		}

		// checks that every required restriction is given
		internal void ValidateRestrictions(string collectionName, string[] restrictionValues)
		{
			// Position of the current row among this collection's restriction rows, in table
			// order; it indexes the caller's restrictionValues.
			int restrictionNumber = 0;
			foreach (DataRow restrictionRow in this.restrictionsTable.Rows)
			{
				string name = restrictionRow[this._colRestCollection, DataRowVersion.Current] as string;
				// Unlike FindCollectionRow, this name match is case-sensitive.
				if (!StringComparer.InvariantCulture.Equals(name, collectionName))
				{
					continue;
				}
				bool isRequired = false;
				if (this._colRestIsRequired != null)
				{
					object value = restrictionRow[this._colRestIsRequired, DataRowVersion.Current];
					// A DBNull IsRequired cell counts as optional.
					if (value != DBNull.Value)
					{
						isRequired = (bool)value;
					}
				}
				if (isRequired)
				{
					// Example: rows A (optional) and B (required) with restrictionValues {"x"}. B
					// has position 1, past the array's end, so the exception names B. A null array
					// or a null entry at B's position fails the same way.
					if (restrictionValues == null 
						|| restrictionNumber >= restrictionValues.Length
						|| restrictionValues[restrictionNumber] == null)
					{
						string restrictionName = restrictionRow[this._colRestName, DataRowVersion.Current] as string;
						throw ExceptionFactory.CreateRequiredRestrictionException(restrictionName);
					}
				}
				// Counted for every matching row, required or not, so positions stay aligned with
				// the caller's array.
				++restrictionNumber;
			}
		}

		// index of the restriction filled with a default value, or -1
		protected virtual int GetRestrictionIndex(string collectionName)
		{
			// These collections get no defaulted restriction, and every other name defaults slot
			// 0. The comparison is ordinal and case-sensitive.
			if (collectionName == DbMetaDataCollectionNames.DataSourceInformation
				|| collectionName == DbMetaDataCollectionNames.DataTypes
				|| collectionName == DbMetaDataCollectionNames.MetaDataCollections
				|| collectionName == DbMetaDataCollectionNames.ReservedWords
				|| collectionName == DbMetaDataCollectionNames.Restrictions
				|| collectionName == CollectionCommand.Catalogs)
			{
				return -1;
			}
			return 0;
		}

		// returns schema table for the given collection
		protected virtual DataTable BuildCollectionTable(string collectionName, string[] restrictionValues, DbConnection cnn, ConnectionBase manager)
		{
			// This code is go to be override in subclasses
			throw ExceptionFactory.CreateNotSupportedException();
		}

		// Returns the value of the specified column of the schema table. This 
		// method was created so subclasses can override it to return whatever
		// value they need.
		protected virtual object GetColumnValue(DataColumn column, DataRow row, DataTable table, ConnectionBase manager)
		{
			// Reads the Current version of the cell; an override can return a computed value
			// instead.
			return row[column, DataRowVersion.Current];
		}

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Cleanup runs only when disposing is true, which the public Dispose always passes.
            if (disposing)
            {
                this._collections.Dispose();
                this._colCollection.Dispose();
                this._colMechanism.Dispose();
                this._schema.Dispose();
            }
        }

		// add schema columns to destination DataTable collection, returning
		// the list of columns copied.
		private DataColumn[] GetColumns(DataTable templateTable
			                        , string[] skipCols
									, DataColumnCollection collection)
		{
			// First pass only counts the kept columns, so the result array can be sized exactly.
			int counter = 0;
			foreach (DataColumn col in templateTable.Columns)
			{
				if (! this.SkipColumn(col, skipCols))
				{
					counter++;
				}
			}

			DataColumn[]	list = new DataColumn[counter];
			int ix = 0;
			foreach (DataColumn col in templateTable.Columns)
			{
				if (! this.SkipColumn(col, skipCols))
				{
                    System.Data.DataColumn newCol = new DataColumn(col.ColumnName, col.DataType);
					collection.Add(newCol);
					// The returned array holds the template's own columns, not the new copies, in
					// the same order as the copies added to collection. The copies keep only name
					// and data type.
					list[ix] = col;
					ix++;
				}
			}
			return (list);
		}

		private bool SkipColumn(DataColumn col, string[] cols)
		{
			string	name = col.ColumnName;

			// Version bounds are never copied. Names listed in cols are skipped by exact,
			// case-sensitive match.
			if (name == "MinimumVersion" || name == "MaximumVersion")
				return (true);
			if (cols != null)
			{
				foreach (string rname in cols)
				{
					if (rname == name)
					{
						return (true);
					}
				}	
			}
			return (false);
		}

		// get default value for some restrictions of type string
		private string LoadDefaultRestriction(string collectionName, int restrictionNumber, ConnectionBase manager)
		{
			// Scans Restrictions for the first row with the same collection name (exact match),
			// the same RestrictionNumber and an accepted version range, and takes its
			// RestrictionDefault.
			string ret = null;
			DataTable dt = this._schema.Tables[DbMetaDataCollectionNames.Restrictions];
			DataColumn colCollectionName = dt.Columns["CollectionName"];
			DataColumn colDefault = dt.Columns["RestrictionDefault"];
			DataColumn colNumber = dt.Columns["RestrictionNumber"];
			foreach (DataRow row in dt.Rows)
			{
				if ((string)row[colCollectionName] != collectionName)
					continue;
				if ((int)row[colNumber] != restrictionNumber)
					continue;
				if (!this.IsRowInVersionRange(dt, row, manager))
					continue;
				ret = (string)row[colDefault];
				break;
			}
			// When no row matches, ret stays null and the missing-default exception is thrown
			// instead of returning null.
			if (ret == null)
			{
				throw ExceptionFactory.CreateMissingRestrictionDefaultException();
			}
			return (ret);
		}

		// does the server version support this row?
		protected virtual bool IsRowInVersionRange(DataTable table, DataRow row, ConnectionBase manager)
		{
			// A row passes only when GetInt gives a non-negative value for MinimumVersion and a
			// non-positive value for MaximumVersion; subclasses can override this rule.
			if (this.GetInt(row, "MinimumVersion", manager) < 0)
			{
				return false;
			}
			if (this.GetInt(row, "MaximumVersion", manager) > 0)
			{
				return false;
			}
			return true;
		}

		// From restriction values passed by caller fills restriction values for
		// marked restrictions with default values.
		private string[] LoadDefaultRestrictions(string collectionName, string[] restrictionValues, ConnectionBase manager, string defaultValue)
		{
			// Schemas is returned untouched, before any default is considered.
			if (collectionName == CollectionCommand.Schemas)
				return (restrictionValues);	// backward comp

			int counter = this.GetRestrictionIndex(collectionName);
			if (counter == -1)
			{
				return restrictionValues;
			}
			// A null array is treated as empty so that it can be widened below.
			if (restrictionValues == null)
			{
				restrictionValues = new string[0];
			}
			// A caller-supplied value in the defaulted slot always wins; the default fills only an
			// absent or null slot.
			if (counter < restrictionValues.Length && restrictionValues[counter] != null)
			{
				return restrictionValues;
			}
			// Example with defaultValue "def": slot 0 and input {null, "T"} give {"def", "T"};
			// input null gives {"def"}. Slot 2 and input {"a"} give length max(3, 1) = 3, so the
			// result is {"a", null, "def"}.
			int newLen = Math.Max(counter + 1, restrictionValues.Length);
			string[] newRestrictions = new string[newLen];
			for (int ix = 0; ix < newRestrictions.Length; ix++)
			{
				if (ix == counter)
				{
					newRestrictions[ix] = defaultValue;
				} else if (ix < restrictionValues.Length)
				{
					newRestrictions[ix] = restrictionValues[ix];
				}
			}
			return (newRestrictions);
		}
	}
}
