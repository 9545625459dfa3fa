using System;
using System.IO;
using Sybase.Client;
using Xunit;

namespace Sybase.Tests
{
	[Collection("server")]
	public sealed class TraceTests
	{
		private readonly ServerFixture server;

		public TraceTests(ServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void TracesTransactionsAndServerMessagesToTheTraceFile()
		{
			string file = Path.Combine(Path.GetTempPath(), "jalronia-sybase-trace-" + System.Guid.NewGuid().ToString("N") + ".txt");
			// The tracer opens the file its environment names when tracing starts.
			Environment.SetEnvironmentVariable("JalroNia_Trace_File", file);
			SybaseTrace.EnableTrace = 1;
			try
			{
				using (SybaseConnection connection = server.Open("trace"))
				{
					connection.BeginTransaction().Commit();
					ServerFixture.Execute(connection, "print 'noted'");
				}
			}
			finally
			{
				SybaseTrace.EnableTrace = 0;
			}
			using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				string text = new StreamReader(stream).ReadToEnd();
				Assert.Contains("Transaction::Commit", text);
				Assert.Contains("noted", text);
			}
			File.Delete(file);
		}
	}
}
