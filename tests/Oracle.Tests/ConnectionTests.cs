using System;
using System.IO;
using JalroNia.Oracle;
using Xunit;

namespace Oracle.Tests
{
	public class ConnectionTests
	{
		[Fact]
		public void OpenWithoutALicenceFileIsRefused()
		{
			// Mono's registry is emulated: a folder of the test's own, with no licence location.
			string registry = Path.Combine(Path.GetTempPath(), "oracle-tests-registry");
			Directory.CreateDirectory(registry);
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);

			// The licence is checked before any address is tried: port 1 is never reached.
			using (OracleConnection connection = new OracleConnection("Host=127.0.0.1;Port=1;SID=ORCL;User ID=scott;Password=tiger;Pooling=false"))
			{
				Assert.Throws<InvalidOperationException>(() => connection.Open());
				Assert.Equal(System.Data.ConnectionState.Closed, connection.State);
			}
		}
	}
}
