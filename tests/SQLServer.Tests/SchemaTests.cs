using System.Data;
using System.Data.Common;
using System.Linq;
using JalroNia.SQLServer;
using Xunit;

namespace SQLServer.Tests
{
	[Collection("server")]
	public class SchemaTests
	{
		private readonly ServerFixture server;

		public SchemaTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void AnswersTheMetadataCollections()
		{
			using (SQLServerConnection connection = server.Open("schema"))
			{
				DataTable collections = connection.GetSchema();
				Assert.Contains(collections.Rows.Cast<DataRow>(), r => (string)r[DbMetaDataColumnNames.CollectionName] == SQLServerMetaDataCollectionNames.Tables);
				Assert.False(collections.Columns.Contains("PopulationMechanism"));

				DataTable types = connection.GetSchema(DbMetaDataCollectionNames.DataTypes);
				Assert.Contains(types.Rows.Cast<DataRow>(), r => (string)r["TypeName"] == "int" && (string)r["DataType"] == "System.Int32");

				DataTable restrictions = connection.GetSchema(DbMetaDataCollectionNames.Restrictions);
				Assert.Equal(3, restrictions.Select("CollectionName = 'Columns'").Length);
			}
		}
	}
}
