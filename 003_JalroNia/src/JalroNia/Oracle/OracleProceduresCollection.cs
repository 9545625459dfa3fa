/*
 * Lists standalone procedures and functions together with members of packages as one metadata
 * collection. The SQL builds both sets under the shared column-name constants, and
 * InitializeCommand fills the schema, name and type restrictions in that order.
 */
using System.Data.Common;
using CommonMetaDataColumnNames = MiviTra.Common.CommonMetaDataColumnNames;
using CommonCollectionQuery = MiviTra.Common.CommonCollectionQuery;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Summary description for OracleProceduresCollection.
	/// </summary>
	internal sealed class OracleProceduresCollection : OracleMetaDataCollection
	{
	    /// <summary>
	    /// The first branch reads standalone PROCEDURE and FUNCTION objects. The second builds one
	    /// row per packaged member and overload from ALL_ARGUMENTS, named PACKAGE.OBJECT. A member
	    /// whose lowest argument POSITION is 0 has a return value and is typed FUNCTION, otherwise
	    /// PROCEDURE. Description is 'OVERLOAD' when OVERLOAD is set. The dates are the earliest
	    /// CREATED and latest LAST_DDL_TIME of the matching objects. The aliases are built from the
	    /// const column names, so the outer WHERE and ORDER BY stay in step with them.
	    /// </summary>
	    const string c_sql = (
			"SELECT * FROM " +
			"( SELECT " +
			" OWNER " + CommonMetaDataColumnNames.ProcedureSchema + ", " +
			" OBJECT_NAME " + CommonMetaDataColumnNames.ProcedureName + ", " +
			" OBJECT_TYPE " + CommonMetaDataColumnNames.ProcedureType + ", " +
			" NULL " + CommonMetaDataColumnNames.ProcedureDefinition + ", " +
			" NULL " + CommonMetaDataColumnNames.Description + ", " + 
			" CREATED " + CommonMetaDataColumnNames.DateCreated + ", " +
			" LAST_DDL_TIME " + CommonMetaDataColumnNames.DateModified + " " +
			"FROM " +
			" ALL_OBJECTS " +
			"WHERE " +
			" OBJECT_TYPE IN ('PROCEDURE','FUNCTION') " +
			"UNION ALL " +
			"SELECT " +
			"ARG.OWNER " + CommonMetaDataColumnNames.ProcedureSchema + ", " +
			"ARG.PACKAGE_NAME||'.'|| ARG.OBJECT_NAME " +
			CommonMetaDataColumnNames.ProcedureName + ", " +
			"DECODE(MIN(ARG.POSITION), 0, 'FUNCTION', 'PROCEDURE') " +
			CommonMetaDataColumnNames.ProcedureType + ", " +
			"NULL " + CommonMetaDataColumnNames.ProcedureDefinition + ", " +
			"DECODE(ARG.OVERLOAD, '', '', 'OVERLOAD') " + 
			CommonMetaDataColumnNames.Description + ", " +
			"MIN(OBJ.CREATED) " + CommonMetaDataColumnNames.DateCreated + ", " +
			"MAX(OBJ.LAST_DDL_TIME) " + CommonMetaDataColumnNames.DateModified + " " +
			"FROM " +
			"ALL_OBJECTS OBJ, " +
			"ALL_ARGUMENTS ARG " +
			"WHERE " +
			"ARG.PACKAGE_NAME IS NOT NULL AND " +
			"ARG.OWNER = OBJ.OWNER AND " +
			"ARG.OBJECT_ID = OBJ.OBJECT_ID " +
			"GROUP BY ARG.OWNER, ARG.PACKAGE_NAME, ARG.OBJECT_NAME, ARG.OVERLOAD) PROCEDURES " + 
			"WHERE " +
			CommonMetaDataColumnNames.ProcedureSchema  + " = {0} AND " +
			CommonMetaDataColumnNames.ProcedureName + " = {1} AND " +
			CommonMetaDataColumnNames.ProcedureType + " = {2} " + 
			"ORDER BY "  +
			CommonMetaDataColumnNames.ProcedureSchema + ", " +
			CommonMetaDataColumnNames.ProcedureName);

		protected override void AddSchemaTableColumns()
        {
            AddProceduresColumns();
        }

        internal override void InitializeCommand()
        {
            string procedureSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.ProcedureSchema);
            string procedureName = GetDefaultRestriction(1, CommonMetaDataColumnNames.ProcedureName);
            // Restriction 2 is compared with ProcedureType, which holds 'PROCEDURE' or 'FUNCTION'
            // in both branches of the union.
            string procedureType = GetDefaultRestriction(2, CommonMetaDataColumnNames.ProcedureType);

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(
				c_sql,
				procedureSchema,
				procedureName,
				procedureType);
        }
    }
}
