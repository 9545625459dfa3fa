using JalroNia.DB2;
using JalroNia.VisualStudio.DataTools.DB2;
using Stubs.DB2;

namespace DataTools.Tests
{
	/// <summary>The DB2 stand-in (see StandInServer), with one user.</summary>
	public sealed class DB2Server : StandInServer
	{
		public DB2Server() : base(new DB2DataProviderObjectFactory(), connection => ((DB2Connection)connection).SkipLicCheck = true, text =>
			{
				using (DB2Connection pooled = new DB2Connection(text))
				{
					DB2Connection.ClearPool(pooled);
				}
			})
		{
			DrdaStandIn server = new DrdaStandIn(Folder);
			StandIn = server;
			server.AddLogin("tester", "secret");
			ConnectionString = "Host=127.0.0.1;Port=" + server.Start() + ";Database Name=TOOLS;User ID=tester;Password=secret";
		}
	}
}
