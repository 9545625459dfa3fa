/*
 * Lists standalone Oracle procedures from ALL_OBJECTS with owner, name, a SYSTEM or USER type, and
 * creation and last DDL dates. InitializeCommand places three restrictions into the query, and
 * AddSchemaTableColumns defines the five result columns in select-list order.
 */
using System;
using System.Data.Common;
using MiviTra.Common;
    
namespace JalroNia.Oracle 
{
	internal sealed class OracleVSProceduresCollection : OracleMetaDataCollection 
	{
        /// <summary>
        /// Only objects of type PROCEDURE are read, one row each, with no grouping. PROCEDURE_TYPE
        /// is 'SYSTEM' for the owners listed in the DECODE and 'USER' for any other owner. The
        /// outer query filters on the aliases because they are not visible inside the select that
        /// defines them.
        /// </summary>
        private const string c_sql = "SELECT * FROM (SELECT " +
			"OWNER PROCEDURE_SCHEMA," +
			"OBJECT_NAME PROCEDURE_NAME," +
			"DECODE(OWNER, " +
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
			"CREATED DATE_CREATED," +
			"LAST_DDL_TIME DATE_MODIFIED " +
			"FROM " +
			"ALL_OBJECTS " +
			"WHERE " +
			"OBJECT_TYPE = 'PROCEDURE' " +
			") PROCEDURES " +
			"WHERE " +
			"PROCEDURE_SCHEMA = {0} " +
			"AND " +
			"PROCEDURE_NAME = {1} " +
			"AND " +
			"PROCEDURE_TYPE = {2} " +
			"ORDER BY PROCEDURE_SCHEMA, PROCEDURE_NAME";

		protected override void AddSchemaTableColumns() 
		{
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Schema, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Name, typeof(string));
			m_schemaTable.Columns.Add(CommonVSMetaDataColumnNames.Type, typeof(string));
			m_schemaTable.Columns.Add("Created", typeof(DateTime));
			m_schemaTable.Columns.Add("Modified", typeof(DateTime));
		}

		/// <summary>
		/// Restrictions 0 to 2 fill schema, name and type. Restriction 2 is requested under the
		/// literal name PROCEDURE_TYPE.
		/// </summary>
		internal override void InitializeCommand()
		{
			string procedureSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.ProcedureSchema);
			string procedureName = GetDefaultRestriction(1, CommonMetaDataColumnNames.ProcedureName);
			string procedureType = GetDefaultRestriction(2, "PROCEDURE_TYPE");

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(c_sql, procedureSchema, procedureName, procedureType);
		}
	}
} // End of DDTek.Oracle namespace
