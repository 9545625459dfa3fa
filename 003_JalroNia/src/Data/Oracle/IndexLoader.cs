/*
 * Lists Oracle indexes from ALL_INDEXES with the owning table, the index's own schema and a
 * uniqueness flag, filtered and sorted by table schema, table and index name. Prepare fills the
 * three filters, and AddTableColumns declares five columns in select order.
 */
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	internal sealed class IndexLoader : OracleSchemaCollectionBase
	{
		/// <summary>
		/// TABLE_OWNER and OWNER can differ because an index may belong to a different schema than
		/// its table, so both are kept. UNIQUENESS 'UNIQUE' gives 1 and any other value, such as
		/// 'NONUNIQUE', gives 0.
		/// </summary>
		private const string Query = "SELECT * FROM (" +
			                            " SELECT " +
			                            " TABLE_OWNER TABLE_SCHEMA, " +
			                            " TABLE_NAME, " +
			                            " INDEX_NAME, " +
			                            " OWNER INDEX_SCHEMA, " +
			                            " DECODE(UNIQUENESS, 'UNIQUE', 1, 0) IS_UNIQUE " +
			                            "FROM " +
			                            " ALL_INDEXES)" +
			                            " INDEXES " +
			                            "WHERE " +
			                            " TABLE_SCHEMA = {0} AND " +
			                            " TABLE_NAME = {1} AND " +
			                            " INDEX_NAME = {2} " +
			                            "ORDER BY TABLE_SCHEMA, TABLE_NAME, INDEX_NAME";

		protected override void AddTableColumns()
		{
			Table.Columns.Add(MetadataColumns.Schema, typeof(string));
			Table.Columns.Add(MetadataColumns.Table, typeof(string));
			Table.Columns.Add(MetadataColumns.Name, typeof(string));
			Table.Columns.Add("IndexSchema", typeof(string));
			Table.Columns.Add("IsUnique", typeof(bool));
		}

		internal override void Prepare()
		{
			string schema = QuoteOrDefault(0, ColumnNames.Schema);
			string tablename = QuoteOrDefault(1, ColumnNames.TableName);
			// Each string goes straight into the WHERE clause through string.Format.
			string indexname = QuoteOrDefault(2, ColumnNames.IndexName);

			CommandFactory command = CreateBinding();
			command.GetCommand().CommandText =
				string.Format(Query, schema, tablename, indexname);
		}
	}
}
