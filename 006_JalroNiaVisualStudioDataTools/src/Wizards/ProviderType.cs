namespace JalroNia.VisualStudio.DataTools.Wizards {
	/// <summary>
	/// Discrete identifiers for the provider types
	/// </summary>
	internal enum ProviderType {
		/// <summary>
		/// Microsoft SQL Server Base Provider
		/// </summary>
		MicrosoftSqlServer,
		/// <summary>
		/// DB2 Universal Driver provider from IBM.
		/// </summary>
		Db2,
		/// <summary>
		/// Installed Oracle provider.
		/// </summary>
		Oracle,
		/// <summary>
		/// Sybase Provider derived from Microsoft VS SQL Base Classes.
		/// </summary>
		Sybase,
		/// <summary>
		/// The Shadow Sybase Provider, which enables users to maintain a MS Sql Server
		/// backend to a Sybase database.
		/// </summary>
		Shadow
	}
}
