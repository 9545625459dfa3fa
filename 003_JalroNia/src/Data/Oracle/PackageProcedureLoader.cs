/*
 * Lists procedures declared inside Oracle packages, one row per non-overloaded packaged subprogram
 * without a return value, named as PACKAGE.PROCEDURE. Query groups ALL_ARGUMENTS rows per owner,
 * package, subprogram and overload, joined to the package's ALL_OBJECTS row for timestamps. The
 * outer query filters by schema, name and SYSTEM or USER type. AddTableColumns declares six
 * columns, and Prepare fills the three filters before setting the SQL on the command.
 */
using System;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.Oracle
{
	internal sealed class PackageProcedureLoader : OracleSchemaCollectionBase
	{
		/// <summary>
		/// Unlike the packaged-function query, every argument position is kept and
		/// MIN(ARG.POSITION) is computed per group. A function has a row at position 0 for its
		/// return value, so MIN_POSITION != 0 removes functions and leaves procedures; for example,
		/// a subprogram whose lowest position is 1 passes. MIN_POSITION is used only by the outer
		/// filter and is not among the declared columns.
		/// </summary>
		private const string Query = "SELECT * FROM (" +
			                              " SELECT " +
			                              " ARG.OWNER PROCEDURE_SCHEMA, " +
			                              " ARG.PACKAGE_NAME||'.'|| ARG.OBJECT_NAME PROCEDURE_NAME, " +
			                              " DECODE(ARG.OWNER, 'SYS', 'SYSTEM', 'SYSTEM', 'SYSTEM', 'SYSMAN', 'SYSTEM','CTXSYS', 'SYSTEM','MDSYS', 'SYSTEM','OLAPSYS', 'SYSTEM', 'ORDSYS', 'SYSTEM','OUTLN', 'SYSTEM', 'WKSYS', 'SYSTEM','WMSYS', 'SYSTEM','XDB', 'SYSTEM','ORDPLUGINS', 'SYSTEM', 'DBSNMP', 'SYSTEM', 'EXFSYS', 'SYSTEM', 'TSMSYS', 'SYSTEM', 'FLOWS_020100', 'SYSTEM', 'DMSYS', 'SYSTEM', 'USER') PROCEDURE_TYPE, " +
			                              " DECODE(ARG.OVERLOAD, '', 0, 1) IS_OVERLOADED, " +
			                              " MIN(OBJ.CREATED) DATE_CREATED, " +
			                              " MAX(OBJ.LAST_DDL_TIME) DATE_MODIFIED, " +
			                              " MIN(ARG.POSITION) MIN_POSITION " +
			                              "FROM " +
			                              " ALL_OBJECTS OBJ, " +
			                              " ALL_ARGUMENTS ARG " +
			                              "WHERE " +
			                              " ARG.PACKAGE_NAME IS NOT NULL AND " +
																		" OBJ.OBJECT_TYPE = 'PACKAGE' AND "+
																		" ARG.OWNER = OBJ.OWNER AND "+
																		" ARG.OBJECT_ID = OBJ.OBJECT_ID "+
			                              "GROUP BY ARG.OWNER, ARG.PACKAGE_NAME, ARG.OBJECT_NAME, ARG.OVERLOAD)" +
			                              " PROCEDURES " +
			                              "WHERE " +
			                              " PROCEDURE_SCHEMA = {0} AND " +
			                              " PROCEDURE_NAME = {1} AND " +
			                              " PROCEDURE_TYPE = {2} " +
			                              " AND IS_OVERLOADED = 0 " +
			                              " AND MIN_POSITION != 0 " +
			                              "ORDER BY PROCEDURE_SCHEMA, PROCEDURE_NAME";

		/// <summary>
		/// Same six columns and order as the packaged-function loader, matching the first six
		/// select items.
		/// </summary>
		protected override void AddTableColumns()
		{
			Table.Columns.Add(MetadataColumns.Schema, typeof(string));
			Table.Columns.Add(MetadataColumns.Name, typeof(string));
			Table.Columns.Add(MetadataColumns.Type, typeof(string));
			Table.Columns.Add("IsOverloaded", typeof(bool));
			Table.Columns.Add("Created", typeof(DateTime));
			Table.Columns.Add("Modified", typeof(DateTime));
		}

		internal override void Prepare()
		{
			string schema = QuoteOrDefault(0, ColumnNames.ProcedureSchema);
			string tablename = QuoteOrDefault(1, ColumnNames.ProcedureName);
			string procedureType = QuoteOrDefault(2, "PROCEDURE_TYPE");

			CommandFactory command = CreateBinding();
			// The three quoted filters fill {0} to {2}, and the MIN_POSITION and IS_OVERLOADED
			// conditions stay fixed.
			command.GetCommand().CommandText = 
				string.Format(Query, schema, tablename, procedureType);
		}
	}
}
