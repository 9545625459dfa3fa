namespace JalroNia.Oracle
{
	/// <summary>
	/// Values are explicit, so keep them stable if they are stored or compared as numbers.
	/// </summary>
	internal enum OracleExecuteMode
	{
		Reader=0,
		NonQuery=1,
		Scalar=2
	}
}
