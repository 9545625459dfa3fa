using System;
using System.Diagnostics;
using System.Reflection;
using JalroNia.Oracle;
using Xunit;

namespace Oracle.Tests
{
	// The counters are the process's: no other test runs meanwhile.
	[CollectionDefinition("Counters", DisableParallelization = true)]
	[Collection("Counters")]
	public class CounterTests
	{
		// The provider's category (its string table's SOURCE_NAME) and this process's instance.
		static long Read(string counter)
		{
			Assembly entry = Assembly.GetEntryAssembly();
			string instance = (entry != null ? entry.GetName().Name : AppDomain.CurrentDomain.FriendlyName) + "[" + Process.GetCurrentProcess().Id + "]";
			using (PerformanceCounter reader = new PerformanceCounter("SOURCE_NAME", counter, instance, true))
				return reader.RawValue;
		}

		[Fact]
		public void CountConnectionsAndPools()
		{
			using (StandIn server = new StandIn())
			{
				long all = Read("Current # of Pooled and Non-Pooled Connections");
				long pools = Read("Current # of Connection Pools");
				long pooled = Read("Current # of Pooled Connections");
				using (OracleConnection connection = server.Open())
				{
					Assert.Equal(all + 1, Read("Current # of Pooled and Non-Pooled Connections"));
					Assert.Equal(pools + 1, Read("Current # of Connection Pools"));
				}
				Assert.Equal(pooled + 1, Read("Current # of Pooled Connections"));
				Assert.True(Read("Peak # of Pooled Connections") >= pooled + 1);
			}
		}
	}
}
