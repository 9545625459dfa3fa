/*
 * Lists the columns of Oracle indexes from ALL_IND_COLUMNS, one row per indexed column with its
 * position and sort direction. The outer query filters by table schema, table, index and column.
 * AddTableColumns declares six columns matching the six select items, and Prepare fills the four
 * filters into the SQL and sets it on the command from CreateBinding.
 */
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	internal sealed class IndexColumnLoader : OracleSchemaCollectionBase
	{
		/// <summary>
		/// DESCEND value 'DESC' becomes IsDescending 1; any other value becomes 0. Rows are ordered
		/// by column position within each index.
		/// </summary>
		private const string Query = "SELECT * FROM (" +
			                            " SELECT " +
			                            " TABLE_OWNER TABLE_SCHEMA, " +
			                            " TABLE_NAME, " +
			                            " INDEX_NAME, " +
		                              " COLUMN_NAME, " +
			                            " COLUMN_POSITION ORDINAL_POSITION, " +
			                            " DECODE(DESCEND, 'DESC', 1, 0) IS_DESCENDING " +
			                            "FROM " +
			                            " ALL_IND_COLUMNS)" +
			                            " INDEXES " +
			                            "WHERE " +
			                            " TABLE_SCHEMA = {0} AND " +
			                            " TABLE_NAME = {1} AND " +
			                            " INDEX_NAME = {2} AND " +
			                            " COLUMN_NAME = {3} " +
			                            "ORDER BY TABLE_SCHEMA, TABLE_NAME, " +
			                            "INDEX_NAME, " +
		                              "ORDINAL_POSITION";

		/// <summary>
		/// TABLE_OWNER is reported as the schema, so the index's own owner does not appear. The
		/// last column takes the 0 or 1 from IS_DESCENDING.
		/// </summary>
		protected override void AddTableColumns()
		{
			Table.Columns.Add(MetadataColumns.Schema, typeof(string));
			Table.Columns.Add(MetadataColumns.Table, typeof(string));
			Table.Columns.Add(MetadataColumns.IndexName, typeof(string));
			Table.Columns.Add(MetadataColumns.Name, typeof(string));
			Table.Columns.Add(MetadataColumns.OrdinalPosition, typeof(int));
			Table.Columns.Add("IsDescending", typeof(bool));
		}

		internal override void Prepare()
		{
			string schema = QuoteOrDefault(0, ColumnNames.Schema);
			string tablename = QuoteOrDefault(1, ColumnNames.TableName);
			string indexname = QuoteOrDefault(2, ColumnNames.IndexName);
			// Index 3 feeds {3}. All four strings are inserted into the WHERE clause verbatim by
			// string.Format.
			string columnname = QuoteOrDefault(3, ColumnNames.Column);

			CommandFactory command = CreateBinding();
			command.GetCommand().CommandText =
				string.Format(Query, schema, tablename, indexname, columnname);
		}
	}
}
