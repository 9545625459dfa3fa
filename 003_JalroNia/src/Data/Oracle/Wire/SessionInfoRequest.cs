/*
 * Message with code 59 that sends a fixed query body. It reads back a length-prefixed text and a
 * 32-bit charset id.
 */
namespace JalroNia.Oracle.Wire
{
using System.Data;
using System.Text;

internal class SessionInfoRequest : ProtocolMessage
{
	internal const string RevisionTag8 = "$Revision:   1.7.6.0  $";
	internal string sessionText;
	internal int charsetId;
	private bool readCharacters;
	internal SessionInfoRequest(bool readCharacters) : base(59) => this.readCharacters = readCharacters;
	internal override void WriteBody(PacketWriter writer)
	{
		writer.WriteBoolean(true);
		writer.WriteCompactInt16(256);
		writer.WriteBoolean(true);
		writer.WriteBoolean(true);
	}
	internal override void ReadBody(PacketReader reader)
	{
		int length = reader.ReadInt16();
		// The constructor flag chooses between a direct string read and chunked bytes decoded with
		// the reader's encoding.
		if (this.readCharacters)
			this.sessionText = reader.ReadString(length);
		else
		{
			byte[] bytes = reader.ReadChunkedBytes(length);
			this.sessionText = reader.Encoding.GetString(bytes);
		}
		this.charsetId = reader.ReadInt32();
	}
	
} // end of class SessionInfoRequest
}
