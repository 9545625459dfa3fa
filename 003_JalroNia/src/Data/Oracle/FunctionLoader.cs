/*
 * Lists standalone Oracle functions from ALL_OBJECTS with their schema, name, a SYSTEM or USER
 * category, and creation and last-DDL times. The outer query filters on the aliased columns and
 * sorts by schema and name. AddTableColumns declares the five result columns in select order, and
 * Prepare fills the three filters before setting the SQL on the command.
 */
using System;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	internal sealed class FunctionLoader : OracleSchemaCollectionBase
	{
		/// <summary>
		/// DECODE maps each listed owner to 'SYSTEM' and any other owner to the default 'USER', so
		/// owner MDSYS gives SYSTEM and owner APP gives USER. Functions declared inside packages
		/// are not ALL_OBJECTS rows of type FUNCTION, so they do not appear here.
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
			                            " OBJECT_TYPE = 'FUNCTION')" +
			                            " FUNCTIONS " +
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
			// The type filter is keyed by the literal "PROCEDURE_TYPE" rather than a ColumnNames
			// constant. Its text becomes the right side of PROCEDURE_TYPE = {2}, which is compared
			// against the derived SYSTEM or USER value.
			string procedureType = QuoteOrDefault(2, "PROCEDURE_TYPE");

			CommandFactory command = CreateBinding();
			command.GetCommand().CommandText =
				string.Format(Query, schema, tablename, procedureType);
		}
	}
}
