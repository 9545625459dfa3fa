using System.Data;
using System.Data.Common;
using MiviTra.Common;

namespace JalroNia.DB2
{
	/// <summary>
	/// The schema collections of a DB2 connection (GetSchema), read as JalroNia.Common's
	/// SchemaReader reads them from the provider's embedded metadata,
	/// JalroNia.DB2.DB2MetaData.xml. The VS.* collections whose rows need mapping are built by
	/// their DB2VS*Collection classes.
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
			if (collectionName == "VS.Columns")
			{
				collection = new DB2VSColumnsCollection();
			}
			else if (collectionName == "VS.UniqueKeys")
			{
				collection = new DB2VSUniqueKeysCollection();
			}
			else if (collectionName == "VS.ForeignKeys")
			{
				collection = new DB2VSForeignKeysCollection();
			}
			else
			{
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
