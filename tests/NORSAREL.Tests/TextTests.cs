using System;
using NORSAREL.Business.Text;
using Xunit;

namespace NORSAREL.Tests
{
	public class TextTests
	{
		[Fact]
		public void EncodesForStorageDecodesForRenderingAndExtractsExcerpts()
		{
			Assert.Equal("a <b>x</b>\r\nc\r\n\r\nd", Encoding.BlogEncodeForStorage("  a [[b]]x[[/b]]<br />c\r\n\r\n\r\n\r\nd "));

			Assert.Equal("see <a target=\"_blank\" href=\"http://www.author-site.example/x\">A Major Telecom</a><br />\nbye",
				Encoding.BlogDecodeForRendering("see [[a href=\"http://old-site.example/x\"]]Verizon[[/a]]\r\nbye !notruncate"));

			Assert.Equal("hello world again", Encoding.ExtractExcerpt("Hello [[b]]World[[/b]]<br />  again"));
			Assert.Equal(255, Encoding.ExtractExcerpt(new string('x', 300)).Length);

			Assert.Throws<ArgumentNullException>(() => Encoding.BlogEncodeForStorage(""));
			Assert.Throws<ArgumentNullException>(() => Encoding.ExtractExcerpt(null));
		}
	}
}
