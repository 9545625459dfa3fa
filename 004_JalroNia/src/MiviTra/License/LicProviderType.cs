namespace MiviTra.License
{
	// type of product wants to retrieve
	internal enum LicProviderType
	{
		/// <summary>
		/// Explicit values start at 1, so a default or zero value matches no provider; Unknown sits
		/// apart at 999.
		/// </summary>
		Oracle = 1,
		Sybase = 2,
		SequeLink = 3,
		SQLServer = 4,
		DB2 = 5,
		Pervasive = 6,
		Unknown = 999
	}
}
