namespace JalroNia.Oracle
{
	/// <summary>
	/// Handles the <see cref="OracleConnection.InfoMessage"/> event.
	/// </summary>
	public delegate void OracleInfoMessageEventHandler(object sender, OracleInfoMessageEventArgs e);
}
