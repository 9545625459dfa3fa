namespace JalroNia.VisualStudio.DataTools.Wizards {
	/// <summary>
	/// The flags controlling which schema data is shown.
	/// </summary>
	internal enum SchemaOptions : byte {
		/// <summary>
		/// Show table, view column and parameter descriptions, if any (inactive for Informix)
		/// </summary>
		ShowDescriptions = 0x1,
		/// <summary>
		/// Include synonyms from the database.
		/// </summary>
		IncludeSynonyms	 = 0x2,
		/// <summary>
		/// Include column defaults (DB2/Oracle).
		/// </summary>
		ShowColumnDefaults = 0x4,
		/// <summary>
		/// Show parameter defaults
		/// </summary>
		ShowParameterDefaults = 0x8,
		/// <summary>
		/// Show parameter directions (sql server)
		/// </summary>
		FixParameterDirections = 0x10,
		/// <summary>
		/// Show procedure definitions (all)
		/// </summary>
		ShowProcedureDefinitions = 0x20,
		/// <summary>
		/// Show view definitions (all)
		/// </summary>
		ShowViewDefinitions = 0x40,
		/// <summary>
		/// Show objects ignoring the permissions of the current user.
		/// </summary>
		ShowObjectsIgnoringPermissions = 0x80
	}
}
