using JalroNia.Oracle;
using JalroNia.VisualStudio.DataTools.Oracle;
using Stubs.Oracle;

namespace DataTools.Tests
{
	/// <summary>The Oracle stand-in (see StandInServer), with database ORCL and one login.</summary>
	public sealed class OracleServer : StandInServer
	{
		public OracleServer() : base(new OracleDataProviderObjectFactory(), connection => ((OracleConnection)connection).SkipLicCheck = true, text =>
			{
				using (OracleConnection pooled = new OracleConnection(text))
				{
					OracleConnection.ClearPool(pooled);
				}
			})
		{
			OracleStandIn server = new OracleStandIn(Folder);
			StandIn = server;
			server.AddDatabase("ORCL");
			server.AddLogin("scott", "tiger");
			server.Start();
			ConnectionString = "Host=127.0.0.1;Port=" + server.Port + ";SID=ORCL;User ID=scott;Password=tiger";
		}
	}
}
