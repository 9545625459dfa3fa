using System.Linq;
using MiviTra.Parser;
using Xunit;

namespace JalroNia.Common.Tests
{
	public class ParserTests
	{
		[Fact]
		public void FindsQuestionMarksOutsideLiteralsAndComments()
		{
			string sql = "SELECT a, 'x?y' FROM t /* ? */ WHERE b = ? AND c IN (?, 1) -- ?\n";
			BaseSQL parsed = new BaseSQL(sql, BaseSQL.PROCESS_PARAMS, '\'', false, null, SQLDialect.Ansi);

			Assert.Equal(2, parsed.getParameterCount());
			Assert.Equal(sql, parsed.getFormatted());
		}

		[Fact]
		public void NamedMarkersFollowTheDialect()
		{
			BaseSQL oracle = new BaseSQL("UPDATE t SET a = :a WHERE b = :b", BaseSQL.PROCESS_PARAMS, '\'', false, null, SQLDialect.Oracle);
			Assert.Equal(2, oracle.getParameterCount());
			Assert.Equal(":b", oracle.getParameterName(1));

			BaseSQL sqlServer = new BaseSQL("SELECT @@ROWCOUNT, x FROM t WHERE y = @y", BaseSQL.PROCESS_PARAMS, '\'', false, null, SQLDialect.SQLServer);
			Assert.Equal(1, sqlServer.getParameterCount());
			Assert.Equal("@y", sqlServer.getParameterName(0));
		}

		[Fact]
		public void SelectTablesSurviveSubqueriesInTheSelectList()
		{
			foreach (string sql in new[] { "SELECT (SELECT b FROM u) FROM t", "SELECT (a + 1) FROM t" })
			{
				System.Collections.ArrayList tables = new BaseSQL(sql, BaseSQL.PROCESS_TABLES | BaseSQL.PROCESS_FULL, '\'', false, null, SQLDialect.SQLServer).getSelectTables();
				Assert.Equal("t", Assert.Single(tables.Cast<BaseSQLTableReference>()).parts[0]);
			}
		}

		[Fact]
		public void SemicolonAfterATableNameEndsTheStatement()
		{
			BaseSQL parsed = new BaseSQL("SELECT a FROM t;SELECT b FROM u", BaseSQL.PROCESS_TABLES | BaseSQL.PROCESS_FULL, '\'', false, null, SQLDialect.SQLServer);
			BaseSQLTableReference table = Assert.Single(parsed.getSelectTables().Cast<BaseSQLTableReference>());
			Assert.Equal(new object[] { "t" }, table.parts.ToArray());
			Assert.Equal("", table.correlation);
		}
	}
}
