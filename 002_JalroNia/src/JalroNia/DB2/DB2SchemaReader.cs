using System.Data;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.DB2
{
	/// <summary>
	/// The schema collections of a DB2 connection (GetSchema), read as JalroNia.Common's
	/// SchemaReader reads them from the provider's embedded metadata,
	/// JalroNia.DB2.DB2MetaData.xml: the static tables from it, the catalog collections
	/// from the DB2 (Linux, UNIX and Windows) catalog by their DB2*Collection classes.
	/// </summary>
	internal sealed class DB2SchemaReader : SchemaReader
	{
		internal DB2SchemaReader()
			: base("JalroNia.DB2.DB2MetaData.xml")
		{
		}

		protected override DataTable GetCustomSchema(string collectionName, string[] restrictions, DbConnection connection, PooledConnection pooledConnection)
		{
			DB2MetaDataCollection collection;
			switch (collectionName)
			{
			case "Tables":
				collection = new DB2TablesCollection();
				break;
			case "Columns":
				collection = new DB2ColumnsCollection();
				break;
			case "Views":
				collection = new DB2ViewsCollection();
				break;
			case "Procedures":
				collection = new DB2ProceduresCollection();
				break;
			case "ProcedureParameters":
				collection = new DB2ProcedureParametersCollection();
				break;
			case "Indexes":
				collection = new DB2IndexesCollection();
				break;
			case "PrimaryKeys":
				collection = new DB2PrimaryKeysCollection();
				break;
			case "Schemata":
				collection = new DB2SchemataCollection();
				break;
			case "ForeignKeys":
				collection = new DB2ForeignKeysCollection();
				break;
			case "TablePrivileges":
				collection = new DB2TablePrivilegesCollection();
				break;
			case "VS.Tables":
				collection = new DB2VSTablesCollection();
				break;
			case "VS.Views":
				collection = new DB2VSViewsCollection();
				break;
			case "VS.Procedures":
				collection = new DB2VSProceduresCollection();
				break;
			case "VS.ScalarFunctions":
				collection = new DB2VSScalarFunctionsCollection();
				break;
			case "VS.Parameters":
				collection = new DB2VSParametersCollection();
				break;
			case "VS.Indexes":
				collection = new DB2VSIndexesCollection();
				break;
			case "VS.IndexColumns":
				collection = new DB2VSIndexColumnsCollection();
				break;
			case "VS.ForeignKeyColumns":
				collection = new DB2VSForeignKeyColumnsCollection();
				break;
			case "VS.Triggers":
				collection = new DB2VSTriggersCollection();
				break;
			case "VS.Columns":
				collection = new DB2VSColumnsCollection();
				break;
			case "VS.UniqueKeys":
				collection = new DB2VSUniqueKeysCollection();
				break;
			case "VS.ForeignKeys":
				collection = new DB2VSForeignKeysCollection();
				break;
			default:
				return base.GetCustomSchema(collectionName, restrictions, connection, pooledConnection);
			}
			try
			{
				collection.Initialize(collectionName, restrictions, connection, (ConnectionSession)pooledConnection, this.restrictionsTable);
				return collection.GetSchemaTable();
			}
			finally
			{
				collection.Dispose();
			}
		}
	}
}
