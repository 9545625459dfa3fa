/*
 * Lists Oracle views with check-option and updatable flags, timestamps and, when the connection's
 * ShowViewDefinitions option is set, the view's SQL text. The same option decides both whether
 * AddTableColumns adds a ViewDefinition column and whether Prepare puts VIW.TEXT into the select
 * list. The declared and selected columns therefore line up only while that option reads the same
 * in both calls.
 */
using System;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	internal sealed class ViewDetailsLoader : OracleSchemaCollectionBase
	{
		/// <summary>
		/// {2} is part of the select list rather than a filter, and the outer WHERE has only schema
		/// and view name. No SYSTEM or USER category is computed in this query.
		/// </summary>
		private const string Query = "SELECT * FROM (" +
			                            " SELECT " +
			                            " VIW.OWNER TABLE_SCHEMA, " +
			                            " VIW.VIEW_NAME TABLE_NAME, " +
		                              " {2} " +
			                            " DECODE(CON.CONSTRAINT_TYPE, 'V', 1, 0) CHECK_OPTION, " +
			                            " DECODE(CON.CONSTRAINT_TYPE, 'O', 0, 1) IS_UPDATABLE, " +
			                            " OBJ.CREATED DATE_CREATED, " +
			                            " OBJ.LAST_DDL_TIME DATE_MODIFIED " +
			                            "FROM " +
			                            " ALL_OBJECTS OBJ, " +
			                            " ALL_VIEWS VIW, " +
			                            " ALL_CONSTRAINTS CON " +
			                            "WHERE " +
			                            " VIW.OWNER = CON.OWNER(+) AND " +
			                            " VIW.OWNER = OBJ.OWNER AND " +
			                            " VIW.VIEW_NAME = CON.TABLE_NAME(+) AND " +
			                            " VIW.VIEW_NAME = OBJ.OBJECT_NAME AND " +
			                            " OBJ.OBJECT_TYPE = 'VIEW')" +
			                            " VIEWS " +
			                            "WHERE " +
			                            " TABLE_SCHEMA = {0} AND " +
			                            " TABLE_NAME = {1} " +
			                            "ORDER BY TABLE_SCHEMA, TABLE_NAME";
		/// <summary>
		/// The trailing comma is needed because this text goes before CHECK_OPTION. The empty
		/// alternative keeps the select list valid without it.
		/// </summary>
		private const string ViewDefinitionColumn = "VIW.TEXT VIEW_DEFINITION,";
		protected override void AddTableColumns()
		{
			Table.Columns.Add(ColumnNames.Schema, typeof(string));
			Table.Columns.Add(ColumnNames.TableName, typeof(string));
			// Must match the check in Prepare; otherwise the declared and selected columns differ
			// by one.
			if (GetConnection().GetSchemaOptions().IsSet(CommonSchemaOptions.ShowViewDefinitions))
				Table.Columns.Add(ColumnNames.ViewDefinition, typeof(string));
			Table.Columns.Add(ColumnNames.CheckOption, typeof(bool));
			Table.Columns.Add(ColumnNames.IsUpdatable, typeof(bool));
			Table.Columns.Add(ColumnNames.DateCreated, typeof(DateTime));
			Table.Columns.Add(ColumnNames.DateModified, typeof(DateTime));
		}

		internal override void Prepare()
		{
			string schema = QuoteOrDefault(0, ColumnNames.Schema);
			string tablename = QuoteOrDefault(1, ColumnNames.TableName);

			CommandFactory command = CreateBinding();
			// With the option set, the SQL selects TABLE_SCHEMA, TABLE_NAME, VIEW_DEFINITION,
			// CHECK_OPTION and the rest. Without it, VIEW_DEFINITION is absent and {2} becomes
			// empty.
			string extra = GetConnection().GetSchemaOptions().IsSet(CommonSchemaOptions.ShowViewDefinitions) ? ViewDefinitionColumn : "";
			command.GetCommand().CommandText =
				string.Format(Query, schema, tablename, extra);
		}
	}
}
