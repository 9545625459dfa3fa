/*
 * Lists Oracle views with a SYSTEM or USER category, check-option and updatable flags, and
 * creation and last-DDL times. Query joins ALL_VIEWS to its ALL_OBJECTS entry for timestamps and
 * outer-joins ALL_CONSTRAINTS on the view's owner and name for the flags. The outer query filters
 * by schema, view name and category. AddTableColumns declares seven columns in select order, and
 * Prepare fills the three filters into the SQL on the command.
 */
using System;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	internal sealed class SystemViewLoader : OracleSchemaCollectionBase
	{
		/// <summary>
		/// Constraint type 'V' (WITH CHECK OPTION) gives CHECK_OPTION 1, and 'O' (WITH READ ONLY)
		/// gives IS_UPDATABLE 0. A view with no constraint keeps its row through the (+) join with
		/// a null type, so it reads CHECK_OPTION 0 and IS_UPDATABLE 1. A view with several
		/// constraints yields one row per constraint. OBJECT_TYPE 'VIEW' keeps the ALL_OBJECTS join
		/// on the view itself rather than a same-named object of another type.
		/// </summary>
		private const string Query = "SELECT * FROM (" +
			                            " SELECT " +
			                            " VIW.OWNER TABLE_SCHEMA, " +
			                            " VIW.VIEW_NAME TABLE_NAME, " +
			                            " DECODE(VIW.OWNER, 'SYS', 'SYSTEM', 'SYSTEM', 'SYSTEM', 'SYSMAN', 'SYSTEM','CTXSYS', 'SYSTEM','MDSYS', 'SYSTEM','OLAPSYS', 'SYSTEM', 'ORDSYS', 'SYSTEM','OUTLN', 'SYSTEM', 'WKSYS', 'SYSTEM','WMSYS', 'SYSTEM','XDB', 'SYSTEM','ORDPLUGINS', 'SYSTEM', 'DBSNMP', 'SYSTEM', 'EXFSYS', 'SYSTEM', 'TSMSYS', 'SYSTEM', 'FLOWS_020100', 'SYSTEM', 'DMSYS', 'SYSTEM', 'USER') TABLE_TYPE, " +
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
			                            " TABLE_NAME = {1} AND " +
			                            " TABLE_TYPE = {2} " +
			                            "ORDER BY TABLE_SCHEMA, TABLE_NAME" ;
		protected override void AddTableColumns()
		{
			Table.Columns.Add(MetadataColumns.Schema, typeof(string));
			Table.Columns.Add(MetadataColumns.Name, typeof(string));
			Table.Columns.Add(MetadataColumns.Type, typeof(string));
			Table.Columns.Add("CheckOption", typeof(bool));
			// Receives IS_UPDATABLE, which is 1 unless the matched constraint is 'O'.
			Table.Columns.Add(MetadataColumns.IsUpdatable, typeof(bool));
			Table.Columns.Add("Created", typeof(DateTime));
			Table.Columns.Add("Modified", typeof(DateTime));
		}

		internal override void Prepare()
		{
			string schema = QuoteOrDefault(0, ColumnNames.Schema);
			string tablename = QuoteOrDefault(1, ColumnNames.TableName);
			// The table-type filter is matched against the derived SYSTEM or USER value, not
			// against any dictionary column.
			string tableType = QuoteOrDefault(2, ColumnNames.TableType);
	    
			CommandFactory command = CreateBinding();
			command.GetCommand().CommandText =
				string.Format(Query, schema, tablename, tableType);
		}
	}
}
