using System;
using System.IO;
using NORSAREL.Business.Net;
using NORSAREL.Business.Web;
using Xunit;

namespace NORSAREL.Tests
{
	public class RequestTests
	{
		[Fact]
		public void RequestUtilsFindsSpidersSearchReferralsAndOwnDomains()
		{
			string list = Path.GetTempFileName();
			File.WriteAllLines(list, new[] { "googlebot", "", "66.249." });
			AppConfig.SetAppSetting("SpiderUAfile", list);
			try
			{
				Assert.True(RequestUtils.isSpider("Mozilla/5.0 (compatible; Googlebot/2.1)", "10.0.0.1"));
				Assert.True(RequestUtils.isSpider("Mozilla/5.0", "66.249.1.1"));
				Assert.False(RequestUtils.isSpider("Mozilla/5.0", "10.0.0.1"));
				Assert.Throws<ArgumentOutOfRangeException>(() => RequestUtils.isSpider("Mozilla/5.0", ""));
			}
			finally
			{
				File.Delete(list);
			}
			Assert.False(RequestUtils.isSpider("Googlebot", "10.0.0.1"));

			string engine, query;
			Assert.True(RequestUtils.isSearchEngineReferral(new Uri("http://www.google.com/search?hl=en&q=blog+engine"), out engine, out query));
			Assert.Equal("google.com", engine);
			Assert.Equal("blog engine", query);
			Assert.True(RequestUtils.isSearchEngineReferral(new Uri("http://search.yahoo.com/search?p=mono"), out engine, out query));
			Assert.Equal("mono", query);
			Assert.False(RequestUtils.isSearchEngineReferral(new Uri("http://www.example.org/?q=a"), out engine, out query));
			Assert.Equal("example.org", engine);
			Assert.Null(query);
			Assert.False(RequestUtils.isSearchEngineReferral(null, out engine, out query));

			Assert.True(RequestUtils.isMyDomain("http://www.alpha-site.example/page"));
			Assert.True(RequestUtils.isMyDomain("http://localhost:8080/"));
			Assert.False(RequestUtils.isMyDomain("http://www.zeta-site.example/"));
			Assert.True(RequestUtils.isMyDomain("blog.zeta-site.example", true));
		}

		[Fact]
		public void RequestToolsNamesTheEngine()
		{
			string engine, query;
			Assert.True(RequestTools.isSearchEngineReferral(new Uri("http://www.bing.com/search?q=linq+to+sql"), out engine, out query));
			Assert.Equal("bing", engine);
			Assert.Equal("linq to sql", query);
			Assert.False(RequestTools.isSearchEngineReferral(new Uri("http://www.bing.com/"), out engine, out query));
			Assert.Throws<ArgumentNullException>(() => RequestTools.isSearchEngineReferral(null, out engine, out query));
		}
	}
}
