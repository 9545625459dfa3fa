using System.Collections.Generic;
using NORSAREL.Business.Web;
using Xunit;

namespace NORSAREL.Tests
{
	public class MV8RequestTests
	{
		[Fact]
		public void DetectsRequestTypesMapsGalleryAndFormatsXml()
		{
			Dictionary<string, string> values;
			Assert.Equal(MV8.RequestType.Archives, MV8.DetectRequestType("/archives.aspx?minarch=2009-01-31", out values));
			Assert.Equal("01/31/2009", values["minarch"]);
			Assert.Equal(MV8.RequestType.Invalid, MV8.DetectRequestType("/archives.aspx?minarch=never", out values));
			Assert.Equal(MV8.RequestType.Tags, MV8.DetectRequestType("/tags.aspx?tid=3", out values));
			Assert.Equal("3", values["tid"]);
			Assert.Equal(MV8.RequestType.Post, MV8.DetectRequestType("/post.aspx?postid=12", out values));
			Assert.Equal("12", values["id"]);
			Assert.Equal(MV8.RequestType.Post, MV8.DetectRequestType("/page.aspx?title=About+Me", out values));
			Assert.Equal("about me", values["title"]);
			Assert.Equal(MV8.RequestType.Invalid, MV8.DetectRequestType("/post.aspx?id=abc", out values));
			Assert.Equal(MV8.RequestType.None, MV8.DetectRequestType("/default.aspx", out values));
			Assert.Equal(MV8.RequestType.Invalid, MV8.DetectRequestType("", out values));

			AppConfig.SetAppSetting("Gallery", @"C:\G\");
			Assert.Equal("http://www.photoblog.example/Gallery/trip/a.jpg", MV8.MapGallery(@"C:\G\trip\a.jpg"));
			Assert.Null(MV8.MapGallery(null));

			Assert.Equal("a&lt;b &amp; &apos;c&apos;&quot;", MV8.FormatForXML("a<b & 'c'\""));
		}
	}
}
