/*
 * Three commit states, with AutoCommit as the zero default value.
 */
namespace JalroNia.Oracle
{
	internal enum OracleTransactionState
	{
		AutoCommit,
		ManualCommit,
		LocalStarted
	}
}
