namespace JalroNia.Oracle.TNS
{
	/// <summary>
	/// Default is last, not 0; a zero-initialized value is Shared, not Default.
	/// </summary>
	internal enum TnsServerType
	{
		/// <summary>A multithreaded configuration is used. This is an Oracle 8i feature.</summary>
		Shared = 0,

		/// <summary>A single thread-per-session configuration is used. This is the normal Oracle server configuration.</summary>
		Dedicated,

		/// <summary>No specific value for server type is passed to the Oracle server.</summary>
		Default
	}
}
