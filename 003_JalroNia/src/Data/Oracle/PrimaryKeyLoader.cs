/*
 * Lists unique indexes of Oracle tables and flags the one that backs the primary key. Query
 * outer-joins ALL_INDEXES to ALL_CONSTRAINTS on owner, table, and a constraint name equal to the
 * index name. The outer query filters by schema, table and index name. Prepare fills those
 * filters, and AddTableColumns declares four columns in select order.
 */
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	internal sealed class PrimaryKeyLoader : OracleSchemaCollectionBase
	{
		/// <summary>
		/// The (+) marks ALL_CONSTRAINTS as the optional side. A unique index with no same-named
		/// constraint still appears, with a null CONSTRAINT_TYPE and IS_PRIMARY 0; only a matched
		/// 'P' constraint gives 1. Non-unique indexes never appear, and a primary key whose index
		/// name differs from the constraint name reads 0.
		/// </summary>
		private const string Query = "SELECT * FROM (" +
			                            " SELECT " +
			                            " IDX.TABLE_OWNER TABLE_SCHEMA, " +
			                            " IDX.TABLE_NAME, " +
			                            " IDX.INDEX_NAME, " +
			                            " DECODE(CON.CONSTRAINT_TYPE, 'P', 1, 0) IS_PRIMARY " +
			                            "FROM " +
			                            " ALL_INDEXES IDX, " +
			                            " ALL_CONSTRAINTS CON " +
			                            "WHERE " +
			                            " IDX.TABLE_OWNER = CON.OWNER(+) AND " +
			                            " IDX.TABLE_NAME = CON.TABLE_NAME(+) AND " +
			                            " IDX.INDEX_NAME = CON.CONSTRAINT_NAME(+) AND " +
			                            " IDX.UNIQUENESS = 'UNIQUE')" +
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
			// Receives the 0 or 1 from IS_PRIMARY.
			Table.Columns.Add("IsPrimary", typeof(bool));
		}

		internal override void Prepare()
		{
			string schema = QuoteOrDefault(0, ColumnNames.Schema);
			string tablename = QuoteOrDefault(1, ColumnNames.TableName);
			string indexname = QuoteOrDefault(2, ColumnNames.IndexName);

			CommandFactory command = CreateBinding();
			command.GetCommand().CommandText =
				string.Format(Query, schema, tablename, indexname);
		}
	}
}
