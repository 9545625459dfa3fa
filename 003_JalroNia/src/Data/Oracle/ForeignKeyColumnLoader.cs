/*
 * Lists foreign key columns for Oracle, one row per column of a referential constraint, paired
 * with the matching column of the primary or unique key it references. Query joins two
 * ALL_CONS_COLUMNS and two ALL_CONSTRAINTS aliases inside a derived table. The outer query filters
 * by schema, table, key name and column, and sorts so each key's columns come in position order.
 * AddTableColumns declares six result columns in select order, and Prepare fills the four filters
 * into the SQL and sets it as the command text.
 */
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	internal sealed class ForeignKeyColumnLoader : OracleSchemaCollectionBase
	{
		/// <summary>
		/// Foreign and referenced columns are paired by POSITION, so a composite key yields one row
		/// per column pair. FKCOLS and FKCON are joined on both constraint name and owner. The
		/// referenced side is joined on both name and owner.
		/// </summary>
		private const string Query = "SELECT * FROM (" +
			                            " SELECT " +
			                            " FKCOLS.OWNER FK_TABLE_SCHEMA, " +
			                            " FKCOLS.TABLE_NAME FK_TABLE_NAME, " +
			                            " FKCOLS.CONSTRAINT_NAME FK_NAME, " +
			                            " FKCOLS.COLUMN_NAME FK_COLUMN_NAME," +
			                            " FKCOLS.POSITION ORDINAL, " +
			                            " PKCOLS.COLUMN_NAME PK_COLUMN_NAME " +
			                            "FROM " +
			                            " ALL_CONS_COLUMNS FKCOLS," +
			                            " ALL_CONSTRAINTS FKCON," +
			                            " ALL_CONS_COLUMNS PKCOLS," +
			                            " ALL_CONSTRAINTS PKCON" +
			                            " WHERE " +
			                            " FKCOLS.CONSTRAINT_NAME = FKCON.CONSTRAINT_NAME" +
			                            " AND FKCOLS.OWNER = FKCON.OWNER" +
			                            " AND FKCON.CONSTRAINT_TYPE = 'R'" +
			                            " AND PKCON.CONSTRAINT_TYPE IN ('P', 'U')" +
			                            " AND PKCON.CONSTRAINT_NAME = FKCON.R_CONSTRAINT_NAME" +
			                            " AND PKCON.OWNER = FKCON.R_OWNER" +
			                            " AND PKCOLS.CONSTRAINT_NAME = PKCON.CONSTRAINT_NAME" +
			                            " AND FKCOLS.POSITION = PKCOLS.POSITION" +
			                            " AND PKCOLS.OWNER = PKCON.OWNER)" +
			                            " FOREIGN_KEY_COLUMNS " +
			                            "WHERE " +
			                            " FK_TABLE_SCHEMA = {0} AND " +
			                            " FK_TABLE_NAME = {1} AND " +
			                            " FK_NAME = {2} AND " +
			                            " FK_COLUMN_NAME = {3} " +
			                            "ORDER BY FK_TABLE_SCHEMA, " +
			                            "FK_TABLE_NAME, " +
			                            "FK_NAME, " +
			                            "ORDINAL";

		/// <summary>
		/// Keep this order in step with the select list: FK_TABLE_SCHEMA, FK_TABLE_NAME, FK_NAME,
		/// FK_COLUMN_NAME, ORDINAL, PK_COLUMN_NAME.
		/// </summary>
		protected override void AddTableColumns()
		{
			Table.Columns.Add(MetadataColumns.Schema, typeof(string));
			Table.Columns.Add(MetadataColumns.Table, typeof(string));
			Table.Columns.Add(MetadataColumns.ForeignKeyName, typeof(string));
			Table.Columns.Add(MetadataColumns.Name, typeof(string));
			Table.Columns.Add(MetadataColumns.OrdinalPosition, typeof(int));
			// Holds the referenced key's column name. The referenced schema and table are not
			// selected by Query, so they have no column here.
			Table.Columns.Add(MetadataColumns.ReferencedColumn, typeof(string));
		}

		/// <summary>
		/// Four placeholders and four filters: indexes 0 to 3 map to {0} to {3} in Query. The
		/// quoted text lands in the WHERE clause unchanged, so each value must be valid SQL on the
		/// right of '='.
		/// </summary>
		internal override void Prepare()
		{
			string schema = QuoteOrDefault(0, ColumnNames.ForeignKeyTableSchema);
			string tablename = QuoteOrDefault(1, ColumnNames.ForeignKeyTableName);
			string foreignKeyName = QuoteOrDefault(2, ColumnNames.ForeignKeyName);
			string columnName = QuoteOrDefault(3, ColumnNames.ForeignKeyColumn);

			CommandFactory command = CreateBinding();
			// The command comes from CreateBinding and only its CommandText is set here.
			command.GetCommand().CommandText =
				string.Format(Query, schema, tablename, foreignKeyName, columnName);
		}
	}
}
