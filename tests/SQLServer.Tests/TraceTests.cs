using System.IO;
using JalroNia.SQLServer;
using MiviTra.Common;
using Xunit;

namespace SQLServer.Tests
{
	[Collection("server")]
	public class TraceTests
	{
		private readonly ServerFixture server;

		public TraceTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void TracesCommandsToTheTraceFile()
		{
			string file = Path.Combine(Path.GetTempPath(), "jalronia-sqlserver-trace-" + System.Guid.NewGuid().ToString("N") + ".txt");
			CommonTrace.TraceFile = file;
			SQLServerTrace.EnableTrace = 1;
			try
			{
				using (SQLServerConnection connection = server.Open("trace"))
				{
					new SQLServerCommand("SELECT 42", connection).ExecuteScalar();
				}
			}
			finally
			{
				SQLServerTrace.EnableTrace = 0;
			}
			using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				string text = new StreamReader(stream).ReadToEnd();
				Assert.Contains("Command::ExecuteScalar", text);
				Assert.Contains("SELECT 42", text);
			}
			File.Delete(file);
		}
	}
}
