namespace JalroNia.DB2
{
	/// <summary>
	/// The server's data types. DB2MetaType indexes its table by these values: 1 to 24 in this order,
	/// 0 holds no type and DecimalFloat lies past the table (c_DB2DbTypeCount = 25).
	/// </summary>
	public enum DB2DbType
	{
		Unknown = 0,
		BigInt = 1,
		Binary = 2,
		Blob = 3,
		Char = 4,
		Clob = 5,
		DataLink = 6,
		Date = 7,
		DbClob = 8,
		Decimal = 9,
		Double = 10,
		Graphic = 11,
		Integer = 12,
		LongVarBinary = 13,
		LongVarChar = 14,
		LongVarGraphic = 15,
		Real = 16,
		RowID = 17,
		SmallInt = 18,
		Time = 19,
		Timestamp = 20,
		VarBinary = 21,
		VarChar = 22,
		VarGraphic = 23,
		Xml = 24,
		DecimalFloat = 25
	}
}
