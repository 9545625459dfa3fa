/*
 * Lists database users as schemata from ALL_USERS, one row per user, filtered by the schema-name
 * restriction.
 */
using System.Data.Common;
using CommonMetaDataColumnNames = MiviTra.Common.CommonMetaDataColumnNames;
using CommonCollectionQuery = MiviTra.Common.CommonCollectionQuery;

namespace JalroNia.Oracle
{
	/// <summary>
	/// Summary description for OracleSchemataCollection.
	/// </summary>
	internal sealed class OracleSchemataCollection : OracleMetaDataCollection
	{
        /// <summary>
        /// Every row gets the same character-set name, the database's CHAR_CS set, since it does
        /// not depend on the user. USER_ID keeps its plain name, which AddSchemaTableColumns
        /// repeats as a literal.
        /// </summary>
        const string c_sql = ("SELECT * FROM " + 
			"( SELECT " +
			" USERNAME " + CommonMetaDataColumnNames.SchemaName + ", " +
			" NLS_CHARSET_NAME(NLS_CHARSET_ID('CHAR_CS')) " + CommonMetaDataColumnNames.DefaultCharacterSetName + ", " +
			" USER_ID, " +
			" CREATED " + CommonMetaDataColumnNames.DateCreated + " " +
			"FROM ALL_USERS) SCHEMATA WHERE " +
			CommonMetaDataColumnNames.SchemaName + " = {0} " + 
			"ORDER BY " + CommonMetaDataColumnNames.SchemaName);

		protected override void AddSchemaTableColumns()
        {
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.SchemaName, typeof(string));
			m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DefaultCharacterSetName, typeof(string));
			m_schemaTable.Columns.Add("USER_ID", typeof(int));
            // DateCreated is declared as string here, unlike the DateTime typing used by the
            // tables and views collections.
            m_schemaTable.Columns.Add(CommonMetaDataColumnNames.DateCreated, typeof(string));
        }

		internal override void InitializeCommand()
		{
			string schemaName = GetDefaultRestriction(
				0, 
				CommonMetaDataColumnNames.SchemaName);

			CommonCollectionQuery query = CreateSingleQuery();
			query.Command.CommandText = string.Format(c_sql, schemaName);
		}
    }
}
