using System.IO;
using NORSAREL.Business.Humor;
using Xunit;

namespace NORSAREL.Tests
{
	public class HumorTests
	{
		[Fact]
		public void MessagesComeFromTheFilesOrTheBuzzwords()
		{
			// The code reads c:\NORSAREL\Business\Humor\*.txt. On Linux that is a relative file
			// name (backslashes and all), so the files go in the current directory.
			string taglines = @"c:\NORSAREL\Business\Humor\Taglines.txt";
			string loading = @"c:\NORSAREL\Business\Humor\LoadingMessages.txt";
			File.WriteAllLines(taglines, new[] { "tagline one", "tagline two" });
			File.WriteAllLines(loading, new[] { "loading one" });
			try
			{
				Assert.Contains(Taglines.GetMessage(), new[] { "tagline one", "tagline two" });
				for (int i = 0; i < 20; i++)
				{
					string m = LoadingMessages.GetMessage();
					Assert.True(m == "loading one" || System.Text.RegularExpressions.Regex.IsMatch(m, @"^\S+ \S+ \S+\.\.\.$"), m);
				}
			}
			finally
			{
				File.Delete(taglines);
				File.Delete(loading);
			}
			Assert.Throws<FileNotFoundException>(() => Taglines.GetMessage());
		}
	}
}
