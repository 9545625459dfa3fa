/*
 * Builds Sybase schema collections. SybaseMetaDataProvider.GetCustomSchema matches a collection
 * name from SybaseMetaDataCollectionNames, creates the handler for it, calls Fill with the
 * restrictions and connection, and returns the handler's Result table. Each collection class here
 * works in four steps: PrepareCommand turns the caller's restrictions into a system-procedure call
 * or sysobjects query, DefineColumns declares the output columns, FilterRow rejects rows, and
 * FillRow copies each kept row's positional values into the declared columns. Some classes carry
 * state between calls, such as the last index or procedure name seen, or values captured in
 * PrepareCommand; every attempt builds a fresh handler, so that state starts over. When Fill fails
 * under a compatibility flag, the flag is cleared on the connection and the request is tried
 * again.
 */
namespace Sybase.Client {
	using System;
	using System.Data.Common;
	using System.Data;
	using System.Globalization;
	using System.Collections.Generic;
	using System.Transactions;
	using Database.Common;
	using MiviTra.Common;

	/* defines data binding schema for server/client side properties */
	internal class ForeignKeyColumnsCollection : MetaDataCommandBase {
		/// <summary>
		/// The restrictions go to the fourth and fifth sp_fkeys arguments, the foreign-key table
		/// and its owner, while the primary-key side and both qualifiers stay null, so the call
		/// lists every foreign-key column of the restricted table, whatever table it points to.
		/// </summary>
		private const string FkeysQuery = "sp_fkeys null, null, null, {0}, {1}, null";
		private const string JdbcFkeysQuery = "sp_jdbc_fkeys null, null, null, {0}, {1}, null";

		/// <summary>
		/// Restrictions: owner, table (the foreign key's), key name, column.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder) {
			// Restriction 1, the table, fills {0} and restriction 0, the owner, fills {1}, the
			// reverse of the restriction order, because sp_fkeys takes the name before the owner;
			// the second QuoteOrDefault argument is the text passed when a restriction is missing.
			holder.Command = CreateCommand(String.Format(FkeysQuery, QuoteOrDefault(1, "null"), QuoteOrDefault(0, "null")));
		}

		protected override void DefineColumns() {
			this._MetaDataTable.Columns.Add(MetaDataNames.Catalog, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Schema, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Table, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.ForeignKey, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Name, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Ordinal, typeof(int));
			this._MetaDataTable.Columns.Add(MetaDataNames.ReferencedTableColumn, typeof(string));
		}
		
		/// <summary>
		/// Restriction 2 is matched against the key name in values[11] and restriction 3 against
		/// values[3], the value FillRow stores as ReferencedTableColumn; both comparisons ignore
		/// case and a null restriction matches anything. A row is kept only when every given
		/// restriction matches: with key name fk_ord and column id, a row holding FK_ORD and ID is
		/// kept, while one whose values[3] is cust_id is dropped.
		/// </summary>
		protected override bool FilterRow(object[] values, CommandHolder context) {
			if (((string)this.GetRestriction(2)) != null) {
				if (String.Compare((string)values[11], ((string)this.GetRestriction(2)), true, CultureInfo.InvariantCulture) == 0) {
					if(((string)this.GetRestriction(3)) != null) {
						if (String.Compare((string)values[3], ((string)this.GetRestriction(3)), true, CultureInfo.InvariantCulture) == 0) {
							return true;
						}
						else {
							return false;
						}
					}
					return true;
				}
				else {
					return false;
				}
			}
			else {
				// Without a key-name restriction only the column restriction applies; with neither
				// restriction every row returned by sp_fkeys is kept.
				if(((string)this.GetRestriction(3)) != null) {
					if (String.Compare((string)values[3], ((string)this.GetRestriction(3)), true, CultureInfo.InvariantCulture) == 0) {
						return true;
					}
					else {
						return false;
					}
				}
				return true;
			}
		}
		
