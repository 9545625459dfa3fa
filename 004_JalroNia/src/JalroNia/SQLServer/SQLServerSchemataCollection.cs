/*
 * Lists schema names by calling sp_tables with an empty table name, a '%' owner pattern and an
 * empty qualifier, keeping rows whose owner matches restriction 0 and mapping that owner into the
 * single SchemaName column.
 */
using System;
using System.Data.Common;
using System.Globalization;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	//**********************************************************************
	// SQLServerSchemataCollection Class (JalroNia.SQLServer)
	//**********************************************************************
	internal class SQLServerSchemataCollection : SQLServerMetaDataCollection
	{
		protected override void AddSchemaTableColumns ()
		{
			m_schemaTable.Columns.Add (CommonMetaDataColumnNames.SchemaName, typeof (String));
		}



		private const String c_sql = "sp_tables '', '%', '', null";

		internal override void InitializeCommand ()
		{
			CommonCollectionQuery query = CreateSingleQuery ();
			query.Command.CommandText = String.Format (c_sql);
		}

		protected override bool IncludeRow (object[] dataValues, CommonCollectionQuery query)
		{
			// With no restriction every row is kept; otherwise ordinal 1 is compared ignoring case
			// under the invariant culture, so 'DBO' matches 'dbo'.
			if (GetRestriction (0) == null || String.Compare ((String)dataValues[1], GetRestriction (0), true, CultureInfo.InvariantCulture) == 0)
			{
				return true;
			}
			return false;
		}

		protected override void MapRowValues (Object[] readerValues, Object[] mappedValues, CommonCollectionQuery query)
		{
			mappedValues [m_schemaTable.Columns.IndexOf (CommonMetaDataColumnNames.SchemaName)] = readerValues[1];
		}
	}
}
