namespace JalroNia.Oracle
{
	/// <summary>
	/// How a bulk-copy column mapping names its source and destination columns: by ordinal or by
	/// name on each side. A mapping stays Undefined until both sides are set.
	/// </summary>
	internal enum ColumnMappingType
	{
		Undefined,
		ByOrdinals,
		SrcByName,
		DesByName,
		ByNames,
	}
}
