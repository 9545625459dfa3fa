/*
 * Moves a slice of a caller-supplied buffer in chunked form. SetPayload and SetOffset must come
 * before either call.
 */
namespace JalroNia.Oracle.Wire
{
internal class RawDataRequest : TtcDataMessage
{
	internal const string RevisionTag = "$Revision:   1.9.6.0  $";

	private byte[] payload;
	private int length;
	private int offset;

	internal RawDataRequest() : base(WireResult.RawData){}
	internal void SetPayload(byte[] value) => this.payload = value;
	internal int GetLength() => this.length;
	internal void SetLength(int value) => this.length = value;
	internal void SetOffset(int value) => this.offset = value;
	internal override void WriteBody(PacketWriter writer) => writer.WriteChunkedBytes(this.payload, this.offset, this.length);
	/// <summary>
	/// Fills the payload from the offset and replaces length with the number of bytes received.
	/// </summary>
	internal override void ReadBody(PacketReader reader) => this.length = reader.ReadChunkedInto(this.payload, this.offset);
	
} // end of class RawDataRequest
}
