/*
 * Lists indexes on user tables and whether each is unique, by reading sysobjects, sysindexes and
 * sysindexkeys in a derived query whose result is filtered by schema, table and index name. The
 * outer select returns its columns in the order AddSchemaTableColumns defines, and IncludeRow then
 * drops rows by name prefix.
 */
using System;
using System.Data.Common;
using System.Globalization;
using MiviTra.Common;

namespace JalroNia.SQLServer
{
	//**********************************************************************
	// SQLServerVsIndexesCollection Class (JalroNia.SQLServer)
	//**********************************************************************
	internal class SQLServerVsIndexesCollection : SQLServerMetaDataCollection
	{
		protected override void AddSchemaTableColumns ()
		{
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Catalog, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Schema, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Table, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.Name, typeof (String));
			m_schemaTable.Columns.Add (CommonVSMetaDataColumnNames.IsUnique, typeof (Boolean));
		}



            	/// <summary>
            	/// Joining to sysindexkeys with keyno no greater than keycnt keeps only entries
            	/// with key columns, and DISTINCT collapses the per-key rows to one per index;
            	/// IsUnique is 1 when status has bit value 2 set.
            	/// </summary>
            	private const String c_sql =
			"SELECT [Catalog], [Schema], [Table], [Name], [IsUnique] " + 
			"FROM (" + 
			"select distinct db_name() AS [Catalog] " +
			",user_name(o.uid) AS [Schema] " +
			",o.name AS [Table] " +
			",x.name AS [Name] " +
			",CAST(CASE WHEN x.status&2 != 2 THEN 0 ELSE 1 END AS bit) AS [IsUnique] " +
			"from sysobjects o, sysindexes x, sysindexkeys xk where o.type in ('U') and x.id = o.id " +
			"and o.id = xk.id and x.indid = xk.indid and xk.keyno <= x.keycnt) AS [Indexes] " +
			"WHERE [Schema] = {0} AND [Table] = {1} AND [Name] = {2} " +
			"ORDER BY [Catalog] ASC, [Schema] ASC, [Table] ASC, " +
			"[Name] ASC "; 


		internal override void InitializeCommand ()
		{
			string tableSchema = GetRestriction(0);
			string tableName = GetRestriction(1);
			string indexName = GetRestriction(2);
			// With no index restriction the placeholder becomes the column [Name], so the filter
			// [Name] = [Name] keeps every row with a non-null name.
			if (indexName == null)
			{
				indexName = "[Name]";
			}
			else
			{
				indexName = FormatParameter (indexName, false);
			}

			CommonCollectionQuery query = CreateSingleQuery ();
			query.Command.CommandText = String.Format(c_sql, FormatParameter (tableSchema, false), FormatParameter (tableName, false), indexName);
		}

		protected override bool IncludeRow (Object[] dataValues, CommonCollectionQuery query)
		{
			// Ordinal 3 is [Name]; names starting with _WA_Sys_, ignoring case, are the
			// auto-created statistics SQL Server keeps in sysindexes, and are skipped.
			if (((String)dataValues[3]).StartsWith ("_WA_Sys_", true, CultureInfo.InvariantCulture))
			{
				return false;
			}

			return true;
		}
	}
}
