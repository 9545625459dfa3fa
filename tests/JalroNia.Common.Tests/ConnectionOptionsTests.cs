using System;
using Xunit;

namespace JalroNia.Common.Tests
{
	public class ConnectionOptionsTests
	{
		[Fact]
		public void ParsesSynonymsQuotedValuesAndHidesThePassword()
		{
			TestOptions options = new TestOptions("UID=scott; Password='a;b' ;Max Pool Size = 5;pooling=false;Trace File=\"c:\\x y.log\"");

			Assert.Equal("scott", options.UserID);
			Assert.Equal("a;b", options.Password);
			Assert.Equal(5, options.MaxPoolSize);
			Assert.False(options.Pooling);
			Assert.Equal("c:\\x y.log", options["trace file"]);
			Assert.DoesNotContain("a;b", options.UsersConnectionString(true));
		}

		[Fact]
		public void RefusesUnknownKeywordsAndBadValues()
		{
			Assert.Throws<ArgumentException>(() => new TestOptions("Server=x;Bogus Key=1"));
			Assert.Throws<ArgumentException>(() => new TestOptions("Min Pool Size=5;Max Pool Size=2"));
			Assert.Throws<ArgumentException>(() => new TestOptions("Connection Timeout=-1"));
		}
	}
}
