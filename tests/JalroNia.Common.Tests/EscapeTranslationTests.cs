using MiviTra.Common;
using MiviTra.Parser;
using Xunit;

namespace JalroNia.Common.Tests
{
	public class EscapeTranslationTests
	{
		// A provider's translator in small: outer joins are left to the server's own syntax
		// (braces and "oj" blanked out), the other escapes are rewritten.
		private sealed class Translator : CommonEscapeTranslator
		{
			internal override int getTranslationNeeded(int escapeType)
			{
				return escapeType == CommonEscape.OUTER_JOIN ? SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_BACKDOOR : SQLEscapeTranslationTypes.CX_ESCAPETRANSLATIONTYPE_NONE;
			}

			internal override string translateCallEscape(CommonCallEscape callEscape)
			{
				return "EXEC " + callEscape.ProcedureName + " " + callEscape.getAllParameters();
			}

			internal override string translateTimestampEscape(CommonTimestampEscape timestampEscape)
			{
				if (timestampEscape.EscapeType == CommonEscape.DATE)
					return "DATE('" + timestampEscape.getDate() + "')";
				return "TIMESTAMP('" + timestampEscape.getTimestamp() + "')";
			}

			internal override string translateFunctionEscape(CommonFunctionEscape functionEscape)
			{
				if (functionEscape.FunctionType == CommonFunctionEscape.UCASE)
					return "UPPER(" + functionEscape.getAllParameters() + ")";
				return functionEscape.FunctionText;
			}
		}

		private static string Translate(string sql)
		{
			return new BaseSQL(sql, BaseSQL.PROCESS_ESCAPES, '\'', false, new Translator(), SQLDialect.Ansi).getFormatted();
		}

		[Fact]
		public void RewritesFunctionDateTimestampAndOuterJoinEscapes()
		{
			string sql = Translate("SELECT {fn UCASE(name)}, {d '2020-01-02'} FROM {oj t1 LEFT OUTER JOIN t2 ON t1.a = t2.a} WHERE c > {ts '2020-01-02 03:04:05'}");

			Assert.DoesNotContain("{", sql);
			Assert.Contains("UPPER(name)", sql);
			Assert.Contains("DATE('2020-01-02')", sql);
			Assert.Contains("TIMESTAMP('2020-01-02 03:04:05')", sql);
			Assert.Matches(@"FROM\s+t1 LEFT OUTER JOIN t2 ON t1\.a = t2\.a\s+WHERE", sql);
		}

		[Fact]
		public void RewritesCallEscapeAndKeepsItsMarkers()
		{
			BaseSQL parsed = new BaseSQL("{call proc(?, ?)}", BaseSQL.PROCESS_ESCAPES, '\'', false, new Translator(), SQLDialect.Ansi);

			Assert.Matches(@"^\s*EXEC proc\s+\?,\s*\?\s*$", parsed.getFormatted());
			Assert.Equal(2, parsed.getParameterCount());
		}
	}
}
