/*
 * Builds and parses a message with code 2. The request body is a true flag followed by a zero
 * byte. The reply body is a single 16-bit value, which is stored in serverStatus.
 */
namespace JalroNia.Oracle.Wire
{
internal class CloseRequest : ProtocolMessage
{
	internal const string RevisionTag4 = "$Revision:   1.6.6.0  $";
	/// <summary>
	/// Stays -1 until ReadBody stores the reply value.
	/// </summary>
	internal short serverStatus = -1;
	internal CloseRequest() : base(2){}
	internal override void WriteBody(PacketWriter writer)
	{
		writer.WriteBoolean(true);
		writer.WriteByte(0);
	}
	internal override void ReadBody(PacketReader reader) => this.serverStatus = reader.ReadInt16();
	
} // end of class CloseRequest
}
