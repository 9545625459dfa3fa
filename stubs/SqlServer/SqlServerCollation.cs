// Stand-in for a SQL Server, serving TDS to the project's clients over SQLite.
// The text comparison of SQL Server's default collation, for the text columns the stand-in
// creates: case-insensitive, and trailing spaces do not count ('a ' = 'A').
using System.Globalization;
using Mono.Data.Sqlite;

namespace Stubs.SqlServer
{
	[SqliteFunction(Name = "SQL_Latin1_General_CP1_CI_AS", FuncType = FunctionType.Collation)]
	sealed class SqlServerCollation : SqliteFunction
	{
		public override int Compare(string param1, string param2)
		{
			return CultureInfo.InvariantCulture.CompareInfo.Compare(param1.TrimEnd(' '), param2.TrimEnd(' '), CompareOptions.IgnoreCase);
		}
	}
}
