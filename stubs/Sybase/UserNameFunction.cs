// Stand-in for a Sybase server: user_name(uid), the name of a user, and user_name(), the current
// user's; every login is the owner, dbo (uid 1), of what it makes.
using Mono.Data.Sqlite;

namespace Stubs.Sybase
{
	[SqliteFunction(Name = "user_name", Arguments = -1, FuncType = FunctionType.Scalar)]
	sealed class UserNameFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			return args.Length == 0 || args[0] is long && (long)args[0] == 1 ? "dbo" : null;
		}
	}
}
