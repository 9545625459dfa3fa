/*
 * Lists Oracle sequences with their limits, step, cache and last number, classing each as SYSTEM
 * or USER by its owner. Column names are plain literals shared by the SQL aliases,
 * AddSchemaTableColumns and the restriction names in InitializeCommand, so a rename must touch all
 * three.
 */
using System.Data.Common;
using CommonMetaDataColumnNames = MiviTra.Common.CommonMetaDataColumnNames;
using CommonCollectionQuery = MiviTra.Common.CommonCollectionQuery;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Summary description for OracleSequencesCollection.
	/// </summary>
	internal sealed class OracleSequencesCollection : OracleMetaDataCollection
    {
        /// <summary>
        /// CYCLE_FLAG and ORDER_FLAG turn 'Y' into 1 and anything else into 0 for the bool columns.
        /// SEQUENCE_TYPE is 'SYSTEM' when the owner is one of the listed built-in schemas and
        /// 'USER' otherwise. For example, a sequence owned by XDB is SYSTEM, while one owned by APP
        /// is USER.
        /// </summary>
        const string c_sql = (
			"SELECT * FROM " +
			"( SELECT " +
			"SEQUENCE_OWNER SEQUENCE_SCHEMA, " +
			"SEQUENCE_NAME, " +
			"MIN_VALUE, " +
			"MAX_VALUE, " +
			"INCREMENT_BY, " +
			"DECODE(CYCLE_FLAG, 'Y', 1, 0) CYCLE_FLAG, " +
			"DECODE(ORDER_FLAG, 'Y', 1, 0) ORDER_FLAG, " +
			"CACHE_SIZE, " +
			"LAST_NUMBER, " +
			"DECODE(SEQUENCE_OWNER, 'SYS', 'SYSTEM', " +
			"'SYSTEM', 'SYSTEM', " +
			"'SYSMAN', 'SYSTEM','CTXSYS', 'SYSTEM','MDSYS', 'SYSTEM','OLAPSYS', " +
			"'SYSTEM', 'ORDSYS', 'SYSTEM','OUTLN', 'SYSTEM', 'WKSYS', 'SYSTEM','WMSYS', " +
			"'SYSTEM','XDB', 'SYSTEM','ORDPLUGINS', 'SYSTEM', 'DBSNMP', 'SYSTEM', 'EXFSYS', 'SYSTEM', 'TSMSYS', 'SYSTEM', 'USER') SEQUENCE_TYPE " +
			"FROM ALL_SEQUENCES) SEQUENCES WHERE " +
			"SEQUENCE_SCHEMA = {0} AND " +
			"SEQUENCE_NAME = {1} AND " +
			"SEQUENCE_TYPE = {2} " + 
			"ORDER BY SEQUENCE_SCHEMA, SEQUENCE_NAME");

		protected override void AddSchemaTableColumns()
        {
            m_schemaTable.Columns.Add(
                "SEQUENCE_SCHEMA",
                typeof(string));
            m_schemaTable.Columns.Add(
                "SEQUENCE_NAME",
                typeof(string));
            // Bounds, step and last number are decimal so they can hold the NUMBER values a
            // sequence may reach beyond the range of long.
            m_schemaTable.Columns.Add(
                "MIN_VALUE",
                typeof(decimal));
            m_schemaTable.Columns.Add(
                "MAX_VALUE",
                typeof(decimal));
            m_schemaTable.Columns.Add(
                "INCREMENT_BY",
                typeof(decimal));
            m_schemaTable.Columns.Add(
                "CYCLE_FLAG",
                typeof(bool));
            m_schemaTable.Columns.Add(
                "ORDER_FLAG",
                typeof(bool));
            m_schemaTable.Columns.Add(
                "CACHE_SIZE",
                typeof(int));
            m_schemaTable.Columns.Add(
                "LAST_NUMBER",
                typeof(decimal));
            m_schemaTable.Columns.Add(
                "SEQUENCE_TYPE",
                typeof(string));
		}

		internal override void InitializeCommand()
        {
            // Restrictions 0 to 2 map to {0} to {2} in the same order.
            string sequenceSchema = GetDefaultRestriction(0, "SEQUENCE_SCHEMA");
            string sequenceName = GetDefaultRestriction(1, "SEQUENCE_NAME");
            string sequenceType = GetDefaultRestriction(2, "SEQUENCE_TYPE");

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(
				c_sql, 
				sequenceSchema,
				sequenceName,
				sequenceType);
        }
    }
}
