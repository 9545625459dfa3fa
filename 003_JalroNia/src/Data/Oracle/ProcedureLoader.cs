/*
 * Lists standalone Oracle procedures from ALL_OBJECTS with schema, name, a SYSTEM or USER
 * category, and creation and last-DDL times. Results are filtered by schema, name and category and
 * sorted by schema and name. AddTableColumns declares the five columns in select order, and
 * Prepare fills the three filters into the SQL on the command from CreateBinding.
 */
using System;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	internal sealed class ProcedureLoader : OracleSchemaCollectionBase
	{
		/// <summary>
		/// Only rows with OBJECT_TYPE 'PROCEDURE' are read, so procedures inside packages are left
		/// out. Any owner not in the DECODE list falls to the default 'USER'. The outer
		/// PROCEDURE_TYPE filter compares against that derived value, which is why it sits outside
		/// the derived table.
		/// </summary>
		private const string Query = "SELECT * FROM (" +
			                            " SELECT " +
			                            " OWNER PROCEDURE_SCHEMA, " +
			                            " OBJECT_NAME PROCEDURE_NAME, " +
			                            " DECODE(OWNER, 'SYS', 'SYSTEM', 'SYSTEM', 'SYSTEM', 'SYSMAN', 'SYSTEM','CTXSYS', 'SYSTEM','MDSYS', 'SYSTEM','OLAPSYS', 'SYSTEM', 'ORDSYS', 'SYSTEM','OUTLN', 'SYSTEM', 'WKSYS', 'SYSTEM','WMSYS', 'SYSTEM','XDB', 'SYSTEM','ORDPLUGINS', 'SYSTEM', 'DBSNMP', 'SYSTEM', 'EXFSYS', 'SYSTEM', 'TSMSYS', 'SYSTEM', 'FLOWS_020100', 'SYSTEM', 'DMSYS', 'SYSTEM', 'USER') PROCEDURE_TYPE, " +
			                            " CREATED DATE_CREATED, " +
			                            " LAST_DDL_TIME DATE_MODIFIED " +
			                            "FROM " +
			                            " ALL_OBJECTS " +
			                            "WHERE " +
			                            " OBJECT_TYPE = 'PROCEDURE')" +
			                            " PROCEDURES " +
			                            "WHERE " +
			                            " PROCEDURE_SCHEMA = {0} AND " +
			                            " PROCEDURE_NAME = {1} AND " +
			                            " PROCEDURE_TYPE = {2} " +
			                            "ORDER BY PROCEDURE_SCHEMA, PROCEDURE_NAME";

		protected override void AddTableColumns()
		{
			Table.Columns.Add(MetadataColumns.Schema, typeof(string));
			Table.Columns.Add(MetadataColumns.Name, typeof(string));
			Table.Columns.Add(MetadataColumns.Type, typeof(string));
			Table.Columns.Add("Created", typeof(DateTime));
			Table.Columns.Add("Modified", typeof(DateTime));
		}

		internal override void Prepare()
		{
			string schema = QuoteOrDefault(0, ColumnNames.ProcedureSchema);
			string tablename = QuoteOrDefault(1, ColumnNames.ProcedureName);
			// The category filter uses the literal key "PROCEDURE_TYPE". Its text becomes the
			// right side of PROCEDURE_TYPE = {2}.
			string procedureType = QuoteOrDefault(2, "PROCEDURE_TYPE");

			CommandFactory command = CreateBinding();
			command.GetCommand().CommandText = 
				string.Format(Query, schema, tablename, procedureType);
		}
	}
}
