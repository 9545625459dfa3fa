/*
 * Lists views with their text, check-option and updatability flags and object dates. It joins
 * ALL_VIEWS to ALL_OBJECTS and outer-joins ALL_CONSTRAINTS, with schema and view name as the two
 * restrictions.
 */
using System;
using System.Data.Common;
using CommonMetaDataColumnNames = MiviTra.Common.CommonMetaDataColumnNames;
using CommonCollectionQuery = MiviTra.Common.CommonCollectionQuery;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Summary description for OracleViewsCollection.
	/// </summary>
    internal sealed class OracleViewsCollection : OracleMetaDataCollection
    {
        /// <summary>
        /// Because of the (+) outer join, a view with no constraint still appears, with
        /// CHECK_OPTION 0 and IS_UPDATABLE 1. A 'V' constraint sets CHECK_OPTION to 1 and an 'O'
        /// constraint sets IS_UPDATABLE to 0. A view with several constraints yields one row per
        /// constraint.
        /// </summary>
        const string c_sql = (
			"SELECT * FROM " +
			"( SELECT " +	
			" VIW.OWNER TABLE_SCHEMA, " +
			" VIW.VIEW_NAME TABLE_NAME, " +
			" VIW.TEXT VIEW_DEFINITION, " +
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
			" VIW.VIEW_NAME = OBJ.OBJECT_NAME AND  " +
			" OBJ.OBJECT_TYPE = 'VIEW') VIEWS WHERE  " +
			" TABLE_SCHEMA = {0} AND " +
			" TABLE_NAME = {1} " + 
			"ORDER BY TABLE_SCHEMA, TABLE_NAME");

		protected override void AddSchemaTableColumns()
        {
            // Seven columns in SELECT order. The DECODE results 0 and 1 feed the bool CheckOption
            // and IsUpdatable columns.
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableSchema, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.TableName, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.ViewDefinition, typeof(string));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.CheckOption, typeof(bool));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.IsUpdatable, typeof(bool));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DateCreated, typeof(DateTime));
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DateModified, typeof(DateTime));
        }

        internal override void InitializeCommand()
        {
            // Restriction 0 is the schema and 1 the view name, matching {0} and {1} in the query.
            string tableSchema = GetDefaultRestriction(0, CommonMetaDataColumnNames.TableSchema);
            string tableName = GetDefaultRestriction(1, CommonMetaDataColumnNames.TableName);
			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(
				c_sql, 
				tableSchema,
				tableName);
        } 
	}
}
