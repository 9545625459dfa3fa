namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// Values start at 3, so a zero default matches no member.
	/// </summary>
	internal enum CursorKind: short
	{
		Forward = 0x0003,
		Backward = 0x0004,
		Absolute = 0x0005,
		Relative = 0x0006,
		Dynamic = 0x0007,
		Static = 0x0008,
		/// <summary>
		/// A locator's value read back as binary: the section of the older READ_BLOB statement
		/// ("VALUES (:H) INTO :H :H"), the one LobLocator's binary parameter fits.
		/// </summary>
		Locator = Absolute
	}
}
