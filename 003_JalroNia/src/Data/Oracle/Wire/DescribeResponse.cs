/*
 * Parses a reply that carries one descriptor byte per item. While storing the bytes, it counts how
 * many have the indexed bit (32) and the unique bit (16) set.
 */
namespace JalroNia.Oracle.Wire
{
internal sealed class DescribeResponse : TtcDataMessage
{
	internal const string RevisionTag = "$Revision:   1.6.6.0  $";


	internal const byte FlagIndexed = 32;
	internal const byte FlagUnique = 16;


	private int descriptorCount;
	private int indexedCount;
	private int uniqueCount;
	private byte[] descriptors;

	internal DescribeResponse() : base(WireResult.IoVector){}
	internal int GetIndexedCount() => this.indexedCount;
	internal int GetUniqueCount() => this.uniqueCount;
	internal byte[] GetDescriptorBytes() => this.descriptors;
	internal override void ReadBody(PacketReader reader)
	{
		reader.ReadByte();
		int low = reader.ReadUInt16();
		int high = reader.ReadUInt16();
		// The count is rebuilt from two 16-bit reads as high*256+low. For example, low 5 and high
		// 1 give 261.
		this.descriptorCount = high * 256 + low;
		// Reads and discards four 16-bit values before the descriptor bytes.
		reader.ReadUInt16();
		reader.ReadUInt16();
		reader.ReadUInt16();
		reader.ReadUInt16();
		this.descriptors = new byte[this.descriptorCount];
		for (int index = 0; index < this.descriptorCount; index++)
		{
			this.descriptors[index] = reader.ReadByte();
			// The two tests are independent, so a byte with both bits set (48) adds to both
			// counters. The counters are never reset here, so a second read adds to the earlier
			// totals.
			if ((this.descriptors[index] & 32) == 32)
				this.indexedCount++;
			if ((this.descriptors[index] & 16) == 16)
				this.uniqueCount++;
		}
	}

} // end of class DescribeResponse
}
