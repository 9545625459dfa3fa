/*
 * Lists foreign keys for Oracle, one row per referential constraint, with the schema, table and
 * name of the primary or unique constraint it points to. Query joins ALL_CONSTRAINTS to itself,
 * matching the referencing constraint's R_CONSTRAINT_NAME and R_OWNER to the referenced
 * constraint. The outer query filters by schema, table and key name, and Prepare fills those three
 * filters and sets the SQL on the command from CreateBinding.
 */
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	internal sealed class ForeignKeyLoader : OracleSchemaCollectionBase
	{
		/// <summary>
		/// The match uses owner as well as name because Oracle constraint names are only unique
		/// within a schema. Without R_OWNER, a key could pair with a same-named constraint in
		/// another schema.
		/// </summary>
		private const string Query = "SELECT * FROM (" +
			                            " SELECT " +
			                            " FK.OWNER FK_TABLE_SCHEMA, " +
			                            " FK.TABLE_NAME FK_TABLE_NAME, " +
			                            " FK.CONSTRAINT_NAME FK_NAME, " +
			                            " PK.OWNER PK_TABLE_SCHEMA, " +
			                            " PK.TABLE_NAME PK_TABLE_NAME, " +
			                            " PK.CONSTRAINT_NAME PK_NAME " +
			                            "FROM " +
			                            " ALL_CONSTRAINTS PK, " +
			                            " ALL_CONSTRAINTS FK " +
			                            "WHERE " +
			                            " PK.CONSTRAINT_TYPE IN ('P', 'U')" +
			                            " AND FK.CONSTRAINT_TYPE = 'R'" +
			                            " AND PK.CONSTRAINT_NAME = FK.R_CONSTRAINT_NAME" +
			                            " AND PK.OWNER = FK.R_OWNER)" +
			                            " FOREIGN_KEYS " +
			                            "WHERE " +
			                            " FK_TABLE_SCHEMA = {0} AND " +
			                            " FK_TABLE_NAME = {1} AND " +
			                            " FK_NAME = {2} " +
			                            "ORDER BY FK_TABLE_SCHEMA, FK_TABLE_NAME, FK_NAME";

		/// <summary>
		/// Six columns in select order. The last uses a literal name rather than a MetadataColumns
		/// constant and sits in the position of PK_NAME.
		/// </summary>
		protected override void AddTableColumns()
		{
			Table.Columns.Add(MetadataColumns.Schema, typeof(string));
			Table.Columns.Add(MetadataColumns.Table, typeof(string));
			Table.Columns.Add(MetadataColumns.Name, typeof(string));
			Table.Columns.Add(MetadataColumns.ReferencedSchema, typeof(string));
			Table.Columns.Add(MetadataColumns.ReferencedTable, typeof(string));
			Table.Columns.Add("PrimaryKeyName", typeof(string));
		}

		internal override void Prepare()
		{
			string schema = QuoteOrDefault(0, ColumnNames.ForeignKeyTableSchema);
			string tablename = QuoteOrDefault(1, ColumnNames.ForeignKeyTableName);
			string foreignKeyName = QuoteOrDefault(2, ColumnNames.ForeignKeyName);

			CommandFactory command = CreateBinding();
			command.GetCommand().CommandText =
				string.Format(Query, schema, tablename, foreignKeyName);
		}
	}
}
