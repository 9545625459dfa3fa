namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// Values are sparse; gaps such as 0x0072 to 0x0074 have no name.
	/// </summary>
	internal enum ObjectType: short
	{
		None = (short)0x0000,
		Package = (short)0x0070,
		Statement = (short)0x0071,
		Cursor = (short)0x0075,
		Database = (short)0x0076,
		Collection = (short)0x0078,
		Table = (short)0x007E,
		Column = (short)0x007F
	}
}
