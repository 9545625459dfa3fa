// Stand-in for a Sybase server: user_id(), the id of the current user; every login is the owner
// (uid 1) of what it makes.
using Mono.Data.Sqlite;

namespace Stubs.Sybase
{
	[SqliteFunction(Name = "user_id", Arguments = 0, FuncType = FunctionType.Scalar)]
	sealed class UserIdFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			return 1L;
		}
	}
}
