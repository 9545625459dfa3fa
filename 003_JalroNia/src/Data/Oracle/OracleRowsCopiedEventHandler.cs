namespace JalroNia.Oracle
{
	/// <summary>
	/// Handles the OracleRowsCopied event of an OracleBulkCopy.
	/// </summary>
	public delegate void OracleRowsCopiedEventHandler(object sender, OracleRowsCopiedEventArgs e);
}
