namespace JalroNia.Oracle
{
	/// <summary>
	/// Specifies the data type of an <see cref="OracleParameter"/> or of a result column. The
	/// values 1 to 27 index OracleMetaType's table of type descriptions.
	/// </summary>
	public enum OracleDbType
	{
		Bfile = 1,
		Blob = 2,
		Byte = 3,
		Char = 4,
		Clob = 5,
		Date = 6,
		Double = 7,
		Float = 8,
		Int16 = 9,
		Int32 = 10,
		Int64 = 11,
		Long = 12,
		LongRaw = 13,
		NChar = 14,
		NClob = 15,
		Number = 16,
		NVarChar = 17,
		SByte = 18,
		Raw = 19,
		RowId = 20,
		Timestamp = 21,
		TimestampLocal = 22,
		TimestampWithTZ = 23,
		UInt16 = 24,
		UInt32 = 25,
		UInt64 = 26,
		VarChar = 27,
		RefCursor = 28,
		XmlType = 29
	}
}
