/*
 * Sends the client's supported protocol versions and identifier bytes, then parses the server's
 * reply. From the reply it keeps the version text, session and flag values, an offset taken from a
 * nested block, and optional charset data.
 */
namespace JalroNia.Oracle.Wire
{
using System.Text;

internal class ServerHandshakeResponse : TtcDataMessage
{
	#region private class variables
	internal const string RevisionTag = "$Revision:   1.13.2.0  $";
	/// <summary>
	/// The versions are sent from highest to lowest, ending with 0.
	/// </summary>
	private static readonly byte[] ProtocolVersions = {0x06, 0x05, 0x04, 0x03, 0x02, 0x01, 0x00};
	/// <summary>
	/// Written verbatim after the version list.
	/// </summary>
	private static readonly byte[] ClientDriverName = 
														 {0x4A, 0x61, 0x76, 0x61, 0x5F, 0x54, 0x54, 0x43,
															0x2D, 0x38, 0x2E, 0x32, 0x2E, 0x30, 0x00};
	#endregion

	#region fields
	private int requestedVersion;
	internal int sessionType;
	internal string serverVersionString;
	internal int sessionId;
	internal int serverFlags;
	internal int parameterCount;
	internal byte[] charsetData;
	internal byte[] nationalCharsetData;
	internal byte[] extraData;
	private short dataOffset;
	#endregion

	#region constructors
	internal ServerHandshakeResponse(int requestedVersion) : base(WireResult.Protocol) => this.requestedVersion = requestedVersion;
	#endregion

	#region class methods
	internal override void WriteBody(PacketWriter writer)
	{
		writer.WriteAllBytes(ProtocolVersions);
		writer.WriteAllBytes(ClientDriverName);
	}
	internal override void ReadBody(PacketReader reader)
	{
		// Read first because it decides, at the end, whether charset data follows.
		this.sessionType = reader.ReadByte();
		reader.ReadByte();
		this.serverVersionString = this.ReadNullTerminatedString(reader);
		this.sessionId = reader.ReadLittleEndianInt16();
		this.serverFlags = reader.ReadByte();
		// The parameter count is little-endian. Each entry is a byte plus a 32-bit value, and all
		// entries are discarded.
		this.parameterCount = reader.ReadLittleEndianInt16();
		for(int index = 0; index < this.parameterCount; index++)
		{
			reader.ReadByte();
			reader.ReadLittleEndianInt32();
		}
		// A big-endian two-byte length. For example, bytes 1 and 4 give 260.
		int length = (reader.ReadByte() * 256 + reader.ReadByte());
		byte[] block = new byte[length];
		reader.ReadBytes(block, 0, length);
		if (block.Length < 7)
			throw OracleExceptionFactory.Net8ProtocolError();
		// The position comes from two bytes in the block. For example, block[5]=2 and block[6]=3
		// give 14, so the block needs at least 16 bytes to read the pair at 14 and 15.
		int position = block[5] + block[6] + 9;
		if (position + 1 >= block.Length)
			throw OracleExceptionFactory.Net8ProtocolError();
		this.dataOffset = (short) ((block[position] * 256) + block[position + 1]);
		// Session types of 6 and higher carry two more byte-length-prefixed blocks.
		if (this.sessionType >= 6)
		{
			length = reader.ReadByte();
			this.nationalCharsetData = new byte[length];
			reader.ReadBytes(this.nationalCharsetData, 0, length);
			length = reader.ReadByte();
			this.extraData = new byte[length];
			reader.ReadBytes(this.extraData, 0, length);
		}
	}
	/// <summary>
	/// Each byte is cast straight to a char, so only single-byte text comes through intact.
	/// </summary>
	private string ReadNullTerminatedString(PacketReader reader)
	{
		StringBuilder builder = new StringBuilder(20);
		byte value;
		while ((value = reader.ReadByte()) != 0)
			builder.Append((char) value);
		return builder.ToString();
	}
	internal short GetDataOffset() => this.dataOffset;
	internal byte[] GetNationalCharset() => this.nationalCharsetData;
	internal byte[] GetExtraData() => this.extraData;
	#endregion

} // end of class ServerHandshakeResponse
}
