/*
 * Lists synonyms with their target object and whether the target's owner is a built-in schema.
 * Results are filtered by name, by target type and by an optional schema clause.
 */
using System.Data.Common;
using CommonMetaDataColumnNames = MiviTra.Common.CommonMetaDataColumnNames;
using CommonCollectionQuery = MiviTra.Common.CommonCollectionQuery;

namespace JalroNia.Oracle
{
    /// <summary>
    /// Summary description for OracleSynonymsCollection.
    /// </summary>
    internal sealed class OracleSynonymsCollection : OracleMetaDataCollection
    {
        /// <summary>
        /// PUBLIC synonyms get a NULL schema, and names containing '/' are excluded. TABLE_TYPE
        /// applies the same SYSTEM/USER owner list as the sequences query, here to TABLE_OWNER.
        /// </summary>
        const string c_sql = "SELECT * FROM " + 
			"( SELECT " +  
			" DECODE (OWNER, 'PUBLIC', NULL, OWNER) SYNONYM_SCHEMA, " +
			" SYNONYM_NAME, " +  
			" TABLE_OWNER TABLE_SCHEMA, " +
			" TABLE_NAME, " +
			" DB_LINK, " +
			" DECODE(TABLE_OWNER, 'SYS', 'SYSTEM', " +
			"'SYSTEM', 'SYSTEM', " +
			"'SYSMAN', 'SYSTEM','CTXSYS', 'SYSTEM','MDSYS', 'SYSTEM','OLAPSYS', " +
			"'SYSTEM', 'ORDSYS', 'SYSTEM','OUTLN', 'SYSTEM', 'WKSYS', 'SYSTEM','WMSYS', " +
			"'SYSTEM','XDB', 'SYSTEM','ORDPLUGINS', 'SYSTEM', 'DBSNMP', 'SYSTEM', 'EXFSYS', 'SYSTEM', 'TSMSYS', 'SYSTEM', 'USER') TABLE_TYPE " +
			"FROM " +
			"ALL_SYNONYMS " +
			"WHERE " +
			"INSTR(SYNONYM_NAME, '/') = 0) " + 
			"SYNONYMS WHERE " +
			" SYNONYM_NAME = {0} AND " +
			" TABLE_TYPE = {1} " + 
			" {2} " +
			"ORDER BY SYNONYM_SCHEMA, SYNONYM_NAME";

		protected override void AddSchemaTableColumns()
        {
        }

        internal override void InitializeCommand()
        {
            // The schema goes through the clause form because PUBLIC rows have a NULL schema,
            // which '=' never matches. Its text lands in {2}, so the Format arguments below are
            // passed out of restriction order.
            string synonymSchema = GetNullableRestrctionClause(0, "SYNONYM_SCHEMA");
            string synonymName = GetDefaultRestriction(1, "SYNONYM_NAME");
            string tableType = GetDefaultRestriction(2, "TABLE_TYPE");

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(
				c_sql, 
				synonymName,
				tableType,
				synonymSchema);
        }
    }
}
