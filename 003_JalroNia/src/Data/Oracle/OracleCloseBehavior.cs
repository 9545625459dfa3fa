namespace JalroNia.Oracle
{
	/// <summary>
	/// What Close does with the physical connection: return it to its pool, or close it.
	/// </summary>
	public enum OracleCloseBehavior
	{
		Default = 0,
		DoNotPool = 1
	}
}
