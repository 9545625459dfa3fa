using Sql.Parser;
using Xunit;

namespace DB2.Tests
{
	/// <summary>The command's SQL as DB2Command reads it: named markers, the dialect switch, the select list.</summary>
	public class SqlParserTests
	{
		[Fact]
		public void NamedMarkersAreReplacedAndKeepTheirNames()
		{
			ParseListener p = new ParseListener("SELECT a FROM t WHERE id = :id AND n = :n", 4, '"', false, null, DialectOptions.Db2);
			Assert.Equal(2, p.ParameterCount());
			p.ResetMarkers();
			p.SetParameterMarker(0, "?");
			p.SetParameterMarker(1, "?");
			Assert.Equal("SELECT a FROM t WHERE id = ? AND n = ?", p.GetText());
			Assert.Equal(":n", p.GetParameterName(1));
		}

		[Fact]
		public void OtherDialectAndSelectSections()
		{
			ParseListener p = new ParseListener("SELECT x.a AS b, COUNT(c, d) FROM t x WHERE e = @e", 4, '"', false, null, DialectOptions.Db2);
			Assert.Equal(0, p.CountParameters(DialectOptions.Db2));
			Assert.Equal(1, p.CountParameters(DialectOptions.TSql));
			Assert.Equal(2, p.SectionCount());
			Assert.Equal("x.a AS b", string.Concat((string[])p.GetSectionTokens(0).ToArray(typeof(string))).Trim());
			ParsedItem[] flags = p.GetSectionFlags();
			Assert.True(flags[0].IsTarget());
			Assert.False(flags[1].IsTarget());
		}

		[Fact]
		public void DelimiterAfterATableNameEndsTheStatement()
		{
			// The next statement is parsed as its own: its target table is found.
			ParseListener p = new ParseListener("DELETE FROM t;UPDATE u SET b = :b", 4, '"', false, null, DialectOptions.Db2);
			Assert.Equal("u", ((TokenCollector)Assert.Single(p.GetTargetObjects())).GetText().Trim());
			Assert.Equal(1, p.ParameterCount());
			Assert.Equal("DELETE FROM t;UPDATE u SET b = :b", p.GetText());
		}
	}
}
