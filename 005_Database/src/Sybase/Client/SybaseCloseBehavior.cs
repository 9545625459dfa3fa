namespace Sybase.Client
{
	/// <summary>
	/// Specifies the connection option that the user intends when closing a connection.
	/// </summary>
	public enum SybaseCloseBehavior
	{
		/// <summary>
		/// Instructs close to not overwrite an existing Close Behavior for a connection.
		/// </summary>
		Default = 0,

		/// <summary>
		/// This connection will not get pooled when closed even if the connection should otherwise get pooled.
		/// </summary>
		DoNotPool = 1,
	}
}
