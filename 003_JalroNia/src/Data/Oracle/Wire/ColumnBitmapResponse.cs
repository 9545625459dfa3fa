/*
 * Holds a one-bit-per-column bitmap read from the wire. AllocateBitmap must run before ReadBody,
 * because ReadBody fills the existing array and never creates it.
 */
namespace JalroNia.Oracle.Wire
{
internal class ColumnBitmapResponse : TtcDataMessage
{
	internal const string RevisionTag = "$Revision:   1.2.6.0  $";
	internal byte[] bitmap;
	internal ColumnBitmapResponse() : base(WireResult.BitVector){}
	internal void AllocateBitmap(int columnCount)
	{
		// Rounds up to whole bytes. For example, 10 columns give (10+7)/8 = 2 bytes, and 8 columns
		// give exactly 1. The array is reused when the size already matches.
		int length = (columnCount + 7) / 8;
		if(this.bitmap == null || this.bitmap.Length != length)
			this.bitmap = new byte[length];
	}
	internal override void ReadBody(PacketReader reader)
	{
		// Clears the bytes a previous read left behind before filling them again.
		for(int index = 0; index < bitmap.Length; index++)
			this.bitmap[index] = 0;
		// Reads and discards a 16-bit value that comes before the bitmap bytes.
		reader.ReadInt16();
		reader.ReadBytes(this.bitmap, 0, this.bitmap.Length);
	}
	internal byte[] GetBitmap() => this.bitmap;

} // end of class ColumnBitmapResponse
}
