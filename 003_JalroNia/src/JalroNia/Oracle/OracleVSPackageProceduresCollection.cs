using System;
using System.Data.Common;
using MiviTra.Common;
    
namespace JalroNia.Oracle 
{
	/// <summary>
	/// Lists procedures declared inside packages, naming each one PACKAGE.PROCEDURE.
	/// </summary>
	internal sealed class OracleVSPackageProceduresCollection : OracleMetaDataCollection 
	{
		/// <summary>
		/// ALL_ARGUMENTS is the source of package members. A row at POSITION 0 is a function
		/// return value, so HAVING MIN(POSITION) != 0 leaves out whole functions, which gives
		/// procedures only. Grouping reduces this to one row per member and
		/// overload, and MIN and MAX choose the dates. The outer filter IS_OVERLOADED = 0 keeps
		/// only the members that are not overloaded.
		/// </summary>
		private const string c_sql = "SELECT * FROM (SELECT " +
			"ARG.OWNER PROCEDURE_SCHEMA," +
			"ARG.PACKAGE_NAME||'.'|| ARG.OBJECT_NAME PROCEDURE_NAME," +
			"DECODE(ARG.OWNER, " +
			"'SYS', 'SYSTEM', " +
			"'SYSTEM', 'SYSTEM', " +
			"'SYSMAN', 'SYSTEM', " +
			"'CTXSYS', 'SYSTEM', " +
			"'MDSYS', 'SYSTEM', " +
			"'OLAPSYS', 'SYSTEM', " +
			"'ORDSYS', 'SYSTEM', " +
			"'OUTLN', 'SYSTEM', " +
			"'WKSYS', 'SYSTEM', " +
			"'WMSYS', 'SYSTEM', " +
			"'XDB', 'SYSTEM', " +
			"'ORDPLUGINS', 'SYSTEM', " +
			"'DBSNMP', 'SYSTEM', " +
			"'EXFSYS', 'SYSTEM', " +
			"'TSMSYS', 'SYSTEM', " +
			"'USER') PROCEDURE_TYPE," +
			"DECODE(ARG.OVERLOAD, '', 0, 1) IS_OVERLOADED," +
			"MIN(OBJ.CREATED) DATE_CREATED," +
			"MAX(OBJ.LAST_DDL_TIME) DATE_MODIFIED " +
			"FROM " +
			"ALL_OBJECTS OBJ," +
			"ALL_ARGUMENTS ARG " +
			"WHERE " +
			"ARG.PACKAGE_NAME IS NOT NULL " +
			"AND " +
			"OBJ.OBJECT_TYPE = 'PACKAGE' " +
			"AND " +
			"ARG.OWNER = OBJ.OWNER " +
			"AND " +
			"ARG.OBJECT_ID = OBJ.OBJECT_ID " +
			"GROUP BY ARG.OWNER, ARG.PACKAGE_NAME, ARG.OBJECT_NAME, ARG.OVERLOAD " +
			"HAVING MIN(ARG.POSITION) != 0) PROCEDURES " +
			"WHERE " +
			"PROCEDURE_SCHEMA = {0} " +
			"AND " +
			"PROCEDURE_NAME = {1} " +
			"AND " +
			"PROCEDURE_TYPE = {2} " +
			"AND IS_OVERLOADED = 0 " +
			"ORDER BY PROCEDURE_SCHEMA, PROCEDURE_NAME";

		protected override void AddSchemaTableColumns() 
		{
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Type, typeof(string));
			m_schemaTable.Columns.Add("IsOverloaded", typeof(Boolean));
			m_schemaTable.Columns.Add("Created", typeof(DateTime));
			m_schemaTable.Columns.Add("Modified", typeof(DateTime));
		}

		internal override void InitializeCommand()
		{
			string procedureSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.ProcedureSchema);
			string procedureName = GetDefaultRestriction(1, CommonMetaDataColumnNames.ProcedureName);
			// The literal has to match the PROCEDURE_TYPE alias in the query.
			string procedureType = GetDefaultRestriction(2, "PROCEDURE_TYPE");

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(c_sql, procedureSchema, procedureName, procedureType);
		}
	}
} // End of DDTek.Oracle namespace
