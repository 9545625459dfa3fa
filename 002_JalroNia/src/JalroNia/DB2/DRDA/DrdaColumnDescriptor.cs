namespace JalroNia.DB2.DRDA
{
	/// <summary>
	/// How one column of a bulk copy's rows goes on the wire (DB2BulkCopy.DrdaRowWriter): its
	/// FD:OCA type, length, precision and scale.
	/// </summary>
	internal sealed class DrdaColumnDescriptor
	{
		internal readonly DescriptorType Type;
		internal readonly ushort Length;
		internal readonly byte Precision;
		internal readonly byte Scale;

		internal DrdaColumnDescriptor(DescriptorType type, ushort length, byte precision, byte scale)
		{
			Type = type;
			Length = length;
			Precision = precision;
			Scale = scale;
		}
	}
}
