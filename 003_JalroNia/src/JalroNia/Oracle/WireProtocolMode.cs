namespace JalroNia.Oracle
{
	/// <summary>
	/// The "Wire Protocol Mode" connection option (OracleWireProtocolModeConverter lists the
	/// values 1 to 4).
	/// </summary>
	internal enum WireProtocolMode
	{
		Thin = 1,
		OCI = 2,
		V33 = 3,
		OracleApp = 4
	}
}
