// Stand-in for a SQL Server, serving TDS to the project's clients over SQLite.
// One parameter of an RPC request (a stored procedure call or sp_executesql).
namespace Stubs.SqlServer
{
	sealed class RpcParameter
	{
		public string Name;
		public object Value;
		// The SQL Server type name the client sent it as, e.g. "nvarchar(4000)".
		public string Declared;
		public bool Output;
	}
}
