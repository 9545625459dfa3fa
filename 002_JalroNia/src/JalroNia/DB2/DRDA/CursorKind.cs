namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// Values start at 3, so a zero default matches no member.
	/// </summary>
	internal enum CursorKind: short
	{
		Forward = (short)0x0003,
		Backward = (short)0x0004,
		Absolute = (short)0x0005,
		Relative = (short)0x0006,
		Dynamic = (short)0x0007,
		Static = (short)0x0008
	}
}
