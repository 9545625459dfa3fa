namespace JalroNia.Oracle
{
	/// <summary>
	/// The administrative privilege the user logs on with.
	/// </summary>
	public enum OracleUserIDPrivilege
	{
		None = 0
	}
}
