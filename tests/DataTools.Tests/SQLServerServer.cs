using JalroNia.SQLServer;
using JalroNia.VisualStudio.DataTools.SQLServer;
using Stubs.SqlServer;

namespace DataTools.Tests
{
	/// <summary>The SQL Server stand-in (see StandInServer), with one login.</summary>
	public sealed class SQLServerServer : StandInServer
	{
		public SQLServerServer() : base(new SQLServerDataProviderObjectFactory(), connection => ((SQLServerConnection)connection).SkipLicCheck = true, text =>
			{
				using (SQLServerConnection pooled = new SQLServerConnection(text))
				{
					SQLServerConnection.ClearPool(pooled);
				}
			})
		{
			SqlServerStandIn server = new SqlServerStandIn(Folder);
			StandIn = server;
			server.AddLogin("tester", "secret");
			ConnectionString = "Host=127.0.0.1;Port=" + server.Start() + ";Database Name=tools;User ID=tester;Password=secret";
		}
	}
}