		/// <summary>
		/// Values are read by position from the sp_fkeys row: 4 to 6 give the catalog, schema and
		/// table of the foreign-key side, 7 the column, 8 its position within the key, 3 the
		/// referenced column and 11 the key name. Each target slot is found with Columns.IndexOf,
		/// so reordering DefineColumns is harmless, but a name missing there makes IndexOf return
		/// -1 and the assignment throw.
		/// </summary>
		protected override void FillRow(object[] values, object[] transformedValues, CommandHolder context) {
			// Catalog
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Catalog)] = values[4];
			// Schema
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Schema)] = values[5];
			// Table
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Table)] = values[6];
			// ForeignKey
			if (this.IsOptionSet(SybaseFlagOptions.Flag3)) {
				// The key name is copied only when IsOptionSet reports Flag3; otherwise ForeignKey
				// is DBNull, although FilterRow compares restriction 2 with values[11] either way.
				transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.ForeignKey)] = values[11];
			}
			else {
				transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.ForeignKey)] = System.DBNull.Value;
			}
			// Name
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Name)] = values[7];
			// Ordinal
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Ordinal)] = ValueConverter.ToNullableInt32(values[8]);
			// ReferencedTableColumn
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.ReferencedTableColumn)] = values[3];
		}
	}

	/* defines data binding schema for server/client side properties */
	internal class ForeignKeysCollection : MetaDataCommandBase {
		/// <summary>
		/// Same sp_fkeys call and argument order as ForeignKeyColumnsCollection, but this class
		/// reduces the per-column rows to one row per key.
		/// </summary>
		private const string FkeysQuery = "sp_fkeys null, null, null, {0}, {1}, null";
		private const string JdbcFkeysQuery = "sp_jdbc_fkeys null, null, null, {0}, {1}, null";

		/// <summary>
		/// Restrictions: owner, table (the foreign key's), key name, column.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder) {
			holder.Command = CreateCommand(String.Format(FkeysQuery, QuoteOrDefault(1, "null"), QuoteOrDefault(0, "null")));
		}
		/// <summary>
		/// Decides whether the key and primary-key names are read from values[11] and values[12]
		/// and whether restriction 2 filters by key name; it starts true and nothing in this class
		/// assigns it again.
		/// </summary>
		private bool useKeyNames = true;

		protected override void DefineColumns() {
			this._MetaDataTable.Columns.Add(MetaDataNames.Catalog, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Schema, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Table, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Name, typeof(string));

			this._MetaDataTable.Columns.Add(MetaDataNames.ReferencedTableCatalog, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.ReferencedTableSchema, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.ReferencedTableName, typeof(string));

			this._MetaDataTable.Columns.Add(MetaDataNames.PrimaryKeyName, typeof(string));

		}
		
		protected override bool FilterRow(object[] values, CommandHolder context) {
			
			// Only the row at position 1 of each key survives, so a two-column key whose rows
			// carry positions 1 and 2 appears once; ToInt322 converts values[8], the same value
			// the column collection stores as Ordinal.
			int position = ValueConverter.ToInt322(values[8]);
			if (position != 1) {
				return false;
			}
			
			// With key names in use, restriction 2 must equal values[11] ignoring case; owner and
			// table were already narrowed by the server call, and restriction 3 is not read here.
			if (this.useKeyNames && (((string)this.GetRestriction(2)) != null)) {
				if (String.Compare((string)values[11], ((string)this.GetRestriction(2)), true, CultureInfo.InvariantCulture) == 0) {
					return true;
				}
				else {
					return false;
				}
			}
			else {
				return true;
			}
		}
		
		/// <summary>
		/// Catalog, schema and table come from the foreign-key side at positions 4 to 6, while the
		/// referenced table's catalog, schema and name come from positions 0 to 2.
		/// </summary>
		protected override void FillRow(object[] values, object[] transformedValues, CommandHolder context) {
			// Catalog
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Catalog)] = values[4];
			// Schema
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Schema)] = values[5];
			// Table
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Table)] = values[6];
			// Name
			object value = null;
			// Name takes the key name from values[11] and, further down, PrimaryKeyName takes the
			// referenced key's name from values[12]; both become DBNull when useKeyNames is false,
			// and the local value is reused for the two columns.
			if (this.useKeyNames) {
				value = values[11];
			} else {
				value = System.DBNull.Value;
			}
			
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Name)] = value;
			// ReferencedTableCatalog
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.ReferencedTableCatalog)] = values[0];
			// ReferencedTableSchema
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.ReferencedTableSchema)] = values[1];
			// ReferencedTableName
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.ReferencedTableName)] = values[2];
			// PrimaryKeyName
			if (this.useKeyNames) {
				value = values[12];
			} else {
				value = System.DBNull.Value;
			}
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.PrimaryKeyName)] = value;
		}
	}

	/* defines data binding schema for server/client side properties */
	internal class ScalarFunctionsCollection : MetaDataCommandBase {
		/// <summary>
		/// Each of the three placeholders takes a complete and-condition or nothing, so absent
		/// restrictions leave the WHERE clause at the type test alone; the rows come back sorted by
		/// catalog, schema and name, with Type fixed to the literal USER.
		/// </summary>
		private const string ScalarFunctionsQuery = "SELECT db_name() as \"Catalog\" " + 
		                                  ",user_name(o.uid) as \"Schema\" " +   
		                                  ",o.name as \"Name\" " +   
		                                  ",'USER' as \"Type\" " + 
		                                  ",o.crdate as \"DateCreated\" " +
		                                  "FROM sysobjects o " + 
		                                  "WHERE o.type = 'F' " + 
		                                  "{0} {1} {2} " +
		                                  "ORDER BY \"Catalog\" ASC, \"Schema\" ASC, \"Name\" ASC ";

		/// <summary>
		/// Restrictions: owner, name; each one given adds its condition.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder) {
			// Each restriction is quoted with QuoteString and wrapped in its own condition: owner
			// dbo yields the user_name(o.uid) test against the quoted dbo, and with both
			// restrictions null the query returns every sysobjects row of that type.
			string owner = this.GetRestriction(0) == null ? "" : "and user_name(o.uid) = " + QuoteString((string)this.GetRestriction(0));
			string name = this.GetRestriction(1) == null ? "" : "and o.name = " + QuoteString((string)this.GetRestriction(1));
			// The third placeholder receives an empty string, so it adds no condition.
			holder.Command = CreateCommand(String.Format(ScalarFunctionsQuery, owner, name, ""));
		}

		protected override void DefineColumns() {
			this._MetaDataTable.Columns.Add(MetaDataNames.Catalog, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Schema, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Name, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Type, typeof(string));
			// DateCreated is added under a literal name, and FillRow looks it up by the same
			// literal, so the two must change together.
			this._MetaDataTable.Columns.Add("DateCreated", typeof(string));
		}
		
		protected override void FillRow(object[] values, object[] transformedValues, CommandHolder context) {
			// Catalog
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Catalog)] = values[0];
			// Schema
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Schema)] = values[1];
			// Name
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Name)] = values[2];
			// Type
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Type)] = values[3];
			// DateCreated
			transformedValues[this._MetaDataTable.Columns.IndexOf("DateCreated")] = values[4];
		}
	}

	/* defines data binding schema for server/client side properties */
	internal class TriggersCollection : MetaDataCommandBase {
		/// <summary>
		/// A trigger's sysobjects row is tied to its table through deltrig: the Table subquery
		/// finds the table's name by that id, and the WHERE clause matches deltrig against the id
		/// of the table named by owner {0} and name {1}; {2} holds an optional name condition
		/// placed before that test.
		/// </summary>
		private const string TriggersQuery = "SELECT db_name() as \"Catalog\" " + 
		                                  ",user_name(o.uid) as \"Schema\" " +   
		                                  ",(select o2.name FROM sysobjects o2 WHERE o.deltrig = o2.id) as \"Table\" " +   
		                                  ",o.name as \"Name\" " + 
		                                  ",o.crdate as \"DateCreated\" " +
		                                  "FROM sysobjects o " + 
		                                  "WHERE o.type = 'TR' " + 
		                                  "{2} " + "and o.deltrig = (select o3.id from sysobjects o3 where user_name(o3.uid) = {0} and o3.name = {1}) " +
		                                  "ORDER BY \"Catalog\" ASC, \"Schema\" ASC, \"Table\" ASC, \"Name\" ASC ";

		/// <summary>
		/// Restrictions: owner, table, name; the triggers of one table.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder) {
			// Only the trigger name is optional; owner and table have no null fallback and are
			// passed straight to QuoteString for the table subquery.
			string name = this.GetRestriction(2) == null ? "" : "and o.name = " + QuoteString((string)this.GetRestriction(2));
			holder.Command = CreateCommand(String.Format(TriggersQuery, QuoteString((string)this.GetRestriction(0)), QuoteString((string)this.GetRestriction(1)), name));
		}

		protected override void DefineColumns() {
			this._MetaDataTable.Columns.Add(MetaDataNames.Catalog, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Schema, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Table, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Name, typeof(string));
			this._MetaDataTable.Columns.Add("DateCreated", typeof(string));
		}
		
		protected override void FillRow(object[] values, object[] transformedValues, CommandHolder context) {
			// Catalog
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Catalog)] = values[0];
			// Schema
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Schema)] = values[1];
			// Table
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Table)] = values[2];
			// Name
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Name)] = values[3];
			// DateCreated
			transformedValues[this._MetaDataTable.Columns.IndexOf("DateCreated")] = values[4];
		}
	}

	/* defines data binding schema for server/client side properties */
	internal class IndexColumnsCollection : MetaDataCommandBase {
		/// <summary>
		/// ANSINULL is turned off for the sp_statistics call and turned on again after it in the
		/// same batch; {0} is the table, {1} the owner and {2} the index name.
		/// </summary>
		private const string StatisticsQuery = "set ANSINULL off execute sp_statistics {0}, {1}, NULL, {2} set ANSINULL on";

		/// <summary>
		/// Restrictions: owner, table, index (, column).
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder) {
			// Restriction 1, the table, goes first, then restriction 0, the owner, and restriction
			// 2, the index; restriction 3, the column, is applied by FilterRow, because
			// sp_statistics takes no column argument.
			holder.Command = CreateCommand(String.Format(StatisticsQuery, QuoteOrDefault(1, "NULL"), QuoteOrDefault(0, "NULL"), QuoteOrDefault(2, "NULL")));
		}

		protected override void DefineColumns() {
			this._MetaDataTable.Columns.Add(MetaDataNames.Catalog, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Schema, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Table, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Index, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Name, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Ordinal, typeof(int));
			this._MetaDataTable.Columns.Add("IsDescending", typeof(bool));
		}
		
		protected override bool FilterRow(object[] values, CommandHolder context) {
			// Rows whose index name in values[5] is DBNull are dropped, since they name no index
			// to report.
			if (values[5] == DBNull.Value) {
				return false;
			}
			// The column restriction is compared case-insensitively with the column name in
			// values[8]: restriction ID keeps a row whose values[8] is id.
			if (((string)this.GetRestriction(3)) != null) {
				if (String.Compare((string)values[8], ((string)this.GetRestriction(3)), true, CultureInfo.InvariantCulture) == 0) {
					return true;
				}
				return false;
			}
			return true;
		}
		
		protected override void FillRow(object[] values, object[] transformedValues, CommandHolder context) {
			// Catalog
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Catalog)] = values[0];
			// Schema
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Schema)] = values[1];
			// Table
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Table)] = values[2];
			// Index
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Index)] = values[5];
			// Column Name
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Name)] = values[8];
			// Ordinal
			transformedValues[this._MetaDataTable.Columns.IndexOf(CommonMetaDataColumnNames.Ordinal)] = ValueConverter.ToNullableInt32(values[7]);

			// The sort order in values[9] maps A to false and D to true, ignoring case; DBNull
			// stays DBNull and any other value is written through unchanged.
			object boolValue = values[9];
			if (boolValue != DBNull.Value) {
				String boolStr = boolValue as String;
				if (boolStr != null) {
					if ( StringComparer.InvariantCultureIgnoreCase.Equals(boolStr, "A") ) {
						boolValue = false;
					} else if ( StringComparer.InvariantCultureIgnoreCase.Equals(boolStr, "D") ) {
						boolValue = true;
					}
				}
			}
			transformedValues[this._MetaDataTable.Columns.IndexOf("IsDescending")] = boolValue;
		}
	}

	/* defines data binding schema for server/client side properties */
	internal class IndexesCollection : MetaDataCommandBase {
		/// <summary>
		/// Same call as IndexColumnsCollection, which returns one row per index column; this class
		/// keeps only the first row of each index.
		/// </summary>
		private const string StatisticsQuery = "set ANSINULL off execute sp_statistics {0}, {1}, NULL, {2} set ANSINULL on";

		/// <summary>
		/// Restrictions: owner, table, index (, column).
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder) {
			holder.Command = CreateCommand(String.Format(StatisticsQuery, QuoteOrDefault(1, "NULL"), QuoteOrDefault(0, "NULL"), QuoteOrDefault(2, "NULL")));
		}
		/// <summary>
		/// Name of the previously kept index, shared between FilterRow calls during one fill and
		/// compared without regard to case.
		/// </summary>
		private string lastIndexName = "";

		protected override void DefineColumns() {
			this._MetaDataTable.Columns.Add(MetaDataNames.Catalog, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Schema, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Table, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Name, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.IsUnique, typeof(bool));

			this._MetaDataTable.Columns.Add("Type", typeof(string));
			this._MetaDataTable.Columns.Add("Clustered", typeof(bool));
			this._MetaDataTable.Columns.Add("Cardinality", typeof(long));
			this._MetaDataTable.Columns.Add("Pages", typeof(int));
		}
		
		/// <summary>
		/// Rows with no index name are dropped, then a row whose name equals the previously kept
		/// name is dropped as a repeat. This relies on all rows of an index arriving next to each
		/// other: for ix_a, ix_a, ix_b only the first ix_a and the ix_b are kept, but ix_a, ix_b,
		/// ix_a would keep three rows.
		/// </summary>
		protected override bool FilterRow(object[] values, CommandHolder context) {
			if (values[5] == DBNull.Value) {
				return false;
			}
			if (String.Compare((string)values[5], this.lastIndexName, true, CultureInfo.InvariantCulture) == 0) {
				return false;
			}
			else {
				this.lastIndexName = (string)values[5];
				return true;
			}
		}
		
		protected override void FillRow(object[] values, object[] transformedValues, CommandHolder context) {
			// Catalog
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Catalog)] = values[0];
			// Schema
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Schema)] = values[1];
			// Table
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Table)] = values[2];

			// Index Name
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Name)] = values[5];
			// Unique
			object value = ValueConverter.ToNullableInt32(values[3]);
			// values[3] is inverted into IsUnique: 0 gives true and any other number false, while
			// DBNull stays DBNull.
			if (value != DBNull.Value) {
				if ((int)value == 0) {
					value = true;
				}
				else {
					value = false;
				}
			}
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.IsUnique)] = value;
			// Type
			value = ValueConverter.ToNullableInt32(values[6]);
			// values[6] drives both Type and Clustered: 2 gives HASH and Clustered false, 1 gives
			// OTHER and Clustered true, and any other number gives OTHER and false.
			if (value != DBNull.Value) {
				if ((int)value == 2) {
					value = "HASH";
				}
				else {
					value = "OTHER";
				}
			}
			transformedValues[this._MetaDataTable.Columns.IndexOf("Type")] = value;
			// Clustered
			value = ValueConverter.ToNullableInt32(values[6]);
			// values[6] is converted again rather than reused, because value now holds the Type
			// string.
			if (value != DBNull.Value) {
				if ((int)value == 1) {
					value = true;
				}
				else {
					value = false;
				}
			}
			transformedValues[this._MetaDataTable.Columns.IndexOf("Clustered")] = value;
			// Cardinality
			transformedValues[this._MetaDataTable.Columns.IndexOf("Cardinality")] = ValueConverter.ToNullableInt64(values[10]);
			// Pages
			transformedValues[this._MetaDataTable.Columns.IndexOf("Pages")] = ValueConverter.ToNullableInt32(values[11]);
		}
	}	

	/* defines data binding schema for server/client side properties */
	internal class ParametersCollection : MetaDataCommandBase {
		/// <summary>
		/// The procedure name fills {0}, the owner {1} and the parameter name {2}. The constants
		/// below give the positions FillRow reads from each sp_sproc_columns row, while FilterRow
		/// reads position 3, the parameter name, directly.
		/// </summary>
		private const string SprocColumnsQuery = "sp_sproc_columns {0}, {1}, NULL, {2}";
		
		private const int CatalogIndex = 0;
		private const int SchemaIndex = 1;
		private const int ProcedureNameIndex = 2;
		private const int ColumnNameIndex = 3;
		private const int OrdinalIndex = 14;
		private const int ColumnTypeIndex = 4;
		private const int TypeNameIndex = 6;
		private const int LengthIndex = 8;
		private const int PrecisionIndex = 7;
		private const int ScaleIndex = 9;

		protected override void DefineColumns() {
			this._MetaDataTable.Columns.Add(MetaDataNames.Catalog, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Schema, typeof(string));
			
			this._MetaDataTable.Columns.Add(MetaDataNames.Procedure, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Name, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Ordinal, typeof(int));
			this._MetaDataTable.Columns.Add(MetaDataNames.Direction, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.NativeDataType, typeof(string));
			
			this._MetaDataTable.Columns.Add(MetaDataNames.Length, typeof(int));
			this._MetaDataTable.Columns.Add(MetaDataNames.Precision, typeof(int));
			this._MetaDataTable.Columns.Add(MetaDataNames.Scale, typeof(int));
			this._MetaDataTable.Columns.Add(MetaDataNames.UserDataType, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.ProviderDataType, typeof(int));
			this._MetaDataTable.Columns.Add(MetaDataNames.ProviderDbType, typeof(int));
			this._MetaDataTable.Columns.Add(MetaDataNames.FrameworkDataType, typeof(string));
		}
		
		protected override bool FilterRow(object[] values, CommandHolder context) {
			// The row whose parameter name is RETURN_VALUE, compared without case, is left out, so
			// only declared parameters are listed.
			if (String.Compare((string)values[3], "RETURN_VALUE", true, CultureInfo.InvariantCulture) == 0) {
				return false;
			}		
			return true;
		}

		/// <summary>
		/// Restrictions: owner, procedure, parameter. A named procedure's text is read first, so
		/// that its parameters' directions can be taken from it.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder) {
			if (this.GetRestriction(1) != null) {
				this.ReadObjectDefinition((string)this.GetRestriction(1));
			}
			// Restriction 1, the procedure, goes first, followed by restriction 0, the owner, and
			// restriction 2, the parameter; ReadObjectDefinition has already run by this point, so
			// the text is available before any row is filled.
			holder.Command = CreateCommand(String.Format(SprocColumnsQuery, QuoteOrDefault(1, "NULL"), QuoteOrDefault(0, "NULL"), QuoteOrDefault(2, "NULL")));
		}

		/// <summary>
		/// The direction comes from the procedure's text where it was read, otherwise from the
		/// row's column type (2 in/out, 4 out).
		/// </summary>
		protected override void FillRow(object[] values, object[] transformedValues, CommandHolder context) {
			DataColumnCollection columns = this._MetaDataTable.Columns;
			string procedure = (string)values[ProcedureNameIndex];
			// The procedure name is cut at its first ';', so myproc;1 is stored as myproc, and a
			// name without ';' is used as it is.
			int group = procedure.IndexOf(';');
			transformedValues[columns.IndexOf(MetaDataNames.Catalog)] = values[CatalogIndex];
			transformedValues[columns.IndexOf(MetaDataNames.Schema)] = values[SchemaIndex];
			transformedValues[columns.IndexOf(MetaDataNames.Procedure)] = group < 0 ? procedure : procedure.Substring(0, group);
			transformedValues[columns.IndexOf(MetaDataNames.Name)] = values[ColumnNameIndex];
			transformedValues[columns.IndexOf(MetaDataNames.Ordinal)] = ValueConverter.ToNullableInt32(values[OrdinalIndex]);
			ParameterDirectionKind direction = this.GetParameterDirection((string)values[ColumnNameIndex]);
			// A direction other than Unknown, taken from the procedure's text, wins; only Unknown
			// falls back to the column type, where a type of 1, for example, gives Input, because
			// only 2 and 4 map to other directions.
			if (direction == ParameterDirectionKind.Unknown) {
				int kind = ValueConverter.ToInt322(values[ColumnTypeIndex]);
				direction = kind == 2 ? ParameterDirectionKind.InputOutput : kind == 4 ? ParameterDirectionKind.Output : ParameterDirectionKind.Input;
			}
			// The enum member's name, such as InputOutput, is stored as text.
			transformedValues[columns.IndexOf(MetaDataNames.Direction)] = direction.ToString();
			string typeName = (string)values[TypeNameIndex];
			// The native type name is parsed once, and the resulting SybaseDbType feeds three
			// columns: its own numeric value, the DbType of BindValue.FromSybaseType, and the full
			// name of the CLR type from ToClrType.
			SybaseDbType type = ParseDbType(typeName);
			transformedValues[columns.IndexOf(MetaDataNames.NativeDataType)] = typeName;
			transformedValues[columns.IndexOf(MetaDataNames.Length)] = ValueConverter.ToNullableInt32(values[LengthIndex]);
			transformedValues[columns.IndexOf(MetaDataNames.Precision)] = ValueConverter.ToNullableInt32(values[PrecisionIndex]);
			transformedValues[columns.IndexOf(MetaDataNames.Scale)] = ValueConverter.ToNullableInt32(values[ScaleIndex]);
			transformedValues[columns.IndexOf(MetaDataNames.ProviderDataType)] = (int)type;
			transformedValues[columns.IndexOf(MetaDataNames.ProviderDbType)] = (int)BindValue.FromSybaseType(type).DbType;
			transformedValues[columns.IndexOf(MetaDataNames.FrameworkDataType)] = ToClrType(type).FullName;
		}
	}
			
	/* defines data binding schema for server/client side properties */
	internal class ProceduresCollection : MetaDataCommandBase {
		/// <summary>
		/// The procedure name fills {0} and the owner {1}; the rows still pass through FilterRow,
		/// which compares them with the restrictions stored in the fields below.
		/// </summary>
		private const string StoredProceduresQuery = "sp_stored_procedures {0}, {1}, NULL";
		private bool filterByName = false;
		private bool filterBySchema = false;
		private string schemaName = null;
		private string procedureName = null;
		/// <summary>
		/// Last procedure name accepted by FilterRow, with its ';' suffix removed, used to drop
		/// further rows of the same numbered group.
		/// </summary>
		private string lastName = "";

		/// <summary>
		/// Restrictions: owner, name; the rows are then compared with them exactly.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder) {
			// The restrictions are copied into fields so FilterRow can read them for every row;
			// each flag is true exactly when its restriction is not null, so PrepareCommand must
			// run before any row is filtered.
			this.schemaName = (string)this.GetRestriction(0);
			this.procedureName = (string)this.GetRestriction(1);
			this.filterBySchema = this.schemaName != null;
			this.filterByName = this.procedureName != null;
			holder.Command = CreateCommand(String.Format(StoredProceduresQuery, QuoteOrDefault(1, "NULL"), QuoteOrDefault(0, "NULL")));
		}
	
		protected override void DefineColumns() {
			// create the columns in the client datatable
			this._MetaDataTable.Columns.Add(MetaDataNames.Catalog, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Schema, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Name, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Type, typeof(string));
		}
	
		protected override bool FilterRow(object[] values, CommandHolder context) {
			// The schema is tested first, ignoring case; rows rejected here or by the name test
			// never reach the repeat check, so lastName only tracks accepted rows.
			if (this.filterBySchema && String.Compare((string)values[1], this.schemaName, true, CultureInfo.InvariantCulture) != 0) {
				return false;
			}

			// filter if procedure name is user specified and not matching
			string myName = (string)values[2];
			// Everything from the first ';' is removed, so myproc;1 becomes myproc before the name
			// and repeat tests; each returned name is expected to contain ';', since Remove is
			// given the index that IndexOf finds.
			myName = myName.Remove(myName.IndexOf(';'));
			if (this.filterByName && String.Compare(myName, this.procedureName, true, CultureInfo.InvariantCulture) != 0) {
				return false;
			}

			// filter if consecutively equal
			if (String.Compare(myName, this.lastName, true, CultureInfo.InvariantCulture) == 0) {
				// A name equal to the previous accepted one, ignoring case, is a further member of
				// the same group: after myproc;1 the row myproc;2 is dropped, so each procedure is
				// listed once when its numbered rows arrive together.
				return false;
			}
			else {
				this.lastName = myName;
			}
		
			// reaching this point indicates that the procedure should be included
			return true;
		}
			
		// adds the properties in the order of the columns and converts
		// the values if needed
		protected override void FillRow(object[] values, object[] transformedValues, CommandHolder context) {
			// Catalog
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Catalog)] = values[0];
			// Schema
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Schema)] = values[1];
			// Name
			string myName = (string)values[2];
			// The same ';' cut as in FilterRow, so the Name column holds the name the filters
			// compared.
			int indexOfSemi = myName.IndexOf(';');
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Name)] = myName.Remove(indexOfSemi);
			// Type
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Type)] = "USER";
		}
	}

	/* defines data binding schema for server/client side properties */
	internal class TablesCollection : MetaDataCommandBase {
		/// <summary>
		/// {0} is the table name, {1} the owner and {2} the type list.
		/// </summary>
		private const string TablesQuery = "sp_tables {0}, {1}, NULL, {2}";
		private const string JdbcTablesQuery = "sp_jdbc_tables {0}, {1}, NULL, {2}";

		private bool filterByName = false;
		private bool filterBySchema = false;
		private string tableName = null;
		private string schemaName = null;

		/// <summary>
		/// Restrictions: owner, name, type; views are left out by FilterRow.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder) {
			// Owner and name are kept for FilterRow, as in ProceduresCollection; restriction 2,
			// the type, is not read by this class.
			this.schemaName = (string)this.GetRestriction(0);
			this.tableName = (string)this.GetRestriction(1);
			this.filterBySchema = this.schemaName != null;
			this.filterByName = this.tableName != null;
			// NULL is passed for the type list, so every type comes back and FilterRow then
			// removes the views.
			holder.Command = CreateCommand(String.Format(TablesQuery, QuoteOrDefault(1, "NULL"), QuoteOrDefault(0, "NULL"), "NULL"));
		}
	
		protected override void DefineColumns() {
			// create the columns in the client datatable
			this._MetaDataTable.Columns.Add(MetaDataNames.Catalog, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Schema, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Name, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Type, typeof(string));
		}
	
		protected override bool FilterRow(object[] values, CommandHolder context) {
			if (this.filterBySchema && String.Compare((string)values[1], schemaName, true, CultureInfo.InvariantCulture) != 0) {
				return false;
			}
			// apply filtering for table name
			if (this.filterByName && String.Compare((string)values[2], this.tableName, true, CultureInfo.InvariantCulture) != 0) {
				return false;
			}
			// exclude views from the result set
			if (String.Compare((string)values[3], "VIEW", true, CultureInfo.InvariantCulture) == 0) {
				return false;
			}
			
			return true;
		}
			
		// adds the properties in the order of the columns and converts
		// the values if needed
		protected override void FillRow(object[] values, object[] transformedValues, CommandHolder context) {
			// Catalog
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Catalog)] = values[0];
			// Schema
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Schema)] = values[1];
			// Name
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Name)] = values[2];
			// Type
			if(String.Compare((string)values[3], "TABLE", true, CultureInfo.InvariantCulture) == 0) {
				// TABLE becomes USER and SYSTEM TABLE becomes SYSTEM, ignoring case; for any other
				// type nothing is written to the Type slot.
				transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Type)] = "USER";
			}
			if (String.Compare((string)values[3], "SYSTEM TABLE", true, CultureInfo.InvariantCulture) == 0) {
				transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Type)] = "SYSTEM";
			}
		}
	}

	/* defines data binding schema for server/client side properties */
	internal class UniqueKeysCollection : MetaDataCommandBase {
		/// <summary>
		/// Same sp_statistics call as the index collections, plus a fifth argument 'Y' that limits
		/// the result to unique indexes.
		/// </summary>
		private const string UniqueStatisticsQuery = "set ANSINULL off execute sp_statistics {0}, {1}, NULL, {2}, 'Y' set ANSINULL on";

		/// <summary>
		/// Restrictions: owner, table, index. The table's primary key name is read first, so
		/// that its index can be marked.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder) {
			// Before the main query, sp_pkeys runs with bound parameters, so the table's primary
			// key name is known by the time FillRow marks each index.
			using (DbCommand keys = CreateCommand("sp_pkeys @table, @owner")) {
				// Restriction 1 is bound to @table and restriction 0 to @owner, in that order, and
				// a null restriction is sent as DBNull.
				foreach (int restriction in new int[] { 1, 0 }) {
					DbParameter parameter = keys.CreateParameter();
					parameter.ParameterName = restriction == 1 ? "@table" : "@owner";
					parameter.DbType = DbType.String;
					parameter.Value = this.GetRestriction(restriction) ?? DBNull.Value;
					keys.Parameters.Add(parameter);
				}
				using (DbDataReader reader = keys.ExecuteReader()) {
					// Only the first row is read; column 5 supplies the key name, with trailing
					// blanks trimmed, and when no row comes back or the value is null,
					// primaryKeyName stays null.
					if (reader.Read() && !reader.IsDBNull(5)) {
						this.primaryKeyName = reader.GetString(5).TrimEnd();
					}
				}
			}
			holder.Command = CreateCommand(String.Format(UniqueStatisticsQuery, QuoteOrDefault(1, "NULL"), QuoteOrDefault(0, "NULL"), QuoteOrDefault(2, "NULL")));
		}
		private string lastIndexName = "";
		/// <summary>
		/// Set by PrepareCommand and read by FillRow; null when sp_pkeys gave no name.
		/// </summary>
		private string primaryKeyName;

		protected override void DefineColumns() {
			this._MetaDataTable.Columns.Add(MetaDataNames.Catalog, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Schema, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Table, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Name, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.IsPrimary, typeof(bool));
		}
		
		/// <summary>
		/// Same repeat filter as IndexesCollection: one row per unique index, kept when its name
		/// differs from the previously kept one, ignoring case.
		/// </summary>
		protected override bool FilterRow(object[] values, CommandHolder context) {
			if (values[5] == DBNull.Value) {
				return false;
			}
			if (String.Compare((string)values[5], this.lastIndexName, true, CultureInfo.InvariantCulture) == 0) {
				return false;
			}
			else {
				this.lastIndexName = (string)values[5];
				return true;
			}
		}
		
		protected override void FillRow(object[] values, object[] transformedValues, CommandHolder context) {
			// Catalog
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Catalog)] = values[0];
			// Schema
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Schema)] = values[1];
			// Table
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Table)] = values[2];
			// Index Name
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Name)] = values[5];
			// IsPrimary?
			object value;
			// Case-insensitive match with the primary key name; when primaryKeyName is null,
			// String.Compare returns a nonzero value for any index name, so every index gets
			// false.
			if (String.Compare((string)values[5], this.primaryKeyName, true, CultureInfo.InvariantCulture) == 0) {
				value = true;
			}
			else {
				value = false;
			}
			transformedValues[this._MetaDataTable.Columns.IndexOf("IsPrimary")] = value;
		}
	}

	/* defines data binding schema for server/client side properties */
	internal class ViewsCollection : MetaDataCommandBase {
		/// <summary>
		/// The type list is fixed to the single quoted value 'VIEW' inside double quotes, so the
		/// server returns views only.
		/// </summary>
		private const string ViewsQuery = "sp_tables {0}, {1}, NULL, \"'VIEW'\"";
		private const string JdbcViewsQuery = "sp_jdbc_tables {0}, {1}, NULL, \"'VIEW'\"";

		private bool filterByName = false;
		private bool filterBySchema = false;
		private string schemaName = null;
		private string viewName = null;

		/// <summary>
		/// Restrictions: owner, name, type.
		/// </summary>
		protected override void PrepareCommand(CommandHolder holder) {
			// Owner and name are stored for FilterRow, which also reads restriction 2 directly on
			// every row.
			this.schemaName = (string)this.GetRestriction(0);
			this.viewName = (string)this.GetRestriction(1);
			this.filterBySchema = this.schemaName != null;
			this.filterByName = this.viewName != null;
			holder.Command = CreateCommand(String.Format(ViewsQuery, QuoteOrDefault(1, "NULL"), QuoteOrDefault(0, "NULL")));
		}
	
		protected override void DefineColumns() {
			// create the columns in the client datatable
			this._MetaDataTable.Columns.Add(MetaDataNames.Catalog, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Schema, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Name, typeof(string));
			this._MetaDataTable.Columns.Add(MetaDataNames.Type, typeof(string));
		}
	
		protected override bool FilterRow(object[] values, CommandHolder context) {
			if (this.filterBySchema && String.Compare((string)values[1], this.schemaName, true, CultureInfo.InvariantCulture) != 0) {
				return false;
			}
			// apply filtering for view name
			if (this.filterByName && String.Compare((string)values[2], this.viewName, true, CultureInfo.InvariantCulture) != 0) {
				return false;
			}
			// Restriction 2 equal to SYSTEM, ignoring case, rejects every row, so a request for
			// system views returns an empty table; a null or any other type restriction rejects
			// nothing, because String.Compare of null with SYSTEM is not 0.
			if (String.Compare(((string)this.GetRestriction(2)), "SYSTEM", true, CultureInfo.InvariantCulture) == 0) {
				return false;
			}
			
			return true;
		}
			
		// adds the properties in the order of the columns and converts
		// the values if needed
		protected override void FillRow(object[] values, object[] transformedValues, CommandHolder context) {
			// Catalog
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Catalog)] = values[0];
			// Schema
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Schema)] = values[1];
			// Name
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Name)] = values[2];
			// Type
			transformedValues[this._MetaDataTable.Columns.IndexOf(MetaDataNames.Type)] = "USER";
		}
	}

	/// <summary>
	/// The public names reuse the common collection names and select the general handlers in
	/// GetCustomSchema, while the internal VS. names select the collection classes in this file;
	/// GetCustomSchema compares with ==, so a requested name must match exactly, including case.
	/// </summary>
	public static class SybaseMetaDataCollectionNames {
		///schema collections metadata
		/// <summary> Represents the DbMetaDataCollectionNames.Columns collection.</summary>
		public readonly static string Columns = CommonMetaDataCollectionNames.Columns;
		/// <summary> Represents the DbMetaDataCollectionNames.ForeignKeys collection.</summary>
		public readonly static string ForeignKeys = CommonMetaDataCollectionNames.ForeignKeys;
		/// <summary> Represents the DbMetaDataCollectionNames.Indexes collection.</summary>
		public readonly static string Indexes = CommonMetaDataCollectionNames.Indexes;
		/// <summary> Represents the DbMetaDataCollectionNames.PrimaryKeys collection.</summary>
		public readonly static string PrimaryKeys = CommonMetaDataCollectionNames.PrimaryKeys;
		/// <summary> Represents the DbMetaDataCollectionNames.Procedures collection.</summary>
		public readonly static string Procedures = CommonMetaDataCollectionNames.Procedures;
		/// <summary> Represents the DbMetaDataCollectionNames.ProcedureParameters collection.</summary>
		public readonly static string ProcedureParameters = CommonMetaDataCollectionNames.ProcedureParameters;
		/// <summary> Represents the DbMetaDataCollectionNames.Schemata collection.</summary>
		public readonly static string Schemata = CommonMetaDataCollectionNames.Schemata;
		/// <summary> Represents the DbMetaDataCollectionNames.Tables collection.</summary>
		public readonly static string Tables = CommonMetaDataCollectionNames.Tables;
		/// <summary> Represents the DbMetaDataCollectionNames.TablePrivileges collection.</summary>
		public readonly static string TablePrivileges = CommonMetaDataCollectionNames.TablePrivileges;
		/// <summary> Represents the DbMetaDataCollectionNames.Views collection.</summary>
		public readonly static string Views = CommonMetaDataCollectionNames.Views;
		/// Define all the metadata collections here.
		/// <summary> Represents the MetaDataCollections.Columns collection.</summary>
		internal readonly static string VsColumns = "VS.Columns";
		/// <summary> Represents the MetaDataCollections.ForeignKeyColumns collection.</summary>
		internal readonly static string VsForeignKeyColumns = "VS.ForeignKeyColumns";
		/// <summary> Represents the MetaDataCollections.ForeignKeys collection.</summary>
		internal readonly static string VsForeignKeys = "VS.ForeignKeys";
		/// <summary> Represents the MetaDataCollections.IndexColumns collection.</summary>
		internal readonly static string VsIndexColumns = "VS.IndexColumns";
		/// <summary> Represents the MetaDataCollections.Indexes collection.</summary>
		internal readonly static string VsIndexes = "VS.Indexes";
		/// <summary> Represents the MetaDataCollections.Parameters collection.</summary>
		internal readonly static string VsParameters = "VS.Parameters";
		/// <summary> Represents the MetaDataCollections.Procedures collection.</summary>
		internal readonly static string VsProcedures = "VS.Procedures";
		/// <summary> Represents the MetaDataCollections.ScalarFunctions collection.</summary>
		internal readonly static string VsScalarFunctions = "VS.ScalarFunctions";
		/// <summary> Represents the MetaDataCollections.Tables collection.</summary>
		internal readonly static string VsTables = "VS.Tables";
		/// <summary> Represents the MetaDataCollections.Triggers collection.</summary>
		internal readonly static string VsTriggers = "VS.Triggers";
		/// <summary> Represents the MetaDataCollections.UniqueKeys collection.</summary>
		internal readonly static string VsUniqueKeys = "VS.UniqueKeys";
		/// <summary> Represents the MetaDataCollections.Views collection.</summary>
		internal readonly static string VsViews = "VS.Views";
	}

	internal class SybaseMetaDataProvider : SchemaReader {
		internal SybaseMetaDataProvider() : base("JalroNia.Sybase.SybaseMetaData.xml") {
		}
		
		/// <summary>
		/// Each pass of the loop picks a handler by collection name, fills it, and either keeps its
		/// table or, after certain failures, clears a flag and starts a new pass with a new
		/// handler; an unknown name throws before any command runs.
		/// </summary>
		protected override DataTable GetCustomSchema(string MetaDataCollectionName, string[] restrictions, DbConnection connection, PooledConnection wrapper) {
			MetaDataCommandBase handler;
			DataTable dataTable = null;
			bool done = false;
			// The loop ends only when Fill succeeds and sets done, or when an exception escapes.
			while (!done) {
				if (MetaDataCollectionName == SybaseMetaDataCollectionNames.Tables) {
					handler = new TablesByTypeMetaData();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.Columns) {
					handler = new ColumnsMetaData();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.ForeignKeys) {
					handler = new ForeignKeysMetaData();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.Indexes) {
					handler = new IndexInfoMetaData();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.PrimaryKeys) {
					handler = new PrimaryKeysMetaData();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.Procedures) {
					handler = new ProceduresMetaData();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.ProcedureParameters) {
					handler = new ProcedureColumnsMetaData();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.TablePrivileges) {
					handler = new TablePrivilegesMetaData();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.Views) {
					handler = new TablesMetaData();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.Schemata) {
					handler = new SchemaNamesMetaData();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.VsColumns) {
					handler = new ColumnsSchemaMetaData();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.VsForeignKeyColumns) {
					handler = new ForeignKeyColumnsCollection();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.VsForeignKeys) {
					handler = new ForeignKeysCollection();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.VsIndexColumns) {
					handler = new IndexColumnsCollection();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.VsIndexes) {
					handler = new IndexesCollection();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.VsParameters) {
					handler = new ParametersCollection();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.VsProcedures) {
					handler = new ProceduresCollection();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.VsScalarFunctions) {
					handler = new ScalarFunctionsCollection();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.VsTables) {
					handler = new TablesCollection();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.VsTriggers) {
					handler = new TriggersCollection();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.VsUniqueKeys) {
					handler = new UniqueKeysCollection();
				} else if (MetaDataCollectionName == SybaseMetaDataCollectionNames.VsViews) {
					handler = new ViewsCollection();
				} else {
					throw ExceptionFactory.CreateUndefinedCollection(MetaDataCollectionName);
				}
				// The outer finally disposes the handler after every attempt, whether that attempt
				// succeeded, is retried or throws.
				try {
					try {
						handler.Fill(MetaDataCollectionName, restrictions, connection, wrapper);
						dataTable = handler.Result;
						done = true;
					} catch (System.Exception e) {
						// A handler whose compatibilityLevel is Flag0 has no flag to clear, so its
						// error is rethrown unchanged.
						if (handler.compatibilityLevel == SybaseFlagOptions.Flag0) {
							throw;
						}
						// When the server rejects the request, the handler's flag is
						// cleared on the connection, the error is reported as an info
						// message and the operation is tried again.
						SybaseException se = e as SybaseException;
						// A retry is chosen for any exception that is not a SybaseException and
						// for SybaseException numbers 10330 and 2812; every other Sybase error
						// number is rethrown.
						if ((se == null) || 				    		    
							    (se.Number == 10330) ||
							    (se.Number == 2812)
							) {
							TdsConnection sWrapper = (TdsConnection)wrapper;
							// The handler's flag bits are cleared with AND NOT, so options 0b0110
							// with level 0b0100 give 0b0010 and every other flag stays set; the
							// cast requires wrapper to be a TdsConnection.
							sWrapper.CompatibilityOptions = (SybaseFlagOptions) (((uint) sWrapper.CompatibilityOptions) & ~((uint) handler.compatibilityLevel));
							SybaseInfoMessageEventArgs ex = new SybaseInfoMessageEventArgs(e.Message);
							((TdsConnection)wrapper).FireInfoMessage(ex);
						} else {
							throw;
						}
					}
				} finally {
					handler.Dispose();
				}
			}
			return dataTable;
		}
	}
}
