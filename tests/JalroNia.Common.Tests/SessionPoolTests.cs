using System;
using System.Diagnostics;
using MiviTra.Common;
using Xunit;

namespace JalroNia.Common.Tests
{
	public class SessionPoolTests
	{
		[Fact]
		public void ReusesReleasedSessionsAndTimesOutAtMaxPoolSize()
		{
			TestSessionFactory factory = new TestSessionFactory();
			CommonConnectionOptions options = factory.GetConnectionOptions("Max Pool Size=1;Connection Timeout=1");
			object owner = new object();

			CommonSession first = factory.GetSession(owner, options, true);
			factory.ReleaseSession(first);
			CommonSession second = factory.GetSession(owner, options, true);
			Assert.Same(first, second);

			Stopwatch watch = Stopwatch.StartNew();
			Assert.Throws<InvalidOperationException>(() => factory.GetSession(new object(), options, true));
			Assert.InRange(watch.ElapsedMilliseconds, 900, 10000);

			factory.ReleaseSession(second);
			Assert.Same(first, factory.GetSession(owner, options, true));
			GC.KeepAlive(owner);
		}
	}
}
